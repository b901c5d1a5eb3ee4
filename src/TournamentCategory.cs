/*
 * Lists tournament categories 0 to 8; None is the zero default, separate from All.
 */
using UnityEngine;

public enum TournamentCategory
{
	None = 0,
	All = 1,
	Guaranteed = 2,
	Satellite = 3,
	Venom = 4,
	Freeroll = 5,
	Steps = 6,
	Private = 7,
	Etc = 8,
}
