/*
 * Plain data record for one data log entry, built from a reference ID, texts, a sprite and a
 * rating; every new entry starts undiscovered.
 */
using UnityEngine;

public class DataLogEntry
{
    public string refID;
    public string spriteName;

    public string name;
    public string description;

    public int rating;

    public DataEntryStatus status;
    public int kills;
    [HideInInspector]
    public bool animated;
    [HideInInspector]
    public GameObject entryPrefab;

    /// <summary>
    /// Explicit values fix each status's integer, 0 to 2, in order of discovery.
    /// </summary>
    public enum DataEntryStatus
    {
        undiscovered = 0,
        newlyDiscovered = 1,
        discovered = 2
    }

    public DataLogEntry(string newRefID, string newName, string newDescription, string newSpriteName, int newRating)
    {
        refID = newRefID;
        name = newName;
        description = newDescription;
        spriteName = newSpriteName;
        rating = newRating;
        status = DataEntryStatus.undiscovered;
    }

    /// <summary>
    /// Differs from the first constructor in parameter order, with the sprite name last, and also
    /// sets animated.
    /// </summary>
    public DataLogEntry(string newRefID, string newName, string newDescription, int newRating, bool isAnimated, string newSpriteName)
    {
        refID = newRefID;
        name = newName;
        description = newDescription;
        spriteName = newSpriteName;
        rating = newRating;
        animated = isAnimated;
        status = DataEntryStatus.undiscovered;
    }
}
