/*
 * Holds a serializable gift record that is written to and read back from a bracketed "key : value"
 * string. DeserializeFromString starts from the empty defaults and overwrites only the fields
 * whose key name appears in the input text.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GiftInfo
{
	public string giftID;

	public string title;

	public string giftedItemRefID;

	public string description;

	public int amount;

	public GiftInfo()
	{
		this.giftID = string.Empty;
		this.title = string.Empty;
		this.giftedItemRefID = string.Empty;
		this.description = string.Empty;
		this.amount = 0;
	}

	/// <summary>
	/// Leaves amount at its default of 0.
	/// </summary>
	public GiftInfo(string _giftID, string _title, string _giftedItemRefID, string _description)
	{
		this.giftID = _giftID;
		this.title = _title;
		this.giftedItemRefID = _giftedItemRefID;
		this.description = _description;
	}

	public string SerializeToString()
	{
		string text = "[";
		text = text + "giftID : " + this.giftID + ",";
		text = text + "title : " + this.title + ",";
		text = text + "giftedItemRefID : " + this.giftedItemRefID + ",";
		text = text + "description : " + this.description + ",";
		text = text + "amount : " + this.amount.ToString();
		return text + "]";
	}

	public static GiftInfo DeserializeFromString(string _serializedGift)
	{
		GiftInfo giftInfo = new GiftInfo();
		Dictionary<string, string> dictionary = JSONHelper.ConvertStringToDict(_serializedGift);
		if (_serializedGift.Contains("giftID"))
		{
			giftInfo.giftID = dictionary["giftID"];
		}
		if (_serializedGift.Contains("title"))
		{
			giftInfo.title = dictionary["title"];
		}
		if (_serializedGift.Contains("giftedItemRefID"))
		{
			giftInfo.giftedItemRefID = dictionary["giftedItemRefID"];
		}
		if (_serializedGift.Contains("description"))
		{
			giftInfo.description = dictionary["description"];
		}
		if (_serializedGift.Contains("amount"))
		{
			// Convert.ToInt32 throws FormatException when the stored amount is not a valid
			// integer.
			giftInfo.amount = Convert.ToInt32(dictionary["amount"]);
		}
		return giftInfo;
	}
}
