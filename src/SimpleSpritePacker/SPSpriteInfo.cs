/*
 * Holds one imported sprite's source object and the sprite made from it, for the packer window. It
 * derives a display name and a size from whichever of the two is set, and orders entries by that
 * name. Both properties are recomputed on every read, so they follow later changes to the fields.
 */
using UnityEngine;

namespace SimpleSpritePacker
{

    /// <summary>
    /// Serializable information about each imported sprite for use in the sprite packer window.
    /// Contains the source data but not any information that belongs in the texture.
    /// </summary>
    [System.Serializable]
    public class SPSpriteInfo : System.IComparable<SPSpriteInfo>
    {

        public string name
        {
            // Prefers the packed sprite's name, then the source's name, and yields an empty string
            // when neither is set.
            get
            {
                if (targetSprite != null)
                {
                    return targetSprite.name;
                }
                else if (source != null)
                {
                    return source.name;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public Vector2 sizeForComparison
        {
            // The source decides the size when it is set; the packed sprite is only a fallback
            // when the source is null.
            get
            {
                // A source that is neither a Texture2D nor a Sprite falls through to zero even
                // when targetSprite is set. For example, a source of another Object type plus a
                // 64x32 targetSprite gives (0, 0), not (64, 32).
                if (source != null)
                {
                    if (source is Texture2D)
                    {
                        Texture2D texture2D = source as Texture2D;
                        return new Vector2(texture2D.width, texture2D.height);
                    }
                    else if (source is Sprite)
                    {
                        Sprite sprite = source as Sprite;
                        // A sprite's rect is its region inside its texture, so an atlas sprite
                        // gives its own size rather than the atlas size.
                        return new Vector2(sprite.rect.size.x, sprite.rect.size.y);
                    }
                }
                else if (targetSprite != null)
                {
                    return new Vector2(targetSprite.rect.size.x, targetSprite.rect.size.y);
                }

                return Vector2.zero;
            }
        }

        public Object source;

        public Sprite targetSprite;

        /// <summary>
        /// Sorting is by the derived name only, so two entries whose names are both empty compare
        /// as equal; other must be non-null.
        /// </summary>
        public int CompareTo(SPSpriteInfo other)
        {
            return name.CompareTo(other.name);
        }

    }

}
