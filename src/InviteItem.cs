/*
 * Component that holds no state or behaviour beyond being attachable to an object.
 */
using UnityEngine;

public class InviteItem : MonoBehaviour
{

    public InviteItem()
    {
        
    }
    
    private void ScrollCellIndex(int idx)
    {
        
    }
}
