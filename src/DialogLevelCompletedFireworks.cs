/*
 * On start, instantiates one copy of the firework prefab under each direct child of this object,
 * centred on that child.
 */
using System.Collections.Generic;
using UnityEngine;
using Sellevo.Core;

public class DialogLevelCompletedFireworks : MonoBehaviour
{

    [SerializeField]
    private GameObject m_fireworkPrefab;

    void Start()
    {
        // Only direct children are collected, and each gets exactly one firework; an object with
        // no children gets none.
        var childList = new List<Transform>();
        int childCount = transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            childList.Add(transform.GetChild(i).transform);
        }

        foreach (var child in childList)
        {
            var akward = m_fireworkPrefab;
            var instantiateFireWork = Instantiate(akward);
            // Parenting with worldPositionStays false keeps the prefab's local values, then
            // localPosition is zeroed so the firework sits at the child's origin.
            instantiateFireWork.transform.SetParent(child, false);
            instantiateFireWork.transform.localPosition = Vector3.zero;
        }
  
    }

    void OnDestroy()
    {
        
    }   

    // Update is called once per frame
    void Update()
    {
    }
}
