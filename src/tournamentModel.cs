using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-table tournament model, a component of each table view next to gameModel. Lists start
/// empty; randomBountyDistribution stays null until the game details carry one, and callers test
/// it against null.
/// </summary>
public class tournamentModel : MonoBehaviour
{
    // kind of tournament
    public bool isBlitzSatellite;
    public bool isJackpot;
    public bool isPKO;
    public bool isMysteryBounty;
    public bool bountyEnable;
    public bool isSatellite;
    public bool isLowerSatellite;
    public bool isOndemand;
    public bool isLR;
    public bool isMultiDay;
    public bool isSplitGame;
    public bool isHeadsUp;
    public bool isFreeBuy;
    public bool isPrivateTony;
    public bool isATM;
    public bool isCashBack;
    public bool isSyncBreak;
    public bool isTimeBasedPlayOption;
    public JSONObject timeBasedPlayOptionObj;
    public bool isChipsInDecimals;
    public JSONObject lateRegistrableLevel;
    public int registeredPlayers;
    public int maxRegistrationPlayers;
    public int maxReEntryCount;
    public long startChip;
    public string boundedGameTitle;
    public int boundedGame;

    // buy-in, rebuy and add-on
    public long buyIn;
    public long buyInFee;
    public long buyInOrigin;
    public long buyInFeeOrigin;
    public long buyInPoint;
    public JSONObject buyInMethods;
    public JSONObject buyInMethodsForDataSet;
    public string rebuyType;
    public bool rebuyEnable;
    public bool isRebuyOption;
    public long rebuyIn;
    public long rebuyInFee;
    public long eligibleChip;
    public long chipToCharge;
    public int maxBuyInMultipleForRebuy = 1;
    public int rebuyAllowedCount;
    public int rebuyAllowedLevel;
    public bool addonEnable;
    public bool isAddonOption;
    public long addonAmount;
    public long addonFee;
    public int addonChipToCharge;
    public int addonAllowedCount;
    public int addonAllowedLevel;
    public int maxBuyInMultipleForAddon = 1;
    public int remainedRebuyOrAddonCount = -1;
    public int remainedRebuyCount;
    public int remainedAddonCount;
    public bool isLastRebuyChance;
    public bool isFrozenPrizePool;

    // prizes and ranks
    public long prizePool;
    public long prizePoolByGameDataSet;
    public long flightPrize;
    public long totalPrize;
    public long bubbleCash;
    public int seatsPaid;
    public List<JSONObject> prizeArray = new List<JSONObject>();
    public JSONObject prizeDataSet = new JSONObject();
    public JSONObject rankDataSet = new JSONObject();
    public JSONObject rankingPayload;
    public long smallestStack;
    public long averageStack;
    public long largestStack;
    public int rankedPlayers;
    public int totalPlayers;
    public int myRanking;
    public bool isRanked;
    public string myRank;
    public string prizeType;

    // jackpot and deal making
    public int jackpotPrize;
    public List<int> multiplier = new List<int>();
    public List<JSONObject> jackpotDealPrize = new List<JSONObject>();
    public bool jackpotDealMaking;
    public bool isAnimationCompleted;
    public bool isDealMaking;
    public bool dealMakingWaiting;
    public bool isDealMakingAccomplished;
    public string accomplishedDealStatus;
    public int dealMakingRejectedBy = -1;
    public bool isDisplayedDiscussDealMsg;

    // bounties
    public long bountyPool;
    public List<JSONObject> randomBountyDistribution;
    public List<int> bountyWinner = new List<int>();
    public List<int> bountyLoser = new List<int>();
    public int totalBountyAwards;

    // Blitz satellite (final table win)
    public bool isReservedFtw;
    public JSONObject zonePrizeItem;
    public long zonePrizeChip;
    public double ftwChip;
    public long ftwValue;

    // table and break states
    public bool finalTable;
    public bool isFinalTableOrigin;
    public bool isFinalTableFromTableState;
    public bool levelingUp;
    public bool packetLock;
    public bool entranceWaiting;
    public bool isBreakTime;
    public int remainedBreakTime;
    public int remainedAddonTime;
    public int remainedRebuyTime;
    public int remainedResumeWatingTime;
    public bool isMultiDaySuspendGame;
    public bool isManagementSuspendGame;

    // re-game prompt
    public string reGameType;
    public bool isShowReEnterView;
    public int timeout;
    public long timestamp = -1;

    /// <summary>
    /// Called at HandStart next to gameModel.initModel; a tournament sets levelingUp again right
    /// after. The bounty lists are only refilled by a Bounties packet, so a hand without one must
    /// not show the previous hand's winners.
    /// </summary>
    public void initModel()
    {
        levelingUp = false;
        bountyWinner.Clear();
        bountyLoser.Clear();
    }
}
