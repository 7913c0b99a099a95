// Host stand-in: the start. Starts App on the headless platform and runs the text screen on
// standard input: tap N, type N text, back, menu, wait S, quit.
using System;
using System.Globalization;

namespace Orders.Host
{
    public static class Program
    {
        public static void Main()
        {
            HeadlessPlatform.Init();
            HeadlessPlatform.Start(() => new App(new PlatformInitializer()));
            var screen = new Screen();
            Console.Write(screen.Render());
            string line;
            while (!HeadlessPlatform.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }
                // Limiting the split to three pieces keeps all text after the line number as one
                // piece, so typed text may contain spaces.
                var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                try
                {
                    switch (words[0])
                    {
                        case "tap" when words.Length == 2:
                            screen.Tap(int.Parse(words[1]));
                            break;
                        case "type" when words.Length >= 2:
                            screen.Type(int.Parse(words[1]), words.Length == 3 ? words[2] : "");
                            break;
                        case "back":
                            screen.Back();
                            break;
                        case "menu":
                            screen.Menu();
                            break;
                        case "wait" when words.Length == 2:
                            HeadlessPlatform.Wait(double.Parse(words[1], CultureInfo.InvariantCulture));
                            break;
                        case "quit":
                            return;
                        default:
                            Console.WriteLine("? commands: tap N, type N text, back, menu, wait S, quit");
                            continue;
                    }
                }
                catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException)
                {
                    Console.WriteLine("? " + e.Message);
                    continue;
                }
                Console.Write(screen.Render());
            }
        }
    }
}
