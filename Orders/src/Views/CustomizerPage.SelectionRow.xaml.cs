/*
 * Builds, in code, the visual tree for one selectable option row: a three-column grid holding an
 * attributes icon, the option name, a check icon or out-of-stock badge, a transparent tap area and
 * a bottom separator. Every binding reads from the row's binding context, except the attributes
 * tap command, which reads from the element named "root". Markup extensions are evaluated on the
 * spot through CreateServiceProvider. That method hands each one the target element chain followed
 * by parentValues, so resource and name lookups can walk outward. LoadDataTemplate returns the
 * grid, and StaticResource and CreateServiceProvider serve only as its helpers.
 */
using System;
using System.Reflection;

using UXDivers.Grial;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace Orders.Views {
	public partial class CustomizerPage : ContentPageBase
	{
		private sealed partial class SelectionRow
		{
			internal object LoadDataTemplate()
			{
				// A single NameScope is attached to the grid and passed to every lookup below, so
				// resources and named references all resolve against the same scope.
				var scope = new NameScope();

				var grid = new Grid();
				NameScope.SetNameScope(grid, scope);
				grid.HeightRequest = 54;
				// The first column fits the attributes icon, the middle column takes the remaining
				// width for the name, and the last column fits the check icon or out-of-stock
				// badge.
				grid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*,Auto");
				grid.Padding = new Thickness(22, 0);

				// The grid's IsVisible binding is produced by a NotExtension whose condition is
				// bound to IsDisabled.
				var notDisabled = new NotExtension();
				notDisabled.SetBinding(NotExtension.ConditionProperty, new Binding("IsDisabled"));
				grid.SetBinding(
					VisualElement.IsVisibleProperty,
					((IMarkupExtension<Binding>)notDisabled).ProvideValue(CreateServiceProvider(scope, VisualElement.IsVisibleProperty, grid)));

				// A tap on the row runs the context's SelectOptionCommand; when attributesArea is
				// visible, it covers columns 0 and 1 with its own recognizer.
				var selectTap = new TapGestureRecognizer();
				selectTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SelectOptionCommand"));
				grid.GestureRecognizers.Add(selectTap);

				var attributesIcon = new Label();
				attributesIcon.FontSize = 20;
				attributesIcon.Text = "\ue955";
				attributesIcon.FontFamily = (string)StaticResource("IconsFontFamily", scope, Label.FontFamilyProperty, attributesIcon, grid);
				attributesIcon.VerticalOptions = LayoutOptions.Center;
				// The icon's visibility comes from the expression "A & B" over HasAttributes and
				// IsUsed, so both flags feed it.
				var attributesIconVisible = new EvalExtension();
				attributesIconVisible.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("HasAttributes"));
				attributesIconVisible.SetBinding(ExpressionWithDefaultParametersBase.BProperty, new Binding("IsUsed"));
				attributesIconVisible.SetValue(ExpressionWithDefaultParametersBase.ExpressionProperty, "A & B");
				attributesIcon.SetBinding(
					VisualElement.IsVisibleProperty,
					((IMarkupExtension<Binding>)attributesIconVisible).ProvideValue(CreateServiceProvider(scope, VisualElement.IsVisibleProperty, attributesIcon, grid)));
				grid.Children.Add(attributesIcon);

				var nameLabel = new Label();
				Grid.SetColumn(nameLabel, 1);
				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

				// Both font families are looked up once here, and only the choice between them
				// stays bound to IsUsed.
				var nameFont = new IfExtension();
				nameFont.SetValue(IfExtension.ThenProperty, StaticResource("AppBoldFontFamily", scope, IfExtension.ThenProperty, nameFont, nameLabel, grid));
				nameFont.SetValue(IfExtension.ElseProperty, StaticResource("AppFontFamily", scope, IfExtension.ElseProperty, nameFont, nameLabel, grid));
				nameFont.SetBinding(IfExtension.ConditionProperty, new Binding("IsUsed"));
				nameLabel.SetBinding(
					Label.FontFamilyProperty,
					((IMarkupExtension<Binding>)nameFont).ProvideValue(CreateServiceProvider(scope, Label.FontFamilyProperty, nameLabel, grid)));

				// With "A ? B : C ? D : E", OutOfStock true gives BaseLightTextColor whatever
				// IsUsed is; otherwise IsUsed true gives AccentColor and false gives
				// BaseTextColor. For example, OutOfStock false and IsUsed true yields AccentColor.
				var nameColor = new EvalExtension();
				nameColor.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("OutOfStock"));
				nameColor.SetValue(ExpressionWithDefaultParametersBase.BProperty, StaticResource("BaseLightTextColor", scope, ExpressionWithDefaultParametersBase.BProperty, nameColor, nameLabel, grid));
				nameColor.SetBinding(ExpressionWithDefaultParametersBase.CProperty, new Binding("IsUsed"));
				nameColor.SetValue(ExpressionWithDefaultParametersBase.DProperty, StaticResource("AccentColor", scope, ExpressionWithDefaultParametersBase.DProperty, nameColor, nameLabel, grid));
				nameColor.SetValue(ExpressionWithDefaultParametersBase.EProperty, StaticResource("BaseTextColor", scope, ExpressionWithDefaultParametersBase.EProperty, nameColor, nameLabel, grid));
				nameColor.SetValue(ExpressionWithDefaultParametersBase.ExpressionProperty, "A ? B : C ? D : E");
				nameLabel.SetBinding(
					Label.TextColorProperty,
					((IMarkupExtension<Binding>)nameColor).ProvideValue(CreateServiceProvider(scope, Label.TextColorProperty, nameLabel, grid)));

				// IsUsed also picks between the strings "Bold" and "None" as the value for
				// FontAttributes.
				var nameAttributes = new IfExtension();
				nameAttributes.SetValue(IfExtension.ThenProperty, "Bold");
				nameAttributes.SetValue(IfExtension.ElseProperty, "None");
				nameAttributes.SetBinding(IfExtension.ConditionProperty, new Binding("IsUsed"));
				nameLabel.SetBinding(
					Label.FontAttributesProperty,
					((IMarkupExtension<Binding>)nameAttributes).ProvideValue(CreateServiceProvider(scope, Label.FontAttributesProperty, nameLabel, grid)));

				nameLabel.VerticalOptions = LayoutOptions.Center;
				grid.Children.Add(nameLabel);

				// This transparent BoxView spans columns 0 and 1 as a tap target and uses the same
				// "A & B" visibility as the attributes icon; it is added after nameLabel, so it
				// lies above it.
				var attributesArea = new BoxView();
				Grid.SetColumnSpan(attributesArea, 2);
				attributesArea.BackgroundColor = Color.Transparent;
				attributesArea.VerticalOptions = LayoutOptions.FillAndExpand;
				attributesArea.HorizontalOptions = LayoutOptions.FillAndExpand;
				var attributesAreaVisible = new EvalExtension();
				attributesAreaVisible.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("HasAttributes"));
				attributesAreaVisible.SetBinding(ExpressionWithDefaultParametersBase.BProperty, new Binding("IsUsed"));
				attributesAreaVisible.SetValue(ExpressionWithDefaultParametersBase.ExpressionProperty, "A & B");
				attributesArea.SetBinding(
					VisualElement.IsVisibleProperty,
					((IMarkupExtension<Binding>)attributesAreaVisible).ProvideValue(CreateServiceProvider(scope, VisualElement.IsVisibleProperty, attributesArea, grid)));

				var attributesTap = new TapGestureRecognizer();
				// The element named "root" is resolved through the shared scope and the parent
				// chain, with BindingExtension.Source given as the target property.
				var root = new ReferenceExtension { Name = "root" }.ProvideValue(
					CreateServiceProvider(scope, typeof(BindingExtension).GetRuntimeProperty("Source"), attributesTap, attributesArea, grid));
				// The command is taken from root's BindingContext rather than the row's, and the
				// parameter "." passes the row's own context item to it.
				attributesTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ConfigureAttributesCommand", source: root));
				attributesTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				attributesArea.GestureRecognizers.Add(attributesTap);
				grid.Children.Add(attributesArea);

				// Column 2 holds both the check icon and the out-of-stock frame; each has its own
				// visibility binding, IsSelected and OutOfStock respectively.
				var selectedIcon = new Label();
				Grid.SetColumn(selectedIcon, 2);
				selectedIcon.Text = "\ue91f";
				selectedIcon.FontFamily = (string)StaticResource("IconsFontFamily", scope, Label.FontFamilyProperty, selectedIcon, grid);
				selectedIcon.TextColor = (Color)StaticResource("AccentColor", scope, Label.TextColorProperty, selectedIcon, grid);
				selectedIcon.FontSize = 28;
				selectedIcon.VerticalOptions = LayoutOptions.Center;
				selectedIcon.HorizontalOptions = LayoutOptions.EndAndExpand;
				selectedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
				grid.Children.Add(selectedIcon);

				var outOfStockFrame = new Frame();
				Grid.SetColumn(outOfStockFrame, 2);
				outOfStockFrame.Padding = new Thickness(8, 2);
				outOfStockFrame.CornerRadius = 2f;
				outOfStockFrame.HasShadow = false;
				outOfStockFrame.VerticalOptions = LayoutOptions.Center;
				outOfStockFrame.HorizontalOptions = LayoutOptions.End;
				outOfStockFrame.BorderColor = (Color)StaticResource("BaseLightTextColor", scope, Frame.BorderColorProperty, outOfStockFrame, grid);
				outOfStockFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("OutOfStock"));

				var outOfStockLabel = new Label();
				outOfStockLabel.Text = "Out of Stock";
				outOfStockLabel.TextColor = (Color)StaticResource("BaseLightTextColor", scope, Label.TextColorProperty, outOfStockLabel, outOfStockFrame, grid);
				// OnIdiomExtension supplies 12 on phones and 14 on tablets, and the result is cast
				// to double for FontSize.
				outOfStockLabel.FontSize = (double)new OnIdiomExtension { Phone = "12", Tablet = "14" }.ProvideValue(
					CreateServiceProvider(scope, Label.FontSizeProperty, outOfStockLabel, outOfStockFrame, grid));
				outOfStockFrame.Content = outOfStockLabel;
				grid.Children.Add(outOfStockFrame);

				// The separator spans columns 0 and 1 at the bottom of the row, and its -22
				// horizontal margin cancels the grid's 22 padding so the line reaches the row's
				// left edge.
				var separator = new BoxView();
				Grid.SetColumnSpan(separator, 2);
				separator.HeightRequest = 1;
				separator.BackgroundColor = new Color(0.9607843160629272, 0.9607843160629272, 0.9607843160629272, 1d);
				separator.VerticalOptions = LayoutOptions.End;
				separator.Margin = new Thickness(-22, 0);
				grid.Children.Add(separator);

				return grid;
			}

			/// <summary>
			/// Builds a StaticResourceExtension for the key and evaluates it against the given
			/// target property and element chain; callers cast the result to string or Color, or
			/// store it as an extension property value.
			/// </summary>
			object StaticResource(string key, INameScope scope, object targetProperty, params object[] targets)
			{
				return new StaticResourceExtension { Key = key }.ProvideValue(CreateServiceProvider(scope, targetProperty, targets));
			}

			/// <summary>
			/// Gives a markup extension the context it asks for: the element it targets, its
			/// parents, the property being set and the name scope.
			/// </summary>
			IServiceProvider CreateServiceProvider(INameScope scope, object targetProperty, params object[] targets)
			{
				// Targets come first, innermost element first, followed by parentValues; for
				// example, targets (nameFont, nameLabel, grid) plus two parent values gives five
				// entries with nameFont at index 0.
				var objectAndParents = new object[targets.Length + parentValues.Length];
				Array.Copy(targets, 0, objectAndParents, 0, targets.Length);
				Array.Copy(parentValues, 0, objectAndParents, targets.Length, parentValues.Length);
				var valueTarget = new SimpleValueTargetProvider(objectAndParents, targetProperty, scope);
				var serviceProvider = new XamlServiceProvider();
				// The same provider object is registered for both IProvideValueTarget and
				// IReferenceProvider, so target lookups and name lookups see the same chain and
				// scope.
				serviceProvider.Add(typeof(IProvideValueTarget), valueTarget);
				serviceProvider.Add(typeof(IReferenceProvider), valueTarget);
				return serviceProvider;
			}
		}
	}
}
