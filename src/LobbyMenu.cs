/*
 * Enumerates lobby menu values from 0 to 25, each given an explicit integer.
 */
using UnityEngine;
using UnityEngine.Events;

public enum LobbyMenu
{
	/// <summary>
	/// None is zero, so an unassigned LobbyMenu field holds this value by default.
	/// </summary>
	None = 0,
	Login = 1,
	CreateAccount = 2,
	ForgotPassword = 3,
	Intro = 4,
	CashGamesIntro = 5,
	OmahaGamesIntro = 6,
	CashGames = 7,
	OmahaGames = 8,
	BlitzGames = 9,
	TournamentGamesIntro = 10,
	TournamentGames = 11,
	SngGames = 12,
	Jackpots = 13,
	MessageCenter = 14,
	MyTournaments = 15,
	BigLobby = 16,
	Casino = 17,
	Sports = 18,
	Deposit = 19,
	Profile = 20,
	Cashier = 21,
	Refer = 22,
	Rewards = 23,
	Promotions = 24,
	Help = 25,
}
