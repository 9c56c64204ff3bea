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
		string jSONString = "{"; 
		
		//Serialize INVENTORY
		jSONString += "inventory : [";
		foreach (ItemInstance item in metaInventory)
		{
			jSONString += item.SerializeToString() + ", ";
		}
		// trim the last comma;
		jSONString = jSONString.TrimEnd(',',' ');
		jSONString += "]";
		
		// Serializ end
		jSONString += "}";
		
		return jSONString;
	}
	
	public void DeserializeFromString(string serializedMetaData)
	{
		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		
		Dictionary<string,string> heroPropertyValuePairs = JSONHelper.ConvertStringToDict(serializedMetaData);
		
		//DESERIALIZE INVENTORY
		metaInventory.Clear();
		foreach (string itemData in JSONHelper.ConvertStringToList(heroPropertyValuePairs["inventory"]))
		{ 
			metaInventory.Add(ItemInstance.DeserializeFromString(itemData));
		}
	}
}
