/*
 * Re-enables the debug panel after a hold of more than one second. OnPress arms it, Update adds
 * frame time to t while the left mouse button is down, and OnSelect clears both.
 */
using UnityEngine;


public class CheatMenuActivator : MonoBehaviour
{
    private bool isPressed = false;
    private CheatManager cheatManager;
    float t = 0;
    void Start()
    {
        cheatManager = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().CheatManager;
    }

    void OnPress()
    {
        isPressed = true;
    }

    void Update()
    {
        if (isPressed && Input.GetMouseButton(0))
        {
            t += Time.deltaTime;
        }

        // t is reset only here or in OnSelect, not when the button is released, so short holds
        // while armed add up.
        if (t > 1f)
        {
            cheatManager.enabled = true;
            t = 0;
            isPressed = false;
        }
    }

    void OnSelect()
    {
        t = 0;
        isPressed = false;
    }
}
