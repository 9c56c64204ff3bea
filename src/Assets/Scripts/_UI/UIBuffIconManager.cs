/*
 * Shows the hero's visible buffs in a fixed pool of icons and plays an exit animation before it
 * redraws. Start finds the Hero-tagged object and registers as one of its UI listeners. It then
 * creates maxBuffs icons under this grid and draws once. OnHeroChanged compares hero.buffs with
 * previousBuffs, which maps refIDs to the icons from the last draw, and fills newBuffs and
 * removedBuffs. If buffs vanished and no drop is running, those icons get StartDropAnimation and
 * the redraw waits for DropFinished. Otherwise UpdateBuffList redraws at once and plays
 * StartNewAnimation on icons whose refID is new.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIBuffIconManager : MonoBehaviour 
{
	public HeroInstance hero = null;
	public GameObject BuffInfoWindow = null;
	public UILabel BuffInfoWindowName = null;
	public UILabel BuffInfoWindowDescription = null;
	
	public GameObject buffIconPrefab = null;
	
	[HideInInspector]
	public List<GameObject> buffObjects;
	public UIBuffIcon[] buffList = null;
	
	/// <summary>
	/// refID to icon as drawn by the last UpdateBuffList; rebuilt from scratch on every redraw, so
	/// it is only a snapshot of what is on screen.
	/// </summary>
	private Dictionary<string, GameObject> previousBuffs = new Dictionary<string, GameObject>();
	/// <summary>
	/// refIDs present now but absent from the last draw; read by UpdateBuffList to pick icons for
	/// the new-buff animation.
	/// </summary>
	private List<string> newBuffs = new List<string>();
	/// <summary>
	/// Icon objects whose buff vanished since the last draw; they receive the drop animation.
	/// </summary>
	private List<GameObject> removedBuffs = new List<GameObject>();
	
	private bool firstRefresh = false;
	
	public int maxBuffs = 10;
	
	/// <summary>
	/// True between sending drop animations and DropFinished; while set, further changes skip the
	/// drop and redraw immediately.
	/// </summary>
	private bool dropping = false;

	// Use this for initialization
	void Start () 
	{
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		hero.uiListeners.Add(gameObject);
		
		// The pool size caps how many buffs can show; later visible buffs are left out of the
		// draw.
		buffList = new UIBuffIcon[maxBuffs];
		for(int i=0;i<maxBuffs;i++)
		{
			buffObjects.Add((GameObject)Instantiate(buffIconPrefab,transform.position,Quaternion.identity));
			// buffObjects.Count-1 is the icon just added, so the array slot and the list entry
			// refer to the same object.
			buffList[buffObjects.Count-1] = buffObjects[buffObjects.Count-1].GetComponent<UIBuffIcon>();
			buffObjects[buffObjects.Count-1].transform.parent = transform;
			buffObjects[buffObjects.Count-1].transform.localScale = new Vector3(1,1,1);
		}
		// Lays the freshly parented icons out in the grid before any are filled.
		GetComponent<UIGrid>().Reposition();
		// previousBuffs is still empty here, so every current buff counts as new, nothing counts
		// as removed, and the redraw happens at once.
		OnHeroChanged();

        firstRefresh = true;
	}
	
	public void OnHeroChanged()
	{
		newBuffs.Clear();
		for(int i=0;i<hero.buffs.Count;i++)
		{
			// A buff that was hidden or beyond the pool is never keyed, so it lands here on every
			// change.
			if(!previousBuffs.ContainsKey(hero.buffs[i].buffData.refID))
				newBuffs.Add (hero.buffs[i].buffData.refID);
		}
		
		removedBuffs.Clear();
		// previousBuffs is not cleared until UpdateBuffList runs, so this still reflects the last
		// draw.
		foreach(string buffID in previousBuffs.Keys)
		{
			// has it disappeared?
			if((hero.buffs.Find (buffI=>buffI.buffData.refID == buffID) == null))
				removedBuffs.Add(previousBuffs[buffID]);	
		}
		
		if(removedBuffs.Count > 0 && dropping == false) // We need to do the animation first
		{
			foreach(GameObject go in removedBuffs)
			{
				dropping = true;
				// Passes this manager's object as the message argument; icons without the method
				// ignore it.
				go.SendMessage("StartDropAnimation",gameObject,SendMessageOptions.DontRequireReceiver);
			}	
		}
		else // Update now.
			UpdateBuffList();
		
	}
	
	/// <summary>
	/// Redraws only after the drop finishes, then clears dropping so the next removal can animate
	/// again.
	/// </summary>
	private void DropFinished()
	{
		UpdateBuffList();
		dropping = false;
	}
	
	
	private void UpdateBuffList()
	{
		// index counts filled slots and runs separately from i, because hidden buffs take no slot;
		// with buffs [A hidden, B, C], B fills slot 0 and C slot 1.
		int index = 0;
		previousBuffs.Clear();
		
		for(int i=0;i<hero.buffs.Count;i++)
		{
            if (!hero.buffs[i].buffData.isHidden)
            {
                buffList[index].transform.gameObject.SetActive(true);
                // An empty sprite name leaves whatever sprite the slot showed before.
                if (hero.buffs[i].buffData.buffSpriteName != string.Empty)
                {
                    buffList[index].icon.spriteName = hero.buffs[i].buffData.buffSpriteName;
                    buffList[index].icon.MakePixelPerfect();
                }

                if (hero.buffs[i].buffData.buffBackroundName != string.Empty)
                {
                    buffList[index].background.spriteName = hero.buffs[i].buffData.buffBackroundName;
                    buffList[index].background.MakePixelPerfect();
                }

                // Permanent buffs show an infinity sign instead of a turn count.
                if (hero.buffs[i].buffData.isPermanent)
                    buffList[index].label.text = "∞";
                else
                    buffList[index].label.text = hero.buffs[i].turnsRemaining.ToString();

                // Text comes from localization keys built as refID plus "_desc" and "_name".
                buffList[index].buffDescription = Localization.instance.Get(hero.buffs[i].buffData.refID + "_desc");
                buffList[index].buffName = Localization.instance.Get(hero.buffs[i].buffData.refID + "_name");
                // Slot index that ShowBuffInfoWindow later uses to read this entry back from
                // buffList.
                buffList[index].buffNumber = index;

                buffList[index].refID = hero.buffs[i].buffData.refID;

                // Dictionary.Add throws ArgumentException if two visible buffs share a refID.
                previousBuffs.Add(hero.buffs[i].buffData.refID, buffList[index].transform.gameObject);

                index++;
                // Stops once every slot is filled; buffs past that point are not keyed, so they
                // count as new next time.
                if (index >= buffList.Length)
                    break;
            }
		}

        // Slots past the last filled one are hidden so stale icons do not linger.
        for (int i = index; i < buffList.Length; i++)
        {
            buffList[i].transform.gameObject.SetActive(false);
        }
        if (firstRefresh)
        {
            firstRefresh = false;
        }


        // Only filled slots are checked, against newBuffs from the latest OnHeroChanged.
        for (int i = 0; i < index; i++)
        {
            if (buffList[i].gameObject.activeSelf)
            {
                if (newBuffs.Contains(buffList[i].refID))
                    buffList[i].gameObject.SendMessage("StartNewAnimation", SendMessageOptions.DontRequireReceiver);
            }
		}

	}
	
	/// <summary>
	/// buffNumber is a slot index from 0 to maxBuffs-1, as set in UpdateBuffList.
	/// </summary>
	public void ShowBuffInfoWindow(int buffNumber)
	{
		BuffInfoWindow.SetActive(true);
		BuffInfoWindowName.text = buffList[buffNumber].buffName;
		BuffInfoWindowDescription.text = buffList[buffNumber].buffDescription;
	}
	
	public void CloseBuffInfoWindow()
	{
		BuffInfoWindow.SetActive(false);	
	}
	
}
