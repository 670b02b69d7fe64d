// Stands in for Sprite Deformer's Medvedya.SpriteDeformerTools.SpriteDeformer: a component that draws a
// sprite as a deformable mesh. Here it only holds the sprite it deforms.
using UnityEngine;

namespace Medvedya.SpriteDeformerTools
{
    public class SpriteDeformer : MonoBehaviour
    {
        [SerializeField]
        private Sprite m_sprite;

        public Sprite sprite
        {
            get { return m_sprite; }
            set { m_sprite = value; }
        }
    }
}
