// Stand-in for the Unity engine: UnityEngine.UI.Image and RawImage. They hold their sprite or
// texture and fill settings; SetNativeSize sizes the rectangle to the sprite's pixels.
using System;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        [SerializeField] private Sprite m_Sprite;
        [NonSerialized] private Sprite m_OverrideSprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value)
                {
                    return;
                }
                m_Sprite = value;
                SetAllDirty();
            }
        }

        /// <summary>
        /// Shown instead of sprite while set (a button's sprite-swap state); reads sprite when unset.
        /// </summary>
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
            set
            {
                if (m_OverrideSprite == value)
                {
                    return;
                }
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; SetVerticesDirty(); }
        }

        public bool preserveAspect
        {
            get { return m_PreserveAspect; }
            set { m_PreserveAspect = value; SetVerticesDirty(); }
        }

        public FillMethod fillMethod
        {
            get { return m_FillMethod; }
            set { m_FillMethod = value; SetVerticesDirty(); }
        }

        /// <summary>
        /// The filled part, kept within 0..1.
        /// </summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); }
        }

        public override Texture mainTexture
        {
            get
            {
                // Unlike Unity, a sprite whose texture is null falls back to the white texture
                // here, and with no sprite the material's main texture is never used.
                Sprite shown = overrideSprite;
                if (shown != null && shown.texture != null)
                {
                    return shown.texture;
                }
                return s_WhiteTexture;
            }
        }

        /// <summary>
        /// Pixels of the sprite per canvas unit: the sprite's pixelsPerUnit over the canvas's
        /// referencePixelsPerUnit (1 with the usual 100 and 100).
        /// </summary>
        public float pixelsPerUnit
        {
            get
            {
                Sprite shown = overrideSprite;
                float spritePixelsPerUnit = shown != null ? shown.pixelsPerUnit : 100f;
                Canvas c = canvas;
                float referencePixelsPerUnit = c != null ? c.referencePixelsPerUnit : 100f;
                return spritePixelsPerUnit / referencePixelsPerUnit;
            }
        }

        /// <summary>
        /// Makes the rectangle the sprite's size in canvas units (no sprite: nothing changes).
        /// </summary>
        public override void SetNativeSize()
        {
            Sprite shown = overrideSprite;
            if (shown == null)
            {
                return;
            }
            // Unity leaves the size unrounded, but this stub rounds it, half to even. For example,
            // a sprite 101 pixels wide at a pixelsPerUnit of 2 gives 50 here and 50.5 in Unity.
            float w = Mathf.Round(shown.rect.width / pixelsPerUnit);
            float h = Mathf.Round(shown.rect.height / pixelsPerUnit);
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(w, h);
            SetAllDirty();
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return m_Texture; }
            set
            {
                if (m_Texture == value)
                {
                    return;
                }
                m_Texture = value;
                SetMaterialDirty();
            }
        }

        public Rect uvRect
        {
            get { return m_UVRect; }
            set { m_UVRect = value; SetVerticesDirty(); }
        }

        public override Texture mainTexture
        {
            get { return m_Texture != null ? m_Texture : s_WhiteTexture; }
        }
    }
}
