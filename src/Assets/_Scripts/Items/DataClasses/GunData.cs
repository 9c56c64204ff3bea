/*
 * Weapon-style item data that adds an animation sprite and a bullet prefab.
 */
using UnityEngine;

public class GunData : ItemData
{
	public string aniAtlasName;
	public string aniSpriteName;
	public GameObject bullet;
}
