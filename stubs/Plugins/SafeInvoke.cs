// Stand-in for the studio toolkit's SafeInvoke extensions: invoke a delegate only where it has
// listeners; with safe true, a listener that throws is logged and the others still run.
using System;
using UnityEngine;

public static class SafeInvokeExtensions
{
    public static void SafeInvoke(this Action action, bool safe = false)
    {
        Invoke(action, safe, listener => listener());
    }

    public static void SafeInvoke<T>(this Action<T> action, T arg, bool safe = false)
    {
        Invoke(action, safe, listener => listener(arg));
    }

    public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2, bool safe = false)
    {
        Invoke(action, safe, listener => listener(arg1, arg2));
    }

    private static void Invoke<TDelegate>(TDelegate action, bool safe, Action<TDelegate> call) where TDelegate : Delegate
    {
        if (action == null)
        {
            return;
        }

        if (!safe)
        {
            call(action);
            return;
        }

        foreach (TDelegate listener in action.GetInvocationList())
        {
            try
            {
                call(listener);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
    }
}
