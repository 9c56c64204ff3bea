/*
 * Serializable data for one event choice: its requirements, verb, outcome blurbs, the stat and
 * value EventHandler tests, effect lists for success and failure, and achievement codes.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EventOption{
    public List<EventOptionRequirements> requirements;
    public string verb;
    [Multiline]
    public string successResultBlurb;
    [Multiline]
    public string failureResultBlurb;
    public EventOptionCheckStat statCheckType;
    public int statCheckValue;

    public List<EventOptionEffect> successResultEffects;
    public List<EventOptionEffect> failureResultEffects;

    public string successAchvCode;
    public string andSuccessAchvCode;
    public string failureAchvCode;
    public string andFailureAchvCode;
}
