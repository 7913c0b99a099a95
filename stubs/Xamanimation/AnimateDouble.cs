// Stand-in for Xamanimation's AnimateDouble trigger action. Nothing is drawn here, so the
// target property is set straight to its end value ("To").
using System.Reflection;
using Xamarin.Forms;

namespace Xamanimation
{
    /// <summary>
    /// Invoke looks up TargetProperty's bindable property along the sender's class chain and sets
    /// it to To; Duration and Easing are stored but never read, whereas Xamanimation animates the
    /// change over them.
    /// </summary>
    public class AnimateDouble : TriggerAction<VisualElement>
    {
        /// <summary>
        /// The property to animate, as "Type.Property", e.g. "VisualElement.Opacity".
        /// </summary>
        public string TargetProperty { get; set; }

        public double To { get; set; }

        public string Duration { get; set; } = "1000";

        public EasingType Easing { get; set; }

        protected override void Invoke(VisualElement sender)
        {
            var property = FindProperty(sender);
            if (property != null)
            {
                sender.SetValue(property, To);
            }
        }

        private BindableProperty FindProperty(VisualElement sender)
        {
            if (string.IsNullOrEmpty(TargetProperty))
            {
                return null;
            }

            var dot = TargetProperty.LastIndexOf('.');
            var typeName = dot < 0 ? null : TargetProperty.Substring(0, dot);
            var fieldName = TargetProperty.Substring(dot + 1) + "Property";

            for (var type = sender.GetType(); type != null; type = type.BaseType)
            {
                if (typeName != null && type.Name != typeName)
                {
                    continue;
                }

                var field = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
                if (field?.GetValue(null) is BindableProperty property)
                {
                    return property;
                }
            }

            return null;
        }
    }
}
