/*
 * Switches the store menu between its browsing view and a search view with paired animations. A
 * tap on the search area slides the list up by the header's height, fades the header out and the
 * results in, then focuses the second search box. When that box raises Desactived, the reverse
 * plays and the search views are hidden again. The Desactived handler is attached in OnAppearing
 * and detached in OnDisappearing, so it only fires while the page is shown.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Orders.Views
{
    /// <summary>
    /// What the page's C# InitializeComponent (StoreMenuPage.xaml.cs) expects from the XAML
    /// build: the constructor, the named elements, the search handler and the template loaders,
    /// which build their views from the Create*Template methods of StoreMenuPage.Templates.
    /// </summary>
    public partial class StoreMenuPage : ContentPageBase
    {
        private StoreMenuPage root;
        private ExtendedListView list;
        private InlinePageMessage messages;
        private CarouselView carousel;
        private IndicatorView indicatorView;
        private SearchBox search;
        private BoxView searchGesture;
        private Grid categoriesContainer;
        private Grid nameContainer;
        private BannerImage banner;
        private BoxView cover;
        private UXDivers.Grial.CardView stickyBreadcrumb;
        private Grid listContainer;
        private ExtendedCollectionView listItems;
        private SearchBox secondSearch;

        /// <summary>
        /// InitializeComponent has to run first, because every handler below reads the named fields
        /// it fills.
        /// </summary>
        public StoreMenuPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Paired with the removal in OnDisappearing, so each appearance adds exactly one
            // subscription and a hidden page has none.
            secondSearch.Desactived += Search_WillDesactivate;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            secondSearch.Desactived -= Search_WillDesactivate;
        }

        /// <summary>
        /// Lifts the menu so the search row reaches the top, fades the categories out and the
        /// search results in, then hands the focus to the second search box.
        /// </summary>
        async void Search_Tapped(object sender, EventArgs e)
        {
            // The upward shift equals the combined height of the three header pieces: with heights
            // 40, 200 and 20 the list moves to -260, which brings the search row to the top.
            double offsetScroll = -(messages.Height + carousel.Height + indicatorView.Height);
            list.ScrollToTopCommand?.Execute(null);
            // Set only on iOS while the animation runs, and cleared once the focus has been handed
            // over.
            secondSearch.WillFocus = Device.RuntimePlatform == Device.iOS;
            // Started before the animations, so the WhenAll below lasts at least 150 ms even if
            // every fade finishes sooner.
            var animDelay = Task.Delay(150);
            // Made visible before the fades start; otherwise the cover's fade to 1 would play
            // unseen.
            listContainer.IsVisible = true;
            cover.IsVisible = true;
            await Task.WhenAll(
                list.TranslateTo(0, offsetScroll, 150),
                categoriesContainer.FadeTo(0, 150),
                nameContainer.FadeTo(0, 150),
                messages.FadeTo(0, 150),
                cover.FadeTo(1, 150),
                animDelay
            );
            // Runs only after the whole group above finishes, so the results appear once the
            // header is gone.
            await listItems.FadeTo(1, 150);
            secondSearch.IsVisible = true;
            secondSearch.IsSearchFocused = true;
            // The overlay stops taking input while the search is open, and Search_WillDesactivate
            // turns it back on.
            searchGesture.InputTransparent = true;
            secondSearch.WillFocus = false;
        }

        /// <summary>
        /// The second search box lost its focus: the menu comes back as it was.
        /// </summary>
        async void Search_WillDesactivate(object sender, EventArgs e)
        {
            // Started first, so awaiting it after the results fade adds no extra wait when that
            // fade already took 150 ms.
            var animDelay = Task.Delay(150);
            secondSearch.IsVisible = false;
            secondSearch.WillFocus = Device.RuntimePlatform == Device.iOS;
            await listItems.FadeTo(0, 150);
            await animDelay;
            await Task.WhenAll(
                list.TranslateTo(0, 0, 150),
                categoriesContainer.FadeTo(1, 150),
                nameContainer.FadeTo(1, 150),
                messages.FadeTo(1, 150),
                cover.FadeTo(0, 150)
            );
            secondSearch.WillFocus = false;
            // These are hidden only after the fades end, so the reverse animation stays visible.
            // The results list is then scrolled back to the top for the next search.
            cover.IsVisible = false;
            listContainer.IsVisible = false;
            searchGesture.InputTransparent = false;
            listItems.ScrollToTopCommand?.Execute(null);
        }

        private sealed class CategoryTemplateLoader
        {
            internal object[] parentValues;
            internal StoreMenuPage root;

            /// <summary>
            /// root must be set before this is called, and each call builds a fresh view from the
            /// page's template.
            /// </summary>
            internal object LoadDataTemplate()
            {
                return root.CreateCategoryTemplate().CreateContent();
            }
        }

        private sealed class ItemTemplateLoader
        {
            internal object[] parentValues;
            internal StoreMenuPage root;

            internal object LoadDataTemplate()
            {
                return root.CreateDailySpecialCellTemplate().CreateContent();
            }
        }

        private sealed class TemplateItemTemplateLoader
        {
            internal object[] parentValues;
            internal StoreMenuPage root;

            internal object LoadDataTemplate()
            {
                return root.CreateTemplateItemCellTemplate().CreateContent();
            }
        }

        private sealed class BannerTemplateLoader
        {
            internal object[] parentValues;
            internal StoreMenuPage root;

            internal object LoadDataTemplate()
            {
                return root.CreateBannerTemplate().CreateContent();
            }
        }

        private sealed class ListItemTemplateLoader
        {
            internal object[] parentValues;
            internal StoreMenuPage root;

            internal object LoadDataTemplate()
            {
                return root.CreateDailySpecialTemplate().CreateContent();
            }
        }
    }
}
