/*
 * Listens for user triggers on this object's bone animation and, on the StarburstSpawn tag, asks
 * the object named HUB Inventor Panel to start its burst animation, ignoring a missing receiver.
 */
using UnityEngine;
using SmoothMoves;

public class CrystalFusionEvents : MonoBehaviour {

    private BoneAnimation boneAnimation;

    // Use this for initialization
    void Start ()
    {
        boneAnimation = GetComponent<BoneAnimation>();
        boneAnimation.RegisterUserTriggerDelegate(StarBurstSpawn);
    }

    public void StarBurstSpawn(UserTriggerEvent triggerEvent)
    {
        
        if (triggerEvent.tag == "StarburstSpawn")
        {

            GameObject.Find("HUB Inventor Panel").SendMessage("StartBurstAnimation", SendMessageOptions.DontRequireReceiver);
            
        }
    }

}
