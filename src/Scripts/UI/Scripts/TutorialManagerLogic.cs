/*
 * Tracks which tutorial messages the player has seen, saving each as a PlayerPrefs flag under the
 * message's refID. Awake restores the flags and registers the first instance as a static
 * singleton. The static methods mark messages finished, or localize them and send them to the
 * UIRoot's incoming message display, logging an analytics event the first time. After each change
 * CheckIfAllShown runs, and once every message is shown it sets FinishedTutorial and destroys the
 * manager.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class TutorialMessage {
    /// <summary>
    /// Used both as the PlayerPrefs key for the shown flag and as the prefix of the localization
    /// keys for the message pages.
    /// </summary>
    public string refID;
    public bool hasBeenShown;
    public List<IncomingMessageInfo> messageInfo;

    public TutorialMessage() {
        refID = string.Empty;
        hasBeenShown = false;
        messageInfo = new List<IncomingMessageInfo>();
    }
}

public class TutorialManagerLogic : MonoBehaviour
{
    public List<TutorialMessage> tutorialMessages;

    /// <summary>
    /// Set by the first Awake only; the static methods return early while it is null.
    /// </summary>
    public static TutorialManagerLogic instance;

    void Start()
    {
    }

    /// <summary>
    /// Clears every message flag and both tutorial-finished keys in PlayerPrefs, and resets the
    /// in-memory flags so the messages can show again.
    /// </summary>
    private void resetTutorials() {

        foreach (TutorialMessage msg in tutorialMessages) {
            PlayerPrefs.SetInt(msg.refID, 0);
            msg.hasBeenShown = false;
        }

        PlayerPrefs.SetInt("FinishedTutorial", 0);
        PlayerPrefs.SetInt("FinishedTutorialMap", 0);
    }

    void Awake() {
        if (instance == null) {
            instance = this;
        }

        int incompleteTutorialCount = 0;
        foreach (TutorialMessage msg in tutorialMessages) {
            // These two refIDs are always treated as shown, so they never block completion.
            if (PlayerPrefs.GetInt(msg.refID) == 1 || msg.refID == "TutorialLevel_Levelup" || msg.refID == "TutorialLevel_Pickup_Helmet") {
                msg.hasBeenShown = true;
            } else {
                incompleteTutorialCount++;
                msg.hasBeenShown = false;
            }
        }

        // If all flags were already set in an earlier session, the manager destroys itself right
        // after loading.
        CheckIfAllShown();
    }

    public static void SetTutorialMessageAsFinished(string refID) {
        if (TutorialManagerLogic.instance == null) {
            return;
        }
        // Unknown refIDs are ignored.
        TutorialMessage tutorialMessage = instance.tutorialMessages.Find(delegate (TutorialMessage ms) {
            return ms.refID == refID;
        });

        if (tutorialMessage == null) {
            return;
        }

        // The analytics event is only logged the first time, but the saved flag is written either
        // way.
        if (!tutorialMessage.hasBeenShown) {
            Dictionary<string, string> eventParams = new Dictionary<string, string>();
            eventParams.Add("Gameplay Time", Time.realtimeSinceStartup.ToString());
            eventParams.Add("GlobalVarsVersion", SceneLoader.version.ToString());

            FlurryReporter.LogEvent("Tutorial Message " + refID, eventParams, false);
        }
        tutorialMessage.hasBeenShown = true;
        PlayerPrefs.SetInt(refID, 1);

        CheckIfAllShown();
    }

    public static void ShowTutorialMessage(string refID) {
        if (TutorialManagerLogic.instance == null) {
            return;
        }
        // Without a UIRoot object nothing is shown or marked, but the completion check still runs.
        if (GameObject.FindGameObjectWithTag("UIRoot") != null) {
            UIRootManager uiRoot = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>();

            TutorialMessage tutorialMessage = instance.tutorialMessages.Find(delegate (TutorialMessage ms) {
                return ms.refID == refID;
            });

            if (tutorialMessage == null) {
                return;
            }

            if (!tutorialMessage.hasBeenShown) {
                //load text from localization before sending the message over to the inbox
                for (int i = 0; i < tutorialMessage.messageInfo.Count; i++) {
                    tutorialMessage.messageInfo[i].message = Localization.instance.Get(tutorialMessage.refID + "_" + i);
                }

                // The message is marked before it is shown, so each one is delivered at most once,
                // even across sessions.
                tutorialMessage.hasBeenShown = true;
                PlayerPrefs.SetInt(refID, 1);
                uiRoot.ShowIncomingMessage(tutorialMessage.messageInfo);

                Debug.Log(refID);

                Dictionary<string, string> eventParams = new Dictionary<string, string>();
                eventParams.Add("Gameplay Time", Time.realtimeSinceStartup.ToString());
                eventParams.Add("GlobalVarsVersion", SceneLoader.version.ToString());

                FlurryReporter.LogEvent("Tutorial Message " + refID, eventParams, false);
            }
        }
        //lastly, check if the entire tutorial is finished
        CheckIfAllShown();
    }

    private static void CheckIfAllShown() {
        if (AllTutorialsShown()) {
            Debug.Log("Tutorial finished");
            PlayerPrefs.SetInt("FinishedTutorial", 1);
            // Once destroyed, the instance compares equal to null under Unity's object comparison,
            // so the static methods return early and CheckForHUBFinished reports true.
            Destroy(instance.gameObject);
        }
    }

    private static bool AllTutorialsShown() {
        int incompleteTutorialCount = 0;
        foreach (TutorialMessage msg in instance.tutorialMessages) {
            if (!msg.hasBeenShown) {
                incompleteTutorialCount++;
            }
        }

        if (incompleteTutorialCount > 0) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reports true when there is no manager, or when the ROSA, SurvivalKit and CloneVats hub
    /// messages have all been shown.
    /// </summary>
    public static bool CheckForHUBFinished() {
        if (instance == null) {
            return true;
        }
        //if all hub level messages have been shown
        if (instance.tutorialMessages.Find((TutorialMessage ms) => ms.refID == "HUBLevel_ROSA").hasBeenShown == true) {
            if (instance.tutorialMessages.Find((TutorialMessage ms) => ms.refID == "HUBLevel_SurvivalKit").hasBeenShown == true) {
                if (instance.tutorialMessages.Find((TutorialMessage ms) => ms.refID == "HUBLevel_CloneVats").hasBeenShown == true) {
                    return true;
                }
            }
        }
        return false;
    }
}
