// Stand-in for UXDivers.Grial: the If and Not markup extensions over a bound condition, e.g.
// {grial:If {Binding ShowItemShadows}, Then=4, Else=0} and {grial:Not {Binding IsDelivery}}.
using Xamarin.Forms;

namespace UXDivers.Grial
{
    [ContentProperty(nameof(Condition))]
    public class IfExtension : BindingExtensionBase
    {
        public static readonly BindableProperty ConditionProperty = BindableProperty.Create(nameof(Condition), typeof(object), typeof(IfExtension), null, propertyChanged: OnParameterChanged);
        public static readonly BindableProperty ThenProperty = BindableProperty.Create(nameof(Then), typeof(object), typeof(IfExtension), null, propertyChanged: OnParameterChanged);
        public static readonly BindableProperty ElseProperty = BindableProperty.Create(nameof(Else), typeof(object), typeof(IfExtension), null, propertyChanged: OnParameterChanged);

        public object Condition
        {
            get => GetValue(ConditionProperty);
            set => SetValue(ConditionProperty, value);
        }

        public object Then
        {
            get => GetValue(ThenProperty);
            set => SetValue(ThenProperty, value);
        }

        public object Else
        {
            get => GetValue(ElseProperty);
            set => SetValue(ElseProperty, value);
        }

        protected override object Evaluate()
        {
            return ExpressionEvaluator.IsTrue(Condition) ? Then : Else;
        }
    }

    [ContentProperty(nameof(Condition))]
    public class NotExtension : BindingExtensionBase
    {
        public static readonly BindableProperty ConditionProperty = BindableProperty.Create(nameof(Condition), typeof(object), typeof(NotExtension), null, propertyChanged: OnParameterChanged);

        public object Condition
        {
            get => GetValue(ConditionProperty);
            set => SetValue(ConditionProperty, value);
        }

        protected override object Evaluate()
        {
            return !ExpressionEvaluator.IsTrue(Condition);
        }
    }
}
