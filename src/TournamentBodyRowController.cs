/*
 * Fills one row of a tournament lobby list from a JSON record and keeps the row's
 * late-registration countdown ticking. setDataSet writes the title, texts, badge icons, status
 * colour and pot sprite, then calls setTimeBindingLateRegisteredGames(true). That method starts a
 * one-second coroutine, pollingExtraTime, which calls the same method again with false. The loop
 * therefore refreshes the row once a second while the record is Running and Registering. The
 * single pollingObj handle is stopped on each new record, on disable and before each restart, so
 * no more than one loop runs per row; clicking the row passes dataSet to the parent
 * TournamentGamesController.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using TMPro;

public class TournamentBodyRowController : MonoBehaviour
{
    public Button btnFrame;
    public Text title;
    public Text startTime;
    public Text players;
    public Text level;
    public Text buyin;
    public RectTransform ondemandIcon;
    public RectTransform bountyIcon;
    public RectTransform pkoIcon;
    public RectTransform aofIcon;
    public RectTransform ticketIcon;
    public RectTransform newIcon;
    public RectTransform starredIcon;
    public RectTransform freeEntryIcon;
    public RectTransform mysteryBountyIcon;
    public RectTransform statusGroup;
    public Text status;
    public Transform statusTxt;
    public RectTransform statusBg;
    public RectTransform potImg;

    /// <summary>
    /// Maps lowercase hex colour strings taken from the title styles to pot sprites; "000000" and
    /// "ff0000" serve as fallback keys.
    /// </summary>
    public StringSpriteDictionary listBarIconDictionary;

    /// <summary>
    /// The current tournament record; the per-second tick also writes a fresh displayStartTime into
    /// it.
    /// </summary>
    public JSONObject dataSet;

    /// <summary>
    /// Handle of the running one-second coroutine, or null before the first start.
    /// </summary>
    Coroutine pollingObj;
    public string tournamentType = "scheduled";

    // Start is called before the first frame update
    void Start()
    {
        // Hooked up once here, so later calls to setDataSet reuse the same listener without adding
        // duplicates.
        btnFrame.onClick.AddListener(OnClickRow);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnClickRow()
    {
        // The controller is looked up in the parents on every click; if none exists,
        // GetComponentInParent returns null and this call throws.
        GetComponentInParent<TournamentGamesController>().OnClickRow(dataSet);
    }

    void OnDisable()
    {
        if (pollingObj != null)
        {
            StopCoroutine(pollingObj);
        }
    }

    public void setDataSet(JSONObject _dataSet)
    {
        // Stops the previous record's countdown first so it cannot write stale text over the new
        // record.
        if (pollingObj != null)
        {
            StopCoroutine(pollingObj);
        }

        dataSet = _dataSet;

        // Prefers displayTitle and falls back to the nested title.text.
        string _title = dataSet.HasField("displayTitle") ? Format.ToString(dataSet["displayTitle"]) : Format.ToString(dataSet["title"]["text"]); //title
        title.text = _title;

        // Both branches set colour and style, so a row given a new record never keeps the previous
        // look.
        if (dataSet.HasField("isRegisteredThisGame") && Format.ToBool(dataSet["isRegisteredThisGame"]))
        {
            title.color = Format.ParseColor("#0c9730");
            title.fontStyle = FontStyle.Italic;
        }
        else
        {
            title.color = new Color(0, 0, 0);
            title.fontStyle = FontStyle.Bold;
        }

        startTime.text = dataSet.HasField("displayStartTime") ? Format.ToString(dataSet["displayStartTime"]).ToUpper() : ""; //startTime
        buyin.text = dataSet.HasField("displayBuyIn") ? Format.ToString(dataSet["displayBuyIn"]) : ""; //buyin
        players.text = dataSet.HasField("displayEnrolled") ? Format.ToString(dataSet["displayEnrolled"]) : ""; //players
        level.text = dataSet.HasField("level") ? "Level:" + Format.ToString(dataSet["level"]) : "Level:N/A"; //blind

        bool isBounty = dataSet.HasField("isBounty") && Format.ToBool(dataSet["isBounty"]);
        bool isPko = dataSet.HasField("isPko") && Format.ToBool(dataSet["isPko"]);
        bool isOwnedTicket = dataSet.HasField("isOwnedTicket") && Format.ToBool(dataSet["isOwnedTicket"]);
        bool isMysteryBounty = dataSet.HasField("isRandomBounty") && Format.ToBool(dataSet["isRandomBounty"]);

        // statusGroup is only ever switched on here, never off, so a cyclone record leaves it in
        // whatever state it already had.
        if (!dataSet.HasField("isCyclone") || Format.ToBool(dataSet["isCyclone"]) == false)
        { //status
            statusGroup.gameObject.SetActive(true);
        }
        ondemandIcon.gameObject.SetActive(dataSet.HasField("isOndemand") && Format.ToBool(dataSet["isOndemand"]));
        // PKO outranks plain bounty: with both isBounty and isPko true, only the PKO icon shows.
        bountyIcon.gameObject.SetActive((!isPko && isBounty));
        pkoIcon.gameObject.SetActive(isPko);
        mysteryBountyIcon.gameObject.SetActive(isMysteryBounty);
        // AOF shows only on an exact match of this betLimitType string.
        aofIcon.gameObject.SetActive(dataSet.HasField("betLimitType") && Format.ToString(dataSet["betLimitType"]) == "All-in or Fold Limit");
        ticketIcon.gameObject.SetActive(isOwnedTicket);

        if (dataSet.HasField("attributes"))
        {
            JSONObject attributes = dataSet["attributes"];

            // attributes may arrive as a JSON string rather than an object; in that case it is
            // reparsed before any field is read.
            if (!attributes.IsObject && attributes.IsString)
            {
                attributes = Format.ToJSONObject(dataSet.GetField("attributes").ToString());
            }

            // Only the first displayGroup entry picks the badge. Unknown group names, or a record
            // without attributes, leave the three badges as they were. Any exception, including a
            // date parse failure in _checkTitleScheduleTime, is swallowed here.
            if (attributes.HasField("displayGroup") && attributes["displayGroup"].Count > 0)
            {
                try
                {
                    bool isShow = _checkTitleScheduleTime(dataSet, attributes);

                    if ((attributes["displayGroup"][0]) != null)
                    {
                        if (Format.ToString(attributes["displayGroup"][0]) == "LobbyNew")
                        {
                            newIcon.gameObject.SetActive(isShow);
                            starredIcon.gameObject.SetActive(false);
                            freeEntryIcon.gameObject.SetActive(false);
                        }
                        else if (Format.ToString(attributes["displayGroup"][0]) == "LobbyStarred")
                        {
                            starredIcon.gameObject.SetActive(isShow);
                            newIcon.gameObject.SetActive(false);
                            freeEntryIcon.gameObject.SetActive(false);
                        }
                        else if (Format.ToString(attributes["displayGroup"][0]) == "LobbyFreeEntry")
                        {
                            freeEntryIcon.gameObject.SetActive(isShow);
                            starredIcon.gameObject.SetActive(false);
                            newIcon.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        starredIcon.gameObject.SetActive(false);
                        newIcon.gameObject.SetActive(false);
                        freeEntryIcon.gameObject.SetActive(false);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        // Display Status / Marching Lanters
        string displayMlState = dataSet.HasField("displayMlState") ? Format.ToString(dataSet["displayMlState"]).ToUpper() : "";
        // The status text starts as the uppercased displayMlState; while late registration runs,
        // the tick below overwrites it.
        statusTxt.GetComponent<TextMeshProUGUI>().SetText(displayMlState);
        string state = Format.ToString(dataSet["displayState"]);
        string runningState = dataSet.HasField("runningState") ? Format.ToString(dataSet["runningState"]) : null;
        // Checks run in a fixed order, so runningState wins over displayState. For example,
        // displayState "Running" with runningState "Paused" gets green (4,173,0), not the running
        // blue.
        if (runningState != null && runningState == "Paused")
        {
            statusBg.GetComponent<Image>().color = new Color32(4, 173, 0, 255);
        }
        else if (runningState != null && runningState == "Suspended")
        {
            statusBg.GetComponent<Image>().color = new Color32(194, 0, 0, 255);
        }
        else if (Format.ToBool(dataSet["isCyclone"]) || state == "Registering")
        {
            // Cyclone records take the registering green whatever their displayState says.
            statusBg.GetComponent<Image>().color = new Color32(12, 151, 48, 255);
        }
        else if (state == "Running")
        {
            statusBg.GetComponent<Image>().color = new Color32(60, 101, 255, 255);
        }
        else if (state == "Late Reg")
        {
            statusBg.GetComponent<Image>().color = new Color32(200, 0, 0, 255);
        }
        else if (state == "Announced")
        {
            statusBg.GetComponent<Image>().color = new Color32(116, 116, 116, 255);
        }
        else if (state == "Finished" || state == "Cancelled")
        {
            statusBg.GetComponent<Image>().color = new Color32(145, 145, 145, 255);
        }
        else
        {
            // Any state not listed above gets a white background.
            statusBg.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        }

        if (_dataSet.HasField("title") && _dataSet["title"].HasField("styles"))
        {
            // Captures the text between "color:#" and the next semicolon. For example,
            // "color:#C60000;" gives "C60000", which is lowercased to "c60000". With no match, the
            // result is an empty string.
            Regex regs = new Regex("(?<=color:#)(.*?)(?=;)", RegexOptions.IgnoreCase);
            string content = Format.ToString(_dataSet["title"]["styles"]);
            string colorString = regs.Match(content).ToString().ToLower();

            Sprite _sprite;
            if (listBarIconDictionary.TryGetValue(colorString, out _sprite))
            {
                potImg.GetComponent<Image>().sprite = _sprite;
            }
            else
            {
                // After a failed lookup, "c60000" is retried as "ff0000" and every other colour as
                // "000000". If that key is also absent, TryGetValue leaves the sprite null.
                if (colorString == "c60000")
                {
                    colorString = "ff0000"; // replace red of new protocol to red of old protocol
                }
                else
                {
                    colorString = "000000";
                }
                listBarIconDictionary.TryGetValue(colorString, out _sprite);
                potImg.GetComponent<Image>().sprite = _sprite;
            }

        }

        // true marks a call made with fresh data rather than from the one-second tick.
        setTimeBindingLateRegisteredGames(true);
    }

    public void setTimeBindingLateRegisteredGames(bool byServerPolling)
    {
        if (byServerPolling == true)
        {
            // The late-registration condition needs lateRegisterableDuration and levelStartedTime
            // to exist, state to be "Running" and registrationState to be "Registering". The same
            // test is repeated below.
            if (dataSet.HasField("lateRegisterableDuration")
                && dataSet.HasField("levelStartedTime")
                && Format.ToString(dataSet["state"]) == "Running"
                && Format.ToString(dataSet["registrationState"]) == "Registering")
            {
                // Shows the server's displayStartTime at once, before the first tick computes its
                // own.
                statusTxt.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(dataSet["displayStartTime"]));
            }
            else
            {
                if (pollingObj != null)
                {
                    StopCoroutine(pollingObj);
                }
            }
        }

        // The next tick is always scheduled first. When the condition fails, that tick is stopped
        // right after, which ends the loop.
        callPollingExtraTime();
        if (dataSet.HasField("lateRegisterableDuration")
        && dataSet.HasField("levelStartedTime")
        && Format.ToString(dataSet["state"]) == "Running"
        && Format.ToString(dataSet["registrationState"]) == "Registering")
        {
            setTimeBindingLateRegisteredGamesPerSec();
        }
        else
        {
            if (pollingObj != null)
            {
                StopCoroutine(pollingObj);
            }
        }

    }

    /// <summary>
    /// Waits one second, then re-enters with false. Together with callPollingExtraTime this forms
    /// the repeating loop.
    /// </summary>
    public IEnumerator pollingExtraTime()
    {
        yield return new WaitForSeconds(1f);
        setTimeBindingLateRegisteredGames(false);
    }

    public void callPollingExtraTime()
    {
        // Stops any earlier coroutine so each row keeps one loop at most.
        if (pollingObj != null)
        {
            StopCoroutine(pollingObj);
        }
        pollingObj = StartCoroutine(pollingExtraTime());
    }

    public void setTimeBindingLateRegisteredGamesPerSec()
    {
        DateFormat.newDateGetTime();
        // Time until lateRegisterableExpiryTime as returned by getDiffSecFromNow, or -1 when the
        // field is missing; getDiffEachMinAndSec splits it into minutes and sec.
        long lateRegisterableExpiryTime = dataSet.HasField("lateRegisterableExpiryTime") ? DateFormat.getDiffSecFromNow(Format.ToString(dataSet["lateRegisterableExpiryTime"])) : -1;
        JSONObject list = DateFormat.getDiffEachMinAndSec(lateRegisterableExpiryTime);
        // Values of 1000 or more add a minutes:seconds part with seconds padded to two digits,
        // e.g. minutes 4 and sec 7 give "(4:07)". Lower values, including -1, show only the level.
        if (lateRegisterableExpiryTime >= 1000)
        {
            dataSet.AddField("displayStartTime", Global.global.langDesktopWebsiteView2["tournament"]["LateReg"]?.ToString() + ":Lvl " + dataSet["level"]?.ToString() + " (" + list["minutes"]?.ToString() + ":" + string.Format("{0:D2}", Format.ToInt(list["sec"])) + ")");
        }
        else
        {
            dataSet.AddField("displayStartTime", Global.global.langDesktopWebsiteView2["tournament"]["LateReg"]?.ToString() + ": Lvl " + dataSet["level"]?.ToString());
        }
        // A paused or suspended game keeps its state text on screen, though displayStartTime in
        // dataSet is still updated each second.
        if (dataSet.HasField("runningState") && (Format.ToString(dataSet["runningState"]) == "Paused" || Format.ToString(dataSet["runningState"]) == "Suspended"))
        {
            string displayMlState = dataSet.HasField("displayMlState") ? Format.ToString(dataSet["displayMlState"]).ToUpper() : "";
            statusTxt.GetComponent<TextMeshProUGUI>().SetText(displayMlState);
        }
        else
        {
            statusTxt.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(dataSet["displayStartTime"]));
        }
    }

    public JSONObject getDataSet()
    {
        return dataSet;
    }

    // If titleWeeks is set to 0 -> show title
    // If titleWeeks is set to more than 0 -> show title for that number of weeks
    public bool _checkTitleScheduleTime(JSONObject dataSet, JSONObject attributes)
    {
        // Defaults to -1 when no titleWeeks is set. With startedTime present, the date compared
        // against becomes the start minus seven days.
        int titleWeeks = -1;
        bool isShow = false;
        if (attributes.HasField("lobbyTitleSchedule") && attributes["lobbyTitleSchedule"].HasField("titleWeeks"))
        {
            titleWeeks = Format.ToInt(attributes["lobbyTitleSchedule"]["titleWeeks"]);

        }
        // titleWeeks 0 shows the badge without any date check.
        if (titleWeeks == 0)
        {
            isShow = true;
        }
        else
        {
            DateTime dateStart, date;
            string tournStartDate;
            // The literal "undefined" counts as missing. For example, titleWeeks 2 shows the badge
            // until 14 days after startedTime. With only startTime, the badge shows until the
            // start; with neither, isShow stays false. A date that DateTime.Parse cannot read
            // throws.
            if (dataSet.HasField("startedTime") && Format.ToString(dataSet["startedTime"]) != "undefined")
            {
                tournStartDate = Format.ToString(dataSet["startedTime"]);
                dateStart = System.DateTime.Parse(tournStartDate);
                date = dateStart.AddDays(titleWeeks * 7);
                isShow = DateTime.Compare(DateTime.Now, date) < 0;
            }
            else if (dataSet.HasField("startTime") && Format.ToString(dataSet["startTime"]) != "undefined")
            {
                tournStartDate = Format.ToString(dataSet["startTime"]);
                isShow = DateTime.Compare(DateTime.Now, System.DateTime.Parse(tournStartDate)) < 0;
            }
        }

        return isShow;
    }
}
