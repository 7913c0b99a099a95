/*
 * Builds a row of Max transparent buttons; each button's Clicked handler sets Value to its
 * one-based position. Build recreates every button when Max, Mode or Size changes. ShowValue only
 * restyles the existing buttons; it runs when Value changes and at the end of each Build. Value
 * binds two-way by default, so a tap pushes the choice back to the bound source.
 */
using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// A rating input of Max buttons; tapping the n-th sets Value to n. As stars, the first Value
    /// stars are filled; as smiles, the faces run from sad to happy and the chosen one is colored.
    /// </summary>
    public class RatingControl : ContentView
    {
        /// <summary>
        /// Five faces, saddest first; ShowValue maps each button's index onto this array.
        /// </summary>
        private static readonly string[] Faces =
        {
            MobileOrderIconFont.FaceSad,
            MobileOrderIconFont.FaceDisappointed,
            MobileOrderIconFont.FaceNeutral,
            MobileOrderIconFont.FaceSmiling,
            MobileOrderIconFont.FaceHappy
        };

        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value),
            typeof(int), typeof(RatingControl), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RatingControl)b).ShowValue());

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly BindableProperty MaxProperty = BindableProperty.Create(nameof(Max),
            typeof(int), typeof(RatingControl), 5, propertyChanged: (b, o, n) => ((RatingControl)b).Build());

        public int Max
        {
            get { return (int)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        public static readonly BindableProperty ModeProperty = BindableProperty.Create(nameof(Mode),
            typeof(RatingMode), typeof(RatingControl), RatingMode.Stars, propertyChanged: (b, o, n) => ((RatingControl)b).Build());

        public RatingMode Mode
        {
            get { return (RatingMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size),
            typeof(double), typeof(RatingControl), 30d, propertyChanged: (b, o, n) => ((RatingControl)b).Build());

        public double Size
        {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        private readonly StackLayout _buttons = new StackLayout { Orientation = StackOrientation.Horizontal };

        public RatingControl()
        {
            Content = _buttons;
            Build();
        }

        private void Build()
        {
            // Clearing first drops the old buttons together with their handlers, so a rebuild
            // never doubles the row.
            _buttons.Children.Clear();
            for (var i = 1; i <= Max; i++)
            {
                // Copied into a local so each handler captures its own position; a C# for loop
                // shares one variable across all iterations.
                var rate = i;
                var button = new Button { FontSize = Size, BackgroundColor = Color.Transparent, Padding = 0 };
                if (Mode == RatingMode.Smiles)
                {
                    // Only smiles use the icon font; stars are plain Unicode characters in the
                    // default font.
                    button.SetDynamicResource(Button.FontFamilyProperty, "IconsFontFamily");
                }

                button.Clicked += (s, e) => Value = rate;
                _buttons.Children.Add(button);
            }

            ShowValue();
        }

        private void ShowValue()
        {
            for (var i = 0; i < _buttons.Children.Count; i++)
            {
                var button = (Button)_buttons.Children[i];
                if (Mode == RatingMode.Smiles)
                {
                    // The faces are spread over Max buttons, saddest first.
                    button.Text = Faces[Max > 1 ? i * (Faces.Length - 1) / (Max - 1) : Faces.Length - 1];
                    // Only the face that matches Value gets the accent color; the rest take the
                    // light text color, so a Value of 0 leaves every face light.
                    if (i + 1 == Value)
                    {
                        button.SetDynamicResource(Button.TextColorProperty, "AccentColor");
                    }
                    else
                    {
                        button.SetDynamicResource(Button.TextColorProperty, "BaseLightTextColor");
                    }
                }
                else
                {
                    // Stars fill up to Value, so 3 of 5 shows ★★★☆☆. Every star keeps the accent
                    // color, so only the glyph shows the choice.
                    button.Text = i < Value ? "★" : "☆";
                    button.SetDynamicResource(Button.TextColorProperty, "AccentColor");
                }
            }
        }
    }
}
