/*
 * Lists nine intro categories numbered 0 to 8, with None as zero default.
 */
using UnityEngine;

public enum MainIntroCategory
{
	None = 0,
	Holdem = 1,
	OmahaStud = 2,
	Blitz = 3,
	Tourney = 4,
	SitGo = 5,
	Jackpots = 6,
	Casino = 7,
	Sports = 8,
}
