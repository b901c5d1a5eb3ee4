/*
 * Shows a sliding buy-in panel for a poker table and turns the player's choice into a JSON payload
 * for a caller-supplied callback. There are two modes: a normal table buy-in or top-up, which has
 * an all-in-or-fold variant, and a blitz entry that also asks for a number of tables. Each open
 * method first lays out the panel for the chosen mode, then reads amounts from the payload. It
 * then computes the slider range, the default amount and whether the button is enabled. Amounts
 * typed by the user are multiplied by 100 and held as whole hundredths. Update slides the panel
 * between two stored positions and can close it automatically after a timeout.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Threading.Tasks;

public class CommonUiBuyInPopup : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it holds the most recently awakened instance; getHidden reads the
    /// panel through this field rather than through the current instance.
    /// </summary>
    public static CommonUiBuyInPopup buyInPopup = null;
    public RectTransform buyInPopupPanel;
    public RectTransform buyInBg;
    public RectTransform infoBox;
    public Button infoBtn;
    public RectTransform balanceBox;
    public Text balanceLabel;
    public TextMeshProUGUI balanceValueText;
    public RectTransform gameInfoTitleText;
    public RectTransform bodyPanel;
    public RectTransform BuyInInfoPanel;
    public Text tableValueText;
    public Text yourMoneyLabel;
    public TextMeshProUGUI yourMoneyValueText;
    public Text stakesLabel;
    public TextMeshProUGUI stakesValueText;
    public RectTransform SliderPanel;
    public Slider betSlider;
    public RectTransform slideColor;
    public Text sliderMinLabel;
    public Text minValueText;
    public Text sliderMaxLabel;
    public Text maxValueText;
    public RectTransform BuyInAmountPanel;
    public TextMeshProUGUI buyInAmountLabel;
    public TextMeshProUGUI currencyText;
    public TMP_InputField buyInAmountValueInput;
    public RectTransform NumberOfTablePanel;
    public Text numberOfTableLabel;
    public Button minusTableCntBtn;
    public Text tableEntryValueText;
    public Button plusTableCntBtn;
    public RectTransform reduceAOFLPanel;
    public Toggle alwaysReduceChipCheckBtn;
    public TMP_InputField reduceStackOneTimeAmount;
    public RectTransform footerPanel;
    public Button buyInBtn;

    /// <summary>
    /// isMoving and isOpened together drive Update: isMoving starts a slide and isOpened picks its
    /// direction. isCompletelyOpened becomes true only when an opening slide reaches its target.
    /// </summary>
    public bool isMoving;
    public bool isOpened;
    public bool isCompletelyOpened;

    /// <summary>
    /// Both positions are filled by UpdatePopupPosition after each layout change. The closed
    /// position is where layout placed the panel, and the open position mirrors its y coordinate.
    /// </summary>
    private Vector2 openedPosition;
    private Vector2 closedPosition;

    /// <summary>
    /// Last payload passed to an open method; the layout, text and close logic read its channel
    /// field again after opening.
    /// </summary>
    private JSONObject _data = null;
    /// <summary>
    /// Slider range in hundredths, worked out by UpdateBuyInfo; a maxBalance of zero marks a buy-in
    /// that cannot be made.
    /// </summary>
    private long minBalance;
    private long maxBalance;
    private long userAmount;
    private long defaultAmount;
    /// <summary>
    /// Table limits from the payload. The all-in-or-fold checks also use displayMax as the smallest
    /// amount allowed to stay on the table.
    /// </summary>
    private long displayMin;
    private long displayMax;
    private long bblindAmount;

    /// <summary>
    /// Amount used by the blitz payload; it is set by UpdateBuyInfo and by the float OnValueChanged
    /// handler.
    /// </summary>
    private long requestBuyChip;
    /// <summary>
    /// Chips at the table from the payload; the reduce-stack input is capped at one hundredth below
    /// this value.
    /// </summary>
    private int currentBalance = 0;
    /// <summary>
    /// Tables the player already runs; the blitz check allows at most MAX_NUMBER_OF_TABLES minus
    /// this many new tables.
    /// </summary>
    private int runningCnt;

    private BUYIN_POPUP_TYPE buyInPopupType = BUYIN_POPUP_TYPE.BUYIN_NORMAL;

    private string category = "";
    private bool isReal = true;
    private string currencyType = "";
    private const int MAX_NUMBER_OF_TABLES = 4;
    private const int MAX_NUMBER_OF_ENTRIES = 4;

    /// <summary>
    /// Kept as text: each table button parses it, and the blitz payload sends it as a string.
    /// </summary>
    private string numberOftables = "1";

    /// <summary>
    /// Seconds left before auto-close. Update only counts it down while positive and closes once it
    /// drops below zero, so the value 0 means no timeout.
    /// </summary>
    private float openTime;
    private bool isAllinOrFoldMode = false;
    private bool isAlwaysReduceChip = false;
    private bool isOneTimeTopUp = false;

    enum BUYIN_POPUP_TYPE
    {
        BUYIN_NORMAL = 0,
        BUYIN_FOR_BLITZ = 1
    }

    public delegate void CallbackOpenBuyInPopup(JSONObject obj);
    public delegate void CallbackOpenBuyInPopupForBlitz(JSONObject buyInData);

    /// <summary>
    /// Publishes this instance through the static field before any Start runs.
    /// </summary>
    private void Awake()
    {
        buyInPopup = this;
    }

    /// <summary>
    /// Registers the input listeners and applies the color theme once, at startup.
    /// </summary>
    void Start()
    {
        AddEvents();
        UpdateSkinColor();
    }

    /// <summary>
    /// Last amount chosen by the slider, the min/max buttons or validation; it is the fallback when
    /// _setAmount or _validateValue get the -1 sentinel.
    /// </summary>
    float buyInValue;

    /// <summary>
    /// Neither callback is cleared by closing, so a callback from an earlier opening stays set.
    /// OnClickedBuyInBtn tests the normal one first.
    /// </summary>
    CallbackOpenBuyInPopup buyInPopupCallback;
    CallbackOpenBuyInPopupForBlitz buyInPopupForBlitzCallback;
    /// <summary>
    /// Counts down the auto-close timer, then either steps the slide or checks whether the open
    /// panel has timed out.
    /// </summary>
    private void Update()
    {
        if (openTime > 0)
            openTime -= Time.deltaTime;

        if (isMoving)
        {
            // Frame-rate independent speed of 7800 units per second, which is 130 units per frame
            // at 60 fps. A 760-unit slide from -380 to 380 therefore takes about six frames.
            float speed = 130 * Time.deltaTime * 60;
            if (isOpened)
            {
                // When the transform has changed, the anchored (UI) position is animated.
                // Otherwise the world position is moved toward the same stored vector.
                if (buyInPopupPanel.transform.hasChanged)
                {
                    buyInPopupPanel.anchoredPosition = Vector2.MoveTowards(buyInPopupPanel.anchoredPosition, openedPosition, speed);

                    // Once within 0.001 units, the slide stops and snaps exactly onto the target
                    // so later distance checks compare equal.
                    if (Vector2.Distance(buyInPopupPanel.anchoredPosition, openedPosition) < 0.001f)
                    {
                        isMoving = false;
                        isCompletelyOpened = true;
                        buyInPopupPanel.anchoredPosition = openedPosition;
                    }
                }
                else
                {
                    buyInPopupPanel.transform.position = Vector2.MoveTowards(buyInPopupPanel.transform.position, openedPosition, speed);

                    if (Vector2.Distance(buyInPopupPanel.transform.position, openedPosition) < 0.001f)
                    {
                        isMoving = false;
                        isCompletelyOpened = true;
                        buyInPopupPanel.transform.position = openedPosition;
                    }
                }
            }
            else
            {
                if (buyInPopupPanel.transform.hasChanged)
                {
                    buyInPopupPanel.anchoredPosition = Vector2.MoveTowards(buyInPopupPanel.anchoredPosition, closedPosition, speed);

                    if (Vector2.Distance(buyInPopupPanel.anchoredPosition, closedPosition) < 0.001f)
                    {
                        isMoving = false;
                        isCompletelyOpened = false;
                        buyInPopupPanel.anchoredPosition = closedPosition;
                        // Deactivating the panel at the end of the closing slide is what makes
                        // getHidden report true and getBuyInPopupOpened report false.
                        buyInPopupPanel.gameObject.SetActive(false);
                    }
                }
                else
                {
                    buyInPopupPanel.transform.position = Vector2.MoveTowards(buyInPopupPanel.transform.position, closedPosition, speed);

                    if (Vector2.Distance(buyInPopupPanel.transform.position, closedPosition) < 0.001f)
                    {
                        isMoving = false;
                        isCompletelyOpened = false;
                        buyInPopupPanel.transform.position = closedPosition;
                        buyInPopupPanel.gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            // Auto-close runs only after the slide has finished. It passes true, so an unseated
            // player also gets the zero-chip cancel message.
            if (!isMoving && isOpened)
            {
                if (openTime < 0)
                {
                    CloseBuyInPopup(true);
                }
            }
        }
    }

    /// <summary>
    /// Guards UpdateSkinColor. It is set before the config check, so a first call made while the
    /// color config is missing still uses up the only run.
    /// </summary>
    bool isUpdated = false;
    public void UpdateSkinColor()
    {
        if (isUpdated)
            return;

        isUpdated = true;

        // Built-in hex colors are used unless the config has a commonUiBuyInPopUp section, in
        // which case all four keys are read from it.
        if (Global.global != null && Global.global.colorConfig != null)
        {
            string bgColor = "#102544";
            string buyInBtnColor = "#ff0000";
            string buyInBtnTextColor = "#ffffff";
            string slideColorText = "#ff0000";
            if (Global.global.colorConfig.HasField("commonUiBuyInPopUp"))
            {
                JSONObject colorConfig = Global.global.colorConfig["commonUiBuyInPopUp"];

                bgColor = Format.ToString(colorConfig["bg"]);
                buyInBtnColor = Format.ToString(colorConfig["buyInBtn"]);
                buyInBtnTextColor = Format.ToString(colorConfig["buyInBtnTxt"]);
                slideColorText = Format.ToString(colorConfig["slideColor"]);
            }

            buyInBg.GetComponentInChildren<Image>().color = Format.ParseColor32(bgColor);
            buyInBtn.GetComponentInChildren<Image>().color = Format.ParseColor32(buyInBtnColor);
            buyInBtn.GetComponentInChildren<TextMeshProUGUI>().color = Format.ParseColor32(buyInBtnTextColor);
            slideColor.GetComponent<Image>().color = Format.ParseColor32(slideColorText);
        }
    }

    /// <summary>
    /// Opening order matters: the all-in-or-fold flag must be set before BuyInPanelUpdate, because
    /// layout and visibility branch on it. Layout must also come before the amount fill, which
    /// depends on the popup type it stores.
    /// </summary>
    public void OpenBuyInPopup(JSONObject data, CallbackOpenBuyInPopup _callback)
    {
        GetComponent<CommonUiLoading>().showDim(true, "#ffffff64");//로딩 다이얼로그 오픈의 경우

        if (data != null)
            _data = data;

        if (_callback != null)
            buyInPopupCallback = _callback;

        _data = data;

        // The flag changes only when the field is present; otherwise the value from the previous
        // opening is kept.
        if (_data.HasField("isAllinOrFold"))
        {
            isAllinOrFoldMode = Format.ToBool(_data["isAllinOrFold"]);
        }

        BuyInPanelUpdate(BUYIN_POPUP_TYPE.BUYIN_NORMAL);

        buyInPopupPanel.gameObject.SetActive(true);

        // A sitState below 1 means the player has no seat on that channel. That player gets the
        // buy-chips fill, while a seated player gets the top-up fill with its reduce-stack
        // controls.
        if (_data.HasField("channel") && Kpoker.kpoker.gView[Format.ToInt(_data["channel"])].GetComponent<gameModel>().sitState < 1) // seat
        {
            SetBuyChips();
        }
        else
        {
            //seated
            SetOneTimeTopUp();
        }

        isMoving = true;
        isOpened = true;
    }

    /// <summary>
    /// Blitz opening stores the type through BuyInPanelUpdate before assigning _data. The blitz
    /// layout and text branches do not read the payload, so this order works, and SetBuyChips then
    /// follows the blitz branch.
    /// </summary>
    public void OpenBuyInPopupForBlitz(JSONObject data, CallbackOpenBuyInPopupForBlitz _callback)
    {
        buyInPopupPanel.gameObject.SetActive(true);
        GetComponent<CommonUiLoading>().showDim(true, "#ffffff64");//로딩 다이얼로그 오픈의 경우

        BuyInPanelUpdate(BUYIN_POPUP_TYPE.BUYIN_FOR_BLITZ);
        _data = data;
        SetBuyChips();
        buyInPopupForBlitzCallback = _callback;
        isMoving = true;
        isOpened = true;
    }

    public void OnClickedCloseBtn()
    {
        CloseBuyInPopup(true);
    }

    /// <summary>
    /// Only in all-in-or-fold mode, and only when siteUrl, desktopWebsite and aof-rules are all
    /// present, the rules page is opened in the browser.
    /// </summary>
    public void OnClickInfoIconBtn()
    {
        if (isAllinOrFoldMode == true)
        {
            if (Global.global.websiteConfig.HasField("siteUrl") &&
                Global.global.websiteConfig["siteUrl"].HasField("desktopWebsite") &&
                Global.global.websiteConfig["siteUrl"]["desktopWebsite"].HasField("aof-rules")) {

                Application.OpenURL(Format.ToString(Global.global.websiteConfig["siteUrl"]["desktopWebsite"]["aof-rules"]));
            }
        }
    }

    /// <summary>
    /// Builds the payload for whichever callback is set and then starts the closing slide. An early
    /// return for a rejected amount leaves the panel open.
    /// </summary>
    public void OnClickedBuyInBtn()
    {
        decimal inputNo = 0;
        if (buyInPopupCallback != null)
        {
            JSONObject data = new JSONObject();

            if (isAllinOrFoldMode == true)
            {
                inputNo = maxBalance; // UI 최대값은 최대 유저 보유액입니다.
                if (inputNo < displayMax) // 유저 보유액이 최대클리어 최대금액보다 적으면 안보냅니다.
                    return;

                // continuous carries the always-reduce toggle. A one-time chipToCarry is sent only
                // when the toggle is off and the reduce input has text, clamped by
                // checkReduceStackValue_.
                data.AddField("continuous", alwaysReduceChipCheckBtn.isOn);
                if (alwaysReduceChipCheckBtn.isOn == false)
                {
                    if (!string.IsNullOrEmpty(reduceStackOneTimeAmount.text) && !float.IsNaN(float.Parse(reduceStackOneTimeAmount.text)))
                    {
                        data.AddField("chipToCarry", checkReduceStackValue_(reduceStackOneTimeAmount.text));
                    }
                }
            }
            else
            {
                // Typed text is turned into hundredths with banker's rounding. For example
                // "12.345" becomes 1234.5, which rounds to 1234, and "12.355" becomes 1235.5,
                // which rounds to 1236.
                inputNo = decimal.Parse(buyInAmountValueInput.GetComponent<TMP_InputField>().text);
                inputNo = System.Math.Round(inputNo * 100);

                if (!checkAmount(inputNo))
                    return;
            }

            data.AddField("requestBuyChip", (long)inputNo);

            buyInPopupCallback(data);
        }
        else if (buyInPopupForBlitzCallback != null)
        {
            JSONObject biblitzData = new JSONObject();
            JSONObject currencyData = new JSONObject();

            // The blitz payload nests the amount under currencyPayload with a fixed Cash type,
            // next to the table count.
            currencyData.AddField("type", "Cash");
            currencyData.AddField("value", requestBuyChip);

            biblitzData.AddField("numberOfTables", numberOftables);
            biblitzData.AddField("currencyPayload", currencyData);

            // With 4 as the cap, a player running 3 tables who picks 2 gets 2 > 1. The alert is
            // shown with %1 replaced by 4 and the callback is not called.
            if (int.Parse(numberOftables) > MAX_NUMBER_OF_TABLES - runningCnt)
            {
                string message = Format.ToString(Global.global.langCommonMessage["WL-maxgc-alert"]);
                message = message.Replace("%1", MAX_NUMBER_OF_TABLES.ToString());
                GetComponent<CommonUiPopup>().openPopUpWithOneButton(message, 99);
            }
            else
            {
                if (buyInPopupForBlitzCallback != null)
                    buyInPopupForBlitzCallback(biblitzData);
            }
        }

        // Called without arguments, so no cancel message is sent. In blitz mode this also runs
        // after the table-limit alert.
        CloseBuyInPopup();
    }

    public void OnClickedMinBtn()
    {
        _setAmount("min");
    }

    public void OnClickedMaxBtn()
    {
        _setAmount("max");
    }

    /// <summary>
    /// A value other than -1 is used as given. Otherwise "min" or "max" picks the matching slider
    /// bound, and any other type keeps the current buyInValue. Slider and text are then refreshed.
    /// </summary>
    private void _setAmount(string type, long value = -1)
    {
        if (value != -1)
        {
            buyInValue = value;
        }
        else
        {
            if (type == "min")
            {
                buyInValue = minBalance;
            }
            else if (type == "max")
            {
                buyInValue = maxBalance;
            }
        }
        _updateBalance(buyInValue);
    }

    /// <summary>
    /// Hides the dim, clears the inputs and sets openTime to 0, which turns off any pending
    /// auto-close. The immediate path only moves the panel to the closed position; it changes
    /// neither isOpened nor the panel's active state.
    /// </summary>
    public void CloseBuyInPopup(bool sendCancelPacket = false, bool runImmediately = false)
    {
        GetComponent<CommonUiLoading>().showDim(false);
        ClearBuyInPopup();
        openTime = 0;
        if (runImmediately)
        {
            if (buyInPopupPanel.transform.hasChanged)
            {
                buyInPopupPanel.anchoredPosition = closedPosition;
            }
            else
            {
                buyInPopupPanel.transform.position = closedPosition;
            }
        }
        else
        {
            isMoving = true;
            isOpened = false;

            // Blitz closes never send the cancel message; normal closes send it only when asked to
            // and when the player has no seat.
            if (buyInPopupType == BUYIN_POPUP_TYPE.BUYIN_NORMAL)
            {
                if (sendCancelPacket && _data.HasField("channel") && Kpoker.kpoker.gView[Format.ToInt(_data["channel"])].GetComponent<gameModel>().sitState < 1) //좌석정보가 없을때만 패킷 보냄
                    GamesApiBuy.gamesApiBuy.sendMessage_BuyChip(Format.ToInt(_data["channel"]), 0);
            }
        }
    }

    /// <summary>
    /// Returns false if the instance or panel is missing, so true means only that an existing panel
    /// is inactive.
    /// </summary>
    public bool getHidden()
    {
        return (buyInPopup != null && buyInPopup.buyInPopupPanel != null && buyInPopup.buyInPopupPanel.gameObject != null && buyInPopup.buyInPopupPanel.gameObject.activeSelf == false);
    }

    /// <summary>
    /// Defaults to 30 seconds; Update closes the panel once this runs out.
    /// </summary>
    public void SetTimeout(float time = 30f)
    {
        openTime = time;
    }

    /// <summary>
    /// Keeps the count between 1 and MAX_NUMBER_OF_TABLES. At 4, "plus" leaves it at 4, at 1,
    /// "minus" leaves it at 1, and any other button name only refreshes the label.
    /// </summary>
    public void OnClickedTableNumberBtn(string btnType)
    {
        int tableCnt = int.Parse(numberOftables);

        switch (btnType)
        {
            case "minus":
                if (tableCnt - 1 <= 0)
                    break;

                numberOftables = (int.Parse(numberOftables) - 1).ToString();
                break;
            case "plus":
                if (tableCnt + 1 <= MAX_NUMBER_OF_TABLES)
                    numberOftables = (int.Parse(numberOftables) + 1).ToString();
                break;
        }

        tableEntryValueText.text = numberOftables;
    }

    /// <summary>
    /// Truncates the float to whole hundredths and writes it to requestBuyChip, buyInValue and the
    /// formatted amount text.
    /// </summary>
    public void OnValueChanged(float value)
    {
        requestBuyChip = (long)value;
        buyInValue = (long)value;
        buyInAmountValueInput.GetComponent<TMP_InputField>().text = Format.KeyPadCommmaFormat(Format.CentFixFormat((long)value));
    }

    /// <summary>
    /// Cuts the text to limit decimal places when the caret is at the end. For "12.345" with the
    /// caret at 6 the test is 6-4 &lt; 6-3, so the text becomes "12.34". For "12.34" it is 5-3 &lt;
    /// 2, which is false, so the text is left alone. Whole numbers skip the check.
    /// </summary>
    private void LimitDecimalPoint(TMP_InputField input, int limit)
    {
        decimal decimalValue = decimal.Parse(input.text);
        if (decimalValue != (int)decimalValue)
        {
            int decimalIndex = input.text.IndexOf('.');

            if (input.caretPosition - (input.text.Length - decimalIndex) < input.text.Length - (limit + 1))
            {
                input.text = (System.Math.Truncate(decimal.Parse(input.text) * 100) / 100).ToString();
                MoveTextEnd(input);

                // Clearing the selected object takes focus away from the field after the text is
                // rewritten, unless a selection change is already in progress.
                UnityEngine.EventSystems.EventSystem current = UnityEngine.EventSystems.EventSystem.current;
                if (!current.alreadySelecting)
                    current.SetSelectedGameObject(null);
            }
        }

    }

    /// <summary>
    /// Dispatches on the input's GameObject name, and only while its panel is visible. Empty text
    /// is skipped, and commas are stripped before the typed value is scaled to hundredths and
    /// compared with the cap.
    /// </summary>
    public void OnValueChanged(TMP_InputField input)
    {
        long cbBalance = -1L;//-1 out of range

        if (input.name == "ReduceStackInputField" && reduceAOFLPanel.gameObject.activeSelf)
        {
            // The reduce amount must stay below the current table chips. With currentBalance 5000,
            // typing "60" gives 6000 > 4999, so the text is replaced by the formatted 4999.
            cbBalance = currentBalance - 1;
            if (input.text.Length > 0)
            {
                if ((double.Parse(input.text.Replace(",", "")) * 100) > cbBalance)
                {
                    input.text = Format.KeyPadCommmaFormat(Format.CentFixFormat(cbBalance));
                    MoveTextEnd(input);
                    UnityEngine.EventSystems.EventSystem current = UnityEngine.EventSystems.EventSystem.current;
                    if (!current.alreadySelecting)
                        current.SetSelectedGameObject(null);
                }
                else
                {
                    LimitDecimalPoint(input, 2);
                }
            }
        }
        else if (input.name == "BuyInAmountInput" && BuyInAmountPanel.gameObject.activeSelf)
        {
            if (input.text.Length > 0)
            {
                // The buy-in text is capped at maxBalance. Amounts under the cap only get the
                // two-decimal limit here; the lower bound is applied on end-edit or deselect.
                cbBalance = maxBalance;
                if ((double.Parse(input.text.Replace(",", "")) * 100) > cbBalance)
                {
                    input.text = Format.KeyPadCommmaFormat(Format.CentFixFormat(cbBalance));
                    MoveTextEnd(input);
                    UnityEngine.EventSystems.EventSystem current = UnityEngine.EventSystems.EventSystem.current;
                    if (!current.alreadySelecting)
                        current.SetSelectedGameObject(null);
                }
                else
                {
                    LimitDecimalPoint(input, 2);
                }
            }
        }
    }

    /// <summary>
    /// For the buy-in field, the typed amount is rounded to hundredths, clamped into the slider
    /// range by _validateValue, and written back to both slider and text.
    /// </summary>
    public void OnEndEdit(TMP_InputField input)
    {
        if (input.name == "ReduceStackInputField" && reduceAOFLPanel.gameObject.activeSelf)
        {
            long cbBalance = currentBalance - 1;
            string inputText = "";
            if (input.text.Length > 0)
            {
                inputText = input.text.Replace(",", "");
                if ((double.Parse(inputText) * 100) > cbBalance)
                {
                    input.text = Format.KeyPadCommmaFormat(inputText, false, -1);
                }
            }
        }
        else if (input.name == "BuyInAmountInput" && BuyInAmountPanel.gameObject.activeSelf)
        {
            _updateBalance(_validateValue(System.Math.Round(decimal.Parse(input.text) * 100)));
        }
    }

    /// <summary>
    /// On leaving the reduce field, values below displayMax are raised to it. On leaving the buy-in
    /// field, the same clamp as on end-edit is applied.
    /// </summary>
    public void OnDeselect(TMP_InputField input)
    {
        if (input.name == "ReduceStackInputField" && reduceAOFLPanel.gameObject.activeSelf)
        {
            if (input.text.Length > 0)
            {
                string inputText = input.text;
                validateInputValueForReduceStack_(decimal.Round(decimal.Parse(inputText) * 100));
            }
        }
        else if (input.name == "BuyInAmountInput" && BuyInAmountPanel.gameObject.activeSelf)
        {
            _updateBalance(_validateValue(System.Math.Round(decimal.Parse(input.text) * 100)));
        }
    }

    /// <summary>
    /// Still true during the closing slide, because the panel is deactivated only when it arrives.
    /// </summary>
    public bool getBuyInPopupOpened()
    {
        return buyInPopupPanel.gameObject.activeSelf;
    }

    /// <summary>
    /// -1 means "use buyInValue". For example, with range 200 to 5000, 12345 returns 5000 and 50
    /// returns 200.
    /// </summary>
    private float _validateValue(decimal amount = -1.0M)
    {
        float amt = (amount == decimal.MinusOne) ? buyInValue : (float)amount;
        if (amt < minBalance)
        {
            return minBalance;
        }
        if (amt > maxBalance)
        {
            return maxBalance;
        }
        return amt;
    }

    /// <summary>
    /// -1 means "use buyInValue". Any exception from the slider or text update is swallowed, so a
    /// failure leaves both unchanged without notice.
    /// </summary>
    private void _updateBalance(float amount = -1.0f)
    {
        try
        {
            float amt = (amount == -1.0f) ? buyInValue : (float)amount;
            betSlider.value = amt;
            buyInAmountValueInput.GetComponent<TMP_InputField>().text = Format.KeyPadCommmaFormat(Format.CentFixFormat((long)amt));
        }
        catch(System.Exception e)
        {

        }
    }

    /// <summary>
    /// Fire-and-forget: the caret move and label refresh run after a short delay, once the handler
    /// that changed the text has returned. Errors are swallowed.
    /// </summary>
    private async void MoveTextEnd(TMP_InputField input)
    {
        //딜레이를 줌으로써 강제로 키보드를 올려서 포스 라벨 업테이트 말고 다른 옵션이 없음.
        await Task.Delay(1);
        try
        {
            if (input != null)
            {
                input.caretPosition = input.text.Length;
                input.ForceLabelUpdate();
            }
        }
        catch (System.Exception e)
        {
             
        }
    }

    /// <summary>
    /// Same deferred pattern as MoveTextEnd but puts the caret at the start, and has no null check.
    /// </summary>
    private async void MoveTextFront(TMP_InputField input)
    {
        await Task.Delay(1);
        try
        {
            input.caretPosition = 0;
            input.ForceLabelUpdate();
        }
        catch (System.Exception e)
        {

        }
    }

    /// <summary>
    /// The reduce field gets value-change, end-edit and deselect handlers; the buy-in field gets
    /// only deselect and value-change here.
    /// </summary>
    void AddEvents()
    {
        reduceStackOneTimeAmount.onValueChanged.AddListener(delegate { OnValueChanged(reduceStackOneTimeAmount); });
        reduceStackOneTimeAmount.onEndEdit.AddListener(delegate { OnEndEdit(reduceStackOneTimeAmount); });
        reduceStackOneTimeAmount.onDeselect.AddListener(delegate { OnDeselect(reduceStackOneTimeAmount); });

        buyInAmountValueInput.onDeselect.AddListener(delegate { OnDeselect(buyInAmountValueInput); });
        buyInAmountValueInput.onValueChanged.AddListener(delegate { OnValueChanged(buyInAmountValueInput); });
    }

    /// <summary>
    /// Clearing the reduce text also fires its value-change handler, which sees empty text and does
    /// nothing. Deactivating both fields drops focus before the panel slides away.
    /// </summary>
    void ClearBuyInPopup()
    {
        reduceStackOneTimeAmount.text = "";
        yourMoneyValueText.text = "";

        reduceStackOneTimeAmount.DeactivateInputField(false); // for exist flag, isFocused
        buyInAmountValueInput.DeactivateInputField(false);
    }

    /// <summary>
    /// The type parameter is not read. For example, a panel at anchored (0,-480) gets a closed
    /// position of (0,-480) and an open position of (0,480).
    /// </summary>
    void UpdatePopupPosition(BUYIN_POPUP_TYPE type)
    {
        if (buyInPopupPanel.transform.hasChanged)
        {
            closedPosition = new Vector2(buyInPopupPanel.anchoredPosition.x, buyInPopupPanel.anchoredPosition.y);
            openedPosition = new Vector2(buyInPopupPanel.anchoredPosition.x, buyInPopupPanel.anchoredPosition.y * -1);
        }
        else
        {
            closedPosition = new Vector2(buyInPopupPanel.transform.position.x, buyInPopupPanel.transform.position.y);
            openedPosition = new Vector2(buyInPopupPanel.transform.position.x, buyInPopupPanel.transform.position.y * -1);
        }
    }

    /// <summary>
    /// Picks one of three heights: 760 for an unseated all-in-or-fold buy-in, 960 for a seated one
    /// (which has room for the reduce-stack panel), and 760 for the rest. The panel is placed at
    /// minus half its height, and the background is raised by plus half. UpdatePopupPosition must
    /// run last, because it reads the position set here.
    /// </summary>
    void SetSizeOfObject(BUYIN_POPUP_TYPE type)
    {
        if (type == BUYIN_POPUP_TYPE.BUYIN_NORMAL && isAllinOrFoldMode == true)
        {
            BuyInInfoPanel.sizeDelta = new Vector2(800, 300);
            BuyInAmountPanel.sizeDelta = new Vector2(800, 130);

            if (_data.HasField("channel") && Kpoker.kpoker.gView[Format.ToInt(_data["channel"])].GetComponent<gameModel>().sitState < 1)  // seat
            {
                buyInPopupPanel.sizeDelta = new Vector2(800, 760);
                buyInPopupPanel.anchoredPosition = new Vector2(0, -380);

                buyInBg.sizeDelta = new Vector2(0, 760);
                buyInBg.anchorMin.Set(0, 0);
                buyInBg.anchorMax.Set(1, 0);
                buyInBg.pivot.Set(0.5f, 0.5f);
                buyInBg.anchoredPosition = new Vector2(0, 380);

                bodyPanel.sizeDelta = new Vector2(800, 430);
                footerPanel.sizeDelta = new Vector2(800, 180);
            }
            else
            {
                buyInPopupPanel.sizeDelta = new Vector2(800, 960);
                buyInPopupPanel.anchoredPosition = new Vector2(0, -480);

                buyInBg.anchorMin.Set(0, 0);
                buyInBg.anchorMax.Set(1, 0);
                buyInBg.pivot.Set(0.5f, 0.5f);
                buyInBg.sizeDelta = new Vector2(0, 960);
                buyInBg.anchoredPosition = new Vector2(0, 480);

                bodyPanel.sizeDelta = new Vector2(800, 650);
                footerPanel.sizeDelta = new Vector2(800, 160);
            }
        }
        else
        {

            buyInPopupPanel.sizeDelta = new Vector2(800, 760);
            buyInPopupPanel.anchoredPosition = new Vector2(0, -380);

            buyInBg.sizeDelta = new Vector2(0, 760);
            buyInBg.anchorMin.Set(0, 0);
            buyInBg.anchorMax.Set(1, 0);
            buyInBg.pivot.Set(0.5f, 0.5f);
            buyInBg.anchoredPosition = new Vector2(0, 380);

            // Blitz and normal share the outer size but divide the body differently between slider
            // and amount panels.
            if (type == BUYIN_POPUP_TYPE.BUYIN_FOR_BLITZ)
            {
                bodyPanel.sizeDelta = new Vector2(800, 430);
                footerPanel.sizeDelta = new Vector2(800, 180);
                SliderPanel.sizeDelta = new Vector2(800, 130);
                BuyInAmountPanel.sizeDelta = new Vector2(800, 150);
            }
            else
            {
                bodyPanel.sizeDelta = new Vector2(800, 430);
                footerPanel.sizeDelta = new Vector2(800, 180);
                BuyInInfoPanel.sizeDelta = new Vector2(800, 200);
                SliderPanel.sizeDelta = new Vector2(800, 120);
                BuyInAmountPanel.sizeDelta = new Vector2(800, 110);
            }
        }

        UpdatePopupPosition(type);
    }

    /// <summary>
    /// Shows the panels each mode needs and orders them with sibling indices. In all-in-or-fold
    /// mode the slider is hidden and the amount field is read-only. The reduce-stack panel appears
    /// only for a seated player.
    /// </summary>
    void SetActiveObject(BUYIN_POPUP_TYPE type)
    {
        if (type == BUYIN_POPUP_TYPE.BUYIN_NORMAL)
        {
            balanceBox.gameObject.SetActive(true);
            gameInfoTitleText.gameObject.SetActive(false);

            if (isAllinOrFoldMode == true)
            {
                infoBox.gameObject.SetActive(true);
                NumberOfTablePanel.gameObject.SetActive(false);
                BuyInInfoPanel.gameObject.SetActive(true);
                SliderPanel.gameObject.SetActive(false);
                BuyInAmountPanel.gameObject.SetActive(true);

                yourMoneyLabel.gameObject.SetActive(true);
                yourMoneyValueText.gameObject.SetActive(true);

                buyInAmountValueInput.GetComponent<TMP_InputField>().interactable = false;

                BuyInInfoPanel.SetSiblingIndex(0);
                BuyInAmountPanel.SetSiblingIndex(1);

                if (_data.HasField("channel") && Kpoker.kpoker.gView[Format.ToInt(_data["channel"])].GetComponent<gameModel>().sitState < 1)
                {
                    reduceAOFLPanel.gameObject.SetActive(false);
                }
                else
                {
                    reduceAOFLPanel.gameObject.SetActive(true);
                }
            }
            else
            {
                infoBox.gameObject.SetActive(false);
                NumberOfTablePanel.gameObject.SetActive(false);
                BuyInInfoPanel.gameObject.SetActive(true);
                SliderPanel.gameObject.SetActive(true);
                BuyInAmountPanel.gameObject.SetActive(true);

                yourMoneyLabel.gameObject.SetActive(false);
                yourMoneyValueText.gameObject.SetActive(false);

                reduceAOFLPanel.gameObject.SetActive(false);

                buyInAmountValueInput.GetComponent<TMP_InputField>().interactable = true;

                BuyInInfoPanel.SetSiblingIndex(0);
                SliderPanel.SetSiblingIndex(1);
                BuyInAmountPanel.SetSiblingIndex(2);
            }
        }
        else if (type == BUYIN_POPUP_TYPE.BUYIN_FOR_BLITZ)
        {
            infoBox.gameObject.SetActive(false);
            balanceBox.gameObject.SetActive(false);
            gameInfoTitleText.gameObject.SetActive(true);
            BuyInInfoPanel.gameObject.SetActive(false);
            BuyInAmountPanel.gameObject.SetActive(true);
            SliderPanel.gameObject.SetActive(true);
            NumberOfTablePanel.gameObject.SetActive(true);

            yourMoneyLabel.gameObject.SetActive(false);
            yourMoneyValueText.gameObject.SetActive(false);

            buyInAmountValueInput.GetComponent<TMP_InputField>().interactable = true;

            reduceAOFLPanel.gameObject.SetActive(false);

            BuyInAmountPanel.SetSiblingIndex(0);
            SliderPanel.SetSiblingIndex(1);
            NumberOfTablePanel.SetSiblingIndex(2);
        }
    }

    /// <summary>
    /// Fills labels from the language tables. A player without a seat gets the buy-in title and
    /// keeps the amount label's previous text. Seated players get apply or rebuy wording depending
    /// on all-in-or-fold mode.
    /// </summary>
    void SetTextOfObject(BUYIN_POPUP_TYPE type)
    {
        if (type == BUYIN_POPUP_TYPE.BUYIN_NORMAL)
        {
            if (_data.HasField("channel") && Kpoker.kpoker.gView[Format.ToInt(_data["channel"])].GetComponent<gameModel>().sitState < 1)
            {
                buyInBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langGameView["common"]["buyin-title"]).Trim());
            }
            else
            {
                if(isAllinOrFoldMode == true)
                {
                    buyInBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langGameView["buy"]["apply"]).ToUpper());
                    buyInAmountLabel.text = Format.ToString(Global.global.langGameView["buychipsview"]["tableBuyIn"]).ToUpper();
                }
                else
                {
                    buyInBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langGameView["padbutton_new"]["rebuy_in"]["text"]).ToUpper());
                    buyInAmountLabel.text = Format.ToString(Global.global.langGameView["buychipsview"]["buyin-amount"]);
                }
            }

            balanceLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["cashier"]["Balance"]).ToUpper();
        }
        else if (type == BUYIN_POPUP_TYPE.BUYIN_FOR_BLITZ)
        {
            buyInBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["buyin-popup"]["join-game"]));
            numberOfTableLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["buyin-popup"]["number-of-tables"]).ToUpper();
            buyInAmountLabel.text = Format.ToString(Global.global.langGameView["buychipsview"]["buyin-amount"]);
        }

        stakesLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Stakes"]);
        sliderMinLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Min"]).ToUpper() + ":";
        sliderMaxLabel.text = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Max"]).ToUpper() + ":";
    }

    /// <summary>
    /// Stores the type first, because SetBuyChips, UpdateBuyInfo and CloseBuyInPopup branch on it.
    /// Then size, visibility and text are set, in that order.
    /// </summary>
    void BuyInPanelUpdate(BUYIN_POPUP_TYPE type)
    {
        buyInPopupType = type;

        SetSizeOfObject(type);
        SetActiveObject(type);
        SetTextOfObject(type);
    }

    /// <summary>
    /// Fill for a player without a seat. Each field overwrites its value only when present, so a
    /// missing field keeps the value from an earlier opening. The method ends in UpdateBuyInfo.
    /// </summary>
    void SetBuyChips()
    {
        if (_data.HasField("mode"))
        {
            isReal = (Format.ToString(_data["mode"]) == "real");

            if (_data.HasField("playType"))
            {
                // SitGo and Scheduled play types are treated as not real even when the mode says
                // real, which hides the currency label.
                if (Format.ToString(_data["playType"]) == "SitGo" || Format.ToString(_data["playType"]) == "Scheduled")
                {
                    isReal = false;
                }
            }
            currencyText.gameObject.SetActive(isReal);
        }

        if (_data.HasField("displayMin")) {
            displayMin = Format.ToInt(_data["displayMin"]);
        }

        if (_data.HasField("displayMax")) {
            // Values above int.MaxValue are held at int.MaxValue before the int conversion.
            displayMax = Format.ToLong(_data["displayMax"]) > int.MaxValue ? int.MaxValue : Format.ToInt(_data["displayMax"]);
        }

        if (_data.HasField("defaultBuyin"))
        {
            defaultAmount = Format.ToInt(_data["defaultBuyin"]);
        }

        if (_data.HasField("userAmount")) {
            userAmount = Format.ToLong(_data["userAmount"]);
        }

        if (_data.HasField("currentBalance"))
        {
            currentBalance = Format.ToInt(_data["currentBalance"]);
        }

        if (_data.HasField("currencyType")) {
            currencyType = Format.ToString(_data["currencyType"]);
        }

        if (buyInPopupType == BUYIN_POPUP_TYPE.BUYIN_NORMAL)
        {
            if (_data.HasField("tableName"))
                tableValueText.text = Format.ToString(_data["tableName"]);

            if (_data.HasField("stakesText")) {
                stakesValueText.text = Format.ToString(_data["stakesText"]);
            }

            if (userAmount >= 0)
            {
                if (isReal)
                {
                    balanceValueText.text = Format.ToDollarFormat(userAmount, 1);
                }
                else
                {
                    balanceValueText.text = Format.ToDollarFormat(userAmount, 1, false);
                }
            }

            // bblindAmount is read only in the normal branch, so the blitz minimum in
            // UpdateBuyInfo uses whatever value it already holds.
            if (_data.HasField("bblindAmount"))
            {
                bblindAmount = Format.ToInt(_data["bblindAmount"]);
            }
        }
        else if (buyInPopupType == BUYIN_POPUP_TYPE.BUYIN_FOR_BLITZ)
        {
            if (_data.HasField("tableName"))
                gameInfoTitleText.GetComponent<Text>().text = Format.ToString(_data["tableName"]);

            if (_data.HasField("runningCnt"))
                runningCnt = Format.ToInt(_data["runningCnt"]);

            // Every blitz opening starts the table counter again at one.
            numberOftables = "1";
        }

        UpdateBuyInfo();
    }

    /// <summary>
    /// Fill for a seated player. It reads the same amounts as SetBuyChips plus the reduce-stack
    /// flags, but has no playType override, and it ends in UpdateBuyInfo.
    /// </summary>
    void SetOneTimeTopUp()
    {
        if (_data.HasField("mode"))
        {
            isReal = (Format.ToString(_data["mode"]) == "real");
            currencyText.gameObject.SetActive(isReal);
        }

        if (_data.HasField("displayMin")) {
            displayMin = Format.ToInt(_data["displayMin"]);
        }

        if (_data.HasField("displayMax")) {
            displayMax = Format.ToLong(_data["displayMax"]) > int.MaxValue ? int.MaxValue : Format.ToInt(_data["displayMax"]);
        }

        if (_data.HasField("defaultBuyin"))
        {
            defaultAmount = Format.ToInt(_data["defaultBuyin"]);
        }

        if (_data.HasField("userAmount")) {
            userAmount = Format.ToLong(_data["userAmount"]);
        }

        if (_data.HasField("tableName"))
            tableValueText.text = Format.ToString(_data["tableName"]);

        if (_data.HasField("stakesText")) {
            stakesValueText.text = Format.ToString(_data["stakesText"]);
        }

        if (_data.HasField("isAlwaysReduceChip"))
        {
            isAlwaysReduceChip = Format.ToBool(_data["isAlwaysReduceChip"]);
        }

        if(_data.HasField("isOneTimeTopUp"))
        {
            isOneTimeTopUp = Format.ToBool(_data["isOneTimeTopUp"]);
        }

        if (_data.HasField("currentBalance")) {
            currentBalance = Format.ToInt(_data["currentBalance"]);
        }

        // The table chips are shown only when positive; ClearBuyInPopup otherwise leaves the label
        // empty.
        if (currentBalance > 0)
        {
            yourMoneyValueText.text = Format.KeyPadCommmaFormat(Format.CentFixFormat(currentBalance), isReal);
        }

        if (userAmount >= 0)
        {
            if (isReal) {
                balanceValueText.text = Format.ToDollarFormat(userAmount, 1);
            } else {
                balanceValueText.text = Format.ToDollarFormat(userAmount, 1, false);
            }
        }

        if (_data.HasField("bblindAmount")) {
            bblindAmount = Format.ToInt(_data["bblindAmount"]);
        }

        if (isAllinOrFoldMode)
        {
            if (alwaysReduceChipCheckBtn != null)
            {
                alwaysReduceChipCheckBtn.GetComponent<Toggle>().isOn = isAlwaysReduceChip;
            }

            // The reduce target must lie between displayMax and currentBalance - 1. If
            // currentBalance is at most displayMax that range is empty, so the field is locked.
            if (currentBalance <= displayMax) {
                reduceStackOneTimeAmount.GetComponent<TMP_InputField>().interactable = false;
            } else {
                reduceStackOneTimeAmount.GetComponent<TMP_InputField>().interactable = true;
            }
        }

        UpdateBuyInfo();
    }

    /// <summary>
    /// Works out the slider bounds, the starting amount and requestBuyChip for the current type,
    /// then enables or disables the button. An exception at any step is swallowed and validation is
    /// skipped.
    /// </summary>
    void UpdateBuyInfo()
    {
        try
        {
            if (buyInPopupType == BUYIN_POPUP_TYPE.BUYIN_FOR_BLITZ)
            {
                // If default, min and max are all zero, only the minimum is reset and maxBalance
                // keeps its previous value.
                if (defaultAmount == 0 && displayMin == 0 && displayMax == 0) {
                    minBalance = 0;
                } else {
                    minBalance = System.Math.Max(bblindAmount, displayMin);
                    maxBalance = System.Math.Min((int)userAmount, displayMax);
                }

                // For example, with userAmount 10000, defaultAmount 4000, displayMax 20000,
                // displayMin 1000 and bblind 200, the range becomes 1000 to 10000 and the start
                // value is 4000.
                long balance = System.Math.Min(System.Math.Min(userAmount, defaultAmount), displayMax);

                betSlider.minValue = minBalance;
                betSlider.maxValue = maxBalance;

                minValueText.text = Format.KeyPadCommmaFormat(Format.CentFixFormat(minBalance), isReal);
                maxValueText.text = Format.KeyPadCommmaFormat(Format.CentFixFormat(maxBalance), isReal);

                buyInAmountValueInput.GetComponent<TMP_InputField>().text = Format.KeyPadCommmaFormat(Format.CentFixFormat(balance));
                _updateBalance(balance);


                tableEntryValueText.text = numberOftables;

                betSlider.value = balance;
                requestBuyChip = balance;
            }
            else
            {
                // The minimum is at least 1, so a zero amount never falls inside a valid range.
                minBalance = System.Math.Max(displayMin, 1);

                maxBalance = System.Math.Min(displayMax, userAmount);

                // With displayMin 2000, displayMax 10000, userAmount 5000 and default 8000, the
                // range is 2000 to 5000 and the default is lowered to 5000. If userAmount were
                // 1500, every value would be set to zero and the button disabled.
                if (maxBalance <= 0 || userAmount < minBalance)
                {
                    defaultAmount = 0;
                    maxBalance = 0;
                    minBalance = 0;
                }
                else if (defaultAmount < minBalance)
                {
                    defaultAmount = minBalance;
                }
                else if (defaultAmount > maxBalance)
                {
                    defaultAmount = maxBalance;
                }

                defaultAmount = System.Math.Min(defaultAmount, userAmount);

                betSlider.minValue = minBalance;
                betSlider.maxValue = maxBalance;

                minValueText.text = Format.KeyPadCommmaFormat(Format.CentFixFormat(System.Math.Max(displayMin, minBalance)), isReal);
                // When the range was zeroed, the max label still shows the table limit rather than
                // 0.
                maxValueText.text = Format.KeyPadCommmaFormat(Format.CentFixFormat(maxBalance == 0 ? displayMax : maxBalance), isReal);

                buyInAmountValueInput.GetComponent<TMP_InputField>().text = Format.KeyPadCommmaFormat(Format.CentFixFormat(defaultAmount));
                _updateBalance(defaultAmount);

                requestBuyChip = (int)defaultAmount;
            }

            ValidateValueOfAmount(requestBuyChip);

        }
        catch (System.Exception e)
        {
           
        }
    }

    /// <summary>
    /// Disables both button and slider when the amount is zero, outside the range, above the user's
    /// funds, or the range maximum is zero. In this class only UpdateBuyInfo calls it, so later
    /// edits do not re-check the button.
    /// </summary>
    void ValidateValueOfAmount(long value)
    {
        if (value > maxBalance || value < minBalance || value > userAmount || maxBalance == 0 || value == 0)
        {
            buyInBtn.interactable = false;
            betSlider.interactable = false;
        }
        else
        {
            buyInBtn.interactable = true;
            betSlider.interactable = true;
        }
    }

    /// <summary>
    /// Raises a reduce amount below displayMax up to displayMax. The text uses long division by
    /// 100, so a displayMax of 2050 is written as 20.
    /// </summary>
    private void validateInputValueForReduceStack_(decimal value)
    {
        decimal inputValue = value;
        long fixedMinValue = displayMax;

        if (inputValue < fixedMinValue)
        {
            reduceStackOneTimeAmount.text = Format.KeyPadCommmaFormat((fixedMinValue / 100).ToString(), false);
            MoveTextEnd(reduceStackOneTimeAmount);
        }
    }

    /// <summary>
    /// Clamps the reduce amount to between displayMax and currentBalance - 1, checking the upper
    /// bound first. With currentBalance 5000 and displayMax 2000, "60" gives 4999, "10" gives 2000
    /// and "30.129" gives 3012, since the cast truncates.
    /// </summary>
    private long checkReduceStackValue_(string value)
    {
        decimal inputValue = decimal.Parse(value.Replace(",", "")) * 100;
        long fixedMaxValue = (currentBalance - 1);
        long fixedMinValue = displayMax;

        if (inputValue >= fixedMaxValue)
        {
            return fixedMaxValue;
        }
        else if (inputValue <= fixedMinValue)
        {
            return fixedMinValue;
        }

        return (long)inputValue;
    }

    /// <summary>
    /// Checks against the table limits rather than the slider range. On failure it shows the error
    /// on the active game channel's popup, moves the slider to the matching bound and returns
    /// false, which keeps the panel open.
    /// </summary>
    private bool checkAmount(decimal amount)
    {
        long fixedMinValue = displayMin;
        long fixedMaxValue = displayMax;

        if (amount < fixedMinValue)
        {
            string message = Format.ToString(Global.global.langCommonMessage["GC-buyin-error-higher-than-minimum"]);
            Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message, 0, () => { });
            _setAmount("min");

            return false;
        }
        else if (amount > fixedMaxValue)
        {
            string message = Format.ToString(Global.global.langCommonMessage["GC-buyin-error-lower-than-maximum"]);
            Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message, 0, () => { });
            _setAmount("max");

            return false;
        }

        return true;
    }

    /// <summary>
    /// Resets only the auto-close timer; a slide in progress continues.
    /// </summary>
    public void stopTimersAndAnimations()
    {
        openTime = 0;
    }
}
