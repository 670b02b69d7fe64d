/*
 * Empty component; CheatSheetLevelsController.Refresh finds and destroys every object that carries
 * it.
 */
using Sellevo.Core;
using Sellevo.Graphics;
using UnityEngine;
using UnityEngine.UI;

public class PanelBuildingController : MonoBehaviour
{
}
