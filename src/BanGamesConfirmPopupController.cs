/*
 * Shows a confirmation dialog for a game restriction and keeps its action button disabled until
 * the typed text, lowercased, equals the confirm word. OpenConfirmPopup copies restriction type,
 * game mode, confirm word and ban days from a JSON object into fields and fills the labels.
 * OnValueChangedConfirmWordInput then toggles the button and the error line as the user types.
 * OnClickActionBtn turns the stored fields into a restriction payload and hands it to the action
 * callback, or to the BanGamesController on banGamesTransform when no callback is set, then
 * closes. Closing clears the word and input and calls the close callback; Start runs Init, which
 * clears both callbacks, so callbacks must be supplied after Start.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class BanGamesConfirmPopupController : MonoBehaviour
{
    public static BanGamesConfirmPopupController banGamesConfirmPopup;
    public RectTransform banGamesConfirmPopupPanel;
    public RectTransform confirmPopupBg;
    public RectTransform headerTitleTransform;
    public TextMeshProUGUI headerTitleLabel;
    public Button closeBtn;
    public TextMeshProUGUI descriptionLabel;
    public TMP_InputField confirmWordInput;
    public TextMeshProUGUI errorMsgLabel;
    public RectTransform errorMsgTransform;
    public Button actionBtn;
    public Button cancelBtn;
    /// <summary>
    /// Set by OpenConfirmPopup and cleared by OnDisable; OnClickActionBtn reads restrictionType,
    /// banGamesMode and banDays to build the payload.
    /// </summary>
    private string confirmWord;
    private string restrictionType;
    private string banGamesMode;
    private string banDays;
    /// <summary>
    /// Duration string sent for a permanent ban in place of a day count.
    /// </summary>
    private const string PERMANENT_BAN = "Inf";
    /// <summary>
    /// Set on the first UpdateSkinColor call so colours are applied only once per instance.
    /// </summary>
    private bool isUpdated;

    public RectTransform banGamesTransform;
    /// <summary>
    /// Kept between openings: the callback overload of OpenConfirmPopup replaces them only with
    /// non-null values, and Init clears them.
    /// </summary>
    private CallbackBtnAction actionCallback;
    private CallbackBtnAction closeCallback;
    public delegate void CallbackBtnAction(JSONObject payload);

    private void Start()
    {
        Init();
    }

    private void OnDisable()
    {
        // OnClickActionBtn does nothing while restrictionType is null, so a panel reopened without
        // new popup data cannot submit a stale restriction.
        confirmWord = null;
        restrictionType = null;
        banGamesMode = null;
        banDays = null;
        confirmWordInput.text = "";
    }

    public void UpdateSkinColor()
    {
        if (this.isUpdated)
        {
            return;
        }
        this.isUpdated = true;

        // With no colour config nothing is recoloured; when settings.banGames is missing the
        // defaults below are used.
        if (Global.global.colorConfig != null)
        {
            string confirmPopupBgColor = "#ffffff";
            string closeBtnColor = "#000000";
            string btnColor = "#ff0000";

            if (Global.global.colorConfig.HasField("settings") && Global.global.colorConfig["settings"].HasField("banGames"))
            {
                confirmPopupBgColor = Format.ToString(Global.global.colorConfig["settings"]["banGames"]["confirmPopupBg"]);
                closeBtnColor = Format.ToString(Global.global.colorConfig["settings"]["banGames"]["confirmPopupCloseBtn"]);
                btnColor = Format.ToString(Global.global.colorConfig["settings"]["banGames"]["confirmPopupBtn"]);
            }

            confirmPopupBg.GetComponent<Image>().color = Format.ParseColor32(confirmPopupBgColor);
            closeBtn.GetComponent<Image>().color = Format.ParseColor32(closeBtnColor);
            actionBtn.GetComponent<Image>().color = Format.ParseColor32(btnColor);
            cancelBtn.GetComponent<Image>().color = Format.ParseColor32(btnColor);
        }
    }

    public void OpenConfirmPopup(JSONObject confirmPopup_, CallbackBtnAction actionCallback_, CallbackBtnAction closeCallback_)
    {
        // Null arguments leave earlier callbacks in place rather than clearing them.
        if(actionCallback_!=null)
        {
            this.actionCallback = actionCallback_;
        }
        if (closeCallback_ != null)
        {
            this.closeCallback = closeCallback_;
        }

        OpenConfirmPopup(confirmPopup_);
    }

    public void OpenConfirmPopup(JSONObject confirmPopup_ = null)
    {
        // A null object changes nothing and leaves the panel closed. Fields missing from the
        // object keep whatever value they already hold.
        if (confirmPopup_ != null)
        {
            if (confirmPopup_.HasField("restrictionType"))
            {
                restrictionType = Format.ToString(confirmPopup_["restrictionType"]);
            }

            if (confirmPopup_.HasField("banGamesMode"))
            {
                banGamesMode = Format.ToString(confirmPopup_["banGamesMode"]);
            }

            if (confirmPopup_.HasField("confirmWord"))
            {
                confirmWord = Format.ToString(confirmPopup_["confirmWord"]);
            }

            if (confirmPopup_.HasField("banDays"))
            {
                banDays = Format.ToString(confirmPopup_["banDays"]);
            }

            if (confirmPopup_.HasField("headerTitle"))
            {
                headerTitleLabel.SetText(Format.ToString(confirmPopup_["headerTitle"]));
            }
            // The header is hidden when the object has no headerTitle, while the description and
            // button text keep their previous text when absent.
            headerTitleTransform.gameObject.SetActive(confirmPopup_.HasField("headerTitle"));

            if (confirmPopup_.HasField("description"))
            {
                string text = Format.ToString(confirmPopup_["description"]);
                // Each backslash in the description becomes a double quote before display.
                text = text.Replace("\\", "\"");
                descriptionLabel.SetText(text);
            }

            if (confirmPopup_.HasField("actionBtn"))
            {
                actionBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(confirmPopup_["actionBtn"]));
            }

            banGamesConfirmPopupPanel.gameObject.SetActive(true);
        }
    }

    public void SetLocalizableString()
    {
        if (Global.global.langDesktopWebsiteView1 != null)
        {
            errorMsgLabel.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["DA-error-msg"]));
        }

        if (Global.global.langDesktopWebsiteView2 != null)
        {
            cancelBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Cancel"]));
        }
    }

    public void OnValueChangedConfirmWordInput()
    {
        // Empty input disables the button without showing the error. Otherwise the input is
        // lowercased and compared with confirmWord as stored, so typing BAN matches a word of ban,
        // but a confirm word containing capitals can never match.
        if (confirmWordInput.text != "")
        {
            if (string.Compare(confirmWordInput.text.ToLower(), this.confirmWord) == 0)
            {
                EnabledActionBtn();
                SetErrorMsg(false);
            }
            else
            {
                DisabledActionBtn();
                SetErrorMsg(true);
            }
        }
        else
        {
            DisabledActionBtn();
            SetErrorMsg(false);
        }
    }

    public void OnClickCloseBtn()
    {
        // Cancel and a completed action both end here, so every way out resets the input and calls
        // the close callback with a null payload.
        this.banGamesConfirmPopupPanel.gameObject.SetActive(false);
        confirmWord = null;
        confirmWordInput.text = "";

        if (closeCallback != null)
        {
            closeCallback(null);
        }
    }

    public void OnClickCancelBtn()
    {
        OnClickCloseBtn();
    }

    public void OnClickActionBtn()
    {
        // Until OpenConfirmPopup has set restrictionType, clicking does nothing and the popup
        // stays open.
        if (restrictionType != null)
        {
            JSONObject restrictionPayload = new JSONObject(JSONObject.Type.OBJECT);
            JSONObject restrictionPayloadData = new JSONObject(JSONObject.Type.OBJECT);
            // Example: restrictionType temporary, banDays 7 and banGamesMode Casino give
            // {"Casino":{"duration":"P7D"}}; permanent gives {"Casino":{"duration":"Inf"}}. Any
            // other type leaves the inner object empty.
            switch (restrictionType)
            {
                case BanGamesController.RESTRICT_TEMPORARY:
                    string duration = string.Format("P{0}D", this.banDays);
                    restrictionPayloadData.AddField("duration", duration);
                    break;
                case BanGamesController.RESTRICT_PERMANENT:
                    restrictionPayloadData.AddField("duration", PERMANENT_BAN);
                    break;
            }
            restrictionPayload.AddField(this.banGamesMode, restrictionPayloadData);
            if(actionCallback!=null)
            {
                actionCallback(restrictionPayload);
            }
            else
            {
                // Without a callback the payload goes straight to the BanGamesController
                // component, which must exist on banGamesTransform.
                banGamesTransform.GetComponent<BanGamesController>().onClickRGConfirmPopup(restrictionPayload);
            }

            // Closing after dispatch clears the confirm word and input so the next opening starts
            // empty.
            OnClickCloseBtn();
        }
    }

    private void Init()
    {
        UpdateSkinColor();
        SetLocalizableString();
        // The button starts disabled; only a matching typed word enables it.
        DisabledActionBtn();

        actionCallback = null;
        closeCallback = null;
    }

    private void EnabledActionBtn()
    {
        this.actionBtn.interactable = true;
    }

    private void DisabledActionBtn()
    {
        this.actionBtn.interactable = false;
    }

    private void SetErrorMsg(bool isShow)
    {
        errorMsgTransform.gameObject.SetActive(isShow);
    }
}
