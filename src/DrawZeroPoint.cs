/*
 * Edit-mode component with no members; it requires a Camera on the same object.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(Camera))]
public class DrawZeroPoint : MonoBehaviour
{
}
