/*
 * Row view for a social score list. Init returns early in the editor. Elsewhere it resets the name
 * and score text to the default colour, writes the index and renames the object "SocialItem" plus
 * the index, so index 3 gives "SocialItem 3".
 */
using UnityEngine.UI;
using UnityEngine;

public class LevelSocialItem : MonoBehaviour
{
    [SerializeField]
    private Text m_index;
    
    [SerializeField]
    private Text m_name;
    
    [SerializeField]
    private Text m_score;
    
    [SerializeField]
    private Image m_avatar;
    
    [SerializeField]
    private Color m_defColor;

    [SerializeField]
    private Color m_meColor;

    [SerializeField]
    private Image m_border;
    
    void OnEnable()
    {
    }

    protected void Update()
    {
    }
    
    public void Init( SocialScoreLevelPanel levelPanel, int idx )
    {
        if( Application.isEditor )
        {
            return;
        }

        string name = "SocialItem " + idx;

        m_name.color = m_defColor;
        m_score.color = m_defColor;

        m_index.text = idx.ToString();
        gameObject.name = name;
    }

    private void Init()
    {
    }
}
