/*
 * Creates the level-up effect hidden at Awake; ShowLevelUp plays a stinger sound, moves the effect
 * to the hero and plays its animation.
 */
using UnityEngine;
using SmoothMoves;

public class InGameFXHandler : MonoBehaviour {

    public GameObject FXLevelUpPrefab;

    [HideInInspector]
    public GameObject FXLevelUp;

    [HideInInspector]
    public TurnHandler turnHandler;

    void Awake () 
    {
        FXLevelUp = (GameObject)Instantiate(FXLevelUpPrefab);
        FXLevelUp.transform.gameObject.SetActive(false);
    }

    public void ShowLevelUp()
    {
        AudioManager.TriggerEvent("Play_StingerNice", AudioManager.instance.gameObject);
        // Takes the hero's x and y, with z fixed at -20 so the effect always sits at one set
        // depth.
        FXLevelUp.transform.position = new Vector3(GameObject.FindGameObjectWithTag("Hero").transform.position.x, GameObject.FindGameObjectWithTag("Hero").transform.position.y, -20);
        FXLevelUp.transform.gameObject.SetActive(true);
        FXLevelUp.GetComponent<BoneAnimation>().Play();
    }

}
