// Stand-in for Xamarin.CommunityToolkit's Expander: a header that, when tapped, shows or hides
// the content below it. Content given as ContentTemplate is built the first time it is shown.
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class Expander : StackLayout
    {
        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((Expander)b).UpdateContent());

        public static readonly BindableProperty ForceUpdateSizeCommandProperty =
            BindableProperty.Create(nameof(ForceUpdateSizeCommand), typeof(ICommand), typeof(Expander), null);

        private readonly TapGestureRecognizer _headerTap;
        private View _header;
        private View _content;
        private DataTemplate _contentTemplate;

        public Expander()
        {
            Spacing = 0;
            _headerTap = new TapGestureRecognizer();
            _headerTap.Tapped += (s, e) => IsExpanded = !IsExpanded;
            ForceUpdateSizeCommand = new Command(ForceLayout);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public ICommand ForceUpdateSizeCommand
        {
            get => (ICommand)GetValue(ForceUpdateSizeCommandProperty);
            set => SetValue(ForceUpdateSizeCommandProperty, value);
        }

        /// <summary>
        /// Header and Content are plain properties here, not bindable ones as in the toolkit's
        /// Expander, so a binding or style cannot set them.
        /// </summary>
        public View Header
        {
            get => _header;
            set
            {
                if (_header != null)
                {
                    _header.GestureRecognizers.Remove(_headerTap);
                    Children.Remove(_header);
                }

                _header = value;
                if (_header != null)
                {
                    _header.GestureRecognizers.Add(_headerTap);
                    Children.Insert(0, _header);
                }
            }
        }

        public View Content
        {
            get => _content;
            set
            {
                if (_content != null)
                {
                    Children.Remove(_content);
                }

                _content = value;
                UpdateContent();
            }
        }

        public DataTemplate ContentTemplate
        {
            get => _contentTemplate;
            set
            {
                _contentTemplate = value;
                UpdateContent();
            }
        }

        private void UpdateContent()
        {
            if (IsExpanded && _content == null && _contentTemplate != null)
            {
                _content = (View)_contentTemplate.CreateContent();
            }

            if (_content == null)
            {
                return;
            }

            if (!Children.Contains(_content))
            {
                Children.Add(_content);
            }

            // Content shows or hides at once here, where the toolkit's Expander animates the
            // change.
            _content.IsVisible = IsExpanded;
        }
    }
}
