/*
 * Holds the meta inventory of items and converts it to and from JSON-like text. File reading and
 * writing go to the SceneLoader found in Awake, so Awake must have run before loading or saving.
 */
using System.Collections.Generic;
using UnityEngine;

public class MetaGameData : MonoBehaviour
{
	public static string metaGameDataFileName = "metaDataEnc.sav";
	
	private SceneLoader sceneLoader;
	
	// Meta Game Data
	public List<ItemInstance> metaInventory;
	
	void Awake()
	{
		sceneLoader = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
	}
	
	public void LoadMetaInventory()
	{
		string filePath = Application.persistentDataPath + "/" + metaGameDataFileName;
		
		// If no file exists under Application.persistentDataPath, nothing is loaded and
		// metaInventory stays as it was.
		if (System.IO.File.Exists(filePath))
		{
			string metaData = sceneLoader.LoadMetaInventory(metaGameDataFileName);
			DeserializeFromString(metaData);
		}
	}
	
	public void SaveMetaInventory()
	{
		sceneLoader.SaveMetaInventory(metaGameDataFileName);
	}

	public string SerializeToString()
	{
		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		
		// Serialize start
		string jsonString = "{"; 
		
		//Serialize INVENTORY
		jsonString += "inventory : [";
		foreach (ItemInstance item in metaInventory)
		{
			jsonString += item.SerializeToString() + ", ";
		}
		// trim the last comma;
		jsonString = jsonString.TrimEnd(',',' ');
		jsonString += "]";
		
		// Serializ end
		jsonString += "}";
		
		return jsonString;
	}
	
	public void DeserializeFromString(string serializedMetaData)
	{
		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		
		Dictionary<string,string> propertyValuePairs = JSONHelper.ConvertStringToDict(serializedMetaData);
		
		//DESERIALIZE INVENTORY
		metaInventory.Clear();
		// The list is cleared before the key is read, so text without an inventory key leaves it
		// empty when the dictionary lookup throws.
		foreach (string itemData in JSONHelper.ConvertStringToList(propertyValuePairs["inventory"]))
		{ 
			metaInventory.Add(ItemInstance.DeserializeFromString(itemData));
		}
	}
}
