/*
 * Holds the designer-set name, description and obituary wording of one status as an asset.
 */
using UnityEngine;


public class Status : ScriptableObject
{
    public string refID;
    public string statusName;
    [Multiline]
    public string description;
    public int obitWeight;
    public string obitAdjective;
    public string obitPhrase;
}
