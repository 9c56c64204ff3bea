using System.Collections.Generic;

// A body type in the cloning vat: its look (atlas, default and chosen head IDs, hair and torso parts), gender, and whether it is available, locked behind a purchase (iapID) or coming soon.
[System.Serializable]
public class CloneData
{
	public string name;
	public string gender;
	public CloneState state;
	public string iapID;
	public string atlasName;
	public string defaultID;
	public string currentID;
	public bool longHair;
	public bool useTorso;
	public bool useFrontHair;
	public List<CloneSpriteNameSet> spriteNames;
}
