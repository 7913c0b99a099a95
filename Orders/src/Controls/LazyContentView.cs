/*
 * Defers building a costly view. Changes to IsLoaded and to LazyContentTemplate both call
 * LoadContent, which swaps in the templated view only once both are set, so the two may be set in
 * either order.
 */
using Xamarin.Forms;

namespace Orders.Views
{
    /// <summary>
    /// Shows its own Content (a light placeholder) until IsLoaded turns true, then replaces it
    /// with a view made from LazyContentTemplate, once.
    /// </summary>
    public class LazyContentView : ContentView
    {
        public static readonly BindableProperty IsLoadedProperty = BindableProperty.Create(nameof(IsLoaded),
            typeof(bool), typeof(LazyContentView), false, propertyChanged: (b, o, n) => ((LazyContentView)b).LoadContent());

        public bool IsLoaded
        {
            get { return (bool)GetValue(IsLoadedProperty); }
            set { SetValue(IsLoadedProperty, value); }
        }

        public static readonly BindableProperty LazyContentTemplateProperty = BindableProperty.Create(nameof(LazyContentTemplate),
            typeof(DataTemplate), typeof(LazyContentView), null, propertyChanged: (b, o, n) => ((LazyContentView)b).LoadContent());

        public DataTemplate LazyContentTemplate
        {
            get { return (DataTemplate)GetValue(LazyContentTemplateProperty); }
            set { SetValue(LazyContentTemplateProperty, value); }
        }

        /// <summary>
        /// Guards the one-time swap: after it, later IsLoaded or template changes, including
        /// IsLoaded turning false again, leave the created view in place.
        /// </summary>
        private bool _contentLoaded;

        private void LoadContent()
        {
            if (_contentLoaded || !IsLoaded || LazyContentTemplate == null)
            {
                return;
            }

            _contentLoaded = true;
            // A template whose root is not a View, such as a cell template, fails this cast.
            Content = (View)LazyContentTemplate.CreateContent();
        }
    }
}
