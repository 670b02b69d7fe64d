// Stands in for Sprite Deformer's Medvedya.SpriteDeformerTools.SpriteDeformerAnimation: a SpriteDeformer
// whose deformation is animated. The animation itself is not played.
namespace Medvedya.SpriteDeformerTools
{
    public class SpriteDeformerAnimation : SpriteDeformer
    {
    }
}
