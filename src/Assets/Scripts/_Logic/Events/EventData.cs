/*
 * Asset describing one event: its name, datalog and start texts, a value defaulting to 100, and
 * its options.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventData : ScriptableObject 
{
    public string eventName;
    [Multiline]
    public string eventDatalogDescription;
    [Multiline]
    public string eventStartBlurb;
    public int eventValue = 100;

    public List<EventOption> options;
}
