// Stand-in for UXDivers.Grial's theme helpers: ThemeManager (attached Theme and ThemeDependent),
// ThemeResource and ThemeResourceStyle. The stand-in runs the light theme: a theme-dependent
// value is the dynamic resource named by its light key.
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace UXDivers.Grial
{
    public static class ThemeManager
    {
        public static readonly BindableProperty ThemeProperty = BindableProperty.CreateAttached("Theme", typeof(object), typeof(ThemeManager), null);
        public static readonly BindableProperty ThemeDependentProperty = BindableProperty.CreateAttached("ThemeDependent", typeof(string), typeof(ThemeManager), null, propertyChanged: OnThemeDependentChanged);

        public static object GetTheme(BindableObject view) => view.GetValue(ThemeProperty);

        public static void SetTheme(BindableObject view, object value) => view.SetValue(ThemeProperty, value);

        public static string GetThemeDependent(BindableObject view) => (string)view.GetValue(ThemeDependentProperty);

        public static void SetThemeDependent(BindableObject view, string value) => view.SetValue(ThemeDependentProperty, value);

        /// <summary>
        /// "TextColor:LightKey,DarkKey" makes the element's TextColor the resource LightKey.
        /// </summary>
        static void OnThemeDependentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is Element element) || !(newValue is string text))
                return;
            var parts = text.Split(':');
            var field = element.GetType().GetField(parts[0].Trim() + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (parts.Length != 2 || !(field?.GetValue(null) is BindableProperty property))
                throw new ArgumentException($"ThemeDependent '{text}' does not name a bindable property of {element.GetType()}.");
            element.SetDynamicResource(property, parts[1].Split(',')[0].Trim());
        }
    }

    /// <summary>
    /// {grial:ThemeResource LightKey, DarkKey}: XAML sets the content property once per
    /// positional argument, the light key first; the dark key that follows is not used.
    /// </summary>
    [ContentProperty(nameof(Key))]
    public class ThemeResourceExtension : IMarkupExtension<DynamicResource>
    {
        string lightKey;

        public string Key
        {
            get => lightKey;
            set
            {
                if (lightKey == null)
                    lightKey = value;
            }
        }

        public DynamicResource ProvideValue(IServiceProvider serviceProvider)
        {
            return new DynamicResource(lightKey);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }

    public class ThemeResourceStyleExtension : IMarkupExtension<DynamicResource>
    {
        public string Style { get; set; }

        public DynamicResource ProvideValue(IServiceProvider serviceProvider)
        {
            return new DynamicResource(Style);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
