using UnityEngine;

/// <summary>
/// Singleton for MonoBehaviours placed in a scene (or added by code). The instance is set in Awake
/// and cleared when it is destroyed. I finds the live instance when Awake has not set it (a class
/// with its own Awake that does not call base.Awake); it does not create one.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T I
    {
        get
        {
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));
            }

            return instance;
        }
    }

    public static bool IsValid()
    {
        return instance != null;
    }

    protected virtual void Awake()
    {
        instance = this as T;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
