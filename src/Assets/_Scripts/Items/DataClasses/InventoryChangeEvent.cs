/*
 * An event type whose constructor accepts existence and discovery flags.
 */
using UnityEngine;

public class InventoryChangeEvent
{
    public InventoryChangeEvent(bool alreadyExists, bool newlyDiscovered)
    {
    }
}
