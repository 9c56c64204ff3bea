/*
 * Bit flags for item targets; values combine, so Self|Enemy is 3.
 */
using System;

[Flags]
public enum ItemTargetOption
{
	Self = 1,
	Enemy = 2,
	Tile = 4,
	Area = 8
}
