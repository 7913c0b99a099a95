/*
 * Builds, on each call, a fresh row view for a lazily loaded customizer option. A
 * `LazyContentView` hosts a 64-unit-high grid that holds the option name, an "Add" label or an
 * "Out of Stock" badge, and a bottom separator. The view also carries a nested `DataTemplate`
 * whose loader receives this row's parent chain and `root`. Local helpers prepend the elements
 * being built to `parentValues`, so that markup extensions and static resource lookups see the
 * full chain of ancestors.
 */
using System;
using Xamarin.Forms;

namespace Orders.Views {
	public partial class CustomizerPage : ContentPageBase {
		private sealed partial class LazyOptionRow {
			internal object LoadDataTemplate ()
			{
				var lazyView = new global::Orders.Views.LazyContentView ();
				// Each produced view gets its own name scope, so several rows created from the
				// same template keep their names apart.
				var nameScope = new global::Xamarin.Forms.Internals.NameScope ();
				global::Xamarin.Forms.Internals.NameScope.SetNameScope (lazyView, nameScope);

				// Places the given elements in front of the row's inherited `parentValues`,
				// innermost first. For example, `elements` [addTap, grid, lazyView] with three
				// parent values gives an array of six with addTap at index 0.
				object [] WithParents (params object [] elements)
				{
					var values = new object [elements.Length + parentValues.Length];
					global::System.Array.Copy (elements, values, elements.Length);
					global::System.Array.Copy (parentValues, 0, values, elements.Length, parentValues.Length);
					return values;
				}

				// Wraps the target property and its ancestor chain in a service provider, which
				// markup extensions need to resolve values. The prefix table lets type names in
				// extension values resolve against this assembly.
				global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider ServiceProvider (global::Xamarin.Forms.BindableProperty property, params object [] elements)
				{
					var valueProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider (WithParents (elements), property, nameScope);
					var serviceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider ();
					serviceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IProvideValueTarget), valueProvider);
					serviceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IReferenceProvider), valueProvider);
					var namespaces = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver ();
					namespaces.Add ("", "http://xamarin.com/schemas/2014/forms");
					namespaces.Add ("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					namespaces.Add ("xct", "http://xamarin.com/schemas/2020/toolkit");
					namespaces.Add ("local", "clr-namespace:Orders");
					namespaces.Add ("shared", "clr-namespace:Shared;assembly=Shared");
					namespaces.Add ("grial", "clr-namespace:UXDivers.Grial;assembly=UXDivers.Grial");
					namespaces.Add ("views", "clr-namespace:Orders.Views");
					namespaces.Add ("ff", "clr-namespace:FFImageLoading.Forms;assembly=FFImageLoading.Forms");
					serviceProvider.Add (typeof (global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver (namespaces, typeof (LazyOptionRow).Assembly));
					return serviceProvider;
				}

				// Resolves a page resource by key through the ancestor chain given in `elements`,
				// so the lookup can start at the element and move outward.
				object StaticResource (string key, global::Xamarin.Forms.BindableProperty property, params object [] elements)
				{
					var resource = new global::Xamarin.Forms.Xaml.StaticResourceExtension { Key = key };
					return ((global::Xamarin.Forms.Xaml.IMarkupExtension)resource).ProvideValue (ServiceProvider (property, elements));
				}

				// `IsLoaded` is bound on the row view itself, so the data item controls when the
				// lazy content is loaded.
				lazyView.SetBinding (global::Orders.Views.LazyContentView.IsLoadedProperty, new global::Xamarin.Forms.Binding ("IsLoaded"));
				var isEnabled = new global::UXDivers.Grial.NotExtension ();
				// The row is hidden whenever the item's `IsDisabled` is true, because the negated
				// value feeds `IsVisible`.
				isEnabled.SetBinding (global::UXDivers.Grial.NotExtension.ConditionProperty, new global::Xamarin.Forms.Binding ("IsDisabled"));
				lazyView.SetBinding (global::Xamarin.Forms.VisualElement.IsVisibleProperty, ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.Binding>)isEnabled).ProvideValue (ServiceProvider (global::Xamarin.Forms.VisualElement.IsVisibleProperty, lazyView)));

				// The inner template is built but not loaded here. Its loader gets `template` and
				// `lazyView` in front of this row's parents, plus the same `root`, so anything it
				// builds resolves resources against the same chain.
				var template = new global::Xamarin.Forms.DataTemplate ();
				var contentLoader = new el ();
				contentLoader.parentValues = WithParents (template, lazyView);
				contentLoader.root = root;
				((global::Xamarin.Forms.Internals.IDataTemplate)template).LoadTemplate = contentLoader.LoadDataTemplate;
				lazyView.SetValue (global::Orders.Views.LazyContentView.LazyContentTemplateProperty, template);

				var grid = new global::Xamarin.Forms.Grid ();
				grid.SetValue (global::Xamarin.Forms.VisualElement.HeightRequestProperty, 64d);
				// The name takes the Auto column. The "Add" label and the out-of-stock frame share
				// the star column.
				grid.SetValue (global::Xamarin.Forms.Grid.ColumnDefinitionsProperty, new global::Xamarin.Forms.ColumnDefinitionCollectionTypeConverter ().ConvertFromInvariantString ("Auto,*"));
				grid.SetValue (global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness (22d, 0d));

				var addTap = new global::Xamarin.Forms.TapGestureRecognizer ();
				var addCommand = new global::UXDivers.Grial.EvalExtension ();
				// `A`, `B` and `C` are the expression's inputs, in binding order.
				addCommand.SetBinding (global::UXDivers.Grial.ExpressionWithDefaultParametersBase.AProperty, new global::Xamarin.Forms.Binding ("IsUsed"));
				addCommand.SetBinding (global::UXDivers.Grial.ExpressionWithDefaultParametersBase.BProperty, new global::Xamarin.Forms.Binding ("OutOfStock"));
				addCommand.SetBinding (global::UXDivers.Grial.ExpressionWithDefaultParametersBase.CProperty, new global::Xamarin.Forms.Binding ("AddAmountCommand"));
				// The tap command is null while the option is used or out of stock. For example,
				// `IsUsed`=false and `OutOfStock`=true yields null, so tapping does nothing. With
				// both false, taps run `AddAmountCommand`.
				addCommand.SetValue (global::UXDivers.Grial.ExpressionWithDefaultParametersBase.ExpressionProperty, "A || B ? null : C");
				// The binding is attached to the tap recognizer, and the recognizer is added to
				// the grid, so the whole row is the tap target.
				addTap.SetBinding (global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.Binding>)addCommand).ProvideValue (ServiceProvider (global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, addTap, grid, lazyView)));
				grid.GestureRecognizers.Add (addTap);

				var nameLabel = new global::Xamarin.Forms.Label ();
				nameLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding ("Name"));
				var nameColor = new global::UXDivers.Grial.IfExtension ();
				// `Then` and `Else` are filled from resources before the condition is bound, and
				// the branches are picked by `OutOfStock`. An out-of-stock name uses
				// `BaseLightTextColor`, and any other name uses `BaseTextColor`.
				nameColor.SetValue (global::UXDivers.Grial.IfExtension.ThenProperty, StaticResource ("BaseLightTextColor", global::UXDivers.Grial.IfExtension.ThenProperty, nameColor, nameLabel, grid, lazyView));
				nameColor.SetValue (global::UXDivers.Grial.IfExtension.ElseProperty, StaticResource ("BaseTextColor", global::UXDivers.Grial.IfExtension.ElseProperty, nameColor, nameLabel, grid, lazyView));
				nameColor.SetBinding (global::UXDivers.Grial.IfExtension.ConditionProperty, new global::Xamarin.Forms.Binding ("OutOfStock"));
				nameLabel.SetBinding (global::Xamarin.Forms.Label.TextColorProperty, ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.Binding>)nameColor).ProvideValue (ServiceProvider (global::Xamarin.Forms.Label.TextColorProperty, nameLabel, grid, lazyView)));
				nameLabel.SetValue (global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
				grid.Children.Add (nameLabel);

				var addLabel = new global::Xamarin.Forms.Label ();
				addLabel.SetValue (global::Xamarin.Forms.Grid.ColumnProperty, 1);
				addLabel.SetValue (global::Xamarin.Forms.Label.TextProperty, "Add");
				// The direct cast throws `InvalidCastException` if the resource under this key is
				// not a `Color`.
				addLabel.TextColor = (global::Xamarin.Forms.Color)StaticResource ("BaseLightTextColor", global::Xamarin.Forms.Label.TextColorProperty, addLabel, grid, lazyView);
				addLabel.SetValue (global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter ().ConvertFromInvariantString ("Center"));
				addLabel.SetValue (global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
				addLabel.SetValue (global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
				var inStock = new global::UXDivers.Grial.NotExtension ();
				inStock.SetBinding (global::UXDivers.Grial.NotExtension.ConditionProperty, new global::Xamarin.Forms.Binding ("OutOfStock"));
				// The label is shown only while `OutOfStock` is false. The frame below binds the
				// same property without negation, so exactly one of the two occupies column 1 at a
				// time.
				addLabel.SetBinding (global::Xamarin.Forms.VisualElement.IsVisibleProperty, ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.Binding>)inStock).ProvideValue (ServiceProvider (global::Xamarin.Forms.VisualElement.IsVisibleProperty, addLabel, grid, lazyView)));
				grid.Children.Add (addLabel);

				var outOfStockFrame = new global::Xamarin.Forms.Frame ();
				outOfStockFrame.SetValue (global::Xamarin.Forms.Grid.ColumnProperty, 1);
				outOfStockFrame.SetValue (global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness (8, 2));
				// Small radius, no shadow and a light border give the badge an outlined look
				// instead of a card look.
				outOfStockFrame.SetValue (global::Xamarin.Forms.Frame.CornerRadiusProperty, 2f);
				outOfStockFrame.SetValue (global::Xamarin.Forms.Frame.HasShadowProperty, false);
				outOfStockFrame.SetValue (global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
				outOfStockFrame.SetValue (global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
				outOfStockFrame.BorderColor = (global::Xamarin.Forms.Color)StaticResource ("BaseLightTextColor", global::Xamarin.Forms.Frame.BorderColorProperty, outOfStockFrame, grid, lazyView);
				outOfStockFrame.SetBinding (global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding ("OutOfStock"));

				var outOfStockLabel = new global::Xamarin.Forms.Label ();
				outOfStockLabel.SetValue (global::Xamarin.Forms.Label.TextProperty, "Out of Stock");
				outOfStockLabel.TextColor = (global::Xamarin.Forms.Color)StaticResource ("BaseLightTextColor", global::Xamarin.Forms.Label.TextColorProperty, outOfStockLabel, outOfStockFrame, grid, lazyView);
				var fontSize = new global::Xamarin.Forms.Xaml.OnIdiomExtension ();
				fontSize.Phone = "12";
				fontSize.Tablet = "14";
				// The text is 12 on phones and 14 on tablets. The result is cast straight to
				// `double`, so the extension must yield a number here.
				outOfStockLabel.FontSize = (double)fontSize.ProvideValue (ServiceProvider (global::Xamarin.Forms.Label.FontSizeProperty, outOfStockLabel, outOfStockFrame, grid, lazyView));
				outOfStockFrame.SetValue (global::Xamarin.Forms.ContentView.ContentProperty, outOfStockLabel);
				grid.Children.Add (outOfStockFrame);

				var separator = new global::Xamarin.Forms.BoxView ();
				separator.SetValue (global::Xamarin.Forms.Grid.ColumnSpanProperty, 2);
				// A 1-unit-high box is pinned to the grid's bottom edge by `VerticalOptions` End,
				// and it spans both columns.
				separator.SetValue (global::Xamarin.Forms.VisualElement.HeightRequestProperty, 1.0);
				// This is a fixed color value, not a resource, so theme changes to the resources
				// do not affect it.
				var separatorColor = new global::Xamarin.Forms.Color (0.9607843160629272, 0.9607843160629272, 0.9607843160629272, 1);
				separator.SetValue (global::Xamarin.Forms.VisualElement.BackgroundColorProperty, separatorColor);
				separator.SetValue (global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
				// The negative horizontal margin cancels the grid's 22-unit padding on each side,
				// so the separator runs the full row width.
				separator.SetValue (global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness (-22d, 0d));
				grid.Children.Add (separator);

				// The grid becomes the row's visible content. The inner template set above stays
				// separate, to be loaded through `IsLoaded`.
				lazyView.SetValue (global::Xamarin.Forms.ContentView.ContentProperty, grid);
				return lazyView;
			}
		}
	}
}
