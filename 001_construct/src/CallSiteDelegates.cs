/// <summary>
/// Delegate shapes for dynamic call sites that take their fourth or fifth argument by reference.
/// </summary>
internal delegate TResult RefFunc4<T1, T2, T3, T4, TResult>(T1 arg1, T2 arg2, T3 arg3, ref T4 arg4);

internal delegate TResult RefFunc6LastRef<T1, T2, T3, T4, T5, T6, TResult>(T1 arg1, T2 arg2, T3 arg3, T4 arg4, ref T5 arg5, T6 arg6);

internal abstract class ConstantCache
{
    internal static int LookupSlot;
}
