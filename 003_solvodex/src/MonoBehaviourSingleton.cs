using UnityEngine;

/// <summary>
/// Base of the launcher's scene singletons. Instance is the component that woke up last, or the
/// active one found in the scene; it is null while none exists. InitComponents runs once the
/// component wakes up; subclasses that call it again themselves guard against the second call.
/// </summary>
public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        _instance = this as T;
        InitComponents();
    }

    protected virtual void InitComponents()
    {
    }
}
