using UnityEngine;

/// <summary>
/// Base of the single-instance managers. An instance registers itself in Awake and runs Init
/// there, so it can be used from any other component's Start. Until then, or when a subclass
/// declares its own Awake, Instance looks the object up among the loaded objects and registers
/// it on first use. Init runs once per object.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T mInstance = null;

    private bool mIsInitialized = false;

    /// <summary>
    /// Null while no active object of type T exists. A destroyed instance compares equal to null,
    /// so a later one is found again.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (mInstance == null)
            {
                T instance = FindObjectOfType<T>();
                if (instance != null)
                {
                    instance.Register();
                }
            }

            return mInstance;
        }
    }

    public static bool IsInstantiated => Instance != null;

    protected virtual void Awake()
    {
        Register();
    }

    /// <summary>
    /// Called once, when the object first becomes the instance.
    /// </summary>
    protected virtual void Init()
    {
    }

    protected virtual void OnDestroy()
    {
        if (ReferenceEquals(mInstance, this))
        {
            mInstance = null;
        }
    }

    private void Register()
    {
        mInstance = (T)this;

        if (!mIsInitialized)
        {
            mIsInitialized = true;
            Debug.Log(string.Format("[MonoSingleton] {0} created", typeof(T).Name));
            Init();
        }
    }
}
