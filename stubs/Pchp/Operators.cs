// Stand-in for the PHP runtime's operators, conversions, callables and context (Pchp.Core), which no
// registry serves. Written from the calls that 001_construct makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Pchp.Core
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PhpTypeAttribute : Attribute
    {
        public PhpTypeAttribute(string phpTypeName, string fileName) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PhpHiddenAttribute : Attribute { }

    /// <summary>The state of one PHP request.</summary>
    public class Context { }

    public static class ContextExtensions
    {
        [ThreadStatic] static Context current;

        public static Context CurrentContext => current ?? (current = new Context());
    }

    public static class PhpException
    {
        public static void ThrowIfArgumentNull(object argument, int index)
        {
            if (argument == null) throw new ArgumentNullException("argument " + index);
        }
    }

    public interface IPhpCallable
    {
        PhpValue Invoke(Context ctx, params PhpValue[] arguments);
    }

    /// <summary>Walks an array for foreach; anything else yields nothing.</summary>
    public sealed class ForeachEnumerator : IDisposable
    {
        readonly IEnumerator<KeyValuePair<IntStringKey, PhpValue>> items;

        internal ForeachEnumerator(PhpValue value)
        {
            items = (value.Array ?? new PhpArray()).GetEnumerator();
        }

        public bool MoveNext() => items.MoveNext();
        public PhpValue CurrentValue => items.Current.Value;
        public void Dispose() => items.Dispose();
    }

    public static class Operators
    {
        /// <summary>isset($value[$key]).</summary>
        public static bool offsetExists(PhpValue value, PhpValue key)
        {
            var array = value.Array;
            return array != null && !array.GetItemValue(IntStringKey.FromValue(key)).IsNull;
        }

        public static bool offsetExists(PhpAlias value, PhpValue key) => offsetExists(value.Value, key);

        /// <summary>$value[$key]: null where there is no such item.</summary>
        public static PhpValue GetItemValue(PhpValue value, PhpValue key, bool quiet)
        {
            switch (value.Object)
            {
                case PhpArray array: return array.GetItemValue(IntStringKey.FromValue(key));
                case string s:
                    long index = key.ToLong();
                    if (index < 0) index += s.Length;
                    return index >= 0 && index < s.Length ? s[(int)index].ToString() : PhpValue.Null;
                default: return PhpValue.Null;
            }
        }

        public static PhpArray GetArrayAccess(ref PhpValue value) => value.Array;

        public static ForeachEnumerator GetForeachEnumerator(PhpValue value, bool aliasedValues, RuntimeTypeHandle caller) => new ForeachEnumerator(value);

        public static bool IsSet(PhpValue value) => !value.IsNull;

        static readonly Dictionary<string, PhpValue> constants = new Dictionary<string, PhpValue>
        {
            { "PASSWORD_DEFAULT", "2y" },
        };

        /// <summary>Reads a constant by its namespaced name, else by its global name.</summary>
        public static PhpValue ReadConstant(Context ctx, string name, ref int slot, string fallbackName)
        {
            if (constants.TryGetValue(name, out var value) || constants.TryGetValue(fallbackName, out value)) return value;
            throw new InvalidOperationException("Undefined constant \"" + fallbackName + "\"");
        }
    }

    public static class Comparison
    {
        public static bool Ceq(PhpValue x, PhpValue y) => x == y;
        public static bool CeqNull(PhpValue x) => x == PhpValue.Null;

        /// <summary>Returns -1, 0 or 1: numbers by value, other strings by their characters.</summary>
        public static int Compare(PhpValue x, PhpValue y)
        {
            if (x == y) return 0;
            object a = x.Object, b = y.Object;
            bool aNumeric = !(a is string sa) || PhpValue.IsNumericString(sa);
            bool bNumeric = !(b is string sb) || PhpValue.IsNumericString(sb);
            if (aNumeric && bNumeric) return x.ToDouble().CompareTo(y.ToDouble());
            return Math.Sign(string.CompareOrdinal(x.ToString(), y.ToString()));
        }
    }

    public static class StrictComparison
    {
        public static bool CeqNull(PhpValue x) => x.IsNull;
    }

    public static class Convert
    {
        public static PhpString ToPhpString(PhpValue value, Context ctx) => new PhpString(value.ToString());

        /// <summary>A callable from a stored delegate, or from [object, "method name"].</summary>
        public static IPhpCallable AsCallable(PhpValue value, RuntimeTypeHandle callerContext, object callerObject)
        {
            switch (value.Object)
            {
                case Delegate function: return new DelegateCallable(function);
                case PhpArray array when array.Count == 2 && array[0].Object != null:
                    return new MethodCallable(array[0].Object, array[1].ToString());
                default: throw new InvalidOperationException("Value not callable: " + value);
            }
        }

        sealed class DelegateCallable : IPhpCallable
        {
            readonly Delegate function;
            public DelegateCallable(Delegate function) { this.function = function; }

            public PhpValue Invoke(Context ctx, params PhpValue[] arguments)
            {
                var parameters = function.Method.GetParameters();
                if (function.Target != null && function.Method.IsStatic) parameters = parameters.Skip(1).ToArray();
                return ClrInterop.FromClr(ClrInterop.Call(() => function.DynamicInvoke(ClrInterop.Arguments(parameters, arguments, ctx))));
            }
        }

        sealed class MethodCallable : IPhpCallable
        {
            readonly object target;
            readonly string name;
            public MethodCallable(object target, string name) { this.target = target; this.name = name; }

            public PhpValue Invoke(Context ctx, params PhpValue[] arguments) => ClrInterop.FromClr(ClrInterop.InvokeMethod(target, name, arguments, ctx));
        }
    }

    public static class StrictConvert
    {
        /// <summary>The array the value holds: the same array, not a copy.</summary>
        public static PhpArray ToArray(PhpValue value) => value.Array ?? throw new InvalidCastException("Value is not an array: " + value);
    }

    /// <summary>Crosses between PHP values and CLR members: argument and result conversions.</summary>
    internal static class ClrInterop
    {
        public static object ToClr(PhpValue value, Type type, Context ctx)
        {
            if (type == typeof(PhpValue)) return value;
            if (type == typeof(PhpString)) return new PhpString(value.ToString());
            if (type == typeof(PhpArray)) return value.Array;
            if (type == typeof(string)) return value.IsNull ? null : value.ToString();
            if (type == typeof(bool)) return value.ToBoolean();
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal)) return System.Convert.ChangeType(value.ToDouble(), type);
            if (type.IsPrimitive) return System.Convert.ChangeType(value.ToLong(), type);
            var obj = value.Object;
            if (obj == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(obj)) return obj;
            throw new InvalidCastException("Cannot convert " + obj.GetType().Name + " to " + type.Name);
        }

        public static PhpValue FromClr(object obj)
        {
            switch (obj)
            {
                case null: return PhpValue.Null;
                case PhpValue value: return value;
                case PhpString s: return s.ToString();
                case string s: return s;
                case bool b: return b;
                case int _: case long _: case short _: case byte _: case uint _: return System.Convert.ToInt64(obj);
                case float _: case double _: case decimal _: return System.Convert.ToDouble(obj);
                case PhpArray array: return array;
                case IDictionary dictionary:
                    var map = new PhpArray();
                    foreach (DictionaryEntry entry in dictionary) map.SetItemValue(FromClr(entry.Key), FromClr(entry.Value));
                    return map;
                case IEnumerable sequence:
                    var list = new PhpArray();
                    foreach (var item in sequence) list.Add(FromClr(item));
                    return list;
                default: return PhpValue.FromClass(obj);
            }
        }

        /// <summary>Converts the PHP arguments to the parameters; missing optional ones keep their defaults.</summary>
        public static object[] Arguments(ParameterInfo[] parameters, PhpValue[] arguments, Context ctx)
        {
            var result = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                var type = parameters[i].ParameterType.IsByRef ? parameters[i].ParameterType.GetElementType() : parameters[i].ParameterType;
                if (i < arguments.Length) result[i] = ToClr(arguments[i], type, ctx);
                else if (parameters[i].HasDefaultValue && parameters[i].DefaultValue != null) result[i] = parameters[i].DefaultValue;
                else if (parameters[i].IsOptional) result[i] = type.IsValueType ? Activator.CreateInstance(type) : null;
                else throw new ArgumentException("Too few arguments to " + parameters[i].Member.Name);
            }
            return result;
        }

        /// <summary>Calls the public method of that name (case-insensitive, as PHP's are).</summary>
        public static object InvokeMethod(object target, string name, PhpValue[] arguments, Context ctx)
        {
            var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(m => m.GetParameters().Length >= arguments.Length ? 0 : 1)
                .FirstOrDefault() ?? throw new MissingMethodException(target.GetType().Name, name);
            return Call(() => method.Invoke(target, Arguments(method.GetParameters(), arguments, ctx)));
        }

        /// <summary>Rethrows the exception that the called code threw, not its reflection wrapper.</summary>
        public static object Call(Func<object> call)
        {
            try { return call(); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
