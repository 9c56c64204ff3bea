/*
 * Stores localization text as a serializable list of key/value entries, each with a lock flag,
 * inside a ScriptableObject asset.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LocalizationEntry {
	public string key;
	public string value;
	public bool lockEntry;

	public LocalizationEntry(string key, string value, bool lockEntry) {
		this.key = key;
		this.value = value;
		this.lockEntry = lockEntry;
	}
}

public class LocalizationExporter : ScriptableObject {
	public List<LocalizationEntry> localizationEntries = new List<LocalizationEntry>();
}
