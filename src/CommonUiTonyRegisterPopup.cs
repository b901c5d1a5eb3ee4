/*
 * Drives a tournament registration popup and a re-enter popup, both filled from one JSON payload.
 * showTonyRegiPopup resets state, reads counts and texts from the payload, and builds the buy-in
 * text. It also prepares the re-enter fields, then calls SetLocalizableString and UpdateView,
 * which fill the labels and activate one of the two panels. The register panel slides in and out
 * through Update, driven by isMoving and isOpened; the re-enter panel is simply switched on and
 * off. Button handlers close the popup, then pass a JSONObject to the stored callback, and its
 * btnAction field or isReEnterPossible field tells the caller which choice was made.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class CommonUiTonyRegisterPopup : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Receives the choice made in the popup: an empty object for register, a btnAction field for
    /// navigation, or an isReEnterPossible field for re-enter.
    /// </summary>
    public delegate void CallbackOpenTonyRegisterPopup(JSONObject obj);

    /// <summary>
    /// Assigned in Awake, so it refers to whichever instance ran Awake last.
    /// </summary>
    public static CommonUiTonyRegisterPopup tonyRegisterPopup;

    /// <summary>
    /// Its activeSelf is what getTonyRegisterPopupOpened reports; Update turns it off only once the
    /// closing slide has finished.
    /// </summary>
    public RectTransform tonyRegisterPopupPanel;
    /// <summary>
    /// The moving part of the register popup; its position at Start is taken as the closed
    /// position.
    /// </summary>
    public RectTransform registerPopupBg;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI tableEntriesLabel;
    public TextMeshProUGUI tableEntriesValue;
    public TextMeshProUGUI regiAmountTitle;
    /// <summary>
    /// UpdateView shows either this transform alone, or amountValueWithTTTransform together with
    /// ttValueTransform, depending on whether exactly one ticket is being spent.
    /// </summary>
    public RectTransform amountValueTransform;
    public RectTransform amountValueWithTTTransform;
    public RectTransform ttValueTransform;
    public TextMeshProUGUI realMoneyLabel;
    public TextMeshProUGUI realMoneyValue;
    public TextMeshProUGUI tournamentBucksLabel;
    public TextMeshProUGUI tournamentBucksValue;
    public TextMeshProUGUI tournamentTicketsLabel;
    public TextMeshProUGUI tournamentTicketsValue;
    public TextMeshProUGUI myTournamentsLabel;
    public TextMeshProUGUI registeredLabel;
    public TextMeshProUGUI playingLabel;
    /// <summary>
    /// Single-button layout, used for BigLobby or blitz satellites; twoBtnsTransform is used for a
    /// Lobby popup that is not a blitz satellite.
    /// </summary>
    public RectTransform oneBtnsTransform;
    public RectTransform twoBtnsTransform;
    public Button one_registerBtn;
    public TextMeshProUGUI one_registerBtnLabel;
    public Button two_registerBtn;
    public TextMeshProUGUI two_registerBtnLabel;
    public Button two_goToTourneyBtn;
    public TextMeshProUGUI two_goToTourneyBtnLabel;

    //ReEnter
    public RectTransform reEnterPopupPanel;
    public RectTransform reEnterPopupBg;
    public TextMeshProUGUI reEnterTitleText;
    public Button reEnterCloseBtn;
    public TextMeshProUGUI reEnterDisplayPlaceText;
    public TextMeshProUGUI reEnterDisplayReBuyInText;
    /// <summary>
    /// Shown only when ttEntryJoinCnt is exactly 1, with ticketDisplayName as its text.
    /// </summary>
    public RectTransform reEnterTicketDisplayTransForm;
    public TextMeshProUGUI reEnterConfirmText;
    public TextMeshProUGUI reEnterRemainingText;
    public Button reEnterBtn;
    public Button givupBtn;
    public Button goToTourneyBtn;

    private bool isUpdated = false;
    /// <summary>
    /// Start mirrors the closed position across y = 0 to get this one; for example, a closed y of
    /// -300 gives an opened y of 300 with the same x.
    /// </summary>
    private Vector2 openedPosition;
    private Vector2 closedPosition;
    private float openTime = 0f;
    /// <summary>
    /// While true, Update moves registerPopupBg each frame toward the target that isOpened selects.
    /// </summary>
    private bool isMoving = false;
    private bool isOpened = false;
    private bool isRegisterBtnDisabled = false;
    private bool isReEnterBtnDisabled = false;
    private bool isBlitzSatellite = false;
    private bool isReEnterSpinToGetinOn = false;
    private bool isSuccessRegisterBySpin = false;
    private string ticketDisplayName = "";
    /// <summary>
    /// A value of 0 read from the payload disables the register button and the re-enter button.
    /// </summary>
    private int entryJoinCnt = 0;
    /// <summary>
    /// Built by _makeBuyInTextToRegi; it is shown as the amount and substituted for %1 in the
    /// re-enter text.
    /// </summary>
    private string txtToRegi = "";
    private string extraMemoString = "";
    private string availableTicketCnt = "";
    private string cashGameBalanceText = "";
    private string cashGameBucksText = "";
    /// <summary>
    /// Entry counts for each way of paying; _makeBuyInTextToRegi turns each non-zero count into one
    /// part of the buy-in text.
    /// </summary>
    private int cashEntryJoinCnt = 0;
    private int tdEntryJoinCnt = 0;
    private int ttEntryJoinCnt = 0;
    private int stEntryJoinCnt = 0;
    private int registeredCnt = 0;
    private int runningCnt = 0;
    /// <summary>
    /// Not reset by ClearTonyRegisterPopup, and read without a null check in showTonyRegiPopup, so
    /// every payload is expected to carry it together with a buyInMethods object.
    /// </summary>
    private JSONObject selectedBuyInItem;

    // reEnter var
    private bool isReEnterPossible = false;
    /// <summary>
    /// showTonyRegiPopup adds displayReBuyin, buyinText, txtToRegi and isWatchingVideoForReEnter to
    /// this object through SetField, and UpdateView reads them back.
    /// </summary>
    private JSONObject reEnterInfo = null;
    private JSONObject reEnterOriginInfo = null;

    private CallbackOpenTonyRegisterPopup tonyRegisterPopupCallback;
    /// <summary>
    /// Selects which register button and which button layout apply. Start sets it to Lobby; after
    /// that, only the payload changes it.
    /// </summary>
    private TournamentRegisterPopupType popupType;

    private void Awake()
    {
        tonyRegisterPopup = this;
    }

    // Use this for initialization
    void Start()
    {
        selectedBuyInItem = null;
        closedPosition = registerPopupBg.transform.position;
        openedPosition = new Vector2(registerPopupBg.transform.position.x, registerPopupBg.transform.position.y * -1);
        popupType = TournamentRegisterPopupType.Lobby;
        // UpdateSkinColor runs only once, and popupType is still Lobby at this point, so only the
        // label of two_registerBtn is recoloured here.
        UpdateSkinColor();
    }

    // Update is called once per frame
    void Update()
    {
        if (isMoving)
        {
            // Scales by deltaTime so the speed does not depend on frame rate: at 60 fps each frame
            // moves about 220 units, which is roughly 13200 units per second.
            float step = 220 * Time.deltaTime * 60f;

            if (isOpened)
            {
                registerPopupBg.transform.position = Vector2.MoveTowards(registerPopupBg.transform.position, openedPosition, step);
                // MoveTowards reaches the target exactly, and the snap below also covers any
                // remaining float drift below 0.001.
                if (Vector2.Distance(registerPopupBg.transform.position, openedPosition) < .001f)
                {
                    isMoving = false;
                    registerPopupBg.transform.position = openedPosition;
                }
            }
            else
            {
                registerPopupBg.transform.position = Vector2.MoveTowards(registerPopupBg.transform.position, closedPosition, step);
                if (Vector2.Distance(registerPopupBg.transform.position, closedPosition) < .001f)
                {
                    isMoving = false;
                    registerPopupBg.transform.position = closedPosition;
                    // The panel is switched off only after the slide-out finishes, so the closing
                    // animation stays visible.
                    tonyRegisterPopupPanel.gameObject.SetActive(false);
                }
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only a click whose raycast hits the object named "TonyRegisterPopup" itself closes the
        // popup; clicks on its child controls hit other objects and are ignored.
        if (eventData.pointerCurrentRaycast.gameObject.name == "TonyRegisterPopup")
        {
            if (tonyRegisterPopupPanel.gameObject.activeSelf)
            {
                onCloseRegisterPopup();
            }
        }
    }

    /// <summary>
    /// Entry point that opens the popup. The order matters: reset, read the payload, build
    /// txtToRegi, derive the re-enter texts and the register-button state, then localise and
    /// render. Fields missing from the payload keep their cleared defaults.
    /// </summary>
    public void showTonyRegiPopup(JSONObject registerPayload, CallbackOpenTonyRegisterPopup _callback)
    {
        this.tonyRegisterPopupCallback = _callback;
        // Clears the per-call counts and flags so that values from the last payload do not leak;
        // the callback is assigned first and is not touched by this.
        ClearTonyRegisterPopup();

        if (registerPayload.HasField("popupType"))
        {
            // On a failed parse, TryParse sets popupType to the enum's default value rather than
            // keeping the previous one.
            Enum.TryParse(Format.ToString(registerPayload["popupType"]), out popupType);
        }

        if (registerPayload.HasField("entryJoinCnt"))
        {
            entryJoinCnt = Format.ToInt(registerPayload["entryJoinCnt"]);

            // Which register button is disabled depends on popupType, so popupType has to be
            // parsed before this point.
            if (entryJoinCnt == 0)
            {
                isRegisterBtnDisabled = true;
                if (popupType == TournamentRegisterPopupType.Lobby)
                {
                    two_registerBtn.interactable = !isRegisterBtnDisabled;
                }
                else if (popupType == TournamentRegisterPopupType.BigLobby)
                {
                    one_registerBtn.interactable = !isRegisterBtnDisabled;
                }
                
                isReEnterBtnDisabled = true;
                reEnterBtn.interactable = !isReEnterBtnDisabled;
            }
        }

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

        if (registerPayload.HasField("stEntryJoinCnt"))
        {
            stEntryJoinCnt = Format.ToInt(registerPayload["stEntryJoinCnt"]);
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
            // Appends the localised ticket word to the count, so a count of 3 becomes "3" + " " +
            // that word.
            availableTicketCnt = availableTicketCnt + " " + Format.ToString(Global.@global.langDesktopWebsiteView1["tournament"]["ticket"]);
        }

        if (registerPayload.HasField("registeredCnt"))
        {
            registeredCnt = Format.ToInt(registerPayload["registeredCnt"]);
        }

        if (registerPayload.HasField("runningCnt"))
        {
            runningCnt = Format.ToInt(registerPayload["runningCnt"]);
        }
        if (registerPayload.HasField("isReEnterPossible"))
        {
            isReEnterPossible = Format.ToBool(registerPayload["isReEnterPossible"]);
        }

        if (registerPayload.HasField("isBlitzSatellite"))
        {
            isBlitzSatellite = Format.ToBool(registerPayload["isBlitzSatellite"]);
        }

        // reEnterOriginInfo is read without its own HasField check, so a re-enter payload is
        // expected to carry both objects.
        if (isReEnterPossible && registerPayload.HasField("reEnterInfo"))
        {
            reEnterInfo = registerPayload["reEnterInfo"];
            reEnterOriginInfo = registerPayload["reEnterOriginInfo"];
            reEnterInfo.SetField("isWatchingVideoForReEnter", false);
        }

        // Computed before the re-enter block because that block copies it into buyinText and uses
        // it to replace %1.
        txtToRegi = this._makeBuyInTextToRegi(selectedBuyInItem, cashEntryJoinCnt, tdEntryJoinCnt, ttEntryJoinCnt, stEntryJoinCnt);

        if (reEnterInfo != null && isReEnterPossible && reEnterOriginInfo != null)
        {
            // The buyinText source is picked in priority order: a ticket-only tournament, then
            // ticket entries, then the entries counted by tdEntryJoinCnt, and finally the currency
            // of reEnterOriginInfo.
            if (
                selectedBuyInItem.HasField("buyInMethods")
                && selectedBuyInItem["buyInMethods"].HasField("methods")
                && gameTable.gtable.isSupportOnlyTicket(selectedBuyInItem["buyInMethods"]["methods"])
            )
            {
                // A ticket-only tournament with no ticket entries leaves displayReBuyin unset, and
                // that empty case is skipped by the %1 replacement below.
                if (ttEntryJoinCnt > 0)
                {
                    reEnterInfo.SetField("displayReBuyin",
                        Format.ToString(Global.@global.langCommonMessage["ML-tourney-allow-re-enter-ticket"])
                    );
                }

                reEnterInfo.SetField("buyinText", ticketDisplayName);
            }
            else if (ttEntryJoinCnt > 0)
            {
                reEnterInfo.SetField("displayReBuyin",
                    Format.ToString(Global.@global.langCommonMessage["ML-tourney-allow-re-enter-ticket"])
                );

                reEnterInfo.SetField("buyinText", ticketDisplayName);
            }
            else if (tdEntryJoinCnt > 0)
            {
                reEnterInfo.SetField("displayReBuyin", 
                    Format.ToString(Global.@global.langCommonMessage["ML-tourney-allow-re-enter"])
                );
                
                reEnterInfo.SetField("buyinText", txtToRegi);
            }
            else
            {
                reEnterInfo.SetField("displayReBuyin", 
                    Format.ToString(Global.@global.langCommonMessage["ML-tourney-allow-re-enter"])
                );
                
                reEnterInfo.SetField("buyinText", Format.ToString(reEnterOriginInfo["currency"]));
            }

            // A displayGroup containing "FreeBuy" puts a free re-entry line in front of the chosen
            // text.
            if (selectedBuyInItem.HasField("displayGroup")
                && Format.indexOf(selectedBuyInItem["displayGroup"], "FreeBuy") >= 0)
            {
                reEnterInfo.SetField("displayReBuyin", "Re-enter for free, or<br/>" + Format.ToString(reEnterInfo["displayReBuyin"]));
            }

            // Fills the %1 placeholder with the buy-in text; for example, "Re-enter for %1"
            // together with a txtToRegi of "1 Ticket" gives "Re-enter for 1 Ticket".
            if (Format.ToString(reEnterInfo["displayReBuyin"]) != "")
            {
                reEnterInfo.SetField("displayReBuyin", Format.ToString(reEnterInfo["displayReBuyin"]).Replace("%1", txtToRegi));
            }

            reEnterInfo.SetField("txtToRegi", txtToRegi);
        }

        // A ticket-only tournament with no ticket entries disables the register button for the
        // current popupType and stores the cannot-register message; with at least one ticket
        // entry, the ticket-registration message is stored instead.
        if (selectedBuyInItem.HasField("buyInMethods")
            && selectedBuyInItem["buyInMethods"].HasField("methods") 
            && gameTable.gtable.isSupportOnlyTicket(selectedBuyInItem["buyInMethods"]["methods"])
        )
        {
            if (ttEntryJoinCnt == 0)
            {
                isRegisterBtnDisabled = true;

                if (popupType == TournamentRegisterPopupType.Lobby)
                {
                    two_registerBtn.GetComponent<Button>().interactable = !isRegisterBtnDisabled;
                }
                else if (popupType == TournamentRegisterPopupType.BigLobby)
                {
                    one_registerBtn.GetComponent<Button>().interactable = !isRegisterBtnDisabled;
                }

                extraMemoString = Format.ToString(Global.@global.langDesktopWebsiteView2["jackpots"]["tournament-ticket-cannot-registration"]);
            }
            else if (ttEntryJoinCnt >= 1)
            {
                extraMemoString = Format.ToString(Global.@global.langDesktopWebsiteView2["jackpots"]["tournament-ticket-registration"]);
            }
        }
        else if (ttEntryJoinCnt >= 1)
        {
            extraMemoString = Format.ToString(Global.@global.langDesktopWebsiteView2["jackpots"]["tournament-ticket-registration"]);
        }

        SetLocalizableString();
        UpdateView();

        // The re-enter panel is switched on directly by UpdateView, so only the register panel
        // starts the slide-in.
        if (!isReEnterPossible)
        {
            isMoving = true;
            isOpened = true;
        }
    }

    /// <summary>
    /// The popup closes before the callback runs. The callback field is not cleared on close, so it
    /// is still available afterwards.
    /// </summary>
    public void onClickRegisterBtn()
    {
        onCloseRegisterPopup();

        if (tonyRegisterPopupCallback != null)
        {
            JSONObject jsonObject = new JSONObject();

            tonyRegisterPopupCallback(jsonObject);
        }
    }

    /// <summary>
    /// Reports navigation to the tournament through btnAction = "GoToTourney".
    /// </summary>
    public void onClickGoToTourneyBtn()
    {
        onCloseRegisterPopup();

        if (tonyRegisterPopupCallback != null)
        {
            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField("btnAction", "GoToTourney");

            tonyRegisterPopupCallback(jsonObject);
        }
    }

    /// <summary>
    /// Sends the same GoToTourney action as onClickGoToTourneyBtn, but closes the re-enter panel
    /// instead of the register panel.
    /// </summary>
    public void OnClickGoToTourneyBtnForReEnter()
    {
        OnCloseReEnterPopup();

        if (tonyRegisterPopupCallback != null)
        {
            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField("btnAction", "GoToTourney");

            tonyRegisterPopupCallback(jsonObject);
        }
    }

    /// <summary>
    /// The callback gets an isReEnterPossible field and no btnAction, which is how the caller tells
    /// a re-enter apart from the other actions.
    /// </summary>
    public void OnClickReEnterBtn()
    {
        OnCloseReEnterPopup();

        if (tonyRegisterPopupCallback != null)
        {
            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField("isReEnterPossible", isReEnterPossible);
        
            tonyRegisterPopupCallback(jsonObject);
        }
    }

    /// <summary>
    /// btnAction carries the name of the LobbyMenu.Cashier member.
    /// </summary>
    public void OnClickCashierBtn()
    {
        onCloseRegisterPopup();

        if (tonyRegisterPopupCallback != null)
        {
            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField("btnAction", LobbyMenu.Cashier.ToString());

            tonyRegisterPopupCallback(jsonObject);
        }
    }

    /// <summary>
    /// Starts the slide-out and removes the dim at once. This needs a CommonUiLoading component on
    /// the same GameObject.
    /// </summary>
    public void onCloseRegisterPopup()
    {
        ClearTonyRegisterPopup();

        isMoving = true;
        isOpened = false;

        GetComponent<CommonUiLoading>().showDim(false);
    }

    /// <summary>
    /// The re-enter panel has no animation, so it is hidden immediately.
    /// </summary>
    public void OnCloseReEnterPopup()
    {
        ClearReEnterPopup();
        reEnterPopupPanel.gameObject.SetActive(false);
        
        GetComponent<CommonUiLoading>().showDim(false);
    }
    
    /// <summary>
    /// Applies the configured background colour and register-label colour, falling back to the
    /// hard-coded defaults when the config has no entry for them.
    /// </summary>
    public void UpdateSkinColor()
    {
        if (isUpdated)
        {
            return;
        }

        // The flag is set before the config check, so the colours are applied at most once, even
        // when the config is absent on that first call.
        isUpdated = true;

        if (Global.@global != null && Global.@global.colorConfig != null)
        {
            string defaultBg = "#102544";
            string defaultTextRegisterBtnColor = "#ffffff";

            if (Global.@global.colorConfig.HasField("commonUiTonyRegisterPopUp"))
            {
                var commonUiTonyRegisterPopUp = Global.@global.colorConfig["commonUiTonyRegisterPopUp"];

                defaultBg = commonUiTonyRegisterPopUp.HasField("bg") ? Format.ToString(commonUiTonyRegisterPopUp["bg"]) : defaultBg;
                defaultTextRegisterBtnColor = commonUiTonyRegisterPopUp.HasField("registerBtn") ? Format.ToString(commonUiTonyRegisterPopUp["registerBtn"]) : defaultTextRegisterBtnColor;
            }

            registerPopupBg.GetComponentInChildren<Image>().color = Format.ParseColor32(defaultBg);

            // Only the register button that matches the current popupType is recoloured.
            if (popupType == TournamentRegisterPopupType.Lobby)
            {
                two_registerBtn.GetComponentInChildren<TextMeshProUGUI>().color = Format.ParseColor32(defaultTextRegisterBtnColor);
            }
            else if (popupType == TournamentRegisterPopupType.BigLobby)
            {
                one_registerBtn.GetComponentInChildren<TextMeshProUGUI>().color = Format.ParseColor32(defaultTextRegisterBtnColor);
            }
        }
    }

    public bool getTonyRegisterPopupOpened()
    {
        return tonyRegisterPopupPanel.gameObject.activeSelf;
    }

    /// <summary>
    /// Reports whether the re-enter panel is active, not the register panel.
    /// </summary>
    public bool getRegisterPopupOpened()
    {
        return reEnterPopupPanel.gameObject.activeSelf;
    }

    public bool isReEnterPopup()
    {
        return isReEnterPossible;
    }

    /// <summary>
    /// Makes both register buttons interactable again and zeroes the per-call fields. It leaves
    /// selectedBuyInItem, stEntryJoinCnt, isReEnterPossible, reEnterInfo, popupType and the
    /// callback as they are.
    /// </summary>
    private void ClearTonyRegisterPopup()
    {
        one_registerBtn.GetComponent<Button>().interactable = true;
        two_registerBtn.GetComponent<Button>().interactable = true;
        isRegisterBtnDisabled = false;
        isReEnterBtnDisabled = false;
        isBlitzSatellite = false;
        isReEnterSpinToGetinOn = false;
        isSuccessRegisterBySpin = false;
        ticketDisplayName = "";
        txtToRegi = "";
        extraMemoString = "";
        availableTicketCnt = "";
        cashGameBalanceText = "";
        cashGameBucksText = "";
        entryJoinCnt = 0;
        cashEntryJoinCnt = 0;
        tdEntryJoinCnt = 0;
        ttEntryJoinCnt = 0;
        registeredCnt = 0;
        runningCnt = 0;
    }

    private void ClearReEnterPopup()
    {
        isRegisterBtnDisabled = false;
        isReEnterBtnDisabled = false;
    }

    /// <summary>
    /// Builds the amount text. The payment is buyIn plus buyInFee, multiplied by each non-zero
    /// entry count and formatted by the matching helper. The ticket, td and cash parts are joined
    /// in that order. For example, buyIn 1000 and fee 100 with a cash count of 2 passes 2200 to
    /// CentFixFormat.
    /// </summary>
    private string _makeBuyInTextToRegi(JSONObject buyInItem, int cashEntryJoinCnt, int tdEntryJoinCnt, int ttEntryJoinCnt, int stEntryJoinCnt)
    {
        string txtToRegi = "";

        string displayBuyin = "";
        string displayCashBuyin = "";
        string displayTdBuyin = "";
        string displayTtBuyin = "";
        string displayStBuyin = "";

        long payment = 0;

        if (buyInItem["buyInMethods"].HasField("buyIn")) 
            payment += Format.ToLong(buyInItem["buyInMethods"]["buyIn"]);

        if (buyInItem["buyInMethods"].HasField("buyInFee"))
            payment += Format.ToLong(buyInItem["buyInMethods"]["buyInFee"]);

        if (cashEntryJoinCnt > 0)
        {
            // Payment is formatted the same way in both branches; only the "RealToReal" payout
            // type passes true to KeyPadCommmaFormat.
            if (Format.ToString(buyInItem["buyInToPayout"]) == "RealToReal")
            {
                displayCashBuyin = Format.KeyPadCommmaFormat(Format.CentFixFormat(payment * cashEntryJoinCnt, false), true);
            }
            else
            {
                displayCashBuyin = Format.KeyPadCommmaFormat(Format.CentFixFormat(payment * cashEntryJoinCnt, false));
            }
        }

        if (tdEntryJoinCnt > 0)
        {
            displayTdBuyin = Format.CentToTournamentDollorCurrencyFlexed(payment * tdEntryJoinCnt);
        }

        if (ttEntryJoinCnt > 0)
        {
            displayTtBuyin = ttEntryJoinCnt.ToString() + " " + Format.ToString(Global.@global.langDesktopWebsiteView2["tournament"]["TournamentTicket"]);
        }

        if (stEntryJoinCnt > 0)
        {
            displayStBuyin = stEntryJoinCnt.ToString() + " " + Format.ToString(Global.@global.langDesktopWebsiteView2["tournament"]["TournamentTicket"]);
        }

        // " + " is inserted only between neighbouring parts that are both non-empty; for example,
        // tickets, td and cash all present give "tt + td + cash".
        txtToRegi = displayTtBuyin + ((displayTtBuyin != "" && displayTdBuyin != "") ? " + " : "");
        txtToRegi += displayTdBuyin + ((displayTdBuyin != "" && displayCashBuyin != "") ? " + " : "");
        txtToRegi += displayCashBuyin;

        // A "FreeFirstBuy" group shows a zero amount unless this is a re-entry. Otherwise, any st
        // entries replace the whole text with the st ticket count.
        if (selectedBuyInItem.HasField("displayGroup")
            && Format.indexOf(selectedBuyInItem["displayGroup"], "FreeFirstBuy") >= 0
            && !isReEnterPossible)
        {
            txtToRegi = Format.KeyPadCommmaFormat(Format.CentFixFormat(0, false), true);
        }
        else if (displayStBuyin != "")
        {
            txtToRegi = displayStBuyin;
        }

        return txtToRegi;
    }

    /// <summary>
    /// Sets the shared labels, then the labels of whichever panel applies, since the register and
    /// re-enter panels have different buttons.
    /// </summary>
    private void SetLocalizableString()
    {
        tableEntriesLabel.SetText(Format.ToString(Global.@global.langDesktopWebsiteView2["jackpots"]["table-entries-condition-title"]));
        realMoneyLabel.SetText(Format.ToString(Global.@global.langDesktopWebsiteView2["jackpot"]["cash-balance"]));
        tournamentBucksLabel.SetText(Format.ToString(Global.@global.langDesktopWebsiteView2["jackpot"]["tony-balance"]));
        tournamentTicketsLabel.SetText(Format.ToString(Global.@global.langDesktopWebsiteView2["tournament"]["TournamentTickets"]));
        regiAmountTitle.SetText(Format.ToString(Global.@global.langDesktopWebsiteView2["sng2"]["regi-popup-desc1"]));

        one_registerBtnLabel.SetText(Format.ToString(Global.@global.langDesktopWebsiteView2["jackpots"]["btn-jackpot-register"]).ToUpper());
        two_registerBtnLabel.SetText(Format.ToString(Global.@global.langDesktopWebsiteView2["jackpots"]["btn-jackpot-register"]).ToUpper());
        two_goToTourneyBtnLabel.SetText(Format.ToString(Global.@global.langDesktopWebsiteView2["tournament"]["GoToTourney"]).ToUpper());

        // registeredCnt and runningCnt must already be read from the payload, because they are put
        // into these labels here.
        if (!isReEnterPossible)
        {
            registeredLabel.SetText(Format.ToString(Global.@global.langDesktopWebsiteView2["jackpots"]["my-tournament-condition-registered"]) + ": " + registeredCnt);
            playingLabel.SetText(Format.ToString(Global.@global.langDesktopWebsiteView2["jackpots"]["my-tournament-condition-playing"]) + ": " + runningCnt);
            goToTourneyBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.@global.langDesktopWebsiteView2["tournament"]["GoToTourney"]).ToUpper());
        }
        else
        {
            reEnterBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.@global.langDesktopWebsiteView2["tournament"]["ReEnter"]).ToUpper());
            givupBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.@global.langDesktopWebsiteView2["tournament"]["GiveUp"]).ToUpper());
        }
    }

    /// <summary>
    /// Activates exactly one panel, chosen by isReEnterPossible, with a different dim colour for
    /// each, and fills that panel from the fields showTonyRegiPopup prepared.
    /// </summary>
    private void UpdateView()
    {
        if (isReEnterPossible)
        {
            GetComponent<CommonUiLoading>().showDim(true, "#000000C8");
            reEnterPopupPanel.gameObject.SetActive(true);

            if (selectedBuyInItem != null)
            {
                reEnterTitleText.text = selectedBuyInItem.HasField("title") && selectedBuyInItem["title"].HasField("text") ? Format.ToString(selectedBuyInItem["title"]["text"]) : "";
            }

            // reEnterInfo is assumed non-null here, which holds when the payload that enabled
            // re-entry also carried reEnterInfo.
            reEnterDisplayPlaceText.text = Format.ToString(reEnterInfo["displayPlace"]);
            reEnterDisplayReBuyInText.text = Format.ToString(reEnterInfo["displayReBuyin"]);

            if (ttEntryJoinCnt == 1)
            {
                reEnterTicketDisplayTransForm.gameObject.SetActive(true);
                reEnterTicketDisplayTransForm.GetComponent<TextMeshProUGUI>().SetText(ticketDisplayName);
            }
            else
            {
                reEnterTicketDisplayTransForm.gameObject.SetActive(false);
            }

            reEnterConfirmText.text = Format.ToString(Global.@global.langCommonMessage["ML-confirm-re-enter"]); //Common LANG

            reEnterRemainingText.text = Format.ToString(Global.@global.langCommonMessage["WL-re-entries-remaining"]) + " " + Format.ToString(reEnterInfo["remainingCount"]);

            // In the Lobby, the re-enter panel offers re-enter plus go-to-tourney; any other
            // popupType offers re-enter plus give up.
            if (popupType == TournamentRegisterPopupType.Lobby)
            {
                reEnterBtn.GetComponent<RectTransform>().gameObject.SetActive(true);
                givupBtn.GetComponent<RectTransform>().gameObject.SetActive(false);
                goToTourneyBtn.GetComponent<RectTransform>().gameObject.SetActive(true);
            }
            else
            {
                reEnterBtn.GetComponent<RectTransform>().gameObject.SetActive(true);
                givupBtn.GetComponent<RectTransform>().gameObject.SetActive(true);
                goToTourneyBtn.GetComponent<RectTransform>().gameObject.SetActive(false);
            }
        }
        else
        {
            GetComponent<CommonUiLoading>().showDim(true, "#ffffff64");
            tonyRegisterPopupPanel.gameObject.SetActive(true);

            if (selectedBuyInItem != null)
            {
                titleText.SetText(selectedBuyInItem.HasField("title") && selectedBuyInItem["title"].HasField("text") ? Format.ToString(selectedBuyInItem["title"]["text"]) : "");
            }

            tableEntriesValue.SetText(entryJoinCnt.ToString());
            realMoneyValue.SetText(cashGameBalanceText);
            tournamentBucksValue.SetText(cashGameBucksText);
            tournamentTicketsValue.SetText(availableTicketCnt);

            // This amounts to ttEntryJoinCnt != 1 and shows the plain amount.
            if (ttEntryJoinCnt == 0 || (ttEntryJoinCnt > 0 && ttEntryJoinCnt != 1))
            {
                amountValueTransform.gameObject.SetActive(true);
                amountValueWithTTTransform.gameObject.SetActive(false);
                ttValueTransform.gameObject.SetActive(false);
                amountValueTransform.GetComponentInChildren<TextMeshProUGUI>().SetText(txtToRegi);
            }

            // Runs after the previous block and overrides it. For example, with ttEntryJoinCnt 0
            // and stEntryJoinCnt 1, the plain amount is first shown and then swapped for the
            // amount plus the ticket name.
            if (ttEntryJoinCnt == 1 || stEntryJoinCnt == 1)
            {
                amountValueTransform.gameObject.SetActive(false);
                amountValueWithTTTransform.gameObject.SetActive(true);
                ttValueTransform.gameObject.SetActive(true);
                amountValueWithTTTransform.GetComponentInChildren<TextMeshProUGUI>().SetText(txtToRegi);
                ttValueTransform.GetComponentInChildren<TextMeshProUGUI>().SetText("(" + ticketDisplayName + ")");
            }

            // A blitz satellite always gets the single-button layout. Otherwise Lobby gets two
            // buttons and BigLobby gets one, and any other popupType leaves the layout as it was.
            if (!isBlitzSatellite && popupType == TournamentRegisterPopupType.Lobby)
            {
                oneBtnsTransform.gameObject.SetActive(false);
                twoBtnsTransform.gameObject.SetActive(true);
            }
            else if (isBlitzSatellite || popupType == TournamentRegisterPopupType.BigLobby)
            {
                oneBtnsTransform.gameObject.SetActive(true);
                twoBtnsTransform.gameObject.SetActive(false);
            }
        }
    }
}
