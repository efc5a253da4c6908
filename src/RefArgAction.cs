/// <summary>
/// Takes three inputs and hands its result back through a ref fourth argument.
/// </summary>
internal delegate void RefArgAction<T0, T1, T2, T3>(T0 arg1, T1 arg2, T2 arg3, ref T3 result);
