/*
 * Flags enum; Standard is zero, so it means no flag set.
 */
using System;

[Flags]
public enum CellModifierType
{
	Standard = 0,
	FogOfWar = 1
}
