/*
 * Exposes shared flags and timeout settings through a static instance that is set in Awake.
 */
using UnityEngine;

public class PokerModel : MonoBehaviour
{
    public static PokerModel kpokerModel;
    public int reqEntryIndex = -1;
    public string entranceExpiryTime = "";
    public bool isSoundOn;
    public bool isGetFirstTableState = false;
    public bool isGetStartFirstTableState = false;
    public bool isGetGlobalFirstTableState = false;
    public bool isReqNoteChanege;
    public bool isGetFirstRegisteredGames;
    /// <summary>
    /// Values are computed in milliseconds: 5 hours is 18,000,000, 7 hours is 25,200,000 and one
    /// day is 86,400,000, all within int range.
    /// </summary>
    public int railTableViewExpireTimeout = 5 * 60 * 60 * 1000;
    public int railTableRestrictedJoinTableTimeout = 7 * 60 * 60 * 1000;
    public int railTableTicketExpireTimeout = 1 * 24 * 60 * 60 * 1000;

    private void Awake()
    {
        // The instance that wakes last becomes kpokerModel.
        kpokerModel = this;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
