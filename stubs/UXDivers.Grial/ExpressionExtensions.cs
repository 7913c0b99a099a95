// Stand-in for UXDivers.Grial: the expression markup extensions Eval, IfEval and Format, whose
// parameters A..E are bound or fixed values, e.g.
// {grial:Eval A={Binding Amount}, B={Binding OutOfStock}, Expression='A > 0 &amp; !B'}.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    public abstract class ExpressionWithDefaultParametersBase : BindingExtensionBase
    {
        public static readonly BindableProperty AProperty = Parameter("A");
        public static readonly BindableProperty BProperty = Parameter("B");
        public static readonly BindableProperty CProperty = Parameter("C");
        public static readonly BindableProperty DProperty = Parameter("D");
        public static readonly BindableProperty EProperty = Parameter("E");
        public static readonly BindableProperty ExpressionProperty = BindableProperty.Create(nameof(Expression), typeof(string), typeof(ExpressionWithDefaultParametersBase), null, propertyChanged: OnParameterChanged);

        Type aType;

        public object A
        {
            get => GetValue(AProperty);
            set => SetValue(AProperty, value);
        }

        public object B
        {
            get => GetValue(BProperty);
            set => SetValue(BProperty, value);
        }

        public object C
        {
            get => GetValue(CProperty);
            set => SetValue(CProperty, value);
        }

        public object D
        {
            get => GetValue(DProperty);
            set => SetValue(DProperty, value);
        }

        public object E
        {
            get => GetValue(EProperty);
            set => SetValue(EProperty, value);
        }

        public string Expression
        {
            get => (string)GetValue(ExpressionProperty);
            set => SetValue(ExpressionProperty, value);
        }

        /// <summary>
        /// The type of A: a null A of a value type reads as its default, and another A is
        /// converted to it.
        /// </summary>
        public Type AType
        {
            get => aType;
            set
            {
                aType = value;
                Update();
            }
        }

        static BindableProperty Parameter(string name)
        {
            return BindableProperty.Create(name, typeof(object), typeof(ExpressionWithDefaultParametersBase), null, propertyChanged: OnParameterChanged);
        }

        protected object[] Values()
        {
            var a = A;
            if (aType != null)
                a = a == null ? (aType.IsValueType ? Activator.CreateInstance(aType) : null) : ValueConversion.To(a, aType);
            return new[] { a, B, C, D, E };
        }
    }

    public class EvalExtension : ExpressionWithDefaultParametersBase
    {
        /// <summary>
        /// Makes the type's static methods callable from expressions by the type's name.
        /// </summary>
        public static void AddKnownType(Type type)
        {
            ExpressionEvaluator.AddKnownType(type);
        }

        protected override object Evaluate()
        {
            return string.IsNullOrEmpty(Expression) ? null : ExpressionEvaluator.Evaluate(Expression, Values());
        }
    }

    /// <summary>
    /// Gives Then when the expression is true, else Else.
    /// </summary>
    public class IfEvalExtension : ExpressionWithDefaultParametersBase
    {
        public static readonly BindableProperty ThenProperty = BindableProperty.Create(nameof(Then), typeof(object), typeof(IfEvalExtension), null, propertyChanged: OnParameterChanged);
        public static readonly BindableProperty ElseProperty = BindableProperty.Create(nameof(Else), typeof(object), typeof(IfEvalExtension), null, propertyChanged: OnParameterChanged);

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
            if (string.IsNullOrEmpty(Expression))
                return null;
            return ExpressionEvaluator.IsTrue(ExpressionEvaluator.Evaluate(Expression, Values())) ? Then : Else;
        }
    }

    /// <summary>
    /// Fills the placeholders {A}..{E} of Expression (a leading {} is the XAML escape); a null
    /// value leaves its placeholder empty.
    /// </summary>
    public class FormatExtension : ExpressionWithDefaultParametersBase
    {
        static readonly Regex placeholder = new Regex(@"\{([A-E])\}");

        protected override object Evaluate()
        {
            var format = Expression;
            if (format == null)
                return null;
            if (format.StartsWith("{}", StringComparison.Ordinal))
                format = format.Substring(2);
            var values = Values();
            return placeholder.Replace(format, m => Convert.ToString(values[m.Groups[1].Value[0] - 'A'], CultureInfo.CurrentCulture));
        }
    }
}
