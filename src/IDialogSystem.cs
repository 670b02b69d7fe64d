/*
 * Three void calls: start show animation, start hide animation, close.
 */
using UnityEngine;

public interface IDialogSystem
{
    void StartShowAnimation();
    void StartHideAnimation();
    void CloseDialog();
}
