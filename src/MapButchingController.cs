/*
 * Renders map tiles into textures through an offscreen camera. MakeScreenshot() brackets a full
 * pass with BatchStartEvent and BatchEndEvent, then unloads unused assets and forces a garbage
 * collection. MakeScreenshotAllMap walks every RawImage collected in Awake, and
 * MakeScreenshot(RawImage) moves this object's rect onto the tile, renders the camera into a
 * render texture matching the tile width and copies the pixels into a new Texture2D assigned to
 * that tile. Awake and OnDestroy add and remove three event listeners with the same handlers and
 * priority.
 */
using System.Linq;
using Sellevo.Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class BatchStartEvent : GameEvent
{
}

public class BatchEndEvent : GameEvent
{
}

public class BatchLevelUpEvent : GameEvent
{
}

public class MapButchingController : MonoBehaviour
{
   private const int SIZE_DIFF = 2;
   
   [SerializeField] private Camera m_screenCamera;
   [SerializeField] private Transform m_tilesContainer;

   [SerializeField] private RenderTexture m_renderer256;
   [SerializeField] private RenderTexture m_renderer512;
   [SerializeField] private RenderTexture m_renderer1024;

   private RectTransform m_rectTransform;
   private RawImage[] m_images;

   public void Awake()
   {
      m_rectTransform = (RectTransform)transform;
      // Collected once, with inactive children included, so tiles added after Awake are not
      // captured by MakeScreenshotAllMap.
      m_images = m_tilesContainer.GetComponentsInChildren<RawImage>(true);

      EventDispatcher.Instance.AddListener<SpecialBuildingMakeScreenshotEvent>(OnSpecialBuildingMakeScreenshotEvent, ListnerPriority.Normal);
      EventDispatcher.Instance.AddListener<SpecialBuildingMakingScreenshot>(OnSpecialBuildingMakingScreenshot, ListnerPriority.Normal);
      EventDispatcher.Instance.AddListener<BatchLevelUpEvent>(OnBatchLevelUpEvent, ListnerPriority.Normal);
   }


   public void MakeScreenshot()
   {
      EventDispatcher.Instance.Raise(new BatchStartEvent());
      MakeScreenshotAllMap();
		EventDispatcher.Instance.Raise(new BatchEndEvent());

      Resources.UnloadUnusedAssets();
      System.GC.Collect();
   }

   private void OnDestroy()
   {
      EventDispatcher.Instance.RemoveListener<SpecialBuildingMakeScreenshotEvent>(OnSpecialBuildingMakeScreenshotEvent, ListnerPriority.Normal);
      EventDispatcher.Instance.RemoveListener<SpecialBuildingMakingScreenshot>(OnSpecialBuildingMakingScreenshot, ListnerPriority.Normal);
      EventDispatcher.Instance.RemoveListener<BatchLevelUpEvent>(OnBatchLevelUpEvent, ListnerPriority.Normal);
   }

   void OnSpecialBuildingMakeScreenshotEvent(SpecialBuildingMakeScreenshotEvent e)
   {
   }

   void OnSpecialBuildingMakingScreenshot(SpecialBuildingMakingScreenshot e)
   {
   }

   void OnBatchLevelUpEvent(BatchLevelUpEvent e)
   {
   }

   [ContextMenu("MakeScreenshotAllMap")]
   public void MakeScreenshotAllMap()
   {
      foreach (RawImage image in m_images)
      {
         MakeScreenshot(image);
      }
   }

   public void MakeScreenshot(RawImage tile)
	{
		// ReadPixels reads from RenderTexture.active, so the active texture is saved here and
		// restored at the end.
		RenderTexture temp = RenderTexture.active;
		
		// The tile's width picks the render target; only 256, 512 and 1024 have a matching
		// texture, and any other width keeps whatever target the camera already had.
		int sizeTexture = (int)tile.rectTransform.sizeDelta.x;

		// Configure to make screenshot
		if (sizeTexture == 256)
		{
			m_screenCamera.targetTexture = m_renderer256;
		}
		else if (sizeTexture == 512)
		{
			m_screenCamera.targetTexture = m_renderer512;
		}
		else if (sizeTexture == 1024)
		{
			m_screenCamera.targetTexture = m_renderer1024;
		}

		// Orthographic size is half the view height in world units, using integer division: a 512
		// tile gives 256, framing 512 units vertically.
		m_screenCamera.orthographicSize = sizeTexture / 2;
		m_rectTransform.sizeDelta = tile.rectTransform.sizeDelta;
		m_rectTransform.position = tile.rectTransform.position;

		m_screenCamera.gameObject.SetActive(true);
		m_screenCamera.Render();
		m_screenCamera.gameObject.SetActive(false);

      // Extraction of textures from Renderer Texture
		RenderTexture.active = m_screenCamera.targetTexture;
		RenderTexture render = m_screenCamera.targetTexture;
		// The texture takes the render texture's dimensions without mipmaps, and Apply uploads the
		// read pixels before the tile shows it.
		Texture2D texture = new Texture2D(render.width, render.height, TextureFormat.ARGB32, false);

		texture.wrapMode = TextureWrapMode.Clamp;
		texture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
		texture.Apply();

		tile.texture = texture;
		RenderTexture.active = temp;
	}
}
