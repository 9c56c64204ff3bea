/*
 * Holds the sprite pools for mystery bottles, guns and glyphs and records which pool entry each
 * item has taken. OnEnable rebuilds each pool dictionary from its serialized pair list, keyed by
 * the pair's refID with the sprite name as value. The Used dictionaries map an item's refID or
 * name to a pool key, filled by ItemData.AssignSprite. SerializeToString and DeserializeFromString
 * save and restore only the Used maps. ResetAll clears them and marks the mystery item assets
 * unrevealed.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ItemSpriteNamePair
{
    public string refID;
    public string itemName;
    public string spriteName;
}

public class ItemSpriteTable : ScriptableObject {

    /// <summary>
    /// Unity does not serialize Dictionary fields, so the pools are refilled from the lists in
    /// OnEnable.
    /// </summary>
    public Dictionary<string, string> Bottles = new Dictionary<string, string>();
    public Dictionary<string, string> Guns = new Dictionary<string, string>();
    public Dictionary<string, string> Glyphs = new Dictionary<string, string>();
  
    public Dictionary<string, string> UsedBottles = new Dictionary<string, string>();
    public Dictionary<string, string> UsedGuns = new Dictionary<string, string>();
    public Dictionary<string, string> UsedGlyphs = new Dictionary<string, string>();

    public List<ItemSpriteNamePair> bottleSpriteNameList = new List<ItemSpriteNamePair>();

    public List<ItemSpriteNamePair> gunSpriteNameList = new List<ItemSpriteNamePair>();

    public List<ItemSpriteNamePair> glyphSpriteNameList = new List<ItemSpriteNamePair>();

    #region save/load
    /// <summary>
    /// Produces text such as {UsedBottles : [a : b, c : d], UsedGuns : [], UsedGlyphs : []}.
    /// TrimEnd drops the trailing ", " after the last entry. On an empty map the text ends in "["
    /// and nothing is trimmed.
    /// </summary>
    public string SerializeToString()
    {
        string serializedObject = "{";

        //Used Sprites
        serializedObject += "UsedBottles : [";
        foreach (KeyValuePair<string, string> item in this.UsedBottles)
        {
            serializedObject += item.Key + " : " + item.Value + ", ";
        }
        serializedObject = serializedObject.TrimEnd(',', ' ');
        serializedObject += "], ";

        serializedObject += "UsedGuns : [";
        foreach (KeyValuePair<string, string> item in this.UsedGuns)
        {
            serializedObject += item.Key + " : " + item.Value + ", ";
        }
        serializedObject = serializedObject.TrimEnd(',', ' ');
        serializedObject += "], ";

        serializedObject += "UsedGlyphs : [";
        foreach (KeyValuePair<string, string> item in this.UsedGlyphs)
        {
            serializedObject += item.Key + " : " + item.Value + ", ";
        }
        serializedObject = serializedObject.TrimEnd(',', ' ');
        serializedObject += "]";

        serializedObject += "}";

        return serializedObject;
    }

    public void DeserializeFromString(string serializedUsedItemSprites)
    {
        // All three section keys must be present in the parsed text or the indexer throws. Loaded
        // entries are merged in, and keys already in a map keep their current values.
        Dictionary<string, string> serializedItemSpriteTable = JSONHelper.ConvertStringToDict(serializedUsedItemSprites);

        Dictionary<string, string> serializedUsedBottles = JSONHelper.ConvertStringToDict(serializedItemSpriteTable["UsedBottles"]);

        foreach (KeyValuePair<string, string> item in serializedUsedBottles)
        {
            Debug.LogWarning(item.Key + ": " + item.Value);
            if (!this.UsedBottles.ContainsKey(item.Key))
            {
                this.UsedBottles.Add(item.Key, item.Value);
            }
        }

        Dictionary<string, string> serializedUsedGuns = JSONHelper.ConvertStringToDict(serializedItemSpriteTable["UsedGuns"]);

        foreach (KeyValuePair<string, string> item in serializedUsedGuns)
        {
            if (!this.UsedGuns.ContainsKey(item.Key))
            {
                this.UsedGuns.Add(item.Key, item.Value);
            }
        }

        Dictionary<string, string> serializedUsedGlyphs = JSONHelper.ConvertStringToDict(serializedItemSpriteTable["UsedGlyphs"]);

        foreach (KeyValuePair<string, string> item in serializedUsedGlyphs)
        {
            if (!this.UsedGlyphs.ContainsKey(item.Key))
            {
                this.UsedGlyphs.Add(item.Key, item.Value);
            }
        }
    }
    #endregion

    public void ResetAll()
    {
        // Forgets every sprite assignment, so later AssignSprite calls draw anew.
        this.UsedBottles.Clear();
        this.UsedGuns.Clear();
        this.UsedGlyphs.Clear();

        Debug.Log("Resetting all");
        // The type filter means every loaded object is an ItemData. The reveal flag is cleared on
        // these loaded assets.
        UnityEngine.Object[] loadedObjs = Resources.LoadAll("Items/Mystery", typeof(ItemData));
        foreach (UnityEngine.Object obj in loadedObjs)
        {
            ItemData itemData = obj as ItemData;
            itemData.IsRevealed = false;            
        }
    }

    void OnEnable()
    {
        // Clearing first keeps a repeated OnEnable from adding the same keys again. Two pairs with
        // the same refID in one list still make Add throw.
        Bottles.Clear();
        foreach (ItemSpriteNamePair pair in this.bottleSpriteNameList)
        {
            Bottles.Add(pair.refID, pair.spriteName);
        }

        Guns.Clear();
        foreach (ItemSpriteNamePair pair in this.gunSpriteNameList)
        {
            Guns.Add(pair.refID, pair.spriteName);
        }

        Glyphs.Clear();
        foreach (ItemSpriteNamePair pair in this.glyphSpriteNameList)
        {
            Glyphs.Add(pair.refID, pair.spriteName);
        }
    }
}
