/*
 * The overlay prefab is loaded once into a static field, and instances come from its
 * FastPoolManager pool, with a SpriteRenderer added if an instance lacks one. FastDestroy gives
 * the object back to that pool, or destroys it when the prefab was never loaded.
 */
using UnityEngine;

/// <summary>
/// Pooled overlay sprite that MatchAnimator lays over merging pieces.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class PgotOverlay : MonoBehaviour
{
    public static string PREFAB_PATH = "GameBoard/PgotOverlay";
    private static GameObject s_prefab;

    public static GameObject FastInstantiate()
    {
        if (s_prefab == null)
        {
            s_prefab = ResourcesManager.Instance.Load<GameObject>(PREFAB_PATH, true);
        }

        var go = FastPoolManager.GetPool(s_prefab, true).FastInstantiate(null);
        if (go.GetComponent<SpriteRenderer>() == null)
        {
            go.AddComponent<SpriteRenderer>();
        }

        return go;
    }

    public void FastDestroy()
    {
        if (s_prefab == null)
        {
            Destroy(gameObject);
            return;
        }

        FastPoolManager.GetPool(s_prefab, true).FastDestroy(gameObject);
    }
}
