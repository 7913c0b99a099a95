// Stand-in for UXDivers.Grial's Translate markup extension: the text for Key from the string
// resources the app keeps in Application.Current.Resources["DefaultStringResources"] (a property
// named Key), or Key itself when they have none.
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UXDivers.Grial
{
    [ContentProperty(nameof(Key))]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Key { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            object strings = null;
            Application.Current?.Resources.TryGetValue("DefaultStringResources", out strings);
            var property = strings?.GetType().GetProperty(Key, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
            return property?.GetValue(property.GetMethod.IsStatic ? null : strings) as string ?? Key;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
