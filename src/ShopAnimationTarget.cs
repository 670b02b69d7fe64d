/*
 * Holds a static handle to the most recently awoken instance and a list pairing each currency type
 * with its animation target transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopAnimationTarget : MonoBehaviour
{
    public static ShopAnimationTarget Instance;
    public List<ResourceAnimationTarget> Targets;

    private void Awake()
    {
        Instance = this;
    }
}

[System.Serializable]
public class ResourceAnimationTarget
{
    public CurrencyType Key;
    public Transform Target;
}
