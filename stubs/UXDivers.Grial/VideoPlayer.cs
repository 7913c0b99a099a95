// Stand-in for UXDivers.Grial's VideoPlayer. The app only styles it (VideoPlayerResources.xaml)
// and never places one, so it holds the styled properties and plays nothing.
using Xamarin.Forms;

namespace UXDivers.Grial
{
    public class VideoPlayer : View
    {
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(VideoPlayer), Aspect.AspectFit);
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoPlayer), false);
        public static readonly BindableProperty IsMutedProperty = BindableProperty.Create(nameof(IsMuted), typeof(bool), typeof(VideoPlayer), false);
        public static readonly BindableProperty RepeatProperty = BindableProperty.Create(nameof(Repeat), typeof(bool), typeof(VideoPlayer), false);
        public static readonly BindableProperty LoadingSpinnerColorProperty = BindableProperty.Create(nameof(LoadingSpinnerColor), typeof(Color), typeof(VideoPlayer), Color.Default);
        public static readonly BindableProperty SkinTemplateProperty = BindableProperty.Create(nameof(SkinTemplate), typeof(ControlTemplate), typeof(VideoPlayer), null);
        public static readonly BindableProperty ErrorTemplateProperty = BindableProperty.Create(nameof(ErrorTemplate), typeof(ControlTemplate), typeof(VideoPlayer), null);

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public bool IsMuted
        {
            get => (bool)GetValue(IsMutedProperty);
            set => SetValue(IsMutedProperty, value);
        }

        public bool Repeat
        {
            get => (bool)GetValue(RepeatProperty);
            set => SetValue(RepeatProperty, value);
        }

        public Color LoadingSpinnerColor
        {
            get => (Color)GetValue(LoadingSpinnerColorProperty);
            set => SetValue(LoadingSpinnerColorProperty, value);
        }

        public ControlTemplate SkinTemplate
        {
            get => (ControlTemplate)GetValue(SkinTemplateProperty);
            set => SetValue(SkinTemplateProperty, value);
        }

        public ControlTemplate ErrorTemplate
        {
            get => (ControlTemplate)GetValue(ErrorTemplateProperty);
            set => SetValue(ErrorTemplateProperty, value);
        }
    }
}
