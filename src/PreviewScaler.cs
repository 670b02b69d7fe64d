/*
 * Positions and shrinks the level preview. It shifts the proxy and the preview and scales the
 * proxy to 0.4, then offsets it to centre boards smaller than 6x6 cells, reading sizes from a
 * GameBoardSettings found in the scene.
 */
using UnityEngine;

public class PreviewScaler : MonoBehaviour
{
    [SerializeField]
    private RectTransform m_proxy;

    private Vector2 m_offset = new Vector2( 43, 38 );

    public PreviewScaler()
    {
    }

    public void Process( RectTransform preview )
    {
        GameBoardSettings setting = FindObjectOfType<GameBoardSettings>();
        Vector2 cellSize = setting.SizeOfOneCell;
        
        m_proxy.transform.localPosition += new Vector3(m_offset.x, m_offset.y, 0f);
        preview.transform.localPosition += new Vector3(cellSize.x / 2, cellSize.y / 2, 0);

        m_proxy.transform.localScale = new Vector3( 0.4f, 0.4f, 1f );

        // A 4-wide board with 80-unit cells gives diffX = (6-4)*80/2 = 80, applied as 80*0.4 = 32
        // local units because the scale is already set.
        float diffX = (6 - setting.FieldWidth) * cellSize.x / 2;
        float diffY = (6 - setting.FieldHeight) * cellSize.y / 2;
        m_proxy.transform.localPosition += new Vector3( diffX * m_proxy.transform.localScale.x, diffY* m_proxy.transform.localScale.y, 0 );
    }
    
    public void Update()
    {
    }
}
