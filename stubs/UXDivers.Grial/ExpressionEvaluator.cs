// Stand-in for UXDivers.Grial: the expression language of Grial's Eval and IfEval extensions.
// It covers the forms the app writes: A..E, null, number literals, parentheses, `!`, `/`, `<`,
// `>`, `==`, `!=`, `&` (logical and), `&&`, `||`, `? :`, instance calls such as `A.Count()`
// (LINQ methods too) and static calls on known types such as `string.IsNullOrEmpty(A)`.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UXDivers.Grial
{
    internal static class ExpressionEvaluator
    {
        static readonly ConcurrentDictionary<string, Type> knownTypes = new ConcurrentDictionary<string, Type> { ["string"] = typeof(string) };
        static readonly ConcurrentDictionary<string, Func<object[], object>> parsed = new ConcurrentDictionary<string, Func<object[], object>>();

        public static void AddKnownType(Type type)
        {
            knownTypes[type.Name] = type;
        }

        /// <summary>
        /// Evaluates the expression over the values of A..E (values[0] is A).
        /// </summary>
        public static object Evaluate(string expression, object[] values)
        {
            return parsed.GetOrAdd(expression, text => new Parser(text).Parse())(values);
        }

        public static bool IsTrue(object value)
        {
            return value is bool b ? b : value != null;
        }

        static bool IsNumber(object value)
        {
            return value is int || value is long || value is double || value is decimal || value is float
                || value is short || value is byte || value is uint || value is ulong || value is ushort || value is sbyte;
        }

        static bool AreEqual(object left, object right)
        {
            if (left == null || right == null)
                return left == null && right == null;
            if (IsNumber(left) && IsNumber(right))
                return Convert.ToDouble(left, CultureInfo.InvariantCulture) == Convert.ToDouble(right, CultureInfo.InvariantCulture);
            return left.Equals(right);
        }

        /// <summary>
        /// Like C#'s lifted comparisons, a null side makes `&lt;` and `&gt;` false.
        /// </summary>
        static bool Compare(object left, object right, Func<int, bool> test)
        {
            if (left == null || right == null)
                return false;
            if (IsNumber(left) && IsNumber(right))
                return test(Convert.ToDouble(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(right, CultureInfo.InvariantCulture)));
            return test(((IComparable)left).CompareTo(right));
        }

        static object Divide(object left, object right)
        {
            if (left == null || right == null)
                return null;
            return Convert.ToDouble(left, CultureInfo.InvariantCulture) / Convert.ToDouble(right, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Calls a method on a value: its own public method first, else a LINQ method over its
        /// items (`A.Count()`). A null value gives null, as `?.` would.
        /// </summary>
        static object CallInstance(object target, string name, object[] args)
        {
            if (target == null)
                return null;
            var method = FindMethod(target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance), name, args);
            if (method != null)
                return method.Invoke(target, Arguments(method, args));
            if (target is IEnumerable items)
            {
                var linqArgs = new object[args.Length + 1];
                linqArgs[0] = items.Cast<object>();
                Array.Copy(args, 0, linqArgs, 1, args.Length);
                var linq = typeof(Enumerable).GetMethods()
                    .Where(m => m.Name == name && m.IsGenericMethodDefinition && m.GetGenericArguments().Length == 1)
                    .Select(m => m.MakeGenericMethod(typeof(object)));
                method = FindMethod(linq, name, linqArgs);
                if (method != null)
                    return method.Invoke(null, Arguments(method, linqArgs));
            }
            throw new InvalidOperationException($"No method {name} with {args.Length} argument(s) on {target.GetType()}.");
        }

        static object CallStatic(Type type, string name, object[] args)
        {
            var method = FindMethod(type.GetMethods(BindingFlags.Public | BindingFlags.Static), name, args);
            if (method == null)
                throw new InvalidOperationException($"No method {name} with {args.Length} argument(s) on {type}.");
            return method.Invoke(null, Arguments(method, args));
        }

        static MethodInfo FindMethod(IEnumerable<MethodInfo> methods, string name, object[] args)
        {
            var candidates = methods.Where(m => m.Name == name && m.GetParameters().Length == args.Length).ToList();
            return candidates.FirstOrDefault(m => m.GetParameters().Select((p, i) => Fits(p.ParameterType, args[i])).All(fits => fits))
                ?? candidates.FirstOrDefault();
        }

        static bool Fits(Type type, object value)
        {
            return value == null ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null : type.IsInstanceOfType(value);
        }

        static object[] Arguments(MethodInfo method, object[] args)
        {
            var parameters = method.GetParameters();
            return args.Select((a, i) => Fits(parameters[i].ParameterType, a) ? a : ValueConversion.To(a, parameters[i].ParameterType)).ToArray();
        }

        /// <summary>
        /// Recursive descent over C# precedence: ?: then ||, &&, &, == !=, &lt; &gt;, /, !, calls.
        /// Each rule returns a function of the A..E values.
        /// </summary>
        sealed class Parser
        {
            readonly string text;
            readonly List<string> tokens = new List<string>();
            int position;

            public Parser(string text)
            {
                this.text = text;
                Tokenize();
            }

            public Func<object[], object> Parse()
            {
                var expression = Conditional();
                if (position < tokens.Count)
                    throw Error($"unexpected '{tokens[position]}'");
                return expression;
            }

            void Tokenize()
            {
                var i = 0;
                while (i < text.Length)
                {
                    var c = text[i];
                    if (char.IsWhiteSpace(c))
                    {
                        i++;
                        continue;
                    }
                    var start = i;
                    if (char.IsLetter(c) || c == '_')
                    {
                        while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                            i++;
                    }
                    else if (char.IsDigit(c))
                    {
                        while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                            i++;
                    }
                    else if (i + 1 < text.Length && new[] { "||", "&&", "==", "!=" }.Contains(text.Substring(i, 2)))
                    {
                        i += 2;
                    }
                    else if ("?:&!<>/().,".IndexOf(c) >= 0)
                    {
                        i++;
                    }
                    else
                    {
                        throw Error($"unexpected '{c}'");
                    }
                    tokens.Add(text.Substring(start, i - start));
                }
            }

            Exception Error(string message)
            {
                return new FormatException($"Expression '{text}': {message}.");
            }

            bool Accept(string token)
            {
                if (position < tokens.Count && tokens[position] == token)
                {
                    position++;
                    return true;
                }
                return false;
            }

            void Expect(string token)
            {
                if (!Accept(token))
                    throw Error($"'{token}' expected");
            }

            string Next()
            {
                if (position >= tokens.Count)
                    throw Error("unexpected end");
                return tokens[position++];
            }

            Func<object[], object> Conditional()
            {
                var condition = Or();
                if (!Accept("?"))
                    return condition;
                var whenTrue = Conditional();
                Expect(":");
                var whenFalse = Conditional();
                return v => IsTrue(condition(v)) ? whenTrue(v) : whenFalse(v);
            }

            Func<object[], object> Or()
            {
                var left = AndAlso();
                while (Accept("||"))
                {
                    var l = left;
                    var r = AndAlso();
                    left = v => IsTrue(l(v)) || IsTrue(r(v));
                }
                return left;
            }

            Func<object[], object> AndAlso()
            {
                var left = And();
                while (Accept("&&"))
                {
                    var l = left;
                    var r = And();
                    left = v => IsTrue(l(v)) && IsTrue(r(v));
                }
                return left;
            }

            Func<object[], object> And()
            {
                var left = Equality();
                while (Accept("&"))
                {
                    var l = left;
                    var r = Equality();
                    left = v => IsTrue(l(v)) & IsTrue(r(v));
                }
                return left;
            }

            Func<object[], object> Equality()
            {
                var left = Relational();
                while (true)
                {
                    var l = left;
                    if (Accept("=="))
                    {
                        var r = Relational();
                        left = v => AreEqual(l(v), r(v));
                    }
                    else if (Accept("!="))
                    {
                        var r = Relational();
                        left = v => !AreEqual(l(v), r(v));
                    }
                    else
                    {
                        return left;
                    }
                }
            }

            Func<object[], object> Relational()
            {
                var left = Multiplicative();
                while (true)
                {
                    var l = left;
                    if (Accept("<"))
                    {
                        var r = Multiplicative();
                        left = v => Compare(l(v), r(v), c => c < 0);
                    }
                    else if (Accept(">"))
                    {
                        var r = Multiplicative();
                        left = v => Compare(l(v), r(v), c => c > 0);
                    }
                    else
                    {
                        return left;
                    }
                }
            }

            Func<object[], object> Multiplicative()
            {
                var left = Unary();
                while (Accept("/"))
                {
                    var l = left;
                    var r = Unary();
                    left = v => Divide(l(v), r(v));
                }
                return left;
            }

            Func<object[], object> Unary()
            {
                if (Accept("!"))
                {
                    var operand = Unary();
                    return v => !IsTrue(operand(v));
                }
                return Postfix();
            }

            Func<object[], object> Postfix()
            {
                var target = Primary();
                while (Accept("."))
                {
                    var t = target;
                    var name = Next();
                    var args = Arguments();
                    target = v => CallInstance(t(v), name, args.Select(a => a(v)).ToArray());
                }
                return target;
            }

            List<Func<object[], object>> Arguments()
            {
                var args = new List<Func<object[], object>>();
                Expect("(");
                if (Accept(")"))
                    return args;
                do
                {
                    args.Add(Conditional());
                }
                while (Accept(","));
                Expect(")");
                return args;
            }

            Func<object[], object> Primary()
            {
                var token = Next();
                if (token == "(")
                {
                    var inner = Conditional();
                    Expect(")");
                    return inner;
                }
                if (char.IsDigit(token[0]))
                {
                    object number = token.Contains(".")
                        ? double.Parse(token, CultureInfo.InvariantCulture)
                        : (object)int.Parse(token, CultureInfo.InvariantCulture);
                    return v => number;
                }
                if (token == "null")
                    return v => null;
                if (token.Length == 1 && token[0] >= 'A' && token[0] <= 'E')
                {
                    var index = token[0] - 'A';
                    return v => v[index];
                }
                if (knownTypes.TryGetValue(token, out var type))
                {
                    Expect(".");
                    var name = Next();
                    var args = Arguments();
                    return v => CallStatic(type, name, args.Select(a => a(v)).ToArray());
                }
                throw Error($"unknown name '{token}'");
            }
        }
    }
}
