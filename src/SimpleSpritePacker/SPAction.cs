/*
 * Serializable record of one sprite-packer action: whether a sprite is added or removed, plus its
 * source object and sprite info.
 */
using UnityEngine;

namespace SimpleSpritePacker
{

    [System.Serializable]
    public class SPAction
    {
        public enum ActionType
        {
            Sprite_Add,
            Sprite_Remove
        }

        public ActionType actionType;
        public Object resource;
        public SPSpriteInfo spriteInfo;
    }
}
