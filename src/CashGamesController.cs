/*
 * Shows the lobby list of cash tables for one of three modes ("holdem", "omaha" or "rush") and
 * handles the blitz buy-in flow. On page load, initWsPageLoad sets the layout and loads the saved
 * filters. If a list is cached in Global for the mode, it is drawn first, and fresh data sets are
 * requested over the socket. Each DataSetsResult reaching onSocketMessage rebuilds cashListItem
 * and runs setFilteredData. That pass filters, decorates and sort-keys the items, fills the first
 * 15 rows, and leaves the rest to a batch coroutine. When all rows are bound, a 10-second poll
 * requests the next refresh. OnDisable stops both coroutines, destroys the rows and stores the
 * list back into the Global cache.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class CashGamesController : MonoBehaviour {
    /// <summary>
    /// Number of rows bound synchronously in setFilteredData; it is also the value
    /// targetBindingIndex returns to after a teardown.
    /// </summary>
    private const int DEFAULT_TABLE_LIST_ROW = 15;
    /// <summary>
    /// Number of extra rows that each run of addFilteredDataForDynamicLoad binds after the first
    /// screenful.
    /// </summary>
    private const int DEFAULT_TABLE_ADD_ROW = 10;

    /// <summary>
    /// Parent of every instantiated row. Resetting its anchoredPosition or offsetMax moves the list
    /// back to the top.
    /// </summary>
    public RectTransform contents;
    /// <summary>
    /// Template cloned for each row. Clones must carry a BodyRowController, because binding goes
    /// through GetComponent&lt;BodyRowController&gt;().setDataSet.
    /// </summary>
    public RectTransform bodyRow;
    public RectTransform tableBodyTransform;
    public RectTransform scrollRectTransform;
    public RectTransform filterTransform;
    public RectTransform filterStakesTransform;
    public RectTransform headerFilterBtn;
    /// <summary>
    /// Row instances in display order, so tableList[i] shows copyList[sortedKeyList[i]]. Rows are
    /// reused between refreshes, trimmed when the key list shrinks, and all destroyed in OnDisable.
    /// </summary>
    private List<RectTransform> tableList = new List<RectTransform>();
    /// <summary>
    /// Accumulated "cash" class data, merged response by response through
    /// Ws_common.dataSetOriginListItem. It is not cleared in OnDisable.
    /// </summary>
    private JSONObject cashOriginListItem = new JSONObject();
    /// <summary>
    /// Working list that every filtering pass reads. It is rebuilt from both origin objects on each
    /// DataSetsResult, copied into the Global cache slot for cashType on disable, and restored from
    /// that slot on load.
    /// </summary>
    private List<JSONObject> cashListItem = new List<JSONObject>();

    /// <summary>
    /// Maps each sort key to its item for the last filtering pass. Keys must be unique, because
    /// setFilteredData fills it with Dictionary.Add, which throws on a repeated key.
    /// </summary>
    private Dictionary<string, JSONObject> copyList;
    /// <summary>
    /// Keys of copyList, sorted with the default string comparer and then reversed, so the largest
    /// key is shown first.
    /// </summary>
    private List<string> sortedKeyList;
    /// <summary>
    /// Registration lists pushed in by the OnRegistered* callbacks. They stay null until the first
    /// callback, and checkRunningGameWithType treats null as "no match".
    /// </summary>
    private List<JSONObject> registeredBlitzGames;
    private List<JSONObject> registeredCashGames;
    private List<JSONObject> registeredWaitCashGames;
    /// <summary>
    /// Pending 10-second refresh. callPollingDataSet keeps at most one of these running.
    /// </summary>
    private Coroutine pollingObj;

    private List<JSONObject> cachedItem = new List<JSONObject>();
    /// <summary>
    /// Accumulated "zone-cash" class data. onSocketMessage appends it after the cash items.
    /// </summary>
    private JSONObject blitzOriginListItem = new JSONObject();
    /// <summary>
    /// Set by OnMessageInitPageLoad. It selects the filter section, the layout and the Global cache
    /// slot; any value other than "holdem" or "omaha" uses the blitz cache slot.
    /// </summary>
    public string cashType = "";
    /// <summary>
    /// Running batch coroutine that binds rows past the first DEFAULT_TABLE_LIST_ROW.
    /// </summary>
    private Coroutine pollingFirstLoadObj;
    /// <summary>
    /// False until the first DataSetsResult has been processed. While false, the spinner can show
    /// and every refresh may create rows. OnDisable resets it.
    /// </summary>
    private bool isGetFirstData;
    /// <summary>
    /// First sorted index the next batch binds. setFilteredData sets it to 15 before the batches
    /// start, and each batch moves it forward by up to 10.
    /// </summary>
    private int targetBindingIndex = DEFAULT_TABLE_LIST_ROW;

    // filter start////////////////////////////////////////////////////////////
    // filter button
    public RectTransform stakesHighBtn;
    public RectTransform stakesHighText;
    public RectTransform stakesMediumBtn;
    public RectTransform stakesMediumText;
    public RectTransform stakesLowBtn;
    public RectTransform stakesLowText;
    public RectTransform stakesMicroBtn;
    public RectTransform stakesMicroText;
    public RectTransform stakesPlayMoneyBtn;
    public RectTransform stakesPlayMoneyText;
    public RectTransform filterBtnText;

    /// <summary>
    /// Basic stakes filter, persisted under "pokerCashBasicFilter5". Its shape is stakesTypeV2 →
    /// mode ("holdem", "omaha", "rush") → five booleans: high, medium, low, micro, playmoney.
    /// </summary>
    JSONObject filter = new JSONObject();
    /// <summary>
    /// Detail filter, loaded from "pokerCashFilter5" and only read here. While it is null, every
    /// detail check passes.
    /// </summary>
    JSONObject filterDetail;
    // filter end ////////////////////////////////////////////////////////////

    // take my seat button
    public RectTransform takeMySeatBtn;
    public RectTransform takeMySeatBtnBorder;
    public RectTransform takeMySeatBtnBg;
    public Text takeMySeatBtnTxt;
    /// <summary>
    /// Set to true once the first blitz registration list arrives.
    /// </summary>
    private bool isGetFirstBlitzRegGame;

    // Use this for initialization
    void Start () {
        // Layout, skin and labels are set once here; list data loads only through
        // OnMessageInitPageLoad.
        UpdateViewWithReferenceResolution();
        UpdateSkinColor();
        SetLocalizableString();

    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Also called directly by reSetFilteredData to reuse this teardown, so the component stays
    /// enabled in that case.
    /// </summary>
    void OnDisable(){

        // Both coroutines are stopped first so that no delayed poll or batch touches rows
        // destroyed below.
        if (pollingObj != null)
        {
            StopCoroutine(pollingObj);
        }

        if (pollingFirstLoadObj != null)
        {
            StopCoroutine(pollingFirstLoadObj);
        }
        // After this reset, the next load shows the spinner again unless the mode's cache flag is
        // already set.
        isGetFirstData = false;
        // Walking backwards keeps RemoveAt from shifting rows that have not been visited yet.
        for (int i = tableList.Count - 1; i >= 0; i--)
        {
            Destroy(tableList[i].gameObject);
            tableList.RemoveAt(i);
        }

        // store last data
        if (cashType == "holdem") {
            Global.global.cachedHoldemItem = cashListItem.ToList();
            Global.global.isCachedHoldemData = true;
        } else if (cashType == "omaha") {
            Global.global.cachedOmahaItem = cashListItem.ToList();
            Global.global.isCachedOmahaData = true;
        } else {
            Global.global.cachedBlitzItem = cashListItem.ToList();
            Global.global.isCachedBlitzData = true;
        }
        // Cleared only after ToList has taken the snapshot, so the cached list keeps its items.
        cashListItem.Clear();
        targetBindingIndex = DEFAULT_TABLE_LIST_ROW;

    }

    private void setScrollUp(){
        // Setting offsetMax.y to 0 pins the content's top edge, which scrolls the list back to the
        // first row.
        contents.GetComponent<RectTransform>().offsetMax = new Vector2(contents.GetComponent<RectTransform>().offsetMax.x, 0);
    }

    public void OnRegisteredCashGames(List<JSONObject> _registeredCashGames)
    {
        // Updates that arrive while the panel is inactive are dropped. Items keep the last stored
        // list until a later callback.
        if (!this.gameObject.activeSelf)
        {
            return;
        }
        registeredCashGames = _registeredCashGames.ToList();
    }

    public void OnRegisteredWaitCashGames(List<JSONObject> _registeredWaitCashGames)
    {
        if (!this.gameObject.activeSelf)
        {
            return;
        }
        registeredWaitCashGames = _registeredWaitCashGames.ToList();
    }

    /// <summary>
    /// Rereads both filters from PlayerPrefs and refilters the current items. Passing false means
    /// no new rows are created unless the first data has not arrived yet.
    /// </summary>
    public void OnApplyDetailFilter(){
        loadFilterInfo();
        setFilteredData(false);
    }

    /// <summary>
    /// If no basic filter is saved, a default is built in which only "high" is on for each of the
    /// three modes, and it is saved at once. An empty detail-filter string leaves filterDetail at
    /// its previous value.
    /// </summary>
    void loadFilterInfo(){
        // filter
        string filterSting = PlayerPrefs.GetString("pokerCashBasicFilter5");

        // PlayerPrefs.GetString returns an empty string for a missing key, so the default branch
        // runs the first time.
        if (filterSting != "" && filterSting != null) {
            filter = new JSONObject(filterSting);
        } else {
            JSONObject filterStakesType = new JSONObject();

            JSONObject holdem = new JSONObject();
            holdem.AddField("high", true);
            holdem.AddField("medium", false);
            holdem.AddField("low", false);
            holdem.AddField("micro", false);
            holdem.AddField("playmoney", false);
            filterStakesType.AddField("holdem", holdem);

            JSONObject omaha = new JSONObject();
            omaha.AddField("high", true);
            omaha.AddField("medium", false);
            omaha.AddField("low", false);
            omaha.AddField("micro", false);
            omaha.AddField("playmoney", false);
            filterStakesType.AddField("omaha", omaha);

            JSONObject rush = new JSONObject();
            rush.AddField("high", true);
            rush.AddField("medium", false);
            rush.AddField("low", false);
            rush.AddField("micro", false);
            rush.AddField("playmoney", false);
            filterStakesType.AddField("rush", rush);
                    
            filter.AddField("stakesTypeV2", filterStakesType);

            // Persisting the default right away means later loads take the first branch.
            saveFilterToFile();
        }

        // filter detail
        string filterDetailString = PlayerPrefs.GetString("pokerCashFilter5");
        if (filterDetailString != null && filterDetailString != "") {
            filterDetail = new JSONObject(filterDetailString);
        }
    }

    void saveFilterToFile(){
        PlayerPrefs.SetString("pokerCashBasicFilter5", filter.ToString());
    }
        
    /// <summary>
    /// Called on every page entry. It sets the mode's layout, resets the scroll and syncs the
    /// filter buttons. While the socket is connected, it also shows the cached list and requests
    /// data sets, registered games and rail table tickets; the data set replies come back through
    /// onSocketMessage.
    /// </summary>
    private void initWsPageLoad(){
        if (cashType == "rush")
        {
            // Rush shifts the header and table body down to leave room for the take-my-seat
            // button, which is shown only in this mode.
            headerFilterBtn.GetComponent<RectTransform>().offsetMax = new Vector2(headerFilterBtn.GetComponent<RectTransform>().offsetMax.x, -135);
            tableBodyTransform.GetComponent<RectTransform>().offsetMax = new Vector2(tableBodyTransform.GetComponent<RectTransform>().offsetMax.x, -220);
            takeMySeatBtn.gameObject.SetActive(true);
        }
        else
        {
            headerFilterBtn.GetComponent<RectTransform>().offsetMax = new Vector2(headerFilterBtn.GetComponent<RectTransform>().offsetMax.x, 0);
            tableBodyTransform.GetComponent<RectTransform>().offsetMax = new Vector2(tableBodyTransform.GetComponent<RectTransform>().offsetMax.x, -160);
            takeMySeatBtn.gameObject.SetActive(false);
        }

        // init for scroll
        contents.anchoredPosition = new Vector2(0, 0);

        // filter
        loadFilterInfo();
        setFilterStakesView();

        // filter end
        if (!SocketController.socketManager.isConnected)
        {
            return;
        }

        // Loading the mode's cached snapshot lets setFilteredData draw rows before the server
        // answers.
        bool cached = false;
        if (cashType == "holdem") {
            cashListItem = Global.global.cachedHoldemItem.ToList();
            cached = Global.global.isCachedHoldemData;
        } else if (cashType == "omaha") {
            cashListItem = Global.global.cachedOmahaItem.ToList();
            cached = Global.global.isCachedOmahaData;
        } else {
            cashListItem = Global.global.cachedBlitzItem.ToList();
            cached = Global.global.isCachedBlitzData;
        }
        if (cached)
        {
            CommonUiLoading.loading.spinOn();
            // true forces rows up to DEFAULT_TABLE_LIST_ROW to be created even if isGetFirstData
            // is still set.
            setFilteredData(true);
            CommonUiLoading.loading.spinOff();
        }
        // The spinner is needed only when nothing cached can be shown. onSocketMessage turns it
        // off after the first DataSetsResult.
        if (!isGetFirstData && !cached)
        {
            CommonUiLoading.loading.spinOn();
        }
        // Passes false here, while the 10-second poll passes true.
        SocketController.socketManager.getDataSetsForCashGames(false);
        SocketController.socketManager.fetchRegisteredGames();

        ws_cash.wcash.sendMessage_FetchRailTableTickets();
    }

    /// <summary>
    /// Fires once, not in a loop. Polling repeats because the response reaches setFilteredData,
    /// which ends by scheduling this again (or the last batch does).
    /// </summary>
    public IEnumerator pollingDataSet()
    {
        yield return new WaitForSeconds(10f);
        SocketController.socketManager.getDataSetsForCashGames(true);
    }

    public void callPollingDataSet()
    {
        // Stopping the previous wait before starting a new one keeps only one refresh pending.
        if (pollingObj != null)
        {
            StopCoroutine(pollingObj);
        }
        pollingObj = StartCoroutine(pollingDataSet());
    }

    /// <summary>
    /// Compares each listed item's gameNumber with the first registered blitz game's, as strings.
    /// The loop does not break, so every matching item records selectedItem and calls gameStart
    /// with that registration's entryIndexes.
    /// </summary>
    public void OnClickTakeMySeatsForBlitz()
    {
        if (registeredBlitzGames.Count > 0)
        {
            for (int i = 0; i < cashListItem.Count; i++)
            {
                if (Format.ToString(cashListItem[i]["gameNumber"]) == Format.ToString(registeredBlitzGames[0]["gameNumber"]))
                {
                    Global.global.selectedItem = cashListItem[i];
                    gameTable.gtable.gameStart(cashListItem[i], registeredBlitzGames[0]["entryIndexes"]);
                } 
            }
        }
    }

    public void OnClickFilterButton()
    {

    }

    /// <summary>
    /// A selectedPlayView outside the three handled menus keeps the previous cashType.
    /// </summary>
    public void OnMessageInitPageLoad(){
        if (Global.global.selectedPlayView == LobbyMenu.CashGames)
        {
            cashType = "holdem";
        }
        else if (Global.global.selectedPlayView == LobbyMenu.OmahaGames)
        {
            cashType = "omaha";
        }
        else if (Global.global.selectedPlayView == LobbyMenu.BlitzGames)
        {
            cashType = "rush";
        }
        initWsPageLoad();
    }

    private void getcashOriginListItem(bool useCache){
        SocketController.socketManager.getDataSetsForCashGames(useCache);
    }

    /// <summary>
    /// Linear search for a registration entry. "blitz" matches gameNumber alone and ignores
    /// tableNumber. "cash" and "cash-wait" need both gameNumber and tableNumber to match. It
    /// returns the first hit, or null for an unknown type or a list not yet received.
    /// </summary>
    private JSONObject checkRunningGameWithType(string gameType, int gameNumber, int tableNumber) {
        JSONObject result = null;
        if (gameType == "blitz" && registeredBlitzGames != null) {
            for (int x = 0; x < registeredBlitzGames.Count; x++)
            {
                if (Format.ToInt(registeredBlitzGames[x]["gameNumber"]) == gameNumber)
                {
                    result = registeredBlitzGames[x];
                    break;
                }
            }
        } else if (gameType == "cash" && registeredCashGames != null) {
            for (int x = 0; x < registeredCashGames.Count; x++)
            {
                if (Format.ToInt(registeredCashGames[x]["gameNumber"]) == gameNumber && Format.ToInt(registeredCashGames[x]["tableNumber"]) == tableNumber)
                {
                    result = registeredCashGames[x];
                    break;
                }
            }
        } else if (gameType == "cash-wait" && registeredWaitCashGames != null) {
            for (int x = 0; x < registeredWaitCashGames.Count; x++)
            {
                if (Format.ToInt(registeredWaitCashGames[x]["gameNumber"]) == gameNumber && Format.ToInt(registeredWaitCashGames[x]["tableNumber"]) == tableNumber)
                {
                    result = registeredWaitCashGames[x];
                    break;
                }
            }
        }
        return result;
    }

    // filter start
    private void setFilterStakesView()
    {
        stakesHighBtn.gameObject.GetComponent<CategoryButtonController>().setEnableButton(Format.ToBool(filter["stakesTypeV2"][cashType]["high"]));
        stakesMediumBtn.gameObject.GetComponent<CategoryButtonController>().setEnableButton(Format.ToBool(filter["stakesTypeV2"][cashType]["medium"]));
        stakesLowBtn.gameObject.GetComponent<CategoryButtonController>().setEnableButton(Format.ToBool(filter["stakesTypeV2"][cashType]["low"]));
        stakesMicroBtn.gameObject.GetComponent<CategoryButtonController>().setEnableButton(Format.ToBool(filter["stakesTypeV2"][cashType]["micro"]));
        stakesPlayMoneyBtn.gameObject.GetComponent<CategoryButtonController>().setEnableButton(Format.ToBool(filter["stakesTypeV2"][cashType]["playmoney"]));
    }

    /// <summary>
    /// Makes the stakes choice single-select. Clicking the option already on does nothing.
    /// Otherwise the chosen key is turned on and every other key off; for example, with "high" on,
    /// clicking "low" leaves only "low" true. The result is saved, the buttons are refreshed, and
    /// the list is rebuilt on a later frame.
    /// </summary>
    public void setFilterStakesType(string stakesTypeV2) {
        if (Format.ToBool(filter["stakesTypeV2"][cashType][stakesTypeV2]))
        {
            return;
        }

        // The early return guarantees the current value is false, so the negation always writes
        // true.
        filter["stakesTypeV2"][cashType].SetField(stakesTypeV2, !Format.ToBool(filter["stakesTypeV2"][cashType][stakesTypeV2]));
        // ToDictionary takes a copy of the keys, so calling SetField inside the loop does not
        // change what is being enumerated.
        foreach(KeyValuePair<string, string> e in filter["stakesTypeV2"][cashType].ToDictionary()) {
            if (!e.Key.Equals(stakesTypeV2))
            {
                filter["stakesTypeV2"][cashType].SetField(e.Key, false);
            }
        }
        saveFilterToFile();

        setFilterStakesView();

        StartCoroutine(reSetFilteredData());
    }

    /// <summary>
    /// WaitForSeconds(0) resumes on a later frame. OnDisable then stops the coroutines, destroys
    /// the rows and caches cashListItem, and reading the same slot back restores those items for a
    /// full rebuild from the top. OnDisable leaves isGetFirstData false until the next
    /// DataSetsResult.
    /// </summary>
    IEnumerator reSetFilteredData() {
        yield return new WaitForSeconds(0f);
        OnDisable();
        if (cashType == "holdem") {
            cashListItem = Global.global.cachedHoldemItem.ToList();
        } else if (cashType == "omaha") {
            cashListItem = Global.global.cachedOmahaItem.ToList();
        } else {
            cashListItem = Global.global.cachedBlitzItem.ToList();
        }
        setFilteredData(true);
        setScrollUp();
    }

    /// <summary>
    /// Sorts an item into a stakes band by minStakes, or by smallBlind when minStakes is absent.
    /// PlayToPlay items count only as playmoney, at any stakes. Otherwise the bands are high ≥ 500,
    /// medium 100–499, low 25–99 and micro &lt; 25; for example, smallBlind 50 passes only when
    /// "low" is on. With no filter section for the mode, everything passes.
    /// </summary>
    private bool filterStakesType(JSONObject item) {
        // This guard lets modes without a saved section list every item.
        if (filter == null || !filter.HasField("stakesTypeV2") || !filter["stakesTypeV2"].HasField(cashType))
        {
            return true;
        }
        long min_limit_stakes = item.HasField("minStakes")? Format.ToLong(item["minStakes"]) : Format.ToLong(item["smallBlind"]);
        if (
            (Format.ToBool(filter["stakesTypeV2"][cashType]["playmoney"]) && Format.ToString(item["buyInToPayout"]) == "PlayToPlay") ||
            (Format.ToBool(filter["stakesTypeV2"][cashType]["high"]) && min_limit_stakes >= 500 && Format.ToString(item["buyInToPayout"]) != "PlayToPlay") ||
            (Format.ToBool(filter["stakesTypeV2"][cashType]["medium"]) && min_limit_stakes >= 100 && min_limit_stakes < 500 && Format.ToString(item["buyInToPayout"]) != "PlayToPlay") ||
            (Format.ToBool(filter["stakesTypeV2"][cashType]["low"]) && min_limit_stakes >= 25 && min_limit_stakes < 100 && Format.ToString(item["buyInToPayout"]) != "PlayToPlay") || 
            (Format.ToBool(filter["stakesTypeV2"][cashType]["micro"]) && min_limit_stakes < 25 && Format.ToString(item["buyInToPayout"]) != "PlayToPlay")
            )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Once maxPlayers exists, an item passes only if its seat count is checked. Seat counts other
    /// than 2, 3, 4, 6, 8 and 9 never pass, and nothing passes when every option is unchecked.
    /// </summary>
    private bool detailFilterMaxPlayers(JSONObject item) {
        if (filterDetail == null || !filterDetail.HasField("maxPlayers")) {
            return true;
        }
        
        if ((Format.ToBool(filterDetail["maxPlayers"]["HeadsUp"]) && Format.ToInt(item["seats"]) == 2) || 
            (Format.ToBool(filterDetail["maxPlayers"]["3Players"]) && Format.ToInt(item["seats"]) == 3) || 
            (Format.ToBool(filterDetail["maxPlayers"]["4Players"]) && Format.ToInt(item["seats"]) == 4) || 
            (Format.ToBool(filterDetail["maxPlayers"]["6Players"]) && Format.ToInt(item["seats"]) == 6) || 
            (Format.ToBool(filterDetail["maxPlayers"]["8Players"]) && Format.ToInt(item["seats"]) == 8) || 
            (Format.ToBool(filterDetail["maxPlayers"]["9Players"]) && Format.ToInt(item["seats"]) == 9)
            )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fixed Limit and blitz items always pass. The other categories are 7Day (ratholingExpiryTime
    /// 604800), Short (min buy-in ≥ 20× and max ≤ 50× pureMaxStakes), Standard (40× to 100×) and
    /// Cap (has capAmount). Since &amp;&amp; binds tighter than ||, each category is its own group.
    /// For example, with pureMaxStakes 200, a 4000–10000 range counts as Short but not Standard.
    /// </summary>
    private bool detailFilterBuyInType(JSONObject item) {
        if (filterDetail == null || !filterDetail.HasField("buyinType") || Format.ToString(item["betLimitType"]) == "Fixed Limit" || Format.ToBool(item["isBlitz"])) {
            return true;
        }

        // The AllInOrFold and BombPot categories are tested only when at least one of them is
        // checked; the else branch repeats the first four categories without them.
        if (Format.ToBool(filterDetail["buyinType"]["BombPot"]) || Format.ToBool(filterDetail["buyinType"]["AllInOrFold"])) 
        {
            if (Format.ToBool(filterDetail["buyinType"]["7Day"]) && item.HasField("ratholingExpiryTime") && Format.ToLong(item["ratholingExpiryTime"]) == 604800
                && !item.HasField("capAmount") && !Format.ToBool(item["isBombPot"]) && Format.ToString(item["betLimitType"]) != "All-in or Fold Limit" ||
                (!item.HasField("ratholingExpiryTime") || Format.ToLong(item["ratholingExpiryTime"]) != 604800) && (Format.ToBool(filterDetail["buyinType"]["Short"])
                     && Format.ToLong(item["buyInMethods"]["min"]) >= Format.ToLong(item["pureMaxStakes"]) * 20 && Format.ToLong(item["buyInMethods"]["max"]) <= Format.ToLong(item["pureMaxStakes"]) * 50
                     && !item.HasField("capAmount") && !Format.ToBool(item["isBombPot"]) && Format.ToString(item["betLimitType"]) != "All-in or Fold Limit") ||
                (!item.HasField("ratholingExpiryTime") || Format.ToLong(item["ratholingExpiryTime"]) != 604800) && (Format.ToBool(filterDetail["buyinType"]["Standard"])
                     && Format.ToLong(item["buyInMethods"]["min"]) >= Format.ToLong(item["pureMaxStakes"]) * 40 && Format.ToLong(item["buyInMethods"]["max"]) <= Format.ToLong(item["pureMaxStakes"]) * 100
                     && !item.HasField("capAmount") && !Format.ToBool(item["isBombPot"]) && Format.ToString(item["betLimitType"]) != "All-in or Fold Limit") ||
                (!item.HasField("ratholingExpiryTime") || Format.ToLong(item["ratholingExpiryTime"]) != 604800) && (Format.ToBool(filterDetail["buyinType"]["Cap"])
                     && item.HasField("capAmount") && !Format.ToBool(item["isBombPot"]) && Format.ToString(item["betLimitType"]) != "All-in or Fold Limit") ||
                item.HasField("betLimitType") && Format.ToString(item["betLimitType"]) == "All-in or Fold Limit" && Format.ToBool(filterDetail["buyinType"]["AllInOrFold"]) && !Format.ToBool(item["isBombPot"]) ||
                item.HasField("isBombPot") && Format.ToBool(item["isBombPot"]) && Format.ToBool(filterDetail["buyinType"]["BombPot"]) && Format.ToString(item["betLimitType"]) != "All-in or Fold Limit")
            {
                return true;
            }
            return false;
        } 
        else 
        {
            if (Format.ToBool(filterDetail["buyinType"]["7Day"]) && item.HasField("ratholingExpiryTime") && Format.ToLong(item["ratholingExpiryTime"]) == 604800
                && !item.HasField("capAmount") && !Format.ToBool(item["isBombPot"]) && Format.ToString(item["betLimitType"]) != "All-in or Fold Limit" ||
                (!item.HasField("ratholingExpiryTime") || Format.ToLong(item["ratholingExpiryTime"]) != 604800) && (Format.ToBool(filterDetail["buyinType"]["Short"])
                     && Format.ToLong(item["buyInMethods"]["min"]) >= Format.ToLong(item["pureMaxStakes"]) * 20 && Format.ToLong(item["buyInMethods"]["max"]) <= Format.ToLong(item["pureMaxStakes"]) * 50
                     && !item.HasField("capAmount") && !Format.ToBool(item["isBombPot"]) && Format.ToString(item["betLimitType"]) != "All-in or Fold Limit") ||
                (!item.HasField("ratholingExpiryTime") || Format.ToLong(item["ratholingExpiryTime"]) != 604800) && (Format.ToBool(filterDetail["buyinType"]["Standard"])
                     && Format.ToLong(item["buyInMethods"]["min"]) >= Format.ToLong(item["pureMaxStakes"]) * 40 && Format.ToLong(item["buyInMethods"]["max"]) <= Format.ToLong(item["pureMaxStakes"]) * 100
                     && !item.HasField("capAmount") && !Format.ToBool(item["isBombPot"]) && Format.ToString(item["betLimitType"]) != "All-in or Fold Limit") ||
                (!item.HasField("ratholingExpiryTime") || Format.ToLong(item["ratholingExpiryTime"]) != 604800) && (Format.ToBool(filterDetail["buyinType"]["Cap"])
                     && item.HasField("capAmount") && !Format.ToBool(item["isBombPot"]) && Format.ToString(item["betLimitType"]) != "All-in or Fold Limit")) 
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Checks the inclusive bounds against pureMaxStakes, the value updateFilteredItem sets, so it
    /// must run after decoration. For example, with Min on and MinValue 100, an item at 50 is
    /// rejected. Each bound applies only when its flag is on.
    /// </summary>
    private bool detailFilterStakes(JSONObject item) {
        if (filterDetail == null || !filterDetail.HasField("stakes")) {
            return true;
        }
        
        if ((Format.ToBool(filterDetail["stakes"]["Min"]) && Format.ToInt(item["pureMaxStakes"]) < Format.ToInt(filterDetail["stakes"]["MinValue"])) ||
            (Format.ToBool(filterDetail["stakes"]["Max"]) && Format.ToInt(item["pureMaxStakes"]) > Format.ToInt(filterDetail["stakes"]["MaxValue"])))
        {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// The same inclusive min/max test as detailFilterStakes, applied to the item's sitters count.
    /// </summary>
    private bool detailFilterSeatedPlayers(JSONObject item) {
        if (filterDetail == null || !filterDetail.HasField("seatedPlayer")) {
            return true;
        }
        
        if ((Format.ToBool(filterDetail["seatedPlayer"]["Min"]) && Format.ToInt(item["sitters"]) < Format.ToInt(filterDetail["seatedPlayer"]["MinValue"])) ||
            (Format.ToBool(filterDetail["seatedPlayer"]["Max"]) && Format.ToInt(item["sitters"]) > Format.ToInt(filterDetail["seatedPlayer"]["MaxValue"])))
        {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Whenever filterDetail exists, reads its hideTables section. Blitz items are exempt. A table
    /// counts as full when seats equals sitters, and as empty when sitters is 0. Each flag hides
    /// only its own case, and the item shows only if neither case hides it.
    /// </summary>
    private bool detailHideTables(JSONObject item) {
        if (filterDetail == null) {
            return true;
        }
        
        bool fullTable = true;
        if (Format.ToBool(filterDetail["hideTables"]["FullTable"]) && !Format.ToBool(item["isBlitz"])) {
            fullTable = Format.ToInt(item["seats"]) == Format.ToInt(item["sitters"])? false : true;
        }
        bool emptyTable = true;
        if (Format.ToBool(filterDetail["hideTables"]["EmptyTable"]) && !Format.ToBool(item["isBlitz"])) {
            emptyTable = Format.ToInt(item["sitters"]) > 0? true : false;
        }

        return fullTable && emptyTable;
    }

    /// <summary>
    /// Case-insensitive substring match on displayTitle. That field is written during decoration
    /// and key building, so this check relies on running after them.
    /// </summary>
    private bool detailFilterTitle(JSONObject item) {
        if (filterDetail == null || Format.ToString(filterDetail["title"]) == "") {
            return true;
        }
        
        return Format.ToString(item["displayTitle"]).ToLower().Contains(Format.ToString(filterDetail["title"]).ToLower());
    }

    // end filter

    private void updateFilteredItem(
        JSONObject _item
    ) {
        bool isRealMoney = Format.ToString(_item["buyInToPayout"]) ==  "RealToReal";
        // Fixed Limit uses minStakes and maxStakes and always formats with true. Other limits use
        // the blinds and format according to whether the table is RealToReal.
        string minStakes = Format.ToString(_item["betLimitType"]) == "Fixed Limit" ? Format.CentLongFlexFormatWithCent(Format.ToLong(_item["minStakes"]), true, -1) : Format.CentLongFlexFormatWithCent(Format.ToLong(_item["smallBlind"]), isRealMoney, -1);
        string maxStakes = Format.ToString(_item["betLimitType"]) == "Fixed Limit" ? Format.CentLongFlexFormatWithCent(Format.ToLong(_item["maxStakes"]), true, -1) : Format.CentLongFlexFormatWithCent(Format.ToLong(_item["bigBlind"]), isRealMoney, -1);
        _item.SetField("displayMinStakes", minStakes);
        _item.SetField("displayMaxStakes", maxStakes);

        string betLimitType = Format.ToString(_item["betLimitType"]);
        string min = _item.HasField("minStakes") ? Format.ToString(_item["minStakes"]) : Format.ToString(_item["smallBlind"]);
        string max = _item.HasField("maxStakes") ? Format.ToString(_item["maxStakes"]) : Format.ToString(_item["bigBlind"]);
        // pureMaxStakes is what the Short/Standard, stakes-range and title tests compare against.
        _item.SetField("pureMinStakes", min);
        _item.SetField("pureMaxStakes", max);
        
        string betLimitTypePretty = "NL";
        if (betLimitType == "Fixed Limit") 
        {
            betLimitTypePretty = "Fixed";
        } 
        else if (betLimitType == "Pot Limit") 
        {
            betLimitTypePretty = "PL";
        }
        
        if (_item.HasField("capAmount")) 
        {
            // When capAmount is present, the formatted cap amount is appended to the limit label.
            betLimitTypePretty += " CAP (" + Format.CentLongFlexFormatWithCent(Format.ToInt(_item["capAmount"]), isRealMoney, -1);    
        }
        _item.SetField("displayBetLimitType", betLimitTypePretty);

        string gameType = Format.ToString(_item["gameType"]) == "Holdem" ? "Hold'em" : Format.ToString(_item["gameType"]);
        _item.SetField("displayGameType", gameType);

        // An item counts as blitz when its displayGroup contains "Zone". The filters, the sort key
        // and the waiting rank all depend on this.
        _item.SetField("isBlitz", (Format.indexOf(_item["displayGroup"], "Zone") >= 0));
        _item.SetField("isBombPot", (_item.HasField("bombPotMultiplier")));

        // Integer division runs before Mathf.Round, so pots of 1000 or more are truncated to a
        // multiple of 100. For example, 1299 / 100 = 12, which gives 1200. Smaller pots are left
        // as they are.
        long displayAveragePot = Format.ToLong(_item["averagePot"]) / 100 >= 10 ? (long)Mathf.Round(Format.ToLong(_item["averagePot"]) / 100) * 100 : Format.ToLong(_item["averagePot"]);
        _item.SetField("displayAveragePot", Format.CentLongFlexFormatWithCent(displayAveragePot, isRealMoney, -1));

        if (!Format.ToBool(_item["isBlitz"]))
        {
            JSONObject runningGame = checkRunningGameWithType("cash-wait", Format.ToInt(_item["gameNumber"]), Format.ToInt(_item["tableNumber"]));
            // The rank comes from the waiting-list registration for the same game and table. It is
            // 0 when the player is not waiting, and only positive ranks get ordinal text.
            int waitingRank = runningGame != null && runningGame.HasField("waitingRank") ? Format.ToInt(runningGame["waitingRank"]) : 0;
            string displayWaitingRank = waitingRank > 0 ? Common.getOrdinal(waitingRank) : "0";
            _item.SetField("waitingRank", waitingRank);
            _item.SetField("displayWaitingRank", displayWaitingRank);
        }
        else
        {
            _item.SetField("waitingRank", 0);
            _item.SetField("displayWaitingRank", "N/A");
        }

        // Blitz registrations match on gameNumber alone. Cash registrations need a tableNumber and
        // must match both numbers.
        if (checkRunningGameWithType("blitz", Format.ToInt(_item["gameNumber"]), 0) != null || 
            (_item.HasField("tableNumber") && checkRunningGameWithType("cash", Format.ToInt(_item["gameNumber"]), Format.ToInt(_item["tableNumber"])) != null))
        {
            _item.SetField("isRegisteredGame", true);
        }
        else
        {
            _item.SetField("isRegisteredGame", false);
        }

        // getOrderKeyForCash runs right after this in setFilteredData and writes displayTitle
        // again, so its value is the one rows receive.
        string displayTitle = Format.ToBool(_item["isBlitz"]) ? "Blitz Poker" : Format.ToString(_item["title"]["text"]);
        if (Format.ToLong(_item["buyInMethods"]["min"]) >= Format.ToLong(_item["pureMaxStakes"]) * 20 && 
            Format.ToLong(_item["buyInMethods"]["max"]) <= Format.ToLong(_item["pureMaxStakes"]) * 50)
        {
            displayTitle += "("+ Global.global.langCommonMessage["Short"]?.ToString() + ")";
        }
        _item.SetField("displayTitle", displayTitle);
    }

    /// <summary>
    /// Splits items among the modes. Holdem drops Zone, 7-day, non-Holdem items, plus bomb-pot and
    /// password-protected tables unless isNextPahseAccount holds. Omaha drops Zone, Holdem, 7-day,
    /// bomb-pot and password-protected items for every account. Rush keeps only Zone items.
    /// </summary>
    private bool isBasicFilter(JSONObject _item) {
        bool result = true;
        if (cashType == "holdem") {
            if (Format.indexOf(_item["displayGroup"], "Zone") >= 0 || 
                (_item.HasField("ratholingExpiryTime") && Format.ToInt(_item["ratholingExpiryTime"]) == 604800) ||
                Format.ToString(_item["gameType"]) != "Holdem" ||
                (!Global.global.isNextPahseAccount() && (_item.HasField("bombPotMultiplier") || 
                (_item.HasField("passwordProtected") && Format.ToBool(_item["passwordProtected"]))))
                )
            {
                result = false;
            }
        } else if (cashType == "omaha") {
            if (Format.indexOf(_item["displayGroup"], "Zone") >= 0 || Format.ToString(_item["gameType"]) == "Holdem" || 
                (_item.HasField("ratholingExpiryTime") && Format.ToInt(_item["ratholingExpiryTime"]) == 604800) || 
                (_item.HasField("bombPotMultiplier") || (_item.HasField("passwordProtected") && Format.ToBool(_item["passwordProtected"]))))
            { 
                result = false;
            }
        } else if (cashType == "rush") {
            if (Format.indexOf(_item["displayGroup"], "Zone") < 0) {
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Builds a dash-joined key. After the ascending sort and reverse, higher keys come first:
    /// occupied tables, then more than 2 seats, then higher minimum stakes, then blitz over 7-day
    /// over others, then 6, 8, 9, 2 seats, then sitters, then game and table number. The padding
    /// makes the numbers compare correctly as text.
    /// </summary>
    private string getOrderKeyForCash(JSONObject _item)
    {
        string result = "";
        // 1depth : hasField in sitters
        long minStakes = Format.ToString(_item["betLimitType"]) == "Fixed Limit"? Format.ToLong(_item["minStakes"]) : Format.ToLong(_item["smallBlind"]);
        long maxStakes = Format.ToString(_item["betLimitType"]) =="Fixed Limit"? Format.ToLong(_item["maxStakes"]) : Format.ToLong(_item["bigBlind"]);
        
        // Items with no sitters field rank with empty tables.
        if (_item.HasField("sitters") && Format.ToInt(_item["sitters"]) > 0)
        {
            result = "1";        
        } 
        else
        {
            result = "0";        
        }
        // 2depth : seats is 2 or not(6-max no-limit check)
        if (Format.ToInt(_item["seats"]) > 2) {
            result += "-1";
        } else {
            result += "-0";
        }
        // 3depth : minLimitInTitle
        result += "-" + Common.pad(minStakes.ToString(), 20, '0');

        // 4depth : zone is last, sattelite is 2nd
        if (_item.HasField("isBlitz") && Format.ToBool(_item["isBlitz"]))
        {
            result += "-2";  // zone
        }
        else if (_item.HasField("ratholingExpiryTime") && Format.ToInt(_item["ratholingExpiryTime"]) == 604800) {
            result += "-1";  // satellite
        } else {
            result += "-0";
        }

        // 5depth : player count orderding
        switch(Format.ToString(_item["seats"])){
            case "6":
                result += "-4";
                break;
            case "8":
                result += "-3";
                break;
            case "9":
                result += "-2";
                break;
            case "2":
                result += "-1";
                break;
            default:
                result += "-0";
                break;
        }

        // 6depth 
        if (_item.HasField("sitters"))
        {
            // The raw sitters value is not padded, so at this level "9" sorts above "10".
            result += string.Format("-{0}", _item["sitters"]);
        }

        if (_item.HasField("isBlitz") && Format.ToBool(_item["isBlitz"]))
        {
            _item.SetField("displayTitle", "Blitz Poker");
        }
        else
        {
            _item.SetField("displayTitle", _item["title"]["text"]);
        }

        // Uses the same 20×–50× Short test, here against bigBlind or maxStakes, and appends a
        // fixed "(Short)" after a space.
        if (_item.HasField("title") && _item["title"].HasField("text") && Format.ToLong(_item["buyInMethods"]["min"]) >= maxStakes * 20 && Format.ToLong(_item["buyInMethods"]["max"]) <= maxStakes * 50)
        {
            string shortText = "(Short)";
            _item.SetField("displayTitle", string.Format("{0} {1}", Format.ToString(_item["title"]["text"]), shortText));
        }

        result += "-" + Common.pad(Format.ToString(_item["gameNumber"]), 12, '0');

        if (_item.HasField("tableNumber"))
        {
            result += "-" + Common.pad(Format.ToString(_item["tableNumber"]), 3, '0');
        } else {
            // Items without a tableNumber sort as table 001.
            result += "-001";
        }

        return result;
    }

    IEnumerator addFilteredDataForDynamicLoad()
    {
        // The 0.2-second wait spreads row creation over frames.
        yield return new WaitForSeconds(0.2f);

        // Starts at the first row that is missing when fewer rows exist than targetBindingIndex.
        // With 40 keys: batches cover 15–24, then 25–34, then 35–39 (45 ≥ 39 snaps to 40). After
        // that, 40 < 39 is false, so polling starts.
        int i = Math.Min(targetBindingIndex, tableList.Count);
        // Rows are appended in batches of DEFAULT_TABLE_ADD_ROW starting at targetBindingIndex,
        // or at the first missing row when that comes earlier.
        // When the next batch would reach the last key, targetCount snaps to the full count, so
        // the final batch can be shorter: with 30 keys and index 25, 35 >= 29 gives targetCount
        // 30.
        int targetCount = targetBindingIndex + DEFAULT_TABLE_ADD_ROW >= sortedKeyList.Count - 1? sortedKeyList.Count : targetBindingIndex + DEFAULT_TABLE_ADD_ROW;

        for (; i < targetCount; i++)
        {
            if (tableList.Count <= i) {
                // Each clone is parented under contents and scaled to match it, the same as in
                // setFilteredData.
                RectTransform row = Instantiate(bodyRow);

                // 신규생성
                row.transform.SetParent(contents.transform);
                row.transform.localScale = new Vector2(contents.transform.localScale.x, contents.transform.localScale.y);

                tableList.Add(row);
            }

            string sortKey = sortedKeyList[i];
            JSONObject _cur = copyList[sortKey];

            if (detailFilterAll(_cur))
            {
                tableList[i].GetComponent<BodyRowController>().setDataSet(copyList[sortKey]);
                tableList[i].gameObject.SetActive(true);
            }
            else
            {
                tableList[i].gameObject.SetActive(false);
            }
        }
        // More keys remain, so the next batch is scheduled. Polling starts only after the last
        // batch, so refreshes never interleave with a load in progress.
        if (targetCount < sortedKeyList.Count - 1){
            targetBindingIndex = targetCount;
            callAddFilteredDataForDynamicLoad();

        } else {
            callPollingDataSet();
        }
    }

    private void callAddFilteredDataForDynamicLoad()
    {
        // Restarting replaces any batch already in progress; the new run resumes from
        // targetBindingIndex.
        if (pollingFirstLoadObj != null)
        {
            StopCoroutine(pollingFirstLoadObj);
        }
        pollingFirstLoadObj = StartCoroutine(addFilteredDataForDynamicLoad());
    }

    /// <summary>
    /// Runs all six detail checks without short-circuit and ANDs the results. A failing item
    /// deactivates its row but keeps the slot, so row i still matches sorted key i.
    /// </summary>
    private bool detailFilterAll(JSONObject _item) {
        bool bMaxPlayers = detailFilterMaxPlayers(_item);
        bool bHideTables = detailHideTables(_item);
        bool bBuyInType = detailFilterBuyInType(_item);
        bool bTitle = detailFilterTitle(_item);
        bool bStakes = detailFilterStakes(_item);
        bool bSeatedPlayers = detailFilterSeatedPlayers(_item);
        return bMaxPlayers && bHideTables && bBuyInType && bTitle && bStakes && bSeatedPlayers;
    }

    /// <summary>
    /// Rebinds only the rows that already exist, in sorted order, and stops at the last row without
    /// creating any.
    /// </summary>
    private void setFilteredDataForStakes() {
        int j = 0;
        foreach(string key in sortedKeyList) {
            if (j >= tableList.Count) {
                break;
            }
            JSONObject _cur = copyList[key];

            if (detailFilterAll(_cur))
            {
                tableList[j].GetComponent<BodyRowController>().setDataSet(copyList[key]);
                tableList[j].gameObject.SetActive(true);
            }
            else
            {
                tableList[j].gameObject.SetActive(false);
            }
            j++;
        }
    }

    /// <summary>
    /// The main pipeline. It applies the mode and stakes filters to cashListItem, decorates each
    /// kept item and keys it for sorting, and trims surplus rows. It then binds up to the first 15
    /// rows here, creating rows only on an initial load or before the first data. Longer lists go
    /// to the batch coroutine; otherwise polling is scheduled.
    /// </summary>
    private void setFilteredData(bool isInitLoad) {
        bool cached = false;

        // Unlike the else branches elsewhere, only "rush" is matched here for the blitz cache
        // flag.
        if ((cashType == "holdem" && Global.global.isCachedHoldemData) || 
            (cashType == "omaha" && Global.global.isCachedOmahaData) ||
            (cashType == "rush" && Global.global.isCachedBlitzData)) {
            cached = true;
        }


        if (!isGetFirstData && !cached)
        {
            CommonUiLoading.loading.spinOn();
        }

        Dictionary<string, JSONObject> sortedDictionary = new Dictionary<string, JSONObject>();
        foreach (JSONObject item in cashListItem) {
            // Lets a next-phase account with "No Limit" selected see All-in or Fold tables in the
            // holdem list.
            bool isNewNoLimiteAccount = Global.global.isNextPahseAccount() && Global.global.selecedLimitType == "No Limit" && Format.ToString(item["betLimitType"]) == "All-in or Fold Limit";
            // An exception in any of these checks is swallowed with no continue, so the item is
            // kept and listed.
            try {
                if (cashType == "rush") {
                    if (!isBasicFilter(item) || !filterStakesType(item)) {
                        continue;
                    }
                } 
                else if (cashType == "omaha") 
                {
                    // Omaha also hides every All-in or Fold table and requires gameType to equal
                    // the game type selected in Global.
                    if (!isBasicFilter(item) 
                        || Format.ToString(item["betLimitType"]) == "All-in or Fold Limit" // as old user : always hide item with all-in limit
                        || Global.global.seletedGameType != Format.ToString(item["gameType"]) // filter game type as holdem and omaha
                        || !filterStakesType(item)
                        ) 
                    {
                        continue;
                    }
                } 
                else 
                {
                    // Holdem (and any mode not matched above) requires the selected limit type,
                    // except for the All-in or Fold allowance above.
                    if (!isBasicFilter(item) 
                        || (Global.global.selecedLimitType != Format.ToString(item["betLimitType"]) 
                            && !isNewNoLimiteAccount) // if user have exceptions at new policy(have not allin or fold safe), also show all-in or fold item as no-limit
                        || !filterStakesType(item)
                        ) 
                    {
                        continue;
                    }
                }
            } catch (Exception) {
                
            }

            updateFilteredItem(item);

            string _key = getOrderKeyForCash(item);

            // Dictionary.Add runs outside the try, so a repeated key throws here and ends the
            // pass.
            sortedDictionary.Add(_key, item);
        }

        copyList = new Dictionary<string, JSONObject>(sortedDictionary);
        sortedKeyList = copyList.Keys.ToList();
        sortedKeyList.Sort();
        sortedKeyList.Reverse();

        // destroy tables
        int removeListCnt = sortedKeyList.Count;
        // Only rows beyond the new key count are destroyed; the rest are rebound below.
        for (int x = tableList.Count - 1; x >= removeListCnt; x--)
        {
            Destroy(tableList[x].gameObject);
            tableList.RemoveAt(x);
        }

        // initial load
        int i = 0;
        // The row count before this pass. New rows are only added at positions from this index up
        // to 14.
        int targetCnt = tableList.Count;
        bool isFilterSync = false;
        foreach (string key in sortedKeyList)
        {
            if (isInitLoad || !isGetFirstData)
            {
                // Creates rows one per key until 15 exist. Each new row's item also gets a
                // sortedIndex field.
                if (tableList.Count < DEFAULT_TABLE_LIST_ROW && i >= targetCnt && i < DEFAULT_TABLE_LIST_ROW) {
                    copyList[key].AddField("sortedIndex", i);

                    RectTransform row = Instantiate(bodyRow);

                    // 신규생성
                    row.transform.SetParent(contents.transform);
                    row.transform.localScale = new Vector2(contents.transform.localScale.x, contents.transform.localScale.y);

                    tableList.Add(row);
                }
            }

            // On a non-initial refresh, fewer rows may exist than keys; keys past the last row are
            // skipped.
            if (i < tableList.Count) { // check error when filter
                JSONObject _cur = copyList[key];

                if (detailFilterAll(_cur))
                {
                    tableList[i].GetComponent<BodyRowController>().setDataSet(copyList[key]);
                    tableList[i].gameObject.SetActive(true);
                }
                else
                {
                    tableList[i].gameObject.SetActive(false);
                }
            }
            // add row for dynamic loading
            if (i >= DEFAULT_TABLE_LIST_ROW)
            {
                targetBindingIndex = DEFAULT_TABLE_LIST_ROW;
                callAddFilteredDataForDynamicLoad();
                isFilterSync = true;
                break;
            }
            i++;
        }

        // Mirrors the spinOn at the top of this method, using the same condition.
        if (!isGetFirstData && !cached)
        {
            CommonUiLoading.loading.spinOff();
        }

        if (!isFilterSync)
        {
            callPollingDataSet();
        }
    }


    /// <summary>
    /// Handles DataSetsResult by merging and refreshing the list. Handles JoinResult by starting
    /// the blitz table with Global.global.selectedItem and the returned entryIndexes, but only
    /// while active and in rush mode.
    /// </summary>
    public void onSocketMessage(JSONObject packet) {
        string packetType = Format.ToString(packet["header"]["type"]);
        if (packetType == "DataSetsResult") {
            for (int i = 0, _len = packet["payload"]["results"].Count; i < _len; i++) {
                JSONObject _item = packet["payload"]["results"][i];
                // The second entry of classes decides the target: "cash" merges into the cash
                // origin and "zone-cash" into the blitz origin. Results with any other class are
                // ignored.
                if (_item["classes"].Count > 0 && Format.ToString(_item["classes"][1]) == "cash") {
                    cashOriginListItem = Ws_common.wscommon.dataSetOriginListItem(cashOriginListItem, _item);
                } else if (_item["classes"].Count > 0 && Format.ToString(_item["classes"][1]) == "zone-cash") {
                    blitzOriginListItem = Ws_common.wscommon.dataSetOriginListItem(blitzOriginListItem, _item);
                }
            }

            // The list is rebuilt in full each time, with cash items first and then blitz items,
            // so it always mirrors the accumulated origins.
            cashListItem.Clear();
            for (int i = 0; i < cashOriginListItem.Count; i++)
            {
                cashListItem.Add(cashOriginListItem[i]);
            }
            for (int i = 0; i < blitzOriginListItem.Count; i++)
            {
                cashListItem.Add(blitzOriginListItem[i]);
            }
           
            setFilteredData(false);

            // The first response turns the spinner off whatever setFilteredData decided, and marks
            // data as received.
            if (!isGetFirstData) {
                CommonUiLoading.loading.spinOff();
                isGetFirstData = true;
            }
        } else if (packetType == "JoinResult") {
            if (!this.gameObject.activeSelf)
            {
                return;
            }
            if (cashType == "rush")
            {
                gameTable.gtable.gameStart(Global.global.selectedItem, packet["payload"]["result"]["entryIndexes"]);
            }
        }
    }

    /// <summary>
    /// Stores the list reference as passed and recolors the take-my-seat button. It uses the "on"
    /// colors when at least one registration exists, otherwise the "off" colors. Defaults are
    /// replaced by colorConfig's gameList.takeMySeatButton entries when present.
    /// </summary>
    public void OnRegisteredBlitzGames(List<JSONObject> _registeredCashGames)
    {
        if (!this.gameObject.activeSelf)
        {
            return;
        }
        registeredBlitzGames = _registeredCashGames;
        isGetFirstBlitzRegGame = true;

        if (registeredBlitzGames.Count > 0)
        {
            string bgOn = "#b51b1b";
            string borderOn = "#ff0000";
            string textOn = "#ffffff";
            if (Global.global.colorConfig.HasField("gameList") && Global.global.colorConfig["gameList"].HasField("takeMySeatButton"))
            {
                bgOn = Format.ToString(Global.global.colorConfig["gameList"]["takeMySeatButton"]["bgOn"]);
                borderOn = Format.ToString(Global.global.colorConfig["gameList"]["takeMySeatButton"]["borderOn"]);
                textOn = Format.ToString(Global.global.colorConfig["gameList"]["takeMySeatButton"]["textOn"]);
            }
            takeMySeatBtnBg.GetComponent<Image>().color = Format.ParseColor32(bgOn);
            takeMySeatBtnBorder.GetComponent<Image>().color = Format.ParseColor32(borderOn);
            takeMySeatBtnTxt.color = Format.ParseColor32(textOn);
        }
        else
        {
            string bgOff = "#a3a3a3";
            string borderOff = "#a3a3a3";
            string textOff = "#666666";
            if (Global.global.colorConfig.HasField("gameList") && Global.global.colorConfig["gameList"].HasField("takeMySeatButton"))
            {
                bgOff = Format.ToString(Global.global.colorConfig["gameList"]["takeMySeatButton"]["bgOff"]);
                borderOff = Format.ToString(Global.global.colorConfig["gameList"]["takeMySeatButton"]["borderOff"]);
                textOff = Format.ToString(Global.global.colorConfig["gameList"]["takeMySeatButton"]["textOff"]);
            }
            takeMySeatBtnBg.GetComponent<Image>().color = Format.ParseColor32(bgOff);
            takeMySeatBtnBorder.GetComponent<Image>().color = Format.ParseColor32(borderOff);
            takeMySeatBtnTxt.color = Format.ParseColor32(textOff);
        }
    }

    /// <summary>
    /// Asynchronous chain for joining blitz. A registered count of 4 or more shows error -10101.
    /// Otherwise the balance is refreshed and the buy-in popup opens. On confirm, the table count
    /// is checked against 4 minus GetPossibleGames, the balance is refreshed again and the cost is
    /// checked. tryJoinForRush is then sent, and its JoinResult arrives in onSocketMessage.
    /// </summary>
    public void OnClickedBlitzGame(JSONObject selectedItem)
    {
        CommonUiLoading.loading.spinOn();
        RegisteredGamesController.rgames.GetRegisteredCount().Then(runningCnt => {
            if (runningCnt >= 4)
            {
                CommonUiLoading.loading.spinOff();
                CommonUiPopup.popup.onErrorPopupRequest("-10101", null, false);
            }
            else 
            {
                RestCash.restCash.getCashBalance().Then(() => {
                    try {
                        JSONObject _propsObj = new JSONObject();
                        if (selectedItem != null)
                        {
                            // default buyin popup for blitz poker
                            _propsObj.AddField("runningCnt", GetPossibleGames());
                            _propsObj.AddField("displayMin", Format.ToString(selectedItem["buyInMethods"]["min"]));
                            _propsObj.AddField("displayMax", Format.ToString(selectedItem["buyInMethods"]["max"]));

                            _propsObj.AddField("defaultBuyin", selectedItem["buyInMethods"]["default"]);
                            // RealToReal items use "real" mode and the cash balance; any other
                            // payout type uses "fun" and play money.
                            _propsObj.AddField("mode", Format.ToString(selectedItem["buyInToPayout"]) == "RealToReal" ? "real" : "fun");
                            if (Format.ToString(selectedItem["buyInToPayout"]) == "RealToReal")
                            {
                                _propsObj.AddField("userAmount", Global.global.cashAmount);
                            }
                            else
                            {
                                _propsObj.AddField("userAmount", Global.global.playMoney);
                            }
                            _propsObj.AddField("tableName", GetBlitzBuyInPopupTitle(selectedItem));               
                        
                            CommonUiLoading.loading.spinOff();
                            CommonUiBuyInPopup.buyInPopup.OpenBuyInPopupForBlitz(_propsObj, (JSONObject buyInData) => {
                                if (buyInData != null)
                                {
                                    // For example, with 1 game already counted, at most 3 tables
                                    // are allowed; asking for 4 shows -10101.
                                    if (Format.ToInt(buyInData["numberOfTables"]) > 4 - GetPossibleGames())
                                    {
                                        // not enough available seats - minus RunningGames
                                        CommonUiLoading.loading.spinOff();
                                        CommonUiPopup.popup.onErrorPopupRequest("-10101", null, false);
                                        return;
                                    }
                                    RestCash.restCash.getCashBalance().Then(() => {
                                        try
                                        {
                                            // Cost is tables × per-table value. For example, 3 ×
                                            // 500 = 1500 is compared with the balance for the
                                            // item's payout type.
                                            int targetAmount = Format.ToInt(buyInData["numberOfTables"]) * Format.ToInt(buyInData["currencyPayload"]["value"]);
                                            long currentAmount = Format.ToString(selectedItem["buyInToPayout"]) == "RealToReal" ? Global.global.cashAmount : Global.global.playMoney;
                                            if (targetAmount > currentAmount)
                                            {
                                                // insufficient funds
                                                string errorMessage = Format.ToString(Global.global.langCommonMessage["WL-money-error"]);
                                                CommonUiPopup.popup.openPopUpWithOneButton(errorMessage, 99,  null);
                                                return;
                                            }
                                            else if (buyInData.HasField("currencyPayload") && buyInData.HasField("numberOfTables"))
                                            {
                                                // success 
                                                ws_cash.wcash.tryJoinForRush(
                                                    Format.ToInt(selectedItem["gameNumber"]),
                                                    buyInData["currencyPayload"],
                                                    Format.ToInt(buyInData["numberOfTables"])
                                                );
                                            }
                                            else
                                            {
                                                // invalid buyin cnt
                                                CommonUiPopup.popup.onErrorPopupRequest("defaultError", null, false);
                                            }
                                             
                                        } catch (Exception) {
                                            // call callback fail
                                        }
                                    }).Catch(e => {
                                        CommonUiLoading.loading.spinOff();
                                        // bring balance fail
                                    });
                                }
                            });
                        } 
                    } catch (Exception) {
                        CommonUiLoading.loading.spinOff();  // bring data from open buyin popup for blitz
                    }
                }).Catch(e => {
                    // bring balance fail
                    CommonUiLoading.loading.spinOff();
                    CommonUiPopup.popup.onErrorPopupRequest("defaultError", null, false);
                });
            }
        }).Catch(e => {
            CommonUiLoading.loading.spinOff(); // bring fail runningCnt
        });
    }

    /// <summary>
    /// Returns the registered-and-running count, not a number of free slots; callers subtract it
    /// from 4.
    /// </summary>
    private int GetPossibleGames()
    {
        return RegisteredGamesController.rgames.totalRegisteredAndRunningCnt;
    }

    /// <summary>
    /// Builds "min / max LIMIT GAMETYPE". For example, a No Limit Holdem item gives "&lt;min&gt; /
    /// &lt;max&gt; NO LIMIT HOLD'EM". Limit types other than No, Fixed and Pot leave the limit text
    /// empty.
    /// </summary>
    private string GetBlitzBuyInPopupTitle(JSONObject selectedItem)
    {
        string min = "";
        string max = "";
        string gameLimitType = "";
        string gameType = "";
        bool isPlayMoney = Format.ToString(selectedItem["buyInToPayout"]) ==  "RealToReal" ? false : true;
        // Fixed Limit shows minStakes/maxStakes; other limits show the blinds. isPlayMoney is true
        // for every payout except RealToReal.
        min = Format.ToString(selectedItem["betLimitType"]) == "Fixed Limit" ? Format.CentFixFormat(Format.ToInt(selectedItem["minStakes"]), isPlayMoney) : Format.CentFixFormat(Format.ToInt(selectedItem["smallBlind"]), isPlayMoney);
        max = Format.ToString(selectedItem["betLimitType"]) == "Fixed Limit" ? Format.CentFixFormat(Format.ToInt(selectedItem["maxStakes"]), isPlayMoney) : Format.CentFixFormat(Format.ToInt(selectedItem["bigBlind"]), isPlayMoney);

        if (Format.ToString(selectedItem["betLimitType"]) == "No Limit")
        {
            gameLimitType = "NO LIMIT";
        } 
        else if (Format.ToString(selectedItem["betLimitType"]) == "Fixed Limit")
        {
            gameLimitType = "FIXED LIMIT";
        } 
        else if (Format.ToString(selectedItem["betLimitType"]) == "Pot Limit")
        {
            gameLimitType = "POT LIMIT";
        }

        if (Format.ToString(selectedItem["gameType"]) == "Holdem")
        {
            gameType = "Hold'em".ToUpper();
        }
        else 
        {
            gameType = Format.ToString(selectedItem["gameType"]).ToUpper();
        }

        return min + " / " + max + " " + gameLimitType + " " + gameType;
        
    }
    public void UpdateSkinColor() {
        // Without a color config, nothing is recolored and the scene's colors stay.
        if (Global.global.colorConfig == null) {
            return;
        }
        
        // mainBg is applied to this panel, the table body, the scroll area and both filter panels.
        string mainBg = "#102544";
        if (Global.global.colorConfig.HasField("common")) {
            mainBg = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
        }                
        GetComponent<Image>().color = Format.ParseColor32(mainBg);
        tableBodyTransform.GetComponent<Image>().color = Format.ParseColor32(mainBg);
        scrollRectTransform.GetComponent<Image>().color = Format.ParseColor32(mainBg);
        filterTransform.GetComponent<Image>().color = Format.ParseColor32(mainBg);
        filterStakesTransform.GetComponent<Image>().color = Format.ParseColor32(mainBg);

        // take my seat button
        string bgOff = "#a3a3a3";
        string borderOff = "#a3a3a3";
        string textOff = "#666666";
        if (Global.global.colorConfig.HasField("gameList") && Global.global.colorConfig["gameList"].HasField("takeMySeatButton"))
        {
            bgOff = Format.ToString(Global.global.colorConfig["gameList"]["takeMySeatButton"]["bgOff"]);
            borderOff = Format.ToString(Global.global.colorConfig["gameList"]["takeMySeatButton"]["borderOff"]);
            textOff = Format.ToString(Global.global.colorConfig["gameList"]["takeMySeatButton"]["textOff"]);
        }
        takeMySeatBtnBg.GetComponent<Image>().color = Format.ParseColor32(bgOff);
        takeMySeatBtnBorder.GetComponent<Image>().color = Format.ParseColor32(borderOff);
        takeMySeatBtnTxt.color = Format.ParseColor32(textOff);
    }

    public void SetLocalizableString() {
        var globalCommonParams = Global.global.langDesktopWebsiteView2["global-common"];
        var btnsParams = Global.global.langDesktopWebsiteView2["btns"];
        stakesHighText.GetComponent<Text>().text = Format.ToString(globalCommonParams["high"]).ToUpper();
        stakesMediumText.GetComponent<Text>().text = Format.ToString(globalCommonParams["medium"]).ToUpper();
        stakesLowText.GetComponent<Text>().text = Format.ToString(globalCommonParams["low"]).ToUpper();
        stakesMicroText.GetComponent<Text>().text = Format.ToString(globalCommonParams["micro"]).ToUpper();
        // The play-money button takes its text from the "btns" table instead of "global-common".
        stakesPlayMoneyText.GetComponent<Text>().text = Format.ToString(btnsParams["play"]).ToUpper();
        filterBtnText.GetComponent<Text>().text = Format.ToString(globalCommonParams["Filters"]);
    }

    private void UpdateViewWithReferenceResolution()
    {
        float height = Screen.height;
        float width = Screen.width;
        // Compares the height/width ratio with the configured threshold. For example, 1080 / 1920
        // = 0.5625; at or below the threshold, the filter panel is 835 wide, otherwise 800.
        bool isQuitSmallTablet = height / width <= Global.global.referenceRateForSmallTablet ? true : false;

        // filter setting view
        filterStakesTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(isQuitSmallTablet? 835 : 800, filterStakesTransform.GetComponent<RectTransform>().sizeDelta.y);
    }
}
