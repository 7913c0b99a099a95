/*
 * Builds data templates for the page's categories, daily specials, template items and banners.
 * Each one except the type-only special template adds a tap gesture that runs a command taken from
 * root's binding context and passes the tapped item.
 */
using Xamarin.Forms;

namespace Orders.Views
{
    public partial class StoreMenuPage : ContentPageBase
    {
        #region Templates

        private DataTemplate CreateCategoryTemplate()
        {
            return new DataTemplate(() =>
            {
                var category = new CategoryTemplate();
                category.GestureRecognizers.Add(CreateTapGesture("BindingContext.SelectCategoryCommand"));
                return category;
            });
        }

        private DataTemplate CreateDailySpecialCellTemplate()
        {
            return new DataTemplate(() =>
            {
                var special = new DailySpecialTemplate();
                special.GestureRecognizers.Add(CreateTapGesture("BindingContext.SelectItemCommand"));
                // Cell templates must return a Cell, so the view is wrapped in a ViewCell; the
                // category and banner templates return bare views instead.
                return new ViewCell { View = special };
            });
        }

        private DataTemplate CreateTemplateItemCellTemplate()
        {
            return new DataTemplate(() =>
            {
                var item = new TemplateItemTemplate();
                item.GestureRecognizers.Add(CreateTapGesture("BindingContext.SelectItemCommand"));
                return new ViewCell { View = item };
            });
        }

        private DataTemplate CreateBannerTemplate()
        {
            return new DataTemplate(() =>
            {
                var image = new Image
                {
                    Aspect = Aspect.AspectFill,
                    TranslationY = -1,
                    TranslationX = -1
                };
                // The path is resolved against each banner item, so those items must expose
                // ImageUrl.
                image.SetBinding(Image.SourceProperty, "ImageUrl");
                image.GestureRecognizers.Add(CreateTapGesture("BindingContext.BannerCommand"));
                return image;
            });
        }

        private DataTemplate CreateDailySpecialTemplate()
        {
            // Built from the type alone, so this template gets no tap gesture.
            return new DataTemplate(typeof(DailySpecialTemplate));
        }

        private TapGestureRecognizer CreateTapGesture(string commandPath)
        {
            var tap = new TapGestureRecognizer();
            // An explicit source is needed because the template's own BindingContext is the item,
            // not the page.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: root));
            // "." binds the whole item as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            return tap;
        }

        #endregion
    }
}
