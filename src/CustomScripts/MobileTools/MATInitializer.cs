/*
 * Connects a Unity scene to the native mobileapptracker library through P/Invoke. When the
 * component starts, it initializes the library with two fixed strings, measures a session and
 * records a "Login" action. Static wrappers let other code forward actions and event items without
 * holding the component.
 */
using UnityEngine;

using System.Runtime.InteropServices;

public class MATInitializer : MonoBehaviour {
    private static MATInitializer instance;
    
    /// <summary>
    /// Each extern binds by EntryPoint to the exported function of that name, so renaming the C#
    /// method does not change which native symbol is called.
    /// </summary>
    [DllImport ("mobileapptracker", EntryPoint="initNativeCode")]
    static extern private void initNativeCode(string advertiserId, string conversionKey);

    [DllImport ("mobileapptracker", EntryPoint="measureSession")]
    static extern private void measureSession();
    [DllImport ("mobileapptracker", EntryPoint="setExistingUser")]
    static extern private void setExistingUser(bool existingUser);
    [DllImport ("mobileapptracker", EntryPoint="measureAction")]
    static extern private void measureAction(string action);

    [DllImport ("mobileapptracker", EntryPoint="setDebugMode")]
    static extern private void setDebugMode(bool debugMode);
    [DllImport ("mobileapptracker", EntryPoint="setAllowDuplicates")]
    static extern private void setAllowDuplicates(bool allowDuplicates);

    /// <summary>
    /// The item count is passed apart from the array, so the native side is told how many MATItem
    /// entries to read.
    /// </summary>
    [DllImport ("mobileapptracker", EntryPoint="measureActionWithEventItems")]
    static extern private void measureActionWithEventItems(string eventName,  MATItem[] eventItems, int eventItemCount, string referenceId, double revenue, string currencyCode, int transactionState, string receiptData, string receiptSignature);



    public static void MeasureAction(string action) {
        measureAction(action);
    }
    public static void MeasureActionWithEventItems(string eventName,  MATItem[] eventItems, int eventItemCount, string referenceId, double revenue, string currencyCode, int transactionState, string receiptData, string receiptSignature) {
        measureActionWithEventItems(eventName, eventItems, eventItemCount, referenceId, revenue, currencyCode, transactionState, receiptData, receiptSignature);
    }
    /// <summary>
    /// Unity calls Start once, before the component's first frame update; initialization is placed
    /// first so the session and action calls come after it.
    /// </summary>
    void Start () {
        Debug.Log("----- Initializing MAT -----");
        initNativeCode("YOUR_ADVERTISER_ID", "YOUR_CONVERSION_KEY");
        Debug.Log("----- Measuring Session -----");
        measureSession();
        Debug.Log("----- Triggering Install event -----");
        measureAction("Login");
    }
}
