using Xamarin.Forms;

namespace Orders
{
    /// <summary>
    /// A toolbar item that can be hidden: while IsVisible is false it is taken out of its page's
    /// toolbar, and put back at the end when it turns true.
    /// </summary>
    public class ExtendedToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible),
            typeof(bool), typeof(ExtendedToolbarItem), true, propertyChanged: (b, o, n) => ((ExtendedToolbarItem)b).UpdateToolbar());

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        private Page _page;

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is Page page)
            {
                _page = page;
                UpdateToolbar();
            }
        }

        private void UpdateToolbar()
        {
            if (_page == null)
            {
                return;
            }

            // Deferred: the item may be reporting its own addition to the toolbar right now.
            Device.BeginInvokeOnMainThread(() =>
            {
                var shown = _page.ToolbarItems.Contains(this);
                if (IsVisible && !shown)
                {
                    _page.ToolbarItems.Add(this);
                }
                else if (!IsVisible && shown)
                {
                    _page.ToolbarItems.Remove(this);
                }
            });
        }
    }
}
