/*
 * Holds the scene points toward which resources fly off in different directions.
 */
using UnityEngine;

public class DotsResourceStartPosition : MonoBehaviour
{
    [Tooltip("Позиции, по которым будут разлетаться ресурсы в разные стороны")]
    [Header("Objects")]
    [SerializeField]
        private GameObject[] PositionObject;

    public void Start()
    {
    }

    /// <summary>
    /// Returns the point for index 0, 1 or 2, and null for any other index.
    /// </summary>
    public GameObject GetPointByIndex(int index)
    {
        GameObject point = null;
        if (index >= 0 && index < 3)
        {
            point = PositionObject[index];
        }

        return point;
    }
}
