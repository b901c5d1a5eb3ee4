/*
 * Shows the lobby's tournament list as pooled rows, either scheduled games or Sit & Go games
 * depending on tournamentType. DataSetsResult packets fill three origin lists. setListItem takes
 * from them the items for the current type, and setFilteredData writes display fields onto each
 * item, filters it by the chips and the saved detail filter, sorts it by an order key and binds it
 * to a row. setFilteredData then schedules the next refresh, so every redraw also restarts the
 * 10-second polling. Answers about registrations and tickets change only the flags the next redraw
 * writes. The chip picks live in Global, and OnDisable caches the last list so the next visit can
 * draw it at once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Tournament and Sit &amp; Go list, the sibling of CashGamesController. tournamentType "scheduled"
/// lists the scheduled tournaments; "sitgo" lists the Sit &amp; Go games (jackpot Lottery/Pooled ones
/// excluded) and the zone Sit &amp; Go (Cyclone) games. Rows pass the chips, whose picks live in
/// Global (state for scheduled lists, category, stakes), and the detail filter panel
/// (pokerScheduledFilter5 or pokerSngFilter5).
/// </summary>
public class TournamentGamesController : MonoBehaviour {
    public RectTransform contents;
    public RectTransform bodyRow;
    public RectTransform tableBodyTransform;
    public RectTransform scrollRectTransform;
    public RectTransform filterTransform;
    public RectTransform filterStateTransform;
    public RectTransform filterBtnText;
    /// <summary>
    /// Rows built so far. setFilteredData reuses them in order and destroys them only when fewer
    /// items match; OnDisable destroys them all.
    /// </summary>
    private List<RectTransform> tableList = new List<RectTransform>();
    /// <summary>
    /// The latest data for each class. A DataSetsResult replaces only the classes it carries, so
    /// the other two lists keep their earlier contents.
    /// </summary>
    private JSONObject sngOriginListItem = new JSONObject();
    private JSONObject scheduledOriginListItem = new JSONObject();
    private JSONObject zoneOriginListItem = new JSONObject();
    /// <summary>
    /// The items of the current type. They are the same objects as in the origin lists, so the
    /// display fields written onto them are stored there too.
    /// </summary>
    private List<JSONObject> tournamentListItem = new List<JSONObject>();
    /// <summary>
    /// Game numbers as strings, matched against each item's gameNumber to set isRegisteredThisGame.
    /// </summary>
    private List<string> registeredGameNumbers = new List<string>();
    private List<JSONObject> registeredBlitzSatelliteGames = new List<JSONObject>();
    /// <summary>
    /// The single pending refresh coroutine, or null before the first one starts.
    /// </summary>
    private Coroutine pollingObj;
    /// <summary>
    /// Stays false until the first DataSetsResult after the view is enabled. Until then,
    /// registration and ticket answers do not redraw, and OnDisable caches nothing.
    /// </summary>
    private bool isGetFirstData;
    public string tournamentType = "scheduled";

    /// <summary>
    /// The parsed saved detail filter, or null when nothing is saved; null lets every item pass
    /// detailFilterAll.
    /// </summary>
    JSONObject filterDetail;

    // Use this for initialization
    void Start () {
        UpdateSkinColor();
        SetLocalizableString();
    }

    void OnDisable() {
        // Leaving the view cancels the pending refresh so no request goes out while the view is
        // hidden.
        if (pollingObj != null) {
            StopCoroutine(pollingObj);
        }
        // All rows are destroyed, so the next visit builds its rows anew.
        for (int i = tableList.Count - 1; i >= 0; i--) {
            Destroy(tableList[i].gameObject);
            tableList.RemoveAt(i);
        }

        // store last data, so the next visit (also after a game scene) draws it before the server answers
        if (isGetFirstData) {
            if (tournamentType == "sitgo") {
                // ToList copies the list, so the Clear below leaves the cache intact; the
                // JSONObject items themselves are shared, not copied.
                Global.global.cachedSngListItem = tournamentListItem.ToList();
                Global.global.isCachedSngData = true;
            } else {
                Global.global.cachedScheduledListItem = tournamentListItem.ToList();
                Global.global.isCachedScheduledData = true;
            }
        }
        // After this reset, the next visit shows the spinner again unless a cache exists.
        isGetFirstData = false;
        tournamentListItem.Clear();
    }

    private void setScrollUp() {
        // A top offset of zero puts the rows back at the top of the scroll view after a filter
        // change.
        contents.offsetMax = new Vector2(contents.offsetMax.x, 0);
    }

    public void OnMessageInitPageLoad() {
        // Any play view other than SngGames counts as the scheduled list.
        tournamentType = Global.global.selectedPlayView == LobbyMenu.SngGames ? "sitgo" : "scheduled";
        // the home view starts the state filter as "Late Reg" (IntroViewController.Start): the chip "Late Registering"
        if (Global.global.selectedTournamentStateFilterCategory == "Late Reg") {
            Global.global.selectedTournamentStateFilterCategory = "Late Registering";
        }
        initWsPageLoad();
    }

    private void initWsPageLoad() {
        contents.anchoredPosition = new Vector2(0, 0);
        loadFilterInfo();
        setFilterChipsView();
        // Without a connection, the chips are still drawn, but nothing is requested and no spinner
        // runs.
        if (!SocketController.socketManager.isConnected) {
            return;
        }

        // A list cached by an earlier visit is drawn at once without a spinner; the requests below
        // later replace it.
        bool cached = tournamentType == "sitgo" ? Global.global.isCachedSngData : Global.global.isCachedScheduledData;
        if (cached) {
            tournamentListItem = (tournamentType == "sitgo" ? Global.global.cachedSngListItem : Global.global.cachedScheduledListItem).ToList();
            setFilteredData();
        } else {
            CommonUiLoading.loading.spinOn();
        }
        // The answers arrive asynchronously. Ticket and registration answers only redraw once
        // isGetFirstData is set, so their order against the data sets does not matter.
        SocketController.socketManager.getDataSetsForTournamentGames(false);
        SocketController.socketManager.fetchRegisteredGames();
        ws_tournament.wtournament.getOwnedTickets();
    }

    /// <summary>
    /// A single refresh 10 seconds later; setFilteredData restarts it after each DataSetsResult.
    /// </summary>
    public IEnumerator pollingDataSet() {
        yield return new WaitForSeconds(10f);
        SocketController.socketManager.getDataSetsForTournamentGames(true);
    }

    public void callPollingDataSet() {
        // Stopping any earlier coroutine keeps only one refresh pending, so each redraw pushes the
        // next request another 10 seconds out.
        if (pollingObj != null) {
            StopCoroutine(pollingObj);
        }
        pollingObj = StartCoroutine(pollingDataSet());
    }

    /// <summary>
    /// The seven lists of registeredGamesController (registered, running and ranked Sit &amp; Go and
    /// scheduled games and blitz satellites): every game in them is marked as the player's.
    /// </summary>
    public void OnRegisteredTournamentGames(List<JSONObject> _registeredSngGames, List<JSONObject> _registeredScheduledGames, List<JSONObject> _registeredSngRunningGames, List<JSONObject> _registeredScheduledRunningGames, List<JSONObject> _registeredBlitzSatelliteGames, List<JSONObject> _rankedSngGames, List<JSONObject> _rankedScheduledGames) {
        // While the view is inactive the lists are ignored, and registeredGameNumbers keeps its
        // older value until a later call.
        if (!this.gameObject.activeSelf) {
            return;
        }
        // All seven lists are flattened into game-number strings; an item is marked as registered
        // whatever list its number came from.
        registeredGameNumbers = _registeredSngGames.Concat(_registeredScheduledGames).Concat(_registeredSngRunningGames).Concat(_registeredScheduledRunningGames)
            .Concat(_registeredBlitzSatelliteGames).Concat(_rankedSngGames).Concat(_rankedScheduledGames).Select(game => Format.ToString(game["gameNumber"])).ToList();
        // Kept whole because OnClickRow needs each game's entryIndexes.
        registeredBlitzSatelliteGames = _registeredBlitzSatelliteGames;
        if (isGetFirstData) {
            setFilteredData();
        }
    }

    public void OnApplyDetailFilter() {
        // The filter panel has already saved its choices to PlayerPrefs, so they are read back
        // before the redraw.
        loadFilterInfo();
        setFilteredData();
        setScrollUp();
    }

    void loadFilterInfo() {
        // Each type has its own key, so the scheduled and Sit & Go lists keep separate detail
        // filters.
        string filterDetailString = PlayerPrefs.GetString(tournamentType == "sitgo" ? "pokerSngFilter5" : "pokerScheduledFilter5");
        filterDetail = filterDetailString != null && filterDetailString != "" ? new JSONObject(filterDetailString) : null;
    }

    // filter start
    private void setFilterChipsView() {
        // the state chips serve only the scheduled list
        filterStateTransform.gameObject.SetActive(tournamentType == "scheduled");
        // Passing true also finds inactive chips, so the hidden state chips keep the current pick
        // as well.
        foreach (CategoryButtonController chip in GetComponentsInChildren<CategoryButtonController>(true)) {
            if (chip.filterType == CategoryButtonFilterType.TournamentState) {
                // Only the chip whose categoryType equals the stored pick is enabled; display
                // chips compare against the enum's name.
                chip.setEnableButton(chip.categoryType == Global.global.selectedTournamentStateFilterCategory);
            } else if (chip.filterType == CategoryButtonFilterType.TournamentDisplay) {
                chip.setEnableButton(chip.categoryType == Global.global.selectedTournamentCategory.ToString());
            } else if (chip.filterType == CategoryButtonFilterType.TournamentStakes) {
                chip.setEnableButton(chip.categoryType == Global.global.selectedTournamentStakesFilterCategory);
            }
        }
    }

    public void setFilterStateType(string stateType) {
        // Tapping the chip that is already picked does nothing, so there is no redraw and no
        // scroll reset.
        if (Global.global.selectedTournamentStateFilterCategory == stateType) {
            return;
        }
        Global.global.selectedTournamentStateFilterCategory = stateType;
        reSetFilteredData();
    }

    /// <summary>
    /// The display chips pick the tournament category (a TournamentCategory name), which the header
    /// title shows too.
    /// </summary>
    public void setFilterDisplayType(string displayType) {
        TournamentCategory category;
        // A name that is not a TournamentCategory, or is the current pick, changes nothing.
        if (!Enum.TryParse(displayType, out category) || Global.global.selectedTournamentCategory == category) {
            return;
        }
        Global.global.selectedTournamentCategory = category;
        GetComponentInParent<LobbyController>().headerView.GetComponent<HeaderController>().SetHeaderTitle(Global.global.currentIntroView);
        reSetFilteredData();
    }

    public void setFilterStakesType(string stakesType) {
        if (Global.global.selectedTournamentStakesFilterCategory == stakesType) {
            return;
        }
        Global.global.selectedTournamentStakesFilterCategory = stakesType;
        reSetFilteredData();
    }

    private void reSetFilteredData() {
        setFilterChipsView();
        setFilteredData();
        setScrollUp();
    }

    private static bool hasGroup(JSONObject item, string group) {
        return item.HasField("displayGroup") && Format.indexOf(item["displayGroup"], group) >= 0;
    }

    private static string getString(JSONObject item, string key) {
        // A missing item or field gives an empty string, which the callers treat as unset.
        return item != null && item.HasField(key) ? Format.ToString(item[key]) : "";
    }

    private static long getLong(JSONObject item, string key) {
        // A missing item or field gives 0.
        return item != null && item.HasField(key) ? Format.ToLong(item[key]) : 0;
    }

    private static long getTotalBuyIn(JSONObject item) {
        // getLong turns a null or field-less buyInMethods into 0. Such an item totals 0, so it
        // counts as a Freeroll and falls into the micro stakes band.
        return getLong(item["buyInMethods"], "buyIn") + getLong(item["buyInMethods"], "buyInFee");
    }

    private static bool isCategory(JSONObject item, TournamentCategory category) {
        // Guaranteed, Satellite and Freeroll also match on their own fields; for example, an item
        // with satelliteNumber is a Satellite even without that display group.
        if (category == TournamentCategory.Guaranteed) {
            return getString(item, "isGuaranteed") == "true" || hasGroup(item, "Guaranteed");
        } else if (category == TournamentCategory.Satellite) {
            return hasGroup(item, "Satellite") || item.HasField("satelliteNumber");
        } else if (category == TournamentCategory.Freeroll) {
            return hasGroup(item, "Freeroll") || getTotalBuyIn(item) == 0;
        } else if (category == TournamentCategory.Etc) {
            // none of the named categories
            for (TournamentCategory c = TournamentCategory.Guaranteed; c <= TournamentCategory.Private; c++) {
                if (isCategory(item, c)) {
                    return false;
                }
            }
            return true;
        }
        // Every other category matches only a displayGroup entry named exactly like the enum
        // value.
        return hasGroup(item, category.ToString());
    }

    /// <summary>
    /// The cash list's stakes bands, on buy-in plus fee in cents: micro below 25, low 25-99, medium
    /// 100-499, high 500 or more. Play-money games match only the play band.
    /// </summary>
    private bool filterStakesType(JSONObject item) {
        string stakes = Global.global.selectedTournamentStakesFilterCategory;
        bool isPlayMoney = getString(item, "buyInToPayout") == "PlayToPlay";
        // Worked example: a buy-in of 100 plus a fee of 10 gives 110, which is medium. A
        // play-money game never matches high, medium, low or micro.
        long buyIn = getTotalBuyIn(item);
        if (stakes == "high") {
            return !isPlayMoney && buyIn >= 500;
        } else if (stakes == "medium") {
            return !isPlayMoney && buyIn >= 100 && buyIn < 500;
        } else if (stakes == "low") {
            return !isPlayMoney && buyIn >= 25 && buyIn < 100;
        } else if (stakes == "micro") {
            return !isPlayMoney && buyIn < 25;
        }
        // Any other stakes pick keeps only play-money games.
        return isPlayMoney;
    }

    private bool isBasicFilter(JSONObject item) {
        TournamentCategory category = Global.global.selectedTournamentCategory;
        // None and All skip the category test.
        if (category != TournamentCategory.None && category != TournamentCategory.All && !isCategory(item, category)) {
            return false;
        }
        // the rows' "Late Reg" is the chip "Late Registering"
        if (tournamentType == "scheduled" && getString(item, "displayState").Replace("Late Reg", "Late Registering") != Global.global.selectedTournamentStateFilterCategory) {
            return false;
        }
        return filterStakesType(item);
    }

    /// <summary>
    /// A group of the detail filter passes when one of the item's keys is on in it; keys the group
    /// does not hold are ignored, and an item with none of them passes.
    /// </summary>
    private bool detailFilterGroup(string group, params string[] keys) {
        // A filter without this group leaves the group open.
        if (!filterDetail.HasField(group)) {
            return true;
        }
        bool isKnown = false;
        foreach (string key in keys) {
            // A null key (a flag the item lacks) and a key the group does not list are both
            // skipped.
            if (key == null || !filterDetail[group].HasField(key)) {
                continue;
            }
            if (Format.ToBool(filterDetail[group][key])) {
                return true;
            }
            isKnown = true;
        }
        // Worked example: group {ReEntry:false, FreezeOut:true} and an item whose only key is
        // ReEntry. That key is off, so isKnown becomes true and the result is false. A FreezeOut
        // item returns true.
        return !isKnown;
    }

    private bool detailFilterAll(JSONObject item) {
        if (filterDetail == null) {
            return true;
        }

        string title = getString(filterDetail, "title");
        string tournamentId = getString(filterDetail, "tournamentId");
        // The title must appear in displayTitle, ignoring case; the tournament id must appear in
        // gameNumber as typed.
        if ((title != "" && !getString(item, "displayTitle").ToLower().Contains(title.ToLower())) ||
            (tournamentId != "" && !getString(item, "gameNumber").Contains(tournamentId))) {
            return false;
        }

        long buyIn = getTotalBuyIn(item);
        // The Min and Max flags switch each bound on. Both bounds compare buy-in plus fee and are
        // inclusive, so a value equal to a bound passes.
        if ((Format.ToBool(filterDetail["buyin"]["Min"]) && buyIn < Format.ToLong(filterDetail["buyin"]["MinValue"])) ||
            (Format.ToBool(filterDetail["buyin"]["Max"]) && buyIn > Format.ToLong(filterDetail["buyin"]["MaxValue"]))) {
            return false;
        }

        // game type keys as the filter panels name them: NoLimitHoldem, PotLimitOmahaH/L, AOFOmaha, 5CardOmahaH/L, 7CardStud ...
        string gameType = getString(item, "gameType");
        string betLimitType = getString(item, "betLimitType");
        string limit = betLimitType == "No Limit" ? "NoLimit" : betLimitType == "Pot Limit" ? "PotLimit" : betLimitType == "All-in or Fold Limit" ? "AOF" : "Limit";
        // Worked examples: gameType "Holdem" with "No Limit" gives NoLimitHoldem; "Omaha H/L" with
        // "Pot Limit" gives PotLimitOmahaH/L; "7Stud H/L" gives 7CardStudH/L. A 5Card game carries
        // no limit prefix.
        string gameTypeKey = gameType.StartsWith("5Card") ? gameType.Replace(" ", "")
            : gameType.StartsWith("7Stud") ? gameType.Replace("7Stud", "7CardStud").Replace(" ", "")
            : limit + gameType.Replace(" ", "");

        bool isReEntry = getLong(item, "maxReEntryCount") > 0;
        bool isReBuy = getString(item, "rebuyEnable") == "true";
        string speed = getString(item, "betSpeedType");
        long seats = getLong(item, "seats");
        // Nine seats give 7/8/9Max. Zero or one seat gives null, which the group ignores, so such
        // an item passes the maxPlayers group.
        string maxPlayers = seats == 2 ? "HeadsUp" : seats == 3 ? "3Max" : seats == 4 ? "4Max" : seats == 5 || seats == 6 ? "6Max" : seats >= 7 ? "7/8/9Max" : null;

        // An item can carry several format keys (ReEntry and BountyKnockout, for example), and one
        // of them switched on is enough. For speed, "HyperTurbo" and any other value ending in
        // Turbo map to HyperTurbo, and anything else, empty included, maps to Normal.
        return detailFilterGroup("gameType", gameTypeKey)
            && detailFilterGroup("format", isReEntry ? "ReEntry" : null, isReBuy ? "ReBuy" : null, !isReEntry && !isReBuy ? "FreezeOut" : null,
                Format.ToBool(item["isBounty"]) || Format.ToBool(item["isPko"]) ? "BountyKnockout" : null,
                Format.ToBool(item["isOndemand"]) ? "OnDemand" : null, hasGroup(item, "TimeBased") ? "TimeBased" : null)
            && detailFilterGroup("speed", speed == "Turbo" ? "Turbo" : speed.EndsWith("Turbo") ? "HyperTurbo" : "Normal")
            && detailFilterGroup("state", getString(item, "displayState").Replace(" ", ""))
            && detailFilterGroup("maxPlayers", maxPlayers);
    }
    // end filter

    /// <summary>
    /// Sets the display fields TournamentBodyRowController reads, in the way the tournament lobby
    /// shows its qualifiers.
    /// </summary>
    private void updateFilteredItem(JSONObject _item) {
        bool isZone = Format.ToBool(_item["isCyclone"]);
        bool isReal = getString(_item, "buyInToPayout") == "RealToReal";
        string gameNumber = getString(_item, "gameNumber");
        int registeredPlayers = (int)getLong(_item, "registeredPlayers");
        long minRegistrationPlayers = getLong(_item, "minRegistrationPlayers");
        long maxRegistrationPlayers = getLong(_item, "maxRegistrationPlayers");

        // displayTitle and displayState are written here and read by the filters, so
        // updateFilteredItem must run before isBasicFilter and detailFilterAll.
        _item.SetField("displayTitle", _item.HasField("title") ? getString(_item["title"], "text") : "");

        // Zone games show their registered count. Other games show their start time, or the
        // minimum player count (for example "6 Players") when they have no start time.
        if (isZone) {
            _item.SetField("displayStartTime", Format.appendComma(registeredPlayers) + " Players");
        } else if (_item.HasField("startTime") || _item.HasField("startedTime")) {
            _item.SetField("displayStartTime", DateFormat.getCommonDateStringForMcAll(getString(_item, _item.HasField("startTime") ? "startTime" : "startedTime")));
        } else {
            _item.SetField("displayStartTime", minRegistrationPlayers + " Players");
        }

        long buyInFee = getLong(_item["buyInMethods"], "buyInFee");
        // The fee is appended only when it is positive, giving "buy-in+fee"; isReal picks the
        // money format.
        string displayBuyIn = Format.CentLongFlexFormatWithCent(getLong(_item["buyInMethods"], "buyIn"), isReal);
        if (buyInFee > 0) {
            displayBuyIn += "+" + Format.CentLongFlexFormatWithCent(buyInFee, isReal);
        }
        _item.SetField("displayBuyIn", displayBuyIn);

        string state = getString(_item, "state");
        string registrationState = getString(_item, "registrationState");
        // The checks run in order: Cancelled wins; Running while still Registering gives Late Reg;
        // Registering, or Announced with every seat taken, gives Registering; Announced, Running
        // and Finished show as they are; anything else stays Hidden.
        string displayState = "Hidden";
        if (state == "Cancelled") { // a cancelled game keeps its registration state
            displayState = state;
        } else if (state == "Running" && registrationState == "Registering") {
            displayState = "Late Reg";
        } else if (registrationState == "Registering" || (state == "Announced" && registeredPlayers == maxRegistrationPlayers)) {
            displayState = "Registering";
        } else if (state == "Announced" || state == "Running" || state == "Finished") {
            displayState = state;
        }
        _item.SetField("displayState", displayState);
        // The label is looked up with the spaces removed (Late Reg becomes LateReg); Hidden shows
        // the raw state instead.
        _item.SetField("displayMlState", displayState == "Hidden" ? state : Format.ToString(Global.global.langDesktopWebsiteView2["tournament"][displayState.Replace(" ", "")]));

        // Scheduled, on-demand and zone games show the registered count alone; a fixed-size Sit & Go shows "registered / minimum".
        bool isOndemand = hasGroup(_item, "OnDemand") || (tournamentType == "sitgo" && minRegistrationPlayers < maxRegistrationPlayers);
        if (tournamentType == "scheduled" || isOndemand || isZone) {
            _item.SetField("displayEnrolled", Format.appendComma(registeredPlayers));
        } else {
            // Worked example: a fixed-size Sit & Go with 3 registered and a minimum of 6 shows "3
            // / 6".
            _item.SetField("displayEnrolled", Format.appendComma(registeredPlayers) + " / " + Format.appendComma((int)minRegistrationPlayers));
        }

        _item.SetField("isOndemand", isOndemand);
        _item.SetField("isBounty", _item.HasField("bounty") || getString(_item, "bountyEnable") == "true");
        _item.SetField("isPko", hasGroup(_item, "ProgressiveKnockout"));
        _item.SetField("isRandomBounty", hasGroup(_item, "RandomBounty"));
        // Filled from useableGameToTickets, so this flag only updates when the next redraw runs
        // after TicketUsableGamesResult.
        _item.SetField("isOwnedTicket", Global.global.useableGameToTickets.ContainsKey(gameNumber));
        _item.SetField("isRegisteredThisGame", registeredGameNumbers.Contains(gameNumber));
    }

    /// <summary>
    /// Zone games first, then games without a start time, then by start time; equal starts by
    /// buy-in, then game number.
    /// </summary>
    private string getOrderKey(JSONObject _item) {
        string startTime = _item.HasField("startTime") ? getString(_item, "startTime") : getString(_item, "startedTime");
        long startTicks = startTime != "" ? DateFormat.getSecForLong(startTime) : 0;
        // The leading digit puts zone games (0) ahead of games without a start time (1) and timed
        // games (2).
        string result = Format.ToBool(_item["isCyclone"]) ? "0" : startTicks == 0 ? "1" : "2";
        // Each part is padded to a fixed width with '0', so the ordinal sort compares the parts
        // field by field.
        result += "-" + Common.pad(startTicks.ToString(), 20, '0');
        result += "-" + Common.pad(getTotalBuyIn(_item).ToString(), 15, '0');
        result += "-" + Common.pad(getString(_item, "gameNumber"), 12, '0');
        return result;
    }

    private void setListItem() {
        tournamentListItem.Clear();
        if (tournamentType == "scheduled") {
            foreach (JSONObject item in scheduledOriginListItem.list) {
                // Items are marked here because onSocketMessage never sets isCyclone; OnClickRow
                // and getOrderKey rely on it.
                item.SetField("isCyclone", false);
                tournamentListItem.Add(item);
            }
            return;
        }
        foreach (JSONObject item in sngOriginListItem.list) {
            // Lottery and Pooled Sit & Go games are the jackpots' list
            if (hasGroup(item, "Lottery") || hasGroup(item, "Pooled")) {
                continue;
            }
            item.SetField("isCyclone", false);
            tournamentListItem.Add(item);
        }
        // a zone game opens its table at once (gameTable.gameStart), which only next-phase accounts may
        if (Global.global.isNextPahseAccount()) {
            foreach (JSONObject item in zoneOriginListItem.list) {
                item.SetField("isCyclone", true);
                tournamentListItem.Add(item);
            }
        }
    }

    private void setFilteredData() {
        // Two items with the same order key keep only the later one; the game number in the key
        // makes this rare.
        Dictionary<string, JSONObject> sortedDictionary = new Dictionary<string, JSONObject>();
        foreach (JSONObject item in tournamentListItem) {
            // An item whose fields do not read is left out.
            try {
                updateFilteredItem(item);
                if (isBasicFilter(item) && detailFilterAll(item)) {
                    sortedDictionary[getOrderKey(item)] = item;
                }
            } catch (Exception) {
            }
        }
        List<string> sortedKeyList = sortedDictionary.Keys.ToList();
        // An ordinal sort keeps the padded keys in character order, independent of culture.
        sortedKeyList.Sort(StringComparer.Ordinal);

        // Rows beyond the matching items are destroyed; the others are reused.
        for (int x = tableList.Count - 1; x >= sortedKeyList.Count; x--) {
            Destroy(tableList[x].gameObject);
            tableList.RemoveAt(x);
        }
        for (int i = 0; i < sortedKeyList.Count; i++) {
            if (i >= tableList.Count) {
                // New rows are parented under contents and take its scale.
                RectTransform row = Instantiate(bodyRow);
                row.transform.SetParent(contents.transform);
                row.transform.localScale = new Vector2(contents.transform.localScale.x, contents.transform.localScale.y);
                tableList.Add(row);
            }
            TournamentBodyRowController rowController = tableList[i].GetComponent<TournamentBodyRowController>();
            // Set before setDataSet because a reused row may have shown the other list type.
            rowController.tournamentType = tournamentType;
            rowController.setDataSet(sortedDictionary[sortedKeyList[i]]);
            tableList[i].gameObject.SetActive(true);
        }

        // Every redraw, including chip changes and ticket answers, restarts the 10-second refresh.
        callPollingDataSet();
    }

    public void onSocketMessage(JSONObject packet) {
        string packetType = Format.ToString(packet["header"]["type"]);
        if (packetType == "DataSetsResult") {
            // classes end in sit-and-go or scheduled ([games, tournament, x]) or zone-sit-and-go ([games, zone-sit-and-go])
            for (int i = 0, _len = packet["payload"]["results"].Count; i < _len; i++) {
                JSONObject _item = packet["payload"]["results"][i];
                // A result with no classes gives an empty class name and is dropped.
                string lastClass = _item["classes"].Count > 0 ? Format.ToString(_item["classes"][_item["classes"].Count - 1]) : "";
                if (lastClass == "sit-and-go") {
                    // The stored list and the new result go to dataSetOriginListItem, and its
                    // return value replaces the stored list.
                    sngOriginListItem = Ws_common.wscommon.dataSetOriginListItem(sngOriginListItem, _item);
                } else if (lastClass == "scheduled") {
                    scheduledOriginListItem = Ws_common.wscommon.dataSetOriginListItem(scheduledOriginListItem, _item);
                } else if (lastClass == "zone-sit-and-go") {
                    zoneOriginListItem = Ws_common.wscommon.dataSetOriginListItem(zoneOriginListItem, _item);
                }
            }
            // setListItem clears and rebuilds the list from the origin lists, so the items of all
            // earlier packets still show.
            setListItem();
            setFilteredData();

            // The spinner stops only on the first answer; later polls refresh the list silently.
            if (!isGetFirstData) {
                CommonUiLoading.loading.spinOff();
                isGetFirstData = true;
            }
        } else if (packetType == "OwnedTicketsResult") {
            // Active tickets only; the games they buy into come with TicketUsableGamesResult.
            Global.global.useableTicketToDetails.Clear();
            Global.global.useableGameToTickets.Clear();
            JSONObject serialList = new JSONObject(JSONObject.Type.ARRAY);
            foreach (JSONObject ticket in packet["payload"]["tickets"].list) {
                // Only tickets in the Active state are kept; a used or expired ticket marks no
                // game.
                if (Format.ToString(ticket["state"]) != "Active") {
                    continue;
                }
                Global.global.useableTicketToDetails[Format.ToString(ticket["serial"])] = ticket;
                serialList.Add(Format.ToString(ticket["serial"]));
            }
            // With no active ticket no request is sent, so useableGameToTickets stays empty and
            // isOwnedTicket turns false at the next redraw.
            if (serialList.Count > 0) {
                ws_tournament.wtournament.getTicketUsableGames(serialList);
            }
        } else if (packetType == "TicketUsableGamesResult") {
            JSONObject ticketGames = packet["payload"]["ticketGames"];
            // ticketGames is keyed by ticket serial: keys[i] is the serial whose game list is
            // ticketGames[i].
            for (int i = 0; i < ticketGames.Count; i++) {
                foreach (JSONObject game in ticketGames[i].list) {
                    string gameNumber = Format.ToString(game);
                    if (!Global.global.useableGameToTickets.ContainsKey(gameNumber)) {
                        Global.global.useableGameToTickets.Add(gameNumber, new JSONObject(JSONObject.Type.ARRAY));
                    }
                    // Skips a serial already listed for that game, so repeated answers add no
                    // duplicates.
                    if (Format.indexOf(Global.global.useableGameToTickets[gameNumber], ticketGames.keys[i]) < 0) {
                        Global.global.useableGameToTickets[gameNumber].Add(ticketGames.keys[i]);
                    }
                }
            }
            if (isGetFirstData) {
                setFilteredData();
            }
        }
    }

    /// <summary>
    /// A zone (Cyclone) game the player has running entries in opens its table with them; any other game
    /// opens its tournament lobby (where a zone game is registered).
    /// </summary>
    public void OnClickRow(JSONObject selectedItem) {
        // The first registered blitz satellite entry with the same game number, or null when there
        // is none.
        JSONObject runningEntries = registeredBlitzSatelliteGames.Where(game => Format.ToString(game["gameNumber"]) == Format.ToString(selectedItem["gameNumber"]))
            .Select(game => game["entryIndexes"]).FirstOrDefault();
        // A zone game without running entries, and every other game, goes to the tournament lobby
        // instead.
        if (Format.ToBool(selectedItem["isCyclone"]) && runningEntries != null) {
            gameTable.gtable.gameStart(selectedItem, runningEntries);
            return;
        }
        Global.global.selectedBigLobbyGameNumber = Format.ToInt(selectedItem["gameNumber"]);
        Global.global.selectedBigLobbyTournamentType = tournamentType == "sitgo" ? "SitGo" : "Scheduled";
        GetComponentInParent<LobbyController>().OnClickBigLobby();
    }

    public void UpdateSkinColor() {
        if (Global.global.colorConfig == null) {
            return;
        }

        string mainBg = "#102544";
        if (Global.global.colorConfig.HasField("common")) {
            // Without a "common" section the default colour is used; with no colorConfig at all,
            // the colours are left as they are.
            mainBg = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
        }
        GetComponent<Image>().color = Format.ParseColor32(mainBg);
        tableBodyTransform.GetComponent<Image>().color = Format.ParseColor32(mainBg);
        scrollRectTransform.GetComponent<Image>().color = Format.ParseColor32(mainBg);
        filterTransform.GetComponent<Image>().color = Format.ParseColor32(mainBg);
    }

    public void SetLocalizableString() {
        filterBtnText.GetComponent<Text>().text = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Filters"]);
    }
}
