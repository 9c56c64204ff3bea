/*
 * Shows a localized message in a window by key, but only when both the label and window references
 * are assigned.
 */
using UnityEngine;

public class SystemMessagePanelHandler : MonoBehaviour
{
    public GameObject messageWindow;
    public UILabel label;

    public void ShowMessage(string key)
    {
        if (label != null && messageWindow != null)
        {
            label.text = Localization.instance.Get(key);
            messageWindow.SetActive(true);
        }
    }

    private void CloseMessage() {
        messageWindow.SetActive(false);
    }
}
