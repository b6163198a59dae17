// Stand-in for the studio toolkit's MonoSingleton: a behaviour whose last awakened object of its type
// is kept in a static instance, with InternalInit and InternalOnDestroy for the derived class.
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    public static T instance;

    /// <summary>
    /// instance is set before InternalInit, so code called from InternalInit can already reach it.
    /// </summary>
    protected virtual void Awake()
    {
        instance = (T)this;
        InternalInit();
    }

    protected virtual void OnDestroy()
    {
        InternalOnDestroy();
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }

    protected virtual void InternalInit()
    {
    }

    protected virtual void InternalOnDestroy()
    {
    }
}
