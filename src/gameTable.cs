/*
 * Sends a lobby game item into the game scene. gameStart resets shared state through
 * Global.global.initData, copies gameNumber and related item fields into Global.global, and loads
 * GameScene, trying the Cyclone, SitGo/Scheduled, Zone and plain Cash paths in that order. The
 * remaining helpers classify a displayGroup or buy-in method list by whether Format.indexOf finds
 * given names in it. The instance is published through the static gtable in Awake, which
 * RegisteredGamesController uses for these checks.
 */
using BestHTTP;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class gameTable : MonoBehaviour
{
    /// <summary>
    /// Holds the last instance to run Awake; null before that.
    /// </summary>
    public static gameTable gtable;

    private void Awake()
    {
        gtable = this;
    }

    // Use this for initialization
    private void Start()
    {
    }

    /// <summary>
    /// Every path that loads the scene returns right after, so at most one path runs per call; the
    /// entryIndexes argument is only used by the Cyclone and Zone paths.
    /// </summary>
    public void gameStart(JSONObject item, JSONObject entryIndexes = null)
    {
        if (item.HasField("isCyclone") && Format.ToBool(item["isCyclone"]))
        {
            // When Global.global.isNextPahseAccount() is false a Cyclone item does nothing at all:
            // no state reset and no scene load.
            if (!Global.global.isNextPahseAccount()) return;

            Global.global.initData();

            Global.global.gameNumber = Format.ToInt(item["gameNumber"]);
            Global.global.isRush = true;
            Global.global.playType = "Cyclone";

            if (entryIndexes != null && entryIndexes.Count > 0)
            {
                Global.global.entryIndexes = entryIndexes;
            }

            SceneManager.LoadScene("GameScene");
            return;
        }
        else if (item.HasField("playType"))
        {
            // Items with any other playType fall through to the Zone and Cash checks below.
            if (Format.ToString(item["playType"]) == "SitGo" || Format.ToString(item["playType"]) == "Scheduled")
            {
                Global.global.initData();

                Global.global.gameNumber = Format.ToInt(item["gameNumber"]);
                Global.global.playType = Format.ToString(item["playType"]);

                if (item.HasField("entranceFrom"))
                {
                    Global.global.entranceFrom = Format.ToInt(item["entranceFrom"]);
                }

                // entryIndex prefers the item's own field, then the first element of its
                // entryIndexes; with neither, whatever Global.global.entryIndex holds after
                // initData stays.
                if (item.HasField("entryIndex"))
                {
                    Global.global.entryIndex = Format.ToInt(item["entryIndex"]);
                }
                else if (item.HasField("entryIndexes") && item["entryIndexes"].Count > 0)
                {
                    Global.global.entryIndex = Format.ToInt(item["entryIndexes"][0]);
                }

                // An observed entry also reads tableNumber from the item, without a HasField
                // check.
                if (item.HasField("isObserved") && Format.ToBool(item["isObserved"]))
                {
                    Global.global.isObserved = true;
                    Global.global.tableNumber = Format.ToInt(item["tableNumber"]);
                }

                SceneManager.LoadScene("GameScene");
                return;
            }
        }
        // Same Zone test as isBlitzInstance and isRushInstance, reached only when the item is
        // neither Cyclone nor SitGo/Scheduled.
        if (item.HasField("displayGroup") && Format.indexOf(item["displayGroup"], "Zone") >= 0)
        {
            Global.global.initData();

            Global.global.gameNumber = Format.ToInt(item["gameNumber"]);
            Global.global.isRush = true;
            Global.global.playType = "Cash";
            if (entryIndexes != null && entryIndexes.Count > 0)
            {
                Global.global.entryIndexes = entryIndexes;
            }

            SceneManager.LoadScene("GameScene");
            return;
        }

        // Plain cash path: entryIndexes is set to null rather than copied, so a passed
        // entryIndexes argument has no effect here.
        Global.global.initData();

        Global.global.gameNumber = Format.ToInt(item["gameNumber"]);
        Global.global.playType = "Cash";
        Global.global.entryIndexes = null;
        if (item.HasField("tableNumber"))
        {
            Global.global.tableNumber = Format.ToInt(item["tableNumber"]);
        }

        Global.global.isInvite = item.HasField("isInvite") && Format.ToBool(item["isInvite"]);

        if (Global.global.isInvite)
        {
            // An invite waits for the item's timeout when present, otherwise 10.
            Global.global.inviteWaitTimeout = item.HasField("timeout") ? Format.ToInt(item["timeout"]) : 10;
        }

        SceneManager.LoadScene("GameScene");
    }

    public bool isLotteryInstance(JSONObject displayGroup)
    {
        return Format.indexOf(displayGroup, "Lottery") >= 0;
    }

    public bool isPooledInstance(JSONObject displayGroup)
    {
        return Format.indexOf(displayGroup, "Pooled") >= 0;
    }

    public bool isBlitzInstance(JSONObject displayGroup)
    {
        return Format.indexOf(displayGroup, "Zone") >= 0;
    }

    public bool isSpecialInstance(JSONObject displayGroup)
    {
        return Format.indexOf(displayGroup, "Special") >= 0 || Format.indexOf(displayGroup, "LiveEvent") >= 0;
    }

    public bool isRushInstance(JSONObject displayGroup)
    {
        return Format.indexOf(displayGroup, "Zone") >= 0;
    }

    public bool isSkipLogo(JSONObject displayGroup)
    {
        return Format.indexOf(displayGroup, "TimeBased") >= 0 || Format.indexOf(displayGroup, "MultiDay") >= 0;
    }

    public bool isSupportBuyInMethod(JSONObject methods, string method)
    {
        return Format.indexOf(methods, method) >= 0;
    }

    /// <summary>
    /// True only for a list of exactly two methods that are both ticket kinds, e.g. Bounded Ticket
    /// and Generic Ticket; any third entry makes it false.
    /// </summary>
    public bool isSupportOnlyTicket(JSONObject methods)
    {
        return (methods.Count == 2 && Format.indexOf(methods, "Bounded Ticket") >= 0 && Format.indexOf(methods, "Generic Ticket") >= 0);
    }
}
