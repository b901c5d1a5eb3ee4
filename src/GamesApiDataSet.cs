/*
 * Builds data-set queries for the poker tables and turns the server's replies into per-table model
 * state. Requests go out as JSON through SocketController. Replies come back through
 * receiveMessage_DataSetResult or the public per-kind handlers. Each handler finds its table by
 * matching gameNumber against Kpoker.kpoker.channelList and writes into the gameModel and
 * tournamentModel components of Kpoker.kpoker.gView[channel]. A games reply for a tournament
 * chains requests for details, prize structure and levels, and the details reply is what enters
 * the game; a cash reply enters at once. Bomb-pot, rail-table and owned-ticket requests each keep
 * one pending callback field, which their result handler runs and then clears.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Text.RegularExpressions;
using static lib_pokerrule;

/// <summary>
/// Other code reaches this component through the static gamesApiDataSet. It shares
/// PokerModel.kpokerModel.reqEntryIndex with the rest of the game: a sender sets it before a
/// request, and the games and details handlers read it and reset it to -1 once it has been used to
/// enter a game.
/// </summary>
public class GamesApiDataSet : MonoBehaviour
{
    /// <summary>
    /// All three callback types take no arguments. By the time a handler calls one, it has already
    /// written the result into gameModel, tournamentModel or Global.global, so the callback reads
    /// the data from there.
    /// </summary>
    public delegate void CallbackFetchRailTableTicketsResult();
    public delegate void CallbackOwnedTicketsResult();
    public delegate void CallbackRequestBombPotInfo();

    /// <summary>
    /// Assigned in Awake, so it is null until this component has awakened. If several instances
    /// exist, it points at whichever awoke last.
    /// </summary>
    public static GamesApiDataSet gamesApiDataSet;

    /// <summary>
    /// Only one bomb-pot callback is held at a time. A second request sent before the reply
    /// replaces the first callback, and both the reply and a failure clear the field.
    /// </summary>
    CallbackRequestBombPotInfo requestBombPotInfoCallback;
    /// <summary>
    /// Pending rail-table callback. It is replaced only when a new non-null callback is passed, and
    /// it is cleared after the result runs it or on failure.
    /// </summary>
    CallbackFetchRailTableTicketsResult cb_fetchRailTableTicketsResult;
    /// <summary>
    /// Pending owned-tickets callback. It survives the first reply when usable-game lookups follow,
    /// and is run after the second reply in that case.
    /// </summary>
    CallbackOwnedTicketsResult cb_ownedTicketsResult;
    
    void Awake()
    {
        gamesApiDataSet = this;
    }

    /// <summary>
    /// Chooses the data-set classes from playType. Any playType other than the six handled here
    /// sends nothing. Every query asks for a single row (size 1) with the cache off. The reply
    /// reaches receiveMessage_DataSetResult, whose games/tables branch matches it to a table by
    /// gameNumber.
    /// </summary>
    public void sendMessage_DataSetForGames(int gameNumber, int tableNumber, int entryIndex, string playType)
    {
        if (playType == "Cyclone")
        {
            // Cyclone games are looked up in the zone-sit-and-go class, filtered by gameNumber in
            // the where clause.
            string json = "{\"classes\":[\"games\",\"zone-sit-and-go\"],\"viewport\":{ \"where\":[\"gameNumber\",\""+ gameNumber.ToString() + "\"], \"size\":1,\"buffer\":0},\"useCache\":false}";
            SocketController.socketManager.getDataSetWithString(json);
        }
        else if (playType == "Cash" || playType == "Blitz")
        {
            string json;
            // A negative entryIndex asks for one specific cash table: the classes end with the
            // game number and then the table number, and where is 0.
            // receiveMessage_DataSetResultForGames later reads that table number back from
            // classes[3]. With an entry index, the zone-cash game row is asked for instead.
            if (entryIndex < 0)
            {
                json = "{\"classes\":[\"tables\",\"cash\",\"" + gameNumber.ToString() + "\",\"" + tableNumber.ToString() + "\"],\"viewport\":{ \"where\":0, \"size\":1,\"buffer\":0},\"useCache\":false}";
                SocketController.socketManager.getDataSetWithString(json);
            }
            else
            {
                json = "{\"classes\":[\"games\",\"zone-cash\"],\"viewport\":{ \"where\":[\"gameNumber\",\"" + gameNumber.ToString() + "\"], \"size\":1,\"buffer\":0},\"useCache\":false}";
                SocketController.socketManager.getDataSetWithString(json);
            }
        }
        else if (playType == "SitGo" || playType == "Jackpot")
        {
            // SitGo and Jackpot share one query. The game number appears both as the fourth class
            // and in the where filter.
            string json = "{\"classes\":[\"games\",\"tournament\",\"sit-and-go\", \"" + gameNumber.ToString() + "\"],\"viewport\":{ \"where\":[\"gameNumber\",\"" + gameNumber.ToString() + "\"], \"size\":1,\"buffer\":0},\"useCache\":false}";
            SocketController.socketManager.getDataSetWithString(json);
        }
        else if (playType == "Scheduled")
        {
            // Scheduled tournaments use the same shape as sit-and-go, with scheduled as the third
            // class.
            string json = "{\"classes\":[\"games\",\"tournament\",\"scheduled\", \"" + gameNumber.ToString() + "\"],\"viewport\":{ \"where\":[\"gameNumber\",\"" + gameNumber.ToString() + "\"], \"size\":1,\"buffer\":0},\"useCache\":false}";
            SocketController.socketManager.getDataSetWithString(json);
        }
    }

    /// <summary>
    /// Ignores payload and schedules the statistics refresh with a sec value of 3000. That value is
    /// passed unchanged to WaitForSeconds in runSendDataSetsForStatistics.
    /// </summary>
    public void receiveMessage_Topic(int channel, JSONObject payload = null)
    {
        StartCoroutine(runSendDataSetsForStatistics(channel, 3000));
    }

    /// <summary>
    /// Same refresh as a topic message, but the caller chooses the delay. The value is used as
    /// seconds.
    /// </summary>
    public void sendDataSetsForStatistics(int channel, int sec)
    {
        StartCoroutine(runSendDataSetsForStatistics(channel, sec));
    }

    /// <summary>
    /// The guard runs once, before the wait. It stops outside GameScene, for observers whose
    /// tournamentModel has no randomBountyDistribution (that list is filled by the details
    /// handler), and for cash or rush tables. Nothing is rechecked after the wait, so a table that
    /// changes state during the delay still gets the requests.
    /// </summary>
    IEnumerator runSendDataSetsForStatistics(int channel, int sec)
    {
        if (SceneManager.GetActiveScene().name != "GameScene" || (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isObserved && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().randomBountyDistribution == null) || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "cash" || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "rush")
        {
            yield break;
        }
        yield return new WaitForSeconds(sec);

        // The game row and the game details are requested for every table that passed the guard,
        // whether or not the player is seated.
        sendMessage_DataSetForGamesForStatistics(channel);
        sendMessage_GameDetails(channel);

        // Ranks and prizes are requested only for seated players at scheduled or sit-and-go
        // tables, both with useCache true. Both requests clear prizeArray before sending.
        if (!Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isObserved)
        {
            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "scheduled" || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "sit-and-go")
            {
                sendMessage_Ranks(channel, true);
                sendMessage_Prizes(channel, true);
            }
        }
    }

    /// <summary>
    /// Re-queries the game row for the statistics view. It returns without sending when the view
    /// slot is empty or gameNumber is zero or negative.
    /// </summary>
    public void sendMessage_DataSetForGamesForStatistics(int channel)
    {
        if (Kpoker.kpoker.gView[channel] == null)
        {
            return;
        }

        int gameNumber = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber;
        if (gameNumber <= 0)
        {
            return;
        }

        string json;
        // Blitz satellites are tested first, whatever their category, and use the zone-sit-and-go
        // class. Any category not listed, cash included, falls to the last branch, which asks for
        // the table by game and table number.
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite)
        {
            json = "{\"classes\":[\"games\",\"zone-sit-and-go\"],\"viewport\":{ \"where\":[\"gameNumber\",\"" + gameNumber.ToString() + "\"], \"size\":1,\"buffer\":0},\"useCache\":false}";
        }
        else if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "sit-and-go")
        {
            json = "{\"classes\":[\"games\",\"tournament\",\"sit-and-go\"],\"viewport\":{ \"where\":[\"gameNumber\",\"" + gameNumber.ToString() + "\"], \"size\":1,\"buffer\":0},\"useCache\":false}";
        }
        else if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "scheduled")
        {
            json = "{\"classes\":[\"games\",\"tournament\",\"scheduled\"],\"viewport\":{ \"where\":[\"gameNumber\",\"" + gameNumber.ToString() + "\"], \"size\":1,\"buffer\":0},\"useCache\":false}";
        }
        else if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "rush")
        {
            json = "{\"classes\":[\"games\",\"zone-cash\"],\"viewport\":{ \"where\":[\"gameNumber\",\"" + gameNumber.ToString() + "\"], \"size\":1,\"buffer\":0},\"useCache\":false}";
        }
        else
        {
            json = "{\"classes\":[\"tables\",\"cash\",\"" + gameNumber.ToString() + "\",\"" + Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableNumber.ToString() + "\"],\"viewport\":{ \"where\":[\"gameNumber\",\"" + gameNumber.ToString() + "\"], \"size\":1,\"buffer\":0},\"useCache\":false}";
        }

        // The flag must be set before sending. When the reply reaches
        // receiveMessage_DataSetResultForGames, the flag stops mode and currency from being
        // rewritten, skips the entry and view setup, and is cleared there.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reqGameDataForStatistics = true;

        SocketController.socketManager.getDataSetWithString(json);
    }

    /// <summary>
    /// Skips cash tables, and rush tables unless they are blitz satellites. A gameNumber of 0 still
    /// passes the negative check below.
    /// </summary>
    public void sendMessage_GameDetails(int channel)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "cash" || (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "rush" && !Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite))
        {
            return;
        }

        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber < 0)
        {
            return;
        }

        string category = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category;
        // Blitz satellites are asked for as sit-and-go, so their details reply is handled like any
        // tournament's.
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite)
        {
            category = "sit-and-go";
        }

        string json = "{\"classes\":[\"game-details\",\"tournament\",\"" + category + "\",\"" + Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber.ToString() + "\"],\"viewport\":{ \"where\":0, \"size\":1,\"buffer\":0},\"useCache\":false}";
        SocketController.socketManager.getDataSetWithString(json);
    }

    /// <summary>
    /// Unlike sendMessage_GameDetails, this skips every rush table, blitz satellites included, and
    /// sends the category without remapping it.
    /// </summary>
    public void sendMessage_PrizeStructure(int channel)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "cash" || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "rush")
        {
            return;
        }

        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber < 0)
        {
            return;
        }

        string json = "{\"classes\":[\"prize-structure\",\"tournament\",\"" + Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category + "\",\"" + Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber.ToString() + "\"],\"viewport\":{ \"where\":0, \"size\":1,\"buffer\":0},\"useCache\":false}";
        SocketController.socketManager.getDataSetWithString(json);
    }

    /// <summary>
    /// Has no category filter of its own, and maps blitz satellites to sit-and-go. The large
    /// viewport size asks for all level rows in one reply, which
    /// receiveMessage_DataSetResultForLevels stores whole.
    /// </summary>
    public void sendMessage_Levels(int channel)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber < 0)
        {
            return;
        }

        string category = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite ? "sit-and-go" : Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category;
        string json = "{\"classes\":[\"levels\",\"tournament\",\"" + category + "\",\"" + Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber.ToString() + "\"],\"viewport\":{ \"where\":" + 0 + ", " + "\"size\":" + 50000 + ",\"buffer\":0},\"useCache\":false}";

        SocketController.socketManager.getDataSetWithString(json);
    }

    /// <summary>
    /// Asks for the tournament prize table. The caller picks whether the server cache may be used,
    /// and isUseCache is appended to the JSON text through bool's string conversion.
    /// </summary>
    public void sendMessage_Prizes(int channel, bool isUseCache)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber < 0)
        {
            return;
        }

        string json = "{\"classes\":[\"prizes\",\"tournament\",\"" + Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category + "\",\"" + Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber.ToString() + "\"],\"viewport\":{ \"where\":" + 0 + ", " + "\"size\":" + 50000 + ",\"buffer\":0},\"useCache\":" + isUseCache + "}";
        
        // prizeArray is emptied before sending because receiveMessage_DataSetResultForPrizes only
        // appends place rows to it. Without the clear, every refresh would add a second copy of
        // the places.
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeArray.Clear();

        SocketController.socketManager.getDataSetWithString(json);
    }

    public void sendMessage_Ranks(int channel, bool isUseCache)
    {
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber < 0)
        {
            return;
        }
        
        // Same shape as the prizes query, with ranks as the first class and the full viewport
        // size.
        string json = "{\"classes\":[\"ranks\",\"tournament\",\"" + Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category + "\",\"" + Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber.ToString() + "\"],\"viewport\":{ \"where\":" + 0 + ", " + "\"size\":" + 50000 + ",\"buffer\":0},\"useCache\":" + isUseCache + "}";
        
        // The rank request also empties prizeArray, so prizes must be requested after ranks to
        // have rows again. runSendDataSetsForStatistics keeps that order.
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeArray.Clear();

        SocketController.socketManager.getDataSetWithString(json);
    }

    /// <summary>
    /// Routes a data-set reply by its classes. Order matters: a reply whose classes hold games or
    /// tables goes to the games handler even if it also names another kind. Replies naming none of
    /// the four kinds get no action here. A failure is reported against Kpoker.kpoker.gameChannel,
    /// not the table that asked.
    /// </summary>
    public void receiveMessage_DataSetResult(JSONObject payload)
    {
        if (payload.HasField("failure"))
        {
            GamesApi.gamesApi.receiveMessage_callback_failure(Format.ToString(payload["failure"]), Kpoker.kpoker.gameChannel);
        }
        else
        {
            if (Format.indexOf(payload["classes"], "games") >= 0 || Format.indexOf(payload["classes"], "tables") >= 0)
            {
                receiveMessage_DataSetResultForGames(payload);
            }
            else if (Format.indexOf(payload["classes"], "game-details") >= 0)
            {
                receiveMessage_DataSetResultForGamesDetails(payload);
            }
            else if (Format.indexOf(payload["classes"], "waiting-list") >= 0)
            {
                receiveMessage_DataSetResultForWaitlist(payload);
            }
            else if (Format.indexOf(payload["classes"], "levels") >= 0)
            {
                receiveMessage_DataSetResultForLevels(payload);
            }
        }
    }

    /// <summary>
    /// Walks every element against every joined channel and copies game settings into each matching
    /// table's models. The loops don't stop at a match, so when several channels match, the last
    /// one decides channel. After the walk, one of three exits runs: first-time setup for a matched
    /// game, clearing the statistics flag, or error handling when nothing matched.
    /// </summary>
    void receiveMessage_DataSetResultForGames(JSONObject payload)
    {
        bool isRightGame = false;
        int channel = -1;
        foreach (JSONObject elements in payload["elements"].list)
        {
            for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
            {
                JSONObject json = Kpoker.kpoker.channelList[i];
                // Both game numbers are compared as strings, so a number and its text form match.
                // Elements without gameNumber never match.
                if (elements.HasField("gameNumber") && Format.ToString(elements["gameNumber"]) == Format.ToString(json["gameNumber"]))
                {
                    // With no requested entry (reqEntryIndex below 0), any channel with this
                    // gameNumber matches. Otherwise the channel entry must carry a non-empty
                    // entryIndex equal to the request. For example, reqEntryIndex 2 matches only
                    // the entry whose entryIndex is 2.
                    if (PokerModel.kpokerModel.reqEntryIndex < 0 || (PokerModel.kpokerModel.reqEntryIndex >= 0 && json.HasField("entryIndex") && Format.ToString(json["entryIndex"]) != "" && PokerModel.kpokerModel.reqEntryIndex == Format.ToInt(json["entryIndex"])))
                    {
                        channel = Format.ToInt(json["channel"]);
                        isRightGame = true;

                        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().channel = channel;
                        // channel is stored on the model before broadcasting, and the observer and
                        // invite checks below read that stored value.
                        Kpoker.kpoker.gView[channel].GetComponent<GameView>().broadcastOnChannel(channel);
                        // tableNumber becomes -1 when the element has none. For cash tables, the
                        // classes of the reply can overwrite it later in this method.
                        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableNumber = elements.HasField("tableNumber") ? Format.ToInt(elements["tableNumber"]) : -1;
                        // Observer mode applies only to channel 0 and disables the pad action
                        // buttons there. The global observer flag is left as it is.
                        if (Global.global.isObserved && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().channel == 0)
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isObserved = true;
                            Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().inActivePadActionBtnForObserver();
                        }

                        // The invite flag is consumed: it is reset after being copied to channel
                        // 0, so only one table picks it up.
                        if (Global.global.isInvite && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().channel == 0)
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isInvite = true;
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().inviteWaitTimeout = Global.global.inviteWaitTimeout;
                            Global.global.isInvite = false;
                        }

                        // entryIndex is copied only when a specific entry was requested. Otherwise
                        // the model keeps its previous value.
                        if (PokerModel.kpokerModel.reqEntryIndex >= 0)
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().entryIndex = PokerModel.kpokerModel.reqEntryIndex;
                        }

                        // Maps the server's limit names to the short forms the model uses. A
                        // missing or unrecognised betLimitType leaves limitType as it was.
                        string betLimitType = elements.HasField("betLimitType") ? Format.ToString(elements["betLimitType"]) : "";
                        if (betLimitType == "No Limit")
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType = "no";
                        }
                        else if (betLimitType == "Fixed Limit")
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType = "fixed";
                        }
                        else if (betLimitType == "Pot Limit")
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType = "pot";
                        }
                        else if (betLimitType == "All-in or Fold Limit")
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType = "all-in or fold";
                        }

                        if (elements.HasField("gameType"))
                        {
                            // gameType is lowercased before is7Card reads it below, so this
                            // assignment must stay ahead of that check.
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType = Format.ToString(elements["gameType"]).ToLower();
                        }

                        if (pokerrule.is7Card(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameType))
                        {
                            // Seven-card games get the hidden board-card background used for stud.
                            Kpoker.kpoker.gView[channel].GetComponent<GameView>().boardCardLayer.GetComponent<BoardCardLayer>().setHiddenBoardCardBgForStud();
                        }

                        // title.text is read without a presence check, unlike most fields here.
                        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableTitle = Format.ToString(elements["title"]["text"]);

                        //Seven Rothole game check
                        if (elements.HasField("ratholingExpiryTime") && Format.ToInt(elements["ratholingExpiryTime"]) == 604800)
                        {
                            // Set only when ratholingExpiryTime equals that exact literal. Any
                            // other value, or no field, leaves the flag unchanged.
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isSevenRatholeGame = true;
                        }

                        // Mode and currency are set only on a first-time fetch, not on statistics
                        // refreshes. RealToReal gives real money in USD with the global cash
                        // balance; any other value gives fun mode with play money.
                        if (elements.HasField("buyInToPayout") && !Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reqGameDataForStatistics)
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode = Format.ToString(elements["buyInToPayout"]) == "RealToReal" ? "real" : "fun";
                            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode == "real")
                            {
                                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currencyType = "USD";
                                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().userAmount = Global.global.cashAmount;
                            }
                            else
                            {
                                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currencyType = "PLAY";
                                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().userAmount = Global.global.playMoney;
                            }
                        }
                        // Each of these numeric settings is copied only when present, so missing
                        // fields keep their earlier values.
                        if (elements.HasField("level"))
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().level = Format.ToInt(elements["level"]);
                        }
                        if (elements.HasField("smallBlind"))
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sblindAmount = Format.ToInt(elements["smallBlind"]);
                        }
                        if (elements.HasField("bigBlind"))
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bblindAmount = Format.ToInt(elements["bigBlind"]);
                        }
                        if (elements.HasField("minStakes"))
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().minStakes = Format.ToInt(elements["minStakes"]);
                        }
                        if (elements.HasField("maxStakes"))
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().maxStakes = Format.ToInt(elements["maxStakes"]);
                        }
                        if (elements.HasField("buyInMethods"))
                        {
                            // The Origin fields receive the same values as buyIn and buyInFee, and
                            // missing parts default to 0. methods becomes null when absent.
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyIn = elements.HasField("buyInMethods") && elements["buyInMethods"].HasField("buyIn") ? Format.ToLong(elements["buyInMethods"]["buyIn"]) : 0;
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInFee = elements.HasField("buyInMethods") && elements["buyInMethods"].HasField("buyInFee") ? Format.ToLong(elements["buyInMethods"]["buyInFee"]) : 0;
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInOrigin = elements.HasField("buyInMethods") && elements["buyInMethods"].HasField("buyIn") ? Format.ToLong(elements["buyInMethods"]["buyIn"]) : 0;
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInFeeOrigin = elements.HasField("buyInMethods") && elements["buyInMethods"].HasField("buyInFee") ? Format.ToLong(elements["buyInMethods"]["buyInFee"]) : 0;
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInMethodsForDataSet = elements.HasField("buyInMethods") && elements["buyInMethods"].HasField("methods") ? elements["buyInMethods"]["methods"] : null;

                            //changing cash balance
                            if (Format.ToString(elements["buyInMethods"]["type"]) == "CashBuyInMethods")
                            {
                                // Only CashBuyInMethods supplies the display min and max, and both
                                // are read as longs.
                                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().originDisplayMin = Format.ToLong(elements["buyInMethods"]["min"]);
                                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().originDisplayMax = Format.ToLong(elements["buyInMethods"]["max"]);
                            }
                        }
                        // The four display-group tests in this chain are exclusive. A Lottery
                        // group marks a jackpot and reuses the buy-in as the rebuy amounts, which
                        // the details handler later divides the jackpot prize by. When Lottery
                        // matches, the Zone and TimeBased tests are not made.
                        if (elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "Lottery") >= 0)
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot = true;
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyIn = elements["buyInMethods"].HasField("buyIn") ? Format.ToInt(elements["buyInMethods"]["buyIn"]) : 0;
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyInFee = elements["buyInMethods"].HasField("buyInFee") ? Format.ToInt(elements["buyInMethods"]["buyInFee"]) : 0;
                        }
                        else if (elements.HasField("playType") && Format.ToString(elements["playType"]) == "SitGo" && elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "Zone") >= 0){
                            // SitGo in a Zone group is a blitz satellite. It is priced in
                            // tournament currency, and later code treats it like a tournament.
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite = true;
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currencyType = "TOURN";
                        }
                        else if (elements.HasField("playType") && Format.ToString(elements["playType"]) != "SitGo" && elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "Zone") >= 0){
                            // Blitz Poker
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableTitle = "Blitz Poker";
                            // A Zone group with any other playType gets a fixed title and Normal
                            // speed. A betSpeedType field later in this pass replaces that speed.
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().betSpeedType = "Normal";
                        }
                        else if (elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "TimeBased") >= 0)
                        {
                            // Time-based play is recognised only when none of the earlier groups
                            // matched.
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isTimeBasedPlayOption = true;
                        }

                        if (elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "RunItMore") >= 0)
                        {
                            // Each flag from here on is tested on its own and is only ever set to
                            // true by this handler. A later reply without the group does not clear
                            // a flag set earlier.
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isRunItMore = true;
                        }

                        if (elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "RepetitiveDealMaking") >= 0)
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isDealMaking = true;
                        }

                        if (elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "SyncBreak") >= 0)
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isSyncBreak = true;
                        }

                        if (elements.HasField("bombPotMultiplier"))
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isBombPotGame = true;
                        }

                        if (elements.HasField("passwordProtected"))
                        {
                            // Unlike the display-group flags, isPrivate follows the field's value
                            // both ways.
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isPrivate = Format.ToBool(elements["passwordProtected"]);
                        }

                        if (elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "MultiDay") >= 0)
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isMultiDay = true;
                        }

                        if (elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "CashBack") >= 0)
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isCashBack = true;
                        }

                        if (elements.HasField("prizePool") && elements["prizePool"].HasField("value"))
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizePoolByGameDataSet = Format.ToLong(elements["prizePool"]["value"]);
                        }

                        if (elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "HeadsUp") >= 0 && Format.indexOf(elements["displayGroup"], "SingleTable") >= 0)
                        {
                            // Heads-up needs both HeadsUp and SingleTable in the group list.
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isHeadsUp = true;
                        }

                        if (elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "FreeBuy") >= 0)
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isFreeBuy = true;
                        }

                        if (elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "Private") >= 0)
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isPrivateTony = true;
                        }

                        if (elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "ProgressiveKnockout") >= 0)
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isPKO = true;
                        }

                        if (elements.HasField("registrationState") && elements.HasField("state"))
                        {
                            if (Format.ToString(elements["registrationState"]) == "Registering" && Format.ToString(elements["state"]) == "Running")
                            {
                                // isLR changes only when both fields are present. It is true only
                                // for the Registering plus Running pair and false for any other
                                // pair.
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isLR = true;
                            }
                            else
                            {
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isLR = false;
                            }
                        }

                        if (elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "OnDemand") >= 0)
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isOndemand = true;
                        }

                        if (elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "RandomBounty") >= 0)
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isMysteryBounty = true;
                        }

                        if (elements.HasField("satelliteNumber"))
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isSatellite = true;
                        }

                        if (elements.HasField("bountyEnable"))
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().bountyEnable = Format.ToBool(elements["bountyEnable"]);
                        }

                        if (elements.HasField("rebuyEnable"))
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyEnable = Format.ToBool(elements["rebuyEnable"]);
                        }

                        if (elements.HasField("addonEnable"))
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonEnable = Format.ToBool(elements["addonEnable"]);
                        }

                        if (elements.HasField("registeredPlayers"))
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().registeredPlayers = Format.ToInt(elements["registeredPlayers"]);
                        }

                        if (elements.HasField("maxRegistrationPlayers"))
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().maxRegistrationPlayers = Format.ToInt(elements["maxRegistrationPlayers"]);
                        }

                        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isObserved == false && elements.HasField("displayGroup") && Format.indexOf(elements["displayGroup"], "AdvancePayout") >= 0 && !Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isTimeBasedPlayOption && !Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite)
                        {
                            // Depends on isTimeBasedPlayOption and isBlitzSatellite, which are set
                            // earlier in this same pass, and on the observer state set above.
                            // Moving this test above those assignments would change its result.
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isATM = true;
                        }

                        if (elements.HasField("betSpeedType"))
                        {
                            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().betSpeedType = Format.ToString(elements["betSpeedType"]);
                            // The timer update reads the new betSpeedType, so it has to follow the
                            // assignment.
                            CtrUI.ctrUI.updateTimeToShowTimerBySpeedType(channel);
                        }
                        
                        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isLowerSatellite = elements.HasField("upperTournamentNumber");
                        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isSatellite = elements.HasField("satelliteNumber");
                    }
                }
            }
        }

        // First-time setup runs only when a game matched and this was not a statistics refresh.
        if (isRightGame && channel >= 0 && !Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reqGameDataForStatistics)
        {
            // The category comes from the request classes echoed in the reply: tournament kinds
            // are checked first, then both zone classes map to rush, then cash.
            if (Format.indexOf(payload["classes"], "sit-and-go") >= 0)
            {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category = "sit-and-go";
            }
            else if (Format.indexOf(payload["classes"], "scheduled") >= 0)
            {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category = "scheduled";
            }
            else if (Format.indexOf(payload["classes"], "zone-cash") >= 0)
            {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category = "rush";
            }
            else if (Format.indexOf(payload["classes"], "zone-sit-and-go") >= 0)
            {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category = "rush";
            }
            else if (Format.indexOf(payload["classes"], "cash") >= 0)
            {
                if (payload["classes"].Count >= 4)
                {
                    // The table number is taken from classes[3], which the games query for a
                    // specific cash table puts there.
                    Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableNumber = Format.ToInt(payload["classes"][3]);
                }

                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category = "cash";
            }

            if (Global.global.isNextPahseAccount() && pokerrule.isAllinOrFold(channel))
            {
                // The all-in-or-fold button is set only for accounts passing isNextPahseAccount
                // and for tables pokerrule.isAllinOrFold accepts.
                CtrUI.ctrUI.setAOFLButton(channel);
            }

            // Tournaments and blitz satellites don't enter here. They switch to tournament
            // currency, drop the table number, request details, prize structure and levels, and
            // turn the wait list off. Entry happens when the details reply arrives, so
            // reqEntryIndex is kept for that handler.
            if (pokerrule.isTournament(channel) || Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite)
            {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currencyType = "TOURN";
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableNumber = -1;
                sendMessage_GameDetails(channel);
                sendMessage_PrizeStructure(channel);
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setViewForTournament();
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setViewForTournament();
                setScheduleWaitList(channel, false);
                sendMessage_Levels(channel);
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().donModel.SetField("status", "No");
            }
            else
            {
                // Non-tournament tables enter at once, and the requested entry index is consumed.
                GamesApiConnect.gamesApiConnect.enterGame(channel, PokerModel.kpokerModel.reqEntryIndex);
                PokerModel.kpokerModel.reqEntryIndex = -1;                
            }
            
            // Balance and status are refreshed on both paths. The return then skips the reset at
            // the end, which is why the cash path resets reqEntryIndex itself.
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().updatePlayerBalance();
            Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setStatus();
            return;
        }
        else if (channel >= 0 && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reqGameDataForStatistics)
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reqGameDataForStatistics = false;
            return;
        }
        else
        {
            // Nothing matched the reply. What happens next depends on whether the player is in any
            // game.
            if (!isRightGame)
            {
                // 정보없음 처리
                // 옵저버 바로대기로 와서 즉시 갱신이 필요할 때에 발생 할 수 있음
                if (channel >= 0 && Kpoker.kpoker.gView[channel] != null)
                {
                    string message = Format.ToString(Global.global.langCommonMessage["GC-error-network"]);
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message, CommonUiPopup.popupViewType.OneButton, () =>
                    {

                    });
                }
                else if (Kpoker.kpoker.registeredGames.Count > 0 || Kpoker.kpoker.channelList.Count > 0)
                {
                    // 참여 중인 게임이 있을때의 네트워크 처리
                    string errorMessage = Format.ToString(Global.global.langCommonMessage["GC-error-network"]);
                    // With registered games or open channels, only the first view whose model
                    // channel is negative is left, without further prompts.
                    for (int i=0; i<Kpoker.kpoker.gView.Length; i++)
                    {
                        if (Kpoker.kpoker.gView[i] != null && Kpoker.kpoker.gView[i].GetComponent<gameModel>().channel < 0)
                        {
                            CtrUI.ctrUI.leaveChannel(i, false);
                            break;
                        }
                    }
                }
                else
                {
                    // 참여 중인 게임이 없을 때 
                    // sendMessage_DataSetForGames로 올던 요청 DataSetResult가 올 때, 조회 시에 정보없음 내려오는 건 발생하지 않아야 한다. 
                    // Crash나 오류가 발생했을 때 쌓인 로그가 있는지 파악. 
                    CtrLog.ctr.requestErrorLogToServer(0, -117, "");
                    
                    // With no games at all, an error log request is sent, and a network error
                    // popup opens on the current gameChannel view.
                    string message = Format.ToString(Global.global.langCommonMessage["GC-error-network"]);
                    Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message, CommonUiPopup.popupViewType.OneButton, () =>
                    {

                    });
                }
                
            }
        }

        // Reached only after the no-match path. It discards the requested entry so a later reply
        // cannot enter with a stale index.
        PokerModel.kpokerModel.reqEntryIndex = -1;
    }

    /// <summary>
    /// Copies tournament details into every joined channel with the same gameNumber. Only
    /// tournaments and blitz satellites are handled. The first reply for a channel also enters the
    /// game, and reqDetailForStatistics marks that so later detail refreshes only update data.
    /// </summary>
    void receiveMessage_DataSetResultForGamesDetails(JSONObject payload)
    {
        foreach (JSONObject elements in payload["elements"].list)
        {
            for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
            {
                JSONObject json = Kpoker.kpoker.channelList[i];
                int channel = Format.ToInt(json["channel"]);
                if (elements.HasField("gameNumber"))
                {
                    // The channel side is converted to int and back to text before comparing, so a
                    // number stored as text still matches.
                    if (Format.ToString(elements["gameNumber"]) == Format.ToInt(json["gameNumber"]).ToString())
                    {
                        if (pokerrule.isTournament(channel) || Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite)
                        {
                            if (elements.HasField("rebuyOption"))
                            {
                                JSONObject rebuyOption = elements["rebuyOption"];
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isRebuyOption = true;
                                // Rebuy settings default to 0 when missing, except the buy-in
                                // multiple, which defaults to 1.
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().eligibleChip = rebuyOption.HasField("eligibleChip") ? Format.ToLong(rebuyOption["eligibleChip"]) : 0;
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().chipToCharge = rebuyOption.HasField("chipToCharge") ? Format.ToLong(rebuyOption["chipToCharge"]) : 0;
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyIn = rebuyOption.HasField("buyInMethods") && rebuyOption["buyInMethods"].HasField("buyIn") ? Format.ToInt(rebuyOption["buyInMethods"]["buyIn"]) : 0;
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyInFee = rebuyOption.HasField("buyInMethods") && rebuyOption["buyInMethods"].HasField("buyInFee") ? Format.ToInt(rebuyOption["buyInMethods"]["buyInFee"]) : 0;
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().maxBuyInMultipleForRebuy = rebuyOption.HasField("buyInMethods") && rebuyOption["buyInMethods"].HasField("maxBuyInMultiple") ? Format.ToInt(rebuyOption["buyInMethods"]["maxBuyInMultiple"]) : 1;
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyAllowedCount = rebuyOption.HasField("allowedCount") ? Format.ToInt(rebuyOption["allowedCount"]) : 0;
                                // allowedLevel is an array, and its element at index 1 becomes the
                                // allowed level.
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyAllowedLevel = rebuyOption.HasField("allowedLevel") ? Format.ToInt(rebuyOption["allowedLevel"][1]) : 0;
                            }

                            if (elements.HasField("addonOption"))
                            {
                                JSONObject addonOption = elements["addonOption"];
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isAddonOption = true;
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonAllowedCount = addonOption.HasField("allowedCount") ? Format.ToInt(addonOption["allowedCount"]) : 0;
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonAmount = addonOption.HasField("buyInMethods") && addonOption["buyInMethods"].HasField("buyIn") ? Format.ToInt(addonOption["buyInMethods"]["buyIn"]) : 0;
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonFee = addonOption.HasField("buyInMethods") && addonOption["buyInMethods"].HasField("buyInFee") ? Format.ToInt(addonOption["buyInMethods"]["buyInFee"]) : 0;
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().maxBuyInMultipleForAddon = addonOption.HasField("buyInMethods") && addonOption["buyInMethods"].HasField("maxBuyInMultiple") ? Format.ToInt(addonOption["buyInMethods"]["maxBuyInMultiple"]) : 1;
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonChipToCharge = addonOption.HasField("chipToCharge") ? Format.ToInt(addonOption["chipToCharge"]) : 0;
                                // Add-on settings mirror the rebuy ones: 0 defaults, and 1 for the
                                // multiple.
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonAllowedLevel = addonOption.HasField("allowedLevel") ? Format.ToInt(addonOption["allowedLevel"][1]) : 0;
                            }

                            // This must run after both option blocks. A frozen prize pool forces
                            // both allowed levels back to 0 even when the reply carried them.
                            if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isFrozenPrizePool)
                            {
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyAllowedLevel = 0;
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonAllowedLevel = 0;
                            }

                            if (elements.HasField("smallestStack"))
                            {
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().smallestStack = Format.ToLong(elements["smallestStack"]);
                            }

                            if (elements.HasField("averageStack"))
                            {
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().averageStack = Format.ToLong(elements["averageStack"]);
                            }

                            if (elements.HasField("largestStack"))
                            {
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().largestStack = Format.ToLong(elements["largestStack"]);
                            }

                            if (elements.HasField("prizePool") && elements["prizePool"].HasField("value"))
                            {
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizePool = Format.ToLong(elements["prizePool"]["value"]);
                            }

                            if (elements.HasField("flightPrize") && elements["flightPrize"].HasField("value"))
                            {
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().flightPrize = Format.ToLong(elements["flightPrize"]["value"]);
                            }

                            if (elements.HasField("maxReEntryCount"))
                            {
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().maxReEntryCount = Format.ToInt(elements["maxReEntryCount"]);
                            }

                            if (elements.HasField("lateRegistrableLevel"))
                            {
                                // The late-registration level is kept as raw JSON for other code
                                // to read.
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().lateRegistrableLevel = elements["lateRegistrableLevel"];
                            }

                            if (elements.HasField("startChip"))
                            {
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().startChip = Format.ToLong(elements["startChip"]);
                            }

                            if (elements.HasField("zonePrizeChip"))
                            {
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().zonePrizeChip = Format.ToLong(elements["zonePrizeChip"]);
                            }

                            if (elements.HasField("zonePrizeItem"))
                            {
                                // zonePrizeItem is also stored as raw JSON rather than converted.
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().zonePrizeItem = elements["zonePrizeItem"];
                            }

                            if (elements.HasField("bountyPool"))
                            {
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().bountyPool = Format.ToLong(elements["bountyPool"]);
                            }

                            if (elements.HasField("randomBountyDistribution"))
                            {
                                // The list is rebuilt on every reply that carries it. Each entry
                                // is the payload object itself, given an added displayBounty text
                                // formatted by CentFixFormat.
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().randomBountyDistribution = new List<JSONObject>();
                                for (int j = 0; j < elements["randomBountyDistribution"].Count; j++)
                                {
                                    elements["randomBountyDistribution"][j].AddField("displayBounty", Format.CentFixFormat(Format.ToLong(elements["randomBountyDistribution"][j]["bounty"]), true));
                                    Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().randomBountyDistribution.Add(elements["randomBountyDistribution"][j]);
                                }

                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().randomBountyDistribution.Sort(
                                    delegate (JSONObject pair1, JSONObject pair2)
                                    {
                                        // Multiplying the comparison by -1 sorts by bounty from
                                        // largest to smallest. For example, bounties 5, 20 and 10
                                        // end up as 20, 10, 5.
                                        return Format.ToInt(pair1["bounty"]).CompareTo(Format.ToInt(pair2["bounty"])) * -1;
                                    }
                                );

                                // The snapshot update runs after sorting, so it sees the largest
                                // bounty first.
                                CtrUI.ctrUI.updateBountyPublishSnapshot(channel);
                            }

                            if (elements.HasField("timeBasedPlayOption"))
                            {
                                JSONObject timeBasedPlayOption = elements["timeBasedPlayOption"];
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().timeBasedPlayOptionObj = timeBasedPlayOption;

                                if (timeBasedPlayOption.HasField("isChipsInDecimals"))
                                {
                                    Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isChipsInDecimals = Format.ToBool(timeBasedPlayOption["isChipsInDecimals"]);
                                }
                            }

                            // The multiplier list is cleared on every reply and refilled only for
                            // jackpots.
                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().multiplier.Clear();
                            if (elements.HasField("prizePool") && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot == true)
                            {
                                int prizePool = Format.ToInt(elements["prizePool"]["value"]);
                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotPrize = prizePool;
                                // The jackpot prize divided by the rebuy amount picks the lottery
                                // tier. For example, a prize pool of 2000 with rebuyIn 100 gives
                                // 20, and only a lottery whose multiplier works out to 20 is
                                // taken.
                                int reBuyOrigin = (int)(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotPrize / Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyIn);
                                if (elements.HasField("lotteries"))
                                {
                                    for (int i2 = 0; i2 < elements["lotteries"].Count; i2++)
                                    {
                                        // Multipliers are fractions written as text. Whitespace is
                                        // removed, the text is split on '/', and the two parts are
                                        // divided as integers, so "7 / 2" gives 3.
                                        string[] frac = Regex.Replace(Format.ToString(elements["lotteries"][i2]["multiplier"]), @"\s", "").Split('/');
                                        int result = int.Parse(frac[0]) / int.Parse(frac[1]);
                                        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().multiplier.Add(result);
                                        if (result == reBuyOrigin)
                                        {
                                            // The primary rates of the matching tier are kept.
                                            // Secondary rates, when present, are added too and
                                            // mark a deal-making jackpot.
                                            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealPrize.Add(elements["lotteries"][i2]["primaryPrizeOption"]["rates"]);
                                            if (elements["lotteries"][i2].HasField("secondaryPrizeOption"))
                                            {
                                                //Deal Making Jackpot Case
                                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealMaking = true;
                                                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealPrize.Add(elements["lotteries"][i2]["secondaryPrizeOption"]["rates"]);
                                            }
                                        }
                                    }
                                }
                            }

                            List<double> tempList = new List<double>();
                            double decimalNumber = 0;

                            int result1 = 0;
                            int result2 = 0;
                            int result3 = 0;
                            // Tests each kept rate set for an even three-way split. Only sets with
                            // places 1, 2 and 3 are checked.
                            for (int i2 = 0; i2 < Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealPrize.Count; i2++)
                            {
                                tempList = new List<double>();
                                decimalNumber = 0;

                                if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealPrize[i2].HasField("1") && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealPrize[i2].HasField("2") && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealPrize[i2].HasField("3"))
                                {
                                    string[] frac = Regex.Replace(Format.ToString(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealPrize[i2]["1"]), @"\s", "").Split('/');
                                    float result = (float)int.Parse(frac[0]) / int.Parse(frac[1]);
                                    tempList.Add(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotPrize * result);
                                    frac = Regex.Replace(Format.ToString(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealPrize[i2]["2"]), @"\s", "").Split('/');
                                    result = (float)int.Parse(frac[0]) / int.Parse(frac[1]);
                                    tempList.Add(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotPrize * result);
                                    frac = Regex.Replace(Format.ToString(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotDealPrize[i2]["3"]), @"\s", "").Split('/');
                                    result = (float)int.Parse(frac[0]) / int.Parse(frac[1]);
                                    tempList.Add(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().jackpotPrize * result);

                                    for (int j = 0; j < tempList.Count; j++)
                                    {
                                        // The fractional parts of the three shares are summed and
                                        // later added to the first share, so the truncated cents
                                        // are not lost.
                                        decimalNumber += tempList[j] - Math.Truncate(tempList[j]);
                                    }

                                    result1 = (int)tempList[0] + (int)decimalNumber;
                                    result2 = (int)tempList[1];
                                    result3 = (int)tempList[2];

                                    // The game is a split when the three whole shares are equal.
                                    // For example, rates of 1/3 each on a prize of 300 give about
                                    // 100 per place, which is a split. Rates of 1/2, 1/4 and 1/4
                                    // on 400 give 200, 100 and 100, which is not.
                                    if (result1 == result2 && result1 == result3)
                                    {
                                        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isSplitGame = true;
                                    }
                                }
                            }


                            // Only the first details reply for a channel enters the game. The flag
                            // set afterwards keeps later refreshes from entering again.
                            if (!Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reqDetailForStatistics)
                            {
                                if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite)
                                {
                                    // Blitz satellites consume the requested entry index here.
                                    // Other tournaments pass it on without resetting it.
                                    GamesApiConnect.gamesApiConnect.enterGame(channel, PokerModel.kpokerModel.reqEntryIndex);
                                    PokerModel.kpokerModel.reqEntryIndex = -1;
                                }
                                else
                                {
                                    GamesApiConnect.gamesApiConnect.enterGame(channel, PokerModel.kpokerModel.reqEntryIndex);
                                }
                                
                                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reqDetailForStatistics = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the bound game and its title from the prize structure for tournament channels with the
    /// matching gameNumber. Missing parts leave the previous values.
    /// </summary>
    public void receiveMessage_DataSetResultForPrizeStructure(JSONObject payload)
    {
        foreach (JSONObject elements in payload["elements"].list)
        {
            for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
            {
                JSONObject json = Kpoker.kpoker.channelList[i];
                int channel = Format.ToInt(json["channel"]);
                if (elements.HasField("gameNumber"))
                {
                    if (Format.ToString(elements["gameNumber"]) == Format.ToInt(json["gameNumber"]).ToString())
                    {
                        if (pokerrule.isTournament(channel))
                        {
                            if (elements.HasField("prizeStructure"))
                            {
                                JSONObject prizeStructure = elements["prizeStructure"];
                                if (prizeStructure.HasField("prize"))
                                {
                                    JSONObject prize = prizeStructure["prize"];
                                    if (prize["value"].HasField("boundedGameTitle"))
                                    {
                                        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().boundedGameTitle = Format.ToString(prize["value"]["boundedGameTitle"]["text"]);
                                    }

                                    if (prize["value"].HasField("boundedGame"))
                                    {
                                        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().boundedGame = Format.ToInt(prize["value"]["boundedGame"]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores a levels reply for the table whose gameNumber equals classes[3], the position
    /// sendMessage_Levels puts it in. If several channels match, the last wins. Without a match,
    /// nothing changes.
    /// </summary>
    public void receiveMessage_DataSetResultForLevels(JSONObject payload)
    {
        int channel = -1;

        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            JSONObject json = Kpoker.kpoker.channelList[i];
            if (Format.ToString(payload["classes"][3]) == Format.ToInt(json["gameNumber"]).ToString())
            {
                channel = Format.ToInt(Kpoker.kpoker.channelList[i]["channel"]);
            }
        }

        if (channel == -1)
        {
            return;
        }

        // The level list is replaced, not merged, so each reply holds the full schedule.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().levelArray.Clear();

        foreach (JSONObject elements in payload["elements"].list)
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().levelArray.Add(elements);
        }

        // Amounts are redrawn only when the first table state has arrived and the current
        // gameChannel is above 0 with a view.
        if (PokerModel.kpokerModel.isGetGlobalFirstTableState)
        {
            if (Kpoker.kpoker.gameChannel > 0 && Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel] != null)
            {
                CtrUI.ctrUI.setAllAmountWithShowChipsModel(Kpoker.kpoker.gameChannel);
            }
        }
    }

    /// <summary>
    /// Expands a prizes reply into one prizeArray row per finishing place. It then derives
    /// bubbleCash and seatsPaid for ticket tournaments and refreshes the final-table UI. prizeArray
    /// is emptied only by sendMessage_Prizes and sendMessage_Ranks, so it relies on one of them
    /// running before each reply.
    /// </summary>
    public void receiveMessage_DataSetResultForPrizes(JSONObject payload)
    {
        int channel = -1;

        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            JSONObject json = Kpoker.kpoker.channelList[i];
            if (Format.ToString(payload["classes"][3]) == Format.ToInt(json["gameNumber"]).ToString())
            {
                channel = Format.ToInt(Kpoker.kpoker.channelList[i]["channel"]);
            }
        }

        if (channel == -1)
        {
            return;
        }

        // The stored list and the payload go to Ws_common.dataSetOriginListItem, and its return
        // value becomes the new stored list, so the rows below come from that merged list.
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeDataSet = Ws_common.wscommon.dataSetOriginListItem(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeDataSet, payload);

        List<JSONObject> rows = new List<JSONObject>();
        for (int i = 0; i < Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeDataSet.Count; i++)
        {
            rows.Add(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeDataSet[i]);
        }

        bool hasTicketPrizes = false;
        for (int i = 0; i < rows.Count; i++)
        {
            JSONObject prizeRow = rows[i];
            // places is text of the form "from - to". For example, "4 - 6" splits into 4 and 6.
            // int.Parse expects both parts to be present and numeric.
            string[] toFrom = Format.ToString(prizeRow["places"]).Split(new string[] { " - " }, StringSplitOptions.None);
            int from = int.Parse(toFrom[0]);
            int to = int.Parse(toFrom[1]);

            for (int j = 0; j < prizeRow["prizes"].Count; j++)
            {
                if (Format.ToString(prizeRow["prizes"][j]["type"]) == "Ticket")
                {
                    hasTicketPrizes = true;
                }
            }

            // Each place in the range gets its own row that shares the range's prizes object. For
            // example, "4 - 6" adds rows for places 4, 5 and 6.
            for (int j = from; j <= to; j++)
            {
                JSONObject newPrizeItem = new JSONObject();
                newPrizeItem.AddField("place", j);
                newPrizeItem.AddField("prizes", prizeRow["prizes"]);
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeArray.Add(newPrizeItem);
            }
        }

        int availableSeats = 0;
        // When any row pays a ticket, places are walked in order. Leading ticket places are
        // counted as seats until the first place whose first prize is Cash, and that amount
        // becomes bubbleCash. For example, places 1 to 5 paying tickets and place 6 paying 100
        // cash give seatsPaid 5 and bubbleCash 100.
        if (hasTicketPrizes)
        {
            for (int i = 0; i < Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeArray.Count; i++)
            {
                if (Format.ToString(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeArray[i]["prizes"][0]["type"]) == "Cash")
                {
                    Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().bubbleCash = Format.ToLong(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeArray[i]["prizes"][0]["value"]);
                    break;
                }
                else if (Format.ToString(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeArray[i]["prizes"][0]["type"]) == "Ticket")
                {
                    availableSeats++;
                }
            }
        }

        // seatsPaid is written only when at least one ticket seat was counted. Otherwise it keeps
        // its earlier value.
        if (availableSeats > 0)
        {
            Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().seatsPaid = availableSeats;
        }

        CtrUI.ctrUI.setFinalTable(channel);
        CtrUI.ctrUI.checkItmFinalTable(channel);
        CtrUI.ctrUI.checkSyncBreakFinalTable(channel);
    }


    /// <summary>
    /// Builds the rank summary for the table whose gameNumber equals classes[3]. It counts players
    /// and ranked players, sums cash prizes into totalPrize, and works out the user's own ranking
    /// from the server rank or from stack order.
    /// </summary>
    public void receiveMessage_DataSetResultForRanks(JSONObject payload)
    {
        int channel = -1;

        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            JSONObject json = Kpoker.kpoker.channelList[i];
            if (Format.ToString(payload["classes"][3]) == Format.ToInt(json["gameNumber"]).ToString())
            {
                channel = Format.ToInt(Kpoker.kpoker.channelList[i]["channel"]);
            }
        }

        if (channel == -1)
        {
            return;
        }

        int total = 0;
        int ranked = 0;
        int myRanking = -1;
        long prevChip = -1;
        bool prevChipEqualsToCurrentChip = true;
        JSONObject chipLeader = null;
        
        // As with prizes, the merged list returned by dataSetOriginListItem replaces the stored
        // rank list before it is read.
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rankDataSet = Ws_common.wscommon.dataSetOriginListItem(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rankDataSet, payload);

        Dictionary<string, JSONObject> dict = new Dictionary<string, JSONObject>();
        int idxTmp = 0;
        for (int i = 0; i < Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rankDataSet.Count; i++)
        {
            JSONObject pair1 = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rankDataSet[i];
            // Each key joins the chip text, padded by Common.pad, with the row's index. Two rows
            // with equal chips therefore get distinct keys, and Dictionary.Add does not fail on
            // duplicates.
            string valueStr = (Common.pad(Format.ToString(pair1["chip"]), 20, '0') + "-" + Common.pad(idxTmp.ToString(), 10, '0'));
            dict.Add(valueStr, pair1);
            idxTmp++;
        }
        var sortChipName = dict.Keys.ToList();
        // The keys are sorted as strings. The walk below visits rows in that order, and the
        // unranked position calculation depends on it.
        sortChipName.Sort();
 
        idxTmp = 0;
        // totalPrize is reset before summing, so repeated replies do not accumulate.
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().totalPrize = 0;
        foreach (string i in sortChipName)
        {
            JSONObject pair1 = dict[i];

            if (pair1.HasField("rank"))
            {
                ranked++;
            }

            string externalName = Format.ToString(Global.global.profile["externalName"]);
            // The user's row is found by comparing the name with the profile's externalName. Only
            // the first match in sort order counts.
            if (Format.ToString(pair1["name"]) == externalName && myRanking < 0)
            {
                if (pair1.HasField("rank"))
                {
                    myRanking = Format.ToInt(pair1["rank"]);
                }
                else
                {
                    // Rows without a server rank are ranked by their position in the sorted walk.
                    // That position is 1-based and counts from the last sorted key, so the largest stack is 1.
                    myRanking = sortChipName.Count - idxTmp;
                }
            }
            
            // Once any two neighbouring rows differ in chips, the flag stays false for the rest of
            // the walk.
            if (prevChip >= 0 && Format.ToLong(pair1["chip"]) != prevChip)
            {
                prevChipEqualsToCurrentChip = false;
            }

            if (chipLeader == null)
            {
                chipLeader = pair1;
            }
            else if (Format.ToLong(chipLeader["chip"]) < Format.ToLong(pair1["chip"]))
            {
                chipLeader = pair1;
            }

            prevChip = Format.ToLong(pair1["chip"]);

            total++;
            
            // The first prize counts toward totalPrize only when it is Cash. A second prize is
            // added only when the first was Cash and the second is Cash too.
            if (pair1.HasField("prizes") && pair1["prizes"].Count > 0 && Format.ToString(pair1["prizes"][0]["type"]) == "Cash")
            {
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().totalPrize += Format.ToLong(pair1["prizes"][0]["value"]);

                if (pair1["prizes"].Count > 1 && Format.ToString(pair1["prizes"][1]["type"]) == "Cash")
                {
                    Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().totalPrize += Format.ToLong(pair1["prizes"][1]["value"]);
                }
            }

            idxTmp++;
        }
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rankedPlayers = ranked;

        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().totalPlayers = total;
        // When every stack is equal, ranking is forced to 1. This also happens with a single row
        // or an empty list, where the flag never turns false.
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().myRanking = prevChipEqualsToCurrentChip ? 1 : myRanking; /* 칩이 모두 동일할 경우의 난수처리 */
    }

    /// <summary>
    /// Finds the user's place in a wait-list reply and switches the table's wait-list button to
    /// match.
    /// </summary>
    void receiveMessage_DataSetResultForWaitlist(JSONObject payload)
    {
        int myPosition = 0;
        int totalPosition = 0;
        int channel = Kpoker.kpoker.gameChannel;

        for (int i = 0; i < payload["elements"].Count; i++)
        {
            // Element keys are zero-based positions, so a user found under key 2 is shown as
            // third, with isWaitNumber 3.
            int position = int.Parse(payload["elements"].keys[i]);
            if (Format.ToString(payload["elements"].list[i]["id"]) == Format.ToString(Global.global.profile["externalId"]))
            {
                myPosition = position + 1;
            }
            totalPosition++;
        }

        for (int i = 0; i < Kpoker.kpoker.channelList.Count; i++)
        {
            // The channel defaults to gameChannel and is replaced by any joined channel whose
            // gameNumber appears in the reply's classes. The last match wins.
            if (Format.indexOf(payload["classes"], Format.ToString(Kpoker.kpoker.channelList[i]["gameNumber"])) >= 0)
            {
                channel = Format.ToInt(Kpoker.kpoker.channelList[i]["channel"]);
            }
        }

        if (myPosition > 0)
        {
            // A found position shows the leave button. Otherwise the number is reset to -1 and the
            // join button is shown.
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isWaitNumber = myPosition;
            CtrUI.ctrUI.OnlLaveWaitlistButton(channel);
        }
        else
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isWaitNumber = -1;
            CtrUI.ctrUI.OnWaitlistButton(channel);
        }
    }

    /// <summary>
    /// Does nothing for accounts that fail isNextPahseAccount.
    /// </summary>
    public void setScheduleWaitList(int channel, bool isOn)
    {
        if (!Global.global.isNextPahseAccount())
        {
            return;
        }

        // Turning on happens only when the list is not already on. It sends the first query and
        // starts the model's delayed schedule, which repeats the query.
        if (isOn && !Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isWaitListOn)
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isWaitListOn = true;
            sendMessage_DataSetForWaitlist(channel);
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().scheduleWithDelayForWaitList();
        }
        else if (!isOn)
        {
            // Turning off always resets the flag and the position and stops the schedule, even
            // when the list was already off.
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isWaitListOn = false;
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isWaitNumber = -1;
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().unscheduleForWaitList();

            // Seated tournament players, apart from blitz satellites and sitState 4 or 2, get
            // their pad buttons restored when the list turns off.
            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sitState != 4 && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sitState != 2 && pokerrule.isTournament(channel) && !Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite)
            {
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownSButtons();
            }
        }
    }

    /// <summary>
    /// Queries the wait list for the table's cash game and table number. It first turns the list
    /// off when the table has a free seat or the user already sits there.
    /// </summary>
    public void sendMessage_DataSetForWaitlist(int channel)
    {
        if (Kpoker.kpoker.gView[channel] == null)
        {
            return;
        }

        // maxSeat above the seated player count means a free seat. mySeat above -1 means the user
        // is seated. Either stops the wait list, so no query is sent.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().maxSeat > Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount() || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat > -1)
        {
            setScheduleWaitList(channel, false);
            return;
        }

        // No query is sent for a gameNumber of zero or less.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber > 0)
        {
            JSONObject body = new JSONObject();
            JSONObject classes = new JSONObject(JSONObject.Type.ARRAY);
            classes.Add("waiting-list");
            classes.Add("cash");
            classes.Add(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber.ToString());
            classes.Add(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableNumber.ToString());

            JSONObject viewport = new JSONObject();
            viewport.AddField("where", 0);
            viewport.AddField("size", 10000);
            viewport.AddField("buffer", 0);

            body.AddField("classes", classes);
            body.AddField("viewport", viewport);
            body.AddField("useCache", false);
            // Unlike the string queries, this one is built as a JSONObject and sent through the
            // table's own connection channel from GamesApiConnect.
            SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "DataSet", body);
        }
    }

    // PCM-2215 수퍼 스택(Bomb Pot) 남은 시간 표시 기능 구현 요청
    public void sendMessage_RequestBombPotInfo(int channel, CallbackRequestBombPotInfo cb)
    {
        // Observers send nothing, and the callback is not stored in that case.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isObserved == true)
        {
            return;
        }

        requestBombPotInfoCallback = cb;

        JSONObject body = new JSONObject();
        SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "RequestBombPotInfo", body);
    }

    public void receiveMessage_BombPotInfo(int channel, JSONObject payload)
    {
        // On failure the callback is dropped, not run, and the failure goes to GamesApi for this
        // channel.
        if (payload.HasField("failure"))
        {
            requestBombPotInfoCallback = null;
            GamesApi.gamesApi.receiveMessage_callback_failure(Format.ToString(payload["failure"]), channel);
            return;
        }

        // countPerHour is kept as text and multiplier as an int before the callback runs, so the
        // callback can read both from gameModel.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bombPotCountPerHour = Format.ToString(payload["countPerHour"]);
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bombPotMultiplier = Format.ToInt(payload["multiplier"]);

        if (requestBombPotInfoCallback != null)
        {
            requestBombPotInfoCallback();
        }

        requestBombPotInfoCallback = null;
    }

    /// <summary>
    /// Asks for rail-table tickets on the table's connection. It applies only to accounts passing
    /// isNextPahseAccount and to unobserved cash tables that are not rush poker.
    /// </summary>
    public void sendMessage_FetchRailTableTickets(int channel, CallbackFetchRailTableTicketsResult _cb_fetchRailTableTicketsResult = null)
    {
        if (!Global.global.isNextPahseAccount())
        {
            return;
        }

        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isObserved == true || !pokerrule.isCashCategory(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category) || pokerrule.isRushPoker(channel))
        {
            return;
        }
        
        // A null callback keeps any callback already pending, so a plain refresh does not cancel
        // an earlier caller's callback.
        if (_cb_fetchRailTableTicketsResult != null)
        {
            cb_fetchRailTableTicketsResult = _cb_fetchRailTableTicketsResult;
        }
        
        // The running rail-table timer coroutine is stopped before the request, so the reply can
        // set state without the timer also acting on it.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().railTableTimer != null)
        {
            StopCoroutine(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().railTableTimer);
        }

        JSONObject body = new JSONObject();
        SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "FetchRailTableTickets", body);
    }

    public void receiveMessage_FetchRailTableTicketsResult(int channel, JSONObject payload)
    {
        // PCM-1183.rail티켓타일 안증발해요
        channel = 0;

        // Everything in this handler works on view 0, whatever channel was passed in. A failure
        // clears the callback. Only when the extra ticket count is negative does it also reset the
        // count, lift the join restriction, show the interrupted popup and stop. Otherwise
        // processing continues with the payload as it is.
        if (payload.HasField("failure"))
        {
            cb_fetchRailTableTicketsResult = null;

            // FetchRailTableTickets <- failure : 갑자기 서비스를 받지 못한상태. 더이상 연장할 수 없다
            if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().extraRailTableTicketCnt < 0)
            {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().extraRailTableTicketCnt = 0;
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setJoinRestriction(false);

                string message = Format.ToString(Global.global.langCommonMessage["WL-interrupted"]);
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message, CommonUiPopup.popupViewType.TwoButton, () =>
                {

                });
                return;
            }
        }
        
        bool bExistUsedRailTable = false;
        int remainTicketCount = 0;
        
        if (payload.HasField("tickets"))
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().railTableTickets = payload["tickets"];
        }
        else
        {
            // A reply without tickets gets an empty array added, so the loop below runs zero times
            // and every count comes out as 0.
            payload.AddField("tickets", new JSONObject(JSONObject.Type.ARRAY));
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().railTableTickets = payload["tickets"];
        }

        string latestTime = null;
        string longestUsedTimeStr = null;

        // Tickets are walked from last to first. A used ticket whose game and table match this
        // table records its usedTime as railTableUsedTime and marks the rail table as in use. The
        // getDiffSec comparison against latestTime decides whether a later ticket in the walk may
        // replace that time.
        for (int i = payload["tickets"].Count-1; i >= 0; i--)
        {
            if (payload["tickets"][i].HasField("usedTime"))
            {
                if (latestTime == null || DateFormat.getDiffSec(latestTime, Format.ToString(payload["tickets"][i]["usedTime"])) > 0)
                {
                    if (payload["tickets"][i].HasField("usedGameNumber") && Format.ToInt(payload["tickets"][i]["usedGameNumber"]) == Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber
                            && payload["tickets"][i].HasField("usedTableNumber") && Format.ToInt(payload["tickets"][i]["usedTableNumber"]) == Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableNumber)
                    {
                        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().railTableUsedTime = Format.ToString(payload["tickets"][i]["usedTime"]);
                        bExistUsedRailTable = true;
                        latestTime = Format.ToString(payload["tickets"][i]["usedTime"]);
                    }                    
                }
            }

            // Tickets without usedGameNumber count as remaining. Used tickets move latestTime and
            // keep the time that getDiffSec ranks above the others in longestUsedTimeStr.
            if(!payload["tickets"][i].HasField("usedGameNumber"))
            {
                remainTicketCount++;
            }
            else
            {
                latestTime = Format.ToString(payload["tickets"][i]["usedTime"]);
                if(longestUsedTimeStr == null || DateFormat.getDiffSec(Format.ToString(payload["tickets"][i]["usedTime"]), longestUsedTimeStr) > 0)
                {
                    longestUsedTimeStr = latestTime;
                }
            }
        }

        if (longestUsedTimeStr != null) 
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().longestUsedGetTime = longestUsedTimeStr;
        }

        // When no used ticket belongs to this table, rail viewing and the join restriction are
        // switched off, and both expiry values are reset to -1.
        if (bExistUsedRailTable == false) {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isRailTableViewUsing = false;
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isRestrictedJoinTable = false;
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().extraRailTableViewExpireTime = -1;
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().extraChargeTime = -1;
        }

        // The remaining count replaces the stored one, including the reset to 0 after a failure
        // with a non-negative count.
        Kpoker.kpoker.gView[channel].GetComponent<gameModel>().extraRailTableTicketCnt = remainTicketCount;

        CtrUiSeat.ctrUiSeat.checkAndUpdateRailTable(channel);
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setJoinRestriction(false);

        // The callback runs only after the models and the rail-table UI are updated, and is then
        // cleared.
        if (cb_fetchRailTableTicketsResult != null)
        {
            cb_fetchRailTableTicketsResult();
            cb_fetchRailTableTicketsResult = null;
        }
    }

    // 
    /*
     // --> Request
     {
        UUID: de7d0888fd6e4ed187090a3c094253f2
        Action: OwnedTickets
        Payload: {– Message payload including request parameters
        }
        }

        // <-- Response
        {
        UUID: de7d0888fd6e4ed187090a3c094253f2
        Action: OwnedTickets
        Payload: {– Message payload including response
        tickets:[
        {
            serial: D002000001, // Unique ticket ID
            grantedTime: 2020-03-28T12:36:33Z // Given time
            state: Active, // Active / Expired
            expirationTime: 2020-03-30T07:05:10Z // The ticket can only be used before this time
        }
        ],
        }
        failure: {– Standard failure detail, including reason
        }
        }
     */
    public void sendMessage_OwnedTickets(CallbackOwnedTicketsResult cb = null)
    {
        // A null callback keeps any callback already pending. The request body is empty, and the
        // reply arrives in receiveMessage_OwnedTicketsResult.
        if (cb != null)
        {
            cb_ownedTicketsResult = cb;
        }
        JSONObject body = new JSONObject();
        SocketController.socketManager.sendCorePacket("OwnedTickets", body);
    }

    /// <summary>
    /// Sends the serial list built by receiveMessage_OwnedTicketsResult. The reply arrives in
    /// receiveMessage_TicketUsableGamesResult.
    /// </summary>
    public void sendMessage_TicketUsableGames(JSONObject tickets)
    {
        JSONObject body = new JSONObject(JSONObject.Type.OBJECT);
        body.AddField("ticketSerialNumbers", tickets);
        SocketController.socketManager.sendCorePacket("TicketUsableGames", body);
    }

    /// <summary>
    /// The first step of a two-step lookup. Active tickets are stored by serial, and their serials
    /// are then sent to find usable games. The pending callback runs only when the whole lookup
    /// ends.
    /// </summary>
    public void receiveMessage_OwnedTicketsResult(JSONObject payload)
    {
        if (payload.HasField("failure"))
        {
            cb_ownedTicketsResult = null;
            GamesApi.gamesApi.receiveMessage_callback_failure(payload["failure"], Kpoker.kpoker.gameChannel);
        }
        else
        {
            JSONObject _tickets = payload["tickets"];

            JSONObject serialNumberList = new JSONObject(JSONObject.Type.ARRAY);
            // The serial-to-ticket map is rebuilt from scratch on every reply.
            Global.global.useableTicketToDetails.Clear();
            for (int i = 0, count = _tickets.Count; i < count; ++i)
            {
                // Tickets in any state other than Active, such as Expired, are left out of the map
                // and out of the lookup.
                if (Format.ToString(_tickets[i]["state"]) != "Active")
                {
                    continue;
                }

                Global.global.useableTicketToDetails.Add(Format.ToString(_tickets[i]["serial"]), _tickets[i]);

                serialNumberList.Add(Format.ToString(_tickets[i]["serial"]));
            }

            // With active tickets, the callback waits for the second reply. With none, the game
            // map is cleared and the callback runs at once.
            if (serialNumberList.Count > 0)
            {
                sendMessage_TicketUsableGames(serialNumberList);
            }
            else
            {
                Global.global.useableGameToTickets.Clear();
                if (cb_ownedTicketsResult != null)
                {
                    cb_ownedTicketsResult();
                }
                
                cb_ownedTicketsResult = null;
            }
        }
    }

    /// <summary>
    /// The second step. It inverts ticketGames, which maps each serial to game numbers, into a map
    /// from each game number to the serials usable there, then runs the pending callback.
    /// </summary>
    public void receiveMessage_TicketUsableGamesResult(JSONObject payload)
    {
        if (payload.HasField("failure"))
        {
            cb_ownedTicketsResult = null;
            GamesApi.gamesApi.receiveMessage_callback_failure(payload["failure"], Kpoker.kpoker.gameChannel);
        }
        else
        {
            Global.global.useableGameToTickets.Clear();

            // For example, {"S1":[10,11],"S2":[10]} becomes "10" with S1 and S2, and "11" with S1
            // only.
            for (int i = 0; i < payload["ticketGames"].Count; i++)
            {
                string serialNumber = payload["ticketGames"].keys[i];
                JSONObject gameNumbers = payload["ticketGames"][i];
                for (int j = 0; j < gameNumbers.Count; j++)
                {
                    string gameNumber = Format.ToString(gameNumbers[j]);
                    if (!Global.global.useableGameToTickets.ContainsKey(gameNumber))
                    {
                        Global.global.useableGameToTickets.Add(gameNumber, new JSONObject(JSONObject.Type.ARRAY));
                    }
                    
                    // A serial is added to a game's list only once, even if the reply repeats it.
                    if (Format.indexOf(Global.global.useableGameToTickets[gameNumber], serialNumber) < 0)
                    {
                        Global.global.useableGameToTickets[gameNumber].Add(serialNumber);
                    }
                }
            }

            // The callback from sendMessage_OwnedTickets runs here at the end of the chain, and is
            // cleared afterwards.
            if (cb_ownedTicketsResult != null)
            {
                cb_ownedTicketsResult();
            }

            cb_ownedTicketsResult = null;
        }
    }
}
