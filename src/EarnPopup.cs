/*
 * Pooled "+amount" popup with a currency icon. The EarnPopup component sits on a child of the
 * pooled root: Create takes a root from the pool of the shared prefab loaded from "UI/EarnPopup",
 * finds the component below it, sets text and icon, and places the root. FastDestroy swaps in a
 * transparent texture and then returns the parent root, not this child, to the same pool.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EarnPopup: MonoBehaviour, IFastPoolItem{
	private static GameObject s_prefab;

	[SerializeField]
	private Text m_text;

	private static void LoadPrefab() {
		if (s_prefab == null) {
			s_prefab = ResourcesManager.Instance.Load<GameObject>("UI/EarnPopup");
		}
	}

	/// <summary>
	/// Any instance's Awake loads the shared prefab if Create has not already loaded it.
	/// </summary>
	private void Awake() {
		LoadPrefab();
	}
	
	private void Init(CurrencyType currency, int value) {
		m_text.text = string.Format("+{0}",value.ToString());
		ImageLoader loader = GetComponentInChildren<ImageLoader>();
		loader.TexturePath = Bonus.GetUITexturePathByType(currency);
	}

	private void InitForScore(int value,bool isCombo) {
		m_text.text = string.Format("+{0}", value);
		ImageLoader loader = GetComponentInChildren<ImageLoader>();
		loader.TexturePath = "Gameboard/Bonuses/iconScore_gs";
	}

	public static void Create(CurrencyType currencyType, int amount, Vector3 pos) {
		LoadPrefab();
		var go = FastPoolManager.GetPool(s_prefab).FastInstantiate();
		var popup = go.GetComponentInChildren<EarnPopup>();
		popup.Init(currencyType, amount);
		go.transform.position = pos;
		go.name = "EarnPopup";
	}


	public void FastDestroy() {
		var loader = GetComponentInChildren<ImageLoader>();
		// Clears the icon so a reused popup does not flash its previous currency before Init sets
		// a new one.
		loader.TexturePath = "transparent_pixel";
		FastPoolManager.GetPool(s_prefab).FastDestroy(gameObject.transform.parent);
	}

	public void OnFastInstantiate() {
	}

	public void OnFastDestroy() {
	}
}
