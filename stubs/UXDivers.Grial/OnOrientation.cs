// Stand-in for UXDivers.Grial's OnOrientationThickness, OnOrientationDouble and OnOrientationInt:
// the Portrait or Landscape value for the screen's orientation when the markup is loaded,
// Default when that one is not given.
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UXDivers.Grial
{
    public abstract class OnOrientation<T> : IMarkupExtension
    {
        T portrait;
        T landscape;
        bool hasPortrait;
        bool hasLandscape;

        public T Default { get; set; }

        public T Portrait
        {
            get => portrait;
            set
            {
                portrait = value;
                hasPortrait = true;
            }
        }

        public T Landscape
        {
            get => landscape;
            set
            {
                landscape = value;
                hasLandscape = true;
            }
        }

        /// <summary>
        /// Untyped (IMarkupExtension, not IMarkupExtension&lt;T&gt;) and converted to the target
        /// property's type, so an int may go to HeightRequest and a double to RowDefinition.Height.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var page = Application.Current?.MainPage;
            var landscapeScreen = page != null && page.Width > page.Height;
            object value = landscapeScreen ? (hasLandscape ? landscape : Default) : (hasPortrait ? portrait : Default);
            var targetProperty = (serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetProperty;
            var targetType = (targetProperty as BindableProperty)?.ReturnType ?? (targetProperty as PropertyInfo)?.PropertyType;
            return ValueConversion.To(value, targetType);
        }
    }

    public class OnOrientationThickness : OnOrientation<Thickness>
    {
    }

    public class OnOrientationDouble : OnOrientation<double>
    {
    }

    public class OnOrientationInt : OnOrientation<int>
    {
    }
}
