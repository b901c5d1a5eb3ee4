using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using static lib_pokerrule;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class CommonUiBubblePopup : MonoBehaviour, IPointerClickHandler {
    /// <summary>
    /// Awake sets this to the instance that woke last, and OnPointerClick checks that instance's
    /// active state.
    /// </summary>
    public static CommonUiBubblePopup bubblePopup;

    private string alertMsg = "";
    /// <summary>
    /// Seconds left before auto-close. Zero means no countdown is running.
    /// </summary>
    private float alertTime;
    public RectTransform bubblePopupPanel;
    [SerializeField] private TextMeshProUGUI popupText;

    private void Awake() {
        bubblePopup = this;
    }

    private void Update() {
        if (alertTime > 0)
            alertTime -= Time.deltaTime;

        // Only a value pushed below zero closes the bubble. With time 3 it shrinks by each frame's
        // delta until it passes zero, then ClosePopup resets it to 0. A time of 0 stays open until
        // closed by hand.
        if (alertTime < 0) ClosePopup();
    }

    public void OnPointerClick(PointerEventData eventData) {
        try {
            // Ignores the click when the bubble is hidden or the press landed on something other
            // than the text object.
            if (!bubblePopup.gameObject.activeSelf || eventData.rawPointerPress != popupText.gameObject) return;

            var linkIndex = TMP_TextUtilities.FindIntersectingLink(popupText, Input.mousePosition, null);
            if (linkIndex != -1) {
                var linkInfo = popupText.textInfo.linkInfo[linkIndex];

                if (linkInfo.GetLinkID().Length > 0) {
                    if (linkInfo.GetLinkID().Contains("GOTOLOBBY/")) {
                        // The id has the form built by MigrateMsg, with G and P keys after the
                        // prefix.
                        var game_arrStr = linkInfo.GetLinkID().Replace("GOTOLOBBY/", "");
                        var gameNumber = Format.ParsingData("G", game_arrStr);
                        var playType = Format.ParsingData("P", game_arrStr);

                        // If the value is not a number, int.Parse throws and the catch below
                        // silently drops the whole click.
                        Global.global.selectedBigLobbyGameNumber = int.Parse(gameNumber);
                        Global.global.selectedBigLobbyTournamentType = playType;
                        Global.global.targetIntroView = LobbyMenu.BigLobby;
                        SceneManager.LoadScene("IntroScene");
                        // On a cash table that is not rush poker, the current game and table
                        // numbers are recorded in Global.
                        if (pokerrule.isCashGame(Kpoker.kpoker.gameChannel) &&
                            !pokerrule.isRushPoker(Kpoker.kpoker.gameChannel)) {
                            Global.global.isSystemWideInCashGame = true;
                            Global.global.gameNumber = Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel]
                                .GetComponent<gameModel>().gameNumber;
                            Global.global.tableNumber = Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel]
                                .GetComponent<gameModel>().tableNumber;
                            Global.global.playType = "Cash";
                            Global.global.entryIndexes = null;
                        }
                    }
                    else {
                        var url = linkInfo.GetLinkID();
                        // Any other id opens only when it looks like a web address.
                        if (IsWebAddress(url))
                            Application.OpenURL(url);
                    }
                }
            }
        }
        catch (Exception) {
        }
    }

    /// <summary>
    /// Shows msg for time seconds when isOn is true and msg is non-empty. Any other call hides the
    /// panel and clears the text and countdown. mlKey is not read.
    /// </summary>
    public void SetAlertMsg(bool isOn, string msg = "", int time = 0, string mlKey = "") {
        if (isOn && !string.IsNullOrEmpty(msg)) {
            bubblePopupPanel.gameObject.SetActive(true);
            alertTime = time;
            alertMsg = MigrateMsg(msg);
            popupText.text = alertMsg;

            popupText.richText = false;
            popupText.richText = true;
        }
        else {
            bubblePopupPanel.gameObject.SetActive(false);
            alertMsg = "";
            popupText.text = alertMsg;
            alertTime = 0;
        }
    }

    public void ClosePopup() {
        SetAlertMsg(false);
    }

    public void stopTimersAndAnimations() {
        alertTime = 0;
    }

    private static bool IsWebAddress(string url) {
        if (url.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
            return url.IndexOf(':') < 0;

        return Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
               (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }

    private string MigrateMsg(string msg) {
        // Quotes are stripped first, so span attributes reach the regexes unquoted.
        msg = msg.Replace("\"", "");

        var span_tagRegex = "(<span\\s)[a-zA-Z0-9-_\\.\\/\\?=&\\\"\\s\\:]+[>$]";
        var link_tagRegex = "(https?:\\/\\/|www\\.)[a-zA-Z0-9-_\\.\\/\\?=&]+";
        var options = RegexOptions.Multiline;
        var playTypeQ = new Queue<string>();
        var gameNumberQ = new Queue<string>();

        var spanTagList = new List<string>();
        var linkTagList = new List<string>();

        // Each span with playType queues two parsed values. Every other span adds exactly one
        // linkTagList entry, so the order of plain spans matches that list.
        foreach (Match m in Regex.Matches(msg, span_tagRegex, options)) {
            spanTagList.Add(m.Value);

            if (m.Value.Contains("playType")) {
                playTypeQ.Enqueue(Format.ParsingData("name", m.Value));
                gameNumberQ.Enqueue(Format.ParsingData("playType", m.Value));
            }
            else {
                var linkFormat = "<link=\"%1\">";
                var n = Regex.Match(m.Value, link_tagRegex);
                linkTagList.Add(n.Success ? linkFormat.Replace("%1", n.Value) : "");
            }
        }

        var linkTagIndex = 0;
        for (var i = 0; i < spanTagList.Count; i++)
            if (spanTagList[i].Contains("playType")) {
                var format = "<link=GOTOLOBBY/ G=%1 P=%2 >";
                format = format.Replace("%1", playTypeQ.Dequeue());
                format = format.Replace("%2", gameNumberQ.Dequeue());
                msg = msg.Replace(spanTagList[i], format + "<color=#00B3ED><u>");
                // This replaces every closing span in the message at once, not only the one
                // belonging to this span.
                msg = msg.Replace("</span>", "</u></color>");
            }
            else {
                // Each plain span has exactly one entry: a link to the first URL it held, or an
                // empty string when it held none.
                msg = msg.Replace(spanTagList[i], linkTagList[linkTagIndex++] + "<color=#00B3ED><u>");
                msg = msg.Replace("</span>", "</u></color>");
            }

        // Literal backslash-n pairs in the text become line breaks.
        msg = msg.Replace("\\n", "<br>");
        return msg;
    }
}
