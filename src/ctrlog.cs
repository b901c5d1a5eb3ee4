/*
 * Sends a client error report for a game channel to LogController. Each report carries a category
 * taken from the channel's tournament and game models, a UTC ISO 8601 timestamp, and the game,
 * table and hand numbers. Awake publishes the instance as CtrLog.ctr, which GamesApi uses.
 */
using UnityEngine;

public class CtrLog : MonoBehaviour
{
    public static CtrLog ctr;

    void Awake()
    {
        ctr = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    // 클라이언트 로그 api 수정
    public void requestErrorLogToServer(int channel, int errorCode, string description)
    {
        // A negative channel or a missing view returns without logging.
        if(channel < 0 || Kpoker.kpoker.gView[channel] == null)
        {
            return;
        }

        string category_ = "";
        // The order matters: the jackpot and blitz satellite flags are checked before the category
        // string, so a rush table flagged as a satellite is logged as Cyclone, not Blitz. Any
        // category not matched here becomes Cash.
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot)
        {
            // 잭팟
            category_ = "Jackpots";
        }
        else if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite)
        {
            // 블리츠 사이클론
            category_ = "Cyclone";
        }
        else if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "sit-and-go")
        {
            // SnG
            category_ = "SnG";
        }
        else if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "scheduled")
        {
            // Schedule
            category_ = "Scheduled";
        }
        else if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "rush" && !Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite)
        {
            // Blitz
            category_ = "Blitz";
        }
        // 캐쉬게임
        else
        {
            // Cash
            category_ = "Cash";
        }

        // UTC
        string timeStamp = DateFormat.getUTCDateISO8601String();

        LogController.logCtr.requestErrorLogToServer(timeStamp, category_, Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber, Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableNumber, Kpoker.kpoker.gView[channel].GetComponent<gameModel>().handNumber, errorCode, description);
    }
}
