/*
 * Builds the row template for the customizer page's quantity list. Every element's state comes
 * from bindings to the row item's properties: IsDisabled, IsUsed, OutOfStock, HasAttributes,
 * Amount and its Add/Sub amount commands. Conditional values such as visibility, colour and font
 * are built as markup-extension objects in code and turned into Binding instances through
 * ProvideBinding. Column 2 holds three stacked controls (the Add label, the out-of-stock frame and
 * the QuantitySelector), and their visibility conditions decide which one shows.
 */
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace Orders.Views
{
    public partial class CustomizerPage : ContentPageBase
    {
       
        /// <summary>
        /// Returns a template rather than a view, so a list can create one independent grid per
        /// item, each with its own extension instances and bindings.
        /// </summary>
        public DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // Columns are "Auto,*,Auto": column 0 holds the attribute icon, column 1 the name,
                // and column 2 the right-hand controls, which overlap and rely on visibility to
                // show one at a time.
                var mainGrid = new Grid()
                {
                    HeightRequest = 54,
                    ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*,Auto"),
                    Padding = new Thickness(22,0,22,0)
                };
                var notDisabled = new NotExtension();
                notDisabled.SetBinding(NotExtension.ConditionProperty, new Binding("IsDisabled"));
                // When IsDisabled is true, the negated condition hides the whole row.
                mainGrid.SetBinding(VisualElement.IsVisibleProperty, ProvideBinding(notDisabled, VisualElement.IsVisibleProperty, mainGrid));

                var gestures = new TapGestureRecognizer();
                var tapCommand = new EvalExtension();
                tapCommand.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("IsUsed"));
                tapCommand.SetBinding(ExpressionWithDefaultParametersBase.BProperty, new Binding("OutOfStock"));
                tapCommand.SetBinding(ExpressionWithDefaultParametersBase.CProperty, new Binding("AddAmountCommand"));
                // Per the expression, tapping anywhere on the row does nothing (the command is
                // null) once the item is already used or out of stock; otherwise it runs
                // AddAmountCommand.
                tapCommand.SetValue(ExpressionWithDefaultParametersBase.ExpressionProperty, "A || B ? null : C");
                // The grid is passed after the recognizer as its parent, so the extension receives
                // the same target-then-ancestors chain as the other ProvideBinding calls.
                gestures.SetBinding(TapGestureRecognizer.CommandProperty, ProvideBinding(tapCommand, TapGestureRecognizer.CommandProperty, gestures, mainGrid));
                mainGrid.GestureRecognizers.Add(gestures);

                var attributeIcon = new Label
                {
                    FontSize = 20,
                    Text = "\uE955",
                    FontFamily = (string)Application.Current.Resources["IconsFontFamily"],
                    VerticalOptions = LayoutOptions.Center,
                };
                var attributeIconVisible = new EvalExtension();
                attributeIconVisible.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("HasAttributes"));
                attributeIconVisible.SetBinding(ExpressionWithDefaultParametersBase.BProperty, new Binding("IsUsed"));
                // The icon shows only when the item both has attributes and is used. For example,
                // HasAttributes true with IsUsed false hides it.
                attributeIconVisible.SetValue(ExpressionWithDefaultParametersBase.ExpressionProperty, "A & B");
                attributeIcon.SetBinding(VisualElement.IsVisibleProperty, ProvideBinding(attributeIconVisible, VisualElement.IsVisibleProperty, attributeIcon, mainGrid));
                mainGrid.Children.Add(attributeIcon);

                var nameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

                var nameFontFamily = new IfExtension();
                nameFontFamily.SetValue(IfExtension.ThenProperty, Application.Current.Resources["AppBoldFontFamily"]);
                nameFontFamily.SetValue(IfExtension.ElseProperty, Application.Current.Resources["AppFontFamily"]);
                nameFontFamily.SetBinding(IfExtension.ConditionProperty, new Binding("IsUsed"));
                // Used items get the bold font resource and unused items the regular one.
                // FontAttributes is also set below, so both the family and the attribute change
                // together.
                nameLabel.SetBinding(Label.FontFamilyProperty, ProvideBinding(nameFontFamily, Label.FontFamilyProperty, nameLabel, mainGrid));

                var nameTextColor = new EvalExtension();
                nameTextColor.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("OutOfStock"));
                nameTextColor.SetValue(ExpressionWithDefaultParametersBase.BProperty, (Color)Application.Current.Resources["BaseLightTextColor"]);
                nameTextColor.SetBinding(ExpressionWithDefaultParametersBase.CProperty, new Binding("IsUsed"));
                nameTextColor.SetValue(ExpressionWithDefaultParametersBase.DProperty, (Color)Application.Current.Resources["AccentColor"]);
                nameTextColor.SetValue(ExpressionWithDefaultParametersBase.EProperty, (Color)Application.Current.Resources["BaseTextColor"]);
                // Colour precedence is that OutOfStock wins, then IsUsed. For example, OutOfStock
                // true gives BaseLightTextColor even if IsUsed is true; OutOfStock false with
                // IsUsed true gives AccentColor; both false gives BaseTextColor.
                nameTextColor.SetValue(ExpressionWithDefaultParametersBase.ExpressionProperty, "A ? B : C ? D : E");
                nameLabel.SetBinding(Label.TextColorProperty, ProvideBinding(nameTextColor, Label.TextColorProperty, nameLabel, mainGrid));

                var nameFontAttributes = new IfExtension();
                nameFontAttributes.SetValue(IfExtension.ThenProperty, FontAttributes.Bold);
                nameFontAttributes.SetValue(IfExtension.ElseProperty, FontAttributes.None);
                nameFontAttributes.SetBinding(IfExtension.ConditionProperty, new Binding("IsUsed"));
                nameLabel.SetBinding(Label.FontAttributesProperty, ProvideBinding(nameFontAttributes, Label.FontAttributesProperty, nameLabel, mainGrid));
                mainGrid.Children.Add(nameLabel);

                // This is an invisible tap target spanning columns 0 and 1. It is added after the
                // icon and name, so it sits on top of them. It leaves column 2 free, so the
                // quantity controls stay reachable.
                var attributeBtn = new BoxView
                {
                    BackgroundColor = Color.Transparent,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumnSpan(attributeBtn, 2);
                var attributeBtnVisible = new EvalExtension();
                attributeBtnVisible.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("HasAttributes"));
                attributeBtnVisible.SetBinding(ExpressionWithDefaultParametersBase.BProperty, new Binding("IsUsed"));
                attributeBtnVisible.SetValue(ExpressionWithDefaultParametersBase.ExpressionProperty, "A & B");
                // This uses the same condition as the icon, so the attribute tap area exists only
                // when the icon is shown.
                attributeBtn.SetBinding(VisualElement.IsVisibleProperty, ProvideBinding(attributeBtnVisible, VisualElement.IsVisibleProperty, attributeBtn, mainGrid));

                var attributeTap = new TapGestureRecognizer();
                // The command comes from the BindingContext of root, the page-level object, not
                // from the row item. The row item itself is sent as the parameter through the "."
                // binding.
                attributeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ConfigureAttributesCommand", source: root));
                attributeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                attributeBtn.GestureRecognizers.Add(attributeTap);
                mainGrid.Children.Add(attributeBtn);

                var addAmountBtn = new Label
                {
                    Text = "Add",
                    TextColor = (Color)Application.Current.Resources["BaseLightTextColor"],
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                Grid.SetColumn(addAmountBtn, 2);
                var addAmountVisible = new EvalExtension();
                addAmountVisible.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("Amount"));
                addAmountVisible.SetBinding(ExpressionWithDefaultParametersBase.BProperty, new Binding("OutOfStock"));
                // Shown only for an in-stock item with zero amount. For example, Amount 0 and
                // OutOfStock false shows "Add", while Amount 0 and OutOfStock true hides it and
                // the out-of-stock frame appears instead.
                addAmountVisible.SetValue(ExpressionWithDefaultParametersBase.ExpressionProperty, "A == 0 & !B");
                addAmountBtn.SetBinding(VisualElement.IsVisibleProperty, ProvideBinding(addAmountVisible, VisualElement.IsVisibleProperty, addAmountBtn, mainGrid));

                var addAmountTap = new TapGestureRecognizer();
                // This calls the same AddAmountCommand as the row tap, but without the
                // IsUsed/OutOfStock guard. The label is only visible in the zero-amount, in-stock
                // case anyway.
                addAmountTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("AddAmountCommand"));
                addAmountBtn.GestureRecognizers.Add(addAmountTap);
                mainGrid.Children.Add(addAmountBtn);

                var surface = new Frame
                {
                    Padding = new Thickness(8, 2),
                    CornerRadius = 2,
                    HasShadow = false,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    BorderColor = (Color)Application.Current.Resources["BaseLightTextColor"]
                };
                Grid.SetColumn(surface, 2);
                // Visible exactly when OutOfStock is true, which is the case the Add label and the
                // QuantitySelector both exclude with !B.
                surface.SetBinding(VisualElement.IsVisibleProperty, new Binding("OutOfStock"));

                var outOfStockLbl = new Label
                {
                    Text = "Out of Stock",
                    TextColor = (Color)Application.Current.Resources["BaseLightTextColor"],
                    FontSize = Device.Idiom == TargetIdiom.Tablet ? 14 : 12
                };
                surface.Content = outOfStockLbl;
                mainGrid.Children.Add(surface);

                var specialAdder = new QuantitySelector();
                Grid.SetColumn(specialAdder, 2);
                specialAdder.SetBinding(QuantitySelector.AmountProperty, new Binding("Amount"));
                specialAdder.SetBinding(QuantitySelector.AddAmountCommandProperty, new Binding("AddAmountCommand"));
                specialAdder.SetBinding(QuantitySelector.SubAmountCommandProperty, new Binding("SubAmountCommand"));
                // Shifts the selector 8 units right, into the grid's 22-unit right padding.
                specialAdder.TranslationX = 8;
                specialAdder.HorizontalOptions = LayoutOptions.End;
                var specialAdderVisible = new EvalExtension();
                specialAdderVisible.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("Amount"));
                specialAdderVisible.SetBinding(ExpressionWithDefaultParametersBase.BProperty, new Binding("OutOfStock"));
                // This is the counterpart of the Add label's condition. For example, Amount 3 and
                // OutOfStock false shows the selector. Since Amount can't be both 0 and > 0, at
                // most one of the two is visible.
                specialAdderVisible.SetValue(ExpressionWithDefaultParametersBase.ExpressionProperty, "A > 0 & !B");
                specialAdder.SetBinding(VisualElement.IsVisibleProperty, ProvideBinding(specialAdderVisible, VisualElement.IsVisibleProperty, specialAdder, mainGrid));
                mainGrid.Children.Add(specialAdder);

                var separator = new BoxView
                {
                    HeightRequest = 1,
                    BackgroundColor = Color.FromRgb(245, 245, 245),
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(-22,0)
                };
                Grid.SetColumnSpan(separator, 3);
                mainGrid.Children.Add(separator);

                return mainGrid;
            });
        }

        /// <summary>
        /// Builds a minimal XAML service context so a markup extension can be evaluated from code.
        /// targetAndParents must list the target object first, then its ancestors, followed by the
        /// property being set. The Binding the extension returns is then applied by the caller with
        /// SetBinding.
        /// </summary>
        private static Binding ProvideBinding(IMarkupExtension<Binding> extension, BindableProperty property, params object[] targetAndParents)
        {
            var serviceProvider = new XamlServiceProvider();
            var valueTarget = new SimpleValueTargetProvider(targetAndParents, property, null);
            serviceProvider.Add(typeof(IProvideValueTarget), valueTarget);
            // The same provider instance is registered for both services, so an extension asking
            // for either the value target or reference lookup gets the same object chain.
            serviceProvider.Add(typeof(IReferenceProvider), valueTarget);
            return extension.ProvideValue(serviceProvider);
        }
    }
}
