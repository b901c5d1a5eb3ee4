/*
 * Shared numeric keypad popup. OpenKeyPadPopup stores the caller's callback and options, decides
 * whether decimals are allowed, and shows the panel over a dim. Digit, dot and delete presses edit
 * the string keyPadValue. After each edit, UpdateKeyPadValue reformats the display and enables or
 * disables the OK, delete and dot buttons against the optional min and max. OK parses the string
 * and hands the number to the callback before closing, while cancel closes without calling it.
 * Buttons are looked up by GameObject name in keyPadBtns, which OnEnable fills from the panel's
 * children.
 */
using lib_poker;
using static lib_pokerrule;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

// 공유 키패드
public class CommonUiKeyPad : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so the last instance to wake replaces any earlier one.
    /// </summary>
    public static CommonUiKeyPad keyPad;

    private const string BTN_DEL = "KeyPadBtn_del";
    private const string BTN_DOT = "KeyPadBtn_dot";
    private const string BTN_OK = "OKBtn";

    public RectTransform keyPadPanel;
    public Text keyPadText;
    public RectTransform keyPadBg;
    public RectTransform delBtn;
    public Button cancelBtn;
    public RectTransform okBtn;
    public TextMeshProUGUI okBtnText;
    
    [HideInInspector]
    public Dictionary<string, Button> keyPadBtns = new Dictionary<string, Button>();
    
    /// <summary>
    /// Index into Kpoker.kpoker.gView, read from the "channel" option on each open; it is -1 until
    /// the first open.
    /// </summary>
    private int channel = -1;
    /// <summary>
    /// The text as typed, with at most one dot; the display shows a formatted copy of it.
    /// </summary>
    private string keyPadValue;
    private JSONObject _options;
    private callbackOpenKeyPadPopup keyPadPopupCallback;
    /// <summary>
    /// When true, dot presses are ignored and SetEnabledBtnWithName refuses to enable the dot
    /// button.
    /// </summary>
    private bool isDotBtnNotAvailable = true;
    private Button[] allButtons;
    private bool isReal = true;
    /// <summary>
    /// While true, the next digit press replaces the current value instead of appending to it, so a
    /// preset value is overwritten by the first digit typed. Open, close, OK and cancel set it back
    /// to true.
    /// </summary>
    private bool clickedFirst = true;
    private bool isUpdated = false;

    public delegate void callbackOpenKeyPadPopup(double keyPadValue);

    void Awake() {
        keyPad = this;
    }

	void Start()
	{
        // Runs after OnEnable has filled keyPadBtns, so the loop in UpdateSkinColor sees the pad
        // buttons.
        UpdateSkinColor();
	}

    void OnEnable() {
        // Add button itme to trigger skin color update
        allButtons = keyPadPanel.GetComponentsInChildren<Button>();

        foreach (Button button in allButtons) {
            // Keyed by GameObject name, which is how BTN_DEL, BTN_DOT and BTN_OK find their
            // buttons; a duplicate name keeps the last button found.
            keyPadBtns[button.gameObject.name] = button;
            button.interactable = true;
        }

        clickedFirst = true;
    }

    // 키패드 팝업 오픈
    public void OpenKeyPadPopup(string value, JSONObject options, callbackOpenKeyPadPopup _callback) {
        clickedFirst = true;
        keyPadPanel.gameObject.SetActive(true);
        GetComponent<CommonUiLoading>().showDim(true);
        keyPadPopupCallback = _callback;
        _options = options;
        channel = Format.ToInt(options["channel"]);
        // && binds tighter than ||. Decimals are off when the table is neither a cash category nor
        // a cage channel allowing digits, and always off for a blitz satellite.
        isDotBtnNotAvailable = !pokerrule.isCashCategory(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category) && !pokerrule.isCageAndAllowedDigit(channel) || pokerrule.isBlitzSatellite(channel);
        // Passed to KeyPadCommmaFormat; true only for real mode in the cash or rush category.
        isReal = Format.ToString(_options["mode"]) == "real" && (Format.ToString(_options["category"]) == "cash" || Format.ToString(_options["category"]) == "rush");
        // InitSetting must run first so UpdateKeyPadValue validates the value passed in, not the
        // one left from the last open.
        InitSetting(value);
        UpdateKeyPadValue();
    }

    // 키패드 팝업 종료
    public void CloseKeyPadPopup() {
        keyPadPanel.gameObject.SetActive(false);
        GetComponent<CommonUiLoading>().showDim(false);
        ClearKeyPad();
        clickedFirst = true;
    }

    // oK
    public void OnOKBtnClicked() {
        clickedFirst = true;
        // Removes every character that is not a digit or a dot, then parses with the invariant
        // culture, so separators or symbols in keyPadValue never reach the parser.
        double value = double.Parse(System.Text.RegularExpressions.Regex.Replace(keyPadValue, "[^0-9\\.]", ""), System.Globalization.CultureInfo.InvariantCulture);

        // The callback runs before the popup closes, so the panel and dim are still active while
        // it runs.
        keyPadPopupCallback(value);
        CloseKeyPadPopup();
    }

    // cancel
    public void OnCancelBtnClicked() {
        clickedFirst = true;
        keyPadPanel.gameObject.SetActive(false);
        GetComponent<CommonUiLoading>().showDim(false);
        ClearKeyPad();
    }

    // 숫자버튼 클릭
    public void OnKeyPadBtnClicked(string btnValue) {
        if(btnValue == ".") {
            // Refused when a dot is already present, when nothing is typed yet, or when decimals
            // are disabled for this table.
            if (keyPadValue.Split('.').Length > 1 || keyPadValue.Length == 0 || isDotBtnNotAvailable) {
                return;
            }
            keyPadValue += btnValue;
            SetDisabledBtnWithName(BTN_DOT);
        }
        else if(btnValue == BTN_DEL) {
            OnKeyPadDeleteBtnClicked();
        }
        else {
            // First digit after opening clears the preset: a preset of 500 followed by 7 gives 7,
            // not 5007.
            if (clickedFirst) {
                keyPadValue = "";
                clickedFirst = false;

                // btnDot init
                SetEnabledBtnWithName(BTN_DOT);
            }
                
            if (keyPadValue.IndexOf('.') > 0) {
                if (keyPadValue.Split('.')[0].Length > 8 && keyPadValue.Split('.')[1] == null) {
                    return;
                }
                SetEnabledBtnWithName(BTN_DOT);
            }
            else {
                // Without a dot, the value holds at most seven digits: 1234567 plus 8 is refused
                // because the length 7 already exceeds 6.
                if(keyPadValue.Length > 6) {
                    return;
                }
            }
            
            string candicationValue = keyPadValue;
            string[] array = candicationValue.Split('.');
            // Limits the fraction to two places: 12.3 plus 4 gives 12.34, and 12.34 plus 5 is
            // refused.
            if (array.Length == 2 && array[1].Length >= 2) {
                return;
            }

            // A lone zero is replaced, so the value never starts with 0 followed by another digit.
            if(keyPadValue == "0") {
                keyPadValue = btnValue;
            }
            else {
                keyPadValue += btnValue;
            }
        }
        
        // An empty value falls back to 0 without refreshing the display.
        if(keyPadValue.Length == 0) {
            keyPadValue = "0";
        }
        else {
            UpdateKeyPadValue();
        }

        // Once typing has started, the dot button follows whether a dot is present;
        // SetEnabledBtnWithName still keeps it off when decimals are disabled.
        if (!clickedFirst) {
            if (keyPadValue.IndexOf('.') == -1) {
                SetEnabledBtnWithName(BTN_DOT);
            }
            else {
                SetDisabledBtnWithName(BTN_DOT);
            }
        }
    }

    // 숫자 DEL 버튼 클릭
    public void OnKeyPadDeleteBtnClicked() {
        // Marks typing as started, so a digit pressed after a delete appends instead of clearing
        // the value.
        clickedFirst = false;
        if (keyPadValue.Length > 0) {
            keyPadValue = keyPadValue.Substring(0, keyPadValue.Length - 1);
        }
        else {
            // Nothing is left to delete, so delete and dot are turned off.
            keyPadValue = "";
            SetDisabledBtnWithName(BTN_DEL);
            SetDisabledBtnWithName(BTN_DOT);
        }

        if (keyPadValue.IndexOf('.') == -1) {
            SetEnabledBtnWithName(BTN_DOT);
        }

        UpdateKeyPadValue();
    }

    public void UpdateSkinColor() {
        // Colours are applied once per instance. isUpdated is set before the config check, so if
        // Global.global or its colorConfig is missing at that moment, no colours are applied and
        // later calls do not retry.
        if(isUpdated) {
            return;
        }
        isUpdated = true;

        if (Global.global != null && Global.global.colorConfig != null) {
            // Defaults used when a section is absent; a section that exists replaces all of its
            // colours.
            string commonMainBgColor = "#102544";
            string commonUiKeyPadOKBtnTextColor = "#ffffff";
            string commonUiKeyPadPadBtnBgColor = "#ffffff";
            string commonUiKeyPadPadBtnTextColor = "#102544";
            string commonUiKeyPadDelBtnIconColor = "#102544";
            string commonUiKeyPadOKBtnBgColor = "#102544";
            string commonUiKeyPadCancelBtnBgColor = "#484848";


            if (Global.global.colorConfig.HasField("common")) {
                commonMainBgColor = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
            }
            if (Global.global.colorConfig.HasField("commonUiKeyPad")) {
                commonUiKeyPadOKBtnTextColor = Format.ToString(Global.global.colorConfig["commonUiKeyPad"]["okBtnText"]);
                commonUiKeyPadPadBtnBgColor = Format.ToString(Global.global.colorConfig["commonUiKeyPad"]["padBtnBg"]);
                commonUiKeyPadPadBtnTextColor = Format.ToString(Global.global.colorConfig["commonUiKeyPad"]["padBtnText"]);
                commonUiKeyPadDelBtnIconColor = Format.ToString(Global.global.colorConfig["commonUiKeyPad"]["delBtnIcon"]);
                commonUiKeyPadOKBtnBgColor = Format.ToString(Global.global.colorConfig["commonUiKeyPad"]["okBtnBg"]);
                commonUiKeyPadCancelBtnBgColor = Format.ToString(Global.global.colorConfig["commonUiKeyPad"]["cancelBtnBg"]);
                
            }

            // keypad
            keyPadBg.GetComponent<Image>().color = Format.ParseColor32(commonMainBgColor);

            // keypad btn
            okBtnText.color = Format.ParseColor32(commonUiKeyPadOKBtnTextColor);
            // Every button found in OnEnable gets the pad background and, if it has a Text child,
            // the pad text colour.
            foreach (KeyValuePair<string, Button> kvp in keyPadBtns) {
                // btn bgcolor
                keyPadBtns[kvp.Key].GetComponent<Image>().color = Format.ParseColor32(commonUiKeyPadPadBtnBgColor);
                // btn text color
                if(keyPadBtns[kvp.Key].GetComponentInChildren<Text>() != null) {
                    keyPadBtns[kvp.Key].GetComponentInChildren<Text>().color = Format.ParseColor32(commonUiKeyPadPadBtnTextColor);
                }
            }
            delBtn.GetComponent<Image>().color = Format.ParseColor32(commonUiKeyPadDelBtnIconColor);

            // OKBtn, cancelBtn
            cancelBtn.GetComponent<Image>().color = Format.ParseColor32(commonUiKeyPadCancelBtnBgColor);
            okBtn.GetComponent<Image>().color = Format.ParseColor32(commonUiKeyPadOKBtnBgColor);

		}
    }
    private void InitSetting(string value) {
        keyPadValue = value;
        string category = Format.ToString(_options["category"]);

        // category에 따라 업드롭 버튼 활성화
        if (category != null && !pokerrule.isCashCategory(category)) {
            // Non-cash categories start with the dot off; a null category leaves the dot state
            // unchanged.
            SetDisabledBtnWithName(BTN_DOT);
        }
    }

    // keyPadText 업데이트 
    private void UpdateKeyPadValue() {
        if (keyPadValue.Length > 0) {
            // Parsed through decimal with the invariant culture, so keyPadValue must read as a
            // plain number with a dot as the decimal separator.
            double value = (double)decimal.Parse(keyPadValue.Replace("/[\\$,]/gi",""), System.Globalization.CultureInfo.InvariantCulture);

            // min and max are given in cents and divided by 100 before comparing: min 150 and max
            // 10000 accept values from 1.5 to 100.
            if (_options["min"] && _options["max"]) {
                double min;
                double max;
                decimal tmpMin = Format.ToDecimal(_options["min"]);
                tmpMin /= 100;
                decimal tmpMax = Format.ToDecimal(_options["max"]);
                tmpMax /= 100;
                min = (double)tmpMin;
                max = (double)tmpMax;

                // warning on <min or 0
                if (value < min || value == 0 || keyPadValue.Length == 0) {
                    SetDisabledBtnWithName(BTN_OK);
                }
                else {
                    // over max
                    if (value > max) {
                        // Above max, the typed value is replaced by the formatted max and OK stays
                        // enabled; with max 20000, typing 250 shows the max.
                        keyPadValue = Format.CentFixFormat(Format.ToInt(_options["max"]), false);
                        SetEnabledBtnWithName(BTN_OK);
                    }
                    else {
                        // show with big
                        if (value >= min) {
                            SetEnabledBtnWithName(BTN_OK);
                        }
                    }
                }

                keyPadText.text = Format.KeyPadCommmaFormat(keyPadValue, isReal);
            }
            else {
                // Without both bounds, any non-negative value enables OK.
                if (value >= 0) {
                    keyPadText.text = Format.KeyPadCommmaFormat(keyPadValue, isReal);
                    SetEnabledBtnWithName(BTN_OK);
                }
                else {
                    keyPadText.text = "";
                    SetDisabledBtnWithName(BTN_OK);
                }
            }

            SetEnabledBtnWithName(BTN_DEL);
        }
        else {
            // Empty input disables OK, delete and dot together.
            keyPadText.text = "";
            SetDisabledBtnWithName(BTN_OK);
            SetDisabledBtnWithName(BTN_DEL);
            SetDisabledBtnWithName(BTN_DOT);
        }
    }

    // 키패드창 초기화
    private void ClearKeyPad() {
        // Only refreshes the display and buttons from the current value; keyPadValue itself is
        // kept until the next open replaces it.
        UpdateKeyPadValue();
    }

    // 키패드 버튼 활성화
    private void SetEnabledBtnWithName(string btnName) {
        // The name must belong to a button found in OnEnable, because the dictionary indexer
        // throws for an unknown key.
        if (keyPadBtns[btnName] != null) {
            // Dot stays off whenever decimals are disabled, whichever path asks to enable it.
            if(btnName == BTN_DOT && isDotBtnNotAvailable) {
                return;
            }
            keyPadBtns[btnName].interactable = true;
        }
    }

    // 키패드 버튼 비활성화
    private void SetDisabledBtnWithName(string btnName) {
        if (keyPadBtns[btnName] != null) {
            keyPadBtns[btnName].interactable = false;
        }
    }
}
