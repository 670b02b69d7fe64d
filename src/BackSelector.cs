/*
 * Picks a background texture from the parity of the board's width and height, then passes its path
 * to whichever loader component sits on this object.
 */
using UnityEngine;

public class BackSelector : MonoBehaviour
{
    public void Init()
    {
        GameBoardSettings data = FindObjectOfType<GameBoard>().Settings;
        int height = data.FieldHeight;
        int width = data.FieldWidth;

        // For example, a board 9 wide and 8 high gives backCells1_0.
        string spriteName = string.Format("Backgrounds/backCells{0}_{1}", width % 2, height % 2);

        SpriteLoader spriteRenderer = GetComponent<SpriteLoader>();
        if (spriteRenderer)
        {
            spriteRenderer.TexturePath = spriteName;
        }
        else
        {
            ImageLoader img = GetComponent<ImageLoader>();
            img.TexturePath = spriteName;
        }
    }

}
