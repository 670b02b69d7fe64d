/*
 * Five states; NotActivated is zero and so the default.
 */
using UnityEngine;

public enum ManufacturerState
{
    NotActivated,
    Activated,
    NotEnoughtResourcesForItem,
    ItemCreated,
    FlowCompleted
}
