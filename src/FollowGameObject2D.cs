using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps a set of transforms (building panel buttons, bubbles) at a fixed 2D offset from a target
/// object; the offset is the one each had when it was added.
/// </summary>
public class FollowGameObject2D : MonoBehaviour
{
    private GameObject m_target;
    private readonly List<Transform> m_followObjects = new List<Transform>();
    private readonly List<Vector3> m_offsets = new List<Vector3>();

    public GameObject Target
    {
        get { return m_target; }
        set
        {
            m_target = value;
            m_followObjects.Clear();
            m_offsets.Clear();
        }
    }

    public void AddFollowObject(Transform followObject)
    {
        if (followObject == null || m_target == null)
        {
            return;
        }

        m_followObjects.Add(followObject);
        m_offsets.Add(followObject.position - m_target.transform.position);
    }

    private void LateUpdate()
    {
        if (m_target == null)
        {
            return;
        }

        Vector3 targetPosition = m_target.transform.position;
        for (int i = 0; i < m_followObjects.Count; i++)
        {
            Transform follower = m_followObjects[i];
            if (follower == null)
            {
                continue;
            }

            Vector3 position = targetPosition + m_offsets[i];
            follower.position = new Vector3(position.x, position.y, follower.position.z);
        }
    }
}
