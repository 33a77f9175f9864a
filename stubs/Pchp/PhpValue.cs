// Stand-in for the PHP runtime's value types (Pchp.Core), which no registry serves. Written from the
// calls that 001_construct makes: PHP values, ordered arrays, aliases, strings and numbers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Pchp.Core
{
    /// <summary>A PHP value: null, bool, long, double, string, PhpArray, PhpAlias or a CLR object.</summary>
    public struct PhpValue
    {
        readonly object value;

        PhpValue(object value) { this.value = value; }

        public static readonly PhpValue Null = default;
        public static readonly PhpValue False = new PhpValue(false);

        public static PhpValue FromClass(object obj) => new PhpValue(obj);

        /// <summary>The value held, with aliases followed.</summary>
        public object Object => GetValue().value;
        public bool IsNull => Object == null;
        public PhpArray Array => Object as PhpArray;

        public PhpValue GetValue() => value is PhpAlias alias ? alias.Value.GetValue() : this;

        /// <summary>Arrays are copied; every other value is returned as it is.</summary>
        public PhpValue DeepCopy() => Object is PhpArray array ? new PhpValue(array.DeepCopy()) : GetValue();

        static readonly Regex numeric = new Regex(@"^\s*[+-]?(\d+(\.\d*)?|\.\d+)([eE][+-]?\d+)?\s*$");
        static readonly Regex numericPrefix = new Regex(@"^\s*[+-]?(\d+(\.\d*)?|\.\d+)([eE][+-]?\d+)?");

        internal static bool IsNumericString(string s) => numeric.IsMatch(s);

        static double ParseDouble(string s)
        {
            var match = numericPrefix.Match(s);
            return match.Success ? double.Parse(match.Value.Trim(), CultureInfo.InvariantCulture) : 0;
        }

        public double ToDouble()
        {
            switch (Object)
            {
                case null: return 0;
                case bool b: return b ? 1 : 0;
                case long l: return l;
                case double d: return d;
                case string s: return ParseDouble(s);
                case PhpArray a: return a.Count > 0 ? 1 : 0;
                default: return 1;
            }
        }

        public long ToLong()
        {
            switch (Object)
            {
                case long l: return l;
                case string s:
                    var match = Regex.Match(s, @"^\s*[+-]?\d+");
                    if (match.Success && !numericPrefix.Match(s).Value.Trim().Contains(".") && long.TryParse(match.Value.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var parsed))
                        return parsed;
                    return (long)ParseDouble(s);
                default: return (long)ToDouble();
            }
        }

        public bool ToBoolean()
        {
            switch (Object)
            {
                case null: return false;
                case bool b: return b;
                case long l: return l != 0;
                case double d: return d != 0;
                case string s: return s != "" && s != "0";
                case PhpArray a: return a.Count > 0;
                default: return true;
            }
        }

        public string ToString(Context ctx) => ToString();
        public string AsString(Context ctx) => ToString();

        public override string ToString()
        {
            switch (Object)
            {
                case null: return "";
                case bool b: return b ? "1" : "";
                case long l: return l.ToString(CultureInfo.InvariantCulture);
                // The "R" format prints the shortest round-trip digits, so 0.1 + 0.2 gives
                // "0.30000000000000004", while PHP's string conversion of the same float uses 14
                // significant digits and gives "0.3".
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case PhpArray _: return "Array";
                default: return Object.ToString();
            }
        }

        /// <summary>PHP's loose comparison (==).</summary>
        internal static bool LooseEquals(PhpValue a, PhpValue b)
        {
            object x = a.Object, y = b.Object;
            if (x == null && y == null) return true;
            if (x is bool || y is bool || x == null || y == null)
            {
                if (x is string sx && y == null) return sx == "";
                if (y is string sy && x == null) return sy == "";
                return a.ToBoolean() == b.ToBoolean();
            }
            bool xNumber = x is long || x is double, yNumber = y is long || y is double;
            if (x is string xs && y is string ys)
                return IsNumericString(xs) && IsNumericString(ys) ? a.ToDouble() == b.ToDouble() : xs == ys;
            if (xNumber && yNumber) return a.ToDouble() == b.ToDouble();
            if (xNumber && y is string s2) return IsNumericString(s2) ? a.ToDouble() == b.ToDouble() : a.ToString() == s2;
            if (yNumber && x is string s1) return IsNumericString(s1) ? a.ToDouble() == b.ToDouble() : s1 == b.ToString();
            if (x is PhpArray xa && y is PhpArray ya)
            {
                if (xa.Count != ya.Count) return false;
                foreach (var item in xa)
                    if (!ya.ContainsKey(item.Key) || !LooseEquals(item.Value, ya.GetItemValue(item.Key))) return false;
                return true;
            }
            // Objects are equal here only when Equals says so, which for most classes means the
            // same instance, whereas PHP's == finds two instances of the same class with loosely
            // equal properties equal.
            return ReferenceEquals(x, y) || x.Equals(y);
        }

        public static bool operator ==(PhpValue a, PhpValue b) => LooseEquals(a, b);
        public static bool operator !=(PhpValue a, PhpValue b) => !LooseEquals(a, b);
        public override bool Equals(object obj) => obj is PhpValue other && LooseEquals(this, other);
        public override int GetHashCode() => ToString().GetHashCode();

        public static implicit operator PhpValue(string value) => new PhpValue(value);
        public static implicit operator PhpValue(long value) => new PhpValue(value);
        public static implicit operator PhpValue(double value) => new PhpValue(value);
        public static implicit operator PhpValue(bool value) => new PhpValue(value);
        public static implicit operator PhpValue(PhpArray value) => new PhpValue(value);
        public static implicit operator PhpValue(PhpString value) => new PhpValue(value?.ToString());
        public static explicit operator long(PhpValue value) => value.ToLong();

        /// <summary>Makes the variable an array when it holds none, and returns that array.</summary>
        public static PhpArray EnsureArray(ref PhpValue variable)
        {
            if (variable.value is PhpAlias alias) return alias.EnsureArray();
            if (variable.value is PhpArray array) return array;
            var created = new PhpArray();
            variable = created;
            return created;
        }

        /// <summary>Makes the variable a reference, and returns it.</summary>
        public static PhpAlias EnsureAlias(ref PhpValue variable)
        {
            if (variable.value is PhpAlias alias) return alias;
            var created = new PhpAlias(variable);
            variable = new PhpValue(created);
            return created;
        }
    }

    /// <summary>A PHP reference: variables that hold the same alias share its value.</summary>
    public class PhpAlias
    {
        public PhpValue Value;

        public PhpAlias(PhpValue value) { Value = value; }

        public PhpArray EnsureArray() => PhpValue.EnsureArray(ref Value);

        /// <summary>A value handed to a reference parameter becomes a new reference to it.</summary>
        public static implicit operator PhpAlias(PhpValue value) => value.Object is PhpAlias alias ? alias : new PhpAlias(value);
    }

    public sealed class PhpString
    {
        readonly string value;

        public PhpString(string value) { this.value = value ?? ""; }

        public static implicit operator PhpString(string value) => new PhpString(value);

        public override string ToString() => value;
    }

    /// <summary>A PHP number: a long, or a double once a long would overflow.</summary>
    public struct PhpNumber
    {
        readonly long longValue;
        readonly double doubleValue;
        readonly bool isLong;

        PhpNumber(long value) { longValue = value; doubleValue = value; isLong = true; }
        PhpNumber(double value) { longValue = 0; doubleValue = value; isLong = false; }

        public static PhpNumber Sub(long x, long y)
        {
            long result = x - y;
            return ((x ^ y) & (x ^ result)) < 0 ? new PhpNumber((double)x - y) : new PhpNumber(result);
        }

        public static PhpNumber Sub(PhpValue x, long y)
        {
            var value = x.Object;
            if (value is double || (value is string s && PhpValue.IsNumericString(s) && !long.TryParse(s.Trim(), out _)))
                return new PhpNumber(x.ToDouble() - y);
            return Sub(x.ToLong(), y);
        }

        public static implicit operator PhpValue(PhpNumber number) => number.isLong ? (PhpValue)number.longValue : number.doubleValue;
    }

    /// <summary>An array key: an integer or a string.</summary>
    public struct IntStringKey : IEquatable<IntStringKey>
    {
        public readonly long Integer;
        public readonly string String;

        public IntStringKey(long key) { Integer = key; String = null; }
        public IntStringKey(string key) { Integer = 0; String = key; }

        public bool IsInteger => String == null;

        static readonly Regex integerKey = new Regex(@"^(0|-?[1-9][0-9]*)$");

        /// <summary>Turns a value into a key as PHP does: "5" and 5.7 give 5, true gives 1, null gives "".</summary>
        public static IntStringKey FromValue(PhpValue value)
        {
            switch (value.Object)
            {
                case long l: return new IntStringKey(l);
                case double d: return new IntStringKey((long)d);
                case bool b: return new IntStringKey(b ? 1 : 0);
                case null: return new IntStringKey("");
                case string s: return integerKey.IsMatch(s) && long.TryParse(s, out var l2) ? new IntStringKey(l2) : new IntStringKey(s);
                // Any other value, such as an object, becomes a string key through ToString here,
                // whereas PHP refuses an object as an array key with an illegal offset type error.
                default: return new IntStringKey(value.ToString());
            }
        }

        public bool Equals(IntStringKey other) => Integer == other.Integer && String == other.String;
        public override bool Equals(object obj) => obj is IntStringKey other && Equals(other);
        public override int GetHashCode() => String?.GetHashCode() ?? Integer.GetHashCode();
        public override string ToString() => String ?? Integer.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>PHP's ordered array: integer and string keys kept in insertion order.</summary>
    public class PhpArray : IEnumerable<KeyValuePair<IntStringKey, PhpValue>>
    {
        readonly List<IntStringKey> order;
        readonly Dictionary<IntStringKey, PhpValue> items;
        long nextIndex;

        public PhpArray() : this(0) { }

        public PhpArray(int capacity)
        {
            order = new List<IntStringKey>(capacity);
            items = new Dictionary<IntStringKey, PhpValue>(capacity);
        }

        public static readonly PhpArray Empty = new PhpArray();
        public static PhpArray NewEmpty() => new PhpArray();

        public int Count => order.Count;

        /// <summary>True when the keys are 0 to Count - 1 in order.</summary>
        public bool IsList
        {
            get
            {
                for (int i = 0; i < order.Count; i++)
                    if (!order[i].IsInteger || order[i].Integer != i) return false;
                return true;
            }
        }

        public bool ContainsKey(IntStringKey key) => items.ContainsKey(key);

        public PhpValue GetItemValue(IntStringKey key) => items.TryGetValue(key, out var value) ? value : PhpValue.Null;

        public void SetItemValue(IntStringKey key, PhpValue value)
        {
            if (!items.ContainsKey(key)) order.Add(key);
            items[key] = value;
            if (key.IsInteger && key.Integer >= nextIndex) nextIndex = key.Integer + 1;
        }

        public void SetItemValue(PhpValue key, PhpValue value) => SetItemValue(IntStringKey.FromValue(key), value);

        public void Add(PhpValue value) => SetItemValue(new IntStringKey(nextIndex), value);
        public void AddValue(PhpValue value) => Add(value);
        public void Add(string key, PhpValue value) => SetItemValue((PhpValue)key, value);

        public void RemoveKey(IntStringKey key)
        {
            if (items.Remove(key)) order.Remove(key);
        }

        public void RemoveKey(PhpValue key) => RemoveKey(IntStringKey.FromValue(key));

        public PhpValue this[long key] => GetItemValue(new IntStringKey(key));
        public PhpValue this[string key] => GetItemValue(IntStringKey.FromValue(key));

        /// <summary>Removes every entry and restarts the integer keys at 0.</summary>
        internal void Clear()
        {
            order.Clear();
            items.Clear();
            nextIndex = 0;
        }

        public PhpArray DeepCopy()
        {
            var copy = new PhpArray(Count);
            foreach (var key in order) copy.SetItemValue(key, items[key].DeepCopy());
            copy.nextIndex = nextIndex;
            return copy;
        }

        public IEnumerator<KeyValuePair<IntStringKey, PhpValue>> GetEnumerator()
        {
            foreach (var key in order.ToArray()) yield return new KeyValuePair<IntStringKey, PhpValue>(key, items[key]);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
