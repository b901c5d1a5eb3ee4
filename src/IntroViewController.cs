/*
 * Runs the lobby intro screen: at Start it localizes and skins the balance box and filter labels,
 * and it fetches the cash balance each time the view is enabled. Player-count labels are filled
 * from "LiveConnectivity" socket packets. After each packet, one coroutine held in pollingObj
 * sends the next request 10 seconds later, so polling continues only while packets keep arriving
 * and the view stays enabled. Category visibility comes from two JSON objects, playerRestrictions
 * and disableGames, both created in Start. Once both exist, Update reapplies them every frame
 * through UpdateMenu, and onPlayerRestrictions swaps in new restriction lists. Tournament state
 * and stakes filter choices are written to Global as well as shown on their buttons.
 */
using Bravo.DataCaching;
using ElRaccoone.Promises;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

public class IntroViewController : MonoBehaviour {
    /// <summary>
    /// scrollRect must carry a ScrollRect component, because setScrollUp reads it with
    /// GetComponent&lt;ScrollRect&gt;.
    /// </summary>
    public RectTransform contentsPanel, scrollRect;
    public RectTransform mainIntroCategory1;
    public TextMeshProUGUI holdemPlayers;
    public TextMeshProUGUI omahaStudPlayers;
    public TextMeshProUGUI blitzPlayers;
    public RectTransform mainIntroCategory2;
    public TextMeshProUGUI toruneyPlayers;
    public RectTransform mainIntroCategory3;
    public TextMeshProUGUI sngPlayers;

    /// <summary>
    /// Keyed by MainIntroCategory names as produced by ToString(). SetHideWithMainIntroCategory
    /// indexes it directly, so it needs entries for Holdem, OmahaStud, Blitz, Tourney, SitGo,
    /// Jackpots, Casino and Sports, each of which UpdateMenu uses.
    /// </summary>
    public StringRectTransformDictionary categoryItemTransformDic;

    public RectTransform cashGamesIntroGroup;

    public Text noLimitText;
    public RectTransform noLimitPlayers;
    public Text fixedLimitText;
    public RectTransform fixedLimitPlayers;
    public Text potLimitText;
    public RectTransform potLimitPlayers;

    public RectTransform omahaGamesIntroGroup;
    public TextMeshProUGUI omahaPlayers;
    public TextMeshProUGUI omahaHLPlayers;
    public TextMeshProUGUI fiveOmahaPlayers;
        public TextMeshProUGUI fiveOmahaHLPlayers;
        public TextMeshProUGUI sevenStudPlayers;
        public TextMeshProUGUI sevenStudHLPlayers;

    public RectTransform tournamentGamesIntroGroup;


    public RectTransform tournamentGamesStateFilterGroup;
    public RectTransform tournamentGamesStateFilterContents;
    public RectTransform lateRegisteringStateButton;
    public RectTransform registeringStateButton;
    public RectTransform announcedStateButton;
    public RectTransform runningStateButton;
    public RectTransform finishedStateButton;

    public RectTransform tournamentGamesStakesFilterGroup;
    public RectTransform tournamentGamesStakesFilterContents;
    public RectTransform highStakesButton;
    public RectTransform mediumStakesButton;
    public RectTransform lowStakesButton;
    public RectTransform microStakesButton;
    public RectTransform playStakesButton;
    public Text guranteedText;
    public Text satelliteText;
    public Text venomText;
    public Text freerollText;
    public Text stepsText;
    public Text privateText;
    public Text allText;

    public string gameType = "";

    public RectTransform infoBox;
    public Text balanceAvailableText;
    public Text balanceAvailableDollarSign;
    public Text balanceAvailableAmountText;
    public Text balanceInPayAmountText;
    public Text balanceInPayText;
    public RectTransform depositBtn;

    /// <summary>
    /// Set before the null checks in UpdateSkinColor. As a result, a first call made while
    /// Global.global or its colorConfig is still null still marks the skin as done, and later calls
    /// return at once.
    /// </summary>
    private bool isUpdated = false;

    /// <summary>
    /// The pending delayed LiveConnectivity request, or null when none is scheduled.
    /// onSocketMessage schedules a new one only while this is null.
    /// </summary>
    private Coroutine pollingObj;

    /// <summary>
    /// Shaped as {games: {temporary: {...}, permanent: {...}}}. UpdateMenu reads the "Poker",
    /// "Casino" and "Sports" flags from both lists.
    /// </summary>
    private JSONObject playerRestrictions = null;
    /// <summary>
    /// Per-feature booleans taken from Global preferences, or defaults that are all false. See
    /// setDisableGames.
    /// </summary>
    private JSONObject disableGames = null;

    /// <summary>
    /// Texts and colors are set first. The default filters "Late Reg" and "high" are then written
    /// to Global and shown on the buttons. Last, both menu objects are created, and only after that
    /// does Update begin calling UpdateMenu.
    /// </summary>
    void Start () {
        SetLocalizableString();
        UpdateSkinColor();
        setTournamentStateFilter("Late Reg");
        setTournamentStakesFilter("high");

        InitPlayerRestrictions();
        setDisableGames();
    }

    void Update () {
        // Runs every frame while the view is active, so category visibility follows changes
        // to preferences or restrictions without any event.
        if (playerRestrictions != null && disableGames != null) {
            UpdateMenu();
        }
    }

    /// <summary>
    /// Refreshes the balance label each time the view is shown, not only on first load.
    /// </summary>
    void OnEnable() {
        setCashBalanceStatus();
    }

    /// <summary>
    /// Nulling pollingObj matters as well as stopping the coroutine. If the field were left
    /// non-null, the null check in onSocketMessage would block polling from ever restarting after
    /// the view is re-enabled.
    /// </summary>
    void OnDisable() {
        if (pollingObj != null) {
            StopCoroutine(pollingObj);
            pollingObj = null;
        }
    }

    /// <summary>
    /// Once the getCashBalance promise resolves, Global.global.cashAmount is formatted into the
    /// label. Formatting exceptions and promise rejections are both swallowed, so on failure the
    /// label keeps its previous text.
    /// </summary>
    void setCashBalanceStatus() {
        RestCash.restCash.getCashBalance().Then(() => {
            try {
                balanceAvailableAmountText.text = Format.CentLongFlexFormatWithCent(Global.global.cashAmount);
            } catch (System.Exception) {
            }
        }).Catch(e => {
        });
    }

    /// <summary>
    /// Color strings come from Global colorConfig with hex defaults. depositBtn, infoBox and this
    /// object must each carry an Image component for the GetComponent calls below.
    /// </summary>
    public void UpdateSkinColor() {
        if (isUpdated) return;
        isUpdated = true;

        if (Global.global != null && Global.global.colorConfig != null) {
            // These defaults apply only when colorConfig has no "introView" section. When that
            // section exists, all four colors are read from it, with no fallback for a single
            // missing key.
            string depositBtnColor = "#ff0000";
            string infoBoxColor = "#ffffff";
            string dollarSignColor = "#000000";
            string balanceAmountColor = "#000000";
            if (Global.global.colorConfig.HasField("introView")) {
                JSONObject introViewColorConfig = Global.global.colorConfig["introView"];
                depositBtnColor = Format.ToString(introViewColorConfig["depositBtn"]);
                infoBoxColor = Format.ToString(introViewColorConfig["infoBox"]);
                balanceAmountColor = Format.ToString(introViewColorConfig["balanceAvailable"]);
                dollarSignColor = Format.ToString(introViewColorConfig["balanceDollarSign"]);
            }

            depositBtn.GetComponent<Image>().color = Format.ParseColor32(depositBtnColor);
            infoBox.GetComponent<Image>().color = Format.ParseColor32(infoBoxColor);
            balanceAvailableDollarSign.GetComponent<Text>().color = Format.ParseColor32(dollarSignColor);
            balanceAvailableText.color = Format.ParseColor32(balanceAmountColor);
            balanceAvailableAmountText.color = Format.ParseColor32(balanceAmountColor);

            // The main background has its own default and comes from the separate "common"
            // section.
            string mainBgColor = "#102544";
            if (Global.global.colorConfig.HasField("common")) {
                mainBgColor = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
            }
            GetComponent<Image>().color = Format.ParseColor32(mainBgColor);
        }
    }

    /// <summary>
    /// A verticalNormalizedPosition of 1 is the top of the scroll view. Both filter content strips
    /// get the x of offsetMax reset (330 and 70) while their y is kept.
    /// </summary>
    public void setScrollUp() {
        scrollRect.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        tournamentGamesStateFilterContents.GetComponent<RectTransform>().offsetMax = new Vector2(330, tournamentGamesStateFilterContents.GetComponent<RectTransform>().offsetMax.y);
        tournamentGamesStakesFilterContents.GetComponent<RectTransform>().offsetMax = new Vector2(70, tournamentGamesStakesFilterContents.GetComponent<RectTransform>().offsetMax.y);
    }

    /// <summary>
    /// Labels come from the "cashier" and "global-common" sections of
    /// Global.global.langDesktopWebsiteView2. The Deposit caption is upper-cased, and the Fixed
    /// Limit text goes through replaceNewLine.
    /// </summary>
    public void SetLocalizableString() {
        balanceAvailableText.text = Format.ToString(Global.global.langDesktopWebsiteView2["cashier"]["balance-available"]) + ":";
        balanceInPayText.text = Format.ToString(Global.global.langDesktopWebsiteView2["cashier"]["balance-in-pay"]) + ":";
        depositBtn.GetComponent<Button>().gameObject.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langDesktopWebsiteView2["cashier"]["Deposit"]).ToUpper();

        noLimitText.text = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["No Limit"]);
        fixedLimitText.text = Format.replaceNewLine(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Fixed Limit"]));
        potLimitText.text = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Pot Limit"]);

        guranteedText.text = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Guaranteed"]);
        satelliteText.text = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Satellite"]);
        venomText.text = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Venom"]);
        freerollText.text = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Freeroll"]);
        stepsText.text = Format.ToString(Global.global.langDesktopWebsiteView2["cashier"]["Steps"]);
        privateText.text = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Private"]);
        allText.text = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["all"]);
    }

    /// <summary>
    /// Counts are read from fixed positions in payload.datum.details. Entry [0].details[0] is the
    /// cash group: its child [0] is Hold'em, whose own children [0..2] are the limit types, and
    /// children [1..6] are the Omaha/Stud games. Entry [0].details[1] is Blitz, and entries [1] and
    /// [2] are tournaments and sit &amp; go. Any exception while reading is swallowed, so labels
    /// set before the failing read keep their new values and later ones keep their old values.
    /// </summary>
    public void onSocketMessage(JSONObject packet) {
        if (Format.ToString(packet["header"]["type"]) == "LiveConnectivity") {
            try {
                if (packet["payload"].HasField("datum") && packet["payload"]["datum"].HasField("details")) {
                    // The Hold'em total is the livePlayers of the cash group's first child.
                    string holdemPlayerCount = Format.appendComma(Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][0]["livePlayers"]));
                    holdemPlayers.text = holdemPlayerCount;

                    // If entry [1] is already an Omaha classification, its own count is the whole
                    // Omaha/Stud total. Otherwise the total is entries [1] to [6] added, e.g.
                    // 10+5+3+2+1+1 shows "22".
                    if(Format.ToString(packet["payload"]["datum"]["details"][0]["details"][0]["details"][1]["classification"]).Contains("Omaha") && packet["payload"]["datum"]["details"][0]["details"][0]["details"][1]["classification"].Count > 1) {
                        // In this branch only the combined Omaha/Stud label changes. The six
                        // per-game labels keep their earlier values.
                        string omahaStudPlayerCount = Format.appendComma(
                            Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][1]["livePlayers"])
                        );
                        omahaStudPlayers.text = omahaStudPlayerCount;

                    } else {
                        var omahaStudPlayerCount = Format.appendComma(
                            Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][1]["livePlayers"]) +
                            Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][2]["livePlayers"]) +
                            Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][3]["livePlayers"]) +
                            Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][4]["livePlayers"]) +
                            Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][5]["livePlayers"]) +
                            Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][6]["livePlayers"])
                        );

                        omahaStudPlayers.text = omahaStudPlayerCount;

                        // Entries [1] to [6] map in order to Omaha, Omaha H/L, five-card Omaha,
                        // five-card Omaha H/L, Seven Stud and Seven Stud H/L.
                        var omahaPlayerCount = Format.appendComma(
                            Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][1]["livePlayers"])
                        );
                        omahaPlayers.text = omahaPlayerCount;

                        var omahaHLPlayerCount = Format.appendComma(
                            Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][2]["livePlayers"])
                        );
                        omahaHLPlayers.text = omahaHLPlayerCount;

                        var fiveOmahaPlayerCount = Format.appendComma(
                            Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][3]["livePlayers"])
                        );
                        fiveOmahaPlayers.text = fiveOmahaPlayerCount;

                        var fiveOmahaHLPlayerCount = Format.appendComma(
                            Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][4]["livePlayers"])
                        );
                        fiveOmahaHLPlayers.text = fiveOmahaHLPlayerCount;

                        var sevenStudPlayerCount = Format.appendComma(
                            Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][5]["livePlayers"])
                        );
                        sevenStudPlayers.text = sevenStudPlayerCount;

                        var sevenStudHLPlayerCount = Format.appendComma(
                            Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][6]["livePlayers"])
                        );
                        sevenStudHLPlayers.text = sevenStudHLPlayerCount;
                    }

                    // The Hold'em entry's children are ordered No Limit [0], Pot Limit [1], Fixed
                    // Limit [2], which differs from the order the label fields are declared in.
                    // Each label is the first TextMeshProUGUI under its RectTransform.
                    string noLimitPlayerCount = Format.appendComma(Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][0]["details"][0]["livePlayers"]));
                    noLimitPlayers.GetComponentInChildren<TextMeshProUGUI>().SetText(noLimitPlayerCount, true);
                    string omahaPotLimit = Format.appendComma(Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][0]["details"][1]["livePlayers"]));
                    potLimitPlayers.GetComponentInChildren<TextMeshProUGUI>().SetText(omahaPotLimit, true);
                    var fiexLimitPlayerCount = Format.appendComma(Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][0]["details"][0]["details"][2]["livePlayers"]));
                    fixedLimitPlayers.GetComponentInChildren<TextMeshProUGUI>().SetText(fiexLimitPlayerCount, true);

                    // Blitz is the second child of the first top-level entry, a sibling of the
                    // cash group.
                    string blitzPlayerCount = Format.appendComma(Format.ToInt(packet["payload"]["datum"]["details"][0]["details"][1]["livePlayers"]));
                    blitzPlayers.text = blitzPlayerCount;

                    // Tournament and sit & go entries are optional. The Count and HasField checks
                    // let a shorter packet skip them without throwing, and their labels then keep
                    // their old counts.
                    if (packet["payload"]["datum"]["details"].Count > 1 && packet["payload"]["datum"]["details"][1].HasField("details")) {
                        var toruneyPlayerCount = Format.appendComma(Format.ToInt(packet["payload"]["datum"]["details"][1]["details"][0]["livePlayers"]));
                        toruneyPlayers.text = toruneyPlayerCount;
                    }

                    if (packet["payload"]["datum"]["details"].Count > 2 && packet["payload"]["datum"]["details"][2].HasField("details")) {
                        var sngPlayerCount = Format.appendComma(Format.ToInt(packet["payload"]["datum"]["details"][2]["details"][0]["livePlayers"]));
                        sngPlayers.text = sngPlayerCount;
                    }
                }
            } catch (System.Exception) {
            }
        }
        // Runs for any packet type, even after a parse error; a request is scheduled 10 seconds
        // later only when none is already pending.
        if (pollingObj == null) {
            callpollLiveConnectivityResultDataSet();
        }
    }

    /// <summary>
    /// pollingObj is cleared before the send, so the reply's onSocketMessage can schedule the next
    /// round. The cycle is send, reply, wait 10 seconds, send again.
    /// </summary>
    public IEnumerator pollingLiveConnectivityResultDataSet() {
        yield return new WaitForSeconds(10.0f);
        pollingObj = null;
        SocketController.socketManager.sendCorePacket("LiveConnectivity", new JSONObject(JSONObject.Type.OBJECT));
    }

    /// <summary>
    /// Stops any pending coroutine before starting a new one, so at most one delayed request is
    /// ever outstanding, even when this is called directly.
    /// </summary>
    public void callpollLiveConnectivityResultDataSet() {
        if (pollingObj != null) {
            StopCoroutine(pollingObj);
        }
        pollingObj = StartCoroutine(pollingLiveConnectivityResultDataSet());
    }

    /// <summary>
    /// Every state button is switched off first, so exactly one ends up on. Any string other than
    /// the four checked ones, such as "Finished" or a misspelling, selects the finished button,
    /// while Global still stores the raw string.
    /// </summary>
    public void setTournamentStateFilter(string categoryType) {
        lateRegisteringStateButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(false);
        registeringStateButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(false);
        announcedStateButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(false);
        runningStateButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(false);
        finishedStateButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(false);

        Global.global.selectedTournamentStateFilterCategory = categoryType;

        if (categoryType == "Late Reg") {
            lateRegisteringStateButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(true);
        } else if (categoryType == "Registering") {
            registeringStateButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(true);
        } else if (categoryType == "Announced") {
            announcedStateButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(true);
        } else if (categoryType == "Running") {
            runningStateButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(true);
        } else {
            finishedStateButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(true);
        }
    }

    /// <summary>
    /// Follows the same pattern as the state filter: one button stays on, and any unrecognized
    /// value such as "play" selects playStakesButton.
    /// </summary>
    public void setTournamentStakesFilter(string categoryType) {
        highStakesButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(false);
        mediumStakesButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(false);
        lowStakesButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(false);
        microStakesButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(false);
        playStakesButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(false);

        Global.global.selectedTournamentStakesFilterCategory = categoryType;

        if (categoryType == "high") {
            highStakesButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(true);
        } else if (categoryType == "medium") {
            mediumStakesButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(true);
        } else if (categoryType == "low") {
            lowStakesButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(true);
        } else if (categoryType == "micro") {
            microStakesButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(true);
        } else {
            playStakesButton.gameObject.GetComponent<CategoryButtonController>().setEnableButton(true);
        }
    }

    /// <summary>
    /// A Poker restriction in either the temporary or the permanent list hides all six poker
    /// categories and ignores disableGames for them. Casino and Sports are evaluated separately
    /// below. Both "disable" and "hide" calls end up toggling the item's active state.
    /// </summary>
    public void UpdateMenu() {
        if ((playerRestrictions["games"]["temporary"].HasField("Poker") && Format.ToBool(playerRestrictions["games"]["temporary"]["Poker"])) ||
            (playerRestrictions["games"]["permanent"].HasField("Poker") && Format.ToBool(playerRestrictions["games"]["permanent"]["Poker"]))) {

            SetDisableWithMainIntroCategory(MainIntroCategory.Holdem, true);
            SetDisableWithMainIntroCategory(MainIntroCategory.OmahaStud, true);
            SetDisableWithMainIntroCategory(MainIntroCategory.Blitz, true);
            SetDisableWithMainIntroCategory(MainIntroCategory.Tourney, true);
            SetDisableWithMainIntroCategory(MainIntroCategory.SitGo, true);
            SetDisableWithMainIntroCategory(MainIntroCategory.Jackpots, true);

        } else {
            // Each disableGames read checks HasField first, so a missing key counts as not
            // disabled and shows the category.
            if (disableGames.HasField("holdemCashGames") && Format.ToBool(disableGames["holdemCashGames"])) {
                SetHideWithMainIntroCategory(MainIntroCategory.Holdem, true);
            } else {
                SetHideWithMainIntroCategory(MainIntroCategory.Holdem, false);
            }

            if (disableGames.HasField("omahaAndStud") && Format.ToBool(disableGames["omahaAndStud"])) {
                SetHideWithMainIntroCategory(MainIntroCategory.OmahaStud, true);
            } else {
                SetHideWithMainIntroCategory(MainIntroCategory.OmahaStud, false);
            }

            if (disableGames.HasField("blitz") && Format.ToBool(disableGames["blitz"])) {
                SetHideWithMainIntroCategory(MainIntroCategory.Blitz, true);
            } else {
                SetHideWithMainIntroCategory(MainIntroCategory.Blitz, false);
            }

            // One "tournaments" flag controls both the Tourney and SitGo items.
            if (disableGames.HasField("tournaments") && Format.ToBool(disableGames["tournaments"])) {
                SetDisableWithMainIntroCategory(MainIntroCategory.Tourney, true);
                SetDisableWithMainIntroCategory(MainIntroCategory.SitGo, true);
            } else {
                SetDisableWithMainIntroCategory(MainIntroCategory.Tourney, false);
                SetDisableWithMainIntroCategory(MainIntroCategory.SitGo, false);
            }

            if (disableGames.HasField("jackpots") && Format.ToBool(disableGames["jackpots"])) {
                SetDisableWithMainIntroCategory(MainIntroCategory.Jackpots, true);
            } else {
                SetDisableWithMainIntroCategory(MainIntroCategory.Jackpots, false);
            }
        }

        // Casino is hidden when either restriction list flags it or preferences disable it. Only
        // when neither applies is it shown.
        if ((playerRestrictions["games"]["temporary"].HasField("Casino") && Format.ToBool(playerRestrictions["games"]["temporary"]["Casino"])) ||
            (playerRestrictions["games"]["permanent"].HasField("Casino") && Format.ToBool(playerRestrictions["games"]["permanent"]["Casino"]))) {

            SetHideWithMainIntroCategory(MainIntroCategory.Casino, true);

        } else if(disableGames.HasField("casino") && Format.ToBool(disableGames["casino"])) {
            SetHideWithMainIntroCategory(MainIntroCategory.Casino, true);
        } else {
            SetHideWithMainIntroCategory(MainIntroCategory.Casino, false);
        }

        if ((playerRestrictions["games"]["temporary"].HasField("Sports") && Format.ToBool(playerRestrictions["games"]["temporary"]["Sports"])) ||
            (playerRestrictions["games"]["permanent"].HasField("Sports") && Format.ToBool(playerRestrictions["games"]["permanent"]["Sports"]))) {

            SetHideWithMainIntroCategory(MainIntroCategory.Sports, true);
        } else if(disableGames.HasField("sports") && Format.ToBool(disableGames["sports"])) {
            SetHideWithMainIntroCategory(MainIntroCategory.Sports, true);
        } else {
            SetHideWithMainIntroCategory(MainIntroCategory.Sports, false);
        }
    }

    /// <summary>
    /// The preference's disableGames object is used as is when present. Otherwise defaults are
    /// built with every listed flag false. UpdateMenu reads only holdemCashGames, omahaAndStud,
    /// blitz, tournaments, jackpots, casino and sports.
    /// </summary>
    public void setDisableGames() {
        if (Global.global.preference.HasField("disableGames")) {
            disableGames = Global.global.preference["disableGames"];
        } else {
            disableGames = new JSONObject(JSONObject.Type.OBJECT);
            disableGames.SetField("blackjack", false);
            disableGames.SetField("blitz", false);
            disableGames.SetField("casino", false);
            disableGames.SetField("doubeOrNothing", false);
            disableGames.SetField("holdemCashGames", false);
            disableGames.SetField("jackpots", false);
            disableGames.SetField("noRathole", false);
            disableGames.SetField("omahaAndStud", false);
            disableGames.SetField("slot", false);
            disableGames.SetField("spinToGetIn", false);
            disableGames.SetField("spinToStake", false);
            disableGames.SetField("sports", false);
            disableGames.SetField("tournaments", false);
        }
    }

    /// <summary>
    /// Empty temporary and permanent lists mean no restrictions, because every HasField check in
    /// UpdateMenu fails on them.
    /// </summary>
    private void InitPlayerRestrictions() {
        playerRestrictions = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject games = new JSONObject(JSONObject.Type.OBJECT);
        games.AddField("temporary", new JSONObject(JSONObject.Type.OBJECT));
        games.AddField("permanent", new JSONObject(JSONObject.Type.OBJECT));
        playerRestrictions.AddField("games", games);
    }

    /// <summary>
    /// Each list is replaced only when the message supplies it non-null, so an update carrying only
    /// "permanent" keeps the current temporary list. UpdateMenu runs immediately only when the
    /// message has a "restrictions" field.
    /// </summary>
    public void onPlayerRestrictions(JSONObject restrictionsObj) {
        if (playerRestrictions == null) {
            InitPlayerRestrictions();
        }

        if (restrictionsObj.HasField("restrictions")) {
            if (restrictionsObj["restrictions"].HasField("games")) {
                if (restrictionsObj["restrictions"]["games"].HasField("temporary") && restrictionsObj["restrictions"]["games"]["temporary"] != null) {
                    playerRestrictions["games"].SetField("temporary", restrictionsObj["restrictions"]["games"]["temporary"]);
                }
                if (restrictionsObj["restrictions"]["games"].HasField("permanent") && restrictionsObj["restrictions"]["games"]["permanent"] != null) {
                    playerRestrictions["games"].SetField("permanent", restrictionsObj["restrictions"]["games"]["permanent"]);
                }

            }

            UpdateMenu();
        }
    }

    /// <summary>
    /// Same effect as SetHideWithMainIntroCategory: a disabled category is deactivated, not greyed
    /// out.
    /// </summary>
    public void SetDisableWithMainIntroCategory(MainIntroCategory introCategoryName, bool disable) {
        SetHideWithMainIntroCategory(introCategoryName, disable);
    }

    public void SetHideWithMainIntroCategory(MainIntroCategory introCategoryName, bool disable) {
        // disable=true deactivates the category's GameObject, which also stops its scripts from
        // updating.
        categoryItemTransformDic[introCategoryName.ToString()].gameObject.SetActive(!disable);
    }
}
