using System;

// Hero and Enemy let the data tell the hero from the creatures (aggro, stealth and disguise masks).
[Flags]
public enum CharacterType
{
	Hero = 1,
	Enemy = 2,
	ALL = Hero | Enemy
}
