/*
 * One serializable entry pairing a key with a Unity asset. The private fields carry SerializeField
 * so Unity stores them, while code reaches them through the properties.
 */
using UnityEngine;

[System.Serializable]
public class NSResourceLinker<T, V> where V : Object
{
    [SerializeField]
    private T currentType;
    [SerializeField]
    private V resource;

    public T CurrentType
    {
        get
        {
            return currentType;
        }
        set
        {
            currentType = value;
        }
    }
    public V Resource
    {
        get
        {
            return resource;
        }
        set
        {
            resource = value;
        }
    }
}
