/*
 * Serializable struct grouping a Texts list with a TextBoberEnum value and a Direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct MultiBoberDef
{
    [SerializeField]
    public List<string> Texts;

    [SerializeField]
    public TextBoberEnum BoberType;

    [SerializeField]
    public Direction Direction;
}
