using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Orders
{
    /// <summary>
    /// Assigns a designated style to the visual element
    /// </summary>
    [Preserve(AllMembers = true)]
    public class SetterAction : TriggerAction<VisualElement>
    {
        public Style Setters { get; set; }

        public int Delay { get; set; }

        /// <summary>
        /// Waits Delay milliseconds before applying the style; async void means callers cannot
        /// await it or catch its exceptions.
        /// </summary>
        protected override async void Invoke(VisualElement sender)
        {
            await Task.Delay(Delay);
            sender.Style = Setters;
        }
    }
}
