/*
 * Logs the user in by exchanging a session token for an internal token, a profile and a saved
 * preference document, all stored on Global. If the response has no usable preference, a full
 * built-in default is used. Otherwise missing sections and keys are filled with defaults, and a
 * few out-of-range or legacy values are reset. The completed document is sent back through
 * RestConfiguration.setPreference without waiting for the result. Login then goes on to language
 * loading, the socket web view, a login message fetch and the disabled-games setup. When the
 * promise chain fails, the loading spinner is turned off and the exception text is shown in an
 * error popup.
 */
using ElRaccoone.Promises;
using System;
using UnityEngine;

public class Login : MonoBehaviour
{
    /// <summary>
    /// Static handle to the Login instance, assigned in Awake. It stays null until a Login has
    /// awoken, and a later Login that awakens replaces it.
    /// </summary>
    public static Login login;

    void Awake()
    {
        // Other code reaches this component through Login.login, so Awake must run before any such
        // call.
        login = this;
    }

    public void requestLogin()
    {
        // Only forwards to the account API. Nothing in this class reads what that request returns.
        AccountApi.accountApi.requestGetPreference(); 
    }

    /// <summary>
    /// The sessionToken goes to the agent server authorization. The id argument is used only as a
    /// fallback when the returned profile has no non-empty id. All work after authorization runs in
    /// the Then callback, in the order written.
    /// </summary>
    public void runAuthorizeAndLoginToFrontend(string sessionToken, string id)
    {
        restAccount.raccount.AuthorizeForAgentServer(sessionToken)
        .Then((resp) => 
        {
            // The internal token is kept as a string on Global.global for later requests.
            Global.global.internalToken = Format.ToString(resp["internalToken"]);
            // The profile object is stored as received. Lines below read id, externalId and
            // language from it and may add a language field to it.
            Global.global.profile = resp["profile"];

            // Prefers the profile's own id. For example, a profile of {"id":"u1"} gives "u1". A
            // null profile, one without id, or one whose id converts to "" gives the id argument
            // instead.
            var idX = Global.global.profile != null && Global.global.profile.HasField("id") &&  Format.ToString(Global.global.profile["id"]) != "" ? Format.ToString(Global.global.profile["id"]) : id;
            // Reports the chosen id together with the version field of Global.global.skinInfo.
            RestConfiguration.restConfiguration.pushLoginInfo(idX, Format.ToString(Global.global.skinInfo["version"]));
            // The stored preference is replaced by the default when it is missing, JSON null,
            // prints as "null", or has no "general" section. A preference that exists but lacks
            // "general" is therefore thrown away whole, not merged.
            if (!resp.HasField("preference") || resp["preference"] == null || Format.ToString(resp["preference"]) == "null" || !resp["preference"].HasField("general"))
            {
                // Because the code reads only keys, this default already holds nearly every key
                // the fill-in checks below add, so most of those checks do nothing for it. Its
                // game-options has no enable-live-bj or enable-dark-lobby, though, so those two
                // are still added as false further down. Its amount-in-x-bb is false, while a
                // stored game-options that lacks that key gets true.
                Global.global.preference = new JSONObject(@"{""tableSettings"":{""sound"":true,""animation"":true,""rabbitCam"":true,""autoRebuy"":true,""alwaysOnTop"":false,""distriMultiScreen"":true,""automuck"":true,""tableTheme"":0,""cardTheme"":1,""lightEffect"":0},""buyIn"":{""defaultBuyin"":false,""bbForNLPL"":500,""bbForLimit"":500,""autoPostBlind"":false,""waitForBB"":false,""viewTurboAlert"":false},""preferredSeat"":{""2seat"":0,""3seat"":0,""4seat"":0,""6seat"":0,""8seat"":0,""9seat"":0,""usePreferredSeat"":true},""handHistorySettings"":{""isSaveHandHistory"":true},""buyInTopUp"":{""isAutoBuyIn"":false,""isAutoTopUp"":false,""buyIn"":{""isNLPL"":false,""isFixedLimit"":false,""NLPLType"":""Min"",""NLPLBlinds"":20,""FixedLimitBets"":5},""topUp"":{""isNLPL"":false,""isFixedLimit"":false,""NLPLType"":""Min"",""NLPLBlinds"":20,""FixedLimitBets"":5}},""general"":{""chat-options"":{""show-players-chat"":true,""show-dealer-chat"":true,""show-observer-chat"":false,""winning-hands-summary"":true},""game-options"":{""show-animations"":true,""auto-switch"":true,""auto-time-bank"":true,""popup-main-lobby"":true,""enable-hot-keys-for-button"":true,""show-player-avatar"":true,""amount-in-x-bb"":false,""hole-card-sorting"":false,""show-hand-hints"":true,""highlight-avatar-on"":true,""show-opponents-avatar-highlight"":true,""show-bomb-pot-animation"":true,""aspect-ratio"":true,""show-hand-win-animation"":true,""custom-opponent-avatar-highlight-color"":""#cbcbcb"",""highlight-around-the-table"":false,""custom-highlight-around-the-table-color"":""#cbcbcb"",""blitz-always-willing-to-play-lessthan-fulltable"":false,""never-show-my-winning-hand"":false,""never-show-i-fold"":false,""row-size"":""Small"",""font"":""Tahoma"",""show-cards-seconds"":""2"",""allin-experience"":true,""show-statistics"":true,""show-player-emojis"":true,""use-final-table"":true,""enable-hot-keys-for-buttons"":true},""other-options"":{""show-beast-points"":true,""enable-spin-to-get-in"":true,""enable-DON"":true,""enable-live-bj"":true,""enable-dark-lobby"":true}},""themes"":{""tableTheme"":1,""buttonsPreview"":1,""cardDeckColor"":""normal"",""cardTheme"":1,""backCardTheme"":1,""buttonColors"":""Red"",""customBackCardColor"":""#b60000"",""customTableThemeColor"":""#b60000"",""customTableFrameColor"":""#000000""},""sounds"":{""sound-list-v2"":{""check"":{""volume"":100,""target"":""Default""},""fold"":{""volume"":100,""target"":""Default""},""user-turn"":{""volume"":100,""target"":""Default""},""chips"":{""volume"":100,""target"":""Default""},""new-user-card"":{""volume"":100,""target"":""Default""},""new-pot-card"":{""volume"":100,""target"":""Default""},""begin-turn"":{""volume"":100,""target"":""Default""},""button-action"":{""volume"":100,""target"":""Default""},""chip-gather"":{""volume"":100,""target"":""Default""},""bomb-pot"":{""volume"":100,""target"":""Default""},""time-bank-countdown"":{""volume"":100,""target"":""Default""},""beast-points"":{""volume"":100,""target"":""Default""},""slot-machine-spin"":{""volume"":100,""target"":""Default""},""slot-machine-win"":{""volume"":100,""target"":""Default""},""winning-DON"":{""volume"":100,""target"":""Default""},""blitz-new-table"":{""volume"":100,""target"":""Default""},""winning-a-pot"":{""volume"":100,""target"":""Default""}},""master-volume"":100},""runItTwice"":{""is-RIT"":false,""isCashTable"":false,""isTournament"":false},""runItTwiceV2"":{""cash"":""never"",""tournament"":""never""},""hotKeys"":{""isUse"":true,""use-hot-keys-with"":""focus"",""keyMaps"":{""Fold"":[""F1""],""Check/Call"":[""F2""],""Bet/Raise"":[""F3""],""FoldAndStay"":[],""BetSliderMoveLeft"":[],""BetSliderMoveRight"":[],""BetSizeBtn1"":[],""BetSizeBtn2"":[],""BetSizeBtn3"":[],""BetSizeBtn4"":[],""BetSizeBtn5"":[],""CasecadeTables"":[],""TileTables"":[],""SitOutNextHand"":[],""SitOutNextBlind"":[],""ViewLastHandHistory"":[],""ShowHotKeys"":[],""LeaveTable"":[]}},""playItSafe"":{""suggestion"":""none""},""tournamentLobby"":{""statusTextColor"":{""Registering"":""#39be00"",""LateRegistration"":""#fd2121"",""Running"":""#4350ff"",""Finished"":""#919191""},""replaceTextColor"":{""scheduled"":{""#000000"":""#000000"",""#ff0000"":""#ff0000"",""#1189cd"":""#1189cd"",""#daa520"":""#daa520"",""#ff3131"":""#ff3131"",""#ff6a00"":""#ff6a00"",""#9820d3"":""#9820d3"",""#f99900"":""#f99900"",""#f70b4b"":""#f70b4b"",""#2abbb5"":""#2abbb5""},""sitgo"":{""#000000"":""#000000"",""#ff0000"":""#ff0000"",""#1189cd"":""#1189cd"",""#daa520"":""#daa520"",""#ff3131"":""#ff3131"",""#ff6a00"":""#ff6a00"",""#9820d3"":""#9820d3"",""#f99900"":""#f99900"",""#f70b4b"":""#f70b4b"",""#2abbb5"":""#2abbb5""}}},""replaceTextColor"":{""scheduled"":{""#000000"":""#000000"",""#ff0000"":""#ff0000"",""#1189cd"":""#1189cd"",""#daa520"":""#daa520"",""#ff3131"":""#ff3131"",""#ff6a00"":""#ff6a00"",""#9820d3"":""#9820d3"",""#f99900"":""#f99900"",""#f70b4b"":""#f70b4b"",""#2abbb5"":""#2abbb5""},""sitgo"":{""#000000"":""#000000"",""#ff0000"":""#ff0000"",""#1189cd"":""#1189cd"",""#daa520"":""#daa520"",""#ff3131"":""#ff3131"",""#ff6a00"":""#ff6a00"",""#9820d3"":""#9820d3"",""#f99900"":""#f99900"",""#f70b4b"":""#f70b4b"",""#2abbb5"":""#2abbb5""}},""disableGames"":{""blitz"":false,""casino"":false,""doubeOrNothing"":false,""holdemCashGames"":false,""jackpots"":false,""noRathole"":false,""omahaAndStud"":false,""slot"":false,""blackjack"":false,""spinToGetIn"":false,""spinToStake"":false,""sports"":false,""tournaments"":false},""dontShowMe"":{}}");
            }
            else
            {
                // The server's object is used directly, so every edit below changes it in place
                // before it is saved back.
                Global.global.preference = resp["preference"];
            }
            // The game-options defaults are added only when both "general" and "game-options"
            // exist. A preference with "general" but no "game-options" gets none of them. Each
            // check adds a key only when it is absent, so stored values, including false ones, are
            // kept.
            if (Global.global.preference.HasField("general") && Global.global.preference["general"].HasField("game-options"))
            {
                if (!Global.global.preference["general"]["game-options"].HasField("use-final-table"))
                {
                    Global.global.preference["general"]["game-options"].AddField("use-final-table", true);
                }
                //amount-in-x-bb 옵션 apply
                if (!Global.global.preference["general"]["game-options"].HasField("amount-in-x-bb"))
                {
                    // A missing amount-in-x-bb is added as true here, unlike the false in the full
                    // default above.
                    Global.global.preference["general"]["game-options"].AddField("amount-in-x-bb", true);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("hole-card-sorting"))
                {
                    Global.global.preference["general"]["game-options"].AddField("hole-card-sorting", false);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("show-hand-hints"))
                {
                    Global.global.preference["general"]["game-options"].AddField("show-hand-hints", true);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("highlight-avatar-on"))
                {
                    Global.global.preference["general"]["game-options"].AddField("highlight-avatar-on", true);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("show-opponents-avatar-highlight"))
                {
                    Global.global.preference["general"]["game-options"].AddField("show-opponents-avatar-highlight", true);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("show-bomb-pot-animation"))
                {
                    Global.global.preference["general"]["game-options"].AddField("show-bomb-pot-animation", true);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("aspect-ratio"))
                {
                    Global.global.preference["general"]["game-options"].AddField("aspect-ratio", true);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("show-hand-win-animation"))
                {
                    Global.global.preference["general"]["game-options"].AddField("show-hand-win-animation", true);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("blitz-always-willing-to-play-lessthan-fulltable"))
                {
                    Global.global.preference["general"]["game-options"].AddField("blitz-always-willing-to-play-lessthan-fulltable", false);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("never-show-my-winning-hand"))
                {
                    Global.global.preference["general"]["game-options"].AddField("never-show-my-winning-hand", false);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("show-cards-seconds"))
                {
                    // show-cards-seconds is stored as the string "2", the same form the full
                    // default uses, not as a number.
                    Global.global.preference["general"]["game-options"].AddField("show-cards-seconds", "2");
                }
                if (!Global.global.preference["general"]["game-options"].HasField("never-show-i-fold"))
                {
                    Global.global.preference["general"]["game-options"].AddField("never-show-i-fold", false);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("row-size"))
                {
                    Global.global.preference["general"]["game-options"].AddField("row-size", "Small");
                }
                if (!Global.global.preference["general"]["game-options"].HasField("font"))
                {
                    Global.global.preference["general"]["game-options"].AddField("font", "Tahoma");
                }
                if (!Global.global.preference["general"]["game-options"].HasField("enable-live-bj"))
                {
                    // enable-live-bj and enable-dark-lobby are added to game-options, even though
                    // the full default keeps flags with those names under other-options.
                    Global.global.preference["general"]["game-options"].AddField("enable-live-bj", false);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("enable-dark-lobby"))
                {
                    Global.global.preference["general"]["game-options"].AddField("enable-dark-lobby", false);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("enable-hot-keys-for-buttons"))
                {
                    Global.global.preference["general"]["game-options"].AddField("enable-hot-keys-for-buttons", true);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("allin-experience"))
                {
                    Global.global.preference["general"]["game-options"].AddField("allin-experience", true);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("show-statistics"))
                {
                    Global.global.preference["general"]["game-options"].AddField("show-statistics", true);
                }
                if (!Global.global.preference["general"]["game-options"].HasField("highlight-around-the-table"))
                {
                    // The custom color is added only together with the highlight flag. A stored
                    // preference that has highlight-around-the-table but no color gets no color
                    // here.
                    Global.global.preference["general"]["game-options"].AddField("highlight-around-the-table", false);
                    // Uses the same grey as the full default's
                    // custom-highlight-around-the-table-color.
                    Global.global.preference["general"]["game-options"].AddField("custom-highlight-around-the-table-color", "#cbcbcb");
                }
                if (!Global.global.preference["general"]["game-options"].HasField("show-player-emojis"))
                {
                    Global.global.preference["general"]["game-options"].AddField("show-player-emojis", true);
                }
            }
            if (!Global.global.preference.HasField("themes"))
            {
                // A new themes block gets only these six fields. The custom color fields that the
                // full default holds are not added.
                var themes = new JSONObject();
                themes.AddField("tableTheme", 1);
                themes.AddField("buttonsPreview", 1);
                themes.AddField("cardDeckColor", "normal");
                themes.AddField("cardTheme", 1);
                themes.AddField("backCardTheme", 1);
                themes.AddField("buttonColors", "Red");
                Global.global.preference.AddField("themes", themes);
            }
            if (Global.global.preference.HasField("themes") && !Global.global.preference["themes"].HasField("cardDeckColor"))
            {
                // A newly built themes block already has cardDeckColor, so this only fills stored
                // themes that lack it.
                Global.global.preference["themes"].AddField("cardDeckColor", "normal");
            }
            //백카드테마 최대 17 테마 적용 하여 17번이상 테마는 모두 강제로 Default로 적용
            if (Global.global.preference.HasField("themes") && Global.global.preference["themes"].HasField("backCardTheme") && Format.ToInt(Global.global.preference["themes"]["backCardTheme"]) > 17 && Format.ToInt(Global.global.preference["themes"]["backCardTheme"]) != 10000)
            {
                // A backCardTheme above 17 is forced back to 1, except the value 10000, which is
                // kept. For example, 18 becomes 1, while 17 and 10000 stay as they are.
                Global.global.preference["themes"].SetField("backCardTheme", 1);
            }
            // A second reset: themes 2 through 5 also become 1. After both checks, a stored value
            // of 3 becomes 1, a value of 6 stays 6, and values of 0 or below are left untouched.
            if (Format.ToInt(Global.global.preference["themes"]["backCardTheme"]) >= 2 && Format.ToInt(Global.global.preference["themes"]["backCardTheme"]) <= 5)
            {
                Global.global.preference["themes"].SetField("backCardTheme", 1);
            }
            if (!Global.global.preference.HasField("runItTwice"))
            {
                // The older runItTwice block is still added with all three flags false when
                // absent, next to runItTwiceV2.
                var runItTwice = new JSONObject();
                runItTwice.AddField("is-RIT", false);
                runItTwice.AddField("isCashTable", false);
                runItTwice.AddField("isTournament", false);
                Global.global.preference.AddField("runItTwice", runItTwice);
            }
            if (!Global.global.preference.HasField("runItTwiceV2"))
            {
                // Run-it-twice defaults to "never" for both cash and tournament play.
                var runItTwiceV2 = new JSONObject();
                runItTwiceV2.AddField("cash", "never");
                runItTwiceV2.AddField("tournament", "never");
                Global.global.preference.AddField("runItTwiceV2", runItTwiceV2);
            }
            if (Global.global.preference.HasField("runItTwiceV2"))
            {
                // A stored "none" is rewritten to "never" for cash. Any other value, present or
                // not, is left as is.
                if (Global.global.preference["runItTwiceV2"].HasField("cash") && Format.ToString(Global.global.preference["runItTwiceV2"]["cash"]) == "none")
                {
                    Global.global.preference["runItTwiceV2"].SetField("cash", "never");
                }
                // The same "none" to "never" rewrite is done for the tournament key.
                if (Global.global.preference["runItTwiceV2"].HasField("tournament") && Format.ToString(Global.global.preference["runItTwiceV2"]["tournament"]) == "none")
                {
                    Global.global.preference["runItTwiceV2"].SetField("tournament", "never");
                }
            }
            if (!Global.global.preference.HasField("playItSafe"))
            {
                // playItSafe defaults to a suggestion of "none". Unlike runItTwiceV2, that value
                // is not rewritten.
                var playItSafe = new JSONObject();
                playItSafe.AddField("suggestion", "none");
                Global.global.preference.AddField("playItSafe", playItSafe);
            }
            if (Global.global.preference.HasField("themes") && !Global.global.preference["themes"].HasField("buttonColors")) //buttonColors 추가값이 있는지 확인후 없다면 값 획득
            {
                // SetField is used, but the key is known to be absent here, so the effect is the
                // same as adding it.
                Global.global.preference["themes"].SetField("buttonColors", "Red");
            }
            // A sounds block with neither sound-list-v2 nor master-volume is treated as the older
            // layout and replaced whole. If it has either of those keys, it is kept and only
            // patched below.
            if (Global.global.preference.HasField("sounds") && !Global.global.preference["sounds"].HasField("sound-list-v2") && !Global.global.preference["sounds"].HasField("master-volume")) {
                Global.global.preference.RemoveField("sounds");
                // The replacement sets master volume 100 and every listed sound to volume 100 with
                // target Default.
                var sounds = new JSONObject(@"{""master-volume"":100,""sound-list-v2"":{""beast-points"":{""target"":""Default"",""volume"":100},""begin-turn"":{""target"":""Default"",""volume"":100},""blitz-new-table"":{""target"":""Default"",""volume"":100},""bomb-pot"":{""target"":""Default"",""volume"":100},""button-action"":{""target"":""Default"",""volume"":100},""check"":{""target"":""Default"",""volume"":100},""chip-gather"":{""target"":""Default"",""volume"":100},""chips"":{""target"":""Default"",""volume"":100},""fold"":{""target"":""Default"",""volume"":100},""new-pot-card"":{""target"":""Default"",""volume"":100},""new-user-card"":{""target"":""Default"",""volume"":100},""slot-machine-spin"":{""target"":""Default"",""volume"":100},""slot-machine-win"":{""target"":""Default"",""volume"":100},""time-bank-countdown"":{""target"":""Default"",""volume"":100},""user-turn"":{""target"":""Default"",""volume"":100},""winning-DON"":{""target"":""Default"",""volume"":100},""winning-a-pot"":{""target"":""Default"",""volume"":100}}}");
                Global.global.preference.AddField("sounds", sounds);
            }
            if (Global.global.preference.HasField("sounds") && Global.global.preference["sounds"].HasField("sound-list-v2") && !Global.global.preference["sounds"]["sound-list-v2"].HasField("blitz-new-table"))
            {
                // An existing sound-list-v2 without blitz-new-table gains it at volume 100, target
                // Default, matching the other entries.
                var blitzNewTable = new JSONObject();
                blitzNewTable.AddField("volume", 100);
                blitzNewTable.AddField("target", "Default");
                Global.global.preference["sounds"]["sound-list-v2"].AddField("blitz-new-table", blitzNewTable);
            }
            if (Global.global.preference.HasField("sounds") && Global.global.preference["sounds"].HasField("sound-list-v2") && !Global.global.preference["sounds"]["sound-list-v2"].HasField("winning-a-pot"))
            {
                // winning-a-pot is filled the same way, so older sound lists gain both newer
                // entries.
                var winningAPot = new JSONObject();
                winningAPot.AddField("volume", 100);
                winningAPot.AddField("target", "Default");
                Global.global.preference["sounds"]["sound-list-v2"].AddField("winning-a-pot", winningAPot);
            }
            if (!Global.global.preference.HasField("hotKeys"))
            {
                // Default hot keys bind Fold to F1, Check/Call to F2 and Bet/Raise to F3. All
                // other actions are left unbound, and keys are used with focus.
                var hotKeys = new JSONObject(@"{""isUse"":true,""keyMaps"":{""Bet/Raise"":[""F3""],""BetSizeBtn1"":[],""BetSizeBtn2"":[],""BetSizeBtn3"":[],""BetSizeBtn4"":[],""BetSizeBtn5"":[],""BetSliderMoveLeft"":[],""BetSliderMoveRight"":[],""CasecadeTables"":[],""Check/Call"":[""F2""],""Fold"":[""F1""],""FoldAndStay"":[],""LeaveTable"":[],""ShowHotKeys"":[],""SitOutNextBlind"":[],""SitOutNextHand"":[],""TileTables"":[],""ViewLastHandHistory"":[]},""use-hot-keys-with"":""focus""}");
                Global.global.preference.AddField("hotKeys", hotKeys);
            }
            //disableGames 초기화
            if (!Global.global.preference.HasField("disableGames"))
            {
                // Every game flag starts false, so a new disableGames block disables nothing.
                // setDisableGames at the end of login runs after this block exists.
                var disableGames = new JSONObject(@"{""blackjack"":false,""blitz"":false,""casino"":false,""doubeOrNothing"":false,""holdemCashGames"":false,""jackpots"":false,""noRathole"":false,""omahaAndStud"":false,""slot"":false,""spinToGetIn"":false,""spinToStake"":false,""sports"":false,""tournaments"":false}");
                Global.global.preference.AddField("disableGames", disableGames);
            }
            if (Global.global.preference.HasField("hotKeys") && !Global.global.preference["hotKeys"].HasField("use-hot-keys-with"))
            {
                // Patches a stored hotKeys block that predates use-hot-keys-with, using the same
                // "focus" value as the full default.
                Global.global.preference["hotKeys"].AddField("use-hot-keys-with", "focus"); 
            }
            if (!Global.global.preference.HasField("tournamentLobby"))
            {
                // In the default text color tables, each color key maps to itself. Status colors
                // are set for four tournament states.
                var tournamentLobby = new JSONObject(@"{""replaceTextColor"":{""scheduled"":{""#000000"":""#000000"",""#1189cd"":""#1189cd"",""#2abbb5"":""#2abbb5"",""#9820d3"":""#9820d3"",""#daa520"":""#daa520"",""#f70b4b"":""#f70b4b"",""#f99900"":""#f99900"",""#ff0000"":""#ff0000"",""#ff3131"":""#ff3131"",""#ff6a00"":""#ff6a00""},""sitgo"":{""#000000"":""#000000"",""#1189cd"":""#1189cd"",""#2abbb5"":""#2abbb5"",""#9820d3"":""#9820d3"",""#daa520"":""#daa520"",""#f70b4b"":""#f70b4b"",""#f99900"":""#f99900"",""#ff0000"":""#ff0000"",""#ff3131"":""#ff3131"",""#ff6a00"":""#ff6a00""}},""statusTextColor"":{""Finished"":""#919191"",""LateRegistration"":""#fd2121"",""Registering"":""#39be00"",""Running"":""#4350ff""}}");
                Global.global.preference.AddField("tournamentLobby", tournamentLobby);
            }
            if (Global.global.preference.HasField("tournamentLobby") && !Global.global.preference["tournamentLobby"].HasField("replaceTextColor"))
            {
                // A stored tournamentLobby without replaceTextColor gets only that table. A
                // missing statusTextColor is not filled in.
                var replaceTextColor = new JSONObject(@"{""scheduled"":{""#000000"":""#000000"",""#1189cd"":""#1189cd"",""#2abbb5"":""#2abbb5"",""#9820d3"":""#9820d3"",""#daa520"":""#daa520"",""#f70b4b"":""#f70b4b"",""#f99900"":""#f99900"",""#ff0000"":""#ff0000"",""#ff3131"":""#ff3131"",""#ff6a00"":""#ff6a00""},""sitgo"":{""#000000"":""#000000"",""#1189cd"":""#1189cd"",""#2abbb5"":""#2abbb5"",""#9820d3"":""#9820d3"",""#daa520"":""#daa520"",""#f70b4b"":""#f70b4b"",""#f99900"":""#f99900"",""#ff0000"":""#ff0000"",""#ff3131"":""#ff3131"",""#ff6a00"":""#ff6a00""}}");
                Global.global.preference["tournamentLobby"].AddField("replaceTextColor", replaceTextColor);
            }
            if (!Global.global.preference.HasField("buyInTopUp"))
            {
                // Auto buy-in and auto top-up start off, with matching buyIn and topUp settings.
                var buyInTopup = new JSONObject(@"{""buyIn"":{""FixedLimitBets"":5,""NLPLBlinds"":20,""NLPLType"":""Min"",""isFixedLimit"":false,""isNLPL"":false},""isAutoBuyIn"":false,""isAutoTopUp"":false,""topUp"":{""FixedLimitBets"":5,""NLPLBlinds"":20,""NLPLType"":""Min"",""isFixedLimit"":false,""isNLPL"":false}}");
                Global.global.preference.AddField("buyInTopUp", buyInTopup);
            }
            if (!Global.global.preference.HasField("dontShowMe"))
            {
               // dontShowMe starts as an empty object when absent.
               Global.global.preference.AddField("dontShowMe", new JSONObject());
            }
            // Saves the patched preference. Success and failure are both ignored, and login does
            // not wait for the save, so the steps below run while it is still pending.
            RestConfiguration.restConfiguration.setPreference(Global.global.preference)
            .Then(() => {})
            .Catch((rej) => {});
            if (Global.global.profile.HasField("externalId"))
            {
                // Reads externalId from resp["profile"], which is the same object stored in
                // Global.global.profile at the start of the callback.
                Global.global.externalId = Format.ToString(resp["profile"]["externalId"]);
            }
            if (!Global.global.profile.HasField("language"))
            {
                // A profile without a language gets "eng", so the lookup on the next line always
                // has a value to read.
                Global.global.profile.AddField("language", "eng");
            }
            // Loads language data for the profile's language code.
            Global.global.getLangInfo(Format.ToString(Global.global.profile["language"]));

            // Unity's BroadcastMessage calls OpenWebViewForSocketIO on every component of this
            // GameObject and its children. With its default options, Unity reports an error when
            // no component handles it.
            gameObject.BroadcastMessage("OpenWebViewForSocketIO");
            
            // 재방속도를 위해 서버에서 요청하지 않고 클라이언트에서 호출(일정 조건에 따라 1회성으로 메일 수신하는 메일 보상 기능이 있다)
            GetComponentInParent<LobbyController>().messageCenterView.GetComponent<MessageCenterController>().fetchClientMessage("LoginIn");
            // Runs last, after the preference has been completed with a disableGames block.
            GetComponentInParent<LobbyController>().setDisableGames();
        })
        .Catch((Exception exception) => {
            // The spinner is turned off first, so it does not stay up behind the error popup.
            CommonUiLoading.loading.spinOff();
            // Removes the type prefix from the exception text. For example, new Exception("Token
            // expired") becomes "Token expired". Exception.ToString can also include stack trace
            // lines, and those stay in the text.
            var exceptionString = exception.ToString().Replace("System.Exception: ", ""); 

            // Shows the cleaned text in an error popup. The popup's callback does nothing, so no
            // retry or other action follows from it.
            CommonUiPopup.popup.onErrorPopupRequest(exceptionString, () => {}, true);
        })
        .Finally(() => {
        });
    }
}
