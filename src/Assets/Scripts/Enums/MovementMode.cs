/*
 * Bit flags for movement; None is zero, and Walking|Swimming is 3.
 */
using System;

[Flags]
public enum MovementMode
{
	None = 0,
	Walking = 1,
	Swimming = 2,
	Impassable = 4
}
