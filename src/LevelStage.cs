/*
 * Any is zero; One to Three map to ints 1 to 3.
 */
using UnityEngine;

public enum LevelStage
{
    Any,
    One,
    Two,
    Three
}
