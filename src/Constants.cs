// Codes that the code names from classes it no longer holds; the values are the ones the code
// uses elsewhere (inc_mode's SOUND_*, SIT_* and popup type numbers).

/// <summary>
/// gameModel.sitState values: 0 at the table without a seat (also a reserved seat), 1 sitting in,
/// 2 sitting out, 4 sitting out with the right to rejoin (inc_mode's TABLE_IN, SIT_IN, SIT_OUT,
/// SIT_REJOIN).
/// </summary>
public static class KpokerConstants
{
    public static class SitState
    {
        public const int ESS_LIVE = 0;
        public const int ESS_SITOUT = 2;
        public const int ESS_WAITING = 4;
    }
}

/// <summary>
/// A bought-in player not yet sitting in waits for the big blind (GamesApiBuy: sitState below 1).
/// </summary>
public static class libPBObj
{
    public static class PLAYER_STATE
    {
        public const int WAIT_FOR_BIGBLIND = 0;
    }
}

/// <summary>
/// Popup types by the screen a notice leads to: None only closes (0), TournamentLobby runs the
/// caller's callback (16, ONE_CALLBACK).
/// </summary>
public enum ScreenType { None = 0, TournamentLobby = 16 }

/// <summary>
/// lib_sound modes for the seat's actions, by the action that plays them.
/// </summary>
public static class EnumDef
{
    public enum SFX
    {
        check = 0,
        all_in = 2,
        show_cards = 5,
        fold = 7,
        bet_or_raise = 10,
        chips_move = 11,
        chips_move1 = 12,
        chips_move2 = 13,
        chips = 14,
        timeout2 = 15,
        all_in_2 = 24,
        all_in_suspense = 26,
    }
}

/// <summary>
/// lib_sound modes for the board: a new board card, the pot to the local winner and to others.
/// </summary>
public static class inc_define
{
    public enum SoundEvents { dealCard = 5, ManyChipLength = 22, chipWithdraw = 3 }
}
