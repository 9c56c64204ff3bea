using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class IAPItemData : ScriptableObject, IComparer<IAPItemData>
{
    public string refID;
    public string altRefID; //altRefID is for things that take more than one actually used item to obtain (like the 9 digit passes), used for obtaining items of bigger worth. 
    public bool useAltRefIDforIOS;
    public string itemName;
    public string price;

    public string atlasName;
    public string spriteName;
    public GameObject animPrefab;

    public int index = -1;

    public string desc;
    public string ribbonDesc;
    public IAPItemType type;

    public List<ItemInstance> items = new List<ItemInstance>();
    public int scrapAmount;
    public int crystalAmount;

    //Geko specific variables
    public bool alreadyPurchased = false;
    public float timer = 0.0f;

    public int Compare(IAPItemData a, IAPItemData b)
    {
        if (a.index > b.index)
        {
            return 1;
        }
        else if (a.index < b.index)
        {
            return -1;
        }

        return 0;
    }

}
