/*
 * Runs a jackpot sit-and-go lobby and its buy-in flow. Socket packets arrive in onSocketMessage:
 * each sit-and-go DataSetResult is merged into tableListData, rebuilds up to four rows per game
 * group through setJackpotItems, and schedules the next 10-second poll. Registered-game callbacks
 * rebuild the waiting-to-start rows and counts. Clicking a game sets selectedBuyInItem and
 * isOwnedRequested, then waits for the owned-ticket and usable-game replies before
 * _calculateTryJoinMethod splits the wanted entries across tickets, tournament dollars and cash
 * and the register popup opens. Confirming fills tryJoinQueue, and popTryJoin sends one join per
 * JoinResult. Maximizer options are kept in PlayerPrefs per profile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System;
using TMPro;
using ElRaccoone.Promises;

public class JackpotsController : MonoBehaviour {
	/// <summary>
	/// The four row groups, cash or special event, each split into Holdem or Omaha. setJackpotItems
	/// keeps a separate row list per value, and limit option 0 shows the two Holdem groups while
	/// option 1 shows the two Omaha groups.
	/// </summary>
	private enum JackpotItemType
	{
		CashHoldem,
        CashOmaha,
        SpecialHoldem,
        SpecialOmaha
	}
	/// <summary>
	/// Filled from RegisteredGames packets with running SitGo games whose displayGroup contains
	/// "Lottery" and that have at least one entry index. Matching items are appended each time such
	/// a packet arrives.
	/// </summary>
	public List<JSONObject> myGames = new List<JSONObject> ();

	//Top menu
	public RectTransform filterPanel;
	public RectTransform filterDisplayPanel;

	public RectTransform tableBodyPanel;
	//register
	public RectTransform bodyRow;
	/// <summary>
	/// Parent for the jackpot rows instantiated from the bodyRow template, shared by all four
	/// groups.
	/// </summary>
	public RectTransform contents;
	//waiting list
	public RectTransform contentsForWaitingList;

	/// <summary>
	/// Only one of these three scroll areas is active at a time; setMenuFilter switches between
	/// them.
	/// </summary>
	public RectTransform scrollRectForRegister;
	public RectTransform scrollRectForMaximizer;
	public RectTransform scrollRectForWaitingList;

	public RectTransform specialEventTitleBox;
	RectTransform specialEventTitleBoxArea;

	/// <summary>
	/// Its value picks which rows setJackpotItems makes visible: 0 shows the Holdem groups and 1
	/// shows the Omaha groups.
	/// </summary>
	public Dropdown optionLimitType;

	/// <summary>
	/// Template cloned once per waiting-to-start entry under contentsForWaitingList.
	/// </summary>
	public RectTransform waitingToStartRow;

	public RectTransform cashGamesTitle;

	/// <summary>
	/// Each dropdown value is an index into the matching option dictionary below.
	/// saveMaximizerOptions reads the values through those dictionaries and initMaximizerOptions
	/// sets them back from the stored values.
	/// </summary>
	public Dropdown optionGameFormat;
	public Dropdown optionMaxBuyIn;
    public Dropdown optionFavouriteBuyIn;
    public Dropdown optionMaxMultiTableNum;

    /// <summary>
    /// Saved as reservedSpacesForPreferredStakes, 1 when on and 0 when off.
    /// </summary>
    public Toggle optionIsSaveForPreferredStake;
    
    /// <summary>
    /// These labels and the arrows below are drawn at alpha 100 while the maximizer is on and at
    /// 255 while it is off.
    /// </summary>
    public Text labelOptionGameFormat;
    public Text labelOptionMaxBuyIn;
    public Text labelOptionFavouriteBuyIn;
    public Text labelOptionMaxMultiTableNum;

    public RectTransform arrowOptionGameFormat;
    public RectTransform arrowOptionMaxBuyIn;
    public RectTransform arrowOptionFavouriteBuyIn;
    public RectTransform arrowOptionMaxMultiTableNum;

    public RectTransform imgOptionIsSaveForPreferredStake;

    /// <summary>
    /// Only one of the two panels is active and it marks the chosen maximizer balance type.
    /// </summary>
    public RectTransform maximizerRealMoneyOnPanel;
    public RectTransform maximizerTourneyBucksOnPanel;
    public RectTransform maximizerRealMoneyOnRealImg;
    public RectTransform maximizerRealMoneyOnTourneyBucksImg;
    public RectTransform maximizerTourneyBucksOnRealImg;
    public RectTransform maximizerTourneyBucksOnTourneyBucksImg;

    public RectTransform maximizerRealMoneyText;
    public RectTransform maximizerTourneyBucksText;

    public RectTransform maximizerTurnOnOffButtonImg;
    public RectTransform maximizerTurnOnOffButtonText;
    public RectTransform maximizerInfoText;
    public RectTransform gameFormatText;
    public RectTransform maxBuyInPerGameText;
    public RectTransform myFavouriteBuyInText;
    public RectTransform maximumMultTableText;
    public RectTransform saveForPreferredStakeText;
    public RectTransform learnMoreText;
    public RectTransform waitingToStartText;

    /// <summary>
    /// Maximizer on/off state, mirrored into Global.global.balanceSwitchForMaximizer. While it is
    /// true the option controls are not interactable and both balance-type click handlers return at
    /// once.
    /// </summary>
    private bool balanceSwitch = false;
    /// <summary>
    /// Either "Cash" or "Tournament Dollars". saveMaximizerOptions writes it as the type of both
    /// maxStakes and preferredStakes.
    /// </summary>
    private string maxBalanceType = "Cash";
    
    /// <summary>
    /// Merged game list built by Ws_common.wscommon.dataSetOriginListItem from each DataSetResult
    /// payload; all four row groups are filtered from it.
    /// </summary>
    JSONObject tableListData = new JSONObject();
    /// <summary>
    /// Row instances per group. They are reused by index across rebuilds, and rows beyond the
    /// current count are destroyed.
    /// </summary>
    List<RectTransform> jackpotCashHoldemItems = new List<RectTransform>();
    List<RectTransform> jackpotCashOmahaItems = new List<RectTransform>();
    List<RectTransform> jackpotEventHoldemItems = new List<RectTransform>();
    List<RectTransform> jackpotEventOmahaItems = new List<RectTransform>();

    List<JSONObject> registeredPooledGames = new List<JSONObject>();
    /// <summary>
    /// Assigned only by OnRegisteredPooledRunningGames; its first entry is the game
    /// OnClickTakeMySeats opens.
    /// </summary>
    List<JSONObject> registeredPooledRunningGames;

    /// <summary>
    /// One copy of each announced game that allows unjoining, per entry index, rebuilt from scratch
    /// by OnRegisteredPooledGames.
    /// </summary>
    List<JSONObject> waitingToStartList = new List<JSONObject>();
    /// <summary>
    /// Row instances kept index-aligned with waitingToStartList: row i shows entry i.
    /// </summary>
    List<RectTransform> waitingToStartInstanceList = new List<RectTransform>();
    public RectTransform takeMySeatBtnBorder;
    public RectTransform takeMySeatBtnBg;
    public Text takeMySeatBtnTxt;
    public RectTransform registerMenuBtn;
    public RectTransform waitingListMenuBtn;

    /// <summary>
    /// Game number (as a string) to a JSON array of ticket serials usable for that game. It is
    /// inverted from TicketUsableGamesResult and cleared when the player has no active tickets.
    /// </summary>
    private Dictionary<string, JSONObject> useableGameToTickets = new Dictionary<string, JSONObject>();
    /// <summary>
    /// Ticket serial to ticket JSON, holding active tickets only, each with an added displayName
    /// field.
    /// </summary>
    private Dictionary<string, JSONObject> useableTicketToDetails = new Dictionary<string, JSONObject>();
    private JSONObject useableTicketToGames;
    /// <summary>
    /// Set by OnClickedJackpotGame so that the next ticket reply continues into
    /// calculateTryJoinMethod once. It is cleared afterwards, so later ticket replies only refresh
    /// the dictionaries.
    /// </summary>
    private bool isOwnedRequested = false;
    /// <summary>
    /// Handle of the pending poll coroutine. It is kept so callPollingDataSet and OnDisable can
    /// stop it and only one poll stays scheduled.
    /// </summary>
    private Coroutine pollingObj = null;
    /// <summary>
    /// Makes only the first DataSetResult after enabling turn the loading spinner off; OnDisable
    /// resets it.
    /// </summary>
    private bool isGetFirstItem = false;
    /// <summary>
    /// Game JSON chosen by the last click. Every buy-in calculation and join request reads it.
    /// </summary>
    private JSONObject selectedBuyInItem;
    private string buyInToPayout;
    /// <summary>
    /// Entry counts per payment method from _calculateTryJoinMethod: tt for tickets, td for
    /// tournament dollars, cash for cash. stEntryJoinCnt is zeroed with them and only reported.
    /// entryJoinCnt is the wanted total and is lowered to what can be paid.
    /// </summary>
    private int ttEntryJoinCnt;
    private int stEntryJoinCnt;
    private int cashEntryJoinCnt;
    private int tdEntryJoinCnt;
    private int entryJoinCnt = 1;

    /// <summary>
    /// entryJoinCnt minus one, never below zero.
    /// </summary>
    private int entryCnt;
    /// <summary>
    /// Serial of the priority ticket for the selected game; GetTicketDisplayName looks up its name.
    /// </summary>
    private string selectedTicketSerial;

    /// <summary>
    /// Announced and running counts of the waiting list from setGameStates, passed to the register
    /// popup.
    /// </summary>
    private int registeredCnt;
    private int runningCnt;
    /// <summary>
    /// Formatted balances shown in the register popup; set by _calculateTryJoinMethod.
    /// </summary>
    private string cashGameBalanceText;
    private string cashGameBucksText;
    private long userBalance;
    private long userTourneyBucks;
    /// <summary>
    /// Ticket serials for the selected game in the order TournamentTableService gives them;
    /// onClickRegisterBtn uses the first ttEntryJoinCnt of them.
    /// </summary>
    private List<string> priorityArray;
    /// <summary>
    /// Pending join requests. Items are taken from the end, so the ones added last (cash) are sent
    /// first, then tournament dollars, then tickets in reverse priority order.
    /// </summary>
    private List<JSONObject> tryJoinQueue = new List<JSONObject>();

    /// <summary>
    /// Dropdown index to format key. saveMaximizerOptions turns the key into gameTypes and
    /// betLimitTypes. initMaximizerOptions rebuilds the key as "noLimit_" or "potLimit_" plus the
    /// game type and finds its index with IndexOf over Values, which matches the index because the
    /// keys run 0, 1 in insertion order.
    /// </summary>
    private Dictionary<int, string> gameFormatOptionDic = new Dictionary<int, string>() {
        { 0, "noLimit_Holdem" },
        { 1, "potLimit_Omaha" }
    };

    /// <summary>
    /// Dropdown index to maximum stake, saved as maxStakes.value; index 2 is saved as 2500.
    /// </summary>
    private Dictionary<int, int> maxBuyInOptionDic = new Dictionary<int, int>() {
        { 0, 200 },
        { 1, 1000 },
        { 2, 2500 },
        { 3, 4000 }
    };

    /// <summary>
    /// Dropdown index to preferred stake, saved as preferredStakes.value, with the same steps as
    /// the maximum stake.
    /// </summary>
    private Dictionary<int, int> favoriteBuyInOptionDic = new Dictionary<int, int>() {
        { 0, 200 },
        { 1, 1000 },
        { 2, 2500 },
        { 3, 4000 }
    };

    /// <summary>
    /// Dropdown index to table count, saved as maxConcurrentPlayCount; index 3 is saved as 4.
    /// </summary>
    private Dictionary<int, int> maxMultiTableNumOptionDic = new Dictionary<int, int>() {
        { 0, 1 },
        { 1, 2 },
        { 2, 3 },
        { 3, 4 }
    };

    // Use this for initialization
    void Start () {
        // UpdateSkinColor also selects the Register tab when a color config exists.
        UpdateSkinColor();
        SetLocalizableString();
    }

    /// <summary>
    /// Stopping the poll keeps a hidden lobby from requesting data. Resetting isGetFirstItem lets
    /// the first data set after re-enabling turn the spinner off again.
    /// </summary>
    void OnDisable() {
        if (pollingObj != null) {
            StopCoroutine(pollingObj);
        }
        
        isGetFirstItem = false;
    }

    /// <summary>
    /// Ignored while this object is inactive. The waiting list is cleared first, so isExist below
    /// only sees entries added earlier in this same pass.
    /// </summary>
    public void OnRegisteredPooledGames(List<JSONObject> _registeredPooledGames) {
        if (!this.gameObject.activeSelf)
            return;

        registeredPooledGames = _registeredPooledGames;
        waitingToStartList.Clear();

        // Linear scan of the waiting list for an entry with this game number.
        bool isExist(int gameNumber) {
            bool itemExist = false;
            for (int i = 0; i < waitingToStartList.Count; i++) {
                if (Format.ToInt(waitingToStartList[i]["gameNumber"]) == gameNumber) {
                    itemExist = true;
                    break;
                }
            }
            return itemExist;
        }
        // Removes every entry with this game number: after each removal the scan starts over
        // through recursion and ends when no entry matches.
        void removeMyGames(int gameNumber) {
            for (int i = 0; i < waitingToStartList.Count; i++) {
                if (Format.ToInt(waitingToStartList[i]["gameNumber"]) == gameNumber) {
                    waitingToStartList.RemoveAt(i);
                    removeMyGames(gameNumber);
                    return;
                }
            }
        }
        
        for (int i = 0; i < registeredPooledGames.Count; i++) {
            JSONObject item = registeredPooledGames[i];
            // Games entered from a game already in the list are skipped unless they are running.
            if (item.HasField("entranceFrom") && isExist(Format.ToInt(item["entranceFrom"])) && Format.ToString(item["gameState"]) != "Running") {
                //Add a leaderboard prize entry
            } else {                
                // A game number already added in this pass drops its earlier copies if this item
                // has entry indexes and is processed again; otherwise the item is skipped.
                if (isExist(Format.ToInt(item["gameNumber"]))) {
                    if (item["entryIndexes"].Count > 0) { //To remove items from the waiting to start list as the item has been run.
                        removeMyGames(Format.ToInt(item["gameNumber"]));
                    } else {
                        continue;
                    }
                }

                // && binds tighter than ||, so the item qualifies when either its gameState or its
                // state field is "Announced".
                if (item.HasField("gameState") && Format.ToString(item["gameState"]) == "Announced" ||
                    item.HasField("state") && Format.ToString(item["state"]) == "Announced"
                ) {
                    if (Format.ToBool(item["unjoiningAllowed"]) == true) {
                        int newItemEntryIndexesLength = 0; //If tournament will kick off 1 tournament will be added. If not so, the number of currently registered ST tournaments will be added.
                        // Each entry index yields one copy. With entryIndexes [3, 5] the loop adds
                        // two copies whose realEntryIndex is 3 and 5. Items without a title add
                        // nothing.
                        if (item["entryIndexes"].Count > 0) {
                            newItemEntryIndexesLength = item["entryIndexes"].Count;
                        } else {
                            if (item.HasField("entranceFrom") && !item.HasField("entryIndexes")) {
                                newItemEntryIndexesLength = 1;
                            }
                        }

                        for (int j = 0; j < newItemEntryIndexesLength; j++) {
                            if (item.HasField("title")) { //Add SNGs only
                                JSONObject copyJson = item.Copy();
                                copyJson.AddField("realEntryIndex", Format.ToInt(item["entryIndexes"][j]));
                                waitingToStartList.Add(copyJson);
                            }
                        }
                    }
                }
            }
        }

        // Destroys surplus rows from the end so the row count never exceeds the new list length.
        int originInstanceLength = waitingToStartList.Count;
        for (int j = waitingToStartInstanceList.Count - 1; j >= originInstanceLength; j--) {
            Destroy(waitingToStartInstanceList[j].gameObject);
            waitingToStartInstanceList.RemoveAt(j);
        }

        int instanceLength = waitingToStartInstanceList.Count;
        
        // Existing rows are reused by index and rows are created only for new indexes. New rows
        // copy the container's scale so they match rows already placed.
        for (int i = 0; i < waitingToStartList.Count; i++) {
            if (i >= instanceLength) {
                var newInstance = Instantiate(waitingToStartRow);
                newInstance.transform.SetParent(contentsForWaitingList.transform);
                newInstance.transform.localScale = new Vector2(contentsForWaitingList.localScale.x, contentsForWaitingList.localScale.y);
                newInstance.GetComponent<WaitingToStartRow>().setDataSet(waitingToStartList[i]);
                waitingToStartInstanceList.Add(newInstance);
                newInstance.GetComponent<WaitingToStartRow>().setDataSet(waitingToStartList[i]);
            } else {
                waitingToStartInstanceList[i].GetComponent<WaitingToStartRow>().setDataSet(waitingToStartList[i]);
            }
        }
        
        // Recounts the announced and running entries from the rebuilt list.
        setGameStates();
    }

    /// <summary>
    /// Ignored while inactive. A non-empty list switches the take-my-seat button to its "on" colors
    /// from colorConfig, or to the built-in defaults when that config is absent. An empty list
    /// leaves the colors as they are, and UpdateSkinColor sets the "off" ones.
    /// </summary>
    public void OnRegisteredPooledRunningGames(List<JSONObject> _registeredPooledRunningGames) {
        if (!this.gameObject.activeSelf)
            return;

        registeredPooledRunningGames = _registeredPooledRunningGames;
        if (registeredPooledRunningGames.Count > 0) {
            string bgColor = "#b51b1b", borderColor = "#ff0000", textColor = "#ffffff";

            if (Global.global.colorConfig.HasField("gameList") && Global.global.colorConfig["gameList"].HasField("takeMySeatButton")) {
                bgColor = Format.ToString(Global.global.colorConfig["gameList"]["takeMySeatButton"]["bgOn"]);
                borderColor = Format.ToString(Global.global.colorConfig["gameList"]["takeMySeatButton"]["borderOn"]);
                textColor = Format.ToString(Global.global.colorConfig["gameList"]["takeMySeatButton"]["textOn"]);
            }

            takeMySeatBtnBg.GetComponent<Image>().color = Format.ParseColor32(bgColor);
            takeMySeatBtnBorder.GetComponent<Image>().color = Format.ParseColor32(borderColor);
            takeMySeatBtnTxt.color = Format.ParseColor32(textColor);
        }
    }

    /// <summary>
    /// Runs only while the socket is connected. It restores the maximizer options, shows the
    /// spinner and requests both the jackpot data set and the registered games; the first
    /// DataSetResult turns the spinner off.
    /// </summary>
    void initWsPageLoad() {
        if (SocketController.socketManager.isConnected) {
            initMaximizerOptions();
            CommonUiLoading.loading.spinOn();
            SocketController.socketManager.getDataSetJackpots(false);
            SocketController.socketManager.fetchRegisteredGames();
        }
    }
    
    /// <summary>
    /// Waits 10 seconds and requests the data set with true. The resulting DataSetResult calls
    /// callPollingDataSet again, so polling continues for as long as results arrive.
    /// </summary>
    public IEnumerator pollingDataSet() {
        yield return new WaitForSeconds(10f);
        SocketController.socketManager.getDataSetJackpots(true);
    }

    /// <summary>
    /// Stopping the previous coroutine first keeps exactly one poll pending.
    /// </summary>
    public void callPollingDataSet() {
        if (pollingObj != null) {
            StopCoroutine(pollingObj);
        }
        pollingObj = StartCoroutine(pollingDataSet());
    }

    public void OnMessageInitPageLoad() {
        initWsPageLoad();
    }

    /// <summary>
    /// Only records the choice and asks for owned tickets. The flow continues in onSocketMessage:
    /// OwnedTicketsResult, then TicketUsableGamesResult when tickets exist, then
    /// calculateTryJoinMethod.
    /// </summary>
    public void OnClickedJackpotGame(JSONObject selectedItem) {
		this.selectedBuyInItem = selectedItem;
		this.isOwnedRequested = true;
        ws_tournament.wtournament.getOwnedTickets();
        CommonUiLoading.loading.spinOn ();
    }
    
    /// <summary>
    /// Confirm handler of the register popup. With MAX_RUNNING_CNT 4, a running count of 4 shows
    /// the limit alert and stops. A running count of 3 with entryJoinCnt 2 shows the alert, lowers
    /// entryJoinCnt to 1 and stops without joining. Otherwise join requests are queued per payment
    /// method.
    /// </summary>
    public void onClickRegisterBtn() {
        CommonUiLoading.loading.spinOn();
        RegisteredGamesController.rgames.GetRegisteredCount()
            .Then((runningCnt) => {
                if (runningCnt >= Global.global.MAX_RUNNING_CNT) {
                    string EnteriedMaximumTournamentNote = Format.ToString(Global.global.langCommonMessage["WL-maxgc-alert"]);
                    EnteriedMaximumTournamentNote = EnteriedMaximumTournamentNote.Replace("%1", Global.global.MAX_RUNNING_CNT.ToString());
                    CommonUiPopup.popup.openPopUpWithOneButton(
                            EnteriedMaximumTournamentNote, 99, null);
                    CommonUiLoading.loading.spinOff();

                    return;
                } else {
                    if ((runningCnt + this.entryJoinCnt) > Global.global.MAX_RUNNING_CNT) {
                        string EnteriedMaximumTournamentNote = Format.ToString(Global.global.langCommonMessage["WL-maxgc-alert"]);
                        EnteriedMaximumTournamentNote = EnteriedMaximumTournamentNote.Replace("%1", Global.global.MAX_RUNNING_CNT.ToString());
                        CommonUiPopup.popup.openPopUpWithOneButton(
                                EnteriedMaximumTournamentNote, 99, null);
                        CommonUiLoading.loading.spinOff();

                        this.entryJoinCnt = Global.global.MAX_RUNNING_CNT - runningCnt;
                        return;
                    }
                }

                // Tickets are queued one per serial with a join count of 1, taking up to
                // ttEntryJoinCnt serials in priority order.
                if (this.ttEntryJoinCnt > 0) {
                    priorityArray = TournamentTableService.tourneyTableService.getPriorityTicketArray(this.useableGameToTickets[Format.ToString(selectedBuyInItem["gameNumber"])],
                        this.useableTicketToDetails);

                    int len = 0;
                    for (int i = 0; i < priorityArray.Count; i++) {
                        JSONObject item = new JSONObject();
                        item.AddField("buyinItem", this.selectedBuyInItem);
                        item.AddField("buyinMethod", "Ticket Serial Number");
                        item.AddField("joinCnt", 1);
                        item.AddField("serialNumber", priorityArray[i]);
                        
                        this.tryJoinQueue.Add(item);
                        len++;
                        if (ttEntryJoinCnt == len)
                            break;
                    }
                }

                // Tournament dollars and cash each go in as one batched request. Their
                // serialNumber is the text "null", because _joinSngJackpot reads the serial only
                // for the ticket method.
                if (this.tdEntryJoinCnt > 0) {
                    JSONObject item = new JSONObject();
                    item.AddField("buyinItem", this.selectedBuyInItem);
                    item.AddField("buyinMethod", "Tournament Dollars");
                    item.AddField("joinCnt", this.tdEntryJoinCnt);
                    item.AddField("serialNumber", "null");

                    this.tryJoinQueue.Add(item);
                }

                if (this.cashEntryJoinCnt > 0) {
                    JSONObject item = new JSONObject();
                    item.AddField("buyinItem", this.selectedBuyInItem);
                    item.AddField("buyinMethod", "Cash");
                    item.AddField("joinCnt", this.cashEntryJoinCnt);
                    item.AddField("serialNumber", "null");

                    this.tryJoinQueue.Add(item);
                }
                // Sends the first request. The spinner stays on until the queue is empty.
                this.popTryJoin();
            })
            .Catch((Exception e) => { CommonUiLoading.loading.spinOff(); });
    }

    /// <summary>
    /// Sends the last queued request and then removes it. The remaining requests go out one per
    /// JoinResult through RunPopTryJoinCoroutine. An empty queue ends the chain and turns the
    /// spinner off, and so does any exception.
    /// </summary>
    public void popTryJoin() {
        try {
            if (this.tryJoinQueue.Count == 0) {
                // 호출 종료
                CommonUiLoading.loading.spinOff();
                return;
            }
            int lastIndex = this.tryJoinQueue.Count - 1;
            JSONObject lastItem = this.tryJoinQueue[lastIndex];

            this._joinSngJackpot(
                lastItem["buyinItem"], 
                Format.ToString(lastItem["buyinMethod"]),
                Format.ToInt(lastItem["joinCnt"]),
                Format.ToString(lastItem["serialNumber"])
            );

            this.tryJoinQueue.RemoveAt(lastIndex);

        } catch (Exception) {
            CommonUiLoading.loading.spinOff();
        }
    }

    /// <summary>
    /// The ticket method sends a single join with the serial parsed as an int. Other methods send
    /// the per-entry price with the entry count; with buyIn 1000 and buyInFee 100 the payment value
    /// is 1100.
    /// </summary>
    public void _joinSngJackpot(JSONObject item, string registerType, int entryCount, string serialNumber) {
        if (registerType == "Ticket Serial Number") {
            JSONObject payment = new JSONObject();
            payment.AddField("type", registerType);
            payment.AddField("value", int.Parse(serialNumber));
            ws_tournament.wtournament.tryJoin(Format.ToInt(item["gameNumber"]), payment);
        }
        else {
            JSONObject payment = new JSONObject();
            payment.AddField("type", registerType);
            payment.AddField("value", Format.ToLong(item["buyInMethods"]["buyIn"]) + Format.ToLong(item["buyInMethods"]["buyInFee"]));
            ws_tournament.wtournament.tryJoinForMultiEntries(Format.ToInt(item["gameNumber"]), payment, entryCount);
        }
    }

    /// <summary>
    /// Opens the first running registered game and also stores it in Global.global.selectedItem.
    /// </summary>
    public void OnClickTakeMySeats() {
        if (registeredPooledRunningGames.Count > 0) {
            Global.global.selectedItem = registeredPooledRunningGames[0];
            gameTable.gtable.gameStart(registeredPooledRunningGames[0], null);
        }
    }
    
    /// <summary>
    /// All tabs and scroll areas are reset first, then one is turned on. Any menu other than
    /// "Register" or "Maximizer" opens the waiting list. Maximizer leaves both tab buttons
    /// disabled.
    /// </summary>
    public void setMenuFilter(string menu) {
        registerMenuBtn.gameObject.GetComponent<CategoryButtonController>().setEnableButton(false);
        waitingListMenuBtn.gameObject.GetComponent<CategoryButtonController>().setEnableButton(false);
        scrollRectForRegister.gameObject.SetActive(false);
        scrollRectForMaximizer.gameObject.SetActive(false);
        scrollRectForWaitingList.gameObject.SetActive(false);

        if (menu == "Register") {
            registerMenuBtn.gameObject.GetComponent<CategoryButtonController>().setEnableButton(true);
            scrollRectForRegister.gameObject.SetActive(true);

            registerMenuBtn.GetComponent<CategoryButtonController>().setEnableButton(true);
            waitingListMenuBtn.GetComponent<CategoryButtonController>().setEnableButton(false);
        } else if (menu == "Maximizer") {
            scrollRectForMaximizer.gameObject.SetActive(true);

            registerMenuBtn.GetComponent<CategoryButtonController>().setEnableButton(false);
            waitingListMenuBtn.GetComponent<CategoryButtonController>().setEnableButton(false);
        } else {
            waitingListMenuBtn.gameObject.GetComponent<CategoryButtonController>().setEnableButton(true);
            scrollRectForWaitingList.gameObject.SetActive(true);

            registerMenuBtn.GetComponent<CategoryButtonController>().setEnableButton(false);
            waitingListMenuBtn.GetComponent<CategoryButtonController>().setEnableButton(true);
        }
    }

    /// <summary>
    /// Rebuilds all four groups so each row's visibility follows the new limit option.
    /// </summary>
    public void OnChangeLimitTypeOption() {
        setJackpotItems(false, JackpotItemType.CashHoldem);
        setJackpotItems(false, JackpotItemType.CashOmaha);
        setJackpotItems(false, JackpotItemType.SpecialHoldem);
        setJackpotItems(false, JackpotItemType.SpecialOmaha);
    }

    private bool lotteryPooledFilter(JSONObject item) {
        return gameTable.gtable.isLotteryInstance(item["displayGroup"]) && gameTable.gtable.isPooledInstance(item["displayGroup"]);
    }
    private bool pooledFilter(JSONObject item) {
        return gameTable.gtable.isPooledInstance(item["displayGroup"]);
    }

    /// <summary>
    /// Holdem rows must be No Limit and Omaha rows must be Pot Limit. Cancelled games are excluded.
    /// </summary>
    private bool holdemFilter(JSONObject item) {
        return Format.ToString(item["betLimitType"]) == "No Limit" && Format.ToString(item["gameType"]) == "Holdem" && Format.ToString(item["state"]) != "Cancelled";
    }
    
    private bool omahaFilter(JSONObject item) {
        return Format.ToString(item["betLimitType"]) == "Pot Limit" && Format.ToString(item["gameType"]) == "Omaha" && Format.ToString(item["state"]) != "Cancelled";
    }

    /// <summary>
    /// Adds the special-instance check to the lottery and pooled checks. cashGamesFilter does not
    /// exclude special games, so a special Holdem game also passes the CashHoldem test.
    /// </summary>
    private bool specialEventFilter(JSONObject item) {
        return gameTable.gtable.isSpecialInstance(item["displayGroup"]) && gameTable.gtable.isLotteryInstance(item["displayGroup"])
            && gameTable.gtable.isPooledInstance(item["displayGroup"]) && Format.ToString(item["state"]) != "Cancelled";
    }

    private bool cashGamesFilter(JSONObject item) {
        return gameTable.gtable.isLotteryInstance(item["displayGroup"]) && gameTable.gtable.isPooledInstance(item["displayGroup"]) && Format.ToString(item["state"]) != "Cancelled";
    }

    /// <summary>
    /// Writes display text into the game JSON in place. A missing maxLotteryPrize counts as 0 for
    /// the range check. Any prize from 100000000 up to, but not including, 150000000 is shown as
    /// the fixed "$1,000,000" text; other prizes are formatted.
    /// </summary>
    private void updateFilteredItem(JSONObject item) {
        bool isRTR = Format.ToString(item["buyInToPayout"]) == "RealToReal";
        string buyInText = Format.CentLongFlexFormatWithCent(Format.ToLong(item["buyInMethods"]["buyIn"]), isRTR);
        item.SetField("buyInText", buyInText);

        long lotteryPrize = item.HasField("maxLotteryPrize") ? Format.ToLong(item["maxLotteryPrize"]) : 0L;
        string prizePoolInText = (lotteryPrize >= 100000000L && lotteryPrize < 150000000L) ? "$1,000,000" : Format.CentLongFlexFormatWithCent(Format.ToLong(item["maxLotteryPrize"]), isRTR);
        item.SetField("prizePoolInText", prizePoolInText);
    }

	/// <summary>
	/// Rebuilds one group's rows from tableListData, reusing, adding or destroying instances. With
	/// isInitLoad true no new rows are created and only existing rows are updated; every call shown
	/// passes false.
	/// </summary>
	private void setJackpotItems(bool isInitLoad, JackpotItemType type)
	{
        List<RectTransform> itemList = null;
        if (type == JackpotItemType.CashOmaha)
        {
            itemList = jackpotCashOmahaItems;
        }
        else if (type == JackpotItemType.SpecialHoldem)
        {
            itemList = jackpotEventHoldemItems;
        }
        else if (type == JackpotItemType.SpecialOmaha)
        {
            itemList = jackpotEventOmahaItems;
        }
        else
        {
            itemList = jackpotCashHoldemItems;
        }

        Dictionary<JackpotKeyItem, JSONObject> dataSets = new Dictionary<JackpotKeyItem, JSONObject>();
        int dataSetCnt = 0;
        for (int i = 0; i < tableListData.Count; i++)
        {
            JSONObject currItem = tableListData[i];

            dataSetCnt++;

            bool isHoldem = type == JackpotItemType.CashHoldem && cashGamesFilter(currItem) && holdemFilter(currItem);
            bool isOmaha = type == JackpotItemType.CashOmaha && cashGamesFilter(currItem) && omahaFilter(currItem);
            bool isEventHoldem = type == JackpotItemType.SpecialHoldem && specialEventFilter(currItem) && holdemFilter(currItem);
            bool isEventOmaha = type == JackpotItemType.SpecialOmaha && specialEventFilter(currItem) && omahaFilter(currItem);
            // Matching games are keyed by buy-in plus maxLotteryPrize. A failing Add is swallowed,
            // so an item is kept only when no equal key is stored yet, and which keys count as
            // equal follows JackpotKeyItem's comparison.
            if (isHoldem || isOmaha || isEventHoldem || isEventOmaha) {
                updateFilteredItem(currItem);
                
                try {
                    JackpotKeyItem jackpotKeyItem = new JackpotKeyItem();
                    jackpotKeyItem.key = Format.ToString(currItem["buyInMethods"]["buyIn"]) + "_" + Format.ToString(currItem["maxLotteryPrize"]);
                    jackpotKeyItem.gameNumber = Format.ToString(currItem["gameNumber"]);
                    jackpotKeyItem.buyIn = Format.ToLong(currItem["buyInMethods"]["buyIn"]);
                    dataSets.Add(jackpotKeyItem, currItem);
                }
                catch(Exception)
                {
                    //already saved
                }
            }

        }

        Dictionary<JackpotKeyItem, JSONObject> sortedDict = new Dictionary<JackpotKeyItem, JSONObject>(dataSets);
        List<JackpotKeyItem> dictKeys = sortedDict.Keys.ToList();

        // Keeps the four highest buy-ins and then shows them in ascending order. With buy-ins 100,
        // 200, 500, 1000 and 2000 the rows show 200, 500, 1000, 2000.
        dictKeys = dictKeys.OrderBy(x => - x.buyIn).ToList();
        dictKeys = dictKeys.Take(4).ToList();
        dictKeys = dictKeys.OrderBy(x => x.buyIn).ToList();
        
        int originInstanceLength = dictKeys.Count;
        // Destroys surplus rows so this group never holds more rows than it has keys.
        for (int i = itemList.Count - 1; i >= originInstanceLength;  i--) {
            Destroy(itemList[i].gameObject);
            itemList.RemoveAt(i);

        }

        int sortedIndex = 0;
        int instanceLength = itemList.Count;

        foreach(JackpotKeyItem key in dictKeys)
        {
            if (sortedIndex >= instanceLength && isInitLoad == false)
            {
                // The row index is stored on the game JSON before the new row reads it.
                sortedDict[key].AddField("sortedIndex", sortedIndex);
                RectTransform newInstance = Instantiate(bodyRow);
                newInstance.transform.SetParent(contents.transform);
                newInstance.transform.localScale = new Vector3(contents.localScale.x, contents.localScale.y, contents.localScale.z);
                newInstance.GetComponent<JackpotBodyRowController>().setDataSet(sortedDict[key]);
                itemList.Add(newInstance);
            }

            // Each row is refreshed and shown only when its group matches the limit option, so the
            // hidden group's rows stay built.
            if (sortedIndex < itemList.Count)
            {
                itemList[sortedIndex].GetComponent<JackpotBodyRowController>().setDataSet(sortedDict[key]);
                if ((optionLimitType.value == 0 && type == JackpotItemType.CashHoldem) || (optionLimitType.value == 0 && type == JackpotItemType.SpecialHoldem)
                    || (optionLimitType.value == 1 && type == JackpotItemType.CashOmaha) || (optionLimitType.value == 1 && type == JackpotItemType.SpecialOmaha))
                {
                    itemList[sortedIndex].gameObject.SetActive(true);
                }
                else
                {
                    itemList[sortedIndex].gameObject.SetActive(false);
                }
            }
            
            sortedIndex++;

        }

    }
    
    /// <summary>
    /// Dispatches by header type. Only DataSetResult is handled while inactive; the join, unjoin
    /// and ticket paths either return early or only update state.
    /// </summary>
    public void onSocketMessage(JSONObject packet) {
        // Only data sets whose third class is "sit-and-go" belong to this lobby.
        if (Format.ToString(packet["header"]["type"]) == "DataSetResult" &&
            packet["payload"]["classes"].Count > 2 && 
            Format.ToString(packet["payload"]["classes"][2]) == "sit-and-go")
        {
            tableListData = Ws_common.wscommon.dataSetOriginListItem(tableListData, packet["payload"]);
            // Every group is rebuilt here so the group shown by the limit option stays current.
            setJackpotItems(false, JackpotItemType.CashHoldem);
            setJackpotItems(false, JackpotItemType.CashOmaha);
            setJackpotItems(false, JackpotItemType.SpecialHoldem);
            setJackpotItems(false, JackpotItemType.SpecialOmaha);

            if (isGetFirstItem == false)
            {
                isGetFirstItem = true;
                CommonUiLoading.loading.spinOff();
            }

            setGameStates();

            // Every accepted data set schedules the next poll.
            callPollingDataSet();
        }

        else if (Format.ToString(packet["header"]["type"]) == "JoinResult") {
            // Ignored while inactive. Each join result refreshes the registered games and counts,
            // then sends the next queued join after 0.4 seconds.
            if (!this.gameObject.activeSelf)
                return;

            SocketController.socketManager.fetchRegisteredGames();
            CommonUiLoading.loading.spinOff();
            this.setGameStates();
            
            StartCoroutine(this.RunPopTryJoinCoroutine());
        }

        else if (Format.ToString(packet["header"]["type"]) == "UnjoinResult") {
            if (!this.gameObject.activeSelf)
                return;

            SocketController.socketManager.fetchRegisteredGames();
            CommonUiLoading.loading.spinOff();
            this.setGameStates();            
        }

        else if (Format.ToString(packet["header"]["type"]) == "RegisteredGames") {
			for (int i = 0; i < packet ["payload"] ["elements"].Count; i++) {
				JSONObject item = packet ["payload"] ["elements"] [i];

				if (item.HasField ("gameState")
					&& Format.ToString (item ["gameState"]) == "Running"
					&& Format.ToString (item ["playType"]) == "SitGo"
					&& Format.indexOf (item ["displayGroup"], "Lottery") >= 0
					&& item.HasField ("entryIndexes")
					&& item ["entryIndexes"].Count > 0) {

					this.myGames.Add (item);
				}
			}
		}
		else if (Format.ToString (packet ["header"] ["type"]) == "OwnedTicketsResult") {
			this.useableTicketToDetails.Clear();
			JSONObject tickets = packet ["payload"] ["tickets"];
			JSONObject serialList = new JSONObject (JSONObject.Type.ARRAY);
			// i holds the ticket count and e is the index.
			for (int i = tickets.Count, e = 0; e < i; e++) {
				if (Format.ToString (tickets [e] ["state"]) != "Active") {
					continue;
				}

				tickets [e].AddField ("displayName", tickets [e]["name"].HasField("text") ? Format.ToString(tickets [e] ["name"]["text"]) : "");

				serialList.Add (Format.ToString (tickets [e] ["serial"]));
				this.useableTicketToDetails.Add (Format.ToString (tickets [e] ["serial"]), tickets [e]);
			}

			// With active tickets the flow waits for TicketUsableGamesResult. Without them the
			// game-to-ticket map is cleared and, if a click is pending, the calculation runs at
			// once.
			if (serialList.Count > 0) {
				ws_tournament.wtournament.getTicketUsableGames (serialList);
            }
            else
            {
                //티켓이 없는 케이스
                this.useableGameToTickets.Clear();
                if (this.isOwnedRequested)
                {
                    CommonUiLoading.loading.spinOff();
                    this.calculateTryJoinMethod();

                    this.isOwnedRequested = false;
                }
            }
            
		}

		else if (Format.ToString (packet ["header"] ["type"]) == "TicketUsableGamesResult") {
			this.useableGameToTickets.Clear();
			this.useableTicketToGames = packet ["payload"] ["ticketGames"];


			for (int i = 0; i < packet ["payload"] ["ticketGames"].Count; i++) {
				string tk = packet ["payload"] ["ticketGames"].keys [i];
				JSONObject item = packet ["payload"] ["ticketGames"] [i];
				for (int e = 0; e < item.Count; e++) {
					string gameNumber = Format.ToString (item [e]);
					if (!this.useableGameToTickets.ContainsKey (gameNumber)) {
						this.useableGameToTickets.Add (gameNumber, new JSONObject (JSONObject.Type.ARRAY));
					}

					if (Format.indexOf (this.useableGameToTickets [gameNumber], tk) < 0) {
						this.useableGameToTickets [gameNumber].Add (tk);
					}
				}
			}
			if (this.isOwnedRequested) {
				CommonUiLoading.loading.spinOff();
				this.calculateTryJoinMethod();

				this.isOwnedRequested = false;
			}
		}
    }

    /// <summary>
    /// The 0.4-second delay separates consecutive join requests.
    /// </summary>
    public IEnumerator RunPopTryJoinCoroutine() {
        yield return new WaitForSeconds(0.4f);
        this.popTryJoin();
    }

    /// <summary>
    /// Lets the caller recalculate the split for a different entry count without a new balance
    /// fetch. The promise resolves with the per-method counts as _calculateTryJoinMethod left them.
    /// </summary>
    public Promise<JSONObject> ReCalculateTryJoinMethod(int _entryJoinCnt = 1) {
        this.entryJoinCnt = _entryJoinCnt;

        return new Promise<JSONObject>((resolve, reject) => {

            if (this.selectedBuyInItem == null) {
                reject(new Exception("selectedBuyInItem is null"));
            }

            this._calculateTryJoinMethod();
            JSONObject result = new JSONObject();
            result.AddField("cashEntryJoinCnt", this.cashEntryJoinCnt);
            result.AddField("tdEntryJoinCnt", this.tdEntryJoinCnt);
            result.AddField("ttEntryJoinCnt", this.ttEntryJoinCnt);
            result.AddField("stEntryJoinCnt", this.stEntryJoinCnt);

            resolve(result);
        });
    }

    /// <summary>
    /// Fetches the cash balance, then computes the split for one entry. A total of 0 means no
    /// method can pay, so the money error is shown. Otherwise the register popup opens with counts,
    /// balances and ticket data, and its confirm runs onClickRegisterBtn. A failed balance fetch
    /// shows the default error.
    /// </summary>
    public void calculateTryJoinMethod() {
        if (this.selectedBuyInItem == null) {
            return;
        }
        
        CommonUiLoading.loading.spinOn();

        RestCash.restCash.getCashBalance()
            .Then(() => {
                this.entryJoinCnt = 1;
                this._calculateTryJoinMethod();

                if (this.entryJoinCnt == 0) {
                    string message = Format.ToString(Global.global.langCommonMessage["WL-money-error"]);
                    CommonUiPopup.popup.openPopUpWithOneButton(message, 99, null);
                    CommonUiLoading.loading.spinOff();

                    return;
                }

                try {
                    JSONObject registerData = new JSONObject();
                    registerData.AddField("entryJoinCnt"            , this.entryJoinCnt);
                    registerData.AddField("cashEntryJoinCnt"        , this.cashEntryJoinCnt);
                    registerData.AddField("tdEntryJoinCnt"          , this.tdEntryJoinCnt);
                    registerData.AddField("ttEntryJoinCnt"          , this.ttEntryJoinCnt);
                    registerData.AddField("stEntryJoinCnt"          , this.stEntryJoinCnt);
                    registerData.AddField("selectedBuyInItem"       , this.selectedBuyInItem);
                    registerData.AddField("ticketDisplayName"       , this.GetTicketDisplayName());
                    registerData.AddField("cashGameBalanceText"     , cashGameBalanceText);
                    registerData.AddField("cashGameBucksText"       , cashGameBucksText);
                    registerData.AddField("availableTicketCnt"      , this.GetTicketCount(Format.ToString(this.selectedBuyInItem["gameNumber"])));
                    registerData.AddField("registeredCnt"           , this.registeredCnt);
                    registerData.AddField("runningCnt"              , this.runningCnt);

                    CommonUiLoading.loading.spinOff();

                    CommonUiJackpotRegisterPopup.jackpotRegisterPopup.showJackpotRegiPopup(registerData, (JSONObject registerData) => {
                        onClickRegisterBtn();
                    });
                }
                catch(Exception)
                {
                }
            })
            .Catch(e => { 
                CommonUiLoading.loading.spinOff();
                CommonUiPopup.popup.onErrorPopupRequest("defaultError");
                
            });
    }

    /// <summary>
    /// Splits entryJoinCnt across payment methods from current balances and the selected game. It
    /// updates the counts, balance texts and selectedTicketSerial that the popup and
    /// onClickRegisterBtn read.
    /// </summary>
    public void _calculateTryJoinMethod() {
        if (this.selectedBuyInItem == null) {
            return;
        }

        this.buyInToPayout = Format.ToString(this.selectedBuyInItem["buyInToPayout"]);

        // RealToReal games show the cash balance; every other payout type shows play money.
        this.cashGameBalanceText = Format.KeyPadCommmaFormat(Format.CentFixFormat(Global.global.cashAmount, false), true);

        if (this.selectedBuyInItem != null &&
            Format.ToString(this.selectedBuyInItem["buyInToPayout"]) != "RealToReal"
        ) {
            this.cashGameBalanceText = Format.CentLongFlexFormatWithCent(Global.global.playMoney, false);
        }

        this.cashGameBucksText = Format.CentToTournamentDollorCurrencyFlexed(Global.global.tournamentDollars);


        this.userBalance = Global.global.cashAmount;
        this.userTourneyBucks = Global.global.tournamentDollars;

        JSONObject buyInMethods = this.selectedBuyInItem["buyInMethods"]["methods"];

		// Price of one entry: buyIn plus buyInFee when that field exists.
		int beforeBuyIn = Format.ToInt (this.selectedBuyInItem ["buyInMethods"] ["buyIn"]);
		if (this.selectedBuyInItem ["buyInMethods"].HasField ("buyInFee")) {
			beforeBuyIn += Format.ToInt (this.selectedBuyInItem ["buyInMethods"] ["buyInFee"]);
		}

        // Both operands are integral, so the division truncates before Floor. With 2500 tournament
        // dollars and a price of 1100, two entries are affordable. Tournament dollars count only
        // for RealToReal games.
        int availableTourneyCashCnt = (this.buyInToPayout == "RealToReal")
            ? (int)Math.Floor((double)(Global.global.tournamentDollars / beforeBuyIn))
            : 0;

        // RealToReal games divide the cash amount by the price and other payout types divide play
        // money. With 3000 cash and a price of 1100 the count is 2.
        int availableCashCnt = (this.buyInToPayout == "RealToReal")
            ? (int)Math.Floor((double)(Global.global.cashAmount / beforeBuyIn))
            : (int)Math.Floor((double)(Global.global.playMoney / beforeBuyIn));

		int ticketCnt = this.useableGameToTickets.ContainsKey (Format.ToString (this.selectedBuyInItem ["gameNumber"])) ? this.useableGameToTickets [Format.ToString (this.selectedBuyInItem ["gameNumber"])].Count : 0;

		// The ticket serial is chosen only for RealToReal games with a priority ticket; otherwise
		// it keeps its earlier value.
		if (this.buyInToPayout == "RealToReal"
			&& useableGameToTickets.ContainsKey (Format.ToString (this.selectedBuyInItem ["gameNumber"]))
			&& useableGameToTickets [Format.ToString (this.selectedBuyInItem ["gameNumber"])].Count > 0
			&& TournamentTableService.tourneyTableService.getPriorityTicket(useableGameToTickets [Format.ToString (this.selectedBuyInItem ["gameNumber"])], useableTicketToDetails) != null) {

            JSONObject priorityTicketData = TournamentTableService.tourneyTableService.getPriorityTicket(useableGameToTickets [Format.ToString (this.selectedBuyInItem ["gameNumber"])], useableTicketToDetails);
            this.selectedTicketSerial = Format.ToString(priorityTicketData["serial"]);
		}
        
        // A wanted count of zero is treated as one entry.
        if (this.entryJoinCnt == 0 ) {
            this.entryJoinCnt = 1;
        }

        // Tickets are filled first, then tournament dollars, then cash, each capped by what is
        // available. Wanting 4 with 1 ticket, 2 affordable in tournament dollars and 5 in cash
        // gives 1, 2 and 1.
        this.ttEntryJoinCnt = 0;
        this.stEntryJoinCnt = 0;
        this.tdEntryJoinCnt = 0;
        this.cashEntryJoinCnt = 0;
        if (this.entryJoinCnt < ticketCnt) {
            this.ttEntryJoinCnt = this.entryJoinCnt;
        }
        else {
            this.ttEntryJoinCnt = ticketCnt;
        }

        if (entryJoinCnt > this.ttEntryJoinCnt) {
            if (entryJoinCnt - ttEntryJoinCnt < availableTourneyCashCnt) {
                tdEntryJoinCnt = entryJoinCnt - ttEntryJoinCnt;
            }
            else {
                tdEntryJoinCnt = availableTourneyCashCnt;
            }
        }

        if (entryJoinCnt > (ttEntryJoinCnt + tdEntryJoinCnt) ) {
            if (entryJoinCnt - tdEntryJoinCnt - ttEntryJoinCnt < availableCashCnt) {
                cashEntryJoinCnt = entryJoinCnt - tdEntryJoinCnt - ttEntryJoinCnt;
            }
            else {
                cashEntryJoinCnt = availableCashCnt;
            }
        }

        // The total shrinks to what was covered. Wanting 4 with 1 ticket, 2 in tournament dollars
        // and no cash leaves 3, and nothing payable leaves 0.
        this.entryJoinCnt = this.ttEntryJoinCnt + this.tdEntryJoinCnt + this.cashEntryJoinCnt;

        if (this.entryJoinCnt > 0) {
            this.entryCnt = this.entryJoinCnt - 1;
        } else {
            this.entryCnt = 0;
        }
    }

    /// <summary>
    /// Toggles the maximizer, mirrors it to the global flag, redraws the controls and saves the
    /// options at once.
    /// </summary>
    public void OnClickMaximizerButton() {        
        balanceSwitch = !balanceSwitch;
        Global.global.balanceSwitchForMaximizer = balanceSwitch;
        setMaximizerTransformDisplay();
        saveMaximizerOptions();
    }

    /// <summary>
    /// Stored as JSON text under "autoRegistration_" plus the profile's externalName, so each
    /// profile keeps its own options. Omaha format with maximum-stake index 3 saves gameTypes
    /// ["Omaha"], betLimitTypes ["Pot Limit"] and maxStakes value 4000.
    /// </summary>
    private void saveMaximizerOptions() {
        JSONObject options = new JSONObject();
        JSONObject gameTypes = new JSONObject(JSONObject.Type.ARRAY);
        JSONObject betLimitTypes = new JSONObject(JSONObject.Type.ARRAY);

        if (gameFormatOptionDic[optionGameFormat.value] == "noLimit_Holdem") {
            gameTypes.Add("Holdem");
            betLimitTypes.Add("No Limit");
        } else if (gameFormatOptionDic[optionGameFormat.value] == "potLimit_Omaha") {
            gameTypes.Add("Omaha");
            betLimitTypes.Add("Pot Limit");
        }

        string balanceType = maxBalanceType;

        options.AddField("enabled", balanceSwitch);

        options.AddField("gameTypes", gameTypes);
        options.AddField("betLimitTypes", betLimitTypes);

        JSONObject maxStakes = new JSONObject();
        maxStakes.AddField("type", balanceType);
        maxStakes.AddField("value", maxBuyInOptionDic[optionMaxBuyIn.value]);
        options.AddField("maxStakes", maxStakes);

        JSONObject preferredStakes = new JSONObject();
        preferredStakes.AddField("type", balanceType);
        preferredStakes.AddField("value", favoriteBuyInOptionDic[optionFavouriteBuyIn.value]);
        options.AddField("preferredStakes", preferredStakes);

        options.AddField("reservedSpacesForPreferredStakes", optionIsSaveForPreferredStake.isOn ? 1 : 0);
        options.AddField("maxConcurrentPlayCount", maxMultiTableNumOptionDic[optionMaxMultiTableNum.value]);

        string externalName = Format.ToString(Global.global.profile["externalName"]);
        PlayerPrefs.SetString("autoRegistration_" + externalName, options.ToString());
    }

    /// <summary>
    /// Does nothing when this profile has no saved options. The saved "enabled" field is not read;
    /// the switch state comes from Global.global.balanceSwitchForMaximizer.
    /// </summary>
    private void initMaximizerOptions() {
        string externalName = Format.ToString(Global.global.profile["externalName"]);
        string saveKey = "autoRegistration_" + externalName;

        if (!PlayerPrefs.HasKey(saveKey))
            return;

        JSONObject options = new JSONObject(PlayerPrefs.GetString(saveKey));

        balanceSwitch = false;

        string limitType = Format.ToString(options["betLimitTypes"][0]) == "No Limit" ?
            "noLimit_" : "potLimit_";

        limitType += Format.ToString(options["gameTypes"][0]);

        // IndexOf over each dictionary's Values turns a stored value back into its dropdown index.
        optionGameFormat.value = gameFormatOptionDic.Values.ToList().IndexOf(limitType);
        optionMaxBuyIn.value = maxBuyInOptionDic.Values.ToList().IndexOf(Format.ToInt(options["maxStakes"]["value"]));
        optionFavouriteBuyIn.value = favoriteBuyInOptionDic.Values.ToList().IndexOf(Format.ToInt(options["preferredStakes"]["value"]));
        optionMaxMultiTableNum.value = maxMultiTableNumOptionDic.Values.ToList().IndexOf(Format.ToInt(options["maxConcurrentPlayCount"]));
        optionIsSaveForPreferredStake.isOn = Format.ToInt(options["reservedSpacesForPreferredStakes"]) == 1;

        // Balance type is restored through the click handlers, which do nothing while
        // balanceSwitch is on, so the saved switch state is loaded only after them.
        if (Format.ToString(options["maxStakes"]["type"]) == "Cash") {
            this.OnClickMaximizerRealMoney();
        } else {
            this.OnClickMaximierTourneyBucks();
        }
        balanceSwitch = Global.global.balanceSwitchForMaximizer;
        
        setMaximizerTransformDisplay();
    }

    /// <summary>
    /// Redraws the maximizer controls from balanceSwitch. While it is off the button reads TurnOn
    /// in the configured color, or a built-in default without a "common" config; while it is on the
    /// button reads TurnOff in grey.
    /// </summary>
    private void setMaximizerTransformDisplay() {
        string stateColor = "#ff0000";

        if (Global.global.colorConfig.HasField("common")) {
            stateColor = Format.ToString(Global.global.colorConfig["common"]["buttonBg"]);
        }
        
        maximizerTurnOnOffButtonText.GetComponent<TextMeshProUGUI>().SetText(
            balanceSwitch == false
            ? Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["TurnOn"])
            : Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["TurnOff"])
        );

        maximizerTurnOnOffButtonImg.GetComponent<Image>().color = balanceSwitch == false
            ? Format.ParseColor32(stateColor)
            : Format.ParseColor32("#757575");

        optionGameFormat.interactable = balanceSwitch == false;
        optionMaxBuyIn.interactable = balanceSwitch == false;
        optionFavouriteBuyIn.interactable = balanceSwitch == false;
        optionMaxMultiTableNum.interactable = balanceSwitch == false;
        optionIsSaveForPreferredStake.interactable = balanceSwitch == false;

        // Alpha 100 dims the labels, arrows and balance images while the switch is on.
        byte colorAlpha = balanceSwitch == true ? (byte)100 : (byte)255;
        labelOptionGameFormat.color
            = labelOptionMaxBuyIn.color
            = labelOptionFavouriteBuyIn.color
            = labelOptionMaxMultiTableNum.color
            = new Color32((byte)255, (byte)255, (byte)255, colorAlpha);

        arrowOptionGameFormat.GetComponent<Image>().color 
            = arrowOptionMaxBuyIn.GetComponent<Image>().color
            = arrowOptionFavouriteBuyIn.GetComponent<Image>().color
            = arrowOptionMaxMultiTableNum.GetComponent<Image>().color
            = imgOptionIsSaveForPreferredStake.GetComponent<Image>().color 
            = new Color32((byte)255, (byte)255, (byte)255, colorAlpha);

        maximizerRealMoneyText.GetComponent<TextMeshProUGUI>().color
            = maximizerTourneyBucksText.GetComponent<TextMeshProUGUI>().color
            = new Color32((byte)255, (byte)255, (byte)255, colorAlpha);

        maximizerRealMoneyOnRealImg.GetComponent<Image>().color
            = maximizerRealMoneyOnTourneyBucksImg.GetComponent<Image>().color
            = maximizerTourneyBucksOnRealImg.GetComponent<Image>().color
            = maximizerTourneyBucksOnTourneyBucksImg.GetComponent<Image>().color
            = new Color32((byte)255, (byte)255, (byte)255, colorAlpha);
    }

    /// <summary>
    /// Ignored while the maximizer is on, so the balance type can't change under active options.
    /// </summary>
    public void OnClickMaximizerRealMoney() {
        if (balanceSwitch == true) return;
        maxBalanceType = "Cash";
        maximizerRealMoneyOnPanel.gameObject.SetActive(true);
        maximizerTourneyBucksOnPanel.gameObject.SetActive(false);
    }

    public void OnClickMaximierTourneyBucks() {
        if (balanceSwitch == true) return;
        maxBalanceType = "Tournament Dollars";
        maximizerRealMoneyOnPanel.gameObject.SetActive(false);
        maximizerTourneyBucksOnPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Opens the jackpot information page set in the website config.
    /// </summary>
    public void OnClickLearnMore() {
        Application.OpenURL(Format.ToString(Global.global.websiteConfig["siteUrl"]["desktopWebsite"]["jackpotInform"]));
    }
    
    /// <summary>
    /// Returns before any change when no color config is loaded, so the Register tab is then not
    /// selected here. Otherwise it paints the backgrounds and sets the take-my-seat button to its
    /// "off" colors, from config or built-in defaults.
    /// </summary>
    public void UpdateSkinColor() {
        if (Global.global.colorConfig == null)
            return;

        string mainColor = "#102544";

        if (Global.global.colorConfig.HasField("common")) {
            mainColor = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
        }
        
        this.GetComponent<Image>().color = Format.ParseColor32(mainColor);
        filterPanel.GetComponent<Image>().color = Format.ParseColor32(mainColor);
        filterDisplayPanel.GetComponent<Image>().color = Format.ParseColor32(mainColor);
        tableBodyPanel.GetComponent<Image>().color = Format.ParseColor32(mainColor);
        scrollRectForRegister.GetComponent<Image>().color = Format.ParseColor32(mainColor);
        scrollRectForMaximizer.GetComponent<Image>().color = Format.ParseColor32(mainColor);
        scrollRectForWaitingList.GetComponent<Image>().color = Format.ParseColor32(mainColor);

        string bgOffColor = "#a3a3a3";            
        string borderOffColor = "#a3a3a3";
        string textOffColor = "#666666";            
        if (Global.global.colorConfig.HasField("gameList") && Global.global.colorConfig["gameList"].HasField("takeMySeatButton")) {
            bgOffColor = Format.ToString(Global.global.colorConfig["gameList"]["takeMySeatButton"]["bgOff"]);
            borderOffColor = Format.ToString(Global.global.colorConfig["gameList"]["takeMySeatButton"]["borderOff"]);
            textOffColor = Format.ToString(Global.global.colorConfig["gameList"]["takeMySeatButton"]["textOff"]);
        }
        takeMySeatBtnBg.GetComponent<Image>().color = Format.ParseColor32(bgOffColor);
        takeMySeatBtnBorder.GetComponent<Image>().color = Format.ParseColor32(borderOffColor);
        takeMySeatBtnTxt.color = Format.ParseColor32(textOffColor);

        this.setMenuFilter("Register");
    }

    /// <summary>
    /// The balance amounts are read when this runs, so the maximizer labels show the balances from
    /// that moment.
    /// </summary>
    public void SetLocalizableString() {
	    this.cashGamesTitle.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["jackpot"]["cash-game-btn"]));
        maximizerInfoText.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["jackpot"]["max-mobile-desc"]));
        gameFormatText.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["jackpot"]["max-detail-op0"]));
        maxBuyInPerGameText.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["jackpot"]["max-detail-op1"]));
        myFavouriteBuyInText.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["jackpot"]["max-detail-op2"]));
        maximumMultTableText.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["jackpot"]["max-detail-op3"]));
        saveForPreferredStakeText.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["jackpot"]["max-detail-op4"]));
        maximizerRealMoneyText.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["jackpot"]["cash-balance"]) + "\n" 
            + "("+ Format.CentLongFlexFormatWithCent(Global.global.cashAmount, true) + ")");
        maximizerTourneyBucksText.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["jackpot"]["tony-balance"]) + "\n" 
            + "(" + Format.CentToTournamentDollorCurrencyFlexed(Global.global.tournamentDollars) + ")");
        waitingToStartText.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["jackpot"]["wait-list-subject"]));

        learnMoreText.GetComponent<TextMeshProUGUI>().SetText("<u>" + Format.ToString(Global.global.langDesktopWebsiteView2["jackpot"]["learn-more"]) + "</u>");
    }

    /// <summary>
    /// Returns an empty string when there is no chosen serial or no stored name for it.
    /// </summary>
    private string GetTicketDisplayName() {
        if (this.selectedTicketSerial != null && this.useableTicketToDetails.ContainsKey(this.selectedTicketSerial) &&
            this.useableTicketToDetails[this.selectedTicketSerial].HasField("displayName")) {
            return Format.ToString(this.useableTicketToDetails[this.selectedTicketSerial]["displayName"]);
        }

        return "";
    }

    /// <summary>
    /// Returns the serial count as text, or "0" for an empty or unknown game number.
    /// </summary>
    private string GetTicketCount(string gameNumberStr = "") {
        if (gameNumberStr != "" && this.useableGameToTickets.ContainsKey(gameNumberStr)) {
            return this.useableGameToTickets[gameNumberStr].Count.ToString();
        }
        
        return "0";
    }

    /// <summary>
    /// Counts waiting-list entries whose gameState or state is "Announced", else "Running".
    /// gameState is checked first for each state name.
    /// </summary>
    public void setGameStates() {
        int registeredAnnouncedCnt = 0;
        int registeredRunningCnt = 0;

        for (int i = 0; i < waitingToStartList.Count; i++) {
            JSONObject currItem = waitingToStartList[i];
            
            if (Format.ToString(currItem["gameState"]) == "Announced" || Format.ToString(currItem["state"]) == "Announced") {
                registeredAnnouncedCnt++;
            } else if (Format.ToString(currItem["gameState"]) == "Running" || Format.ToString(currItem["state"]) == "Running") {
                registeredRunningCnt++;
            }
        }

        this.runningCnt = registeredRunningCnt;
        this.registeredCnt = registeredAnnouncedCnt;
    }
    
}
