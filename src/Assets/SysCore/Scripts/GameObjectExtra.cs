/*
 * Empty PropertyAttribute markers that a PropertyDrawer can use to pick out the fields tagged with
 * them.
 */
using UnityEngine;

public class CharacterMaskAttribute : PropertyAttribute
{
}

public class MovementMaskAttribute : PropertyAttribute
{
	
}
