// Stand-in for 2D Toolkit (tk2dSprite, tk2dSpriteCollectionData): no rendering; a sprite holds its collection, sprite name, colour and scale.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	// The collection's sprites; a sprite's id is its index here. Names asked for that the data does not list are added.
	public List<string> spriteNames = new List<string>();

	// Sprites given no collection share this list.
	static readonly List<string> looseNames = new List<string>();

	public int GetSpriteIdByName(string name)
	{
		return IdOf(this, name);
	}

	internal static int IdOf(tk2dSpriteCollectionData collection, string name)
	{
		List<string> names = collection != null ? collection.spriteNames : looseNames;
		int id = names.IndexOf(name);
		if (id < 0)
		{
			names.Add(name);
			id = names.Count - 1;
		}
		return id;
	}

	internal static string NameOf(tk2dSpriteCollectionData collection, int id)
	{
		List<string> names = collection != null ? collection.spriteNames : looseNames;
		return id >= 0 && id < names.Count ? names[id] : null;
	}
}

public class tk2dSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData collection;
	public string spriteName;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public int spriteId
	{
		get { return tk2dSpriteCollectionData.IdOf(collection, spriteName); }
		set
		{
			string name = tk2dSpriteCollectionData.NameOf(collection, value);
			if (name == null)
				Debug.LogError("tk2dSprite: no sprite " + value + " in the collection");
			else
				spriteName = name;
		}
	}

	public bool FlipX
	{
		get { return scale.x < 0; }
		set { scale.x = value ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x); }
	}

	public bool SetSprite(string newSpriteName)
	{
		spriteName = newSpriteName;
		return true;
	}

	public void SetSprite(int newSpriteId)
	{
		spriteId = newSpriteId;
	}

	public bool SetSprite(tk2dSpriteCollectionData newCollection, string newSpriteName)
	{
		collection = newCollection;
		return SetSprite(newSpriteName);
	}

	// No renderer: the scale already is the one the game set.
	public void MakePixelPerfect()
	{
	}
}
