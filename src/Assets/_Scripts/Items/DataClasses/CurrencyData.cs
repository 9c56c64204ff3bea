/*
 * Rolls currency when a Hero-tagged object picks the item up. Each of scrap, crystal and Gekko
 * credits is drawn from an inclusive min..max range and added to the hero. Every nonzero roll
 * sends a UI message, and scrap also plays a coin sound. Any other picker gets nothing and false
 * is returned.
 */
using UnityEngine;

public class CurrencyData : ItemData 
{
    public int scrapMinimum;
    public int scrapMaximum;
    public int crystalMinimum;
	public int crystalMaximum;
      //---Gekko integration
    public int gekkoMinimum;
	public int gekkoMaximum;
	
	public override bool OnPickedUp(GameObject picker,ItemInstance instance)
	{
		if(picker.tag == "Hero")
		{
			HeroInstance hero = picker.GetComponent<HeroInstance>();
			
			// Integer Random.Range excludes its maximum, so the +1 makes scrapMaximum reachable.
			int scrap = Random.Range(scrapMinimum,scrapMaximum + 1);
			// Scrap grows 20% per level depth and is truncated. A roll of 10 at levelDepth 3 gives
			// 10 * 1.6 = 16.
			hero.Scrap += (int)(scrap * (1.0f + hero.levelDepth * 0.2f));

			// The effect and sound depend on the raw roll, not on the scaled amount added.
			if (scrap > 0)
			{
				GameObject uiFXHandler = GameObject.Find("UIFXHandler");

				if (uiFXHandler != null)
				{
					uiFXHandler.SendMessage("CollectScrap", SendMessageOptions.DontRequireReceiver);
				}

				hero.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("SFX/coins1");
				hero.GetComponent<AudioSource>().Play();
			}

			int crystal = Random.Range(crystalMinimum, crystalMaximum + 1);
			// Crystal is scaled by the hero's multiplier and truncated. The UI message gets the
			// multiplier, not the amount.
			hero.Crystal += (int)(crystal * hero.crystalStandardMultiplier);
			
			if (crystal > 0)
			{
				GameObject uiFXHandler = GameObject.Find("UIFXHandler");

				if (uiFXHandler != null)
				{
					uiFXHandler.SendMessage("CollectCrystalFromGround", hero.crystalStandardMultiplier, SendMessageOptions.DontRequireReceiver);
				}
			}
			
			//---GEKKO CREDITS GIVING OUT
			int gekkoCredits = UnityEngine.Random.Range(gekkoMinimum,gekkoMaximum + 1);
			
			// Gekko credits are added unscaled.
			hero.GekkoCredits+=gekkoCredits;
            if (gekkoCredits > 0)
			{
				GameObject uiFXHandler = GameObject.Find("UIFXHandler");

				if (uiFXHandler != null)
				{
					uiFXHandler.SendMessage("CollectGekkoFromGround", 1, SendMessageOptions.DontRequireReceiver);
				}
			}
			
			return true;
		}
		
		return false;
	}
}
