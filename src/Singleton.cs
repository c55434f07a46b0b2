/*
 * Gives each subclass T one shared instance. The first object to run Awake registers itself and is
 * returned by Access. A later copy is destroyed only when its own dontDestroyOnLoad flag is set.
 */
using UnityEngine;

public abstract class Singleton<T> : DataMonoBehavior where T : Component
{
    public bool dontDestroyOnLoad = false;

    private static T instance;
    public static T Access { get { return Instance(); } }

    public static T Instance()
    {
        return instance;
    }

    public override void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
            if (dontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
        else if (instance != this && dontDestroyOnLoad)
        {
            Destroy(this.gameObject);
        }

        base.Awake();
    }
}
