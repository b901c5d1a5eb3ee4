/*
 * Runs a jackpot registration popup that slides in with the player's balances and lets them pick
 * one to four tables. It shows what the chosen entries cost, split across tournament tickets,
 * tournament dollars and cash. showJackpotRegiPopup stores the payload values, builds the price
 * text and starts a slide that Update drives each frame; closing slides it back and deactivates
 * the panel when it arrives. Changing the table count asks JackpotsController for new per-method
 * counts through a promise and then rebuilds the text. updateTransform and updateLabel are chained
 * on updateDelegate in Start, so both views refresh together after every rebuild.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using ElRaccoone.Promises;

public class CommonUiJackpotRegisterPopup : MonoBehaviour, IPointerClickHandler
{
  /// <summary>
  /// Assigned in Awake, so it refers to the most recently awakened instance.
  /// </summary>
  public static CommonUiJackpotRegisterPopup jackpotRegisterPopup;
  
  public RectTransform jackpots;
  public RectTransform jackpotRegisterPopupPanel;
  public RectTransform registerPopupBg;
  public TextMeshProUGUI titleText;
  public TextMeshProUGUI balanceLabel;
  public TextMeshProUGUI realMoneyLabel;
  public TextMeshProUGUI realMoneyValue;
  public TextMeshProUGUI tournamentBucksLabel;
  public TextMeshProUGUI tournamentBucksValue;
  public TextMeshProUGUI tournamentTicketsLabel;
  public TextMeshProUGUI tournamentTicketsValue;

  public TextMeshProUGUI myJackpotsLabel;
  public TextMeshProUGUI registeredLabel;
  public TextMeshProUGUI playingLabel;

  public Text numberOfTableLabel;
  public Text tableEntryValue;

  /// <summary>
  /// amountValueTransform shows the combined price line. The next two transforms replace it when a
  /// single ticket pays for the entry.
  /// </summary>
  public RectTransform amountValueTransform;
  public RectTransform amountValueWithTTTransform;
  public RectTransform ttValueTransform;

  public Button registerBtn;
  public TextMeshProUGUI registerBtnLabel;

  private string ticketDisplayName = "";
  private string txtToRegi = "";
  private string availableTicketCnt = "";

  private bool isUpdated = false;

  /// <summary>
  /// Start records the starting position as closed and the same point with y negated as open, so
  /// the slide mirrors across y = 0.
  /// </summary>
  private Vector2 openedPosition;
  private Vector2 closedPosition;
  private float openTime;
  private bool isMoving;
  private bool isOpened;

  private string cashGameBalanceText;
  private string cashGameBucksText;

  /// <summary>
  /// Selected table count, stored as text and parsed on each change. onClickEntryBtn keeps it
  /// between 1 and MAX_ENTRY_NUMBER, and a close resets it to "1".
  /// </summary>
  private string gameEntryOption = "1";
  private int entryJoinCnt;
  /// <summary>
  /// These three counts say how many entries each payment method covers. They are set from the
  /// payload or the recalculation and zeroed on close.
  /// </summary>
  private int cashEntryJoinCnt;
  private int tdEntryJoinCnt;
  private int ttEntryJoinCnt;

  private int registeredCnt;
  private int runningCnt;

  public delegate void CallbackOpenJackpotRegisterPopup(JSONObject obj);
  public delegate void UpdateDelegate();

  private JSONObject selectedBuyInItem;

  private const int MAX_ENTRY_NUMBER = 4;

  private CallbackOpenJackpotRegisterPopup jackpotRegisterPopupCallback;
  private UpdateDelegate updateDelegate;

  void Awake()
  {
    jackpotRegisterPopup = this;
  }

  void Start()
  {
    closedPosition = (Vector2)registerPopupBg.transform.position;
    openedPosition = new Vector2(registerPopupBg.transform.position.x, registerPopupBg.transform.position.y * -1f);
    UpdateSkinColor();
    // UpdateView invokes updateDelegate, so Start must have run before the popup is shown.
    updateDelegate += updateTransform;
    updateDelegate += updateLabel;
  }

  void Update()
  {
    if (isMoving)
    {
      // Step of 220 units per frame at 60 frames per second, scaled by frame time so the slide
      // speed does not depend on frame rate.
      float n = 220f * Time.deltaTime * 60f;
      if (isOpened)
      {
        registerPopupBg.transform.position = Vector2.MoveTowards(registerPopupBg.transform.position, openedPosition, n);

        // Once within 0.001 of the target, the position is snapped exactly and movement stops.
        if (Vector2.Distance(registerPopupBg.transform.position, openedPosition) < 0.001f)
        {
          isMoving = false;
          registerPopupBg.transform.position = openedPosition;
        }
      }
      else
      {
        registerPopupBg.transform.position = Vector2.MoveTowards(registerPopupBg.transform.position, closedPosition, n);

        if (Vector2.Distance(registerPopupBg.transform.position, closedPosition) < 0.001f)
        {
          isMoving = false;
          registerPopupBg.transform.position = closedPosition;
          // The panel is deactivated only after the closing slide finishes.
          jackpotRegisterPopupPanel.gameObject.SetActive(false);
        }
      }
    }
  }

  public void OnPointerClick(PointerEventData eventData)
  {
    // Only a click that lands on the object named JackpotRegisterPopup closes the popup, and only
    // while the panel is active.
    if (eventData.pointerCurrentRaycast.gameObject.name == "JackpotRegisterPopup" && jackpotRegisterPopupPanel.gameObject.activeSelf)
    {
      onCloseRegisterPopup();
    }
  }
  
  public void showJackpotRegiPopup(JSONObject registerPayload, CallbackOpenJackpotRegisterPopup _callback)
  {
    jackpotRegisterPopupCallback = _callback;
    // Each value is taken only when the payload has it. Missing fields keep earlier values, and
    // the three entry counts stay at the zero set by the last close.
    if (registerPayload.HasField("cashEntryJoinCnt"))
    {
      cashEntryJoinCnt = Format.ToInt(registerPayload["cashEntryJoinCnt"]);
    }
    if (registerPayload.HasField("tdEntryJoinCnt"))
    {
      tdEntryJoinCnt = Format.ToInt(registerPayload["tdEntryJoinCnt"]);
    }
    if (registerPayload.HasField("ttEntryJoinCnt"))
    {
      ttEntryJoinCnt = Format.ToInt(registerPayload["ttEntryJoinCnt"]);
    }
    
    if (registerPayload.HasField("ticketDisplayName"))
    {
      ticketDisplayName = Format.ToString(registerPayload["ticketDisplayName"]);
    }
    if (registerPayload.HasField("selectedBuyInItem"))
    {
      selectedBuyInItem = registerPayload["selectedBuyInItem"];
    }

    if (registerPayload.HasField("cashGameBalanceText"))
    {
      cashGameBalanceText = Format.ToString(registerPayload["cashGameBalanceText"]);
    }
    if (registerPayload.HasField("cashGameBucksText"))
    {
      cashGameBucksText = Format.ToString(registerPayload["cashGameBucksText"]);
    }
    if (registerPayload.HasField("availableTicketCnt"))
    {
      availableTicketCnt = Format.ToString(registerPayload["availableTicketCnt"]); 
      // The localized ticket word is appended. Then the literal text of backslash-r-backslash-n
      // (not real line breaks) is removed.
      availableTicketCnt = availableTicketCnt + " " + Format.ToString(Global.global.langDesktopWebsiteView1["tournament"]["ticket"]);
      availableTicketCnt = availableTicketCnt.Replace("\\r\\n", "");
    }

    if (registerPayload.HasField("registeredCnt"))
    {
      registeredCnt = Format.ToInt(registerPayload["registeredCnt"]);
    }
    if (registerPayload.HasField("runningCnt"))
    {
      runningCnt = Format.ToInt(registerPayload["runningCnt"]);
    }
    
    txtToRegi = _makeBuyInTextToRegi(selectedBuyInItem, cashEntryJoinCnt, tdEntryJoinCnt, ttEntryJoinCnt);
    
    SetLocalizableString();
    UpdateView();

    // Dims the background with semi-transparent white before the panel appears.
    GetComponent<CommonUiLoading>().showDim(true, "#ffffff64");
    
    jackpotRegisterPopupPanel.gameObject.SetActive(true);

    // With isOpened true, Update slides the background toward openedPosition.
    isMoving = true;
    isOpened = true;
  }

  public void onClickRegisterBtn()
  {
    // Closing first resets the entry option and counts. The callback then receives a new empty
    // JSONObject, not the selection.
    onCloseRegisterPopup();
    
    if (jackpotRegisterPopupCallback != null)
    {
      JSONObject obj = new JSONObject();
      jackpotRegisterPopupCallback(obj);
    }
  }

  public void onClickEntryBtn(string action)
  {
    string preEntryNumber = gameEntryOption;
    switch (action)
    {
      case "minus":
        // "minus" at 1 and "plus" at 4 leave the value unchanged, so for example 4 plus stays 4.
        if (int.Parse(gameEntryOption) - 1 > 0)
        {
          gameEntryOption = (int.Parse(gameEntryOption) - 1).ToString();
        }
        break;
      case "plus":
        if (int.Parse(gameEntryOption) + 1 <= MAX_ENTRY_NUMBER)
        {
          gameEntryOption = (int.Parse(gameEntryOption) + 1).ToString();
        }
        break;
    }

    // A recalculation request is sent only when the value actually changed.
    if (preEntryNumber != gameEntryOption)
    {
      UpdateView(true);
    }
  }

  public void UpdateSkinColor()
  {
    // Colours are applied once per instance.
    if (isUpdated == true) return;
    isUpdated = true;

    if (Global.global != null)
    {
      if (Global.global.colorConfig != null)
      {
        // These defaults stay unless the common section supplies mainBg or buttonBg. buyInBtnTxt
        // is replaced whenever the commonUiBuyInPopUp section exists.
        string mainBg = "#102544";
        string buttonBg = "#ff0000";
        string buyInBtnTxt = "ffffff";

        if (Global.global.colorConfig.HasField("common"))
        {
          JSONObject colors = Global.global.colorConfig["common"];
          mainBg = colors.HasField("mainBg") ? Format.ToString(colors["mainBg"]) : mainBg;
          buttonBg = colors.HasField("buttonBg") ? Format.ToString(colors["buttonBg"]) : buttonBg;
        }
        if (Global.global.colorConfig.HasField("commonUiBuyInPopUp"))
        {
          buyInBtnTxt = Format.ToString(Global.global.colorConfig["commonUiBuyInPopUp"]["buyInBtnTxt"]);
        }

        registerPopupBg.GetComponentInChildren<Image>().color = Format.ParseColor32(mainBg);
        registerBtn.GetComponentInChildren<Image>().color = Format.ParseColor32(buttonBg);
        registerBtn.GetComponentInChildren<TextMeshProUGUI>().color = Format.ParseColor32(buyInBtnTxt);
      }
    }
  }

  public void onCloseRegisterPopup()
  {
    // The dim goes away immediately, while the slide-out continues in Update.
    ClearJackpotRegisterPopup();

    isMoving = true;
    isOpened = false;

    GetComponent<CommonUiLoading>().showDim(false);
  }

  private void ClearJackpotRegisterPopup()
  {
    gameEntryOption = "1";
    cashEntryJoinCnt = 0;
    tdEntryJoinCnt = 0;
    ttEntryJoinCnt = 0;
    txtToRegi = "";
  }
  
  private string _makeBuyInTextToRegi(JSONObject buyInItem, int cashEntryJoinCnt, int tdEntryJoinCnt, int ttEntryJoinCnt)
  {
    string cashEntryJoinPriceText = "";
    string tdEntryJoinPriceText = "";
    string ttEntryJoinCntText = "";
    
    long parseOriTotalBuyinPrice = 0;
    
    // The per-entry price is buyIn plus buyInFee, or 0 if any of those fields is missing.
    if (buyInItem.HasField("buyInMethods") && buyInItem["buyInMethods"].HasField("buyIn")
                                           && buyInItem["buyInMethods"].HasField("buyInFee"))
    {
      parseOriTotalBuyinPrice = (Format.ToLong(buyInItem["buyInMethods"]["buyIn"]) + Format.ToLong(buyInItem["buyInMethods"]["buyInFee"]));
    }
    
    if (cashEntryJoinCnt > 0)
    {
      // With buyIn 1000, fee 100 and cashEntryJoinCnt 2, the amount 2200 is formatted. The
      // real-money flag is set when buyInToPayout is RealToReal.
      cashEntryJoinPriceText = Format.CentLongFlexFormatWithCent(parseOriTotalBuyinPrice * cashEntryJoinCnt, (buyInItem.HasField("buyInToPayout") && Format.ToString(buyInItem["buyInToPayout"]) == "RealToReal"));
    }
    if (tdEntryJoinCnt > 0)
    {
      tdEntryJoinPriceText = Format.CentToTournamentDollorCurrencyFlexed(parseOriTotalBuyinPrice * tdEntryJoinCnt);
    }
    if (ttEntryJoinCnt > 0)
    {
      // The shorter "Tickets" label is used when tickets are combined with another method;
      // otherwise the longer tournament-ticket label is used.
      if (cashEntryJoinCnt > 0 || tdEntryJoinCnt > 0)
      {
        ttEntryJoinCntText = ttEntryJoinCnt.ToString() + " " + Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Tickets"]);
      }
      else
      {
        ttEntryJoinCntText = ttEntryJoinCnt.ToString() + " " + Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["TournamentTicket(s)"]);
      }
    }
    
    // Parts are joined in the order tickets, tournament dollars, cash. A " + " is added between
    // tickets and dollars, or between dollars and cash, only when both sides are non-empty; for
    // example, 1 ticket plus dollars gives "1 Tickets + <dollar amount>".
    return ttEntryJoinCntText
           + ((ttEntryJoinCntText != "" && tdEntryJoinPriceText != "") ? " + " : "")
           + tdEntryJoinPriceText
           + ((tdEntryJoinPriceText != "" && cashEntryJoinPriceText != "") ? " + " : "")
           + cashEntryJoinPriceText;
  }

  private void SetLocalizableString()
  {
    balanceLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["cashier"]["Balance"]);
    realMoneyLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["jackpot"]["cash-balance"]);
    tournamentBucksLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["jackpot"]["tony-balance"]);
    tournamentTicketsLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["TournamentTickets"]);

    myJackpotsLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["jackpot"]["MyJackpots"]);

    // The table-count label and button label are shown in upper case.
    numberOfTableLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["buyin-popup"]["number-of-tables"]).ToUpper();
    registerBtnLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["jackpots"]["btn-jackpot-register"]).ToUpper();
  }

  private void UpdateView(bool haveToRecalculate = false)
  {
    tableEntryValue.text = gameEntryOption;
    if (haveToRecalculate)
    {
      // This path is asynchronous. The entry number updates at once, but the price text and views
      // change only when the promise resolves, and a rejection is ignored, leaving the previous
      // counts and text.
      jackpots.GetComponent<JackpotsController>().ReCalculateTryJoinMethod(int.Parse(gameEntryOption))
          .Then(res =>
          {
            // Fields missing from the response keep their previous counts.
            if (res.HasField("cashEntryJoinCnt"))
            {
              cashEntryJoinCnt = Format.ToInt(res["cashEntryJoinCnt"]);
            }
            if (res.HasField("tdEntryJoinCnt"))
            {
              tdEntryJoinCnt = Format.ToInt(res["tdEntryJoinCnt"]);
            }
            if (res.HasField("ttEntryJoinCnt"))
            {
              ttEntryJoinCnt = Format.ToInt(res["ttEntryJoinCnt"]);
            }
            
            txtToRegi = _makeBuyInTextToRegi(selectedBuyInItem, cashEntryJoinCnt, tdEntryJoinCnt, ttEntryJoinCnt);
            
            updateDelegate();
          })
          .Catch(e => { });
    }
    else
    {
      // Without recalculation, the stored counts are reused and the balance values are refreshed
      // from the texts saved by showJackpotRegiPopup.
      txtToRegi = _makeBuyInTextToRegi(selectedBuyInItem, cashEntryJoinCnt, tdEntryJoinCnt, ttEntryJoinCnt);
      realMoneyValue.text = cashGameBalanceText;
      tournamentBucksValue.text = cashGameBucksText;
      tournamentTicketsValue.text = availableTicketCnt;

      updateDelegate();
    }
  }

  private void updateLabel()
  {
    // If the item has no title text, the previous title stays.
    if (selectedBuyInItem.HasField("title") && selectedBuyInItem["title"].HasField("text"))
    {
      titleText.text = Format.ToString(selectedBuyInItem["title"]["text"]);
    }

    registeredLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["jackpots"]["my-tournament-condition-registered"]) + ": " + registeredCnt.ToString();
    playingLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["jackpots"]["my-tournament-condition-playing"]) + ": " + runningCnt.ToString();
  }

  private void updateTransform()
  {
    // The single-ticket layout applies only when exactly one ticket covers the entry and no cash
    // or dollar entries are used. It shows the price with the ticket display name in parentheses.
    bool isOncePayment = (ttEntryJoinCnt == 1 && cashEntryJoinCnt == 0 && tdEntryJoinCnt == 0);

    amountValueTransform.gameObject.SetActive(!isOncePayment);
    amountValueWithTTTransform.gameObject.SetActive(isOncePayment);
    ttValueTransform.gameObject.SetActive(isOncePayment);

    if (isOncePayment)
    {
      amountValueWithTTTransform.GetComponentInChildren<TextMeshProUGUI>().SetText(txtToRegi);
      ttValueTransform.GetComponentInChildren<TextMeshProUGUI>().SetText("(" + ticketDisplayName + ")");
    }
    else
    {
      amountValueTransform.GetComponentInChildren<TextMeshProUGUI>().SetText(txtToRegi);
    }
  }
}
