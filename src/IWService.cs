/*
 * A lazily created ScriptableObject singleton of type T that also carries one manager reference of
 * type K.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class IWService<T,K> : ScriptableObject where T : ScriptableObject
{


    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = CreateInstance<T>();
            }
            return instance;
        }

        // Assignment only takes effect while no instance exists, so setting after a get or an
        // earlier set is ignored.
        set
        {
            if (instance == null)
            {
                instance = value;
            }
        }
    }


    private K manager;
    public K Manager
    {
        get { return manager; }
        set { manager = value; }
    }

    public virtual void SetManager(K manager)
    {
        this.manager = manager;
    }

}
