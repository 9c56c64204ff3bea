/*
 * Sets up one clickable head-choice tile. Initialize finds its Background and HeadSprite children
 * and gives either a disabled grey "coming soon" look or an enabled yellow background. It then
 * tints both sprites by selection state. A click passes the tile's id to the panel handler.
 */
using UnityEngine;

public class CloneHeadButton : MonoBehaviour
{
	public string id = "A";
	public UISprite backgroundSprite;
	public UISprite headSprite;
	public bool isSelected;
	public bool isComingSoon;

	public ClonePanelHandler clonePanelHandler;
	UIButtonColor buttonColor;

	public void Initialize(string headSpriteName, bool isSelected, bool isComingSoon)
	{
		this.isSelected = isSelected;
		backgroundSprite = transform.Find("Background").GetComponent<UISprite>();
		headSprite = transform.Find("HeadSprite").GetComponent<UISprite>();

		if (isComingSoon)
		{
			headSprite.spriteName = "ComingSoonIcon";
            UpdateButtonColor();
            headSprite.MakePixelPerfect();
			backgroundSprite.spriteName = "ItemGrayBG";
			backgroundSprite.color = new Color(0.6f, 0.6f, 0.6f, 1.0f);
			collider.enabled = false;
		}
		else
		{
			collider.enabled = true;
			backgroundSprite.spriteName = "ItemYellowBG";
			backgroundSprite.color = new Color(0.6f, 0.6f, 0.6f, 1.0f);
		}
		// An empty name keeps the head sprite already set, including the coming-soon icon.
		if (headSpriteName != string.Empty)
		{
			headSprite.spriteName = headSpriteName;
			headSprite.MakePixelPerfect();
		}
		UpdateButtonColor();
	}

	void OnClick()
	{
		clonePanelHandler.SelectHead(id);
	}

	public void UpdateButtonColor()
	{
		// Selected tiles get a plain white tint and unselected ones 60% grey. This replaces the
		// grey set in Initialize, and any sprite not yet found is skipped.
		if (isSelected)
		{
			if (backgroundSprite)
			{
				backgroundSprite.color = Color.white;
			}
			if (headSprite)
			{
				headSprite.color = Color.white;
			}
		}
		else
		{
			if (backgroundSprite)
			{
				backgroundSprite.color = new Color(0.6f, 0.6f, 0.6f, 1.0f);
			}
			if (headSprite)
			{
				headSprite.color = new Color(0.6f, 0.6f, 0.6f, 1.0f);
			}
		}
	}
}
