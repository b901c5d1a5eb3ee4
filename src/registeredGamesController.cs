/*
 * Keeps the player's registered games in step with the socket server and hands them to the lobby
 * views. A RegisteredGames packet is sorted entry by entry into lists by playType, gameState,
 * displayGroup and entryIndexes, those lists replace the stored ones, the total entry count is
 * computed and any pending count promise resolves. On IntroScene the cash, jackpot, tournament,
 * my-tournaments and lobby controllers then receive their lists and the fetch promise resolves.
 * JoinResult and UnjoinResult packets, the ten-second polling coroutine and both promise helpers
 * request fetchRegisteredGames, and the promises wait for onSocketMessage to handle a
 * RegisteredGames packet. unRegegisterAllForced sends unjoin requests built from the stored lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElRaccoone.Promises;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RegisteredGamesController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the last instance that woke.
    /// </summary>
    public static RegisteredGamesController rgames;
    public RectTransform cashGameView;
    public RectTransform tournamentView;
    public RectTransform jackpotsView;
    public RectTransform bigTournamentLobbyView;
    public RectTransform myTournamentsView;
    /// <summary>
    /// Recomputed by GetRegisteredEntryIndexsCount after each processed RegisteredGames packet;
    /// above 4 on the first packet after a reset it triggers the table-limit popup.
    /// </summary>
    public int totalRegisteredAndRunningCnt;

    private JSONObject sngDataList = new JSONObject();
    private JSONObject scheduledDataList = new JSONObject();

    /// <summary>
    /// Guards the RegisteredGames branch of onSocketMessage, which runs only while this is false.
    /// </summary>
    private bool isFullSet;

    private JSONObject registeredGames = new JSONObject();
    private List<JSONObject> registeredSngGames = new List<JSONObject>();
    private List<JSONObject> registeredScheduledGames = new List<JSONObject>();
    /// <summary>
    /// All non-running Scheduled entries regardless of start time or MultiDay;
    /// registeredScheduledGames is the narrower subset used by unRegegisterAllForced.
    /// </summary>
    private List<JSONObject> registeredScheduledGamesWithoutTimeLimit = new List<JSONObject>();
    private List<JSONObject> registeredSngRunningGames = new List<JSONObject>();
    private List<JSONObject> registeredScheduledRunningGames = new List<JSONObject>();
    private List<JSONObject> registeredBlitzSatelliteGames = new List<JSONObject>();
    private List<JSONObject> rankedSngGames = new List<JSONObject>();
    private List<JSONObject> rankedScheduledGames = new List<JSONObject>();
    /// <summary>
    /// Game numbers taken from invite payloads by OnSngJackpotInvite and emptied on reset.
    /// </summary>
    private List<int> invitedGames = new List<int>();
    /// <summary>
    /// False until the first RegisteredGames packet after a reset is processed; limits the
    /// too-many-tables popup to that packet.
    /// </summary>
    private bool isGetFirstItems;
    private int invitedCnt;
    private List<JSONObject> registeredPooledGames = new List<JSONObject>();
    private List<JSONObject> registeredPooledRunningGames = new List<JSONObject>();
    private List<JSONObject> registeredBlitzGames = new List<JSONObject>();
    private List<JSONObject> registeredCashGames = new List<JSONObject>();
    private List<JSONObject> registeredWaitCashGames = new List<JSONObject>();


    private bool isRegisteredScheduledGamesAll;
    private bool isRegisteredSngGamesAll = true;

    /// <summary>
    /// Non-cash game numbers from the latest packet, compared against the next packet's numbers to
    /// find games that dropped out.
    /// </summary>
    private List<string> registeredGameNumbers = new List<string>();
    /// <summary>
    /// Maps game number to playType for non-cash entries; numbers are added for each packet and
    /// removed when their game drops out.
    /// </summary>
    private JSONObject registeredGamePlayType = new JSONObject();


    private JSONObject canceledGames = new JSONObject();

    private string requestType;
    /// <summary>
    /// unJoinRequestedCnt counts the grouped tournament unjoin requests sent by
    /// unRegegisterAllForced; all three counters return to 0 on reset.
    /// </summary>
    private int unJoinRequestedCnt;
    private int unJoinResponseCnt;
    private int unJoinFailure;

    private JSONObject requestedDataSetGames = new JSONObject();

    /// <summary>
    /// Handle of the running polling coroutine, kept so a restart can stop the old one and only one
    /// refresh is pending.
    /// </summary>
    private Coroutine pollingObj;

    private void Awake()
    {
        rgames = this;
    }

    /// <summary>
    /// Cancels the pending count timeout and drops that promise, so neither the timeout nor a later
    /// packet settles it after the controller is disabled.
    /// </summary>
    private void OnDisable()
    {
        this.CancelInvoke("Reject_defferedForRegisteredCount");
        this.defferedForRegisteredCount = null;
        this.defferedForRegisteredCount = null;
    }


    //start and restart coroutine
    public IEnumerator pollingDataSet()
    {
        // One-shot: waits 10 seconds, requests a refresh and ends; each processed RegisteredGames
        // packet calls callPollingDataSet, which starts it again, forming a loop.
        yield return new WaitForSeconds(10);
        SocketController.socketManager.fetchRegisteredGames();
    }

    public void callPollingDataSet()
    {
        // Polling runs only while connected and on IntroScene; otherwise the loop stops until a
        // later call passes both checks.
        if (SocketController.socketManager.isConnected == false)
        {
            return;
        }

        if (SceneManager.GetActiveScene().name != "IntroScene")
        {
            return;
        }

        // Stopping first keeps at most one pending refresh even when packets arrive less than 10
        // seconds apart.
        if (this.pollingObj != null)
        {
            this.StopCoroutine(this.pollingObj);
        }

        this.pollingObj = this.StartCoroutine(this.pollingDataSet());
    }


    /// <summary>
    /// Clears the tournament lists, invite data and unjoin counters; the cash lists,
    /// registeredBlitzGames, registeredGameNumbers and registeredGamePlayType keep their contents.
    /// </summary>
    public void OnInitRegisteredTournamentData()
    {
        this.isFullSet = false;

        this.isGetFirstItems = false;
        this.sngDataList.Clear();
        this.scheduledDataList.Clear();

        this.registeredGames.Clear();
        this.registeredSngGames.Clear();
        this.registeredScheduledGames.Clear();
        this.rankedSngGames.Clear();
        this.rankedScheduledGames.Clear();
        this.registeredScheduledGamesWithoutTimeLimit.Clear();
        this.registeredSngRunningGames.Clear();
        this.registeredScheduledRunningGames.Clear();
        this.registeredBlitzSatelliteGames.Clear();
        this.invitedGames.Clear();
        this.invitedCnt = 0;
        this.registeredPooledGames.Clear();
        this.registeredPooledRunningGames.Clear();

        isRegisteredSngGamesAll = true;
        // Flags go back to their field initial values: SitGo-all true, scheduled-all false.
        isRegisteredScheduledGamesAll = false;
        requestType = null;
        unJoinRequestedCnt = 0;
        unJoinResponseCnt = 0;
        unJoinFailure = 0;

        requestedDataSetGames.Clear();
    }

    public void OnSngJackpotInvite(JSONObject payload)
    {
        this.invitedGames.Add(Format.ToInt(payload["gameNumber"]));
    }

    public void onSocketMessage(JSONObject packet)
    {
        // header.type selects the branch; only RegisteredGames, JoinResult and UnjoinResult are
        // handled, and other types do nothing.
        var packetType = Format.ToString(packet["header"]["type"]);
        var classes = packet["payload"]["classes"];

        if (packetType == "RegisteredGames" && this.isFullSet == false)
        {
            // The packet's elements replace the stored array outright, and each element with a
            // playType gets an isChecked field below.
            this.registeredGames = packet["payload"]["elements"];

            // Fresh local lists are filled and swapped into the fields only after the loop, so the
            // fields hold the previous packet's data until sorting finishes.
            List<JSONObject> registeredSngGames = new List<JSONObject>();
            List<JSONObject> registeredScheduledGames = new List<JSONObject>();
            List<JSONObject> registeredScheduledGamesWithoutTimeLimit = new List<JSONObject>();
            List<JSONObject> registeredPooledGames = new List<JSONObject>();
            List<JSONObject> registeredBlitzGames = new List<JSONObject>();
            List<JSONObject> rankedScheduledGames = new List<JSONObject>();
            List<JSONObject> rankedSngGames = new List<JSONObject>();
            List<JSONObject> registeredSngRunningGames = new List<JSONObject>();
            List<JSONObject> registeredScheduledRunningGames = new List<JSONObject>();
            List<JSONObject> registeredBlitzSatelliteGames = new List<JSONObject>();


            List<JSONObject> registeredCashGames = new List<JSONObject>();
            List<JSONObject> registeredWaitCashGames = new List<JSONObject>();



            List<string> registeredGameNumbers = new List<string>();
            List<JSONObject> registeredPooledRunningGames = new List<JSONObject>();

            for (var i = 0; i < this.registeredGames.Count; i++)
            {
                if (this.registeredGames[i].HasField("playType"))
                {
                    var playType = Format.ToString(this.registeredGames[i]["playType"]);
                    // Missing unjoiningAllowed counts as false, missing gameState as an empty
                    // string and missing entryIndexes as null; a null entryIndexes fails every
                    // branch that tests it.
                    var unjoiningAllowed = this.registeredGames[i].HasField("unjoiningAllowed") && Format.ToBool(this.registeredGames[i]["unjoiningAllowed"]);
                    var gameState = this.registeredGames[i].HasField("gameState") ? Format.ToString(this.registeredGames[i]["gameState"]) : "";
                    var entryIndexes = this.registeredGames[i].HasField("entryIndexes") ? this.registeredGames[i]["entryIndexes"] : null;

                    // Added to every element that has a playType, true only for SitGo.
                    this.registeredGames[i].AddField("isChecked", playType == "SitGo");

                    // Branches are tried in order and each entry goes to at most one of these
                    // lists; e.g. an Announced SitGo with unjoiningAllowed and entryIndexes [0]
                    // goes to registeredSngGames, or to registeredPooledGames when Format.indexOf
                    // finds Pooled or Lottery in its displayGroup.
                    if (playType == "SitGo" && unjoiningAllowed && gameState == "Announced" && gameState != "Running" && entryIndexes != null && entryIndexes.Count > 0)
                    {
                        if (!gameTable.gtable.isPooledInstance(this.registeredGames[i]["displayGroup"]) && !gameTable.gtable.isLotteryInstance(this.registeredGames[i]["displayGroup"]))
                        {
                            registeredSngGames.Add(this.registeredGames[i]);
                        }
                        else
                        {
                            registeredPooledGames.Add(this.registeredGames[i]);
                        }
                    }
                    else if (playType == "SitGo" && gameState == "Running" && gameTable.gtable.isLotteryInstance(this.registeredGames[i]["displayGroup"]) && entryIndexes != null && entryIndexes.Count > 0)
                    {
                        // Running SitGo entries split here: Lottery with entries goes to pooled
                        // running, non-Lottery with an empty entryIndexes to ranked, and remaining
                        // ones with entries to Zone satellites or to plain running unless Pooled
                        // or Lottery.
                        registeredPooledRunningGames.Add(this.registeredGames[i]);
                    }
                    else if (playType == "SitGo" && gameState == "Running" && gameTable.gtable.isLotteryInstance(this.registeredGames[i]["displayGroup"]) == false && entryIndexes != null && entryIndexes.Count == 0)
                    {
                        rankedSngGames.Add(this.registeredGames[i]);
                    }
                    else if (playType == "SitGo" && gameState == "Running" && entryIndexes != null && entryIndexes.Count > 0)
                    {
                        if (gameTable.gtable.isBlitzInstance(this.registeredGames[i]["displayGroup"]))
                        {
                            registeredBlitzSatelliteGames.Add(this.registeredGames[i]);
                        }
                        else if (!gameTable.gtable.isPooledInstance(this.registeredGames[i]["displayGroup"]) && !gameTable.gtable.isLotteryInstance(this.registeredGames[i]["displayGroup"]))
                        {
                            registeredSngRunningGames.Add(this.registeredGames[i]);
                        }
                    }
                    else if (playType == "Scheduled" && gameState != "Running")
                    {
                        // Only non-MultiDay entries with entranceFrom reach
                        // registeredScheduledGames; those with a startTime also need
                        // getDiffSecFromNow at most 3600000, and those without one are taken as
                        // they are.
                        if (Format.indexOf(this.registeredGames[i]["displayGroup"], "MultiDay") >= 0 == false && this.registeredGames[i].HasField("entranceFrom"))
                        {
                            if (this.registeredGames[i].HasField("startTime"))
                            {
                                if (DateFormat.getDiffSecFromNow(Format.ToString(this.registeredGames[i]["startTime"])) <= 3600000)
                                {
                                    registeredScheduledGames.Add(this.registeredGames[i]);
                                }
                            }
                            else
                            {
                                registeredScheduledGames.Add(this.registeredGames[i]);
                            }
                        }

                        // Every non-running Scheduled entry lands here, whatever the checks above
                        // decided.
                        registeredScheduledGamesWithoutTimeLimit.Add(this.registeredGames[i]);
                    }
                    else if (playType == "Scheduled" && gameState == "Running" && entryIndexes != null && entryIndexes.Count > 0)
                    {
                        registeredScheduledRunningGames.Add(this.registeredGames[i]);
                    }
                    else if (playType == "Scheduled" && gameState == "Running" && entryIndexes != null && entryIndexes.Count == 0)
                    {
                        rankedScheduledGames.Add(this.registeredGames[i]);
                    }
                    else if (playType == "Cash" && this.registeredGames[i].HasField("tableNumber") == false && entryIndexes != null && entryIndexes.Count > 0)
                    {
                        // Cash entries: no tableNumber with entries goes to registeredBlitzGames,
                        // a tableNumber without waitingRank to seated cash, and an empty
                        // entryIndexes with waitingRank to the waiting list.
                        registeredBlitzGames.Add(this.registeredGames[i]);
                    }
                    else if (playType == "Cash" && this.registeredGames[i].HasField("tableNumber") && this.registeredGames[i].HasField("waitingRank") == false)
                    {
                        registeredCashGames.Add(this.registeredGames[i]);
                    }
                    else if (playType == "Cash" && entryIndexes != null && entryIndexes.Count == 0 && this.registeredGames[i].HasField("waitingRank"))
                    {
                        registeredWaitCashGames.Add(this.registeredGames[i]);
                    }

                    // Cash games are not tracked by number, so they never enter the drop-out
                    // cleanup below.
                    if (playType != "Cash")
                    {
                        var gameNo = Format.ToString(this.registeredGames[i]["gameNumber"]);
                        registeredGameNumbers.Add(gameNo);
                        this.registeredGamePlayType.AddField(gameNo, playType);
                    }
                }
            }
            // The field still holds the previous packet's numbers, since it is replaced only after
            // this step, so Except yields games that dropped out; e.g. previous [11, 12] and
            // current [12] gives [11].
            var duplicateGames = this.registeredGameNumbers.Except(registeredGameNumbers).ToList();
            for (var i = 0; i < duplicateGames.Count - 1; i++)
            {
                // Dropped-out numbers found in the playType map are removed from it.
                if (this.registeredGamePlayType.HasField(duplicateGames[i].ToString()))
                {
                    var playType = Format.ToString(this.registeredGamePlayType[duplicateGames[i].ToString()]);
                    var gameState = playType == "Scheduled";

                    this.registeredGamePlayType.RemoveField(duplicateGames[i].ToString());
                }
            }

            // ToList gives each field its own list object, separate from the locals.
            this.registeredSngGames = registeredSngGames.ToList();
            this.registeredScheduledGames = registeredScheduledGames.ToList();
            this.registeredScheduledGamesWithoutTimeLimit = registeredScheduledGamesWithoutTimeLimit.ToList();
            this.registeredPooledGames = registeredPooledGames.ToList();
            this.registeredPooledRunningGames = registeredPooledRunningGames.ToList();
            this.registeredBlitzGames = registeredBlitzGames.ToList();
            this.registeredCashGames = registeredCashGames.ToList();
            this.registeredWaitCashGames = registeredWaitCashGames.ToList();
            this.rankedSngGames = rankedSngGames.ToList();
            this.rankedScheduledGames = rankedScheduledGames.ToList();
            this.registeredGameNumbers = registeredGameNumbers.ToList();
            this.registeredSngRunningGames = registeredSngRunningGames.ToList();
            this.registeredScheduledRunningGames = registeredScheduledRunningGames.ToList();
            this.registeredBlitzSatelliteGames = registeredBlitzSatelliteGames.ToList();

            // Computed after the swap because GetRegisteredEntryIndexsCount reads the fields; the
            // result resolves a pending GetRegisteredCount promise even outside IntroScene.
            this.totalRegisteredAndRunningCnt = this.GetRegisteredEntryIndexsCount();
            this.CallbackRegisteredCount(this.totalRegisteredAndRunningCnt);


            // Views update only on IntroScene; elsewhere the data is stored but the fetch promise
            // stays pending until its 10-second timeout.
            if (SceneManager.GetActiveScene().name == "IntroScene")
            {
                this.cashGameView.GetComponent<CashGamesController>().OnRegisteredWaitCashGames(this.registeredWaitCashGames);
                this.cashGameView.GetComponent<CashGamesController>().OnRegisteredCashGames(this.registeredCashGames);
                this.cashGameView.GetComponent<CashGamesController>().OnRegisteredBlitzGames(this.registeredBlitzGames);

                this.jackpotsView.GetComponent<JackpotsController>().OnRegisteredPooledGames(this.registeredPooledGames);
                this.jackpotsView.GetComponent<JackpotsController>().OnRegisteredPooledRunningGames(this.registeredPooledRunningGames);
                // Tournament views get registeredScheduledGamesWithoutTimeLimit, not the
                // start-time-filtered list.
                this.tournamentView.GetComponent<TournamentGamesController>().OnRegisteredTournamentGames(this.registeredSngGames, this.registeredScheduledGamesWithoutTimeLimit, this.registeredSngRunningGames, this.registeredScheduledRunningGames, this.registeredBlitzSatelliteGames, this.rankedSngGames, this.rankedScheduledGames);

                this.myTournamentsView.GetComponent<MyTournamentsController>().OnRegisteredTournamentGames(this.registeredSngGames, this.registeredScheduledGamesWithoutTimeLimit, this.registeredSngRunningGames, this.registeredScheduledRunningGames, this.registeredBlitzSatelliteGames, this.registeredPooledGames, this.registeredPooledRunningGames);

                this.bigTournamentLobbyView.GetComponent<LobbyperController>().OnRegisteredTournamentGames(this.registeredSngGames, this.registeredScheduledGamesWithoutTimeLimit, this.registeredSngRunningGames, this.registeredScheduledRunningGames);
                this.CallbackFetchRegisteredGames(true);
            }

            // Shows only for the first processed packet after a reset, and only when more than 4
            // entries are counted, e.g. 5.
            if (isGetFirstItems == false && totalRegisteredAndRunningCnt > 4)
            {
                var message = Format.ToString(Global.global.langCommonMessage["ML-mobile-limit-tables-alert-login"]);
                CommonUiPopup.popup.openPopUpWithOneButton(message, 9, () =>
                {
                    Global.global.isFromGC = false;

                });
            }

            // Set whatever the count, so later packets skip the popup until
            // OnInitRegisteredTournamentData clears it.
            this.isGetFirstItems = true;

            // Restarts the 10-second timer, so each processed packet schedules the next refresh.
            this.callPollingDataSet();
        }

        else if (packetType == "JoinResult")
        {
            // A join or unjoin result only requests a refresh; the lists change when the resulting
            // RegisteredGames packet is processed.
            SocketController.socketManager.fetchRegisteredGames();
        }
        else if (packetType == "UnjoinResult")
        {
            SocketController.socketManager.fetchRegisteredGames();
        }
    }

    /// <summary>
    /// Sends one unjoin request per game number for the stored pooled, SitGo and
    /// start-time-filtered scheduled entries, then unjoins each waiting cash entry.
    /// </summary>
    public void unRegegisterAllForced(bool isExit)
    {
        // Maps game number to how many stored entries share it; e.g. a game listed twice in
        // registeredPooledGames and once in registeredSngGames gets 3, sent in one
        // unJoinForMultiEntries call.
        var dic = new JSONObject();

        foreach (var pt in this.registeredPooledGames)
        {
            var gameNumber = Format.ToString(pt["gameNumber"]);
            if (dic.HasField(gameNumber) == false)
            {
                dic.AddField(gameNumber, 1);
            }
            else
            {
                dic.SetField(gameNumber, Format.ToInt(dic[gameNumber]) + 1);
            }
        }
        foreach (var sng in this.registeredSngGames)
        {
            var gameNumber = Format.ToString(sng["gameNumber"]);
            if (dic.HasField(gameNumber) == false)
            {
                dic.AddField(gameNumber, 1);
            }
            else
            {
                dic.SetField(gameNumber, Format.ToInt(dic[gameNumber]) + 1);
            }
        }
        foreach (var sg in this.registeredScheduledGames)
        {
            var gameNumber = Format.ToString(sg["gameNumber"]);
            if (dic.HasField(gameNumber) == false)
            {
                dic.AddField(gameNumber, 1);
            }
            else
            {
                dic.SetField(gameNumber, Format.ToInt(dic[gameNumber]) + 1);
            }
        }

        // With no tournament entries and no waiting cash entries, there is nothing to unjoin.
        if ((dic.keys == null || dic.keys.Count == 0) && this.registeredWaitCashGames.Count == 0)
        {
            return;
        }

        // keys can be null when nothing was added; the ?? fallback makes this loop run zero times
        // so the cash loop still runs.
        foreach (var key in dic.keys ?? new List<string>())
        {
            if (Format.ToInt(dic[key]) > 0)
            {
                ws_tournament.wtournament.unJoinForMultiEntries(int.Parse(key), Format.ToInt(dic[key]));
                this.unJoinRequestedCnt++;
            }
        }

        // Cash unjoins are not counted in unJoinRequestedCnt.
        foreach (var wt in this.registeredWaitCashGames)
        {
            var gameNumber = Format.ToInt(wt["gameNumber"]);
            var tableNumber = Format.ToInt(wt["tableNumber"]);
            ws_cash.wcash.unJoin(gameNumber, tableNumber);
        }
    }

    /// <summary>
    /// Non-null while a caller waits for the count; both settling methods check it and clear it, so
    /// the promise settles at most once.
    /// </summary>
    private Promise<int> defferedForRegisteredCount;
    private System.Action<int> _resolveForRegistedCount;
    private System.Action<System.Exception> _rejectForRegistedCount;

    /// <summary>
    /// Sends the fetch, then creates the promise and a 10-second reject timer; a second call before
    /// settlement replaces the stored promise and callbacks and restarts the timer.
    /// </summary>
    public Promise<int> GetRegisteredCount()
    {
        SocketController.socketManager.fetchRegisteredGames();
        this.defferedForRegisteredCount = new Promise<int>(this.DeferredForRegisteredCountHandler);
        this.CancelInvoke("Reject_defferedForRegisteredCount");
        this.Invoke("Reject_defferedForRegisteredCount", 10.0f);
        return this.defferedForRegisteredCount;
    }

    /// <summary>
    /// Executor given to the Promise constructor; it stores resolve and reject so the timeout and
    /// the RegisteredGames handler can call them later.
    /// </summary>
    private void DeferredForRegisteredCountHandler(System.Action<int> resolve, System.Action<System.Exception> reject)
    {
        this._resolveForRegistedCount = resolve;
        this._rejectForRegistedCount = reject;
    }

    /// <summary>
    /// Runs through Invoke when 10 seconds pass without a processed RegisteredGames packet; rejects
    /// and clears the promise so a late packet cannot resolve it.
    /// </summary>
    private void Reject_defferedForRegisteredCount()
    {
        if (this.defferedForRegisteredCount != null)
        {
            this._rejectForRegistedCount(new System.Exception(""));
            this.defferedForRegisteredCount = null;
            this.defferedForRegisteredCount = null;
        }
    }

    /// <summary>
    /// Resolves with the count, cancels the timeout and clears the promise; with no pending promise
    /// the count is simply dropped.
    /// </summary>
    public void CallbackRegisteredCount(int totalCnt)
    {
        if (this.defferedForRegisteredCount != null)
        {
            this._resolveForRegistedCount(totalCnt);
            this.CancelInvoke("Reject_defferedForRegisteredCount");
            this.defferedForRegisteredCount = null;
            this.defferedForRegisteredCount = null;
        }
    }

    /// <summary>
    /// Sums list lengths for SitGo, all non-running Scheduled, seated cash and running
    /// SitGo/Scheduled, but entryIndexes lengths for pooled, pooled running and Zone cash;
    /// satellites count only when isNextPahseAccount is true, and ranked and waiting lists never.
    /// E.g. 1 SitGo, 2 scheduled and a Zone cash entry with entryIndexes [0, 1] give 5.
    /// </summary>
    public int GetRegisteredEntryIndexsCount()
    {
        var count = this.registeredSngGames.Count;
        count = count + this.registeredScheduledGamesWithoutTimeLimit.Count;
        count = count + this.GetRegisteredEntryIndexsCountWithList(this.registeredPooledGames);
        count = count + this.GetRegisteredEntryIndexsCountWithList(this.registeredPooledRunningGames);
        count = count + this.GetRegisteredEntryIndexsCountWithList(this.registeredBlitzGames);
        count = count + this.registeredCashGames.Count;
        count = count + this.registeredSngRunningGames.Count;
        count = count + this.registeredScheduledRunningGames.Count;
        if (Global.global.isNextPahseAccount())
            count = count + this.GetRegisteredEntryIndexsCountWithList(this.registeredBlitzSatelliteGames);

        return count;
    }

    public int GetRegisteredEntryIndexsCountWithList(List<JSONObject> list)
    {
        var count = 0;

        for (var i = 0; i < list.Count; i++)
        {
            // Reads entryIndexes without a HasField check; onSocketMessage puts entries into the
            // lists passed here only when entryIndexes has at least one element.
            if (list[i]["entryIndexes"].Count > 0)
                count = count + list[i]["entryIndexes"].Count;
        }

        return count;

    }

    private Promise<bool> defferedForFetchRegisteredGames;
    private System.Action<bool> _resolveForFetchRegisteredGames;
    private System.Action<System.Exception> _rejectForFetchRegisteredGames;

    /// <summary>
    /// Same pattern as GetRegisteredCount, but resolves with true only when the packet is processed
    /// on IntroScene.
    /// </summary>
    public Promise<bool> fetchRegisteredGamesPromise()
    {
        SocketController.socketManager.fetchRegisteredGames();
        this.defferedForFetchRegisteredGames = new Promise<bool>(this.DefferedForFetchRegisteredGamesHandler);
        this.CancelInvoke("Reject_defferedForFetchRegisteredGames");
        this.Invoke("Reject_defferedForFetchRegisteredGames", 10.0f);
        return this.defferedForFetchRegisteredGames;
    }

    private void DefferedForFetchRegisteredGamesHandler(System.Action<bool> resolve, System.Action<System.Exception> reject)
    {
        this._resolveForFetchRegisteredGames = resolve;
        this._rejectForFetchRegisteredGames = reject;
    }

    /// <summary>
    /// Timeout path for the fetch promise, armed for 10 seconds by fetchRegisteredGamesPromise.
    /// </summary>
    private void Reject_defferedForFetchRegisteredGames()
    {
        if (this.defferedForFetchRegisteredGames != null)
        {
            this._rejectForFetchRegisteredGames(new System.Exception(""));
            this.defferedForFetchRegisteredGames = null;
        }
    }

    /// <summary>
    /// Called with true from onSocketMessage; cancels the timeout so it cannot reject a promise
    /// that has already resolved.
    /// </summary>
    public void CallbackFetchRegisteredGames(bool result)
    {
        if (this.defferedForFetchRegisteredGames != null)
        {
            this._resolveForFetchRegisteredGames(result);
            this.CancelInvoke("Reject_defferedForFetchRegisteredGames");
            this.defferedForFetchRegisteredGames = null;
        }
    }
}
