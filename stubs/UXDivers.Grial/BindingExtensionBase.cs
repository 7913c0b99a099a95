// Stand-in for UXDivers.Grial: the common part of Grial's binding markup extensions (Eval,
// IfEval, Format, If, Not). An extension keeps its parameters as bindable properties, takes the
// binding context of its target, and hands the target a binding to the value it computes, so the
// target follows every change of a bound parameter.
using System;
using System.ComponentModel;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UXDivers.Grial
{
    public abstract class BindingExtensionBase : Element, IMarkupExtension<Binding>
    {
        readonly Result result;
        BindableObject target;

        protected BindingExtensionBase()
        {
            result = new Result(this);
        }

        public Binding ProvideValue(IServiceProvider serviceProvider)
        {
            var valueTarget = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            Attach(valueTarget?.TargetObject as BindableObject);
            Update();
            return new Binding(nameof(Result.Value), BindingMode.OneWay, result, source: result);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }

        protected abstract object Evaluate();

        protected void Update()
        {
            result.Value = Evaluate();
        }

        protected static void OnParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((BindingExtensionBase)bindable).Update();
        }

        /// <summary>
        /// The parameters' bindings resolve against the first target's binding context, and
        /// resources (DynamicResource parameters) through its parents.
        /// </summary>
        void Attach(BindableObject newTarget)
        {
            if (newTarget == null || target != null)
                return;
            target = newTarget;
            target.BindingContextChanged += (sender, args) => SetInheritedBindingContext(this, target.BindingContext);
            if (target is Element element)
                Parent = element;
            SetInheritedBindingContext(this, target.BindingContext);
        }

        /// <summary>
        /// The binding's source: holds the computed value (and the extension, so it lives as long
        /// as the binding) and converts the value to the target property's type.
        /// </summary>
        sealed class Result : INotifyPropertyChanged, IValueConverter
        {
            readonly BindingExtensionBase owner;
            object value;

            public Result(BindingExtensionBase owner)
            {
                this.owner = owner;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public object Value
            {
                get => value;
                set
                {
                    if (Equals(this.value, value))
                        return;
                    this.value = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                }
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return ValueConversion.To(value, targetType);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
