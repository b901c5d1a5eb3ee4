/*
 * Asks the player whether to replay a tournament on the channel of the game model above this
 * object. openPopup stops other popups for that channel, reads the countdown from the tournament
 * model, fills the texts through setBuyViewReMatch and starts openTimeCheck. openTimeCheck ticks
 * once a second and answers no when time runs out. Both buttons close the popup before sending the
 * replay confirmation, and closePopup stops whichever countdown step is current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CommonUiOpenSimilarPopup : MonoBehaviour
{
    public static CommonUiOpenSimilarPopup popup;

    public RectTransform openSimilarPopupPanel;
    public RectTransform popupTitle, gameTitleText, rankText;
    public Text questionText;
    public RectTransform remainTimeText;
    public RectTransform yesBtnText;
    public RectTransform noBtnText;
    /// <summary>
    /// True between openPopup and closePopup.
    /// </summary>
    public bool isOpened;

    private long timestamp;
    private int openTime = -1;
    /// <summary>
    /// Holds the latest countdown step; each step starts the next one and overwrites this field, so
    /// stopping it ends the chain.
    /// </summary>
    private Coroutine openSimiarPopupCoroutine;

    private void Awake() {
        popup = this;
    }
    void Start()
    {
    }
    void Update()
    {
    }

    public void openPopup() {
        int channel = GetComponentInParent<gameModel>().channel;
        CtrUiPopup.ctrUiPopup.OnStopBeforePopUp(channel);

        openTime = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().timeout;
        timestamp = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().timestamp;

        isOpened = true;
        setBuyViewReMatch();
        openSimilarPopupPanel.gameObject.SetActive(true);
        // Dims with a coloured overlay given as a hex string, unlike the transparent dim that
        // closePopup restores.
        GetComponent<CommonUiLoading>().showDim(true, "#000000C8");
        // The countdown starts once the panel is shown: with no time left it declines at once and
        // closes it again.
        openSimiarPopupCoroutine = StartCoroutine(openTimeCheck());
    }

    public void setBuyViewReMatch() {
        int channel = GetComponentInParent<gameModel>().channel;
        string gameTitleTextStr = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableTitle + " ";

        var currency = GamesApiTournament.gamesApiTournament.getCurrency(channel, true);

        string buyInTypeStr = "";
        // With no currency, the text is buy-in plus fee. Tournament Dollars and Cash use the
        // currency value, Free leaves the text empty, and any other type is shown as a ticket
        // named by looking up the currency value.
        if (currency == null) {
            buyInTypeStr = Format.CentFixFormatWithCent(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyIn +
            Kpoker.kpoker.gView[GetComponentInParent<gameModel>().channel].GetComponent<tournamentModel>().buyInFee, Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode == "real");
        }
        else if (Format.ToString(currency["type"]) == "Tournament Dollars") {
            buyInTypeStr = Format.CentToTournamentDollorCurrencyFlexed(Format.ToLong(currency["value"]));
        }
        else if (Format.ToString(currency["type"]) == "Cash") {
            buyInTypeStr = Format.CentFixFormatWithCent(Format.ToLong(currency["value"]), Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode == "real");
        }
        else if (Format.ToString(currency["type"]) == "Free") {
            // nothing
        }
        else {
            string ticketName = Format.ToString(Global.global.useableTicketToDetails[Format.ToString(currency["value"])]["name"]["text"]);
            buyInTypeStr = "Ticket(" + ticketName + ")";
        }

        string questionMessage = "";
        // Free gets its own question without a price; otherwise %1 is replaced by the buy-in text.
        if (currency != null && Format.ToString(currency["type"]) == "Free") {
            questionMessage = Format.ToString(Global.global.langGameView["common"]["replay-ask-freeroll"]);
        }
        else if (currency != null || (currency == null && buyInTypeStr != "")) {
            questionMessage = Format.ToString(Global.global.langGameView["common"]["replay-ask"]);
            questionMessage = questionMessage.Replace("%1", buyInTypeStr);
        }
        // Turns the literal backslash sequences in the language text into a real line break.
        questionMessage = questionMessage.Replace("\\r\\n", "\r\n");
        popupTitle.GetComponent<Text>().text = Format.ToString(Global.global.langGameView["common"]["replay-title"]);
        questionText.text = questionMessage;
        yesBtnText.GetComponent<Text>().text = Format.ToString(Global.global.langGameView["common"]["yes-btn"]);
        noBtnText.GetComponent<Text>().text = Format.ToString(Global.global.langGameView["common"]["no-btn"]);

        // Buy-in and fee are appended to the title only when above zero, so a table with a buy-in
        // but no fee shows no plus part.
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyIn > 0) {
            gameTitleTextStr = gameTitleTextStr + " " + Format.CentFixFormatWithCent(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyIn, Kpoker.kpoker.gView[GetComponentInParent<gameModel>().channel].GetComponent<gameModel>().mode == "real");
        }
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInFee > 0) {
            gameTitleTextStr = gameTitleTextStr + " + " + Format.CentFixFormatWithCent(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInFee, Kpoker.kpoker.gView[GetComponentInParent<gameModel>().channel].GetComponent<gameModel>().mode == "real");
        }
        gameTitleText.GetComponent<Text>().text = gameTitleTextStr;
        rankText.GetComponent<Text>().text = Format.ToString(Global.global.langGameView["regame"]["rank"]).Replace("%1", Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().myRank);
        if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeType != null && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeType != "") {
            rankText.GetComponent<Text>().text = rankText.GetComponent<Text>().text + " " + Format.ToString(Global.global.langGameView["regame"]["prize"]) + ":" + Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeType;
        }
    }

    public void closePopup() {
        isOpened = false;
        if (openSimiarPopupCoroutine != null) {
            StopCoroutine(openSimiarPopupCoroutine);
        }
        openSimilarPopupPanel.gameObject.SetActive(false);
        GetComponent<CommonUiLoading>().showDim(false);
    }

    public void OnClickYesButton() {
        int channel = GetComponentInParent<gameModel>().channel;
        closePopup();
        // Yes sends false and No sends true as the second argument; both close the popup first.
        GamesApiTournament.gamesApiTournament.sendMessage_ReplayConfirmation(channel,false);
    }

    public void OnClickNoButton() {
        int channel = GetComponentInParent<gameModel>().channel;
        closePopup();
        GamesApiTournament.gamesApiTournament.sendMessage_ReplayConfirmation(channel,true);
    }

    /// <summary>
    /// 일정시간이 지나 팝업이 닫기기 때문에 <br/>
    /// 특정 이벤트에 의해 강제로 닫아줘야될때는 해당 함수를 호출해 준다.
    /// </summary>
    public void stopTimersAndAnimations() {
        // Stops the countdown only; the panel, dim and isOpened stay as they are until closePopup
        // runs.
        if (openSimiarPopupCoroutine != null) {
            StopCoroutine(openSimiarPopupCoroutine);
        }
    }

    private IEnumerator openTimeCheck() {
        // At or below zero, the popup answers no, which closes it and sends the confirmation.
        if (openTime <= 0) {
            OnClickNoButton();
            yield break;
        }
        // Shows the value before decrementing. A timeout of 3 shows 3, 2 and 1 a second apart,
        // then answers no on the fourth step.
        remainTimeText.GetComponent<Text>().text = Format.ToString(Global.global.langGameView["buy"]["count"]).Replace("%1", (openTime--).ToString());
        yield return new WaitForSeconds(1F);
        openSimiarPopupCoroutine = StartCoroutine(openTimeCheck());
    }
}
