/*
 * Switches three named canvases to world-space rendering, then shakes the main camera for 0.8 s,
 * so those canvases move with it.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class LevelCompletedShake : MonoBehaviour
{
    public void ShakeCamera()
    {

        // If any of the three names is missing, this throws before any canvas is changed.
        var can = new List<Canvas> { GameObject.Find("CanvasForBack").GetComponent<Canvas>(), GameObject.Find("CanvasUI").GetComponent<Canvas>(), GameObject.Find("Canvas").GetComponent<Canvas>()  };

        foreach(var item in can)
        {
            item.renderMode = RenderMode.WorldSpace;
        }
        Camera.main.DOShakePosition(0.8f, new Vector3(5f, 5f), 10, 90).OnComplete(()=> {
        });

    }
}
