/*
 * Requirement asset whose check always passes unless a subclass overrides CheckRequirements.
 */
using UnityEngine;

public class EventOptionRequirements : ScriptableObject 
{
    public virtual bool CheckRequirements() 
    {
        return true;
    }
}
