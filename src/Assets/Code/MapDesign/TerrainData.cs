/*
 * Describes one terrain type as a ScriptableObject asset: its reference ID, sound, allowed
 * movement modes and per-tile behaviour flags.
 */
using UnityEngine;

public class TerrainData : ScriptableObject {

    public string refID;
    
    public string soundName;
    
    [MovementMaskAttribute] public MovementMode movementTypeMask;

	public bool tileBobs;

    public bool isFlammable;
    
    public bool doNotRandFlip = false; 

    public bool indestructible = false; 
	
    public bool isCrumbleTile = false; 

}
