/*
 * Inspector-serializable pairing of a string id with a Sprite.
 */
using UnityEngine;

[System.Serializable]
public class IconSpriteLinker : NSResourceLinker<string, Sprite> { }
