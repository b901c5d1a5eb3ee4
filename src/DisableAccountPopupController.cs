/*
 * Shows the reason popup and hands the result back to whoever opened it, through two stored
 * callbacks. OpenPopup activates the panel and records the callbacks. The send and close buttons
 * each build a payload with a reasonMsg field, call the matching callback, then hide the panel.
 * Send carries the typed text and close carries an empty string. The send button can be clicked
 * only while the reason field is non-empty, and colours and captions are applied once on Start.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class DisableAccountPopupController : MonoBehaviour
{
    /// <summary>
    /// Callback type shared by both buttons; the payload carries one field, reasonMsg.
    /// </summary>
    public delegate void CallbackBtnAction(JSONObject payload);

    public RectTransform disableAccountConfirmPopupPanel;
    public RectTransform popupBg;
    public Button headerCloseBtn;
    public TextMeshProUGUI descriptionLabel;
    public TMP_InputField reasonMsgInput;
    public Button sendBtn;
    public Button closeBtn;

    private bool isUpdated;

    private CallbackBtnAction actionCallback;
    private CallbackBtnAction closeCallback;

    private void Start()
    {
        Init();
    }

    /// <summary>
    /// Clears the reason whenever this object is disabled, so a reopened popup starts empty.
    /// </summary>
    private void OnDisable()
    {
        reasonMsgInput.text = "";
    }

    /// <summary>
    /// Guarded by isUpdated, so only the first call applies colours; the send and close buttons
    /// share the popupBtn colour.
    /// </summary>
    public void UpdateSkinColor()
    {

        if (isUpdated)
        {
            return;
        }
        isUpdated = true;

        if (Global.global.colorConfig != null)
        {

            string popupBg_ = "#ffffff",
                popupCloseBtn = "#000000",
                popupBtn = "#ff0000";

            if (Global.global.colorConfig.HasField("settings") && Global.global.colorConfig["settings"].HasField("disableAccount"))
            {
                popupBg_ = Format.ToString(Global.global.colorConfig["settings"]["disableAccount"]["popupBg"]);
                popupCloseBtn = Format.ToString(Global.global.colorConfig["settings"]["disableAccount"]["popupCloseBtn"]);
                popupBtn = Format.ToString(Global.global.colorConfig["settings"]["disableAccount"]["popupBtn"]);
            }

            popupBg.GetComponent<Image>().color = Format.ParseColor32(popupBg_);
            headerCloseBtn.GetComponent<Image>().color = Format.ParseColor32(popupCloseBtn);
            sendBtn.GetComponent<Image>().color = Format.ParseColor32(popupBtn);
            closeBtn.GetComponent<Image>().color = Format.ParseColor32(popupBtn);

        }
    }

    public void SetLocalizableString()
    {
        if (Global.global.langDesktopWebsiteView1 != null)
        {
            descriptionLabel.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["tell-us-why-detail-msg"]));
        }

        if (Global.global.langDesktopWebsiteView2 != null)
        {
            sendBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["chatclient"]["btn-send"]));
            closeBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Close"]));
        }
    }

    public void OpenPopup(CallbackBtnAction actionCallback_, CallbackBtnAction closeCallback_)
    {
        disableAccountConfirmPopupPanel.gameObject.SetActive(true);

        // A null argument keeps the callback stored by an earlier call instead of clearing it.
        if (actionCallback_ != null)
        {
            actionCallback = actionCallback_;
        }
        if (closeCallback_ != null)
        {
            closeCallback = closeCallback_;
        }
    }

    public void OnClickSendBtn()
    {
        // The callback runs before the panel is hidden.
        onClickRGDisablePopup("send");
        ClosePopup();
    }

    public void OnClickCloseBtn()
    {
        onClickRGDisablePopup("close");
        ClosePopup();
    }

    public void onClickRGDisablePopup(string action)
    {
        // Any action other than "send" gives an empty reason, and an action that is neither "send"
        // nor "close" calls no callback.
        string reasonMsg_ = action == "send" ? reasonMsgInput.text : "";

        JSONObject payload_ = new JSONObject(JSONObject.Type.OBJECT);
        payload_.AddField("reasonMsg", reasonMsg_);

        if (action == "send" && actionCallback != null)
        {
            actionCallback(payload_);
        }
        else if (action == "close" && closeCallback != null)
        {
            closeCallback(payload_);
        }
    }

    public void OnValueChangedReasonMsgInput()
    {
        // Any non-empty text, even a single space, enables the send button.
        if(reasonMsgInput.text != "")
        {
            EnabledSendBtn();
        }
        else
        {
            DisabledSendBtn();
        }
    }

    private void Init()
    {
        UpdateSkinColor();
        SetLocalizableString();
        // Send starts off until the player types a reason.
        DisabledSendBtn();
    }

    private void EnabledSendBtn()
    {
        sendBtn.interactable = true;
    }

    private void DisabledSendBtn()
    {
        sendBtn.interactable = false;
    }

    private void ClosePopup()
    {
        disableAccountConfirmPopupPanel.gameObject.SetActive(false);
    }
}
