/*
 * Builds in code a collapsible option section whose header shows the bound item's name, a
 * description and an invalid-selection flag. The description and the flag are computed by
 * EvalExtension instances whose inputs A to D are bound to item properties. ProvideEvalBinding
 * turns each one into a Binding by giving it a small service provider that names the header and
 * its property as the target.
 */
using System;
using Orders.ViewModels;
using Shared;
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Expander = Xamarin.CommunityToolkit.UI.Views.Expander;

namespace Orders.Views
{
    public partial class CustomizerPage : ContentPageBase
    {
        private object CreateOptionExpander()
        {
            var expander = new Expander
            {
                Margin = new Thickness(0, 0, 0, 6)
            };
            // TwoWay lets the item's IsExpanded both drive and record the expansion state, while
            // OneWayToSource pushes the expander's resize command into the item so the item can
            // invoke it.
            expander.SetBinding(Expander.IsExpandedProperty, new Binding("IsExpanded", BindingMode.TwoWay));
            expander.SetBinding(Expander.ForceUpdateSizeCommandProperty, new Binding("ForceUpdateSizeCommand", BindingMode.OneWayToSource));

            var header = new OptionExpanderHeaderTemplate();
            header.SetBinding(OptionExpanderHeaderTemplate.TitleProperty, new Binding("Name"));

            var description = new EvalExtension();
            description.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("Summary"));
            description.AType = typeof(string);
            description.SetBinding(ExpressionWithDefaultParametersBase.BProperty, new Binding("InvalidDescription"));
            description.SetBinding(ExpressionWithDefaultParametersBase.CProperty, new Binding("InvalidGroup"));
            description.SetBinding(ExpressionWithDefaultParametersBase.DProperty, new Binding("InvalidParentGroup"));
            // With C and D false and A set to "Small", the description is "Small"; if either group
            // is invalid or A is empty, B is shown instead.
            description.SetValue(ExpressionWithDefaultParametersBase.ExpressionProperty, "!C & !D & !string.IsNullOrEmpty(A) ? A : B");
            header.SetBinding(OptionExpanderHeaderTemplate.DescriptionProperty,
                ProvideEvalBinding(description, header, OptionExpanderHeaderTemplate.DescriptionProperty));

            var invalidSelection = new EvalExtension();
            invalidSelection.SetBinding(ExpressionWithDefaultParametersBase.AProperty, new Binding("InvalidParentGroup"));
            invalidSelection.SetBinding(ExpressionWithDefaultParametersBase.BProperty, new Binding("InvalidGroup"));
            invalidSelection.SetValue(ExpressionWithDefaultParametersBase.ExpressionProperty, "A || B");
            header.SetBinding(OptionExpanderHeaderTemplate.InvalidSelectionProperty,
                ProvideEvalBinding(invalidSelection, header, OptionExpanderHeaderTemplate.InvalidSelectionProperty));

            expander.Header = header;
            expander.ContentTemplate = new DataTemplate(CreateOptionExpanderContent);

            return expander;
        }

        private static Binding ProvideEvalBinding(EvalExtension eval, BindableObject target, BindableProperty property)
        {
            // The markup extension needs an IProvideValueTarget to know which object and property
            // it is producing a binding for.
            return ((IMarkupExtension<Binding>)eval).ProvideValue(new ValueTargetServiceProvider(target, property));
        }

        private sealed class ValueTargetServiceProvider : IServiceProvider, IProvideValueTarget
        {
            public ValueTargetServiceProvider(object targetObject, object targetProperty)
            {
                TargetObject = targetObject;
                TargetProperty = targetProperty;
            }

            public object TargetObject { get; }

            public object TargetProperty { get; }

            public object GetService(Type serviceType)
            {
                // Only IProvideValueTarget is answered; any other requested service gets null.
                return serviceType == typeof(IProvideValueTarget) ? this : null;
            }
        }
    }
}
