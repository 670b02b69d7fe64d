/*
 * Bootstraps asset bundle loading. On Start it keeps itself across scene loads, creates a manager
 * object and registers it with the service singleton. It then initialises the manager with the
 * configured variants and loads the Main scene once that finishes. The private example methods,
 * which nothing in this class calls, show sprite, prefab, bundled-scene and sprite-sheet loads.
 */
using UnityEngine;

public class NSAssetBundleInitilizer : MonoBehaviour
{

    [SerializeField]
    private string[] variants;

    [SerializeField]
    private string targetSceneBundleName;
    [SerializeField]
    private string targetSceneName;

    /// <summary>
	/// Init AssetBundleManager here
	/// </summary>
	protected virtual void Start ()
    {
        DontDestroyOnLoad(gameObject);
        var assetBundleManager = new GameObject("[Asset Bundle Manager]").AddComponent<NSAssetBundleManager>();
        // SetManager must run before the next line reads Manager, which would otherwise be null.
        NSAssetBundleService.Instance.SetManager(assetBundleManager);
        NSAssetBundleService.Instance.Manager.Init(variants,() => ScenesManager.Instance.LoadScene(Scenes.Main, null, null));
    }
	
    private void LoadExample()
    {
        NSAssetBundleService.Instance.Manager.LoadObject<Sprite>("content", "car_normal_texture", ".png", (Sprite obj) =>
        {
            SpriteRenderer sprite = new GameObject().AddComponent<SpriteRenderer>();
            sprite.transform.position = new Vector3(0, -1.5f, 0);
            sprite.transform.localRotation = Quaternion.Euler(0, 0, 90);
            sprite.sprite = obj;
        });

        NSAssetBundleService.Instance.Manager.LoadObject<GameObject>("prefabs", "bundle.version", ".prefab", (GameObject obj) =>
        {
            GameObject cube = Instantiate(obj);
            cube.transform.position = new Vector3(0, 0, 0);
        });
    }

    private void LoadSceneExample()
    {
        // The prefab load is nested in the scene callback, so it starts only after the scene
        // operation has finished.
        NSAssetBundleService.Instance.Manager.LoadSceneAsync("scenebundles", "VarScene", () =>
        {
            Debug.Log("scene loaded");
            NSAssetBundleService.Instance.Manager.LoadObject<GameObject>("prefabs", "bundle.version", ".prefab", (GameObject obj) =>
            {
                GameObject cube = Instantiate(obj);
                cube.transform.position = new Vector3(0, 2, 0);
                cube.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            });
        });
    }

    private void LoadSpriteFromSpriteSheetExample()
    {
        // The sheet is looked up as "sc.trophies_test.png", and its sub-assets are then filtered
        // by the name "cat_gray_head".
        NSAssetBundleService.Instance.Manager.LoadSpriteFromSpriteSheet("content", "sc.trophies_test", "cat_gray_head", (sprite) =>
        {
            SpriteRenderer spriteRenderer = new GameObject().AddComponent<SpriteRenderer>();
            spriteRenderer.transform.position = new Vector3(0, 0, 0);
            spriteRenderer.sprite = sprite;
        });
    }
}
