/*
 * Serializable lookup from string ids to Sprites, built from IconSpriteLinker entries.
 */
using UnityEngine;

[System.Serializable]
public class IconSpriteLinkerContainer : NSResourceContainer<string, Sprite, IconSpriteLinker> { }
