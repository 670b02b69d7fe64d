/*
 * One parameterless call that enables preview mode.
 */
using UnityEngine;

public interface IPiecePreview
{
    void EnablePreviewMode();
}
