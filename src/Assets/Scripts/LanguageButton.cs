/*
 * Switches a UISprite between two configured sprite names according to whether this button is
 * marked active.
 */
using UnityEngine;

public class LanguageButton : MonoBehaviour 
{
	public UISprite sprite;
	public string activeSpriteName;
	public string inactiveSpriteName;
	
	public void SetActive(bool isActive)
	{
		Debug.Log(name + ": being set to " + isActive);
		if(isActive)
		{
			sprite.spriteName = activeSpriteName;
		}
		
		else
		{
			sprite.spriteName = inactiveSpriteName;
		}
	}
}
