/*
 * Keeps the first instance across scene loads; any later copy marks itself destroyed and destroys
 * its own GameObject.
 */
using UnityEngine;

public class PersistentSingleton<T> : SingletonBehaviour<T> where T : PersistentSingleton<T>
{
    protected bool destroyed;

    public override void Awake()
    {
        if (Instance != null && Instance != this)
        {
            destroyed = true;
            Destroy(gameObject);
            return;
        }

        base.Awake();
        DontDestroyOnLoad(gameObject);
    }
}
