/*
 * Carries only a public integer Index and has no behavior.
 */
using UnityEngine;
using DG.Tweening;
using Sellevo.Core;
using UnityEngine.SceneManagement;

public class LevelStartAnimationTarget : MonoBehaviour
{
	public int Index;
}
