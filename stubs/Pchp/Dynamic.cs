// Stand-in for the PHP runtime's dynamic call sites (Pchp.Core.Dynamic), which no registry serves.
// A site binds at first use, by name, to the CLR object that its target value holds.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Pchp.CodeAnalysis.Semantics
{
    [Flags]
    public enum AccessMask { None = 0, Read = 1, Write = 2 }
}

namespace Pchp.Core.Dynamic
{
    public static class BinderFactory
    {
        public static CallSiteBinder InstanceFunction(string name, RuntimeTypeHandle classContext, RuntimeTypeHandle returnType)
            => new MemberBinder(name, Type.GetTypeFromHandle(returnType), false);

        public static CallSiteBinder GetField(string name, RuntimeTypeHandle classContext, RuntimeTypeHandle returnType, Pchp.CodeAnalysis.Semantics.AccessMask access)
            => new MemberBinder(name, Type.GetTypeFromHandle(returnType), true);
    }

    /// <summary>Argument chains: an item stands for that item of the argument before it.</summary>
    public static class RuntimeChain
    {
        public interface IChain
        {
            PhpValue Apply(PhpValue value);
        }

        public struct ChainEnd : IChain
        {
            public PhpValue Apply(PhpValue value) => value;
        }

        public struct ArrayItem<TNext> : IChain where TNext : struct, IChain
        {
            public PhpValue Key;
            public TNext Next;

            public PhpValue Apply(PhpValue value) => Next.Apply(Operators.GetItemValue(value, Key, false));
        }
    }

    /// <summary>Binds a call site whose arguments are (target, context, PHP arguments...).</summary>
    sealed class MemberBinder : CallSiteBinder
    {
        readonly string name;
        readonly Type returnType;
        readonly bool isField;

        public MemberBinder(string name, Type returnType, bool isField)
        {
            this.name = name;
            this.returnType = returnType;
            this.isField = isField;
        }

        public override Expression Bind(object[] args, ReadOnlyCollection<ParameterExpression> parameters, LabelTarget returnLabel)
        {
            var values = Expression.NewArrayInit(typeof(object), parameters.Select(p => (Expression)Expression.Convert(p, typeof(object))));
            Expression call = Expression.Call(Expression.Constant(this), typeof(MemberBinder).GetMethod(nameof(Run), BindingFlags.NonPublic | BindingFlags.Instance), values);
            return returnLabel.Type == typeof(void)
                ? (Expression)Expression.Block(call, Expression.Return(returnLabel))
                : Expression.Return(returnLabel, Expression.Convert(call, returnLabel.Type));
        }

        object Run(object[] args)
        {
            var target = ((PhpValue)args[0]).Object ?? throw new NullReferenceException("Call to a member " + name + "() on null");
            var ctx = (Context)args[1];
            var arguments = new List<PhpValue>();
            foreach (var arg in args.Skip(2))
            {
                if (arg is RuntimeChain.IChain chain) arguments[arguments.Count - 1] = chain.Apply(arguments[arguments.Count - 1]);
                else arguments.Add(ClrInterop.FromClr(arg));
            }
            object result;
            if (isField)
            {
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
                var field = target.GetType().GetField(name, flags);
                result = field != null ? field.GetValue(target) : target.GetType().GetProperty(name, flags)?.GetValue(target);
            }
            else
            {
                result = ClrInterop.InvokeMethod(target, name, arguments.ToArray(), ctx);
            }
            return returnType == typeof(void) ? null : ClrInterop.ToClr(ClrInterop.FromClr(result), returnType, ctx);
        }
    }
}
