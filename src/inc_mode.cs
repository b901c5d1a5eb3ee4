/*
 * Holds the shared constant table for a poker client: sound ids, scene numbers, UI state codes,
 * server-facing strings for game type, limit, category, display kind, buy-in and currency, seat
 * states, card codes and sort priorities, popup button codes, avatar bounds and color-config keys.
 * inc_mode derives from MonoBehaviour but declares no methods or instance fields, so other code
 * only reads its const members, the AnimationType enum and the static JACKPOT_COLOR map.
 * JACKPOT_COLOR maps integer keys to hex color strings, and one key is SOUND_JACKPOTBEEP, so
 * changing that sound id (100) also changes which key gets that color.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using BestHTTP;
using BestHTTP.Cookies;

public class inc_mode : MonoBehaviour {

	/**
	 * サウンドの一覧
	 */
	public const int SOUND_CHECK = 0;
	public const int SOUND_BET = 1;
	public const int SOUND_RAISE = 2;
	public const int SOUND_CHIPSTOPLAYER = 3;
	/// <summary>
	/// The value 4 is not assigned to any sound here, so ids run 0 to 3 and then 5 upward.
	/// </summary>
	public const int SOUND_SHOWCARD = 5;
	public const int SOUND_DEALINGCARD = 6;
	public const int SOUND_FOLIDINGCARD = 7;
	public const int SOUND_YOURTURN = 8;
	public const int SOUND_SILENT = 9;
	public const int SOUND_CALL = 10;
	public const int SOUND_BRINGIN = 11;
	public const int SOUND_BBLIND = 12;
	public const int SOUND_SBLIND = 13;
	public const int SOUND_CHIPS = 14;
	public const int SOUND_TIMEBANK = 15;
	public const int SOUND_USERTURN = 16;
	public const int SOUND_BUTTONACTION = 17;
	public const int SOUND_BEASTPOINTS = 18;
	public const int SOUND_ATMITMANIMATION1 = 19;
	public const int SOUND_ATMITMANIMATION2 = 20;
	public const int SOUND_BOMB_POT = 21;
	public const int SOUND_WINNING_A_POT = 22;
	public const int SOUND_PLAY_IT_SAFE = 23;
	public const int SOUND_ALL_IN_ANIMATION = 24;
	public const int SOUND_ALL_IN_IMPACT = 25;
	public const int SOUND_ALL_IN_SUSPENSE = 26;
	public const int SOUND_MYSTERY_BOUNTY_BACKGROUND = 27;
	public const int SOUND_MYSTERY_BOUNTY_INTRO_COIN = 28;
	public const int SOUND_MYSTERY_BOUNTY_BOX = 29;
	public const int SOUND_MYSTERY_BOUNTY_SPIN_COIN = 30;
	public const int SOUND_MYSTERY_BOUNTY_PLAYER_COIN = 31;
	public const int SOUND_MYSTERY_BOUNTY_PLAYER_MB = 32;

	//オールインのサスペンスを止めておくためのフラグ
	public const int SOUND_ALL_IN_SUSPENSE_FOR_FORCED_STOP = 10000;

	//BigWin演出時の追加サウンド
	public const int SOUND_JACKPOTBEEP = 100;
	/// <summary>
	/// These ids sit at 100 to 102, apart from the low range, and SOUND_JACKPOTBEEP is reused as a
	/// JACKPOT_COLOR key.
	/// </summary>
	public const int SOUND_JACKPOTLAST = 101;
	public const int SOUND_JACKPOTBEEP2 = 102;

	//MTTルーレット演出時のメインテーマ
	public const int SOUND_DON_WIN = 172;

	// スロット演出用サウンド
	public const int SOUND_SLOT_SPIN = 174;
	/// <summary>
	/// Slot sounds take 174 to 176, just above SOUND_DON_WIN at 172.
	/// </summary>
	public const int SOUND_SLOT_WIN = 175;
	public const int SOUND_SLOT_STOP = 176;

	// blitz satellite progress sound
	public const int SOUND_BLITZ_SEAT = 300;

	/*
	 * ｼｰﾝの番号
	 */
	public const int SCENE_GAME = 0;
	/// <summary>
	/// Scene numbers are 0, 1, 2 and 10, so code that steps through them in sequence would miss
	/// SCENE_LANDSCAPEINFO.
	/// </summary>
	public const int SCENE_MENU = 1;
	public const int SCENE_LOAD = 2;
	public const int SCENE_LANDSCAPEINFO = 10;

	/**
	 * ｼｰﾝ切替時に出るUIの状態。
	 */
	public const int SCENE_LOAD_PROGRESS = 0;
	/// <summary>
	/// These two values overlap SCENE_GAME and SCENE_MENU numerically but belong to a separate set
	/// describing the loading UI, so the two sets must not be compared with each other.
	/// </summary>
	public const int SCENE_LOAD_CIRCLE = 1;

	/*
	 * tournamentの種類
	 */
	public const string GAME_HOLDEM = "holdem";
	/// <summary>
	/// The game strings are lowercase and the hi/lo variants end in " h/l", so a match against them
	/// has to use this exact spelling and spacing.
	/// </summary>
	public const string GAME_OMAHA = "omaha";
	public const string GAME_OMAHAHL = "omaha h/l";
	public const string GAME_5CARD_OMAHA = "5card omaha";
	public const string GAME_5CARD_OMAHAHL = "5card omaha h/l";
	public const string GAME_7STUD = "7stud";
	public const string GAME_7STUDHL = "7stud h/l";
	public const string GAME_HORSE = "horse";

	/*
	 * tournamentのbetの範囲
	 */
	public const string LIMIT_NORMAL = "fixed";
	/// <summary>
	/// The limit strings are short tokens such as "no" and "pot" rather than the constant names, so
	/// match on these values.
	/// </summary>
	public const string LIMIT_NOLIMIT = "no";
	public const string LIMIT_POTLIMIT = "pot";
	public const string LIMIT_ALLINORFOLD = "all-in or fold";

	/*
	 * ﾄｰﾅﾒﾝﾄのｶﾃｺﾞﾘ
	 */
	public const string CATEGORY_RUSH = "rush";
	public const string CATEGORY_CASH = "cash";
	public const string CATEGORY_SITNGO = "sit-and-go";
	public const string CATEGORY_SCHEDULED = "scheduled";
	/// <summary>
	/// Unlike the other category values this one is camelCase, so a case-sensitive comparison must
	/// keep the capital S.
	/// </summary>
	public const string CATEGORY_BLITZ_SATELLITE = "blitzSatellite";
	/*
	 * ﾄｰﾅﾒﾝﾄの表示種別
	 */
	public const string DISPLAY_LOTTERY = "Lottery";
	public const string DISPLAY_SNG_JACKPOT = "Jackpot";
	public const string DISPLAY_MULTITABLE = "MultiTable";
	/// <summary>
	/// Several display values differ from their constant names, for example "SyncBreak" here and
	/// "Zone" for DISPLAY_RUSH, so searches on the wire value must use the string itself.
	/// </summary>
	public const string DISPLAY_SYNKBREAK = "SyncBreak";
	public const string DISPLAY_ADVANCED_PAYOUT = "AdvancePayout";
	public const string DISPLAY_ONDEMAND = "OnDemand";
	public const string DISPLAY_TIMEBASEDPLAY = "TimeBased";
	public const string DISPLAY_RUSH = "Zone";
	public const string DISPLAY_MULTIDAY = "MultiDay";
	public const string DISPLAY_CASHBACK = "CashBack";
	public const string DISPLAY_PRIVATE = "Private";
	public const string DISPLAY_FREEBUY = "FreeBuy";
	public const string DISPLAY_PROGRESSIVE_KNOCKOUT = "ProgressiveKnockout";
	public const string DISPLAY_RUNITMORE = "RunItMore";
	public const string DISPLAY_DEALMAKING = "RepetitiveDealMaking";
	public const string DISPLAY_RANDOMBOUNTY = "RandomBounty";

	/*
	 * sit状態説明
	 */
	public const int TABLE_OUT = -1;
	/// <summary>
	/// Seat states are ordered from TABLE_OUT at -1 through SIT_REJOIN at 4, with TABLE_IN at 0
	/// between being off the table and being seated.
	/// </summary>
	public const int TABLE_IN = 0;
	public const int SIT_IN = 1;
	public const int SIT_OUT = 2;
	public const int SIT_PLAY = 3;
	public const int SIT_REJOIN = 4;

	/*
	* buyinﾀｲﾌﾟ
	 */
	public const string BUYIN_DEFAULT = "Buy-In";
	/// <summary>
	/// Buy-in values contain spaces and mixed case, such as "Tournament Dollars", and must be
	/// matched exactly.
	/// </summary>
	public const string BUYIN_ADD = "Addon";
	public const string BUYIN_REBUY = "Rebuy";
	public const string BUYIN_REMATCH = "Rematch";
	public const string BUYIN_REPLAY = "Replay";
	public const string BUYIN_POINT = "Point";
	public const string BUYIN_CASH = "Cash";
	public const string BUYIN_TournamentDollar = "Tournament Dollars";
	public const string BUYIN_TournamentTicket = "Ticket Serial Number";
	/*
	 * ﾌﾟﾚｲｽﾋﾟｰﾄﾞ
	 */
	public const string BETSPEED_NORMAL = "Normal";
	public const string BETSPEED_TURBO = "Turbo";
	/// <summary>
	/// The value is "Super Turbo" although the name says hyper turbo.
	/// </summary>
	public const string BETSPEED_HYPERTURBO = "Super Turbo";
	/*
	 * 設定種別
	 */
	public const string SETTING_ANIMATION = "Animation";
	/// <summary>
	/// Setting kinds are plain capitalized words used as keys.
	/// </summary>
	public const string SETTING_SOUND = "Sound";
	public const string SETTING_FOURCOLOR = "FourColor";
	/*
	 * PLAY or REAL
	 * 自分の残額がどっちのものか
	 */
	public const string PRACTICE = "fun";
	/// <summary>
	/// PRACTICE is "fun" and REAL is "real", naming which balance is the player's own.
	/// </summary>
	public const string REAL = "real";
	/*
	 * 他人の残額がどっちか
	 */
	public const string CURRENCY_TOURN = "TOURN";
	/// <summary>
	/// The currency codes of other players are uppercase, unlike the lowercase PRACTICE and REAL
	/// values for the player's own balance.
	/// </summary>
	public const string CURRENCY_USD = "USD";
    public const string CURRENCY_PLAY = "PLAY";
    /*
	 * cardの種類
	 */
    // ﾏｰｸ
    public const string CARD_CLOVER = "clover";
	public const string CARD_DIAMOND = "diamond";
	public const string CARD_HEART = "heart";
	public const string CARD_SPADE = "spade";
	public const string CARD_BACK = "";
	// 番号は大きさ
	public const int CARD_CLOVER_A = 0x00;
	/// <summary>
	/// Each code equals suit index times 13 plus rank minus one, with suits ordered clover,
	/// diamond, heart, spade and ranks ordered A, 2 to 10, J, Q, K; so code / 13 gives the suit and
	/// code % 13 gives the rank. For example CARD_HEART_7 is 0x20 = 32 = 2*13 + 6.
	/// </summary>
	public const int CARD_CLOVER_2 = 0x01;
	public const int CARD_CLOVER_3 = 0x02;
	public const int CARD_CLOVER_4 = 0x03;
	public const int CARD_CLOVER_5 = 0x04;
	public const int CARD_CLOVER_6 = 0x05;
	public const int CARD_CLOVER_7 = 0x06;
	public const int CARD_CLOVER_8 = 0x07;
	public const int CARD_CLOVER_9 = 0x08;
	public const int CARD_CLOVER_10 = 0x09;
	public const int CARD_CLOVER_J = 0x0A;
	public const int CARD_CLOVER_Q = 0x0B;
	public const int CARD_CLOVER_K = 0x0C;
	public const int CARD_DIAMOND_A = 0x0D;
	public const int CARD_DIAMOND_2 = 0x0E;
	public const int CARD_DIAMOND_3 = 0x0F;
	public const int CARD_DIAMOND_4 = 0x10;
	public const int CARD_DIAMOND_5 = 0x11;
	public const int CARD_DIAMOND_6 = 0x12;
	public const int CARD_DIAMOND_7 = 0x13;
	public const int CARD_DIAMOND_8 = 0x14;
	public const int CARD_DIAMOND_9 = 0x15;
	public const int CARD_DIAMOND_10 = 0x16;
	public const int CARD_DIAMOND_J = 0x17;
	public const int CARD_DIAMOND_Q = 0x18;
	public const int CARD_DIAMOND_K = 0x19;
	public const int CARD_HEART_A = 0x1A;
	public const int CARD_HEART_2 = 0x1B;
	public const int CARD_HEART_3 = 0x1C;
	public const int CARD_HEART_4 = 0x1D;
	public const int CARD_HEART_5 = 0x1E;
	public const int CARD_HEART_6 = 0x1F;
	public const int CARD_HEART_7 = 0x20;
	public const int CARD_HEART_8 = 0x21;
	public const int CARD_HEART_9 = 0x22;
	public const int CARD_HEART_10 = 0x23;
	public const int CARD_HEART_J = 0x24;
	public const int CARD_HEART_Q = 0x25;
	public const int CARD_HEART_K = 0x26;
	public const int CARD_SPADE_A = 0x27;
	public const int CARD_SPADE_2 = 0x28;
	public const int CARD_SPADE_3 = 0x29;
	public const int CARD_SPADE_4 = 0x2A;
	public const int CARD_SPADE_5 = 0x2B;
	public const int CARD_SPADE_6 = 0x2C;
	public const int CARD_SPADE_7 = 0x2D;
	public const int CARD_SPADE_8 = 0x2E;
	public const int CARD_SPADE_9 = 0x2F;
	public const int CARD_SPADE_10 = 0x30;
	public const int CARD_SPADE_J = 0x31;
	public const int CARD_SPADE_Q = 0x32;
	public const int CARD_SPADE_K = 0x33;
	/// <summary>
	/// CARD_END is 0x34 = 52, one past CARD_SPADE_K, so it works as the deck size and as an
	/// exclusive upper bound when looping over card codes.
	/// </summary>
	public const int CARD_END = 0x34;

	/// <summary>
	/// Rank priorities map code % 13 plus one, with the ace counted as 1 (low); for example
	/// CARD_SPADE_Q = 0x32 = 50, 50 % 13 = 11, and 11 + 1 = 12 = CARDPRIORITY_QUEEN.
	/// </summary>
	public const int CARDPRIORITY_ACE = 1;
	public const int CARDPRIORITY_TWO = 2;
	public const int CARDPRIORITY_THREE = 3;
	public const int CARDPRIORITY_FOUR = 4;
	public const int CARDPRIORITY_FIVE = 5;
	public const int CARDPRIORITY_SIX = 6;
	public const int CARDPRIORITY_SEVEN = 7;
	public const int CARDPRIORITY_EIGHT = 8;
	public const int CARDPRIORITY_NINE = 9;
	public const int CARDPRIORITY_TEN = 10;
	public const int CARDPRIORITY_JACK = 11;
	public const int CARDPRIORITY_QUEEN = 12;
	public const int CARDPRIORITY_KING = 13;
	/// <summary>
	/// ACEHIGH at 14 lets an ace rank above the king when it plays high, while CARDPRIORITY_ACE at
	/// 1 keeps it below the two.
	/// </summary>
	public const int CARDPRIORITY_ACEHIGH = 14;

	/// <summary>
	/// Suit priorities run diamond 1, clover 2, heart 3, spade 4, an order that differs from the
	/// card-code order, where clover comes first; the chained + 1 definitions mean that moving one
	/// suit shifts every suit after it.
	/// </summary>
	public const int CARDPRIORITY_DIAMOND = 1;
	public const int CARDPRIORITY_CLOVER = CARDPRIORITY_DIAMOND + 1;
	public const int CARDPRIORITY_HEART = CARDPRIORITY_CLOVER + 1;
	public const int CARDPRIORITY_SPADE = CARDPRIORITY_HEART + 1;

	/// <summary>
	/// A face-down card gets 0, below every rank and suit priority.
	/// </summary>
	public const int CARDPRIORITY_BACK = 0;

	/*
	 * アニメーションの種類
	 */
	public enum AnimationType {
		/// <summary>
		/// Explicit values start at 0 for None and rise with impact strength.
		/// </summary>
		None = 0,
		SmallImpact = 1,
		BigImpact = 2,
	}

	/*
	 * ﾎﾞﾀﾝのみ
	 */
	public const int ONE_BUTTON_DEFAULT = 99;
	/// <summary>
	/// These two defaults (99 and 101) lie outside the 0 to 28 range of the tournament popup codes
	/// below, so the two sets do not collide.
	/// </summary>
	public const int TWO_BUTTON_DEFAULT = 101;
	public const int TWO_BUTTON_APPQUIT = 1000;

	/*
	 * tournament用
	 */
	public const int ONE_CLOSE = 0;
	/// <summary>
	/// Popup codes run without gaps from 0 up to 28; the ONE_ or TWO_ prefix on each name gives the
	/// button count, not the numeric order.
	/// </summary>
	public const int ONE_WINDOWCLOSE = 1;
	public const int ONE_LOGOUT = 2;
	public const int ONE_RELOAD = 3;
	public const int ONE_LOBBY = 4;

	public const int TWO_CASH_CANCEL = 5;
	public const int TWO_SAVE_CANCEL = 6;
	public const int TWO_WAIT_LIST = 7;
	public const int TWO_SOUND_ON = 8;
	public const int ONE_WINDOWCLOSE_LOGOUT = 9;
	public const int TWO_CALLBACK = 10;
	public const int TWO_WINDOWCLOSE_CALLBACK = 11;
	public const int TWO_OK_CASHIER = 12;
	public const int TWO_SAVE_CANCEL_CALLBACK = 13;
	public const int TWO_CLOSE_TABLE_CONFIRM = 14;
	public const int TWO_YESNO_RIGHT_CALLBACK = 15;
	public const int ONE_CALLBACK = 16;
	public const int TWO_TYPE_CALLBACK = 17;
	public const int TWO_CASH_GO = 18;
	public const int TWO_SITOUT_TIMEBANK_START_CALLBACK = 19;
	public const int TWO_SITOUT_TIMEBANK_EXPIRED_CALLBACK = 20;
	public const int TWO_CASHIER_CLOSE_CALLBACK = 21;
	public const int TWO_CYCLONE_EXIT_CALLBACK = 22;
	public const int TWO_KEEP_WATCH_TABLE_CALLBACK = 23;
	public const int ONE_BOMB_POT_CALLBACK = 24;
	public const int TWO_CONTINUE_CANCEL_CALLBACK = 25;
	public const int ONE_PAY_BET_CALLBACK = 26;
	public const int ONE_READY_TO_PLAY = 27;
	/// <summary>
	/// A new code should take 29 so that the range stays gapless and does not clash with
	/// ONE_BUTTON_DEFAULT or TWO_BUTTON_DEFAULT.
	/// </summary>
	public const int TWO_TERMS_AND_CONDITIONS_CALLBACK = 28;

	/*jackpot color set */
	public static readonly Dictionary<int, string> JACKPOT_COLOR = new Dictionary<int, string>()
	{
	{2,"#0063dc"},        //Blue
	{8,"#0063dc"},        //Blue
	{3,"#005e5e"},        //Teal
	{4,"#005e5e"},        //Teal
	{6,"#a7008f"},
	{SOUND_JACKPOTBEEP,"#8d0303"},        //Crimson,
    {2500,"#48084b"},        //Purple
    {9,"#cfab00"},        //Amber
	{20,"#778d00"},       //Olive
    {5,"#aa4c00"},        //Citrus
    {200,"#aa4c00"},      //Citrus
	{0,"#6c06aa"},
    };

	/*
	 * アバター番号
	 */
	public const int MAX_AVATAR_NUM = 49;
	/// <summary>
	/// MAX_AVATAR_NUM is 49 and LIMIT_AVATAR_NUM is 50, so the first reads as the highest standard
	/// index and the second as an exclusive bound.
	/// </summary>
	public const int LIMIT_AVATAR_NUM = 50;
	/// <summary>
	/// Pro player avatars use a separate block from 10051 to 10130, which is 80 indices counted
	/// inclusively.
	/// </summary>
	public const int PROPLAYER_INIT_INDEX = 10051;
	public const int PROPLAYER_MAX_AVATAR_NUM = 10130;

	/*
	 * カラー設定のキー
	 */
	public const string COLOR_CONF_COMMON = "common";
	/// <summary>
	/// Color-config keys are camelCase strings that act as lookup keys, so renaming a value would
	/// break the match with its configuration section.
	/// </summary>
	public const string COLOR_CONF_PLAYER_AREA = "playerArea";
	public const string COLOR_CONF_COMMON_UI_BUYIN_POPUP = "commonUiBuyInPopUp";
	/// <summary>
	/// The value spells Tony although the constant name spells TONI; lookups use the value.
	/// </summary>
	public const string COLOR_CONF_COMMON_UI_TONI_RESGISTER_POPUP = "commonUiTonyRegisterPopUp";
	public const string COLOR_CONF_COMMON_UI_KEY_PAD_POPUP = "commonUiKeyPad";
	public const string COLOR_CONF_COMMON_UI_POPUP = "commonUiPopup";
	public const string COLOR_CONF_COMMON_UI_OTP_POPUP = "commonUiOTPPopup";
	public const string COLOR_CONF_SIDE_NAVI = "sideNavi";
	public const string COLOR_CONF_GAME_LIST = "gameList";
	public const string COLOR_CONF_LOGIN_VIEW = "loginView";
	public const string COLOR_CONF_FILTER = "filter";
	public const string COLOR_CONF_MOREINFO = "moreInfo";
	public const string COLOR_CONF_STRUCTURE = "structure";
	public const string COLOR_CONF_QUALIFIERS = "qualifiers";
	public const string COLOR_CONF_PRIZEPOOL = "prizePool";
	public const string COLOR_CONF_ALLPRIZES = "allPrizes";
	public const string COLOR_CONF_TABLESANDPLAYERS = "tablesAndPlayers";
	public const string COLOR_CONF_RANKING = "ranking";
	public const string COLOR_CONF_PLAYERSLIST = "playersList";
	/// <summary>
	/// This value is all lowercase, unlike the camelCase of the other keys.
	/// </summary>
	public const string COLOR_CONF_SETTING_ALLINOPTIONS = "allinoptions";
	public const string COLOR_CONF_INTRO_VIEW = "introView";
	public const string COLOR_CONF_FOOTER = "footer";
	public const string COLOR_CONF_SETTINGS = "settings";
	public const string COLOR_CONF_SETTINGS_GAMEPLAY = "gamePlay";
	/// <summary>
	/// The name has a double underscore, but the key value is just "sounds".
	/// </summary>
	public const string COLOR_CONF_SETTINGS__SOUNDS = "sounds";
	public const string COLOR_CONF_SETTINGS_BANGAMES = "banGames";
	public const string COLOR_CONF_SETTINGS_DISABLEACCOUNT = "disableAccount";
	public const string COLOR_CONF_SETTINGS_GAMERESTRICTIONS = "gameRestrictions";
	public const string COLOR_CONF_SETTINGS_DISABLEGAMES = "disableGames";
	public const string COLOR_CONF_CASHGAME_VIEW = "cashGameView";
}
