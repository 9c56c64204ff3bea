/*
 * Watches this object's bone animation for any of four end tags, then optionally messages a target
 * object and either destroys or deactivates the effect.
 */
using UnityEngine;
using SmoothMoves;

public class DeactivateFXOnEnd : MonoBehaviour {

    private BoneAnimation boneAnimation;
    public GameObject triggerEventTarget;
    /// <summary>
    /// Message name sent to triggerEventTarget; no receiver is required, so an unmatched name is
    /// silently ignored.
    /// </summary>
    public string functionName;
    public bool destroyOnEnd;

    // Use this for initialization
    void Start()
    {
        boneAnimation = GetComponent<BoneAnimation>();
        boneAnimation.RegisterUserTriggerDelegate(EndAnimation);
    }

    public void EndAnimation(UserTriggerEvent triggerEvent)
    {
        if (triggerEvent.tag == "End" || triggerEvent.tag == "RadarEnd" || triggerEvent.tag == "StatUpEnd" || triggerEvent.tag == "ProtectEnd")
        {
            if (triggerEventTarget != null)
            {
                triggerEventTarget.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
            }
            // When false, the object stays in the scene but inactive.
            if (destroyOnEnd)
            {
                Destroy(gameObject);
            }
            else
            {
                transform.gameObject.SetActive(false);
            }
        }
    }


}
