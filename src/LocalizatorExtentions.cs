/*
 * Lets any GameObject localize its Text components through the shared Localizator.
 */
using UnityEngine;

public static class LocalizatorExtentions
{
    public static void Localize(this GameObject target, bool recursive = true)
    {
        Localizator.Instance.LocalizeGameObject(target, recursive);
    }
}
