/*
 * Obstacle flags; none is zero and Mushroom is the single bit 1.
 */
using System;

[Flags]
public enum ObstacleType
{
	none = 0,
	Mushroom = 1
}
