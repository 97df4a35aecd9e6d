/*
 * Generic singleton base: the first instance of each type T becomes Instance and may persist
 * across scene loads, later instances destroy their GameObject, and OnAwake runs afterwards in
 * every case.
 */
using UnityEngine;

public class SingletonBase<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance;

    public bool dontDestroyOnLoad = true;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this as T;

            if (dontDestroyOnLoad)
            {
                DontDestroyOnLoad(this.gameObject);
            }
        }
        else
        {
            Destroy(this.gameObject);
        }

        OnAwake();
    }

    protected virtual void OnAwake()
    {

    }
}
