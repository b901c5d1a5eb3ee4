/*
 * Defines five named integer values, 0 through 4, for category button filters.
 */
using UnityEngine;

public enum CategoryButtonFilterType
{
	CashStakes = 0,
	TournamentState = 1,
	TournamentDisplay = 2,
	TournamentStakes = 3,
	JackpotDisplay = 4,
}
