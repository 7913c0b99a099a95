/*
 * Builds the store menu page's view tree in code rather than from XAML. Named elements are
 * registered in a name scope, and data templates and a converter are added to Resources. The main
 * grid then gets a header list, a cover, a sticky breadcrumb, a search overlay and a shopping bag.
 * The name scope must be attached before any markup extension is evaluated through
 * ProvideMarkupValue.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace Orders.Views
{
    public partial class StoreMenuPage : ContentPageBase
    {
        /// <summary>
        /// The list's ItemsSource evaluates "A ? null : B", so the list is empty while
        /// secondSearch.WillFocus is true and shows CategoryItems otherwise.
        /// </summary>
        private void InitializeComponent()
        {
            var categoryTemplate = new DataTemplate();
            var itemTemplate = new DataTemplate();
            var templateItemTemplate = new DataTemplate();
            var bannerTemplate = new DataTemplate();
            var listItemTemplate = new DataTemplate();
            var itemTemplateSelector = new ItemTemplateSelector();
            var dealsItem = new ToolbarItem();
            var mainGrid = new Grid();
            var headerGrid = new Grid();
            var categoriesList = new ExtendedCollectionView();
            var breadcrumbGrid = new Grid();
            var previousCategoryLabel = new Label();
            var categoryNameLabel = new Label();
            var messageLabel = new Label();
            var stickyPreviousCategoryLabel = new Label();
            var stickyCategoryNameLabel = new Label();
            var userConfigurationBar = new UserConfigurationBar();
            var shoppingBag = new ShoppingBagFloating();

            root = this;
            list = new ExtendedListView();
            messages = new InlinePageMessage();
            carousel = new CarouselView();
            indicatorView = new IndicatorView();
            search = new SearchBox();
            searchGesture = new BoxView();
            categoriesContainer = new Grid();
            nameContainer = new Grid();
            banner = new BannerImage();
            cover = new BoxView();
            stickyBreadcrumb = new UXDivers.Grial.CardView();
            listContainer = new Grid();
            listItems = new ExtendedCollectionView();
            secondSearch = new SearchBox();

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            RegisterElementName(nameScope, "root", this);
            RegisterElementName(nameScope, "list", list);
            RegisterElementName(nameScope, "messages", messages);
            RegisterElementName(nameScope, "carousel", carousel);
            RegisterElementName(nameScope, "indicatorView", indicatorView);
            RegisterElementName(nameScope, "search", search);
            RegisterElementName(nameScope, "searchGesture", searchGesture);
            RegisterElementName(nameScope, "categoriesContainer", categoriesContainer);
            RegisterElementName(nameScope, "nameContainer", nameContainer);
            RegisterElementName(nameScope, "banner", banner);
            RegisterElementName(nameScope, "cover", cover);
            RegisterElementName(nameScope, "stickyBreadcrumb", stickyBreadcrumb);
            RegisterElementName(nameScope, "listContainer", listContainer);
            RegisterElementName(nameScope, "listItems", listItems);
            RegisterElementName(nameScope, "secondSearch", secondSearch);

            Title = "Menu";

            // Resources
            Resources.Add("BooleanNotConverter", new BooleanNotConverter());

            ((IDataTemplate)categoryTemplate).LoadTemplate = new CategoryTemplateLoader { parentValues = new object[] { categoryTemplate, this }, root = this }.LoadDataTemplate;
            Resources.Add("CategoryTemplate", categoryTemplate);

            ((IDataTemplate)itemTemplate).LoadTemplate = new ItemTemplateLoader { parentValues = new object[] { itemTemplate, this }, root = this }.LoadDataTemplate;
            Resources.Add("ItemTemplate", itemTemplate);

            ((IDataTemplate)templateItemTemplate).LoadTemplate = new TemplateItemTemplateLoader { parentValues = new object[] { templateItemTemplate, this }, root = this }.LoadDataTemplate;
            Resources.Add("TemplateItemTemplate", templateItemTemplate);

            itemTemplateSelector.ItemTemplate = itemTemplate;
            itemTemplateSelector.TemplateItemTemplate = templateItemTemplate;
            Resources.Add("ItemTemplateSelector2", itemTemplateSelector);

            // Toolbar
            dealsItem.Text = "Deals";
            dealsItem.SetBinding(MenuItem.CommandProperty, "DealsCommand");
            ToolbarItems.Add(dealsItem);

            mainGrid.RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*");
            mainGrid.RowSpacing = 0;

            // Category list
            Grid.SetRow(list, 1);
            list.ItemTemplate = itemTemplateSelector;
            list.RowHeight = 130;
            list.SeparatorVisibility = SeparatorVisibility.None;
            list.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            list.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
            list.BackgroundColor = Color.Transparent;
            list.SetBinding(ExtendedListView.ScrollToTopCommandProperty, "ScrollItemsToTopCommand");
            list.SetBinding(VisualElement.InputTransparentProperty, new Binding("IsActive", source: secondSearch));

            var categoryItemsEval = new UXDivers.Grial.EvalExtension();
            categoryItemsEval.SetBinding(UXDivers.Grial.ExpressionWithDefaultParametersBase.AProperty, new Binding("WillFocus", source: secondSearch));
            categoryItemsEval.SetBinding(UXDivers.Grial.ExpressionWithDefaultParametersBase.BProperty, new Binding("CategoryItems"));
            categoryItemsEval.SetValue(UXDivers.Grial.ExpressionWithDefaultParametersBase.ExpressionProperty, "A ? null : B");
            list.SetBinding(ListView.ItemsSourceProperty, (BindingBase)ProvideMarkupValue(categoryItemsEval, nameScope, ListView.ItemsSourceProperty, list));

            // List header
            headerGrid.RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,Auto,Auto,Auto,Auto,Auto");
            headerGrid.RowSpacing = 0;
            headerGrid.Children.Add(messages);

            Grid.SetRow(carousel, 1);
            carousel.SetBinding(ItemsView.ItemsSourceProperty, "BannerImages");
            carousel.IndicatorView = indicatorView;
            carousel.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
            carousel.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            carousel.HeightRequest = 180;
            carousel.SetBinding(VisualElement.IsVisibleProperty, "ShowHeader");
            carousel.VerticalOptions = LayoutOptions.Start;
            ((IDataTemplate)bannerTemplate).LoadTemplate = new BannerTemplateLoader { parentValues = new object[] { bannerTemplate, carousel, headerGrid, list, mainGrid, this }, root = this }.LoadDataTemplate;
            carousel.ItemTemplate = bannerTemplate;
            headerGrid.Children.Add(carousel);

            Grid.SetRow(indicatorView, 2);
            indicatorView.IndicatorSize = 8;
            indicatorView.SelectedIndicatorColor = Color.FromHex("#5C5C5C");
            indicatorView.IndicatorColor = Color.FromHex("#D8D8D8");
            indicatorView.HeightRequest = 40;
            indicatorView.SetBinding(VisualElement.IsVisibleProperty, "ShowHeader");
            headerGrid.Children.Add(indicatorView);

            Grid.SetRow(search, 3);
            search.VerticalOptions = LayoutOptions.Center;
            search.SetBinding(SearchBox.SearchStringProperty, new Binding("SearchString", BindingMode.TwoWay));
            var searchMarginIf = new UXDivers.Grial.IfExtension();
            searchMarginIf.SetValue(UXDivers.Grial.IfExtension.ThenProperty, "20,16,20,6");
            searchMarginIf.SetValue(UXDivers.Grial.IfExtension.ElseProperty, "20,6");
            searchMarginIf.SetBinding(UXDivers.Grial.IfExtension.ConditionProperty, "MobileAllowSearch");
            search.SetBinding(View.MarginProperty, (BindingBase)ProvideMarkupValue(searchMarginIf, nameScope, View.MarginProperty, search));
            search.SetBinding(VisualElement.IsVisibleProperty, "MobileAllowSearch");
            headerGrid.Children.Add(search);

            Grid.SetRow(searchGesture, 3);
            searchGesture.SetBinding(VisualElement.IsVisibleProperty, "MobileAllowSearch");
            var searchTap = new TapGestureRecognizer();
            searchTap.Tapped += Search_Tapped;
            searchGesture.GestureRecognizers.Add(searchTap);
            headerGrid.Children.Add(searchGesture);

            // Categories strip
            Grid.SetRow(categoriesContainer, 4);
            categoriesContainer.Margin = new Thickness(0, 12, 0, 6);
            categoriesContainer.HeightRequest = Device.Idiom == TargetIdiom.Phone ? 148 : Device.Idiom == TargetIdiom.Tablet ? 168 : 0;
            categoriesList.SetBinding(ItemsView.ItemsSourceProperty, "Categories");
            categoriesList.ItemTemplate = categoryTemplate;
            categoriesList.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
            categoriesList.SetBinding(ExtendedCollectionView.ScrollToItemCommandProperty, "ScrollToCategoryCommand");
            var categoriesLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
            var categorySpacingIf = new UXDivers.Grial.IfExtension();
            categorySpacingIf.SetValue(UXDivers.Grial.IfExtension.ThenProperty, "8");
            categorySpacingIf.SetValue(UXDivers.Grial.IfExtension.ElseProperty, "0");
            categorySpacingIf.SetBinding(UXDivers.Grial.IfExtension.ConditionProperty, "ShowCategoryShadows");
            categoriesLayout.SetBinding(LinearItemsLayout.ItemSpacingProperty, (BindingBase)ProvideMarkupValue(categorySpacingIf, nameScope, LinearItemsLayout.ItemSpacingProperty, categoriesLayout));
            categoriesList.ItemsLayout = categoriesLayout;
            categoriesContainer.Children.Add(categoriesList);
            headerGrid.Children.Add(categoriesContainer);

            // Selected category
            Grid.SetRow(nameContainer, 5);
            nameContainer.RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,Auto,Auto");
            nameContainer.RowSpacing = 0;
            nameContainer.VerticalOptions = LayoutOptions.Start;

            banner.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "SelectedCategory.BannerMedium");
            banner.SetValue(FFImageLoading.Forms.CachedImage.AspectProperty, Aspect.AspectFill);
            banner.Margin = new Thickness(0, 0, 0, 16);
            var bannerVisibleEval = new UXDivers.Grial.EvalExtension();
            bannerVisibleEval.SetBinding(UXDivers.Grial.ExpressionWithDefaultParametersBase.AProperty, "SelectedCategory.BannerMedium");
            bannerVisibleEval.AType = typeof(string);
            bannerVisibleEval.SetValue(UXDivers.Grial.ExpressionWithDefaultParametersBase.ExpressionProperty, "!string.IsNullOrEmpty(A)");
            banner.SetBinding(VisualElement.IsVisibleProperty, (BindingBase)ProvideMarkupValue(bannerVisibleEval, nameScope, VisualElement.IsVisibleProperty, banner));
            var bannerTap = new TapGestureRecognizer();
            bannerTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowVerticalBannerCommand");
            bannerTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "SelectedCategory.BannerVertical");
            banner.GestureRecognizers.Add(bannerTap);
            nameContainer.Children.Add(banner);

            Grid.SetRow(breadcrumbGrid, 1);
            breadcrumbGrid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*");
            breadcrumbGrid.ColumnSpacing = 0;

            SetUpPreviousCategoryLabel(previousCategoryLabel, nameScope);
            breadcrumbGrid.Children.Add(previousCategoryLabel);

            SetUpCategoryNameLabel(categoryNameLabel, nameScope);
            breadcrumbGrid.Children.Add(categoryNameLabel);
            nameContainer.Children.Add(breadcrumbGrid);

            Grid.SetRow(messageLabel, 2);
            messageLabel.SetBinding(Label.TextProperty, "SelectedCategory.Message");
            messageLabel.TextColor = (Color)GetStaticResource("BaseLightTextColor", nameScope, Label.TextColorProperty, messageLabel);
            messageLabel.FontSize = 13;
            messageLabel.Margin = new Thickness(20, 6);
            messageLabel.VerticalOptions = LayoutOptions.Start;
            var messageVisibleEval = new UXDivers.Grial.EvalExtension();
            messageVisibleEval.SetBinding(UXDivers.Grial.ExpressionWithDefaultParametersBase.AProperty, "SelectedCategory.Message");
            messageVisibleEval.AType = typeof(string);
            messageVisibleEval.SetValue(UXDivers.Grial.ExpressionWithDefaultParametersBase.ExpressionProperty, "!string.IsNullOrEmpty(A)");
            messageLabel.SetBinding(VisualElement.IsVisibleProperty, (BindingBase)ProvideMarkupValue(messageVisibleEval, nameScope, VisualElement.IsVisibleProperty, messageLabel));
            nameContainer.Children.Add(messageLabel);
            headerGrid.Children.Add(nameContainer);

            list.Header = headerGrid;
            mainGrid.Children.Add(list);

            // Cover
            Grid.SetRow(cover, 1);
            cover.BackgroundColor = (Color)GetStaticResource("BasePageColor", nameScope, VisualElement.BackgroundColorProperty, cover);
            cover.Opacity = 0;
            cover.IsVisible = false;
            var coverHeightEval = new UXDivers.Grial.EvalExtension();
            coverHeightEval.SetBinding(UXDivers.Grial.ExpressionWithDefaultParametersBase.AProperty, new Binding("Height", source: list));
            coverHeightEval.SetValue(UXDivers.Grial.ExpressionWithDefaultParametersBase.ExpressionProperty, "A / 1.5");
            cover.SetBinding(VisualElement.HeightRequestProperty, (BindingBase)ProvideMarkupValue(coverHeightEval, nameScope, VisualElement.HeightRequestProperty, cover));
            cover.VerticalOptions = LayoutOptions.End;
            mainGrid.Children.Add(cover);

            // Sticky breadcrumb
            stickyBreadcrumb.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*");
            stickyBreadcrumb.SetValue(UXDivers.Grial.CardView.ColumnSpacingProperty, 0d);
            stickyBreadcrumb.VerticalOptions = LayoutOptions.End;
            stickyBreadcrumb.SetValue(UXDivers.Grial.CardView.CornerRadiusProperty, 0d);
            stickyBreadcrumb.SetValue(UXDivers.Grial.CardView.PaddingProperty, new Thickness(0, 8));

            SetUpPreviousCategoryLabel(stickyPreviousCategoryLabel, nameScope);
            stickyBreadcrumb.Children.Add(stickyPreviousCategoryLabel);

            SetUpCategoryNameLabel(stickyCategoryNameLabel, nameScope);
            stickyBreadcrumb.Children.Add(stickyCategoryNameLabel);
            mainGrid.Children.Add(stickyBreadcrumb);

            userConfigurationBar.SetValue(Prism.Mvvm.ViewModelLocator.AutowireViewModelProperty, true);
            mainGrid.Children.Add(userConfigurationBar);

            // Search results
            Grid.SetRow(listContainer, 1);
            listContainer.TranslationY = 80;
            listContainer.SetBinding(View.MarginProperty, "KeyboardMargin");
            listContainer.IsVisible = false;
            listContainer.BackgroundColor = Color.Transparent;

            listItems.Opacity = 0;
            listItems.SetBinding(ItemsView.ItemsSourceProperty, "Items");
            listItems.SetBinding(SelectableItemsView.SelectedItemProperty, new Binding("SelectedItem", BindingMode.TwoWay));
            listItems.SelectionMode = SelectionMode.Single;
            listItems.SetBinding(ExtendedCollectionView.ScrollToTopCommandProperty, new Binding("ScrollToTopCommand", BindingMode.OneWayToSource));
            listItems.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            listItems.BackgroundColor = Color.White;
            listItems.Margin = new Thickness(0, 0, 0, 80);
            ((IDataTemplate)listItemTemplate).LoadTemplate = new ListItemTemplateLoader { parentValues = new object[] { listItemTemplate, listItems, listContainer, mainGrid, this }, root = this }.LoadDataTemplate;
            listItems.ItemTemplate = listItemTemplate;
            listContainer.Children.Add(listItems);
            mainGrid.Children.Add(listContainer);

            Grid.SetRow(secondSearch, 1);
            secondSearch.SetBinding(SearchBox.SearchStringProperty, new Binding("SearchString", BindingMode.TwoWay));
            secondSearch.Margin = new Thickness(20, 16, 20, 0);
            secondSearch.IsVisible = false;
            secondSearch.VerticalOptions = LayoutOptions.Start;
            secondSearch.SetValue(SearchBox.UseShadowProperty, false);
            secondSearch.SetBinding(SearchBox.IsSearchFocusedProperty, new Binding("IsSearchFocused", BindingMode.TwoWay));
            mainGrid.Children.Add(secondSearch);

            // Shopping bag
            Grid.SetRow(shoppingBag, 1);
            shoppingBag.VerticalOptions = LayoutOptions.End;
            shoppingBag.HorizontalOptions = LayoutOptions.End;
            shoppingBag.TranslationX = Device.RuntimePlatform == Device.Android ? -22 : Device.RuntimePlatform == Device.iOS ? -33 : 0;
            shoppingBag.TranslationY = Device.RuntimePlatform == Device.Android ? -22 : Device.RuntimePlatform == Device.iOS ? -33 : 0;
            mainGrid.Children.Add(shoppingBag);

            Content = mainGrid;
        }

        /// <summary>
        /// Called for both the header breadcrumb and the sticky breadcrumb so the two labels are
        /// styled alike.
        /// </summary>
        private void SetUpPreviousCategoryLabel(Label label, INameScope nameScope)
        {
            // A previous category "Drinks" is shown as "Drinks >".
            label.SetBinding(Label.TextProperty, new Binding("PreviousCategory", stringFormat: "{0} >"));
            label.TextColor = (Color)GetStaticResource("BaseLightTextColor", nameScope, Label.TextColorProperty, label);
            // 16 on phone, 26 on tablet, 0 on any other idiom.
            label.FontSize = Device.Idiom == TargetIdiom.Phone ? 16 : Device.Idiom == TargetIdiom.Tablet ? 26 : 0;
            label.FontFamily = (string)GetStaticResource("AppBoldFontFamily", nameScope, Label.FontFamilyProperty, label);
            label.SetBinding(VisualElement.IsVisibleProperty, "HasPreviousCategory");
            label.VerticalOptions = LayoutOptions.Center;
            label.Margin = new Thickness(20, 0, 0, 0);
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "BackCategoryCommand");
            label.GestureRecognizers.Add(backTap);
        }

        /// <summary>
        /// Shared by both breadcrumbs, like the previous-category setup.
        /// </summary>
        private void SetUpCategoryNameLabel(Label label, INameScope nameScope)
        {
            Grid.SetColumn(label, 1);
            label.SetBinding(Label.TextProperty, "SelectedCategory.Name");
            label.FontFamily = (string)GetStaticResource("AppBoldFontFamily", nameScope, Label.FontFamilyProperty, label);
            label.FontSize = 20;
            label.HorizontalOptions = LayoutOptions.Start;
            var marginEval = new UXDivers.Grial.EvalExtension();
            marginEval.SetBinding(UXDivers.Grial.ExpressionWithDefaultParametersBase.AProperty, "HasPreviousCategory");
            marginEval.SetValue(UXDivers.Grial.ExpressionWithDefaultParametersBase.BProperty, "6,0,0,0");
            marginEval.SetValue(UXDivers.Grial.ExpressionWithDefaultParametersBase.CProperty, "20,0,0,0");
            // With a previous category the left margin is 6 so the name follows the "… >" label;
            // without one it is 20.
            marginEval.SetValue(UXDivers.Grial.ExpressionWithDefaultParametersBase.ExpressionProperty, "A ? B : C");
            label.SetBinding(View.MarginProperty, (BindingBase)ProvideMarkupValue(marginEval, nameScope, View.MarginProperty, label));
            label.LineBreakMode = LineBreakMode.TailTruncation;
        }

        /// <summary>
        /// Registers the element under its name in the scope.
        /// </summary>
        private static void RegisterElementName(INameScope nameScope, string name, Element element)
        {
            nameScope.RegisterName(name, element);
            // An existing StyleId is kept; only an unset one takes the name.
            if (element.StyleId == null)
                element.StyleId = name;
        }

        private object GetStaticResource(string key, INameScope nameScope, BindableProperty property, object target)
        {
            return ProvideMarkupValue(new StaticResourceExtension { Key = key }, nameScope, property, target);
        }

        private object ProvideMarkupValue(IMarkupExtension extension, INameScope nameScope, object targetProperty, object target)
        {
            // The target and this page form the parent chain the extension can walk when resolving
            // static resources.
            var valueTargetProvider = new SimpleValueTargetProvider(new object[] { target, this }, targetProperty, nameScope);
            var serviceProvider = new XamlServiceProvider();
            serviceProvider.Add(typeof(IProvideValueTarget), valueTargetProvider);
            // The same provider serves name references, so extensions can find elements registered
            // in nameScope.
            serviceProvider.Add(typeof(IReferenceProvider), valueTargetProvider);
            return extension.ProvideValue(serviceProvider);
        }
    }
}
