/*
 * Drives a settings screen where the player must type a confirmation word before the disable
 * button turns on. The input is checked on every change, without regard to case, against the
 * stored word: a match lights the button and hides the error line, and anything else keeps the
 * button dim. Pressing the lit button opens a reason popup. Its send and close callbacks both
 * reset this screen and post the restriction request, with the loading spinner shown until the
 * request settles. Colours are read once from the shared colour config and cached, so the button
 * can later switch between its on and off looks.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using ElRaccoone.Promises;
using BestHTTP.JSON;

using System;



public class DisableAccountController : MonoBehaviour {
    public RectTransform header;
    public TextMeshProUGUI title;
    public Button backBtn;
    public TextMeshProUGUI daMsg1;
    public TMP_InputField daInput;
    public RectTransform errorMsgTransform;
    public TextMeshProUGUI errorMsg;
    public TextMeshProUGUI daMsg2;
    public TextMeshProUGUI daMsg3;
    public Button disableBtn;
    public TextMeshProUGUI disableBtnLabel;
    public Button cancelBtn;
    public RectTransform disableAccountPopupPanel;

    /// <summary>
    /// Guards UpdateSkinColor so the colour config is applied only once per instance.
    /// </summary>
    private bool isUpdated = false;

    /// <summary>
    /// The typed text is lowercased before comparing, so this must stay lowercase for a match to be
    /// possible; it also serves as the language key for the disable button caption.
    /// </summary>
    const string confirmWord = "disable";

    /// <summary>
    /// Cached on and off colours filled by UpdateSkinColor and read by setDisableBtn; if the colour
    /// config is null they keep their default values.
    /// </summary>
    private Color32 disableOnBtnColor;
    private Color32 disableOnBtnTextColor;
    private Color32 disableOffBtnColor;
    private Color32 disableOffBtnTextColor;

    public RectTransform lobbyCanvas;

	// Start is called before the first frame update
	void Start() {
        // Colours must be cached before Init runs, because Init's setDisableBtn paints the button
        // from these cached fields.
        UpdateSkinColor();
        SetLocalizableString();
        Init();
    }

    public void OnClickDisableBtn() {
        OpenDisableAccountPopup();
    }

    public void OnClickCancelBtn() {
        Init();
    }

    public void OnValueChangedTemporaryBanDayInput() {
        if(daInput.text != "") {
            // Example: "DISABLE" lowercases to "disable" and matches, so the button turns on;
            // "disab" does not match, so the button stays off and the error line shows.
            if(String.Compare(daInput.text.ToLower(), confirmWord) == 0) {
                setDisableBtn(true);
                SetErrorMsg(false);
            } else {
                setDisableBtn(false);
                SetErrorMsg(true);
            }
        } else {
            // An empty field counts as not yet typed: the button is off but no error is shown.
            setDisableBtn(false);
            SetErrorMsg(false);
        }
    }



    /// <summary>
    /// Resets the screen to its starting state, with an empty input and the disable button off;
    /// used on start, on cancel and after either popup choice.
    /// </summary>
    private void Init() {
        daInput.text = string.Empty;
        setDisableBtn(false);
    }

    private void UpdateSkinColor() {

        if (isUpdated)
        {
            return;
        }

        isUpdated = true;

        if (Global.global.colorConfig != null)
        {
            // Fallback colours used when the config lacks a section.
            string commonMainBg = "#102544",
                backBtn_ = "#ffffff",
                cancelBtn_ = "#525252",
                disableOnBtn = "#ff0000",
                disableOnBtnText = "#ffffff",
                disableOffBtn = "#a3a3a3",
                disableOffBtnText = "#666666";

            if(Global.global.colorConfig.HasField("common")) {
                commonMainBg = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
            }

            // Inside the disableAccount section no key is read for disableOnBtn, so the on colour
            // always stays at its default.
            if (Global.global.colorConfig.HasField("settings")) {
                backBtn_ = Format.ToString(Global.global.colorConfig["settings"]["backBtn"]);
                if (Global.global.colorConfig["settings"].HasField("disableAccount")) {
                    disableOnBtnText = Format.ToString(Global.global.colorConfig["settings"]["disableAccount"]["disableOnBtnText"]);
                    disableOffBtn = Format.ToString(Global.global.colorConfig["settings"]["disableAccount"]["disableOffBtn"]);
                    disableOffBtnText = Format.ToString(Global.global.colorConfig["settings"]["disableAccount"]["disableOffBtnText"]);
                    cancelBtn_ = Format.ToString(Global.global.colorConfig["settings"]["disableAccount"]["cancelBtn"]);
                }
            }

            // Runs after the block above whenever settings exists, so backBtn is read again and
            // cancelBtn_ ends up taken from the gamePlay section, replacing any value from
            // disableAccount.
            if (Global.global.colorConfig.HasField("settings"))
            {
                backBtn_ = Format.ToString(Global.global.colorConfig["settings"]["backBtn"]);
                cancelBtn_ = Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["cancelBtn"]);
            }

            disableOnBtnColor = Format.ParseColor32(disableOnBtn);
            // The button starts in its off look here; setDisableBtn later switches between the
            // cached on and off colours.
            disableBtn.GetComponent<Image>().color = Format.ParseColor32(disableOffBtn);
            disableBtnLabel.color = Format.ParseColor32(disableOffBtnText);
            disableOnBtnTextColor = Format.ParseColor32(disableOnBtnText);
            disableOffBtnColor = Format.ParseColor32(disableOffBtn);
            disableOffBtnTextColor = Format.ParseColor32(disableOffBtnText);

            header.GetComponent<Image>().color = Format.ParseColor32(commonMainBg);
            GetComponent<Image>().color = Format.ParseColor32(commonMainBg);
            backBtn.GetComponent<Image>().color = Format.ParseColor32(backBtn_);
            cancelBtn.GetComponent<Image>().color = Format.ParseColor32(cancelBtn_);

        }

    }

    private void OpenDisableAccountPopup(JSONObject confirmPopup_ = null)
    {
        // The first lambda runs on send with the typed reason, the second on close. Both reset
        // this screen first and then post the request. The spinner is hidden in both the success
        // and the failure branch, so it does not stay spinning.
        disableAccountPopupPanel.GetComponent<DisableAccountPopupController>().OpenPopup(sendPayload =>
        {
            CommonUiLoading.loading.spinOn();

            Init();

            JSONObject payload_ = new JSONObject(JSONObject.Type.OBJECT);
            payload_.AddField("reason", Format.ToString(sendPayload["reasonMsg"]));

            RestConfiguration.restConfiguration.deletePlayRestrictionAccount(payload_).Then(restrictionPayload => {
                CommonUiLoading.loading.spinOff();
            }).Catch(rej => {
                CommonUiLoading.loading.spinOff();
            });

        }, closePayload =>
        {
            CommonUiLoading.loading.spinOn();

            Init();

            JSONObject payload_ = new JSONObject(JSONObject.Type.OBJECT);
            // Closing the popup still posts the request, only with an empty reason.
            payload_.AddField("reason", string.Empty);

            RestConfiguration.restConfiguration.deletePlayRestrictionAccount(payload_).Then(restrictionPayload => {
                CommonUiLoading.loading.spinOff();
            }).Catch(rej => {
                CommonUiLoading.loading.spinOff();
            });
        });
    }
    
    /// <summary>
    /// Each language table is checked for null on its own; a missing table leaves the matching
    /// captions as they were set in the scene.
    /// </summary>
    private void SetLocalizableString() {
        if(Global.global.langDesktopWebsiteView1 != null) {
            title.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["disable-account-text"]));
            daMsg1.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["DA-msg-1"]));
            daMsg2.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["DA-msg-2"]));
            daMsg3.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["DA-msg-3-for-mobile"]));
            disableBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"][confirmWord]));
        }
        if (Global.global.langDesktopWebsiteView2 != null)
        {
            cancelBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Cancel"]));
        }
    }

    /// <summary>
    /// Turning off the Button component, as well as recolouring it, stops it from handling clicks
    /// while the word does not match.
    /// </summary>
    private void setDisableBtn(bool isOn) {
        disableBtn.GetComponent<Image>().color = isOn ? disableOnBtnColor : disableOffBtnColor;
        disableBtnLabel.color = isOn ? disableOnBtnTextColor : disableOffBtnTextColor;
        disableBtn.enabled = isOn;
    }

    private void SetErrorMsg(Boolean isShow) {
        errorMsgTransform.gameObject.SetActive(isShow);
    }

    private void SetLoginPage() {
    }

}
