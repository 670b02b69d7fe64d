/*
 * Component with an empty Start method and no other behaviour.
 */
using Sellevo.Core;
using UnityEngine;
using UnityEngine.UI;

public class VersionRenderer : MonoBehaviour
{
    void Start()
    {
    }
}
