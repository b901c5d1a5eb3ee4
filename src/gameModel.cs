using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-table model, a component of each table view (Kpoker.kpoker.gView[channel]). Seats use -1
/// for none, and gameNumber, tableNumber and handNumber use -1 for not known yet.
/// </summary>
public class gameModel : MonoBehaviour
{
    // table
    public int channel = -1;
    public int gameNumber = -1;
    public int tableNumber = -1;
    public int prevTableNumber;
    public int oldTableNumber;
    public int entranceFrom;
    public int entryIndex;
    public int entryNumber;
    public string category;
    public string gameType;
    public string mode;
    public string limitType;
    public string currencyType;
    public string tableTitle;
    public string tableStateType;
    public string betSpeedType;
    public int maxSeat = -1;
    public bool isObserved;
    public bool isInvite;
    public int inviteWaitTimeout;
    public bool isPrivate;
    public bool isRunItMore;
    public bool isBombPotGame;
    public string bombPotCountPerHour;
    public int bombPotMultiplier;
    public bool isSevenRatholeGame;
    public bool lessThanFullStarted;
    public bool isFirstJoin = true;
    public bool reqGameDataForStatistics;
    public bool reqDetailForStatistics;
    public JSONObject donModel = new JSONObject();
    public JSONObject reenterPayload;
    public Dictionary<string, long> cashStatistics = new Dictionary<string, long>();

    // stakes and levels
    public long sblindAmount;
    public long bblindAmount;
    public long anteAmount;
    public long minStakes;
    public long maxStakes;
    public int capMultiple;
    public long capAmount;
    public long capChip;
    public int level;
    public List<JSONObject> levelArray = new List<JSONObject>();
    public string levelUp;
    public int nextLevel;
    public int nextLevelSmallBlind;
    public int nextLevelBigBlind;
    public int nextLevelAnte;
    public int nextLevelMinStakes;
    public int nextLevelMaxStakes;
    public int nextLevelRemainedTime = -1;
    public string nextLevelUp;

    // own seat
    public int mySeat = -1;
    public int reservedSeat = -1;
    /// <summary>
    /// 0 at the table without a seat (also a reserved seat), 1 sitting in, 2 sitting out, 4 sitting
    /// out with the right to rejoin; callers test below 1 for no seat.
    /// </summary>
    public int sitState;
    public bool isParticipant;
    public bool isOriginParticipant;
    public bool prevHandIsParticipant;
    public bool isgaming;
    public bool originIsGaming;
    public bool isGetCard;
    public bool isWaitFor;
    public bool isTimeOut;
    public bool isCanRejoin;
    public int isWaitNumber = -1;
    public bool isWaitListOn;

    // buy-in
    public long userAmount;
    public long currentBalance;
    public long displayMin;
    public long displayMax;
    public long originDisplayMin;
    public long originDisplayMax;
    public int defaultBuyin;
    public float timeout;
    public string buytimpStamp = "";
    public long requestBuyChip;
    public bool isTryBuyMore;
    public bool isOneTimeTopUp;
    public bool isAlwaysReduceChip;
    public int remainedRatholingTimeout;
    public bool isSitOutTimeBankRathole;

    // hand
    public int handNumber = -1;
    public int dealerSeat = -1;
    public int currentSeat = -1;
    public string round = "NoRound";
    public string turnSeatStatus = "";
    public int elapsedTimeOnTurn;
    public long totalPot;
    public long deadPot;
    public long potRakes;
    public int potCount;
    public int allInCnt;
    public bool isAnteBet;
    public bool isShowCards;
    public bool isDrawByeShowCards;
    public bool isRunItTwiceHand;
    public List<int> winner = new List<int>();
    public List<int> runItMoreWinner = new List<int>();
    public List<JSONObject> myHoleCards;
    public JSONObject lastChips;
    public Dictionary<int, JSONObject> handEquites = new Dictionary<int, JSONObject>();
    public Dictionary<int, JSONObject> seatsEquites = new Dictionary<int, JSONObject>();
    public bool checkHandStartFlag;
    public bool isFirstHandStarted;
    public bool isReceivedFirstCard;
    public bool resultAnimationOn;
    public bool isSplashPotAniPlayedInTheEntryByMe;
    public bool isSplashPotAniPlayedInTheHand;
    public bool isAllInSuspenseMusicOn;
    public double? allInSuspenseTimestamp;
    public bool isMysteryBountyMusicOn;

    // selection and time bank
    public string playTimeStamp;
    public string sendTimeStap;
    public bool sendSelection;
    public bool isRequestSelectionIng;
    public bool isPerformedPreAction;
    public bool bPreRaise;
    public bool isCheckAutoSend;
    public JSONObject timebankTrigger;
    public bool usingTimeBank;
    public bool lastReqTimeBank;
    public int timeBankTime;

    // packet queue
    public JSONObject curPacket;
    public JSONObject prevPacket;
    public JSONObject bountyPacket;
    public bool isGetHandResult;
    public bool isRunningTableState;

    // rail table
    public JSONObject railTableTickets = new JSONObject(JSONObject.Type.ARRAY);
    public int extraRailTableTicketCnt;
    public string railTableUsedTime = "";
    public string longestUsedGetTime = "";
    public int extraRailTableViewExpireTime = -1;
    public int extraJoinRestictionExpireTime;
    public int extraChargeTime = -1;
    public bool isRailTableViewUsing;
    public bool isRestrictedJoinTable;
    public Coroutine railTableTimer;

    private Coroutine waitingMessageCoroutine;

    // The Blitz waiting notice shows only when the table is still short after this wait, so a
    // seat filled at once does not flash it.
    private readonly float WAITING_MESSAGE_DELAY = 3f;
    // The wait list is asked again every 10 s while the player waits for a seat.
    private readonly float WAIT_LIST_POLL_INTERVAL = 10f;

    /// <summary>
    /// Called at HandStart, before that packet's own values are written: clears what belongs to
    /// the previous hand. checkHandStartFlag and isFirstHandStarted are set just before this call
    /// and are left alone.
    /// </summary>
    public void initModel()
    {
        // handEquites.Add throws when the hand's board count is already stored.
        handEquites.Clear();
        seatsEquites.Clear();
        winner.Clear();
        runItMoreWinner.Clear();
        isRunItTwiceHand = false;
        isSplashPotAniPlayedInTheHand = false;
        // A hand that ends without HandResult (HandAbort) must not restore the previous result's
        // chips.
        lastChips = null;
    }

    public void waitingMessageTimer(int _channel)
    {
        waitingMessageCoroutine = StartCoroutine(showWaitingMessage(_channel));
    }

    public void clearWaitingMessageTimer()
    {
        if (waitingMessageCoroutine != null)
        {
            StopCoroutine(waitingMessageCoroutine);
            waitingMessageCoroutine = null;
        }
    }

    private IEnumerator showWaitingMessage(int _channel)
    {
        yield return new WaitForSeconds(WAITING_MESSAGE_DELAY);

        waitingMessageCoroutine = null;
        Kpoker.kpoker.gView[_channel].GetComponentInChildren<CommonUiSystemWidePopup>().SetAlertMsg(true, Format.ToString(Global.global.langCommonMessage["GC-waiting-for-blitz"]));
    }

    /// <summary>
    /// The first request has just been sent by the caller, so the poll starts one interval later.
    /// sendMessage_DataSetForWaitlist switches the poll off itself once a seat is free or taken.
    /// </summary>
    public void scheduleWithDelayForWaitList()
    {
        InvokeRepeating(nameof(pollWaitList), WAIT_LIST_POLL_INTERVAL, WAIT_LIST_POLL_INTERVAL);
    }

    public void unscheduleForWaitList()
    {
        CancelInvoke(nameof(pollWaitList));
    }

    private void pollWaitList()
    {
        GamesApiDataSet.gamesApiDataSet.sendMessage_DataSetForWaitlist(channel);
    }
}
