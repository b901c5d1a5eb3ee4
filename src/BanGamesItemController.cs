/*
 * Drives one row of the ban screen for a single game type, with a permanent ban button and a
 * temporary ban day field with an OK button. UpdateData receives the row's slice of the
 * controller's banGames and switches the two sections between banned and normal looks. The ban
 * buttons build confirm popup data and pass it to BanGamesController.OpenConfirmPopup. The confirm
 * words are filled in Start, and SetType must have set banGameMode before labels or popup data are
 * built; enabling and disabling reset the day input, and disabling also returns both sections to
 * their unbanned look.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BanGamesItemController : MonoBehaviour
{
    /// <summary>
    /// Word the user must type in the confirm popup for each restriction kind, filled once in
    /// Start.
    /// </summary>
    private Dictionary<string, string> confirmWord = new Dictionary<string, string>();

    public TextMeshProUGUI gameTypeLabel;

    public TextMeshProUGUI permanentBanLabel;
    public RectTransform permanentBanBtnTransform;
    public Button banBtn;
    public RectTransform bannedLabel;

    public TextMeshProUGUI temporaryBanLabel;
    public TMP_InputField temporaryBanDayInput;
    public RectTransform tb_BannedTransform;
    public TextMeshProUGUI tb_BannedLabel;
    public RectTransform tb_NormalTransform;
    public TextMeshProUGUI daysLabel;
    public Button okBtn;
    public TextMeshProUGUI okBtnLabel;
    public TextMeshProUGUI timeRemainingLabel;
    public RectTransform tr_BannedTransform;
    public TextMeshProUGUI tr_BannedLabel;
    public RectTransform tr_NormalTransform;
    public TextMeshProUGUI timeRemainingDaysValue;
    public TextMeshProUGUI timeRemainingDaysLabel;

    public RectTransform banGamesTransform;
    /// <summary>
    /// Game type key from SetType, used for the row label and as banGamesMode in popup data.
    /// </summary>
    public string banGameMode;
    /// <summary>
    /// The object passed by the controller's UpdateData call, held without copying, so values
    /// written here show up in the controller's banGames.
    /// </summary>
    private JSONObject banGames;
    private bool isUpdated;

    public void Start()
    {
        // Start runs once per component, so these Add calls never meet a duplicate key.
        confirmWord.Add(BanGamesController.RESTRICT_TEMPORARY, "restrict");
        confirmWord.Add(BanGamesController.RESTRICT_PERMANENT, "ban");
        Init();
    }
    private void OnEnable()
    {
        // Clears the day input and remaining days each time the row is shown.
        Init();
    }
    private void OnDisable()
    {
        // Resets the inputs and both sections to the unbanned look, so a later UpdateData starts
        // from that state.
        Init();
        this._unBan(BanGamesController.RESTRICT_TEMPORARY);
        this._unBan(BanGamesController.RESTRICT_PERMANENT);
    }

    public void SetType(string type_)
    {
        banGameMode = type_;
    }

    public void UpdateData(JSONObject data_)
    {
        this.SetLocalizableString();
        this.banGames = data_;

        if (this.banGames.HasField(BanGamesController.RESTRICT_TEMPORARY))
        {
            // A temporary ban shows only when both banDays and duration are present; the
            // controller's binding sets both, while a row's OK click sets banDays alone.
            if (this.banGames[BanGamesController.RESTRICT_TEMPORARY].HasField("banDays")
                && this.banGames[BanGamesController.RESTRICT_TEMPORARY].HasField("duration"))
            {
                _ban(BanGamesController.RESTRICT_TEMPORARY, Format.ToInt(this.banGames[BanGamesController.RESTRICT_TEMPORARY]["banDays"]),
                    Format.ToInt(this.banGames[BanGamesController.RESTRICT_TEMPORARY]["duration"]));
            }
            else
            {
                this._unBan(BanGamesController.RESTRICT_TEMPORARY);
            }
        }

        // Presence of isBanned, not its value, selects the banned look. Nothing in this method
        // switches the permanent section back to normal.
        if (this.banGames.HasField(BanGamesController.RESTRICT_PERMANENT)
                   && this.banGames[BanGamesController.RESTRICT_PERMANENT].HasField("isBanned"))
        {
            this._ban(BanGamesController.RESTRICT_PERMANENT);
        }
    }

    public void SetLocalizableString()
    {
        // With no banGameMode set, or an unknown one, the type label keeps its text.
        switch (banGameMode)
        {
            case BanGamesController.BANTYPE_CASINO:
                gameTypeLabel.SetText(Format.ToString(Global.global.langDesktopWebsiteView2["lnb"]["casino"]));
                break;
            case BanGamesController.BANTYPE_POKER:
                gameTypeLabel.SetText(Format.ToString(Global.global.langDesktopWebsiteView2["lnb"]["poker"]));
                break;
            case BanGamesController.BANTYPE_SPORTS:
                gameTypeLabel.SetText(Format.ToString(Global.global.langDesktopWebsiteView2["lnb"]["sports"]));
                break;
        }

        if (Global.global.langDesktopWebsiteView1 != null)
        {
            permanentBanLabel.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["permanent-ban"]) + ":");
            permanentBanBtnTransform.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["ban"]));
            bannedLabel.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["banned"]));

            tb_BannedLabel.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["banned"]));
            tr_BannedLabel.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["banned"]));
            timeRemainingLabel.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["time-remaining"]));

        }

        if (Global.global.langDesktopWebsiteView1 != null)
        {
            // Day labels are lowercased after lookup.
            daysLabel.SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Days"]).ToLower());
            okBtnLabel.SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["OK"]));
            timeRemainingDaysLabel.SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Days"]).ToLower());
        }
    }

    public void UpdateSkinColor()
    {
        // Colours are applied once; later calls from Init return here.
        if (this.isUpdated)
        {
            return;
        }
        this.isUpdated = true;

        if (Global.global.colorConfig != null)
        {
            string btnColor = "#ff0000";

            if (Global.global.colorConfig.HasField("settings") && Global.global.colorConfig["settings"].HasField("banGames"))
            {
                btnColor = Format.ToString(Global.global.colorConfig["settings"]["banGames"]["btn"]);
            }

            okBtn.GetComponent<Image>().color = Format.ParseColor32(btnColor);
            banBtn.GetComponent<Image>().color = Format.ParseColor32(btnColor);
        }
    }

    public void OnClickPermanentBan()
    {
        _onClickRGBanGames(BanGamesController.RESTRICT_PERMANENT);
    }

    public void OnClickTemporaryBan()
    {
        _onClickRGBanGames(BanGamesController.RESTRICT_TEMPORARY);
    }
    public void OnValueChangedTemporaryBanDayInput()
    {
        // OK becomes clickable once any text is typed; the text is parsed as an integer when the
        // ban is requested.
        if (temporaryBanDayInput.text != "")
        {
            EnabledOkBtn(true);
        }
        else
        {
            EnabledOkBtn(false);
        }
    }

    private void Init()
    {
        temporaryBanDayInput.text = "";
        timeRemainingDaysValue.SetText("");

        // Called from Start, OnEnable and OnDisable; UpdateSkinColor only acts the first time.
        UpdateSkinColor();
    }

    private void _onClickRGBanGames(string restrictionType)
    {
        JSONObject confirmPopup = new JSONObject(JSONObject.Type.OBJECT);

        switch(restrictionType)
        {
            case BanGamesController.RESTRICT_TEMPORARY:
                // Writes the typed days into the shared banGames entry before the popup opens, so
                // the count travels in the popup data and stays in the controller's data even if
                // the popup is cancelled.
                this.banGames[restrictionType].SetField("banDays", int.Parse(temporaryBanDayInput.text));
                confirmPopup.AddField("restrictionType", restrictionType);
                confirmPopup.AddField("banGamesMode", banGameMode);
                confirmPopup.AddField("confirmWord", confirmWord[restrictionType]);
                confirmPopup.AddField("banDays", Format.ToString(this.banGames[restrictionType]["banDays"]));
                // No headerTitle is sent, so the popup hides its header for a temporary ban.
                confirmPopup.AddField("title", "");
                string temporaryDescription = Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["RG-temporary-confirm-msg"]);
                // Example: with 7 days typed, each %1 in the message becomes 7.
                temporaryDescription = temporaryDescription.Replace("%1", Format.ToString(this.banGames[restrictionType]["banDays"]));
                confirmPopup.AddField("description", temporaryDescription);
                confirmPopup.AddField("actionBtn", Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["restrict"]));
                break;
            case BanGamesController.RESTRICT_PERMANENT:
                confirmPopup.AddField("restrictionType", restrictionType);
                confirmPopup.AddField("banGamesMode", banGameMode);
                confirmPopup.AddField("confirmWord", confirmWord[restrictionType]);
                confirmPopup.AddField("headerTitle", Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["RG-permanent-title"]));
                confirmPopup.AddField("description", Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["RG-permanent-confirm-msg"]));
                // The permanent popup gets a header title and a lowercased ban label on its action
                // button.
                confirmPopup.AddField("actionBtn", Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["ban"]).ToLower());
                break;
        }
        // The controller installs its own callbacks on the popup, so a confirmed action reaches
        // the server through it.
        banGamesTransform.GetComponent<BanGamesController>().OpenConfirmPopup(confirmPopup);
    }

    private void _ban(string restrictionType, int banDays = -1, int duration = -1)
    {
        // banDays of 0 or less leaves the input and OK button as they are; duration of 0 or less
        // clears the remaining-days text.
        if (restrictionType == BanGamesController.RESTRICT_TEMPORARY)
        {
            if (banDays > 0)
            {
                temporaryBanDayInput.text = banDays.ToString();
                temporaryBanDayInput.interactable = false;
                okBtn.interactable = false;
            }
            if (duration > 0)
            {
                timeRemainingDaysValue.SetText(duration.ToString());
            }
            else
            {
                timeRemainingDaysValue.SetText(string.Empty);
            }
        }
        else
        {
            // A permanent ban also shows the temporary day and remaining-time areas as banned.
            permanentBanBtnTransform.gameObject.SetActive(false);
            bannedLabel.gameObject.SetActive(true);
            tb_BannedTransform.gameObject.SetActive(true);
            tb_NormalTransform.gameObject.SetActive(false);
            tr_BannedTransform.gameObject.SetActive(true);
            tr_NormalTransform.gameObject.SetActive(false);
        }

    }

    private void _unBan(string restrictionType, int banDays = -1, int duration = -1)
    {
        if (restrictionType == BanGamesController.RESTRICT_TEMPORARY)
        {
            // The OK button stays disabled until text is typed again.
            temporaryBanDayInput.text = string.Empty;
            temporaryBanDayInput.interactable = true;
            EnabledOkBtn(false);
            timeRemainingDaysValue.SetText(string.Empty);
        }
        else
        {
            permanentBanBtnTransform.gameObject.SetActive(true);
            bannedLabel.gameObject.SetActive(false);
            tb_BannedTransform.gameObject.SetActive(false);
            tb_NormalTransform.gameObject.SetActive(true);
            tr_BannedTransform.gameObject.SetActive(false);
            tr_NormalTransform.gameObject.SetActive(true);
        }

    }

    private void EnabledOkBtn(bool isEnabled)
    {
        this.okBtn.interactable = isEnabled;
    }
}
