// Stands in for TextMesh Pro's TMPro.TextMeshPro: text drawn in the world (a 3D text component).
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
