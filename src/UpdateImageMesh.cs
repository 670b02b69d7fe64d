/*
 * Subclasses the UI Image without adding members, so it behaves exactly like Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateImageMesh : Image
{
}
