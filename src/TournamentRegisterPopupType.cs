/*
 * Defines two registration popup kinds: Lobby as 0, the default, and BigLobby as 1.
 */
using UnityEngine;

public enum TournamentRegisterPopupType
{
	Lobby = 0,
	BigLobby = 1,
}
