/*
 * Shows one system-wide message panel whose rich text can turn HTML-style span links into
 * clickable TextMeshPro links and can count down to auto-close. SetAlertMsg opens or closes the
 * panel and arms the timer. Each frame, Update rewrites the countdown text, then fires the
 * one-shot callback and closes the panel when the timer runs out. OnPointerClick opens the URL of
 * a clicked link. The bomb-pot alert builds its text and hands a JSON message to GamesApiSys
 * instead of showing it here.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CommonUiSystemWidePopup : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Set in Awake, so callers can reach the panel only after that has run.
    /// </summary>
    public static CommonUiSystemWidePopup systemWidePopup;

    public RectTransform systemWideMsgPanel;

    [SerializeField] TextMeshProUGUI popupText;

    /// <summary>
    /// Seconds left on the countdown; zero means no timer is running.
    /// </summary>
    private float alertTime = 0f;
    private bool isKeepMsg;
    private string alertMsg = "";
    /// <summary>
    /// Copy of the shown text with %1 still in it, rewritten with the remaining time each frame;
    /// set only for timed messages.
    /// </summary>
    private string alertMessageForTime = "";

    public delegate void CallbackTimerFinished();
    private CallbackTimerFinished timerFinishedCallback;

    private void Awake()
    {
        systemWidePopup = this;
    }

    /// <summary>
    /// Worked case: SetAlertMsg(true, msg, 7) counts alertTime down by frame time. About seven
    /// seconds later it goes below zero, the callback runs once, and then SetAlertMsg(false) resets
    /// the timer to zero so this block does not run again.
    /// </summary>
    void Update()
    {
        if ( alertTime > 0 )
        {
            if ( alertMessageForTime != "" )
            {
                if ( alertTime > 0 )
                {
                    JSONObject rtnTime = Format.ConvertSSToMMSS( alertTime );
                    string strTime     = alertMessageForTime.Replace( "%1", Format.TimeToString( rtnTime ) );
                    SetText( strTime );
                }
                else
                {
                    SetAlertMsg( false );
                }
            }
            alertTime -= Time.deltaTime;
        }

        if ( alertTime < 0 )
        {
            if ( timerFinishedCallback != null )
            {
                timerFinishedCallback();
                timerFinishedCallback = null;
            }
            SetAlertMsg( false );
        }
    }

    /// <summary>
    /// Acts only when the press landed on the text itself. The link ID under the mouse is opened as
    /// a URL, and an empty ID (a span with no URL) is ignored. Any exception here is swallowed.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        try
        {
            if (systemWidePopup.gameObject.activeSelf && eventData.rawPointerPress == popupText.gameObject)
            {
                int linkIndex = TMP_TextUtilities.FindIntersectingLink(popupText, Input.mousePosition, null);
                if (linkIndex != -1)
                {
                    TMP_LinkInfo linkInfo = popupText.textInfo.linkInfo[linkIndex];

                    var url = linkInfo.GetLinkID();

                    if (url.Length > 0)
                    {
                        Application.OpenURL(url);
                    }
                }
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Clears the keep flag on every call. A null callback keeps any callback stored earlier.
    /// Opening needs both isOn and a non-empty msg; otherwise the panel hides and the text, timer
    /// and callback are all cleared.
    /// </summary>
    public void SetAlertMsg(bool isOn, string msg = "", int time = 0, string mlKey = "", CallbackTimerFinished callback = null)
    {
        isKeepMsg = false;

        if (callback != null) timerFinishedCallback = callback;

        if ( isOn && !String.IsNullOrEmpty(msg) )
        {
            systemWideMsgPanel.gameObject.SetActive(true);

            alertTime = time;
            SetText(MigrateMsg(msg));

            if (time > 0)
            {
                // alertMsg holds the already-converted text, so the countdown template keeps the
                // link tags.
                alertMessageForTime = alertMsg;
            }
        }
        else
        {
            systemWideMsgPanel.gameObject.SetActive(false);
            SetText("");
            alertTime = 0f;
            timerFinishedCallback = null;

        }
    }

    string MigrateMsg(string msg)
    {
        msg = msg.Replace("\"", "");
        string spanPattern = @"(<span\s)[a-zA-Z0-9-_\.\/\?=&\""\s\:]+[>$]";
        string urlPattern = @"(https?:\/\/|www\.)[a-zA-Z0-9-_\.\/\?=&]+";
        RegexOptions spanOptions = RegexOptions.Multiline;

        List<string> spanLst = new List<string>();
        List<string> urlLst = new List<string>();
        foreach (Match spanMatch in Regex.Matches(msg, spanPattern, spanOptions))
        {
            spanLst.Add(spanMatch.Value);
            string linkHeader = "<link=\"%1\">";
            Match urlMatch = Regex.Match(spanMatch.Value, urlPattern);
            urlLst.Add(linkHeader.Replace("%1", urlMatch.Success ? urlMatch.Value : ""));
        }

        for ( int i = 0; i< spanLst.Count; i++ ) 
        {
            msg = msg.Replace(spanLst[i], urlLst[i] + "<color=#00B3ED><u>");
            // Replaces every closing tag, but only when at least one opening span matched.
            msg = msg.Replace("</span>", "</u></color></link>");
        }

        // Turns the two-character sequence backslash-n into a TextMeshPro line break.
        msg = msg.Replace("\\n", "<br>");

        return msg;
    }

    public void waitingMessageForBlitz(int channel, bool isOn, bool isLessThanFullMessage = false)
    {
        // Shows the waiting text at once with no countdown. The other branch leaves the timed
        // message to the table's game model.
        if (isLessThanFullMessage)
        {
            Kpoker.kpoker.gView[channel].GetComponent<gameModel>().clearWaitingMessageTimer();
            SetAlertMsg(false);

            if (isOn)
            {
                SetAlertMsg(true, Format.ToString(Global.global.langCommonMessage["GC-waiting-for-blitz"]));
            }
            else
            {
                SetAlertMsg(false);
            }
        }
        else
        {
            if (isOn)
            {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().clearWaitingMessageTimer();
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().waitingMessageTimer(channel);
            }
            else
            {
                Kpoker.kpoker.gView[channel].GetComponent<gameModel>().clearWaitingMessageTimer();
                SetAlertMsg(false);
            }
        }
    }

    /// <summary>
    /// Example: promotionHour 2 with a UTC offset of -5 gives -3 % 24 = -3, which becomes 21 and
    /// shows as "9 PM". Only whole hours of the offset are used.
    /// </summary>
    public void showBombPotPromotionAlert(int channel, int promotionHour, int countPerHour, int multiplier)
    {
        string alertText = Format.ToString(Global.global.langCommonMessage["GC-bomb-pot-start-alert"]);
        int utcOffset;
        utcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours;
        int localHour = (promotionHour + utcOffset) % 24;
        String currentTime = null;

        if (localHour < 0)
            localHour = 24 + localHour;

        if (localHour == 12)
        {
            currentTime = "12 PM";
        }
        else if (localHour == 0)
        {
            currentTime = "12 AM";
        }
        else if (localHour > 12)
        {
            currentTime = (localHour - 12).ToString() + " PM";
        }
        else
        {
            currentTime = localHour.ToString() + "AM";
        }

        string smallBets = null;
        // Non-fixed limits show the multiplier in big blinds; fixed limit shows only the
        // small-bets label.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType != "fixed")
        {
            smallBets = multiplier.ToString() + " " + Format.ToString(Global.global.langGameView["buy"]["big-blinds"]).ToLower();
		}
        else
        {
            smallBets = Format.ToString(Global.global.langGameView["buy"]["small-bets"]);
        }

        string bombPotHoursInfoURL = Format.ToString(Global.global.websiteConfig["siteUrl"]["desktopWebsite"]["bombPotHoursInfo"]);

        // %1 and %2 wrap the linked words of the localized text; %3 to %5 take the time, count and
        // bet size.
        alertText = alertText.Replace("%1", "<color=#00B3ED><link=\""+ bombPotHoursInfoURL + "\"><u>");
        alertText = alertText.Replace("%2", "</u></link></color>");
        alertText = alertText.Replace("%3", currentTime);
        alertText = alertText.Replace("%4", countPerHour.ToString());
        alertText = alertText.Replace("%5", smallBets);

        JSONObject jsonData = new JSONObject();
        JSONObject contentData = new JSONObject();
        JSONObject displayTypeArray = new JSONObject(JSONObject.Type.ARRAY);
        displayTypeArray.Add( "GameClient" );

        contentData.AddField("text", alertText);
        jsonData.AddField("content", contentData);
        jsonData.AddField("displayTypes", displayTypeArray);
        jsonData.AddField("duration", 7);
        jsonData.AddField("title", "");

        GamesApiSys.gamesApiSys.ReceiveMessage_SystemWideMessage(channel, jsonData);
    }

    public void closePopUpIgnoreCallback()
    {
        SetAlertMsg(false);
    }

    /// <summary>
    /// alertMsg is kept so SetAlertMsg can save the converted text as the countdown template.
    /// </summary>
    void SetText(string msg)
    {
        alertMsg = msg;
        popupText.text = msg;
        popupText.richText = false;
        popupText.richText = true;
    }

    /// <summary>
    /// Only read back through the getter; any later SetAlertMsg call clears it.
    /// </summary>
    public void setKeepMsgUntilTimeWait()
    {
        isKeepMsg = true;
    }

    public bool getKeepMsgUntilTimeWait()
    {
        return isKeepMsg;
    }

    public bool isOpened()
    {
        return systemWideMsgPanel.gameObject.activeSelf;
    }

    /// <summary>
    /// With the timer at zero, Update neither counts down nor fires the callback, and the panel
    /// stays as it is.
    /// </summary>
    public void stopTimersAndAnimations()
    {
        alertTime = 0f;
    }
}
