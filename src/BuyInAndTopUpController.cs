/*
 * Edits the player's auto buy-in and auto top-up preferences. Each time the panel is enabled,
 * initPreference loads the buyInTopUp section of Global.global.preference into the toggles, input
 * fields and dim overlays. It then records that section as the baseline and makes a working copy.
 * Toggle and input listeners write every change into the working copy and turn Apply on only while
 * it differs from the baseline. Apply stores the working copy in the global preference and sends
 * it through RestConfiguration, Cancel reloads from the stored preference, and Start applies skin
 * colors and localized labels once.
 */
using System;
using System.Globalization;
using System.Linq;
using ElRaccoone.Promises;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuyInAndTopUpController : MonoBehaviour
{
    /// <summary>
    /// Toggles keyed by option name. The code reads isAutoBuyIn, BuyInNLPL, BuyInFixedLimit,
    /// BuyInMin, BuyInMax, BuyInBigBlinds and the matching isAutoTopUp and TopUp keys, and
    /// _OnValueChanged ignores any other key.
    /// </summary>
    public ToggleBtnDictionary buyInTopUp;
    /// <summary>
    /// Baseline taken from Global.global.preference by initPreference and again after a successful
    /// save. The Apply button is lit only while the working data differs from it.
    /// </summary>
    private JSONObject originalBuyInTopUpData = new JSONObject();
    /// <summary>
    /// Working data that the listeners edit. It holds top-level isAutoBuyIn and isAutoTopUp, plus
    /// buyIn and topUp objects with isNLPL, isFixedLimit, NLPLType, NLPLBlinds and FixedLimitBets.
    /// </summary>
    private JSONObject buyInTopUpData = new JSONObject();

    public TMP_InputField inputNLPLBlinds;
    public TMP_InputField inputFixedLimitBets;

    /// <summary>
    /// Overlays that mark parts of the buy-in section inactive. buyInDim covers the whole section
    /// when auto buy-in is off, and the two inner ones cover the NLPL or fixed-limit row when that
    /// option is off.
    /// </summary>
    public RectTransform buyInDim;
    public RectTransform buyinNLPLDim;
    public RectTransform buyinFixedLimitDim;

    public TMP_InputField topUpInputNLPL;
    public TMP_InputField topUpInputFixedLimitBets;

    /// <summary>
    /// Top-up counterparts of the buy-in overlays, driven the same way by isAutoTopUp, TopUpNLPL
    /// and TopUpFixedLimit.
    /// </summary>
    public RectTransform topUpDim;
    public RectTransform topUpNLPLDim;
    public RectTransform topUpFixedLimitDim;

    public TextMeshProUGUI headerTitle;

    public Text buyInTitle;
    public Text topUpTitle;

    public TextMeshProUGUI nlPl;

    public Text tableMinimum;
    public Text tableMaximum;
    public Text bigBlinds;
    public TextMeshProUGUI fixedLimit;
    public TextMeshProUGUI fixedLimitBigBlinds;
    public TextMeshProUGUI buyInInfo1;
    public TextMeshProUGUI buyInInfo2;

    public TextMeshProUGUI topUpNLPL;

    public Text topUpTableMinimum;
    public Text topUpTableMaximum;
    public Text topUpBigBlinds;
    public TextMeshProUGUI topUpFixedLimit;
    public TextMeshProUGUI topUpFixedLimitBigBlinds;

    public TextMeshProUGUI cancel;
    public TextMeshProUGUI apply;

    /// <summary>
    /// Set on the first UpdateSkinColor call, so the skin is applied at most once per instance.
    /// </summary>
    private bool isUpdated;
    public Button backBtn;
    public Button applyBtn;
    public Button cancelBtn;

    /// <summary>
    /// Filled by UpdateSkinColor and used by setApplyBtn to paint the Apply button and its label in
    /// the enabled or disabled state.
    /// </summary>
    private Color32 applyOnBtnColor;
    private Color32 applyOnBtnTextColor;
    private Color32 applyOffBtnColor;
    private Color32 applyOffBtnTextColor;

    // Start is called before the first frame update
    private void Start()
    {
        // Runs once, after the first OnEnable has already loaded the preference into the controls.
        UpdateSkinColor();
        SetLocalizableString();
    }

    private void OnEnable()
    {
        // Controls are filled before the listeners below are attached, so on the first enable
        // these assignments do not pass through the change handlers added here.
        initPreference();
        try
        {
            foreach (var options in buyInTopUp)
            {
                // Each toggle reports its own key, so one handler serves all of them.
                buyInTopUp[options.Key].onValueChanged.AddListener(a =>
                {
                    _OnValueChanged(buyInTopUp[options.Key], options.Key);
                });
            }

            //input NLPL listener
            inputNLPLBlinds.onValueChanged.AddListener(a =>
            {
                // Every keystroke stores the raw text in the working data and re-checks whether
                // Apply should be enabled.
                _OnInPutValueChanged(inputNLPLBlinds, "buyInNLPL");
            });

            inputNLPLBlinds.onEndEdit.AddListener(a =>
            {
                int value;
                // TryParse leaves value at 0 for empty or non-numeric text, so such input is
                // treated as below the minimum.
                int.TryParse(inputNLPLBlinds.text, out value);
                validateInput(value, "buyInNLPL");
            });

            // input fixedLimit listener
            inputFixedLimitBets.onValueChanged.AddListener(a =>
            {
                _OnInPutValueChanged(inputFixedLimitBets, "buyInFixedLimit");
            });

            inputFixedLimitBets.onEndEdit.AddListener(a =>
            {
                int value;
                int.TryParse(inputFixedLimitBets.text, out value);
                validateInput(value, "buyInFixedLimit");
            });

            //input NLPL listener
            topUpInputNLPL.onValueChanged.AddListener(a =>
            {
                _OnInPutValueChanged(topUpInputNLPL, "topUpNLPL");
            });

            topUpInputNLPL.onEndEdit.AddListener(a =>
            {
                int value;
                int.TryParse(topUpInputNLPL.text, out value);
                validateInput(value, "topUpNLPL");
            });

            // input fixedLimit listener
            topUpInputFixedLimitBets.onValueChanged.AddListener(a =>
            {
                _OnInPutValueChanged(topUpInputFixedLimitBets, "topUpFixedLimit");
            });

            topUpInputFixedLimitBets.onEndEdit.AddListener(a =>
            {
                int value;
                int.TryParse(topUpInputFixedLimitBets.text, out value);
                validateInput(value, "topUpFixedLimit");
            });
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Clamps a finished entry up to a floor: 20 for the NLPL fields and 5 for the fixed-limit
    /// fields. For example, typing 12 in the buy-in NLPL field and leaving it rewrites the text to
    /// 20, and a value equal to the floor is rewritten to the same text. Values above the floor
    /// stay as typed, with no upper limit here. The rewritten text reaches the working data through
    /// the field's onValueChanged listener.
    /// </summary>
    private void validateInput(int value, string limitType)
    {
        if (limitType == "buyInNLPL" || limitType == "topUpNLPL")
        {
            var min = 20;

            if (value <= min)
            {
                if (limitType == "buyInNLPL") inputNLPLBlinds.text = min.ToString();
                if (limitType == "topUpNLPL") topUpInputNLPL.text = min.ToString();
            }
        }
        else if (limitType == "buyInFixedLimit" || limitType == "topUpFixedLimit")
        {
            var min = 5;
            if (value <= min)
            {
                if (limitType == "buyInFixedLimit") inputFixedLimitBets.text = min.ToString();
                if (limitType == "topUpFixedLimit") topUpInputFixedLimitBets.text = min.ToString();
            }
        }
    }

    /// <summary>
    /// limitType picks which of the four fields of buyIn or topUp receives the text. Values are
    /// stored as strings, not numbers.
    /// </summary>
    private void _OnInPutValueChanged(TMP_InputField input, string limitType)
    {
        if (limitType == "buyInNLPL")
            buyInTopUpData["buyIn"].SetField("NLPLBlinds", input.text);
        else if (limitType == "buyInFixedLimit")
            buyInTopUpData["buyIn"].SetField("FixedLimitBets", input.text);
        else if (limitType == "topUpNLPL")
            buyInTopUpData["topUp"].SetField("NLPLBlinds", input.text);
        else if (limitType == "topUpFixedLimit")
            buyInTopUpData["topUp"].SetField("FixedLimitBets", input.text);

        // Equal counts plus no working pair missing from the baseline means both hold the same
        // key/value pairs; this is checked for buyIn and topUp only. For example, with a baseline
        // NLPLBlinds of "50", typing "5" differs and lights Apply, and typing back to "50" turns
        // it off again.
        if (buyInTopUpData["buyIn"].ToDictionary().Count == originalBuyInTopUpData["buyIn"].ToDictionary().Count &&
            !buyInTopUpData["buyIn"].ToDictionary().Except(originalBuyInTopUpData["buyIn"].ToDictionary()).Any() &&
            buyInTopUpData["topUp"].ToDictionary().Count == originalBuyInTopUpData["topUp"].ToDictionary().Count &&
            !buyInTopUpData["topUp"].ToDictionary().Except(originalBuyInTopUpData["topUp"].ToDictionary()).Any())
        {
            setApplyBtn(false);
            return;
        }

        setApplyBtn(true);
    }

    private void _OnValueChanged(Toggle toggle, string options)
    {
        // Boolean flag built from the toggle state, used by the on/off options below.
        var value = new JSONObject(toggle.isOn);

        switch (options)
        {
            // Buy-In
            case "BuyInMin":
                // The three type toggles write their type without reading isOn.
                buyInTopUpData["buyIn"].SetField("NLPLType", "Min");
                break;

            case "BuyInMax":
                buyInTopUpData["buyIn"].SetField("NLPLType", "Max");
                break;

            case "BuyInBigBlinds":
                buyInTopUpData["buyIn"].SetField("NLPLType", "BigBlinds");
                break;
            case "isAutoBuyIn":
                buyInTopUpData["isAutoBuyIn"] = value;
                // With auto buy-in off, the whole section is dimmed; with it on, only the rows
                // whose own option is off are dimmed.
                buyInDim.gameObject.SetActive(!toggle.isOn);

                if (toggle.isOn)
                {
                    if (!buyInTopUp["BuyInNLPL"].isOn) buyinNLPLDim.gameObject.SetActive(true);

                    if (!buyInTopUp["BuyInFixedLimit"].isOn)
                        buyinFixedLimitDim.gameObject.SetActive(true);
                }
                else
                {
                    // The section overlay already covers these rows, so the inner overlays are
                    // hidden.
                    buyinNLPLDim.gameObject.SetActive(false);
                    buyinFixedLimitDim.gameObject.SetActive(false);
                }

                break;

            case "BuyInNLPL":
                buyInTopUpData["buyIn"]["isNLPL"] = value;
                buyinNLPLDim.gameObject.SetActive(!toggle.isOn);
                break;

            case "BuyInFixedLimit":
                buyInTopUpData["buyIn"]["isFixedLimit"] = value;
                buyinFixedLimitDim.gameObject.SetActive(!toggle.isOn);
                break;

            // Top-Up
            case "isAutoTopUp":
                buyInTopUpData["isAutoTopUp"] = value;
                topUpDim.gameObject.SetActive(!toggle.isOn);

                if (toggle.isOn)
                {
                    if (!buyInTopUp["TopUpNLPL"].isOn) topUpNLPLDim.gameObject.SetActive(true);

                    if (!buyInTopUp["TopUpFixedLimit"].isOn)
                        topUpFixedLimitDim.gameObject.SetActive(true);
                }
                else
                {
                    topUpNLPLDim.gameObject.SetActive(false);
                    topUpFixedLimitDim.gameObject.SetActive(false);
                }

                break;

            case "TopUpMin":
                buyInTopUpData["topUp"].SetField("NLPLType", "Min");
                break;

            case "TopUpMax":
                buyInTopUpData["topUp"].SetField("NLPLType", "Max");
                break;

            case "TopUpBigBlinds":
                buyInTopUpData["topUp"].SetField("NLPLType", "BigBlinds");
                break;

            case "TopUpNLPL":
                buyInTopUpData["topUp"]["isNLPL"] = value;
                topUpNLPLDim.gameObject.SetActive(!toggle.isOn);
                break;

            case "TopUpFixedLimit":
                buyInTopUpData["topUp"]["isFixedLimit"] = value;
                topUpFixedLimitDim.gameObject.SetActive(!toggle.isOn);
                break;
        }

        // Unlike the input handler, this check also compares the top-level fields, so isAutoBuyIn
        // and isAutoTopUp count as changes.
        if (buyInTopUpData.ToDictionary().Count == originalBuyInTopUpData.ToDictionary().Count &&
            !buyInTopUpData.ToDictionary().Except(originalBuyInTopUpData.ToDictionary()).Any() &&
            buyInTopUpData["buyIn"].ToDictionary().Count == originalBuyInTopUpData["buyIn"].ToDictionary().Count &&
            !buyInTopUpData["buyIn"].ToDictionary().Except(originalBuyInTopUpData["buyIn"].ToDictionary()).Any() &&
            buyInTopUpData["topUp"].ToDictionary().Count == originalBuyInTopUpData["topUp"].ToDictionary().Count &&
            !buyInTopUpData["topUp"].ToDictionary().Except(originalBuyInTopUpData["topUp"].ToDictionary()).Any())
        {
            setApplyBtn(false);
            return;
        }

        setApplyBtn(true);
    }

    /// <summary>
    /// Loads the stored buyInTopUp preference into every control, then resets the baseline and
    /// working copy. Assigning isOn or text fires the controls' change events once listeners exist.
    /// So on Cancel the handlers first edit the old working data, which is replaced only at the
    /// end, after all controls are set.
    /// </summary>
    private void initPreference()
    {
        buyInTopUp["isAutoBuyIn"].isOn = Format.ToBool(Global.global.preference["buyInTopUp"]["isAutoBuyIn"]);

        buyInTopUp["BuyInNLPL"].isOn = Format.ToBool(Global.global.preference["buyInTopUp"]["buyIn"]["isNLPL"]);

        buyInTopUp["BuyInFixedLimit"].isOn = Format.ToBool(Global.global.preference["buyInTopUp"]["buyIn"]["isFixedLimit"]);

        inputNLPLBlinds.text =
            Format.ToString(Global.global.preference["buyInTopUp"]["buyIn"]["NLPLBlinds"]);
        inputFixedLimitBets.text =
            Format.ToString(Global.global.preference["buyInTopUp"]["buyIn"]["FixedLimitBets"]);

        // Inner overlays are only switched on here, for rows whose option is off while auto buy-in
        // is on.
        buyInDim.gameObject.SetActive(!buyInTopUp["isAutoBuyIn"].isOn);

        if (buyInTopUp["isAutoBuyIn"].isOn && !buyInTopUp["BuyInNLPL"].isOn) buyinNLPLDim.gameObject.SetActive(true);

        if (buyInTopUp["isAutoBuyIn"].isOn && !buyInTopUp["BuyInFixedLimit"].isOn)
            buyinFixedLimitDim.gameObject.SetActive(true);

        buyInTopUp["isAutoTopUp"].isOn = Format.ToBool(Global.global.preference["buyInTopUp"]["isAutoTopUp"]);

        topUpInputNLPL.text =
            Format.ToString(Global.global.preference["buyInTopUp"]["topUp"]["NLPLBlinds"]);
        topUpInputFixedLimitBets.text =
            Format.ToString(Global.global.preference["buyInTopUp"]["topUp"]["FixedLimitBets"]);

        buyInTopUp["TopUpNLPL"].isOn =
            Format.ToBool(Global.global.preference["buyInTopUp"]["topUp"]["isNLPL"]);

        buyInTopUp["TopUpFixedLimit"].isOn =
            Format.ToBool(Global.global.preference["buyInTopUp"]["topUp"]["isFixedLimit"]);

        topUpDim.gameObject.SetActive(!buyInTopUp["isAutoTopUp"].isOn);
        if (buyInTopUp["isAutoTopUp"].isOn && !buyInTopUp["TopUpNLPL"].isOn) topUpNLPLDim.gameObject.SetActive(true);
        if (buyInTopUp["isAutoTopUp"].isOn && !buyInTopUp["TopUpFixedLimit"].isOn)
            topUpFixedLimitDim.gameObject.SetActive(true);

        // An NLPLType other than Min, Max or BigBlinds leaves the type toggles as they were.
        switch (Format.ToString(Global.global.preference["buyInTopUp"]["buyIn"]["NLPLType"]))
        {
            case "Min":
                buyInTopUp["BuyInMin"].isOn = true;
                break;

            case "Max":
                buyInTopUp["BuyInMax"].isOn = true;
                break;

            case "BigBlinds":
                buyInTopUp["BuyInBigBlinds"].isOn = true;
                break;
        }

        switch (Format.ToString(Global.global.preference["buyInTopUp"]["topUp"]["NLPLType"]))
        {
            case "Min":
                buyInTopUp["TopUpMin"].isOn = true;
                break;

            case "Max":
                buyInTopUp["TopUpMax"].isOn = true;
                break;

            case "BigBlinds":
                buyInTopUp["TopUpBigBlinds"].isOn = true;
                break;
        }

        // The baseline is the object stored in the preference, and listener edits target
        // buyInTopUpData, which comes from Copy().
        originalBuyInTopUpData = Global.global.preference["buyInTopUp"];
        buyInTopUpData = originalBuyInTopUpData.Copy();
    }

    /// <summary>
    /// Disabling the Button component blocks clicks, while the colors from UpdateSkinColor show the
    /// state.
    /// </summary>
    private void setApplyBtn(bool isAvailable)
    {
        applyBtn.GetComponent<Image>().color = isAvailable ? applyOnBtnColor : applyOffBtnColor;
        apply.color = isAvailable ? applyOnBtnTextColor : applyOffBtnTextColor;
        applyBtn.enabled = isAvailable;
    }

    public void OnClickCancelButton()
    {
        // Reloading from the stored preference discards unsaved edits and resets the baseline.
        initPreference();
    }

    public void OnClickApplyButton()
    {
        // The spinner is turned off in Finally, on success or failure.
        CommonUiLoading.loading.spinOn();

        // The global preference is replaced before the server confirms the save. If the request
        // fails, the last saved values are put back.
        Global.global.preference["buyInTopUp"] = buyInTopUpData;
        RestConfiguration.restConfiguration.setPreference(Global.global.preference).Then(() =>
        {
            // After a save, the stored preference becomes the new baseline, so Apply turns off
            // until the next edit.
            setApplyBtn(false);
            originalBuyInTopUpData = Global.global.preference["buyInTopUp"];
            buyInTopUpData = originalBuyInTopUpData.Copy();
        }).Catch(rej =>
        {
            // Only the global preference is rolled back; the working data keeps the edits, and the
            // Apply button state is left as it was.
            Global.global.preference["buyInTopUp"] = originalBuyInTopUpData;
        }).Finally(() =>
        {
            CommonUiLoading.loading.spinOff();
        });
    }

    public void UpdateSkinColor()
    {
        // Later calls return at once, even when colorConfig was null on the first call and nothing
        // was painted.
        if (isUpdated)
            return;

        isUpdated = true;

        if (Global.global.colorConfig != null)
        {
            // Fallback colors used when colorConfig lacks the common or settings section.
            var mainBg = "#102544";
            var buttonTextWhite = "#ffffff";
            var buttonBg = "#ff0000";
            var logoTextRed = "#ffffff";
            var applyOffBtn = "#a3a3a3";
            var applyOffBtnText = "#666666";
            var cancelBtnColor = "#525252";
            var dimColor = "#10254466";

            // The dim color and the back, Apply-label and cancel colors come from the settings
            // section, while common supplies the background and the enabled Apply color.
            if (Global.global.colorConfig.HasField("settings"))
                dimColor = Format.ToString(Global.global.colorConfig["settings"]["buyInTopUp"]["dim"]);
            if (Global.global.colorConfig.HasField("common"))
            {
                mainBg = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
                buttonBg = Format.ToString(Global.global.colorConfig["common"]["buttonBg"]);
            }

            if (Global.global.colorConfig.HasField("settings"))
            {
                buttonTextWhite = Format.ToString(Global.global.colorConfig["settings"]["backBtn"]);
                logoTextRed =
                    Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["applyOnBtnText"]);
                applyOffBtn =
                    Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["applyOffBtn"]);
                applyOffBtnText =
                    Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["applyOffBtnText"]);
                cancelBtnColor = Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["cancelBtn"]);
            }

            headerTitle.GetComponentInParent<Image>().color = Format.ParseColor32(mainBg);

            applyOnBtnColor = Format.ParseColor32(buttonBg);
            applyOnBtnTextColor = Format.ParseColor32(logoTextRed);
            applyOffBtnColor = Format.ParseColor32(applyOffBtn);
            applyOffBtnTextColor = Format.ParseColor32(applyOffBtnText);

            GetComponent<Image>().color = Format.ParseColor32(mainBg);
            backBtn.GetComponent<Image>().color = Format.ParseColor32(buttonTextWhite);

            // Apply starts in its disabled colors, matching a panel with no edits yet.
            applyBtn.GetComponent<Image>().color = Format.ParseColor32(applyOffBtn);
            apply.color = Format.ParseColor32(applyOffBtnText);

            cancelBtn.GetComponent<Image>().color = Format.ParseColor32(cancelBtnColor);

            // All six overlays share one dim color.
            buyInDim.GetComponent<Image>().color = Format.ParseColor32(dimColor);
            buyinFixedLimitDim.GetComponent<Image>().color = Format.ParseColor32(dimColor);
            buyinNLPLDim.GetComponent<Image>().color = Format.ParseColor32(dimColor);

            topUpDim.GetComponent<Image>().color = Format.ParseColor32(dimColor);
            topUpFixedLimitDim.GetComponent<Image>().color = Format.ParseColor32(dimColor);
            topUpNLPLDim.GetComponent<Image>().color = Format.ParseColor32(dimColor);
        }
    }

    public void SetLocalizableString()
    {
        // Labels come from three language tables. The minimum and maximum labels are title-cased
        // by the current culture's rules, and the button captions are trimmed and upper-cased.
        var lang = Global.global.langDesktopWebsiteView1["table-options_new"];
        var langDefaultBuyIn = Global.global.langDesktopWebsiteView2;
        var langGameView = Global.global.langGameView;
        var textInfo = CultureInfo.CurrentCulture.TextInfo;

        headerTitle.SetText(Format.ToString(lang["buyin-and-topup"]), true);
        buyInTitle.text = Format.ToString(lang["auto-buy-in"]);
        topUpTitle.text = Format.ToString(lang["auto-top-up"]);
        nlPl.SetText(Format.ToString(lang["nlpl"]), true);
        tableMinimum.text = textInfo.ToTitleCase(Format.ToString(lang["table-minimum"]));
        tableMaximum.text = textInfo.ToTitleCase(Format.ToString(lang["table-maximum"]));
        bigBlinds.text = Format.ToString(langDefaultBuyIn["defaultbuyin"]["bb"]);
        fixedLimit.SetText(Format.replaceNewLine(Format.ToString(langDefaultBuyIn["global-common"]["Fixed Limit"])), true);
        fixedLimitBigBlinds.text = Format.ToString(langDefaultBuyIn["defaultbuyin"]["bb"]);
        buyInInfo1.SetText(Format.ToString(lang["buy-in-info-1"]), true);
        buyInInfo2.SetText(Format.ToString(lang["buy-in-info-2"]), true);

        topUpTableMinimum.text = textInfo.ToTitleCase(Format.ToString(lang["table-minimum"]));
        topUpTableMaximum.text = textInfo.ToTitleCase(Format.ToString(lang["table-maximum"]));
        topUpBigBlinds.text = Format.ToString(langDefaultBuyIn["defaultbuyin"]["bb"]);
        topUpFixedLimit.SetText(Format.replaceNewLine(Format.ToString(langDefaultBuyIn["global-common"]["Fixed Limit"])), true);
        topUpFixedLimitBigBlinds.text = Format.ToString(langDefaultBuyIn["defaultbuyin"]["bb"]);

        cancel.SetText(Format.ToString(langGameView["buy"]["cancel-btn"]).Trim().ToUpper(), true);
        apply.SetText(Format.ToString(langGameView["buy"]["apply"]).Trim().ToUpper(), true);
    }
}
