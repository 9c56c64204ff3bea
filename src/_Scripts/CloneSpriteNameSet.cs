// One head of a clone: its ID, atlas, head button sprite, and the sprite names Clone fills in from the ID.
[System.Serializable]
public class CloneSpriteNameSet
{
	public string id;
	public string atlasName;
	public string uiHead;
	public string frontTorso;
	public string frontHead;
	public string backHead;
	public string frontHair;
	public string backHair;
	public string ponytail;
}
