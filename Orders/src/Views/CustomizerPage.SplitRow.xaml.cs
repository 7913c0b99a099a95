/*
 * Builds one item row in code as a Grid whose children bind to the row's binding context: Amount,
 * IsUsed, OutOfStock, HasAttributes, IsAdvanceHalfAndHalfEnabled, the half quantities and several
 * commands. Row 0 holds the name in column 0 and a split selector in column 1. Column 2 holds
 * whichever of an Add label, an out-of-stock badge or a quantity selector the conditions allow.
 * Row 1 holds the advanced half-and-half selector. Visibility, colors and fonts come from small
 * expressions built by Eval and If, and ApplyExpression turns each one into a Binding through a
 * minimal IProvideValueTarget provider.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Commands;
using Prism.Mvvm;
using Rg.Plugins.Popup.Services;
using Shared;
using UXDivers.Grial;
using Xamanimation;

namespace Orders.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomizerPage : ContentPageBase
    {
        /// <summary>
        /// Attached string property whose default is "Selected", so any bindable object that never
        /// sets it reads "Selected".
        /// </summary>
        public static BindableProperty RadioStateProperty =
            BindableProperty.CreateAttached("RadioState", typeof(string), typeof(CustomizerPage), "Selected");

        /// <summary>
        /// Standard attached-property setter; the value is stored on the given object, not on the
        /// page.
        /// </summary>
        public static void SetRadioState(BindableObject bindable, string value)
        {
            bindable.SetValue(RadioStateProperty, value);
        }

        /// <summary>
        /// Reads the attached value and casts it to string, returning the default when nothing was
        /// set.
        /// </summary>
        public static string GetRadioState(BindableObject bindable)
        {
            return (string)bindable.GetValue(RadioStateProperty);
        }

        /// <summary>
        /// Creates a fresh row for each call; every dynamic part is a binding, so the row follows
        /// whatever binding context it later receives.
        /// </summary>
        private View CreateModifierItemView()
        {
            // Row 0 has a fixed height of 64 and row 1 sizes to the advanced selector; the three
            // star columns split the width equally inside 22 units of horizontal padding.
            var itemGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(64) },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowSpacing = 0,
                Padding = new Thickness(22, 0)
            };

            var itemTap = new TapGestureRecognizer();
            // The tap command is null while the item is used or out of stock, so tapping does
            // nothing then; otherwise it is AddAmountCommand. For example, with IsUsed false and
            // OutOfStock false, a tap on the row runs AddAmountCommand.
            var itemTapCommand = Eval("A || B ? null : C");
            itemTapCommand.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("IsUsed"));
            itemTapCommand.SetBinding(ExpressionWithDefaultParametersBase.BProperty, new Binding("OutOfStock"));
            itemTapCommand.SetBinding(ExpressionWithDefaultParametersBase.CProperty, new Binding("AddAmountCommand"));
            // The recognizer sits on the whole row grid, so a tap anywhere on it uses this
            // command.
            ApplyExpression(itemTap, TapGestureRecognizer.CommandProperty, itemTapCommand);
            itemGrid.GestureRecognizers.Add(itemTap);

            var nameGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var attributesIcon = new Label
            {
                Text = "\uE955",
                FontFamily = (string)FindResource("IconsFontFamily"),
                VerticalOptions = LayoutOptions.Center,
                FontSize = 20
            };
            // The icon shows only when HasAttributes and IsUsed are both true.
            var attributesIconVisible = Eval("A & B");
            attributesIconVisible.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("HasAttributes"));
            attributesIconVisible.SetBinding(ExpressionWithDefaultParametersBase.BProperty, new Binding("IsUsed"));
            ApplyExpression(attributesIcon, VisualElement.IsVisibleProperty, attributesIconVisible);
            nameGrid.Children.Add(attributesIcon);

            var nameLabel = new Label();
            // Column 1 places the name to the right of the icon in the inner grid.
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            // Font resources are looked up once here and passed as constants; only the choice
            // between them is bound to IsUsed.
            ApplyExpression(nameLabel, Label.FontFamilyProperty,
                If("IsUsed", FindResource("AppBoldFontFamily"), FindResource("AppFontFamily")));
            // Nested condition: out of stock wins and gives the light text color; otherwise a used
            // item gets the accent color, and any other item gets the base color. For example,
            // OutOfStock false and IsUsed true gives AccentColor.
            var nameColor = Eval("A ? B : C ? D : E");
            nameColor.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("OutOfStock"));
            nameColor.SetValue(ExpressionWithDefaultParametersBase.BProperty, FindResource("BaseLightTextColor"));
            nameColor.SetBinding(ExpressionWithDefaultParametersBase.CProperty, new Binding("IsUsed"));
            nameColor.SetValue(ExpressionWithDefaultParametersBase.DProperty, FindResource("AccentColor"));
            nameColor.SetValue(ExpressionWithDefaultParametersBase.EProperty, FindResource("BaseTextColor"));
            ApplyExpression(nameLabel, Label.TextColorProperty, nameColor);
            ApplyExpression(nameLabel, Label.FontAttributesProperty, If("IsUsed", "Bold", "None"));
            nameLabel.VerticalOptions = LayoutOptions.Center;
            nameGrid.Children.Add(nameLabel);

            // A transparent box spanning both inner columns acts as a tap target over the icon and
            // name. It is added after them, so it lies on top.
            var attributesArea = new BoxView
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumnSpan(attributesArea, 2);
            // Same condition as the icon, so the tap target exists only when the icon is shown.
            var attributesAreaVisible = Eval("A & B");
            attributesAreaVisible.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("HasAttributes"));
            attributesAreaVisible.SetBinding(ExpressionWithDefaultParametersBase.BProperty, new Binding("IsUsed"));
            ApplyExpression(attributesArea, VisualElement.IsVisibleProperty, attributesAreaVisible);
            var attributesTap = new TapGestureRecognizer();
            // The command is read from the context of the element named "root" rather than from
            // the item. The parameter binding "." passes the item itself, so the command knows
            // which row was tapped.
            attributesTap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.ConfigureAttributesCommand", source: FindByName("root")));
            attributesTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            attributesArea.GestureRecognizers.Add(attributesTap);
            nameGrid.Children.Add(attributesArea);

            // No row or column is set, so the name grid lands in row 0, column 0.
            itemGrid.Children.Add(nameGrid);

            var splitSelector = new SplitSelector
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 50
            };
            Grid.SetColumn(splitSelector, 1);
            splitSelector.SetBinding(SplitSelector.AmountProperty, new Binding("Amount"));
            splitSelector.SetBinding(SplitSelector.SelectedSplitOptionProperty, new Binding("SelectedSplitOption", BindingMode.OneWay));
            splitSelector.SetBinding(SplitSelector.SelectSplitOptionCommandProperty, new Binding("SelectSplitOptionCommand"));
            // Visible when Amount is above zero and the advanced mode is off. Here the A parameter
            // is declared as double for the comparison with 0.
            var splitSelectorVisible = Eval("A > 0 & !B");
            splitSelectorVisible.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("Amount"));
            splitSelectorVisible.AType = typeof(double);
            splitSelectorVisible.SetBinding(ExpressionWithDefaultParametersBase.BProperty, new Binding("IsAdvanceHalfAndHalfEnabled"));
            ApplyExpression(splitSelector, VisualElement.IsVisibleProperty, splitSelectorVisible);
            itemGrid.Children.Add(splitSelector);

            var addLabel = new Label
            {
                Text = "Add",
                TextColor = (Color)FindResource("BaseLightTextColor"),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(addLabel, 2);
            // Column 2 is shared by the Add label, the out-of-stock badge and the quantity
            // selector, and their conditions decide which shows. For example, Amount 0, in stock
            // and advanced mode off shows only Add; Amount 2 with both flags false shows only the
            // quantity selector.
            var addLabelVisible = Eval("A == 0 & !B & !C");
            addLabelVisible.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("Amount"));
            addLabelVisible.SetBinding(ExpressionWithDefaultParametersBase.BProperty, new Binding("OutOfStock"));
            addLabelVisible.SetBinding(ExpressionWithDefaultParametersBase.CProperty, new Binding("IsAdvanceHalfAndHalfEnabled"));
            ApplyExpression(addLabel, VisualElement.IsVisibleProperty, addLabelVisible);
            itemGrid.Children.Add(addLabel);

            var outOfStockFrame = new Frame
            {
                Padding = new Thickness(8, 2),
                CornerRadius = 2,
                HasShadow = false,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                BorderColor = (Color)FindResource("BaseLightTextColor")
            };
            Grid.SetColumn(outOfStockFrame, 2);
            // The badge is bound straight to OutOfStock, with no expression.
            outOfStockFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("OutOfStock"));
            outOfStockFrame.Content = new Label
            {
                Text = "Out of Stock",
                TextColor = (Color)FindResource("BaseLightTextColor"),
                FontSize = new OnIdiom<double> { Phone = 12, Tablet = 14 }
            };
            itemGrid.Children.Add(outOfStockFrame);

            var quantitySelector = new QuantitySelector
            {
                HorizontalOptions = LayoutOptions.End,
                TranslationX = 8
            };
            Grid.SetColumn(quantitySelector, 2);
            quantitySelector.SetBinding(QuantitySelector.AmountProperty, new Binding("Amount"));
            quantitySelector.SetBinding(QuantitySelector.AddAmountCommandProperty, new Binding("AddAmountCommand"));
            quantitySelector.SetBinding(QuantitySelector.SubAmountCommandProperty, new Binding("SubAmountCommand"));
            // Same rule as the split selector: some amount is chosen and the advanced mode is off.
            var quantitySelectorVisible = Eval("A > 0 & !B");
            quantitySelectorVisible.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("Amount"));
            quantitySelectorVisible.SetBinding(ExpressionWithDefaultParametersBase.BProperty, new Binding("IsAdvanceHalfAndHalfEnabled"));
            ApplyExpression(quantitySelector, VisualElement.IsVisibleProperty, quantitySelectorVisible);
            itemGrid.Children.Add(quantitySelector);

            var advanceSplitSelector = new AdvanceSplitSelector
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 10)
            };
            // Placed in row 1 across all three columns, under the main row.
            Grid.SetRow(advanceSplitSelector, 1);
            Grid.SetColumnSpan(advanceSplitSelector, 3);
            advanceSplitSelector.SetBinding(AdvanceSplitSelector.LeftAmountProperty, new Binding("LeftQuantity"));
            advanceSplitSelector.SetBinding(AdvanceSplitSelector.RightAmountProperty, new Binding("RightQuantity"));
            advanceSplitSelector.SetBinding(AdvanceSplitSelector.AddAmountCommandProperty, new Binding("AddHalfQuantityCommand"));
            advanceSplitSelector.SetBinding(AdvanceSplitSelector.SubAmountCommandProperty, new Binding("SubHalfQuantityCommand"));
            // Shown only in advanced half-and-half mode, the opposite of the split and quantity
            // selectors.
            advanceSplitSelector.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAdvanceHalfAndHalfEnabled"));
            itemGrid.Children.Add(advanceSplitSelector);

            // The -22 margin cancels the grid's horizontal padding, so the line runs the full row
            // width.
            var separator = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.FromRgb(245, 245, 245),
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(-22, 0)
            };
            // With advanced mode on, the separator spans both rows, and End alignment puts it
            // below the advanced selector; otherwise it sits at the bottom of row 0.
            ApplyExpression(separator, Grid.RowSpanProperty, If("IsAdvanceHalfAndHalfEnabled", "2", "1"));
            Grid.SetColumnSpan(separator, 3);
            itemGrid.Children.Add(separator);

            return itemGrid;
        }

        /// <summary>
        /// Creates an expression extension holding only the text; callers then fill parameters A to
        /// E with bindings or fixed values before passing it to ApplyExpression.
        /// </summary>
        private static EvalExtension Eval(string expression)
        {
            var eval = new EvalExtension();
            eval.SetValue(ExpressionWithDefaultParametersBase.ExpressionProperty, expression);
            return eval;
        }

        /// <summary>
        /// Builds a condition bound to a property path of the binding context, returning the then
        /// value when true and the otherwise value when false.
        /// </summary>
        private static IfExtension If(string conditionPath, object then, object otherwise)
        {
            var condition = new IfExtension();
            condition.SetValue(IfExtension.ThenProperty, then);
            condition.SetValue(IfExtension.ElseProperty, otherwise);
            condition.SetBinding(IfExtension.ConditionProperty, new Binding(conditionPath));
            return condition;
        }

        /// <summary>
        /// Calls ProvideValue with a provider naming the target object and property, as XAML
        /// parsing would, then sets the returned Binding on the target. In every use here, the
        /// parameters are set before this call.
        /// </summary>
        private static void ApplyExpression(BindableObject target, BindableProperty property, IMarkupExtension<Binding> expression)
        {
            target.SetBinding(property, expression.ProvideValue(new ValueTargetProvider(target, property)));
        }

        /// <summary>
        /// Minimal service provider: GetService returns itself for IProvideValueTarget and null for
        /// any other service type, so extensions that ask for anything else receive null.
        /// </summary>
        private sealed class ValueTargetProvider : IServiceProvider, IProvideValueTarget
        {
            public ValueTargetProvider(object targetObject, object targetProperty)
            {
                TargetObject = targetObject;
                TargetProperty = targetProperty;
            }

            public object TargetObject { get; }

            public object TargetProperty { get; }

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(IProvideValueTarget) ? this : null;
            }
        }
    }
}
