/*
 * Declares two GameEvent types with parameterless constructors: one that carries no data, and one
 * that carries a price list and a start delay for a resource animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class  CreateFirstRoseBober: GameEvent 
{
    //---------------------------------------------------------------------------------------------------
    public CreateFirstRoseBober()
    { }
}

//---------------------------------------------------------------------------------------------------
public class UpdateResourceAnimationEvent: GameEvent
{
    public List<Price> ListItems;
    public float DelayStart;

    //---------------------------------------------------------------------------------------------------
    public UpdateResourceAnimationEvent()
    {
    }

}
