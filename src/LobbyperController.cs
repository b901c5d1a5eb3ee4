/*
 * Drives a tournament lobby screen for a single game number. OnMessageInitPageLoad takes the
 * selected play type and number from Global, and initWsPageLoad sends socket requests for the
 * game, its details, ranks, tables and prizes, and for the user's registered games and owned
 * tickets. Every reply comes back through onSocketMessage, which matches the header type or
 * payload classes, stores the JSON in fields, adds display-ready fields and writes the UI labels.
 * The first games reply asks for levels and breaks, and a details reply asks for the prize
 * structure and any upper tournament. Each tables reply schedules the next round of requests after
 * 10 or 25 seconds. The register, unregister, re-enter and take-my-seat buttons are recomputed by
 * updateButtonsStatus from flags those replies set, and OnDisable stops the coroutines, clears the
 * state and closes the child panels so the next game starts empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine.Networking;
using TMPro;
using System.Collections;
using ElRaccoone.Promises;
using System.Text;
using UnityEngine.Video;

/// <summary>
/// Most value labels are written through their TextMeshProUGUI component with SetText, while the
/// title, prize pool and next-level lines are plain Text fields. All dataset state lives in the
/// private fields below, and is shared by the reply handlers, the button handlers and the
/// coroutines.
/// </summary>
public class LobbyperController : MonoBehaviour {
	/// <summary>
	/// Play type from Global, sent with gameNumber on every dataset request; the code compares it
	/// against "SitGo" and "Scheduled".
	/// </summary>
	private string playType;
	/// <summary>
	/// Game this lobby shows. Reply branches compare it against the packet and ignore other
	/// numbers; OnDisable sets it to 0.
	/// </summary>
	private int gameNumber;
	public Text titleTransform;
	public RectTransform gameNumberKeyTransform;
	public RectTransform gameNumberValueTransform;
	public RectTransform gameKeyTransform;
	public RectTransform gameValueTransform;
	public RectTransform entrantsKeyTransform;
	public RectTransform entrantsValueTransform;
	public RectTransform remainingKeyTransform;
	public RectTransform remainingValueTransform;
	public RectTransform reEntriesGroupTransform;
	public RectTransform reEntriesKeyTransform;
	public RectTransform reEntriesValueTransform;
	public RectTransform speedKeyTransform;
	public RectTransform speedValueTransform;
	public RectTransform buyInKeyTransform;
	public RectTransform buyInValueTransform;
	public RectTransform rebuyGroupTransform;
	public RectTransform rebuyKeyTransform;
	public RectTransform rebuyValueTransform;
	public RectTransform addonGroupTransform;
	public RectTransform addonKeyTransform;
	public RectTransform addonValueTransform;
	public RectTransform bountyGroupTransform;
	public RectTransform bountyKeyTransform;
	public RectTransform bountyValueTransform;
	public RectTransform finishKeyTransform;
	public RectTransform finishValueTransform;
	public RectTransform statusValueTransform;
	public Text prizePoolLabel;
	public Text prizePoolAmount;
	public RectTransform startValueTransform;
	public RectTransform startIconImgTransform;
	public RectTransform levelValueTransform;
	public RectTransform smallestStackKeyTransform;
	public RectTransform smallestStackValueTransform;
	public RectTransform averageStackKeyTransform;
	public RectTransform averageStackValueTransform;
	public RectTransform largestStackKeyTransform;
	public RectTransform largestStackValueTransform;
	public RectTransform qualifierRowTransform;
	public RectTransform breakTimeValueTransform;
	public RectTransform moreInfoPanelTransform;
	public RectTransform structurePanelTransform;
	public RectTransform qualifiersPanelTransform;
	public RectTransform prizePoolPanelTransform;
	public RectTransform allPrizesPanelTransform;
	public RectTransform tablesAndPlayersPanelTransform;
	public RectTransform rankingTransform;
	public RectTransform spinToGetInTransform;
	public RectTransform lobbyperRootTransform;
	public RectTransform contentsTransform;
	public RectTransform scrollRectTransform;
	public RectTransform headerPanelTransform;
	public RectTransform footerPanelTransform;
	public RectTransform moreInfoPanelMainText;
	public RectTransform registerBtnTransform;
	public RectTransform registerBtnBgTransform;
	public Text registerBtnTextTransform;

	public RectTransform reEnterBtnTransform;
	public RectTransform reEnterBtnBgTransform;
	public Text reEnterBtnTextTransform;

    public RectTransform unRegisterBtnTransform;
	public RectTransform unRegisterBtnBgTransform;
	public Text unRegisterBtnTextTransform;

    public RectTransform takeMySeatBtnTransform;
	public Text takeMySeatBtnTextTransform;

    /// <summary>
    /// NextLevelText holds the countdown built by setDisplayNextLevel and is hidden while the
    /// remaining time is 0. NextBreakText mirrors breakTimeValueTransform.
    /// </summary>
    public Text NextLevelText;
    public Text NextBreakText;

	/// <summary>
	/// Fields for the re-entry popup. Start and OnDisable seed the same defaults, and a successful
	/// ReentranceStateResult overwrites the counts, place, currency and starting chips. The join
	/// and button checks test isReEnterPeriod for presence and value.
	/// </summary>
	JSONObject reEnterInfo = new JSONObject();

	/// <summary>
	/// Latest games element for gameNumber, replaced on each games reply and then extended with
	/// display* fields. Many handlers return or skip their work while it is null.
	/// </summary>
	JSONObject gameDataSet = null;
	/// <summary>
	/// Latest game-details element. It also receives the prizeStructure field from the
	/// prize-structure reply and the displayMemo built by bindDisplayMemo.
	/// </summary>
	JSONObject gameDetailSet = null;
	/// <summary>
	/// Levels in reply order with display fields added, so blind level N sits at index N - 1. A
	/// multi-day flight truncates this list in bindDisplayMemo after appending the full list to
	/// levelDataSetOrigin.
	/// </summary>
	List<JSONObject> levelDataSet = new List<JSONObject>();
	List<JSONObject> levelDataSetOrigin = new List<JSONObject>();
	List<JSONObject> levelOrderDataSet = new List<JSONObject>();
	bool reverseLevel = false;
	JSONObject startLevelInfo = null;
	JSONObject upperTournamentInfo = null;
	/// <summary>
	/// Enrollment bands keyed by their start value padded to six characters with '0', or by "Time
	/// Based". The sorted prizeStructureKeys therefore list the bands by start. The reply handler
	/// fills it only while it is empty, so it is built once per lobby.
	/// </summary>
	Dictionary<string, JSONObject> prizeStructureList = new Dictionary<string, JSONObject>();
	List<string> prizeStructureKeys;
	/// <summary>
	/// Maps each band key to an array of payout rows (order, rate, prizePool, isGuaranteed) for the
	/// structure panel. selectedStructure names the band matching the current registered player
	/// count.
	/// </summary>
	JSONObject displayRatesPerEnrollments = new JSONObject();
	/// <summary>
	/// prizeDataSetOrigin is the merged result of every prizes reply. prizeDataSet is rebuilt from
	/// it on each reply, and prizeOrderDataSet is the list the prize panels receive.
	/// </summary>
	JSONObject prizeDataSetOrigin = new JSONObject();
	List<JSONObject> prizeDataSet = new List<JSONObject>();
	List<JSONObject> prizeOrderDataSet = new List<JSONObject>();
	List<JSONObject> rankOrderDataSet = new List<JSONObject>();
	/// <summary>
	/// tableDataSetOrigin is the merged result of the tables replies; tableDataSet is a flat copy
	/// of it rebuilt on each reply.
	/// </summary>
	JSONObject tableDataSetOrigin = new JSONObject();
	List<JSONObject> tableDataSet = new List<JSONObject>();
	/// <summary>
	/// Break definitions appended by each breaks reply; only the first entry feeds the displayed
	/// break text.
	/// </summary>
	List<JSONObject> breakDataSet = new List<JSONObject>();

	/// <summary>
	/// rankDataSetOrigin is the merged ranks data. rankDataSet re-keys the same rows by chip, rank
	/// and position, and rankDataSetKeys holds those keys in descending order.
	/// </summary>
	JSONObject rankDataSetOrigin = new JSONObject();
	Dictionary<string, JSONObject> rankDataSet;
	List<string> rankDataSetKeys;
	/// <summary>
	/// Qualifier tournaments keyed by their computed orderStartTime. Colliding keys are decremented
	/// until they are free, so no qualifier is dropped.
	/// </summary>
	Dictionary<string, JSONObject> lowerTournaments = new Dictionary<string, JSONObject>();
	List<string> lowerTournamentKeys;
	/// <summary>
	/// The user's registered games as four lists from OnRegisteredTournamentGames; registeredGames
	/// is their union.
	/// </summary>
	List<JSONObject> registeredSngGames;
	List<JSONObject> registeredScheduledGames;
	List<JSONObject> registeredSngRunningGames;
	List<JSONObject> registeredScheduledRunningGames;
	List<JSONObject> registeredGames;
	/// <summary>
	/// Set once the prize structure has been requested, so later details replies do not ask again.
	/// The structure reply clears it when it arrives before the games dataset, so the next details
	/// reply asks again.
	/// </summary>
	bool isReqPrizeStruecure = false;
	string selectedStructure = null;
	string gameState = null;
	int currentLevel = 0;
	/// <summary>
	/// Tournament this game feeds into. It is 0 until a details reply names one or a prizes reply
	/// finds a bounded ticket game, and the socket handler tests replies for it before replies for
	/// gameNumber.
	/// </summary>
	int upperTournamentNumber = 0;
	/// <summary>
	/// Number of finished rows in the last ranks reply; the structure panel subtracts it from the
	/// entrants of a fixed-size SitGo.
	/// </summary>
	int rankedCount = 0;
	string multiDay1Rank;
	string multiDay1Prize;
	string displayBreakTime= null;
	/// <summary>
	/// Starts true and becomes false in the ranks handler once chips differ between rows or any row
	/// has finished.
	/// </summary>
	bool isSameChips = true;
	/// <summary>
	/// isRanked is true when the ranks reply lists the user only as finished; it hides Register and
	/// Take My Seat and enables the re-entry query. isParticipated is set when the user's name
	/// appears in any row.
	/// </summary>
	bool isRanked = false;
	bool isParticipated = false;
	bool hasFlight = false;
	bool isTakeMySeat = false;
	/// <summary>
	/// registeredCnt and runningCnt count the user's entries across all registered games, not only
	/// this one; the register popup receives both.
	/// </summary>
	int registeredCnt = 0;
	int runningCnt = 0;
	bool isRegistered = false;
	/// <summary>
	/// True while this game's registration can be undone. It is set by a successful join or a
	/// registered-games update and cleared by an unjoin.
	/// </summary>
	bool unJoinAllowed = false;
	bool isLiveEvent = false;
	bool isTimeBased = false;
	bool isMultiday = false;
	bool isCashBack = false;
	bool isPrivateTony = false;
	bool isFreeBuy = false;
	bool isTargetBounty = false;
	bool isStaking = false;
	bool isStakingOffered = false;
	bool isEnableStakingOffer = false;
	string isStakingAction = "";
	string originStakingAction = "";
	bool isOndemand = false;
	bool isSatellite = false;
	bool isGuaranteedTT = false;
	bool isFlightPrize = false;
	bool isSavingPrize = false;
	bool isStreamingFinalTable = false;
	bool isStreamingFinalTableAvailable = false;
	public bool dealMakingDealt = false;
	
	/// <summary>
	/// Last next-level payload and remaining-time string. They are kept so that a levels reply
	/// arriving later can redraw the countdown, and so each countdown tick reads the newest
	/// payload.
	/// </summary>
	JSONObject nextLevelPayloadByWatch = null;
	string nextLevelRemainedTimeByWatch = null;

	/// <summary>
	/// buyInToPayout is the game's payout kind, and buyInAmount is buy-in plus fee as set by
	/// calculateTryJoinMethod. JoinResult reads buyInAmount to word the success notice, so the
	/// free-join path sets it to 0.
	/// </summary>
	string buyInToPayout = null;
	int buyInAmount = 0;
	/// <summary>
	/// calculateTryJoinMethod sets at most one of ticket, structure ticket, cash or tournament
	/// dollars to 1, and sets entryJoinCnt to 1 whenever it does. tryJoin reads these to pick the
	/// payment type; all zero means no way to pay was found.
	/// </summary>
	int ttEntryJoinCnt = 0;
	int stEntryJoinCnt = 0;
	int cashEntryJoinCnt = 0;
	int tdEntryJoinCnt = 0;
	int entryJoinCnt = 0;
	string selectedTicetDisplayName = "";
	/// <summary>
	/// Serial of the ticket chosen by getPriorityTicket; tryJoin sends it parsed as an int, and the
	/// join notice shows its display name.
	/// </summary>
	string selectedTicketSerial = null;
	string cashGameBalanceText = null;
	string cashGameBucksText = null;
	long userBalance = 0;
	long userTourneyBucks = 0;
	string chipLeaderFlightPool = "";
	/// <summary>
	/// isReEnterPossible and reEnterOriginInfo come from a successful ReentranceStateResult.
	/// isReEnterNotAllowed stays true until OnDisable once a reply refuses re-entry.
	/// requestedReEnter marks a join sent through the private popup as a re-entry.
	/// </summary>
	bool isReEnterPossible = false;
	bool isReEnterNotAllowed = false;
	JSONObject reEnterOriginInfo = null;
	bool requestedReEnter = false;
	JSONObject offeredStakingDataSet = null;
	bool afterTryOfferStaking = false;
	bool joinActionFlag = false;

	/// <summary>
	/// Table number currently watched through ws_cash; 0 means none is picked yet. The tables
	/// handler picks or swaps it, and OnDisable unwatches it.
	/// </summary>
	int watchTable = 0;
	bool isSuspended = false;
	bool isBreakTime = false;
	/// <summary>
	/// Handles for the break and multi-day suspend countdowns, so a new countdown stops the running
	/// one instead of letting two clear the same flag.
	/// </summary>
	Coroutine breakTimerObj;
	Coroutine suspendTimerObj;

    /// <summary>
    /// Ticket lookups built from the ticket replies. useableTicketToDetails maps serial to ticket.
    /// useableGameToTickets maps a game number string to an array of usable serials, and
    /// useableGameToStructureTickets does the same for bounded satellite tickets only.
    /// </summary>
    JSONObject useableTicketToGames = null;
	Dictionary<string, JSONObject> useableGameToTickets = new Dictionary<string, JSONObject>();
	Dictionary<string, JSONObject> useableGameToStructureTickets = new Dictionary<string, JSONObject>();
	Dictionary<string, JSONObject> useableTicketToDetails = new Dictionary<string, JSONObject>();
	/// <summary>
	/// Set when Register needs the ticket lists first; the ticket replies then run
	/// calculateTryJoinMethod once and clear it.
	/// </summary>
	bool isOwnedRequested = false;
	/// <summary>
	/// Holds the password typed into the private popup under privatePassword; it is JSON null
	/// whenever no password is pending.
	/// </summary>
	JSONObject privatePopupScope = new JSONObject();

	/// <summary>
	/// pollingObj is the pending dataset poll and pollingLevelObj the next-level countdown; each is
	/// stopped before being replaced.
	/// </summary>
	Coroutine pollingObj = null;
	Coroutine pollingLevelObj = null;

    /// <summary>
    /// The spinner started by openTournamentLobby is turned off only when the games, details and
    /// prizes replies have each arrived at least once.
    /// </summary>
    bool isGetFirstGameData = false;
	bool isGetFirstGameDetail = false;
	bool isGetFirstPrizes = false;
	bool isShowPrivatePopup = false;

	// Start is called before the first frame update
	void Start() {
		// Seeds the re-entry defaults before any reply arrives; OnDisable writes the same set so
		// the next lobby starts from these values.
		reEnterInfo.AddField("isReEnterPeriod", true);
		reEnterInfo.AddField("reenteredCount", 0);
		reEnterInfo.AddField("maxCount", "0");
		reEnterInfo.AddField("remainingCount", "0");
		reEnterInfo.AddField("currency", new JSONObject());
		reEnterInfo.AddField("displayPlace", "");
		reEnterInfo.AddField("displayReBuyin", "");
		reEnterInfo.AddField("startingChip", 0);
		reEnterInfo.AddField("isWatchingVideoForReEnter", false);
		reEnterInfo.AddField("buyinText", "");

		privatePopupScope.AddField("privatePassword", JSONObject.nullJO);

		// Start runs once per object, so labels and skin colours are set once and are not
		// refreshed when the lobby is disabled and enabled again.
		SetLocalizableString();
		UpdateSkinColor();
	}

	void OnDisable() {
		// Unwatching comes first because watchTable is reset to 0 further down; the call is made
		// even when no table was picked.
		ws_cash.wcash.unWatchCashGame(gameNumber, watchTable);		
		// Stopping these coroutines ends the polling loop and the break, suspend and next-level
		// countdowns for this game.
		if (pollingObj != null) {
			StopCoroutine(pollingObj);
		}
		if (breakTimerObj != null) {
			StopCoroutine(breakTimerObj);
		}
		if (suspendTimerObj != null) {
			StopCoroutine(suspendTimerObj);
		}
		if (pollingLevelObj != null) {
			StopCoroutine(pollingLevelObj);
		}
        
		// The datasets and gameNumber are reset so that replies still in flight for the old game
		// fail the number checks and are not mixed into the next lobby.
		if (gameDataSet != null) {
			gameDataSet.Clear();
		}
		gameDataSet = null;
		if (gameDetailSet != null) {
			gameDetailSet.Clear();
		}
		gameDetailSet = null;
		gameNumber = 0;
		upperTournamentNumber = 0;
		isReqPrizeStruecure = false;
		requestedReEnter = false;
		isOwnedRequested = false;

		// With these false, the next lobby keeps its spinner on until its own first games, details
		// and prizes replies arrive.
		isGetFirstGameData = false;
		isGetFirstGameDetail = false;
		isGetFirstPrizes = false;

		isTakeMySeat = false;
		isRanked = false;
		isRegistered = false;
		isBreakTime = false;
		isSuspended = false;
		isLiveEvent = false;
		isTimeBased = false;
		isMultiday = false;
		isCashBack = false;
		isPrivateTony = false;
		isFreeBuy = false;
		isTargetBounty = false;
		isStaking = false;
		isSatellite = false;
		isOndemand = false;
		isGuaranteedTT = false;
		isFlightPrize = false;
		isSavingPrize = false;
		isStreamingFinalTable = false;
		isStreamingFinalTableAvailable = false;
		isSameChips = true;
		isParticipated = false;
		displayBreakTime = null;

		isReEnterPossible = false;
		isReEnterNotAllowed = false;
		reEnterOriginInfo = null;
		// Restores the same re-entry defaults Start wrote, since ReentranceStateResult overwrote
		// them for this game.
		reEnterInfo.AddField("isReEnterPeriod", true);
		reEnterInfo.AddField("reenteredCount", 0);
		reEnterInfo.AddField("maxCount", "0");
		reEnterInfo.AddField("remainingCount", "0");
		reEnterInfo.AddField("currency", new JSONObject());
		reEnterInfo.AddField("displayPlace", "");
		reEnterInfo.AddField("displayReBuyin", "");
		reEnterInfo.AddField("startingChip", 0);
		reEnterInfo.AddField("isWatchingVideoForReEnter", false);
		reEnterInfo.AddField("buyinText", "");
		
		watchTable = 0;
		nextLevelPayloadByWatch = null;
		nextLevelRemainedTimeByWatch = null;
		// Blanks every value label so the next game does not show this one's values before its
		// replies arrive.
		titleTransform.text = "";
		gameNumberValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		gameValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		entrantsValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		remainingValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		reEntriesValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		speedValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		buyInValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		rebuyValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		addonValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		bountyValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		finishValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		statusValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		prizePoolLabel.text = "";
		prizePoolAmount.text = "";
		startValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		levelValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		smallestStackValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		averageStackValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		largestStackValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
		NextLevelText.text = "";
		NextBreakText.text = "";
		
		NextLevelText.gameObject.SetActive(false);

		startIconImgTransform.gameObject.SetActive(false);
		// These lists must be emptied here because the levels and breaks handlers only append to
		// them.
		levelDataSet.Clear();
		prizeDataSet.Clear();
		prizeOrderDataSet.Clear();
		tableDataSet.Clear();
		breakDataSet.Clear();
		lowerTournaments.Clear();
		levelDataSetOrigin.Clear();
		rankDataSetOrigin = new JSONObject();
		tableDataSetOrigin = new JSONObject();
		prizeDataSetOrigin = new JSONObject();
		// Each child panel is closed only if its controller singleton exists, with true passed to
		// closePanel.
		if (TournamentMoreInfoPanelController.ctrl != null) {
			TournamentMoreInfoPanelController.ctrl.closePanel(true);
		}
		if (TournamentStructurePanelController.ctrl != null) {
			TournamentStructurePanelController.ctrl.closePanel(true);
		}
		// The structure panel holds this list: its closing resets the payout band from it.
		prizeStructureList.Clear();
		if (TournamentQualifiersPanelController.ctrl != null) {
			TournamentQualifiersPanelController.ctrl.closePanel(true);
		}
		if (TournamentPrizePoolPanelController.ctrl != null) {
			TournamentPrizePoolPanelController.ctrl.closePanel(true);
		}
		if (TournamentAllPrizesPanelController.ctrl != null) {
			TournamentAllPrizesPanelController.ctrl.closePanel(true);
		}
		if (TournamentTablesAndPlayersPanelController.ctrl != null) {
			TournamentTablesAndPlayersPanelController.ctrl.closePanel(true);
		}
		if (TournamentRankingPanelController.ctrl != null) {
			TournamentRankingPanelController.ctrl.closePanel(true);
		}
		// All action buttons are hidden; updateButtonsStatus shows them again from the next game's
		// flags.
		registerBtnTransform.gameObject.SetActive(false);
		unRegisterBtnTransform.gameObject.SetActive(false);
		reEnterBtnTransform.gameObject.SetActive(false);
        takeMySeatBtnTransform.gameObject.SetActive(false);
	}

    /// <summary>
    /// Puts the content's top offset back to 0, keeping its x value, so a newly opened lobby starts
    /// scrolled to the top.
    /// </summary>
    void setScrollUp() {
        contentsTransform.GetComponent<RectTransform>().offsetMax = new Vector2(contentsTransform.GetComponent<RectTransform>().offsetMax.x, 0);
    }

	/// <summary>
	/// Entry point for opening the lobby: it reads the game selected in the big lobby from Global
	/// and then starts loading it.
	/// </summary>
	public void OnMessageInitPageLoad() {
		playType = Global.global.selectedBigLobbyTournamentType;
		gameNumber = Global.global.selectedBigLobbyGameNumber;
		initWsPageLoad();
	}

	void initWsPageLoad() {
		// Without a socket connection nothing is requested and the spinner is not started.
		if (!SocketController.socketManager.isConnected) {
			return;
		}

		setScrollUp();

		openTournamentLobby();
		_getPreferenceOfEnableSpinToGetIn();
	}

    /// <summary>
    /// Drops the first registered entry with this number after an unjoin, so registeredGames
    /// matches the server until fresh lists arrive. Nothing is removed while gameDataSet is null.
    /// </summary>
    void removeRegisteredElement(int gameNumber) {
        for(int i = 0; i < registeredGames.Count; i++)
        {
            if (gameDataSet != null && Format.ToInt(registeredGames[i]["gameNumber"]) == gameNumber)
            {
                registeredGames.RemoveAt(i);
                break;
            }
        }
    }

	/// <summary>
	/// Receives the user's four registered-game lists, recomputes the registration flags for this
	/// game and the entry counts over all games, then refreshes the buttons. It does nothing while
	/// this lobby's object is inactive.
	/// </summary>
	public void OnRegisteredTournamentGames(List<JSONObject> _registeredSngGames, List<JSONObject> _registeredScheduledGames, List<JSONObject> _registeredSngRunningGames, List<JSONObject> _registeredScheduledRunningGames) {
		if (!gameObject.activeSelf) {
			return;
		}

		registeredSngGames = _registeredSngGames;
		registeredScheduledGames = _registeredScheduledGames;
		registeredSngRunningGames = _registeredSngRunningGames;
		registeredScheduledRunningGames = _registeredScheduledRunningGames;
		// The four lists are merged into one with Union, and that merged list drives both the
		// flags and the counts below.
		registeredGames = registeredSngGames.Union(registeredScheduledGames).ToList().Union(registeredSngRunningGames).ToList().Union(registeredScheduledRunningGames).ToList();

		// Counts and flags are reset before the loop, so a game that left the lists no longer
		// counts as registered.
		registeredCnt = 0;
		runningCnt = 0;
		unJoinAllowed = false;
		isRegistered = false;
		for (int i = 0; i < registeredGames.Count; i++) {
			// Lottery and pooled instances are skipped entirely, both for this game's flags and
			// for the counts.
			if (!gameTable.gtable.isLotteryInstance(registeredGames[i]["displayGroup"]) && !gameTable.gtable.isPooledInstance(registeredGames[i]["displayGroup"])) {
				// The flags come only from entries for this lobby's game; the counts below include
				// every listed game.
				if (Format.ToInt(registeredGames[i]["gameNumber"]) == gameNumber) {
					if (Format.ToString(registeredGames[i]["gameState"]) == "Running") {
						// A running entry offers Take My Seat unless the ranks reply has already
						// marked the user as finished.
						if (!isRanked) {
							isTakeMySeat = true;
						}
					}
					// An announced entry may carry its state under gameState or under state, so
					// both fields are checked.
					if ((registeredGames[i].HasField("gameState") && Format.ToString(registeredGames[i]["gameState"]) == "Announced") || (registeredGames[i].HasField("state") && Format.ToString(registeredGames[i]["state"]) == "Announced")) {
						if (Format.ToBool(registeredGames[i]["unjoiningAllowed"])) {
							unJoinAllowed = true;
						}
						isRegistered = true;
					}
				}

				// An entry with entryIndexes counts once per index. For example, indexes [0, 1, 2]
				// add 3, while a missing or empty list adds 1.
				if (Format.ToString(registeredGames[i]["gameState"]) == "Running") {
					if (!registeredGames[i].HasField("entryIndexes") || registeredGames[i]["entryIndexes"].Count == 0) {
						runningCnt++;
					}
					else {
						runningCnt += registeredGames[i]["entryIndexes"].Count;
					}
				}
				else if (Format.ToString(registeredGames[i]["gameState"]) == "Announced") {
					if (!registeredGames[i].HasField("entryIndexes") || registeredGames[i]["entryIndexes"].Count == 0) {
						registeredCnt++;
					}
					else {
						registeredCnt += registeredGames[i]["entryIndexes"].Count;
					}
				}
			}
		}

		// A staking offer is dropped once the user is neither registered nor able to unjoin.
		if (isStaking && isStakingOffered && !unJoinAllowed && !isRegistered) {
			isStakingOffered = false;
		}

		updateButtonsStatus();
	}

	/// <summary>
	/// Starts the spinner, which scopeSpinOff turns off later. It also stops a pending poll so the
	/// fresh requests below are not repeated, then asks for registered games, owned tickets and the
	/// datasets.
	/// </summary>
	void openTournamentLobby() {
		CommonUiLoading.loading.spinOn();
		if (pollingObj != null) {
			StopCoroutine(pollingObj);
		}
		SocketController.socketManager.fetchRegisteredGames();
		ws_tournament.wtournament.getOwnedTickets();
		getDataSet(false);
	}

	/// <summary>
	/// Sends the five dataset requests for this game. isCall is false for the first load and true
	/// for polls and for refreshes after join or unjoin. setDisplaySynkBreak runs on whatever
	/// gameDataSet is already held and returns while it is null.
	/// </summary>
	void getDataSet(bool isCall) {		
		SocketController.socketManager.getDataSetTournamentWithGameNumber(playType, gameNumber);
		SocketController.socketManager.getRanksDataSetForTournamentGamesWithGameNumber(playType, gameNumber, isCall);
		SocketController.socketManager.getTablesDataSetsForTournamentGamesWithGameNumber(playType, gameNumber, isCall);
		SocketController.socketManager.getGameDetailsDataSetTournamentWithGameNumber(playType, gameNumber);
		SocketController.socketManager.getPrizesDataSetsForTournamentGamesWithGameNumber(playType, gameNumber, isCall);
		setDisplaySynkBreak();
	}

	/// <summary>
	/// Called only on the first games reply, because the levels and breaks handlers append to their
	/// lists rather than replace them.
	/// </summary>
	void getGameDetails() {
		SocketController.socketManager.getLevelsDataSetForTournamentGamesWithGameNumber(playType, gameNumber);
		SocketController.socketManager.getBreaksDataSetForTournamentGamesWithGameNumber(playType, gameNumber);
	}

	void getPrizeStructure() {
		SocketController.socketManager.getPrizeStructuresDataSetTournamentWithGameNumber(playType, gameNumber);
	}

	/// <summary>
	/// Waits, then sends one round of requests. The next wait is started by the tables reply
	/// through callPollingDataSet, so polling continues only while tables replies keep coming.
	/// </summary>
	public IEnumerator pollingDataSet(bool isCall) {
		int pollingTime = 10;
		// Large free games poll less often; the delay is decided when the wait starts, not when it
		// ends.
		if (isPollingTimeDelayCondition()) {
			pollingTime = 25;
		}

		yield return new WaitForSeconds(pollingTime);
		getDataSet(isCall);
	}

	/// <summary>
	/// Restarts rather than stacks, so at most one poll is pending, and each tables reply pushes
	/// the next poll 10 or 25 seconds past that reply.
	/// </summary>
	public void callPollingDataSet() {
		if (pollingObj != null) {
			StopCoroutine(pollingObj);
		}
		pollingObj = StartCoroutine(pollingDataSet(true));
	}

	/// <summary>
	/// True for free games (the FreeBuy flag, a FreeFirstBuy group, or buyInMethods with no
	/// methods) once at least 1000 players are registered. For example, a FreeBuy game with 1200
	/// registered polls every 25 seconds, and one with 999 every 10 seconds.
	/// </summary>
	bool isPollingTimeDelayCondition() {
		return ((isFreeBuy || (gameDataSet != null && Format.indexOf(gameDataSet["displayGroup"], "FreeFirstBuy") >= 0) || (gameDataSet != null && gameDataSet.HasField("buyInMethods") && gameDataSet["buyInMethods"]["methods"].Count == 0)) && Format.ToInt(gameDataSet["registeredPlayers"]) >= 1000);
	}

	/// <summary>
	/// Writes the current blind level line and, during late registration, the levels-remaining note
	/// into the status. It needs the running game, its level, the levels list and the details, so
	/// each of those replies calls it again.
	/// </summary>
	void setDisplayLevel() {
        if (gameDataSet == null || !gameDataSet.HasField("level") || Format.ToString(gameDataSet["state"]) != "Running" || levelDataSet == null || levelDataSet.Count == 0 || gameDetailSet == null)
        {
			return;
		}

		int newLevel = Format.ToInt(gameDataSet["level"]);

		JSONObject levelInfo = null;
		// Levels are 1-based: level 3 reads levelDataSet[2]. A level of 0 or past the list leaves
		// levelInfo null and the method returns.
		if (newLevel > 0 && newLevel <= levelDataSet.Count) {
			levelInfo = levelDataSet[newLevel - 1];
		}
		
		if (levelInfo == null || !levelInfo.HasField("displaySmallBlind"))  {
			return;
		}
		
		String displaySmallBlind = Format.ToString(levelInfo["displaySmallBlind"]);
		String displayBigBlind = Format.ToString(levelInfo["displayBigBlind"]);	
		// Shows the localized ante word and the formatted ante when ante is above 0, otherwise the
		// no-ante text; the levels handler sets a missing ante to 0.
		string displayAnte = levelInfo.HasField("ante") && Format.ToInt(levelInfo["ante"]) > 0 ? Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Ante"]) + " " + Format.CentLongFlexFormatWithCent(Format.ToLong(levelInfo["ante"]), false, -1) : Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["NO-ANTE"]);
		int displayLevel = newLevel;
		// Produces text such as "LEVEL 3: 100/200 (Ante 25)", with the localized level word
		// upper-cased.
		String displayValue = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Level"]).ToUpper() + " " + newLevel.ToString() + ": " + displaySmallBlind + "/" + displayBigBlind + " (" + displayAnte + ")";
		levelValueTransform.GetComponent<TextMeshProUGUI>().SetText(displayValue, true);
		if (Format.ToString(gameDataSet["state"]) == "Running" && Format.ToString(gameDataSet["registrationState"]) == "Registering") {
			if (displayLevel > 0 && gameDetailSet.HasField("lateRegistrableLevel")) {
				// Levels left for late registration count the current one. With
				// lateRegistrableLevel[1] = 8 at level 6, 8 - 6 + 1 = 3 gives the n-levels text;
				// at level 8 the result is 1 and the last-level text is used.
				int remainingRealLevelCount = Format.ToInt(gameDetailSet["lateRegistrableLevel"][1]) - displayLevel + 1;
				if (remainingRealLevelCount > 1) {
					gameDataSet.AddField("displayRunningTime", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["n-level-remaining"]).Replace("%1", remainingRealLevelCount.ToString()));
				}
				else {
					gameDataSet.AddField("displayRunningTime", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["last-level-remaining"]));
				}
			}
			else {
				gameDataSet.AddField("displayRunningTime", "");
			}
		}
		// Rebuilds the status line so the new note is shown next to the state, except for finished
		// games.
		if (gameDataSet.HasField("displayMlState")) {
			string statusTextToSet = Format.ToString(gameDataSet["displayMlState"]);
			if (gameDataSet.HasField("displayRunningTime") && Format.ToString(gameDataSet["displayRunningTime"]) != "" && Format.ToString(gameDataSet["state"]) != "Finished") {
				statusTextToSet += " (" + Format.ToString(gameDataSet["displayRunningTime"]) + ")";
			}
			statusValueTransform.GetComponent<TextMeshProUGUI>().SetText(statusTextToSet, true);
		}
	}

	/// <summary>
	/// Builds the more-info text into gameDetailSet's displayMemo and hands it to the more-info
	/// panel. The text is a starting-chip and blind-interval sentence, an optional streaming link,
	/// then the game memo with its first anchor turned into a TextMeshPro link. It runs after the
	/// games, details and levels replies because it needs all three, and any exception ends it
	/// without updating the panel.
	/// </summary>
	void bindDisplayMemo() {
		try {
            if (gameDetailSet == null || gameDataSet == null || levelDataSet == null) {
                return;
            }
            // The starting chip amount fills the %1 placeholder of the sentence below.
            String displayBuyIn = Format.playMoneyCurrencyFlex(Format.ToInt(gameDetailSet["startChip"]));
			// The blind interval for %2 comes from the first level's interval, with a default of 5
			// before levels arrive.
			int displayLevelInterval = startLevelInfo != null && startLevelInfo.HasField("startLevel") ? Format.ToInt(startLevelInfo["startLevel"]) : 5;
			// For a multi-day parent (MultiDay group without an upper tournament), the interval is
			// taken from the round-1 level whose ordinal matches multiDayStartLevel[1].
			if (!gameDataSet.HasField("upperTournamentNumber") && gameDataSet.HasField("displayGroup") && Format.indexOf(gameDataSet["displayGroup"], "MultiDay") >= 0 && gameDetailSet.HasField("multiDayStartLevel") && Format.getListLength(gameDetailSet["multiDayStartLevel"]) > 1) {
				foreach (JSONObject levelData in levelDataSet) {
					if (Format.ToString(levelData["ordinal"]) == Format.ToString(gameDetailSet["multiDayStartLevel"][1]) && Format.ToInt(levelData["matchRound"]) == 1) {
						displayLevelInterval = Format.ToInt(levelData["interval"]);
					}
				}
			}
			String displayStartChipWithIntervalLevel = "";
			// The template depends on late registration and on whether this is a multi-day parent;
			// with late registration, %3 becomes the last late-registrable level.
			if (gameDetailSet.HasField("lateRegistrableLevel")) {
				displayStartChipWithIntervalLevel = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["starting-chip-with-blind-level"]);
				if (gameDataSet != null && !gameDataSet.HasField("upperTournamentNumber") && gameDataSet.HasField("displayGroup") && Format.indexOf(gameDataSet["displayGroup"], "MultiDay") >= 0) {
					displayStartChipWithIntervalLevel = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["starting-chip-with-blind-level-multiday"]);
				}
				else {
					displayStartChipWithIntervalLevel = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["starting-chip-with-blind-level"]);
				}
				displayStartChipWithIntervalLevel = displayStartChipWithIntervalLevel.Replace("%3", Format.ToString(gameDetailSet["lateRegistrableLevel"][1]));
				if (gameDetailSet.HasField("lastStandingLevel")) {
					string lastStandingLevel = Format.ToString(gameDetailSet["lastStandingLevel"][1]);
					// In a multi-day flight, levels after lastStandingLevel are cut off. For
					// example, 30 levels with lastStandingLevel 20 keep the first 20. The full
					// list goes to levelDataSetOrigin first, and the next-level display checks
					// against that list.
					if (gameDataSet != null && gameDataSet.HasField("displayGroup") && Format.indexOf(gameDataSet["displayGroup"], "MultiDay") >= 0 && gameDataSet.HasField("upperTournamentNumber")) {
						if (levelDataSet.Count > int.Parse(lastStandingLevel)) {
							levelDataSet.ForEach(item => levelDataSetOrigin.Add(item));
							levelDataSet = levelDataSet.GetRange(0, int.Parse(lastStandingLevel));
							levelOrderDataSet.Sort();
							if (reverseLevel) {
								levelOrderDataSet.Reverse();
							}
						}
					}
				}
			}
			else if (gameDataSet != null && !gameDataSet.HasField("upperTournamentNumber") && gameDataSet.HasField("displayGroup") && Format.indexOf(gameDataSet["displayGroup"], "MultiDay") >= 0) {
				displayStartChipWithIntervalLevel = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["starting-chip-with-blind-level-not-lr-multi-day"]);
			}
			else {
				displayStartChipWithIntervalLevel = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["starting-chip-with-blind-level-not-lr"]);
			}
			displayStartChipWithIntervalLevel = displayStartChipWithIntervalLevel.Replace("%1", displayBuyIn);
			displayStartChipWithIntervalLevel = displayStartChipWithIntervalLevel.Replace("%2", displayLevelInterval.ToString());

			String displayStreamingFinalTableAvailable = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["final-table-streaming-available"]);
			// The memo is rebuilt from empty on each call, so repeated replies do not append the
			// same text twice.
			gameDetailSet.SetField("displayMemo", "");
			// Live events get no starting-chip sentence; the other parts are joined with
			// "<br><br>".
			if (!isLiveEvent && displayStartChipWithIntervalLevel != "") {
				gameDetailSet.SetField("displayMemo", Format.ToString(gameDetailSet["displayMemo"]) + displayStartChipWithIntervalLevel + "<br><br>");
			}
			if (Format.indexOf(gameDataSet["displayGroup"], "FinalTableReplay") >= 0) {
                // The link target is the streaming page from the site config, wrapped in
                // TextMeshPro link, colour and underline tags.
                string streamingFinalTableLink = "<link=\"" + Format.ToString(Global.global.websiteConfig["siteUrl"]["desktopWebsite"]["streamingFinalTable"]) + "\"><color=#00B3ED><u>" + displayStreamingFinalTableAvailable + "</u></color></link>";
				gameDetailSet.SetField("displayMemo", Format.ToString(gameDetailSet["displayMemo"]) + streamingFinalTableLink + "<br><br>");
			}
			string desc = gameDetailSet.HasField("memo") && gameDetailSet["memo"].HasField("text") ? Format.ToString(gameDetailSet["memo"]["text"]) : "";

			// Detects an HTML anchor with an href in the game's memo text.
			string pattern_a = "<a.+?\\s*href\\s*=\\s*[\"\\']?([^\"\\'\\s>]+)[\"\\']?";

			// The URL is taken by the plain link pattern, and the anchor text is the first text
			// between a '>' and the next '<'. The description is stripped of all tags, and that
			// text inside it is then wrapped in a TextMeshPro link to the URL.
			if (Regex.IsMatch(desc, pattern_a))
			{
				string pattern_b = ">(.*?)<";
				string pattern_link_only = @"(https?:\/\/|www\.)[a-zA-Z0-9-_\.\/\?=&]+";
				string htmlTag = Regex.Match(desc, pattern_a).Value;
				string url = Regex.Match(desc, pattern_link_only).Value;
				string str1 = Regex.Match(desc, pattern_b).Value;
				string text = str1.Substring(1, str1.Length - 2);

				// Removing every tag leaves the anchor's visible text in place, which the replace
				// below then finds.
				desc = Regex.Replace(desc, "<.*?>", String.Empty);

				// Line breaks in the anchor text, including a literal backslash-n, become "<br>".
				text = Regex.Replace(text, @"(?:\r\n|\r|\n|\\n)", "<br>", RegexOptions.Multiline);
                desc = desc.Replace(text, "<link=\"" + url + "\"><color=#00B3ED><u>" + text + "</u></color></link>");
			}

			gameDetailSet.SetField("displayMemo", Format.ToString(gameDetailSet["displayMemo"]) + desc);
			String displayMemo = Format.ToString(gameDetailSet["displayMemo"]);
			((RectTransform)(moreInfoPanelTransform)).GetComponent<TournamentMoreInfoPanelController>().bindText(displayMemo);
		}
		catch (Exception e) {

        }
	}

	/// <summary>
	/// Turns the spinner off only after the first games, details and prizes replies have all
	/// arrived; each of those replies calls it.
	/// </summary>
	void scopeSpinOff() {
		if (isGetFirstGameData && isGetFirstGameDetail && isGetFirstPrizes) {
			CommonUiLoading.loading.spinOff();
		}
	}
	
	/// <summary>
	/// For ticket-prize games, replaces the single payout row's order with the first prize's
	/// places, collapsing a range whose ends are equal: "1 - 1" becomes "1", while "1 - 3" stays.
	/// The prize-structure and prizes replies both call it because either may arrive first, and it
	/// does nothing until both have.
	/// </summary>
	void setDisplayPrizeStructureForGuaranteedTT() {
		if (isGuaranteedTT && selectedStructure != null && displayRatesPerEnrollments.HasField(selectedStructure) && displayRatesPerEnrollments[selectedStructure].Count > 0 && prizeDataSet.Count > 0) {
			string places = Format.ToString(prizeDataSet[0]["places"]);
			if (Format.ToString(prizeDataSet[0]["places"]).Contains(" - ")) {
				string[] temp = Format.ToString(prizeDataSet[0]["places"]).Split(" - ");
				if (int.Parse(temp[0]) == int.Parse(temp[1])) {
					places = temp[0];
				}
			}
			displayRatesPerEnrollments[selectedStructure][0].AddField("order", places);
		}
	}

	/// <summary>
	/// Shows break text only for SyncBreak games: minutes until the next :55 mark while running, or
	/// a fixed text otherwise. The breaks handler also calls it the first time the break text is
	/// still unset.
	/// </summary>
	void setDisplaySynkBreak() {
        if (gameDataSet == null || !gameDataSet.HasField("displayGroup")) {
            return;
        }
		if (Format.indexOf(gameDataSet["displayGroup"], "SyncBreak") < 0) {
			return;
		}

		if (Format.ToString(gameDataSet["state"]) == "Running") {
			DateTime dateTime = DateTime.Now;
			int tmpMin = dateTime.Minute;
			int tmpbreakTime = 0;
			// Minutes to the next :55 from the local clock. At minute 40 this gives 15; at minute
			// 57 it gives 60 - 57 + 55 = 58.
			if (tmpMin < 55) {
				tmpbreakTime = 55 - tmpMin;
			} else {
				tmpbreakTime = 60 - tmpMin + 55;
			}
			// Exactly 1 minute uses the singular template; 0 cannot occur because minute 55 gives
			// 60.
			if (tmpbreakTime > 1) {
				displayBreakTime = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["next-break-text"]);
			}
			else {
				displayBreakTime = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["next-break-one-text"]);
			}
			displayBreakTime = displayBreakTime.Replace("%1", tmpbreakTime.ToString());
		}
		else {
			var multiLang = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["synk-break-time"]);
			displayBreakTime = multiLang;
		}
		
		breakTimeValueTransform.GetComponent<Text>().text = displayBreakTime;
		NextBreakText.text = displayBreakTime;
	}

	/// <summary>
	/// Single entry for the socket packets forwarded to this lobby. The upper-tournament reply is
	/// checked first; everything else is matched in one else chain by header type or by payload
	/// classes[0], and replies for other game numbers are dropped by the number checks.
	/// </summary>
	public void onSocketMessage(JSONObject packet) {
		// A games dataset reply has four classes and elements keyed by the game number as a
		// string. When it carries the upper tournament, only that element is kept, tagged with the
		// play type from classes[2].
		if (Format.ToString(packet["header"]["type"]) == "DataSetResult" && packet["payload"].HasField("classes") && Format.ToString(packet["payload"]["classes"][0]) == "games" && Format.ToString(packet["payload"]["classes"][1]) == "tournament" && packet["payload"]["classes"].Count == 4 && packet["payload"].HasField("elements") && packet["payload"]["elements"].HasField(upperTournamentNumber.ToString())) {
			if (upperTournamentNumber == Format.ToInt(packet["payload"]["elements"][upperTournamentNumber.ToString()]["gameNumber"])) {
				upperTournamentInfo = packet["payload"]["elements"][upperTournamentNumber.ToString()];
				upperTournamentInfo.AddField("tournamentType", Format.ToString(packet["payload"]["classes"][2]));
			}			
		}
		else {
			// Main games reply for this lobby's game: derives flags, timing, buy-in, state and
			// text fields, then writes the header labels.
			if (Format.ToString(packet["header"]["type"]) == "DataSetResult" && packet["payload"].HasField("classes") && Format.ToString(packet["payload"]["classes"][0]) == "games" && Format.ToString(packet["payload"]["classes"][1]) == "tournament" && packet["payload"]["classes"].Count == 4 && packet["payload"].HasField("elements") && packet["payload"]["elements"].HasField(gameNumber.ToString())) {
				if (gameNumber != Format.ToInt(packet["payload"]["elements"][gameNumber.ToString()]["gameNumber"])) {
					return;
				}
				// The whole element is replaced, so display fields added to the previous reply are
				// gone until recomputed below.
				gameDataSet = packet["payload"]["elements"][gameNumber.ToString()];
				gameNumberValueTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(gameDataSet["gameNumber"]), true);
				if (gameDataSet.HasField("title") && gameDataSet["title"].HasField("text")) {
					titleTransform.text = Format.ToString(gameDataSet["title"]["text"]);
				}
				gameState = Format.ToString(gameDataSet["state"]);
				// These flags are only set to true here; OnDisable clears them for the next
				// lobby. TargetBounty follows each reply.
				if (Format.indexOf(gameDataSet["displayGroup"], "LiveEvent") >= 0) {
					isLiveEvent = true;
				}
				if (Format.indexOf(gameDataSet["displayGroup"], "TimeBased") >= 0) {
					isTimeBased = true;
				}
				// Updates the level line early; it has no effect until the levels and details
				// replies are in.
				if (gameDataSet.HasField("level")) {
					setDisplayLevel();
				}
				if (Format.indexOf(gameDataSet["displayGroup"], "MultiDay") >= 0) {
					isMultiday = true;
				}
				if (Format.indexOf(gameDataSet["displayGroup"], "CashBack") >= 0) {
					isCashBack = true;
				}
				if (Format.indexOf(gameDataSet["displayGroup"], "Private") >= 0) {
					isPrivateTony = true;
				}
				if (Format.indexOf(gameDataSet["displayGroup"], "FreeBuy") >= 0) {
					isFreeBuy = true;
				}
				if (Format.indexOf(gameDataSet["displayGroup"], "TargetBounty") >= 0) {
					isTargetBounty = true;
				}
				else {
					isTargetBounty = false;
				}
				if (Format.indexOf(gameDataSet["displayGroup"], "Staking") >= 0) {
					isStaking = true;
				}

				// A future startTime yields the time until start; a startedTime yields the time
				// since start; with neither, the waiting-for-players text is shown.
				if (gameDataSet.HasField("startTime")) {
					string displayStartTime = DateFormat.getCommonDateStringForMcAll(Format.ToString(gameDataSet["startTime"]));
					gameDataSet.AddField("displayStartTime", displayStartTime);
					long diffSec = DateFormat.getDiffSecFromNow(Format.ToString(gameDataSet["startTime"]));
					gameDataSet.AddField("displayRunningTime", DateFormat.getDiffTime(diffSec));
				}
				else if (gameDataSet.HasField("startedTime")) {
					string displayStartTime = DateFormat.getCommonDateStringForMcAll(Format.ToString(gameDataSet["startedTime"]));
					gameDataSet.AddField("displayStartTime", displayStartTime);
					int diffSec = DateFormat.getDiffSecToNow(Format.ToString(gameDataSet["startedTime"]));
					gameDataSet.AddField("displayRunningTime", DateFormat.getDiffTime(diffSec));
				}
				else {
					gameDataSet.AddField("displayStartTime", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["waitingForPlayers"]));
				}
				startValueTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Start"]).ToUpper() + ": " + Format.ToString(gameDataSet["displayStartTime"]), true);
				// During late registration, the running time is replaced by the levels-remaining
				// note, which stays empty here unless currentLevel is above 0. The details reply
				// later calls setDisplayLevel, which writes the note from the game's level.
				if (Format.ToString(gameDataSet["state"]) == "Running" && Format.ToString(gameDataSet["registrationState"]) == "Registering") {
					string displayRunningTime = "";
					if (currentLevel > 0 && gameDetailSet != null && gameDetailSet.HasField("lateRegistrableLevel")) {
						int remainingRealLevelCount = Format.ToInt(gameDetailSet["lateRegistrableLevel"][1]) - currentLevel + 1;
						if (remainingRealLevelCount > 1) {
							displayRunningTime = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["n-level-remaining"]).Replace("%1", remainingRealLevelCount.ToString());
						}
						else {
							displayRunningTime = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["last-level-remaining"]);
						}
					}
					else {
						displayRunningTime = "";
					}
					gameDataSet.AddField("displayRunningTime", displayRunningTime);
				}
				// For a finished game the finish time is shown, and the running time becomes the
				// time since finish.
				if (gameDataSet.HasField("finishedTime")) {
					string displayFinishTime = DateFormat.getCommonDateStringForMcAll(Format.ToString(gameDataSet["finishedTime"]));
					gameDataSet.AddField("displayFinishTime", displayFinishTime);
					finishValueTransform.GetComponent<TextMeshProUGUI>().SetText(displayFinishTime, true);
					int diffSec = DateFormat.getDiffSecToNow(Format.ToString(gameDataSet["finishedTime"]));
					gameDataSet.AddField("displayRunningTime", DateFormat.getDiffTime(diffSec));
				}
				else {
					finishValueTransform.GetComponent<TextMeshProUGUI>().SetText("", true);
				}
				// Amounts are formatted as real money only for RealToReal payouts.
				bool isReal = gameDataSet.HasField("buyInToPayout") && Format.ToString(gameDataSet["buyInToPayout"]) == "RealToReal";
				// TargetBounty games hide the bounty row even when a bounty is present.
				if (gameDataSet.HasField("bounty") && !isTargetBounty) {
                    gameDataSet.AddField("displayBounty", Format.CentLongFlexFormatWithCent(Format.ToLong(gameDataSet["bounty"]), isReal, -1));
					bountyValueTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(gameDataSet["displayBounty"]), true);
					bountyGroupTransform.gameObject.SetActive(true);
				}
				else {
					bountyGroupTransform.gameObject.SetActive(false);
				}
				// The buy-in label shows "buy-in+fee" when a fee exists; displayTotalBuyIn adds
				// both values, with buy-in 0 when it is missing.
				if (gameDataSet.HasField("buyInMethods")) {
					if (gameDataSet["buyInMethods"].HasField("buyIn")) {
						gameDataSet.AddField("displayBuyIn", Format.CentLongFlexFormatWithCent(Format.ToLong(gameDataSet["buyInMethods"]["buyIn"]), isReal, -1));
					}
					else {
						gameDataSet.AddField("displayBuyIn", Format.CentLongFlexFormatWithCent(0, isReal, -1));
					}
					if (gameDataSet["buyInMethods"].HasField("buyInFee")) {
						gameDataSet.AddField("displayBuyInFee", Format.CentLongFlexFormatWithCent(Format.ToLong(gameDataSet["buyInMethods"]["buyInFee"]), isReal, -1));
						buyInValueTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(gameDataSet["displayBuyIn"]) + "+" + Format.ToString(gameDataSet["displayBuyInFee"]), true);
					}
					else {
						gameDataSet.AddField("displayBuyInFee", 0);
						buyInValueTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(gameDataSet["displayBuyIn"]), true);
					}

					if (gameDataSet["buyInMethods"].HasField("buyIn")) {
						gameDataSet.AddField("displayTotalBuyIn", Format.CentLongFlexFormatWithCent(Format.ToLong(gameDataSet["buyInMethods"]["buyIn"]) + Format.ToLong(gameDataSet["buyInMethods"]["buyInFee"]), isReal, -1));
					}
					else {
						gameDataSet.AddField("displayTotalBuyIn", Format.CentLongFlexFormatWithCent(0, isReal, -1));
					}
				}

				// Order matters: late registration is tested first, then the multi-day parent,
				// then registering or full-while-announced, then the plain states. A status not
				// covered keeps no displayMlState.
				if (Format.ToString(gameDataSet["state"]) == "Running" && Format.ToString(gameDataSet["registrationState"]) == "Registering") {
					gameDataSet.AddField("displayState", "Late Registering");
					gameDataSet.AddField("displayMlState", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["LateReg"]));
					startIconImgTransform.GetComponent<Image>().color = Format.ParseColor32("#c80000");
				}
				else if (Format.ToString(gameDataSet["registrationState"]) == "Registering" && !gameDataSet.HasField("upperTournamentNumber") && Format.indexOf(gameDataSet["displayGroup"], "MultiDay") >= 0) {
					gameDataSet.SetField("registrationState", "Registering Closed");
					gameDataSet.AddField("displayState", "Announced");
					gameDataSet.AddField("displayMlState", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Announced"]));
					startIconImgTransform.GetComponent<Image>().color = Format.ParseColor32("#747474");
				}
				else if (Format.ToString(gameDataSet["registrationState"]) == "Registering" || (Format.ToString(gameDataSet["state"]) == "Announced" && Format.ToInt(gameDataSet["registeredPlayers"]) == Format.ToInt(gameDataSet["maxRegistrationPlayers"]))) {
					gameDataSet.AddField("displayState", "Registering");
					gameDataSet.AddField("displayMlState", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Registering"]));
					startIconImgTransform.GetComponent<Image>().color = Format.ParseColor32("#0c9730");
				}
				else if (Format.ToString(gameDataSet["state"]) == "Announced") {
					gameDataSet.AddField("displayState", "Announced");
					gameDataSet.AddField("displayMlState", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Announced"]));
					startIconImgTransform.GetComponent<Image>().color = Format.ParseColor32("#747474");
				}
				else if (Format.ToString(gameDataSet["state"]) == "Running") {
					gameDataSet.AddField("displayState", "Running");
					gameDataSet.AddField("displayMlState", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Running"]));
					startIconImgTransform.GetComponent<Image>().color = Format.ParseColor32("#3c65ff");
				}
				else if (Format.ToString(gameDataSet["state"]) == "Finished") {
					gameDataSet.AddField("displayState", "Finished");
					gameDataSet.AddField("displayMlState", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Finished"]));
					startIconImgTransform.GetComponent<Image>().color = Format.ParseColor32("#919191");
				}
				else {
					startIconImgTransform.GetComponent<Image>().color = Format.ParseColor32("#ffffff");
				}

				// Paused and Suspended running states override the icon colour chosen above.
				if (gameDataSet.HasField("runningState") && Format.ToString(gameDataSet["runningState"]) == "Paused") {
					startIconImgTransform.GetComponent<Image>().color = Format.ParseColor32("#04ad00");
				}
				else if (gameDataSet.HasField("runningState") && Format.ToString(gameDataSet["runningState"]) == "Suspended") {
					startIconImgTransform.GetComponent<Image>().color = Format.ParseColor32("#c20000");
				}

				startIconImgTransform.gameObject.SetActive(true);
				// In the big lobby, a cancelled game with a state text returns here, before the
				// status line, game type, speed, memo and first-reply steps. isGetFirstGameData
				// then stays false, so this reply does not turn off the spinner.
				if (Global.global.currentIntroView == LobbyMenu.BigLobby) {
					if (gameDataSet.HasField("displayMlState") && Format.ToString(gameDataSet["state"]) == "Cancelled") {
						return;
					}
				}

				string displayStatus = Format.ToString(gameDataSet["displayMlState"]);
				if (gameDataSet.HasField("displayRunningTime") && Format.ToString(gameDataSet["displayRunningTime"]) != "" && Format.ToString(gameDataSet["state"]) != "Finished") {
					displayStatus += " (" + Format.ToString(gameDataSet["displayRunningTime"]) + ")";
				}
				statusValueTransform.GetComponent<TextMeshProUGUI>().SetText(displayStatus, true);

				// Live events show no limit type; any limit not matched by name is shown as Fixed
				// Limit.
				string betLimitType = Format.ToString(gameDataSet["betLimitType"]);
				if (isLiveEvent) {
					gameDataSet.AddField("displayLimitType", "");
				}
				else if (betLimitType == "No Limit") {
					gameDataSet.AddField("displayLimitType", Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["No Limit"]));
				}
				else if (betLimitType == "Pot Limit") {
					gameDataSet.AddField("displayLimitType", Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Pot Limit"]));
				}
				else if (betLimitType == "All-in or Fold Limit") {
					gameDataSet.AddField("displayLimitType", Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["limit_All-in or Fold"]));
				}
				else {
					gameDataSet.AddField("displayLimitType", Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Fixed Limit"]));
				}

				// An unmatched game type shows its raw value, and live events show none.
				string gameType = Format.ToString(gameDataSet["gameType"]);
				gameDataSet.AddField("displayGameType", gameType);
				if (isLiveEvent) {
					gameDataSet.SetField("displayGameType", "");
				}
				else if (gameType == "Holdem") {
					gameDataSet.SetField("displayGameType", Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Holdem"]));
				}
				else if (gameType == "Omaha") {
					gameDataSet.SetField("displayGameType", Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Omaha"]));
				}
				else if (gameType == "Omaha H/L") {
					gameDataSet.SetField("displayGameType", Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Omaha H/L"]));
				}
				else if (gameType == "7Stud") {
					gameDataSet.SetField("displayGameType", Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["7CardStud"]));
				}
				else if (gameType == "7Stud H/L") {
					gameDataSet.SetField("displayGameType", Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["7CardStud Hi/Lo"]));
				}
				gameValueTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(gameDataSet["displayGameType"]) + " " + Format.ToString(gameDataSet["displayLimitType"]), true);

				string displayWaitingAlarm = Format.ToString(Global.global.langDesktopWebsiteView1["tournamentlobby"]["waiting-alarm"]);
				// Players still needed to start: with 6 minimum and 4 registered, {player-count}
				// becomes 2.
				displayWaitingAlarm = displayWaitingAlarm.Replace("{player-count}", (Format.ToInt(gameDataSet["minRegistrationPlayers"]) - Format.ToInt(gameDataSet["registeredPlayers"])).ToString());
				gameDataSet.AddField("displayWaitingAlarm", displayWaitingAlarm);

				// A SitGo whose minimum is below its maximum is treated as on-demand, which
				// changes the entrant count in the structure panel and the next-level countdown.
				if (playType == "SitGo" && Format.ToInt(gameDataSet["minRegistrationPlayers"]) < Format.ToInt(gameDataSet["maxRegistrationPlayers"])) {
					isOndemand = true;
				}
				int displayEnts = Format.ToInt(gameDataSet["registeredPlayers"]);
				entrantsValueTransform.GetComponent<TextMeshProUGUI>().SetText(displayEnts.ToString(), true);
				string betSpeedType = gameDataSet.HasField("betSpeedType") ? Format.ToString(gameDataSet["betSpeedType"]) : "";
				if (isLiveEvent) {
					gameDataSet.SetField("displaySpeedType", "");
				}
				else if (betSpeedType == "Turbo") {
					gameDataSet.SetField("displaySpeedType", Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Turbo"]));
				}
				else if (betSpeedType == "Super Turbo") {
					gameDataSet.SetField("displaySpeedType", Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["SuperTurbo"]));
				}
				else {
					gameDataSet.SetField("displaySpeedType", Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Normal"]));
				}
				speedValueTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(gameDataSet["displaySpeedType"]), true);

				if (gameDataSet.HasField("satelliteNumber")) {
					isSatellite = true;
				}

				bindDisplayMemo();
				// Break text and the levels and breaks requests happen only on the first games
				// reply; polls refresh the game but not those lists.
				if (!isGetFirstGameData) {
					setDisplaySynkBreak();
					getGameDetails();
				}
				isGetFirstGameData = true;
				scopeSpinOff();
				updateButtonsStatus();
			}
			else if (Format.ToString(packet["header"]["type"]) == "DataSetResult" && packet["payload"].HasField("classes") && Format.ToString(packet["payload"]["classes"][0]) == "game-details" && Format.ToString(packet["payload"]["classes"][1]) == "tournament" && packet["payload"].HasField("elements") && packet["payload"]["elements"].HasField(gameNumber.ToString())) {
				if (!packet["payload"]["elements"].HasField(gameNumber.ToString())) {
					return;
				}
				gameDetailSet = packet["payload"]["elements"][gameNumber.ToString()];
				if (gameDetailSet.HasField("maxReEntryCount")) {
					// A maxReEntryCount equal to int.MaxValue is shown as the unlimited text; any
					// other value is shown as is.
					String displayMaxReEntryCount = Format.ToLong(gameDetailSet["maxReEntryCount"]) == int.MaxValue ? Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["UnlimitedReEntry"]) : Format.ToString(gameDetailSet["maxReEntryCount"]);
					gameDetailSet.AddField("displayMaxReEntryCount", displayMaxReEntryCount);
					reEntriesValueTransform.GetComponent<TextMeshProUGUI>().SetText(displayMaxReEntryCount, true);
					reEntriesGroupTransform.gameObject.SetActive(true);
				}
				else {
					reEntriesGroupTransform.gameObject.SetActive(false);
				}

				// With no games dataset yet, amounts are formatted as real money.
				bool isReal = gameDataSet == null || (gameDataSet.HasField("buyInToPayout") && Format.ToString(gameDataSet["buyInToPayout"]) == "RealToReal");
				if (gameDetailSet.HasField("prizePool")) {
					var totalPrizePool = Format.ToLong(gameDetailSet["prizePool"]["value"]);
					gameDetailSet.AddField("displayPrizePool", Format.CentLongFlexFormatWithCent(totalPrizePool, isReal, -1));
				}

				if (gameDetailSet.HasField("flightPool")) {
					isFlightPrize = true;
					gameDetailSet.AddField("displayFlightPrizePool", Format.CentLongFlexFormatWithCent(Format.ToLong(gameDetailSet["flightPool"]), isReal, -1));
				}

				// The regular pool is the total minus the bounty pool, and minus the flight pool
				// when there is one. For example, 10000 - 2000 - 1000 = 7000.
				if (gameDetailSet.HasField("bountyPool")) {
					gameDetailSet.AddField("displayBountyPrizePool", Format.CentLongFlexFormatWithCent(Format.ToLong(gameDetailSet["bountyPool"]), isReal, -1));
					long regularPool;
					if (gameDetailSet.HasField("flightPool")) {
						regularPool = Format.ToLong(gameDetailSet["prizePool"]["value"]) - Format.ToLong(gameDetailSet["bountyPool"]) - Format.ToLong(gameDetailSet["flightPool"]);
					}
					else {
						regularPool = Format.ToLong(gameDetailSet["prizePool"]["value"]) - Format.ToLong(gameDetailSet["bountyPool"]);
					}
					gameDetailSet.AddField("displayRegularPrizePool", Format.CentLongFlexFormatWithCent(regularPool, isReal, -1));
				}

				// A saving pool replaces the regular pool figure computed above with total minus
				// saving. savingPurpose selects the label, and an unknown purpose adds no label.
				if (gameDetailSet.HasField("savingPool")) {
					isSavingPrize = true;
					gameDetailSet.AddField("displayPrizePool", Format.CentLongFlexFormatWithCent(Format.ToLong(gameDetailSet["prizePool"]["value"]), isReal, -1));
					long regularPool = Format.ToLong(gameDetailSet["prizePool"]["value"]) - Format.ToLong(gameDetailSet["savingPool"]);
					gameDetailSet.AddField("displayRegularPrizePool", Format.CentLongFlexFormatWithCent(regularPool, isReal, -1));

					gameDetailSet.AddField("displaySavingPrizePool", Format.CentLongFlexFormatWithCent(Format.ToLong(gameDetailSet["savingPool"]), isReal, -1));
					if (gameDetailSet.HasField("savingPurpose")) {
						switch (Format.ToString(gameDetailSet["savingPurpose"])) {
							case "Promotion":
								gameDetailSet.AddField("displaySavingPrizePoolText", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["PromoPrizePool"]));
								break;
							case "Day2":
								gameDetailSet.AddField("displaySavingPrizePoolText", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Day2PrizePool"]));
								break;
							case "Jackpot":
								gameDetailSet.AddField("displaySavingPrizePoolText", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["JackpotPrizePool"]));
								break;
							case "Leaderboard":
								gameDetailSet.AddField("displaySavingPrizePoolText", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["LeaderboardPrizePool"]));
								break;
						}
					}
				}

				// Chooses the total-prize-pool label for bounty games and the plain label
				// otherwise. The amount is left empty for live and time-based events, and any
				// exception leaves both texts unchanged.
				try {
                    if (Format.ToBool(gameDataSet["bountyEnable"]) && this.isFlightPrize){
                        prizePoolLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["TotalPrizePool"]).ToUpper() + ":";
						prizePoolAmount.text = gameDetailSet.HasField("displayPrizePool") && !isLiveEvent && !isTimeBased ? Format.ToString(gameDetailSet["displayPrizePool"]) : "";
                    }else if(Format.ToBool(gameDataSet["bountyEnable"]) && !this.isFlightPrize){
                        prizePoolLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["TotalPrizePool"]).ToUpper() + ":";
						prizePoolAmount.text = gameDetailSet.HasField("displayPrizePool") && !isLiveEvent && !isTimeBased ? Format.ToString(gameDetailSet["displayPrizePool"]) : "";
					}
                    else if(!Format.ToBool(gameDataSet["bountyEnable"]) && this.isCashBack && this.isFlightPrize){
                        prizePoolLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["PrizePool"]).ToUpper() + ":";
						prizePoolAmount.text = gameDetailSet.HasField("displayPrizePool") && !isLiveEvent && !isTimeBased ? Format.ToString(gameDetailSet["displayRegularPrizePool"]) : "";
                    }else if(!Format.ToBool(gameDataSet["bountyEnable"]) && !this.isCashBack || (this.isCashBack && !this.isFlightPrize)){
                        prizePoolLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["PrizePool"]).ToUpper() + ":";
						prizePoolAmount.text = gameDetailSet.HasField("displayPrizePool") && !isLiveEvent && !isTimeBased ? Format.ToString(gameDetailSet["displayPrizePool"]) : "";
					}
				}
                catch (System.Exception e) {
                    
                }

				gameDetailSet.AddField("displayStartChip", Format.CentLongFlexFormatWithCent(Format.ToLong(gameDetailSet["startChip"]), false, -1));
				// Missing stack fields leave their labels empty rather than showing 0.
				long largestStack = gameDetailSet.HasField("largestStack") ? Format.ToLong(gameDetailSet["largestStack"]) : 0;
				gameDetailSet.AddField("displayLargestStack", Format.CentLongFlexFormatWithCent(largestStack, false, -1));
				largestStackValueTransform.GetComponent<TextMeshProUGUI>().SetText(gameDetailSet.HasField("largestStack") ? Format.ToString(gameDetailSet["displayLargestStack"]) : "", true);
				long smallestStack = gameDetailSet.HasField("smallestStack") ? Format.ToLong(gameDetailSet["smallestStack"]) : 0;
				gameDetailSet.AddField("displaySmallestStack", Format.CentLongFlexFormatWithCent(smallestStack, false, -1));
				smallestStackValueTransform.GetComponent<TextMeshProUGUI>().SetText(gameDetailSet.HasField("smallestStack") ? Format.ToString(gameDetailSet["displaySmallestStack"]) : "", true);
				// The average stack is rounded to hundreds: 12345 / 100 = 123.45, which rounds to
				// 123, giving 12300. Math.Round rounds a half to the even neighbour, so 12250
				// gives 12200.
				long averageStack = gameDetailSet.HasField("averageStack") ? (long)(Math.Round((Format.ToLong(gameDetailSet["averageStack"]) / 100f)) * 100) : 0;
				gameDetailSet.AddField("displayAverageStack", Format.CentLongFlexFormatWithCent(averageStack, false, -1));
				averageStackValueTransform.GetComponent<TextMeshProUGUI>().SetText(gameDetailSet.HasField("averageStack") ? Format.ToString(gameDetailSet["displayAverageStack"]) : "", true);

				bindDisplayMemo();

				// Rebuy and add-on rows appear only when the option exists; a missing total
				// defaults to 0.
				if (gameDetailSet.HasField("rebuyOption")) {
					if (!gameDetailSet.HasField("totalRebuyCount")) {
						gameDetailSet.AddField("totalRebuyCount", 0);
					}
					rebuyValueTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(gameDetailSet["totalRebuyCount"]), true);
					rebuyGroupTransform.gameObject.SetActive(true);
				}
				else {
					rebuyGroupTransform.gameObject.SetActive(false);
				}

				if (gameDetailSet.HasField("addonOption")) {
					if (!gameDetailSet.HasField("totalAddonCount")) {
						gameDetailSet.AddField("totalAddonCount", 0);
					}
					addonValueTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(gameDetailSet["totalAddonCount"]), true);
					addonGroupTransform.gameObject.SetActive(true);
				}
				else {
					addonGroupTransform.gameObject.SetActive(false);
				}

				// The upper tournament is looked up once. Its play type is unknown, so it is
				// requested as both Scheduled and SitGo, and whichever reply matches is kept by
				// the first branch.
				if (upperTournamentNumber == 0 && gameDetailSet.HasField("upperTournamentNumber")) {
					upperTournamentNumber = Format.ToInt(gameDetailSet["upperTournamentNumber"]);
					SocketController.socketManager.getDataSetTournamentWithGameNumber("Scheduled", upperTournamentNumber);
					SocketController.socketManager.getDataSetTournamentWithGameNumber("SitGo", upperTournamentNumber);
				}
				// The qualifier row is hidden unless there are qualifiers and this game is neither
				// finished nor shown as running.
				qualifierRowTransform.gameObject.SetActive(false);
				// Rebuilds the qualifier map from scratch on every details reply.
				if (gameDetailSet.HasField("lowerTournaments")) {
					if (lowerTournamentKeys != null) {
						lowerTournamentKeys.Clear();
					}
					lowerTournaments.Clear();
					bool containQualifierData = false;
					for (int i = 0; i < gameDetailSet["lowerTournaments"].Count; i++) {
						if (!containQualifierData) {
							containQualifierData = true;
							if (gameDataSet != null && gameDataSet.HasField("state")) {
								if (Format.ToString(gameDataSet["state"]) != "Finished" && gameDataSet.HasField("displayState") && Format.ToString(gameDataSet["displayState"]) != "Running") {
									qualifierRowTransform.gameObject.SetActive(true);
								}
							}
						}
						JSONObject qualifier = gameDetailSet["lowerTournaments"][i];
						// The sort key starts with a group digit: 1 for qualifiers without times,
						// 2 for Zone qualifiers, 3 for timed ones, where the digit is prefixed to
						// a value derived from the start time. Sorting the keys as strings lets
						// the leading digit group them.
						string orderStartTime = "9999999999999";
						if (Format.indexOf(qualifier["displayGroup"], "Zone") >= 0) {
							orderStartTime = orderStartTime.Insert(0, "2");
							qualifier.AddField("displayStartTime", Format.appendComma(Format.ToInt(qualifier["registeredPlayers"])) + " Players");
						}
						else if (qualifier.HasField("startTime")) {
							DateTime date = new DateTime(DateFormat.getSecForLong(Format.ToString(qualifier["startTime"])));
							double ts = (date.ToUniversalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
							string startTime = (9999999999999 + long.Parse(Common.pad(ts.ToString(), 13, '0'))).ToString();
							qualifier.AddField("displayStartTime", DateFormat.getCommonDateStringForMcAll(Format.ToString(qualifier["startTime"])));
							orderStartTime = startTime.Insert(0, "3");

						}
						else if (qualifier.HasField("startedTime")) {
							DateTime date = new DateTime(DateFormat.getSecForLong(Format.ToString(qualifier["startedTime"])));
							double ts = (date.ToUniversalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
							string startTime = (9999999999999 + long.Parse(Common.pad(ts.ToString(), 13, '0'))).ToString();
							orderStartTime = startTime.Insert(0, "3");
							qualifier.AddField("displayStartTime", DateFormat.getCommonDateStringForMcAll(Format.ToString(qualifier["startedTime"])));
						}
						else {
							orderStartTime = orderStartTime.Insert(0, "1");
							qualifier.AddField("displayStartTime", Format.ToString(qualifier["minRegistrationPlayers"]) + " Players");

						}
						// Buy-in plus fee is subtracted from the key, so among qualifiers with the
						// same time, a higher fee gives a smaller key.
						long entryFee = 0;
						if (qualifier.HasField("buyInMethods") && qualifier["buyInMethods"].HasField("buyIn") && qualifier["buyInMethods"].HasField("buyInFee")) {
							entryFee = Format.ToLong(qualifier["buyInMethods"]["buyIn"]) + Format.ToLong(qualifier["buyInMethods"]["buyInFee"]);
						}
						orderStartTime = (long.Parse(orderStartTime) - entryFee).ToString();
						qualifier.SetField("orderStartTime", orderStartTime);

						bool b = Format.ToString(qualifier["buyInToPayout"]) == "RealToReal";
						// Missing buy-in or fee fields are set to 0 so the formatting below can
						// read them.
						if (!qualifier["buyInMethods"].HasField("buyIn")) {
							qualifier["buyInMethods"].SetField("buyIn", 0);
						}
						if (!qualifier["buyInMethods"].HasField("buyInFee")) {
							qualifier["buyInMethods"].SetField("buyInFee", 0);
						}
						string displayBuyIn = Format.CentLongFlexFormatWithCent(Format.ToLong(qualifier["buyInMethods"]["buyIn"]), b);
						if (qualifier["buyInMethods"].HasField("buyInFee") && Format.ToLong(qualifier["buyInMethods"]["buyInFee"]) > 0) {
							displayBuyIn += Format.CentLongFlexFormatWithCent(Format.ToLong(qualifier["buyInMethods"]["buyInFee"]), b);
						}
						qualifier.SetField("displayBuyIn", displayBuyIn);
						string displayLimitType = Format.ToString(qualifier["betLimitType"]);
						if (Format.ToString(qualifier["betLimitType"]) == "No Limit") {
							displayLimitType = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["No Limit"]);
						}
						else if (Format.ToString(qualifier["betLimitType"]) == "Pot Limit") {
							displayLimitType = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Pot Limit"]);
						}
						else {
							displayLimitType = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Fixed Limit"]);
						}
						// Qualifier state text follows the same order as the main game, with Zone
						// qualifiers showing none and unknown states marked Hidden with their raw
						// state text.
						if (Format.indexOf(qualifier["displayGroup"], "Zone") >= 0) {
							qualifier.AddField("displayState", "");
							qualifier.AddField("displayMlState", "");
						}
						else if (Format.ToString(qualifier["state"]) == "Running" && Format.ToString(qualifier["registrationState"]) == "Registering") {
							qualifier.AddField("displayState", "Late Reg");
							qualifier.AddField("displayMlState", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["LateReg"]));
						}
						else if (Format.ToString(qualifier["registrationState"]) == "Registering" || (Format.ToString(qualifier["state"]) == "Announced" && Format.ToInt(qualifier["registeredPlayers"]) == Format.ToInt(qualifier["maxRegistrationPlayers"]))) {
							qualifier.AddField("displayState", "Registering");
							qualifier.AddField("displayMlState", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Registering"]));
						}
						else if (Format.ToString(qualifier["state"]) == "Announced") {
							qualifier.AddField("displayState", "Announced");
							qualifier.AddField("displayMlState", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Announced"]));
						}
						else if (Format.ToString(qualifier["state"]) == "Running") {
							qualifier.AddField("displayState", "Running");
							qualifier.AddField("displayMlState", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Running"]));
						}
						else if (Format.ToString(qualifier["state"]) == "Finished") {
							qualifier.AddField("displayState", "Finished");
							qualifier.AddField("displayMlState", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Finished"]));
						}
						else if (Format.ToString(qualifier["state"]) == "Cancelled") {
							qualifier.AddField("displayState", "Cancelled");
							qualifier.AddField("displayMlState", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Cancelled"]));
						}
						else {
							qualifier.AddField("displayState", "Hidden");
							qualifier.AddField("displayMlState", Format.ToString(qualifier["state"]));
						}
						// Scheduled, on-demand and Zone qualifiers show only the registered count;
						// fixed-size ones show "registered / minimum", for example "12 / 20".
						if (Format.ToString(qualifier["playType"]) == "Scheduled" || Format.ToInt(qualifier["minRegistrationPlayers"]) < Format.ToInt(qualifier["maxRegistrationPlayers"]) || Format.indexOf(qualifier["displayGroup"], "Zone") >= 0) {
							qualifier.AddField("displayEnrolled", Format.appendComma(Format.ToInt(qualifier["registeredPlayers"])));
						}
						else {

							qualifier.AddField("displayEnrolled", Format.appendComma(Format.ToInt(qualifier["registeredPlayers"])) + " / " + Format.appendComma(Format.ToInt(qualifier["minRegistrationPlayers"])));
						}
						// A colliding key is decremented until it is free. Two qualifiers with key
						// K are stored under K and K - 1, which keeps both.
						if (lowerTournaments.ContainsKey(Format.ToString(qualifier["orderStartTime"]))) {
							long startTime = Format.ToLong(qualifier["orderStartTime"]);
							while (lowerTournaments.ContainsKey(startTime.ToString())) {
								startTime--;
							}
							lowerTournaments.Add(startTime.ToString(), qualifier);
							continue;
						}
						lowerTournaments.Add(Format.ToString(qualifier["orderStartTime"]), qualifier);
					}
					lowerTournamentKeys = lowerTournaments.Keys.ToList();
					lowerTournamentKeys.Sort();
				}
				// Only a multi-day flight with a flightPrize gets the chip-leader text for the
				// prize pool panel.
				if (isMultiday && upperTournamentNumber != 0 && gameDetailSet.HasField("flightPrize")) {
					chipLeaderFlightPool = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["chip-leader-flight-prize"]) + " " + Format.CentLongFlexFormatWithCent(Format.ToLong(gameDetailSet["flightPrize"]), isReal, -1);
				}

				// The prize structure is asked for once per lobby. It is not asked for in a
				// multi-day flight, which has an upper tournament.
				if (prizeStructureList.Count == 0 && !isReqPrizeStruecure) {
					if (gameDataSet == null || !gameDataSet.HasField("upperTournamentNumber") || Format.indexOf(gameDataSet["displayGroup"], "MultiDay") < 0) {
						getPrizeStructure();
						isReqPrizeStruecure = true;
					}
				}
				// A finished FinalTableReplay game is marked as streaming available.
				if (gameDataSet != null && Format.indexOf(gameDataSet["displayGroup"], "FinalTableReplay") >= 0 && Format.ToString(gameDataSet["state"]) == "Finished") {
					isStreamingFinalTable = true;
					isStreamingFinalTableAvailable = true;
				}
				setDisplayLevel();

				isGetFirstGameDetail = true;
				scopeSpinOff();
				updateButtonsStatus();
			}
			else if (packet["payload"].HasField("classes") && Format.ToString(packet["payload"]["classes"][0]) == "prize-structure" && Format.ToString(packet["payload"]["classes"][1]) == "tournament" && packet["payload"].HasField("elements") && packet["payload"]["elements"].HasField(gameNumber.ToString())) {
				if (gameNumber != Format.ToInt(packet["payload"]["elements"][gameNumber.ToString()]["gameNumber"])) {
					return;
				}				
				// The structure may come wrapped in a prizeStructure field or as the element
				// itself; both are stored under prizeStructure.
				if (packet["payload"]["elements"][gameNumber.ToString()].HasField("prizeStructure")) {
					gameDetailSet.AddField("prizeStructure", packet["payload"]["elements"][gameNumber.ToString()]["prizeStructure"]);
				}
				else {
					gameDetailSet.AddField("prizeStructure", packet["payload"]["elements"][gameNumber.ToString()]);
				}
				if (prizeStructureList.Count == 0) {
					if (gameDataSet == null) {
						// Asked again with the next details reply, once the game dataset is known.
						isReqPrizeStruecure = false;
					}
					else if (isLiveEvent) {
						displayRatesPerEnrollments.Clear();
					}
					else if (gameDetailSet.HasField("prizeStructure") && gameDetailSet["prizeStructure"].HasField("prize") && gameDetailSet["prizeStructure"]["prize"].HasField("type") && Format.ToString(gameDetailSet["prizeStructure"]["prize"]["type"]) == "Ticket") {
						// A maximum of 999999 players is shown as Unlimited in the band name.
						string maxRegistrationPlayers = Format.ToInt(gameDataSet["maxRegistrationPlayers"]) ==  999999 ? "Unlimited": Format.ToString(gameDataSet["maxRegistrationPlayers"]);
						
						// Ticket-prize games get one band spanning the min to max players, such as
						// "6 - Unlimited", with a single seat or ticket row.
						selectedStructure = Format.ToString(gameDataSet["minRegistrationPlayers"]) + " - " + maxRegistrationPlayers;

						JSONObject structureItem = new JSONObject();
						structureItem.AddField("start", Format.ToInt(gameDataSet["minRegistrationPlayers"]));
						structureItem.AddField("end", Format.ToInt(gameDataSet["maxRegistrationPlayers"]));
						structureItem.AddField("key", selectedStructure);
						structureItem.AddField("displayKey", selectedStructure);
						// Band keys are the start value padded to six characters with '0', so the
						// sorted keys order the bands by start.
						prizeStructureList.Add(Common.pad(Format.ToString(structureItem["start"]), 6, '0'), structureItem);

						displayRatesPerEnrollments.Clear();
						JSONObject ttDataJson = new JSONObject(JSONObject.Type.ARRAY);
						isGuaranteedTT = true;
						// A bounded satellite ticket shows the seat text for the bounded game's
						// title, otherwise the ticket text for the ticket name; the English
						// contents are used when no text field exists.
						if (gameDetailSet["prizeStructure"].HasField("prize") && gameDetailSet["prizeStructure"]["prize"].HasField("value") && gameDetailSet["prizeStructure"]["prize"]["value"].HasField("boundedGameTitle")) {
							string rateStr;
							if (gameDetailSet["prizeStructure"]["prize"]["value"]["boundedGameTitle"].HasField("text")) {
								rateStr = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["seatTo"]).Replace("%1", Format.ToString(gameDetailSet["prizeStructure"]["prize"]["value"]["boundedGameTitle"]["text"]));
							}
							else {
								rateStr = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["seatTo"]).Replace("%1", Format.ToString(gameDetailSet["prizeStructure"]["prize"]["value"]["boundedGameTitle"]["@contents"]["eng"]));
							}
							JSONObject ratesPerEnrollmentsObj = new JSONObject();
							ratesPerEnrollmentsObj.AddField("order", 1);
							ratesPerEnrollmentsObj.AddField("rate", rateStr);
							ratesPerEnrollmentsObj.AddField("prizePool", "");
							ratesPerEnrollmentsObj.AddField("isGuaranteed", false);

							ttDataJson.Add(ratesPerEnrollmentsObj);

							displayRatesPerEnrollments.AddField(selectedStructure, ttDataJson);
						}
						else {
							string rateStr;
							if (gameDetailSet["prizeStructure"]["prize"]["value"]["name"].HasField("text")) {
								rateStr = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["ticketTo"]).Replace("%1", Format.ToString(gameDetailSet["prizeStructure"]["prize"]["value"]["name"]["text"]));
							}
							else {
								rateStr = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["ticketTo"]).Replace("%1", Format.ToString(gameDetailSet["prizeStructure"]["prize"]["value"]["name"]["@contents"]["eng"]));
							}
							JSONObject ratesPerEnrollmentsObj = new JSONObject();
							ratesPerEnrollmentsObj.AddField("order", 1);
							ratesPerEnrollmentsObj.AddField("rate", rateStr);
							ratesPerEnrollmentsObj.AddField("prizePool", "");
							ratesPerEnrollmentsObj.AddField("isGuaranteed", false);
							ttDataJson.Add(ratesPerEnrollmentsObj);

							displayRatesPerEnrollments.AddField(selectedStructure, ttDataJson);
						}
						setDisplayPrizeStructureForGuaranteedTT();
					}
					else if (gameDetailSet.HasField("prizeStructure") && gameDetailSet["prizeStructure"].HasField("ratesPerEnrollments") && gameDataSet != null) {
						JSONObject ratesPerEnrollmentsJ = gameDetailSet["prizeStructure"]["ratesPerEnrollments"];
						displayRatesPerEnrollments.Clear();
						// Non-time-based games build their bands from the payout table.
						if (!isTimeBased) {
							int registeredPlayers = Format.ToInt(gameDataSet["registeredPlayers"]);
							for (int i = 0; i < ratesPerEnrollmentsJ.Count; i++) {	
								// Keys have the form "start - end", such as "10 - 20"; an end of
								// 999999 is displayed as "start - Unlimited".
								string key = ratesPerEnrollmentsJ.keys[i];
								string[] strStartEnd = key.Split(" - ");
								string displayKey = key;
								if (int.Parse(strStartEnd[1]) == 999999) {
									displayKey = strStartEnd[0] + " - Unlimited";
								}
								JSONObject prizeStructure = new JSONObject();
								prizeStructure.AddField("start", int.Parse(strStartEnd[0]));
								prizeStructure.AddField("end", int.Parse(strStartEnd[1]));
								prizeStructure.AddField("key", key);
								prizeStructure.AddField("displayKey", displayKey);
								prizeStructureList.Add(Common.pad(Format.ToString(prizeStructure["start"]), 6, '0'), prizeStructure);
								// The band containing the registered count is selected; with 15
								// players, "10 - 20" is chosen.
								if (registeredPlayers >= int.Parse(strStartEnd[0]) && registeredPlayers <= int.Parse(strStartEnd[1])) {
									selectedStructure = key;
								}
								// An existing array for the same key is emptied and refilled
								// rather than duplicated.
								if (!displayRatesPerEnrollments.HasField(key)) {
									displayRatesPerEnrollments.AddField(key, new JSONObject(JSONObject.Type.ARRAY));
								}
								else {
									displayRatesPerEnrollments[key].Clear();
								}
								if (ratesPerEnrollmentsJ.HasField(key)) {
									for (int j = 0; j < ratesPerEnrollmentsJ[key].Count; j++) {
										// The place label is either one place such as "1" or a
										// range such as "4 - 6"; its value is a fraction
										// "numerator / denominator".
										string strOrder = ratesPerEnrollmentsJ[key].keys[j];
										string[] ratesPerEnrollments = Format.ToString(ratesPerEnrollmentsJ[key][j]).Split(" / ");
										// The share is kept times 10000 before rounding, so four
										// decimals survive. "1 / 4" gives 100 / 4 * 1 * 10000 =
										// 250000, shown as "25%"; "1 / 3" gives 333333, shown as
										// "33.3333%".
										float rates = (float)Math.Round(100f / int.Parse(ratesPerEnrollments[1]) * int.Parse(ratesPerEnrollments[0]) * 100 * 100);
										JSONObject dataJson = new JSONObject();
										dataJson.AddField("orderOrigin", strOrder);
										// A range with equal ends is shown as a single number: "2
										// - 2" becomes 2.
										if (strOrder.Contains(" - ")) {
											string[] temps = strOrder.Split(" - ");
											if (int.Parse(temps[0]) == int.Parse(temps[1])) {
												dataJson.AddField("order", int.Parse(temps[0]));
											}
											else {
												dataJson.AddField("order", strOrder);
											}
										}
										else {
											dataJson.AddField("order", strOrder);
										}
										if (strOrder.Contains(" / ")) {
											string[] temps = strOrder.Split(" / ");
											dataJson.AddField("sort", int.Parse(temps[0]));
										}
										else {
											dataJson.AddField("sort", strOrder);
										}
										dataJson.AddField("rate", (rates / 10000).ToString() + "%");
										// Every row carries the whole current prize pool,
										// formatted as real money, not its own share.
										var longValue = Format.ToLong(gameDetailSet["prizePool"]["value"]);
										dataJson.AddField("prizePool", Format.CentLongFlexFormatWithCent(longValue, true, -1));
										dataJson.AddField("isGuaranteed", Format.ToBool(gameDataSet["isGuaranteed"]));
										displayRatesPerEnrollments[key].Add(dataJson);
									}

									// With no registered players, or when no band contains the
									// count, the first band the dictionary yields is selected.
									if (registeredPlayers == 0 || (selectedStructure == null && prizeStructureList.Count > 0)) {
										selectedStructure = Format.ToString(prizeStructureList[prizeStructureList.Keys.First()]["key"]);
									}
								}
							}
						}
						else {
							// Time-based games get one "Time Based" band with a single
							// announcement row instead of payout rates.
							JSONObject structureItem = new JSONObject();
							structureItem.AddField("start", 0);
							structureItem.AddField("end", 2);
							structureItem.AddField("key", "Time Based");
							structureItem.AddField("displayKey", "TimeBased");
							prizeStructureList.Add("Time Based", structureItem);
							selectedStructure = "Time Based";

							displayRatesPerEnrollments.AddField("Time Based", new JSONObject(JSONObject.Type.ARRAY));
							JSONObject timebaseObj = new JSONObject();
							timebaseObj.AddField("order", 1);
							timebaseObj.AddField("rate", Global.global.langDesktopWebsiteView2["tournament"]["timebased-prize-announce"]);
							displayRatesPerEnrollments["Time Based"].Add(timebaseObj);
						}
					}
				}

				// Sorted keys order the bands by their padded start values.
				prizeStructureKeys = prizeStructureList.Keys.ToList();
				prizeStructureKeys.Sort();
			}
			else if (packet["payload"].HasField("classes") && Format.ToString(packet["payload"]["classes"][0]) == "levels") {
				if (gameNumber != Format.ToInt(packet["payload"]["classes"][3])) {
					return;
				}
				if (gameDataSet == null) {
					return;
				}
				// Live events show no levels.
				if (isLiveEvent) {
					levelDataSet.Clear();
					return;
				}
				else {
					for (int i = 0; i < packet["payload"]["elements"].Count; i++) {
						JSONObject elem = packet["payload"]["elements"].list[i];
						// The first level of round 1 provides the start level info; its interval
						// becomes startLevel, which bindDisplayMemo uses as the blind interval.
						if (Format.ToInt(elem["ordinal"]) == 1 && Format.ToInt(elem["matchRound"]) == 1) {
							startLevelInfo = new JSONObject();
							JSONObject displayStartLevelJson = new JSONObject();
							displayStartLevelJson.AddField("smallBlind", elem.HasField("smallBlind") ? Format.CentLongFlexFormatWithCent(Format.ToLong(elem["smallBlind"]), false, -1) : Format.CentLongFlexFormatWithCent(Format.ToLong(elem["minStakes"]), false, -1));
							displayStartLevelJson.AddField("bigBlind", elem.HasField("bigBlind") ? Format.CentLongFlexFormatWithCent(Format.ToLong(elem["bigBlind"]), false, -1) : Format.CentLongFlexFormatWithCent(Format.ToLong(elem["maxStakes"]), false, -1));
							if (elem.HasField("ante")) {
								displayStartLevelJson.AddField("ante", Format.CentLongFlexFormatWithCent(Format.ToLong(elem["ante"]), false, -1));
							}

							startLevelInfo.AddField("displayStartLevel", displayStartLevelJson);
							string displayLevelInterval = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["blind-interval"]).Replace("{INTERVAL}", Format.ToString(elem["interval"]));
							startLevelInfo.AddField("displayLevelInterval", displayLevelInterval);
							startLevelInfo.AddField("startLevel", Format.ToInt(elem["interval"]));
						}


						// Blinds fall back to minStakes and maxStakes when smallBlind and bigBlind
						// are absent, and a missing ante is set to 0 so later checks can read it.
						elem.AddField("displaySmallBlind", elem.HasField("smallBlind") ? Format.CentLongFlexFormatWithCent(Format.ToLong(elem["smallBlind"]), false, -1) : Format.CentLongFlexFormatWithCent(Format.ToLong(elem["minStakes"]), false, -1));
						elem.AddField("displayBigBlind", elem.HasField("bigBlind") ? Format.CentLongFlexFormatWithCent(Format.ToLong(elem["bigBlind"]), false, -1) : Format.CentLongFlexFormatWithCent(Format.ToLong(elem["maxStakes"]), false, -1));
						if (elem.HasField("ante")) {
							elem.AddField("displayAnte", Format.CentLongFlexFormatWithCent(Format.ToLong(elem["ante"]), false, -1));
						}
						else {
							elem.AddField("ante", 0);
						}

						// In Roundup matches the level label is "round-ordinal", such as "2-5";
						// otherwise it is the ordinal alone.
						if (Format.ToString(gameDataSet["matchType"]) == "Roundup" && elem.HasField("matchRound")) {
							elem.AddField("displayLevel", elem["matchRound"] + "-" + Format.ToString(elem["ordinal"]));
						}
						else {
							elem.AddField("displayLevel", Format.ToString(elem["ordinal"]));
						}

						levelDataSet.Add(elem);
					}
				}
				// Now that levels exist, the level line, any stored next-level countdown and the
				// memo are redrawn.
				setDisplayLevel();
				if (nextLevelPayloadByWatch != null && nextLevelRemainedTimeByWatch != null) {
					setDisplayNextLevel(nextLevelPayloadByWatch, nextLevelRemainedTimeByWatch);
				}
				bindDisplayMemo();
			}
			else if (packet["payload"].HasField("classes") && Format.ToString(packet["payload"]["classes"][0]) == "ranks") {
				if (gameNumber != Format.ToInt(packet["payload"]["classes"][3])) {
					return;
				}
				int tmpRank = 1;
				string profileName = Format.ToString(Global.global.profile["externalName"]);
				long prevChip = -1;
				int rankCnt = 0;
				// The new reply is merged into the kept origin by Ws_common, and the ordered map
				// is rebuilt from the whole merged set.
				rankDataSetOrigin = Ws_common.wscommon.dataSetOriginListItem(rankDataSetOrigin, packet["payload"]);

				if (rankDataSet != null) {
					rankDataSet.Clear();
				}
				rankDataSet = new Dictionary<string, JSONObject>();
				int idMaker = 0;
				for (int i = 0; i < rankDataSetOrigin.Count; i++) {
					JSONObject rankItem = rankDataSetOrigin[i];
					var rankKey = rankItem.HasField("rank") ? Format.ToString(rankItem["rank"]) : "0";
					// The key joins chips, rank and arrival position, each padded to a fixed width
					// with '0', so the reversed sort lists the highest chips first and keeps equal
					// rows distinct.
					string key = Common.pad(Format.ToString(rankItem["chip"]), 20, '0') + "-" + Common.pad($"{rankKey}", 10, '0') + "-" + Common.pad(idMaker.ToString(), 10, '0');
					rankDataSet.Add(key, rankItem);
					idMaker++;
				}
				rankDataSetKeys = rankDataSet.Keys.ToList();
				rankDataSetKeys.Sort();
				rankDataSetKeys.Reverse();
				bool isReal = gameDataSet == null || Format.ToString(gameDataSet["buyInToPayout"]) == "RealToReal";
				// isRanked is recomputed on each reply from the two flags below.
				isRanked = false;
				bool isRanked2 = false;
				bool isParticipate = false;
				bool isFlightTourney = false;
				idMaker = 0;
				foreach (string key in rankDataSetKeys) {
					JSONObject rankItem = rankDataSet[key];
					if (Format.ToString(rankItem["name"]) == profileName) {
						isParticipated = true;
						rankDataSet[key].AddField("isMyRank", true);
					}
					// A row with rank has finished: its table number is removed and its chip text
					// becomes Finished.
					if (rankItem.HasField("rank")) {
						if (rankItem.HasField("tableNumber")) {
							rankItem.RemoveField("tableNumber");
						}
						// orderRank is the rank padded to five characters, a type digit, then the
						// position: 1 for plain finishes or entry with cash, 2 for a ticket only,
						// 3 for cash awards.
						rankItem.AddField("orderRank", Common.pad(Format.ToString(rankItem["rank"]), 5, '0') + "-1" + Common.pad(idMaker.ToString(), 5, '0'));
						rankItem.AddField("displayChip", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Finished"]));
						rankItem.AddField("displayRank", Format.ToInt(rankItem["rank"]));
						rankItem.AddField("isFinished", true);
						if (Format.ToString(rankItem["name"]) == profileName) {
							isRanked2 = true;
						}
						// The award text covers a single ticket, two cash prizes summed, cash back
						// alongside a ticket, entry plus cash in either order, and a single cash
						// prize; anything else shows Finished.
						if (rankItem.HasField("prizes") && rankItem["prizes"].Count > 0) {
							if (rankItem["prizes"].Count == 1 && Format.ToString(rankItem["prizes"][0]["type"]) == "Ticket") {
								rankItem.AddField("displayAward", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Entry"]));
								rankItem.AddField("orderRank", Common.pad(Format.ToString(rankItem["rank"]), 5, '0') + "-2" + Common.pad(idMaker.ToString(), 5, '0'));
							}
							else if (rankItem["prizes"].Count == 2 && Format.ToString(rankItem["prizes"][0]["type"]) == "Cash" && Format.ToString(rankItem["prizes"][1]["type"]) == "Cash") {
								long prizeValue = Format.ToLong(rankItem["prizes"][0]["value"]) + Format.ToLong(rankItem["prizes"][1]["value"]);
								rankItem.AddField("displayAward", Format.CentLongFlexFormatWithCent(prizeValue, isReal, -1));
								rankItem.AddField("orderRank", Common.pad(Format.ToString(rankItem["rank"]), 5, '0') + "-3" + Common.pad(idMaker.ToString(), 5, '0'));
							}
							else if (rankItem.HasField("cashBack") && rankItem["prizes"].Count >= 2 && (Format.ToString(rankItem["prizes"][0]["type"]) == "Ticket" || Format.ToString(rankItem["prizes"][1]["type"]) == "Ticket")) {
								rankItem.AddField("displayAward", Format.CentLongFlexFormatWithCent(Format.ToInt(rankItem["cashBack"]), isReal, -1));
								rankItem.AddField("orderRank", Common.pad(Format.ToString(rankItem["rank"]), 5, '0') + "-3" + Common.pad(idMaker.ToString(), 5, '0'));
							}
							else if (rankItem["prizes"].Count == 2 && Format.ToString(rankItem["prizes"][0]["type"]) == "Cash" && Format.ToString(rankItem["prizes"][1]["type"]) == "Ticket") {
								rankItem.AddField("displayAward", (Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Entry"]) + "+" + Format.CentLongFlexFormatWithCent(Format.ToLong(rankItem["prizes"][0]["value"]), isReal, -1)));
								rankItem.AddField("orderRank", Common.pad(Format.ToString(rankItem["rank"]), 5, '0') + "-1" + Common.pad(idMaker.ToString(), 5, '0'));
							}
							else if (rankItem["prizes"].Count == 2 && Format.ToString(rankItem["prizes"][1]["type"]) == "Cash" && Format.ToString(rankItem["prizes"][0]["type"]) == "Ticket") {
								rankItem.AddField("displayAward", (Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Entry"]) + "+" + Format.CentLongFlexFormatWithCent(Format.ToLong(rankItem["prizes"][1]["value"]), isReal, -1)));
								rankItem.AddField("orderRank", Common.pad(Format.ToString(rankItem["rank"]), 5, '0') + "-1" + Common.pad(idMaker.ToString(), 5, '0'));
							}
							else if (Format.ToString(rankItem["prizes"][0]["type"]) == "Cash") {
								rankItem.AddField("displayAward", Format.CentLongFlexFormatWithCent(Format.ToLong(rankItem["prizes"][0]["value"]), isReal, -1));
								rankItem.AddField("orderRank", Common.pad(Format.ToString(rankItem["rank"]), 5, '0') + "-3" + Common.pad(idMaker.ToString(), 5, '0'));
							}
							else {
								rankItem.AddField("displayAward", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Finished"]));
							}
						}
						rankCnt++;
					}
					else {
						if (Format.ToString(rankItem["name"]) == profileName) {
							isParticipate = true;
						}
						rankItem.AddField("displayChip", Format.CentLongFlexFormatWithCent(Format.ToLong(rankItem["chip"]), false, -1));
						if (gameDataSet != null && gameDataSet.HasField("matchType") && Format.ToString(gameDataSet["matchType"]) == "Roundup") {
							rankItem.AddField("displayRank", "-");
						}
						else {
							// Position rank is the index in the sorted order plus 1, and finished
							// rows also advance idMaker, so an active player's rank counts every
							// row above it.
							tmpRank = idMaker + 1;
							rankItem.AddField("displayRank", tmpRank);
							rankItem.AddField("orderRank", Common.pad(tmpRank.ToString(), 5, '0') + "-3" + Common.pad(idMaker.ToString(), 5, '0'));
						}
						rankItem.AddField("isFinished", false);
					}
					if (rankItem.HasField("acquiredBounty")) {
						rankItem.AddField("displayBounty", Format.CentLongFlexFormatWithCent(Format.ToLong(rankItem["acquiredBounty"]), isReal, -1));
						rankItem.AddField("orderBounty", Format.ToLong(rankItem["acquiredBounty"]));
					}
					else {
						rankItem.AddField("displayBounty", "");
						rankItem.AddField("orderBounty", 0);
					}
					if (rankItem.HasField("flight")) {
						isFlightTourney = true;
						rankItem.AddField("displayFlight", Format.CentLongFlexFormatWithCent(Format.ToLong(rankItem["flight"]), isReal, -1));
						rankItem.AddField("orderFlight", Format.ToLong(rankItem["flight"]));
					}
					// A re-entered player is shown as "name * n", with n = reEnterCount + 1, so
					// reEnterCount 2 shows "* 3".
					if (rankItem.HasField("reEnterCount")) {
						rankItem.AddField("displayName", Format.ToString(rankItem["name"]) + " * " + (Format.ToInt(rankItem["reEnterCount"]) + 1));
						rankItem.AddField("displayEntriesName", Format.ToString(rankItem["name"]) + " * " + (Format.ToInt(rankItem["reEnterCount"]) + 1) + " " + Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Entries"]));
					}
					else {
						rankItem.AddField("displayName", Format.ToString(rankItem["name"]));
					}
					// The flag is overwritten for each row, so the last row in sorted order
					// decides its value.
					if (rankItem.HasField("dealt")) {
						dealMakingDealt = Format.ToBool(rankItem["dealt"]);
					}
					else {
						dealMakingDealt = false;
					}
					// && binds first: chips differ from the previous row, or the row has finished.
					// Once false it stays false until OnDisable resets it.
					if (prevChip >= 0 && Format.ToLong(rankItem["chip"]) != prevChip || rankItem.HasField("rank")) {
						isSameChips = false;
					}
					prevChip = Format.ToLong(rankItem["chip"]);
					idMaker++;
				}
				hasFlight = isFlightTourney;
				
				// The user counts as ranked only when a finished row matches the name and no
				// active row does.
				if (isRanked2 && !isParticipate) {
					isRanked = true;
				}
				else {
					isRanked = false;
				}
				// A ranked user loses Take My Seat; while registration is open, or before the
				// games dataset exists, the server is asked whether re-entry is possible.
				if (isRanked) {
					isTakeMySeat = false;
					if ((gameDataSet == null || Format.ToString(gameDataSet["registrationState"]) == "Registering")) {
						JSONObject sendObj = new JSONObject(JSONObject.Type.OBJECT);
						sendObj.AddField("gameNumber", gameNumber);
						SocketController.socketManager.sendCorePacket("ReentranceState", sendObj);
					}
				}
				rankedCount = rankCnt;
				// Remaining players are all merged rows minus the finished ones.
				var remainingCount = rankDataSet.Count - rankCnt;
				remainingValueTransform.GetComponent<TextMeshProUGUI>().SetText(remainingCount.ToString(), true);
			}
			else if (packet["payload"].HasField("classes") && Format.ToString(packet["payload"]["classes"][0]) == "prizes") {
				if (gameNumber != Format.ToInt(packet["payload"]["classes"][3])) {
					return;
				}
				prizeDataSetOrigin = Ws_common.wscommon.dataSetOriginListItem(prizeDataSetOrigin, packet["payload"]);
				prizeDataSet.Clear();
				for (int i = 0; i < prizeDataSetOrigin.Count; i++) {
					prizeDataSet.Add(prizeDataSetOrigin[i]);
				}

				int tournamentNumber = 0;
				bool isReal = gameDataSet == null || Format.ToString(gameDataSet["buyInToPayout"]) == "RealToReal";
				for (int i = 0; i < prizeDataSet.Count; i++) {
					// Two cash prizes are summed into one award.
					if (prizeDataSet[i].HasField("prizes") && prizeDataSet[i]["prizes"].Count > 1 && Format.ToString(prizeDataSet[i]["prizes"][0]["type"]) == "Cash" && Format.ToString(prizeDataSet[i]["prizes"][1]["type"]) == "Cash") {
						long prizeValue = Format.ToLong(prizeDataSet[i]["prizes"][0]["value"]) + Format.ToLong(prizeDataSet[i]["prizes"][1]["value"]);
						prizeDataSet[i].AddField("displayAward", Format.CentLongFlexFormatWithCent(prizeValue, isReal, -1));
						if (gameDetailSet != null && gameDetailSet.HasField("prizePool") && gameDetailSet["prizePool"].HasField("value")) {
							if (Format.ToLong(gameDetailSet["prizePool"]["value"]) == 0) {
								prizeDataSet[i].AddField("rate", 0);
							}
							else {
								// The rate is kept in hundredths of a percent: a prize of 2500
								// from a pool of 10000 gives 2500 * 10000 / 10000 = 2500, passed
								// to the cent formatter with "%" appended. A zero pool gives a
								// rate of 0.
								prizeDataSet[i].AddField("rate", prizeValue * 10000 / (Format.ToLong(gameDetailSet["prizePool"]["value"])));
							}
							prizeDataSet[i].AddField("displayRate", Format.CentLongFlexFormatWithCent(Format.ToLong(prizeDataSet[i]["rate"]), false, -1) + "%");
						}
					}
					else if (prizeDataSet[i].HasField("prizes") && prizeDataSet[i]["prizes"].Count > 0 && Format.ToString(prizeDataSet[i]["prizes"][0]["type"]) == "Cash") {
						long prizeValue = Format.ToLong(prizeDataSet[i]["prizes"][0]["value"]);
						prizeDataSet[i].AddField("displayAward", Format.CentLongFlexFormatWithCent(prizeValue, isReal, -1));
						if (gameDetailSet != null && gameDetailSet.HasField("prizePool") && gameDetailSet["prizePool"].HasField("value")) {
							if (Format.ToLong(gameDetailSet["prizePool"]["value"]) == 0) {
								prizeDataSet[i].AddField("rate", 0);
							}
							else {
								prizeDataSet[i].AddField("rate", prizeValue * 10000 / (Format.ToLong(gameDetailSet["prizePool"]["value"])));
							}
								
							prizeDataSet[i].AddField("displayRate", Format.CentLongFlexFormatWithCent(Format.ToLong(prizeDataSet[i]["rate"]), false, -1) + "%");
						}
					}
					else if (prizeDataSet[i].HasField("prizes") && prizeDataSet[i]["prizes"].Count > 0 && Format.ToString(prizeDataSet[i]["prizes"][0]["type"]) == "Ticket") {
						if (prizeDataSet[i]["prizes"][0]["value"].HasField("boundedGameTitle")) {
							if (prizeDataSet[i]["prizes"][0]["value"]["boundedGameTitle"].HasField("text")) {
								prizeDataSet[i].AddField("displayAward", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["seatTo"]).Replace("%1", Format.ToString(prizeDataSet[i]["prizes"][0]["value"]["boundedGameTitle"]["text"])));
							}
						}
						else {
							if (prizeDataSet[i]["prizes"][0]["value"]["name"].HasField("text")) {
								prizeDataSet[i].AddField("displayAward", Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["ticketTo"]).Replace("%1", Format.ToString(prizeDataSet[i]["prizes"][0]["value"]["name"]["text"])));
							}
						}
						if (tournamentNumber == 0 && prizeDataSet[i]["prizes"][0].HasField("value") && prizeDataSet[i]["prizes"][0]["value"].HasField("boundedGame")) {
							tournamentNumber = Format.ToInt(prizeDataSet[i]["prizes"][0]["value"]["boundedGame"]);
						}
					}
					else {
						prizeDataSet[i].AddField("displayAward", "");
					}
					// displayPlace collapses a range with equal ends, so "3 - 3" becomes "3".
					prizeDataSet[i].AddField("displayPlace", Format.ToString(prizeDataSet[i]["places"]));
					if (Format.ToString(prizeDataSet[i]["places"]).Contains(" - ")) {
						string[] temp = Format.ToString(prizeDataSet[i]["places"]).Split(" - ");
						if (int.Parse(temp[0]) == int.Parse(temp[1])) {
							prizeDataSet[i].SetField("displayPlace", temp[0]);
						}
					}
				}
				bindMultiDayPrize();
				// When the details name no upper tournament and a bounded ticket game was found
				// while upperTournamentNumber is already non-zero, that game becomes the upper
				// tournament and is requested under both play types.
				if (tournamentNumber != 0 && upperTournamentNumber != 0 && !gameDetailSet.HasField("upperTournamentNumber")) {
					upperTournamentNumber = tournamentNumber;
					SocketController.socketManager.getDataSetTournamentWithGameNumber("Scheduled", upperTournamentNumber);
					SocketController.socketManager.getDataSetTournamentWithGameNumber("SitGo", upperTournamentNumber);
				}
				prizeOrderDataSet.Clear();
				// A finished, non-time-based game expands each place range into one row per place:
				// "4 - 6" adds rows for places 4, 5 and 6 with the same award.
				if (gameDataSet != null && gameDataSet.HasField("displayState") && Format.ToString(gameDataSet["displayState"]) == "Finished") {
					if (!isTimeBased) {
						for (int i = 0; i < prizeDataSet.Count; i++) {
							string[] temp = Format.ToString(prizeDataSet[i]["places"]).Split(" - ");
							int startPlace = int.Parse(temp[0]);
							int endPlace = temp.Length > 1 ? int.Parse(temp[1]) : int.Parse(temp[0]);
							for (int j = startPlace; j <= endPlace; j++) {
								string displayAward;
								if (prizeDataSet[i].HasField("displayAward")) {
									displayAward = Format.ToString(prizeDataSet[i]["displayAward"]);
								}
								else {
									displayAward = Format.ToString(prizeDataSet[i]["prizes"][0]["value"]["name"]["@contents"]["eng"]);
								}
								JSONObject displayAwardPrize = new JSONObject();
								displayAwardPrize.AddField("place", j);
								displayAwardPrize.AddField("displayAward", displayAward);
								prizeOrderDataSet.Add(displayAwardPrize);
							}
						}
					}
					else {
						// A finished time-based game lists places from rankOrderDataSet rows that
						// have a rank and prizes, numbered by position.
						for (int i = 0; i < rankOrderDataSet.Count; i++) {
							if (rankOrderDataSet[i].HasField("rank") && rankOrderDataSet[i].HasField("prizes") && rankOrderDataSet[i]["prizes"].Count > 0) {
								JSONObject displayAwardPrize = new JSONObject();
								displayAwardPrize.AddField("place", i + 1);
								displayAwardPrize.AddField("displayAward", Format.ToString(rankOrderDataSet[i]["displayAward"]));
								prizeOrderDataSet.Add(displayAwardPrize);
							}
						}
					}
				}
				else {
					// Before the finish, the panels receive the prize rows as a new list.
					prizeOrderDataSet = prizeDataSet.ToList();
				}
				setDisplayPrizeStructureForGuaranteedTT();
				updateButtonsStatus();
				isGetFirstPrizes = true;
				scopeSpinOff();
			}
			else if (packet["payload"].HasField("classes") && Format.ToString(packet["payload"]["classes"][0]) == "breaks") {
				if (gameNumber != Format.ToInt(packet["payload"]["classes"][3])) {
					return;
				}				
				for (int i = 0; i < packet["payload"]["elements"].Count; i++) {
					JSONObject elem = packet["payload"]["elements"].list[i];
					breakDataSet.Add(elem);
				}
				if (gameDataSet != null && gameDataSet.HasField("displayGroup")) {
					// The break text is chosen only while displayBreakTime is unset, so later
					// replies do not change it.
					if (displayBreakTime == null) {
						if (Format.indexOf(gameDataSet["displayGroup"], "SyncBreak") >= 0) {
							setDisplaySynkBreak();
						}
						else {
							// The first break's duration and interval fill the template. When
							// there are no breaks, or while the game shows Late Registering, the
							// not-configured text is used.
							if (breakDataSet.Count > 0 && Format.ToString(gameDataSet["displayState"]) != "Late Registering") {
								var multiLang = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["break-time"]);
								multiLang = multiLang.Replace("{DURATION}", Format.ToString(breakDataSet[0]["duration"]));
								multiLang = multiLang.Replace("{INTERVAL}", Format.ToString(breakDataSet[0]["interval"]));
								displayBreakTime = multiLang;
								breakTimeValueTransform.GetComponent<Text>().text = displayBreakTime;
								NextBreakText.text = displayBreakTime;
							}
							else {
								displayBreakTime = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["break-not-configured"]);
								breakTimeValueTransform.GetComponent<Text>().text = displayBreakTime;
								NextBreakText.text = displayBreakTime;
							}
						}
					}
				}
			}
			else if (packet["payload"].HasField("classes") && Format.ToString(packet["payload"]["classes"][0]) == "tables")  {
				if (gameNumber != Format.ToInt(packet["payload"]["classes"][3])) {
					return;
				}
				tableDataSetOrigin = Ws_common.wscommon.dataSetOriginListItem(tableDataSetOrigin, packet["payload"]);
				tableDataSet.Clear();
				for (int i = 0; i < tableDataSetOrigin.Count; i++) {
					tableDataSet.Add(tableDataSetOrigin[i]);
				}
				
				// This is the only place the next poll is scheduled, so the refresh loop continues
				// through tables replies.
				callPollingDataSet();

				bool tableWatchable = true;
				for (int i = 0; i < tableDataSet.Count; i++) {
					JSONObject jsonItem = tableDataSet[i];
					jsonItem.AddField("displayLargestStack", Format.CentLongFlexFormatWithCent(Format.ToLong(jsonItem["largestStack"]), false, -1));
					jsonItem.AddField("displaySmallestStack", Format.CentLongFlexFormatWithCent(Format.ToLong(jsonItem["smallestStack"]), false, -1));
					
					// The watched table counts as present only if its number appears in the new
					// list.
					if (watchTable > 0 && watchTable == Format.ToInt(jsonItem["tableNumber"])) {
						tableWatchable = false;
					}
				}

				if (tableDataSet.Count > 0) {
					if (watchTable == 0) {
						// Random.Range with integers excludes the upper bound, so the value is 1
						// to 99, taken modulo the table count. With 3 tables and a draw of 50, 50
						// % 3 = 2 selects the third table.
						int index = UnityEngine.Random.Range(1, 100) % tableDataSet.Count;
						watchTable = Format.ToInt(tableDataSet[index]["tableNumber"]);
						ws_cash.wcash.watchCashGame(gameNumber, watchTable);
					}
					else {
						// When the watched table is gone from the list, it is unwatched and a new
						// random table is watched.
						if (tableWatchable) {
							ws_cash.wcash.unWatchCashGame(gameNumber, watchTable);
							int index = UnityEngine.Random.Range(1, 100) % tableDataSet.Count;
							watchTable = Format.ToInt(tableDataSet[index]["tableNumber"]);
							ws_cash.wcash.watchCashGame(gameNumber, watchTable);
						}
					}
				}
			}
			else if (packet["payload"].HasField("classes") && Format.ToString(packet["payload"]["classes"][0]) == "stakings") {
				updateButtonsStatus();
			}
			else if (Format.ToString(packet["header"]["type"]) == "JoinResult") {
				bool isReal = gameDataSet == null || Format.ToString(gameDataSet["buyInToPayout"]) == "RealToReal";
				// On failure, a requested re-entry gets the generic error. A password-protected
				// game whose failure text contains 614 shows the invalid-password state of the
				// private popup.
				if (packet["payload"].HasField("failure")) {
                    CommonUiLoading.loading.spinOff();
                    if (requestedReEnter && reEnterOriginInfo != null) {
						CommonUiPopup.popup.onErrorPopupRequest("defaultError");
                        return;
                    }
                    if (gameDataSet.HasField("passwordProtected") && Format.ToBool(gameDataSet["passwordProtected"]) && Format.ToString(packet["payload"]["failure"]).Contains("614"))
                    {
                        CommonUiPopup.popup.invalidPrivatePopup(true);
                    }
					return;
				}

				if (gameDataSet != null && Format.ToInt(packet["payload"]["gameNumber"]) == Format.ToInt(gameDataSet["gameNumber"])) {
					unJoinAllowed = true;
				}

                // A successful join closes the private popup and clears its stored password.
                showPrivatePopup(false);

				var popupStr = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["successfully-registered"]);
				string displayEntryFee = Format.CentToTournamentDollorCurrencyFlexed(buyInAmount);
				// The notice names the ticket for ticket joins, formatted cash for cash joins, and
				// otherwise the tournament-dollar amount.
				if (ttEntryJoinCnt > 0 || stEntryJoinCnt > 0) {
					displayEntryFee = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["TournamentTicket"]) + " - " + selectedTicetDisplayName;
				}
				else if (cashEntryJoinCnt > 0) {
					displayEntryFee = Format.CentLongFlexFormatWithCent(buyInAmount, isReal, -1);
				}
				// After a staking offer, the notice, the re-entry reset and the refresh are
				// skipped, and only the buttons are updated.
				if (!afterTryOfferStaking) {
					CommonUiLoading.loading.spinOff();
					if (!requestedReEnter || reEnterOriginInfo == null)
					{
						// Paid joins show the fee in the notice, except a FreeFirstBuy game's own
						// join, which uses the text without cash info; free joins use that text
						// too.
						if (buyInAmount > 0) {
							if (Format.ToInt(packet["payload"]["gameNumber"]) != Format.ToInt(gameDataSet["gameNumber"]) || Format.indexOf(gameDataSet["displayGroup"], "FreeFirstBuy") < 0) {
								// The notice is skipped once the user has checked "don't show",
								// which is stored in PlayerPrefs as a bool string.
								if (!PlayerPrefs.HasKey("isDontShowCheckBox_successfully_registered") || (PlayerPrefs.HasKey("isDontShowCheckBox_successfully_registered") && !bool.Parse(PlayerPrefs.GetString("isDontShowCheckBox_successfully_registered")))) {
									popupStr = popupStr.Replace("%1", displayEntryFee);
									CommonUiPopup.popup.openPopUpWithCheckBoxOneButton(popupStr, Format.ToString(Global.global.langCommonMessage["GT-jackpot-rejoin-check"]), 99, (isChecked) => {
										PlayerPrefs.SetString("isDontShowCheckBox_successfully_registered", isChecked.ToString());
									});
								}
							}
							else {
								if (!PlayerPrefs.HasKey("isDontShowCheckBox_successfully_registered") || (PlayerPrefs.HasKey("isDontShowCheckBox_successfully_registered") && !bool.Parse(PlayerPrefs.GetString("isDontShowCheckBox_successfully_registered")))) {
									popupStr = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["successfully-registered-nonecashinfo"]);
									CommonUiPopup.popup.openPopUpWithCheckBoxOneButton(popupStr, Format.ToString(Global.global.langCommonMessage["GT-jackpot-rejoin-check"]), 99, (isChecked) => {
										PlayerPrefs.SetString("isDontShowCheckBox_successfully_registered", isChecked.ToString());
									});
								}
							}
						}
						else {
							if (!PlayerPrefs.HasKey("isDontShowCheckBox_successfully_registered") || (PlayerPrefs.HasKey("isDontShowCheckBox_successfully_registered") && !bool.Parse(PlayerPrefs.GetString("isDontShowCheckBox_successfully_registered")))) {
								popupStr = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["successfully-registered-nonecashinfo"]);
								CommonUiPopup.popup.openPopUpWithCheckBoxOneButton(popupStr, Format.ToString(Global.global.langCommonMessage["GT-jackpot-rejoin-check"]), 99, (isChecked) => {
									PlayerPrefs.SetString("isDontShowCheckBox_successfully_registered", isChecked.ToString());
								});
							}
						}
					}
					// A completed re-entry is consumed until the ranks reply triggers another
					// re-entry check.
					if (requestedReEnter) {
						requestedReEnter = false;
						isReEnterPossible = false;
					}
					joinActionFlag = true;
					getDataSet(true);

				}
				updateButtonsStatus();
			}
			else if (Format.ToString(packet["header"]["type"]) == "UnjoinResult") {
				bool isReal = gameDataSet == null || Format.ToString(gameDataSet["buyInToPayout"]) == "RealToReal";
				if (gameDataSet != null && Format.ToInt(packet["payload"]["gameNumber"]) == Format.ToInt(gameDataSet["gameNumber"])) {
					unJoinAllowed = false;
					isRegistered = false;
					if (isStaking && isStakingOffered) {
						isStakingOffered = false;
					}
                    removeRegisteredElement(Format.ToInt(gameDataSet["gameNumber"]));

                    CommonUiLoading.loading.spinOff();
					var popupStr = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["successfully-unregistered"]);
					JSONObject currencyObj = packet["payload"]["result"].HasField("currency") ? packet["payload"]["result"]["currency"] : null;
					var valueStr = "";

					// No currency, a game with no buy-in methods, or a FreeFirstBuy game uses the
					// text without cash info. Otherwise %1 becomes the cash amount, the
					// tournament-dollar amount or the ticket label with its name.
					if (currencyObj == null || (gameDataSet != null && gameDataSet["buyInMethods"].Count == 0) || (Format.ToInt(packet["payload"]["gameNumber"]) == Format.ToInt(gameDataSet["gameNumber"]) && Format.indexOf(gameDataSet["displayGroup"], "FreeFirstBuy") >= 0)) {
						popupStr = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["successfully-unregistered-nonecashinfo"]);
					}
					else if (Format.ToString(currencyObj["type"]) == "Cash") {
						valueStr = Format.CentLongFlexFormatWithCent(Format.ToLong(currencyObj["value"]), isReal);
					}
					else if (Format.ToString(currencyObj["type"]) == "Tournament Dollars") {
						valueStr = Format.CentToTournamentDollorCurrencyFlexed(Format.ToLong(currencyObj["value"]));
					}
					else if (Format.ToString(currencyObj["type"]) == "Ticket") {
						string ticketDisplayNameStr = "";
						if (useableTicketToDetails.ContainsKey(Format.ToString(currencyObj["value"]["serial"])) && useableTicketToDetails[Format.ToString(currencyObj["value"]["serial"])].HasField("displayName")) {
							ticketDisplayNameStr = " - " + Format.ToString(useableTicketToDetails[Format.ToString(currencyObj["value"]["serial"])]["displayName"]);
						}
						valueStr = " - " + Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["TournamentTicket"]) + ticketDisplayNameStr;
					}
					popupStr = popupStr.Replace("%1", valueStr);
					if (!PlayerPrefs.HasKey("isDontShowCheckBox_successfully-unregistered") || (PlayerPrefs.HasKey("isDontShowCheckBox_successfully-unregistered") && !bool.Parse(PlayerPrefs.GetString("isDontShowCheckBox_successfully-unregistered")))) {
						CommonUiPopup.popup.openPopUpWithCheckBoxOneButton(popupStr, Format.ToString(Global.global.langCommonMessage["GT-jackpot-rejoin-check"]), 99, (isChecked) => {
							PlayerPrefs.SetString("isDontShowCheckBox_successfully-unregistered", isChecked.ToString());
						});
					}
					joinActionFlag = false;
					getDataSet(true);
				}
				updateButtonsStatus();
			}
			else if (Format.ToString(packet["header"]["type"]) == "ReentranceStateResult") {
				if (gameDataSet == null) {
					return;
				}

				// Re-entry is reset before checking, so a failed or mismatched reply leaves it
				// off.
				isReEnterPossible = false;

				if (Format.ToInt(packet["payload"]["gameNumber"]) == Format.ToInt(gameDataSet["gameNumber"])) {
					if (!packet["payload"].HasField("failure")) {
						if (packet["payload"].HasField("result")) {
							// Re-entry is possible when maxCount is at least int.MaxValue - 1,
							// treated as unlimited, or when maxCount exceeds reenteredCount. With
							// max 3 and 1 used, it is allowed.
							if ((packet["payload"]["result"].HasField("maxCount") && Format.ToInt(packet["payload"]["result"]["maxCount"]) >= int.MaxValue - 1) || (packet["payload"]["result"].HasField("maxCount") && packet["payload"]["result"].HasField("reenteredCount") && Format.ToInt(packet["payload"]["result"]["maxCount"]) > Format.ToInt(packet["payload"]["result"]["reenteredCount"]))) {
								isReEnterPossible = true;
								reEnterOriginInfo = packet["payload"]["result"];
								reEnterInfo.SetField("reenteredCount", packet["payload"]["result"].HasField("reenteredCount") ? Format.ToInt(packet["payload"]["result"]["reenteredCount"]) : 0);
								reEnterInfo.SetField("rank", packet["payload"]["result"].HasField("rank") ? Format.ToInt(packet["payload"]["result"]["rank"]) : 0);
								reEnterInfo.SetField("maxCount", packet["payload"]["result"].HasField("maxCount") ? Format.ToString(packet["payload"]["result"]["maxCount"]) : "0");
								if (Format.ToInt(reEnterInfo["maxCount"]) >= int.MaxValue - 1) {
									reEnterInfo.SetField("maxCount", Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Unlimited"]));
									reEnterInfo.SetField("remainingCount", Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Unlimited"]));
								}
								else {
									// Remaining entries are max minus used: 3 - 1 = 2.
									int remainingReentryCount = Format.ToInt(reEnterInfo["maxCount"]) - Format.ToInt(reEnterInfo["reenteredCount"]);
									reEnterInfo.SetField("remainingCount", remainingReentryCount.ToString());
								}

								if (packet["payload"]["result"].HasField("currency")) {
									reEnterInfo.SetField("currency", packet["payload"]["result"]["currency"]);
								}
								// The finished place is shown as an ordinal in the place template.
								string displayReBuyinStr = Format.ToString(Global.global.langCommonMessage["ML-finished-tourney-place"]).Replace("%1", Common.getOrdinal(Format.ToInt(reEnterInfo["rank"])));
								reEnterInfo.SetField("displayPlace", displayReBuyinStr);
								reEnterInfo.SetField("startingChip", gameDetailSet != null ? Format.ToInt(gameDetailSet["startChip"]) : 0);
							}
							else {
								isReEnterNotAllowed = true;
							}
						}
					}
				}
				updateButtonsStatus();
			}
			else if (Format.ToString(packet["header"]["type"]) == "SpinToJoinResult") {
				updateButtonsStatus();
			}
			else if (Format.ToString(packet["header"]["type"]) == "OwnedTicketsResult") {
				useableTicketToDetails.Clear();
				JSONObject ownedTicket = packet["payload"]["tickets"];
				int size = ownedTicket.Count;
				JSONObject serialJA = new JSONObject(JSONObject.Type.ARRAY);
				for (int i = 0; i < size; i++) {
					if (Format.ToString(ownedTicket[i]["state"]) != "Active") {
						continue;
					}
					ownedTicket[i].AddField("displayName", ownedTicket[i]["name"].HasField("text") ? Format.ToString(ownedTicket[i]["name"]["text"]) : "");
					serialJA.Add(Format.ToString(ownedTicket[i]["serial"]));
					useableTicketToDetails.Add(Format.ToString(ownedTicket[i]["serial"]), ownedTicket[i]);
				}
				// With no active tickets, the game maps are emptied here; a pending Register click
				// continues straight to the payment choice.
				if (serialJA.Count > 0) {
					ws_tournament.wtournament.getTicketUsableGames(serialJA);
				}
				else {
					useableGameToTickets.Clear();
					useableGameToStructureTickets.Clear();
					if (isOwnedRequested) {
						calculateTryJoinMethod();
						isOwnedRequested = false;
					}
				}
				updateButtonsStatus();
			}
			else if (Format.ToString(packet["header"]["type"]) == "TicketUsableGamesResult") {
				useableGameToTickets.Clear();
				useableGameToStructureTickets.Clear();
				useableTicketToGames = packet["payload"]["ticketGames"];
				for (int i = 0; i < packet["payload"]["ticketGames"].Count; i++) {
					string serial = packet["payload"]["ticketGames"].keys[i];
					JSONObject games = packet["payload"]["ticketGames"][i];
					
					for (int j = 0; j < games.Count; j++) {
						string number = Format.ToString(games[j]);
						if (!useableGameToTickets.ContainsKey(number)) {
							useableGameToTickets.Add(number, new JSONObject(JSONObject.Type.ARRAY));
						}
						if (Format.indexOf(useableGameToTickets[number], serial) < 0) {
							useableGameToTickets[number].Add(serial);
						}
						// Bounded, active tickets with a boundedSatellite field are also listed as
						// structure tickets.
						if (useableTicketToDetails.ContainsKey(serial) && Format.ToString(useableTicketToDetails[serial]["constraint"]) == "Bounded" && Format.ToString(useableTicketToDetails[serial]["state"]) == "Active" && useableTicketToDetails[serial].HasField("boundedSatellite")) {
							if (!useableGameToStructureTickets.ContainsKey(number)) {
								useableGameToStructureTickets.Add(number, new JSONObject(JSONObject.Type.ARRAY));
							}
							if (Format.indexOf(useableGameToStructureTickets[number], serial) < 0) {
								useableGameToStructureTickets[number].Add(serial);
							}
						}
					}
				}
				// A Register click that waited for ticket data now computes the payment method.
				if (isOwnedRequested) {
					calculateTryJoinMethod();
					isOwnedRequested = false;
				}
				updateButtonsStatus();
			}
			else if (Format.ToString(packet["header"]["type"]) == "StakeOfferingResult") {
				updateButtonsStatus();
			}
			else if (Format.ToString(packet["header"]["type"]) == "TableState" && packet.HasField("payload") && packet["payload"].HasField("states")) {
				if (Format.ToInt(packet["payload"]["gameNumber"]) == gameNumber) {
					if (packet["payload"]["states"].HasField("LevelUpReady")) {
						setDisplayNextLevel(packet["payload"]["nextLevel"], Format.ToString(packet["payload"]["states"]["LevelUpReady"]));
					}
					if (packet["payload"]["states"].HasField("MultiDayBreakTime")) {
						isSuspended = true;
						int remainedTime = Format.ToInt(packet["payload"]["states"]["MultiDayBreakTime"]);
						if (suspendTimerObj != null) {
							StopCoroutine(suspendTimerObj);
						}
						suspendTimerObj = StartCoroutine(suspendTimeTimer(remainedTime));
					}
					else if (packet["payload"]["states"].HasField("BreakTime")) {
						isBreakTime = true;
						int remainedTime = Format.ToInt(packet["payload"]["states"]["BreakTime"]);
						if (breakTimerObj != null) {
							StopCoroutine(breakTimerObj);
						}
						breakTimerObj = StartCoroutine(breakTimeTimer(remainedTime));
					}
					else if (packet["payload"]["states"].HasField("CigarEventBreakTime")) {
						isBreakTime = true;
						int remainedTime = Format.ToInt(packet["payload"]["states"]["CigarEventBreakTime"]);
						if (breakTimerObj != null) {
							StopCoroutine(breakTimerObj);
						}
						breakTimerObj = StartCoroutine(breakTimeTimer(remainedTime));
					}
				}
			}
			else if (Format.ToString(packet["header"]["type"]) == "LevelUpReady") {
				setDisplayNextLevel(packet["payload"], Format.ToString(packet["payload"]["remainedTime"]));
			}
			else if (Format.ToString(packet["header"]["type"]) == "BreakTime") {
				if (packet["payload"].HasField("remainedTime") && Format.ToString(packet["payload"]["remainedTime"]) != "Inf" && Format.ToInt(packet["payload"]["remainedTime"]) > 0) {
					if (packet["payload"].HasField("isMultiDay") && Format.ToBool(packet["payload"]["isMultiDay"])) {
						isSuspended = true;
						int remainedTime = Format.ToInt(packet["payload"]["remainedTime"]);
						if (suspendTimerObj != null) {
							StopCoroutine(suspendTimerObj);
						}
						suspendTimerObj = StartCoroutine(suspendTimeTimer(remainedTime));
					}
					else {
						if (!isSuspended) {
							isBreakTime = true;
							int remainedTime = Format.ToInt(packet["payload"]["remainedTime"]);
							if (breakTimerObj != null) {
								StopCoroutine(breakTimerObj);
							}
							breakTimerObj = StartCoroutine(breakTimeTimer(remainedTime));
						}
					}
				}
				else {
					if (packet["payload"].HasField("isMultiDay") && Format.ToBool(packet["payload"]["isMultiDay"])) {
						isSuspended = false;
					}
					else {
						isBreakTime = false;
					}
				}
			}
			else if (Format.ToString(packet["header"]["type"]) == "EventBreakTime") {
				if (packet["payload"].HasField("remainedTime") && Format.ToString(packet["payload"]["remainedTime"]) != "Inf" && Format.ToInt(packet["payload"]["remainedTime"]) > 0) {
					if (!isSuspended) {
						isBreakTime = true;
						int remainedTime = Format.ToInt(packet["payload"]["remainedTime"]);
						if (breakTimerObj != null) {
							StopCoroutine(breakTimerObj);
						}
						breakTimerObj = StartCoroutine(breakTimeTimer(remainedTime));
					}
				}
				else {
					isBreakTime = false;
				}
			}
		}
	}

	/// <summary>
	/// Clears the break flag after the given seconds; the next-level countdown does not count down
	/// while the flag is set.
	/// </summary>
	IEnumerator breakTimeTimer(int sec) {
		yield return new WaitForSeconds(sec);
		isBreakTime = false;
	}

	/// <summary>
	/// Clears the suspension after the given seconds, which lets break packets start break timers
	/// again.
	/// </summary>
	IEnumerator suspendTimeTimer(int sec) {
		yield return new WaitForSeconds(sec);
		isSuspended = false;
	}

	/// <summary>
	/// Chooses how the user can pay for this game after refreshing the balance, then opens the
	/// register popup with the balances, counts and re-entry data. The popup's callback either
	/// re-enters, opens the cashier, or calls OnClickRegisterBtn(false, false) to send the join. A
	/// failed balance request shows the generic error.
	/// </summary>
	public void calculateTryJoinMethod() {
		if (gameDataSet == null) {
			return;
		}
		CommonUiLoading.loading.spinOn();
	
		RestCash.restCash.getCashBalance().Then(() => {
			buyInToPayout = Format.ToString(gameDataSet["buyInToPayout"]);
			// The balance text uses real cash for RealToReal payouts and play money for the
			// others.
			cashGameBalanceText = Format.KeyPadCommmaFormat(Format.CentFixFormat(Global.global.cashAmount, false), true);
			if (gameDataSet != null && Format.ToString(gameDataSet["buyInToPayout"]) != "RealToReal") {
				cashGameBalanceText = Format.CentLongFlexFormatWithCent(Global.global.playMoney);
			}
			cashGameBucksText = Format.CentToTournamentDollorCurrencyFlexed(Global.global.tournamentDollars);
			userBalance = Global.global.cashAmount;
			userTourneyBucks = Global.global.tournamentDollars;

			JSONObject availableBuyInMethodsJson = gameDataSet["buyInMethods"]["methods"];
			buyInAmount = Format.ToInt(gameDataSet["buyInMethods"]["buyIn"]);
			if (gameDataSet["buyInMethods"].HasField("buyInFee")) {
				buyInAmount += Format.ToInt(gameDataSet["buyInMethods"]["buyInFee"]);
			}

			// For a FreeBuy game in a re-entry period, the re-entry currency value replaces the
			// buy-in.
			if (Format.indexOf(gameDataSet["displayGroup"], "FreeBuy") >= 0) {
				if (isReEnterPossible && reEnterInfo != null && reEnterInfo.HasField("isReEnterPeriod") && Format.ToBool(reEnterInfo["isReEnterPeriod"])  && reEnterOriginInfo.HasField("currency")) {
					buyInAmount = Format.ToInt(reEnterOriginInfo["currency"]["value"]);
				}
			}

			// Whole entries each balance can pay, by integer division: 2500 tournament dollars
			// with a buy-in of 1000 allow 2. Tournament dollars count only for RealToReal payouts.
			long numPossiblesByTT = buyInToPayout == "RealToReal" ? (long)Math.Floor((double)(Global.global.tournamentDollars / buyInAmount)) : 0;
			long numPossiblesByCash = buyInToPayout == "RealToReal" ? (long)Math.Floor((double)(Global.global.cashAmount / buyInAmount)) : (long)Math.Floor((double)(Global.global.playMoney / buyInAmount));
			ttEntryJoinCnt = 0;
			stEntryJoinCnt = 0;
			cashEntryJoinCnt = 0;
			tdEntryJoinCnt = 0;
			entryJoinCnt = 0;

			// Priority order is a usable ticket, then tournament dollars, then cash, then a game
			// with no buy-in methods; the first that applies sets its count to 1.
			JSONObject optimalTicketInfo = null;
			if (buyInToPayout == "RealToReal") {
				if (useableGameToTickets.ContainsKey(Format.ToString(gameDataSet["gameNumber"])) && useableGameToTickets[Format.ToString(gameDataSet["gameNumber"])].Count > 0) {
					optimalTicketInfo = TournamentTableService.tourneyTableService.getPriorityTicket(useableGameToTickets[Format.ToString(gameDataSet["gameNumber"])], useableTicketToDetails);
				}
			}

			if (optimalTicketInfo != null) {
				// A bounded satellite ticket is marked as a structure ticket, and any other ticket
				// as a regular one.
				if (Format.ToString(optimalTicketInfo["ticketType"]) == "boundedSatellite") {
					ttEntryJoinCnt = 0;
					stEntryJoinCnt = 1;
				}
				else {
					ttEntryJoinCnt = 1;
					stEntryJoinCnt = 0;
				}
				tdEntryJoinCnt = 0;
				cashEntryJoinCnt = 0;
				entryJoinCnt = 1;
				selectedTicketSerial = Format.ToString(optimalTicketInfo["serial"]);
			}
			else if ((gameTable.gtable.isSupportBuyInMethod(availableBuyInMethodsJson, "Tournament Dollars") || (Format.indexOf(gameDataSet["displayGroup"], "FreeBuy") >= 0 && numPossiblesByTT > 0)) && numPossiblesByTT > 0) {
				ttEntryJoinCnt = 0;
				stEntryJoinCnt = 0;
				tdEntryJoinCnt = 1;
				cashEntryJoinCnt = 0;
				entryJoinCnt = 1;
			}
			else if (gameTable.gtable.isSupportBuyInMethod(availableBuyInMethodsJson, "Cash") && numPossiblesByCash > 0) {
				ttEntryJoinCnt = 0;
				stEntryJoinCnt = 0;
				cashEntryJoinCnt = 1;
				tdEntryJoinCnt = 0;
				entryJoinCnt = 1;
			}
			else if (availableBuyInMethodsJson.Count == 0) {
				ttEntryJoinCnt = 0;
				stEntryJoinCnt = 0;
				cashEntryJoinCnt = 1;
				tdEntryJoinCnt = 0;
				entryJoinCnt = 1;
			}

			// A FreeFirstBuy game is joined as cash unless this is a re-entry.
			if (Format.indexOf(gameDataSet["displayGroup"], "FreeFirstBuy") >= 0 && !isReEnterPossible) {
				ttEntryJoinCnt = 0;
				stEntryJoinCnt = 0;
				cashEntryJoinCnt = 1;
				tdEntryJoinCnt = 0;
				entryJoinCnt = 1;
			}

			bool isRegisteredState = (isRegistered || unJoinAllowed);

            // When no payment fits, the game does not take tickets only, and this is not a staking
            // game already registered, the money error is shown and no popup opens.
            if (entryJoinCnt == 0 && !gameTable.gtable.isSupportOnlyTicket(availableBuyInMethodsJson) && !(isStaking && isRegisteredState)) {
				CommonUiLoading.loading.spinOff();
				string popupStr = Format.ToString(Global.global.langCommonMessage["WL-money-error"]);
				CommonUiPopup.popup.openPopUpWithOneButton(popupStr, 99);
				return;
			}

			// The registered lists are refreshed so the counts reach the popup flow up to date.
			SocketController.socketManager.fetchRegisteredGames();

			try {
				JSONObject info = new JSONObject();
				info.AddField("popupType", TournamentRegisterPopupType.BigLobby.ToString());
				info.AddField("entryJoinCnt", entryJoinCnt);
				info.AddField("cashEntryJoinCnt", cashEntryJoinCnt);
				info.AddField("tdEntryJoinCnt", tdEntryJoinCnt);
				info.AddField("ttEntryJoinCnt", ttEntryJoinCnt);
				info.AddField("stEntryJoinCnt", stEntryJoinCnt);
				info.AddField("selectedBuyInItem", gameDataSet);
				info.AddField("entryCnt", 0);
				info.AddField("ticketDisplayName", GetTicketDisplayName());
				info.AddField("cashGameBalanceText", cashGameBalanceText);
				info.AddField("cashGameBucksText", cashGameBucksText);
				info.AddField("availableTicketCnt", GetTicketCount(Format.ToString(gameDataSet["gameNumber"])));
				info.AddField("registeredCnt", registeredCnt);
				info.AddField("runningCnt", runningCnt);
				info.AddField("isReEnterPossible", isReEnterPossible);
				if (isReEnterPossible) {
					info.AddField("reEnterInfo", reEnterInfo);
					info.AddField("reEnterOriginInfo", reEnterOriginInfo);
				}

				CommonUiLoading.loading.spinOff();
				CommonUiTonyRegisterPopup.tonyRegisterPopup.showTonyRegiPopup(info, (registerData) => {
					// A re-entry confirmed in the popup goes straight to OnClickRegisterBtn with
					// isShowPopup false and isReEnter true.
					if (registerData.HasField("isReEnterPossible") && Format.ToBool(registerData["isReEnterPossible"]) == true) {
						OnClickRegisterBtn(false, true);
						return;
					}
					if (registerData.HasField("btnAction")) {
						// The cashier button switches the lobby view and the footer menu to
						// Cashier instead of joining.
						if (Format.ToString(registerData["btnAction"]) == Enum.GetName(typeof(LobbyMenu), LobbyMenu.Cashier)) {
							LobbyMenu view;
							Enum.TryParse(Format.ToString(registerData["btnAction"]), out view);
							GetComponentInParent<LobbyController>().setActiveView(view);
							GetComponentInParent<LobbyController>().footerView.GetComponent<FooterController>().setActiveMenu("Cashier");
						}
					}
					else {
						OnClickRegisterBtn(false, false);
					}
				});
			}
			catch (Exception e) {
			}
		}).Catch(e => {
			CommonUiLoading.loading.spinOff();
			CommonUiPopup.popup.onErrorPopupRequest("defaultError");
		});
    }

	/// <summary>
	/// Sends the join using the method chosen by calculateTryJoinMethod; it does nothing when no
	/// method was chosen.
	/// </summary>
	void tryJoin() {
		if (entryJoinCnt == 0 || gameDataSet == null) {
			return;
		}
		CommonUiLoading.loading.spinOn();

		string buyInMethodTypeStr = "Cash";
		if (ttEntryJoinCnt == 1 || stEntryJoinCnt == 1) {
			buyInMethodTypeStr = "Ticket Serial Number";
		}
		else if (tdEntryJoinCnt == 1) {
			buyInMethodTypeStr = "Tournament Dollars";
		}
		else if (cashEntryJoinCnt == 1) {
			buyInMethodTypeStr = "Cash";
		}
		// isValidFlag means a re-entry with its period field present; the re-entry currency value
		// then replaces buy-in plus fee.
		bool isValidFlag = (isReEnterPossible && reEnterInfo.HasField("isReEnterPeriod"));
		// A game with no buy-in methods joins as a free roll, except for a re-entry whose currency
		// value is non-zero, which pays that value.
		if ((isValidFlag && gameDataSet["buyInMethods"]["methods"].Count == 0 && (!reEnterOriginInfo.HasField("currency") || Format.ToInt(reEnterOriginInfo["currency"]["value"]) == 0)) || (!isValidFlag && gameDataSet["buyInMethods"]["methods"].Count == 0)) {
			ws_tournament.wtournament.tryJoinForFreeRoll(gameNumber);
		}
		else if (ttEntryJoinCnt == 1 || stEntryJoinCnt == 1) {
            selectedTicetDisplayName = useableTicketToDetails.ContainsKey(selectedTicketSerial) && useableTicketToDetails[selectedTicketSerial].HasField("displayName") ? Format.ToString(useableTicketToDetails[selectedTicketSerial]["displayName"]) : "";
            JSONObject json = new JSONObject();
			json.AddField("type", buyInMethodTypeStr);
			// Ticket joins send the serial parsed as an int together with the ticket type.
			json.AddField("value", int.Parse(selectedTicketSerial));
			ws_tournament.wtournament.tryJoin(gameNumber, json);
		}
		else {
			JSONObject json = new JSONObject();
			json.AddField("type", buyInMethodTypeStr);
			json.AddField("value", isValidFlag ? Format.ToInt(reEnterOriginInfo["currency"]["value"]) : Format.ToInt(gameDataSet["buyInMethods"]["buyIn"]) + Format.ToInt(gameDataSet["buyInMethods"]["buyInFee"]));
			ws_tournament.wtournament.tryJoin(gameNumber, json);
		}
	}

	/// <summary>
	/// Free join for the popup-less path: a game with no methods goes through the protected free
	/// join with the current password, which is JSON null unless one was entered.
	/// </summary>
	void tryJoinForFreeRoll() {
		if (gameDataSet == null) {
			return;
		}
		CommonUiLoading.loading.spinOn();
		if (gameDataSet["buyInMethods"]["methods"].Count == 0) {
			ws_tournament.wtournament.tryJoinProtected(gameNumber, "Free", Format.ToString(privatePopupScope["privatePassword"]));
		}
		else {
			ws_tournament.wtournament.tryJoinForFreeRoll(gameNumber);
		}
	}
    
	/// <summary>
	/// Same choice of payment as tryJoin, but every request carries the password from the private
	/// popup. The password is cleared after sending.
	/// </summary>
	void tryJoinForProtected() {
		if (gameDataSet == null) {
			return;
		}
		CommonUiLoading.loading.spinOn();

		string buyInMethodTypeStr = "Cash";
		if (ttEntryJoinCnt == 1 || stEntryJoinCnt == 1) {
			buyInMethodTypeStr = "Ticket Serial Number";
		}
		else if (tdEntryJoinCnt == 1) {
			buyInMethodTypeStr = "Tournament Dollars";
		}
		else if (cashEntryJoinCnt == 1) {
			buyInMethodTypeStr = "Cash";
		}

		if (gameDataSet["buyInMethods"]["methods"].Count == 0) {
			ws_tournament.wtournament.tryJoinProtected(gameNumber, "Free", Format.ToString(privatePopupScope["privatePassword"]));
		}
        else if (ttEntryJoinCnt == 1 || stEntryJoinCnt == 1) {
            selectedTicetDisplayName = useableTicketToDetails.ContainsKey(selectedTicketSerial) && useableTicketToDetails[selectedTicketSerial].HasField("displayName") ? Format.ToString(useableTicketToDetails[selectedTicketSerial]["displayName"]) : "";
			JSONObject json = new JSONObject();
			json.AddField("type", buyInMethodTypeStr);
			json.AddField("value", int.Parse(selectedTicketSerial));
			ws_tournament.wtournament.tryJoinProtected(gameNumber, json, Format.ToString(privatePopupScope["privatePassword"]));
		}
		else {
			JSONObject json = new JSONObject();
			json.AddField("type", buyInMethodTypeStr);
			json.AddField("value", Format.ToInt(gameDataSet["buyInMethods"]["buyIn"]) + Format.ToInt(gameDataSet["buyInMethods"]["buyInFee"]));
			ws_tournament.wtournament.tryJoinProtected(gameNumber, json, Format.ToString(privatePopupScope["privatePassword"]));
		}
		privatePopupScope.SetField("privatePassword", JSONObject.nullJO);
	}

	/// <summary>
	/// Register, re-enter and final join all pass through here. With isShowPopup true, a free game
	/// joins at once (or asks for a password), and a paid game first fetches tickets so the
	/// register popup can open. With isShowPopup false, the popup's result is joined directly.
	/// </summary>
	public void OnClickRegisterBtn(bool isShowPopup, bool isReEnter) {
        if (Format.ToString(gameDataSet["state"]) == "Cancelled") {
            return;
        }

        // Accounts that are not next-phase cannot register for All-in or Fold Limit or 7 Stud
        // games.
        if (!Global.global.isNextPahseAccount() && gameDataSet != null && Format.ToString(gameDataSet["betLimitType"]) == "All-in or Fold Limit") {
            string popupStr = "This feature(All-in or Fold Limit) is not yet supported.";
            CommonUiPopup.popup.openPopUpWithOneButton(popupStr, 99);
            return;
        }

        if (!Global.global.isNextPahseAccount() && gameDataSet != null) {
            if (Format.ToString(gameDataSet["gameType"]) == "7Stud" || Format.ToString(gameDataSet["gameType"]) == "7Stud H/L") {
                string popupStr = "This feature(7 Stud) is not yet supported.";
                CommonUiPopup.popup.openPopUpWithOneButton(popupStr, 99);
                return;
            }
        }

        // The promise yields the user's registered count, which is separate from the runningCnt
        // field; four or more block registration with an error.
        RegisteredGamesController.rgames.GetRegisteredCount().Then(runningCnt => {
            if (runningCnt >= 4) {
                CommonUiLoading.loading.spinOff();
                CommonUiPopup.popup.onErrorPopupRequest("-10101");
                return;
            }

            if (gameDataSet != null) {
                if (isShowPopup) {
                    // Free means no buy-in methods, or a re-entry whose currency is missing or 0.
                    if ((isReEnter && gameDataSet["buyInMethods"]["methods"].Count == 0 && (!reEnterOriginInfo.HasField("currency") || Format.ToInt(reEnterOriginInfo["currency"]["value"]) == 0)) || (!isReEnter && gameDataSet["buyInMethods"]["methods"].Count == 0)) {
                        buyInAmount = 0; // the join's notice reads it; only the payment popup's path sets it
                        if (gameDataSet.HasField("passwordProtected") && Format.ToBool(gameDataSet["passwordProtected"]) && !isReEnter) {
                            // A password-protected free game asks for the password, except for a
                            // ranked user whose registration is still open and whose re-entry
                            // field exists while no re-entry is possible.
                            if (!(!isReEnterPossible && Format.ToString(gameDataSet["registrationState"]) == "Registering" && isRanked && reEnterInfo.HasField("isReEnterPeriod"))) {
                                showPrivatePopup(true);
                                return;
                            }
                        }
                        tryJoinForFreeRoll();
                    }
                    else {
                        // Paid games wait for the ticket replies, which call
                        // calculateTryJoinMethod because isOwnedRequested is set.
                        isOwnedRequested = true;
                        ws_tournament.wtournament.getOwnedTickets();
                        CommonUiLoading.loading.spinOn();
                    }
                }
                else {
                    originStakingAction = isStakingAction;
                    // A password-protected game opens the password popup unless this is a re-entry
                    // during an open re-entry period.
                    if (gameDataSet.HasField("passwordProtected") && Format.ToBool(gameDataSet["passwordProtected"]))
                    {
                        if (!(Format.ToString(gameDataSet["registrationState"]) == "Registering" && isRanked && reEnterInfo.HasField("isReEnterPeriod") && Format.ToBool(reEnterInfo["isReEnterPeriod"])))
                        {
                             showPrivatePopup(true);
                            return;
                        }
                    }

                    // A staking join by a user already registered stops here; otherwise,
                    // afterTryOfferStaking suppresses the join notice.
                    if (!isReEnterPossible && isStaking && originStakingAction != "") {
						if (isRegistered) {
							return;
						}
                        afterTryOfferStaking = true;
                    }

                    // The seat and ranked flags are cleared before joining so the buttons do not
                    // offer them meanwhile.
                    isRanked = false;
                    isTakeMySeat = false;
                    tryJoin();
                }
            }
        }).Catch((e) => {
            CommonUiLoading.loading.spinOff();
        });
    }

	public void OnClickRegisterBtn() {
		OnClickRegisterBtn(true, false);
	}

	public void OnClickReEnterBtn() {
		OnClickRegisterBtn(true, true);
	}

	public void OnClickTakeMySeatBtn() {
		goTakeMySeat();
	}

	public void OnClickUnRegisterBtn() {
		unJoin();
	}

	/// <summary>
	/// Called with the entered password; the re-entry mark set after sending makes JoinResult treat
	/// the reply as a re-entry.
	/// </summary>
	public void onClickPrivateRegisterBtn() {
		tryJoinForProtected();
		if (isReEnterPossible) {
			requestedReEnter = true;
		}
	}

	/// <summary>
	/// Before the finish, the structure panel opens with levels, bands and rates. For a fixed-size
	/// SitGo, the entrants exclude finished players; after the finish the all-prizes panel opens
	/// instead.
	/// </summary>
	public void OnClickStructureBtn() {
		if (Format.ToString(gameDataSet["state"]) != "Finished") {
			int totalEnt = playType == "SitGo" && !isOndemand ? Format.ToInt(gameDataSet["registeredPlayers"]) - rankedCount : Format.ToInt(gameDataSet["registeredPlayers"]);
			((RectTransform)(structurePanelTransform)).GetComponent<TournamentStructurePanelController>().bindDataSets(levelDataSet, gameDataSet, gameDetailSet, prizeStructureKeys, prizeStructureList, displayRatesPerEnrollments, totalEnt);
			((RectTransform)(structurePanelTransform)).GetComponent<TournamentStructurePanelController>().openPanel();
		}
		else {
            ((RectTransform)(allPrizesPanelTransform)).GetComponent<TournamentAllPrizesPanelController>().bindDataSets(prizeOrderDataSet);
			((RectTransform)(allPrizesPanelTransform)).GetComponent<TournamentAllPrizesPanelController>().openPanel();
		}
	}

	public void OnClickQualifiersBtn() {
		((RectTransform)(qualifiersPanelTransform)).GetComponent<TournamentQualifiersPanelController>().bindDataSets(lowerTournamentKeys, lowerTournaments);
		((RectTransform)(qualifiersPanelTransform)).GetComponent<TournamentQualifiersPanelController>().openPanel();
	}

	/// <summary>
	/// For multi-day cash-back games, sums the places of ticket-plus-cash rows into a "1 - n" range
	/// and takes the first row's cash minus the flight prize. For example, rows "1 - 10" and "11 -
	/// 20" give "1 - 20"; without such rows, both texts are empty.
	/// </summary>
	void bindMultiDayPrize() {
		int rankCount = 0;
		long prizeValue = 0;
		for (int i = 0; i < prizeDataSet.Count; i++) {
			if (isMultiday && isCashBack && prizeDataSet[i].HasField("places") && prizeDataSet[i].HasField("prizes") && prizeDataSet[i]["prizes"].Count >= 2 && Format.ToString(prizeDataSet[i]["prizes"][0]["type"]) == "Ticket" && Format.ToString(prizeDataSet[i]["prizes"][1]["type"]) == "Cash") {
				string[] temp = Format.ToString(prizeDataSet[i]["places"]).Split(" - ");
				if (temp.Length > 1) {
					// A range "a - b" covers b + 1 - a places, so "11 - 20" adds 10; a single
					// place adds nothing.
					int addRankCount = int.Parse(temp[1]) + 1 - int.Parse(temp[0]);
					rankCount += addRankCount;
				}
				if (i == 0) {
					if (gameDetailSet != null && gameDetailSet.HasField("flightPrize")) {
						prizeValue = Format.ToLong(prizeDataSet[i]["prizes"][1]["value"]) - Format.ToLong(gameDetailSet["flightPrize"]);
					}
					else {
						prizeValue = Format.ToLong(prizeDataSet[i]["prizes"][1]["value"]);
					}
				}
			}
		}
		if (rankCount > 0) {
			multiDay1Rank = "1 - " + rankCount.ToString();
			multiDay1Prize = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["multiday-entry-prize"]).Replace("%1", Format.CentLongFlexFormatWithCent(prizeValue, true, -1));
		}
		else {
			multiDay1Rank = "";
			multiDay1Prize = "";
		}
	}

	/// <summary>
	/// Recomputes the multi-day texts before opening, since the prize rows may have changed since
	/// the last prizes reply.
	/// </summary>
	public void OnClickPrizePoolBtn() {
		bindMultiDayPrize();
		((RectTransform)(prizePoolPanelTransform)).GetComponent<TournamentPrizePoolPanelController>().bindDataSets(gameDataSet, gameDetailSet, prizeOrderDataSet, isFlightPrize, isCashBack, isLiveEvent, isTimeBased, chipLeaderFlightPool, multiDay1Rank, multiDay1Prize, isSavingPrize);
		((RectTransform)(prizePoolPanelTransform)).GetComponent<TournamentPrizePoolPanelController>().openPanel();
	}

	public void OnClickTablesAndPlayersBtn() {
		(tablesAndPlayersPanelTransform).GetComponent<TournamentTablesAndPlayersPanelController>().bindDataSets(tableDataSet, rankDataSetKeys, rankDataSet, Format.ToString(gameDataSet["state"]) == "Finished");
		(tablesAndPlayersPanelTransform).GetComponent<TournamentTablesAndPlayersPanelController>().openPanel();
	}

    /// <summary>
    /// Chips are shown in the ranking panel only while registration is open and the game is not
    /// running.
    /// </summary>
    public void OnClickRankingBtn() {
		bool showDisplayChip = false;
		if (Format.ToString(gameDataSet["registrationState"]) == "Registering" && Format.ToString(gameDataSet["state"]) != "Running") {
			showDisplayChip = true;
		}
		(rankingTransform).GetComponent<TournamentRankingPanelController>().bindDataSets(rankDataSet, rankDataSetKeys, showDisplayChip, isCashBack, hasFlight, Format.ToBool(gameDataSet["bountyEnable"]));
		(rankingTransform).GetComponent<TournamentRankingPanelController>().openPanel();
	}

    private void sendUnjoin()
    {
        CommonUiLoading.loading.spinOn();
        ws_tournament.wtournament.unJoin(gameNumber);
    }
    
    /// <summary>
    /// Asks for confirmation before unregistering, with staking wording when the offered share
    /// differs from what is available. A stored "don't show" choice sends the unjoin at once.
    /// </summary>
    void unJoin() {
		string unjoinPopupString = "";
		if (isStaking && isStakingOffered && offeredStakingDataSet != null && offeredStakingDataSet.HasField("contract") && offeredStakingDataSet["contract"].HasField("offered") && offeredStakingDataSet.HasField("available") && Common.getRationalToPercentage(Format.ToString(offeredStakingDataSet["contract"]["offered"])) != Common.getRationalToPercentage(Format.ToString(offeredStakingDataSet["available"]))) {
			unjoinPopupString = Format.ToString(Global.global.langDesktopWebsiteView1["stakinglobby"]["staking-confirm-unregister"]);
		}
		else {
			unjoinPopupString = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["confirm-unregister"]);
        }

        if (PlayerPrefs.HasKey("isDontShowCheckBox_unJoin") && bool.Parse(PlayerPrefs.GetString("isDontShowCheckBox_unJoin"))) {
            sendUnjoin();
            return;
        }

        // The checkbox choice is saved in PlayerPrefs, and only the confirm button sends the
        // unjoin.
        CommonUiPopup.popup.openPopUpWithCheckBoxTwoButton(unjoinPopupString, Format.ToString(Global.global.langCommonMessage["GT-jackpot-rejoin-check"]), 101, (isChecked) => {
			PlayerPrefs.SetString("isDontShowCheckBox_unJoin", isChecked.ToString());            
        }, null, () => {
            sendUnjoin();
        });
	}

	void goTakeMySeat() {
		gameTable.gtable.gameStart(gameDataSet);
	}

	/// <summary>
	/// Derives the visible buttons from the registration, re-entry, seat and ranked flags and the
	/// game's states. Register needs an open registration with no registration, seat, rank or
	/// re-entry answer. Unregister needs an allowed unjoin before running. Re-enter needs a
	/// possible re-entry for a ranked user. Take My Seat needs a running game.
	/// </summary>
	void updateButtonsStatus() {
        if (gameDataSet == null) {
            return;
        }
        if (!isStaking || !isEnableStakingOffer) {
			if (!isReEnterNotAllowed && !isReEnterPossible && !isRegistered && !unJoinAllowed && Format.ToString(gameDataSet["registrationState"]) == "Registering" && !isTakeMySeat && !isRanked) {
				registerBtnTransform.gameObject.SetActive(true);
			}
			else {
				registerBtnTransform.gameObject.SetActive(false);
			}
		}
		else {
			if (!isReEnterNotAllowed && !isReEnterPossible && !isRegistered && !unJoinAllowed && Format.ToString(gameDataSet["registrationState"]) == "Registering" && !isTakeMySeat && !isRanked) {
				registerBtnTransform.gameObject.SetActive(true);
			}
			else {
				registerBtnTransform.gameObject.SetActive(false);
			}
		}

		if (!isStaking || !isEnableStakingOffer) {
			if (!isReEnterPossible && unJoinAllowed && Format.ToString(gameDataSet["displayState"]) == "Registering" && Format.ToString(gameDataSet["state"]) != "Running") {
				unRegisterBtnTransform.gameObject.SetActive(true);
			}
			else {
				unRegisterBtnTransform.gameObject.SetActive(false);
			}
		}
		else {
			if (isStaking && isEnableStakingOffer && !isReEnterPossible && unJoinAllowed && Format.ToString(gameDataSet["displayState"]) == "Registering" && Format.ToString(gameDataSet["state"]) != "Running") {
				unRegisterBtnTransform.gameObject.SetActive(true);
			}
			else {
				unRegisterBtnTransform.gameObject.SetActive(false);
			}
		}

		if (isReEnterPossible && Format.ToString(gameDataSet["registrationState"]) == "Registering" && isRanked && reEnterInfo.HasField("isReEnterPeriod")) {
			reEnterBtnTransform.gameObject.SetActive(true);
		}
		else {
			reEnterBtnTransform.gameObject.SetActive(false);
		}

		if (isTakeMySeat && Format.ToString(gameDataSet["state"]) == "Running") {
			takeMySeatBtnTransform.gameObject.SetActive(true);
		}
		else {
			takeMySeatBtnTransform.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Fills the key labels and button captions from the loaded language tables, each key label
	/// followed by a colon.
	/// </summary>
	public void SetLocalizableString() {
		gameNumberKeyTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Id"]) + ":", true);
		gameKeyTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Game"]) + ":", true);
		entrantsKeyTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Entrants"]) + ":", true);
		remainingKeyTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Remaining"]) + ":", true);
		reEntriesKeyTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["re-entries"]) + ":", true);
		speedKeyTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Speed"]) + ":", true);
		buyInKeyTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Buy-In"]) + ":", true);
		bountyKeyTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Bounty"]) + ":", true);
		rebuyKeyTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Rebuys"]) + ":", true);
		addonKeyTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Add-ons"]) + ":", true);
		finishKeyTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Finish"]) + ":", true);
		smallestStackKeyTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["SmallestStack"]) + ":", true);
		averageStackKeyTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["AverageStack"]) + ":", true);
		largestStackKeyTransform.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["LargestStack"]) + ":", true);

		registerBtnTextTransform.text = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Register"]);
		unRegisterBtnTextTransform.text = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Unregister"]);
		reEnterBtnTextTransform.text = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["ReEnter"]);
		takeMySeatBtnTextTransform.text = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["TakeMySeat"]);
	}

	/// <summary>
	/// Applies the configured background and button colours, falling back to built-in colours when
	/// the config has no common section; without a colour config nothing changes.
	/// </summary>
	public void UpdateSkinColor() {
		if (Global.global.colorConfig == null) {
			return;
		}
		string mainBg = "#102544";
		string nextBtnBg = "#ff0000";
		if (Global.global.colorConfig.HasField("common")) {
			mainBg = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
			nextBtnBg = Format.ToString(Global.global.colorConfig["common"]["buttonBg"]);
		}
		((lobbyperRootTransform).GetComponent<Image>()).color = Format.ParseColor32(mainBg);
		((contentsTransform).GetComponent<Image>()).color = Format.ParseColor32(mainBg);
		((scrollRectTransform).GetComponent<Image>()).color = Format.ParseColor32(mainBg);
		((headerPanelTransform).GetComponent<Image>()).color = Format.ParseColor32(mainBg);
		((footerPanelTransform).GetComponent<Image>()).color = Format.ParseColor32(mainBg);

		((registerBtnBgTransform).GetComponent<Image>()).color = Format.ParseColor32(nextBtnBg);
		((unRegisterBtnBgTransform).GetComponent<Image>()).color = Format.ParseColor32(nextBtnBg);
		((reEnterBtnBgTransform).GetComponent<Image>()).color = Format.ParseColor32(nextBtnBg);
	}

	/// <summary>
	/// Returns the chosen ticket's display name, or an empty string when no ticket is chosen or its
	/// details are unknown.
	/// </summary>
	string GetTicketDisplayName() {
		if (selectedTicketSerial == null || !useableTicketToDetails.ContainsKey(selectedTicketSerial) || !useableTicketToDetails[selectedTicketSerial].HasField("displayName")) { 
			return ""; 
		}
		return Format.ToString(useableTicketToDetails[selectedTicketSerial]["displayName"]);
	}

	/// <summary>
	/// Counts usable ticket serials for the given game number, returned as text; an unknown or
	/// empty number gives "0".
	/// </summary>
	string GetTicketCount(string gameNumberStr = "") {
		if (gameNumberStr != "" && useableGameToTickets.ContainsKey(gameNumberStr)) {
			return useableGameToTickets[gameNumberStr].Count.ToString();
		}
		return "0";
	}

    /// <summary>
    /// Always clears the stored password first. Showing the popup stores the typed password and
    /// joins through the protected path, while cancelling clears it again. Hiding resets the
    /// invalid state and closes the popup.
    /// </summary>
    void showPrivatePopup(bool isShow) {
		privatePopupScope.SetField("privatePassword", JSONObject.nullJO);
		if (isShow)
		{
			CommonUiPopup.popup.showPrivatePopup(25, (passwd) => {
				privatePopupScope.SetField("privatePassword", passwd);
				onClickPrivateRegisterBtn();
			}, () => {
				privatePopupScope.SetField("privatePassword", JSONObject.nullJO);
			});
		}
		else
		{
			CommonUiPopup.popup.invalidPrivatePopup(false);
			CommonUiPopup.popup.closePrivatePopup();
		}
    }
    
    /// <summary>
    /// Opens the user's own seat when the ranks data place the user at that table, otherwise opens
    /// the table as an observer.
    /// </summary>
    public void OnClickTable(int tableNumber) {
		bool goMySeat = false;
		string playerExternalName = Format.ToString(Global.global.profile["externalName"]);
		for (int i = 0; i < rankDataSetOrigin.Count; i++) {
			if (Format.ToString(rankDataSetOrigin[i]["name"]) == playerExternalName && rankDataSetOrigin[i].HasField("tableNumber") && Format.ToInt(rankDataSetOrigin[i]["tableNumber"]) == tableNumber) {
				goMySeat = true;
				break;
			}
		}
		if (goMySeat) {
			goTakeMySeat();
		}
		else {
			goGameUrl(tableNumber);
		}
	}

	/// <summary>
	/// Starts the game view on the result of Copy() with isObserved and the table number added.
	/// </summary>
	void goGameUrl(int tableNumber) {
		JSONObject _gameURLinfo = gameDataSet.Copy();
		_gameURLinfo.AddField("isObserved", true);
		_gameURLinfo.AddField("tableNumber", tableNumber);
		gameTable.gtable.gameStart(_gameURLinfo);
	}

	/// <summary>
	/// Shows the time until the next blind level and keeps it counting down every 10 seconds. The
	/// payload and time are stored so that a later levels reply, and each tick, can redraw them.
	/// Any running countdown is replaced.
	/// </summary>
	void setDisplayNextLevel(JSONObject payload, string _remainedTime) {
        nextLevelPayloadByWatch = payload;
		nextLevelRemainedTimeByWatch = _remainedTime;
		if (pollingLevelObj != null) {
			StopCoroutine(pollingLevelObj);
		}
		// "Inf" counts as 0, which hides the next-level line.
		int remainedTime = _remainedTime == "Inf" ? 0 : int.Parse(_remainedTime);
		string displayNextLevel = "";
		void pollingCallback(JSONObject payload, int remainedTime) {
			NextLevelText.gameObject.SetActive(false);
			if (remainedTime == 0) {
				displayNextLevel = "";
				return;
            }
			else {
				NextLevelText.gameObject.SetActive(true);
				// When the current level is at or past the end of the level list (the full list
				// for a multi-day flight), the text reads N/A.
				if ((levelDataSetOrigin.Count != 0 && currentLevel >= levelDataSetOrigin.Count) || (levelDataSetOrigin.Count == 0 && currentLevel >= levelDataSet.Count)) {
					displayNextLevel = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["NextLevel"]).ToUpper() + ": N/A";
				}
				else {
					// Integer division comes first, then 1 is added: 130 seconds gives 130 / 60 =
					// 2, then 3. Under 60 seconds gives 1 and the singular template.
					double remainedTimeMin = Math.Ceiling((double)(remainedTime / 60)) + 1;
					string smallBlind = payload.HasField("smallBlind") ? Format.playMoneyCurrencyFlex(Format.ToInt(payload["smallBlind"])) : Format.playMoneyCurrencyFlex(Format.ToInt(payload["minStakes"]));
					string bigBlind = payload.HasField("bigBlind") ? Format.playMoneyCurrencyFlex(Format.ToInt(payload["bigBlind"])) : Format.playMoneyCurrencyFlex(Format.ToInt(payload["maxStakes"]));
					string anteStr = payload.HasField("ante") ? Format.playMoneyCurrencyFlex(Format.ToInt(payload["ante"])) : "";
					if (remainedTimeMin > 1) {
						if (payload.HasField("ante")) {
							displayNextLevel = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["next-level"]);
						}
						else {
							displayNextLevel = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["next-level-noante"]);
						}

					}
					else {
						if (payload.HasField("ante")) {
							displayNextLevel = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["next-level-one"]);
						}
						else {
							displayNextLevel = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["next-level-one-noante"]);
						}
					}
					displayNextLevel = displayNextLevel.Replace("%1", remainedTimeMin.ToString());
					displayNextLevel = displayNextLevel.Replace("%2", smallBlind);
					displayNextLevel = displayNextLevel.Replace("%3", bigBlind);
					displayNextLevel = displayNextLevel.Replace("%4", anteStr);
				}
			}
            NextLevelText.text = displayNextLevel;
        }
		// Each tick waits 10 seconds and then starts the next tick. Outside breaks it lowers the
		// captured remainedTime by 10, clamped to 1, and redraws with the newest stored payload.
		IEnumerator pollingInnerObj() {
			yield return new WaitForSeconds(10);
			if (!isBreakTime) {
				DateTime dateTime = DateTime.Now;
				int nowMin = dateTime.Minute;
				// Scheduled and on-demand games drop the countdown to 0 from minute 56 of the
				// hour, which hides the line.
				if (playType == "Scheduled" || isOndemand) {
					if (nowMin > 55) {
						remainedTime = 0;
					}
					else {
						remainedTime -= 10;
						if (remainedTime <= 0) {
							remainedTime = 1;
						}
					}
				}
				else {
					remainedTime -= 10;
					if (remainedTime <= 0) {
						remainedTime = 1;
					}
				}
				pollingCallback(nextLevelPayloadByWatch, remainedTime);
			}
			pollingLevelObj = StartCoroutine(pollingInnerObj());
		}
		// The first draw happens immediately; the coroutine handles the later ones.
		pollingCallback(payload, remainedTime);
		pollingLevelObj = StartCoroutine(pollingInnerObj());
	}

    /// <summary>
    /// The spin-to-get-in control is shown only for next-phase accounts.
    /// </summary>
    private void _getPreferenceOfEnableSpinToGetIn(){
        if(!Global.global.isNextPahseAccount()){
            spinToGetInTransform.gameObject.SetActive(false);
            return;
        }
        spinToGetInTransform.gameObject.SetActive(true);
        return;
	}
}
