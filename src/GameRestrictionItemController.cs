/*
 * Runs one spending-limit row of the restrictions screen for the period held in
 * gameRestrictionMode. The parent GameRestrictionsController pushes the row's view model through
 * UpdateData. That call fills the max, balance and countdown fields and chooses whether OK or Edit
 * is shown. The input handlers clamp what is typed and enable the visible button. A click writes
 * the input into the view model, or swaps it for an empty object on delete, and returns it to the
 * parent as a "debits" request whose category is the mode.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GameRestrictionItemController : MonoBehaviour
{
	public TextMeshProUGUI itemTitle;
	public TextMeshProUGUI restrictionsLabel;
	public TMP_InputField restrictionInput;
	public Button okBtn;
	public Button editBtn;
	public Button delBtn;
	public TextMeshProUGUI balanceLabel;
	public TextMeshProUGUI balanceValue;
	public TextMeshProUGUI restrictionCountdownLabel;
	public TextMeshProUGUI restrictionCountdownValue;

    public RectTransform gameRestrictionTransform;

    /// <summary>
    /// The view model last given to UpdateData; until then it is null and the value-changed handler
    /// does nothing.
    /// </summary>
    JSONObject gameRestrictions;

    bool isUpdated = false;
    /// <summary>
    /// Sent to the parent as the category key, and it picks the title. Set it with SetType before
    /// UpdateData so the title matches.
    /// </summary>
    public string gameRestrictionMode;
    
    // Start is called before the first frame update
    void Start()
    {
		Init();
    }

	/// <summary>
	/// Init also runs on disable, so every show or hide clears the row until the parent calls
	/// UpdateData again.
	/// </summary>
	private void OnEnable() {
		Init();
	}

	private void OnDisable() {
		Init();
	}

	public void SetType(string type_) {
		gameRestrictionMode = type_;
	}
	public void UpdateData(JSONObject data_)
	{
		SetLocalizableString();
		this.gameRestrictions = data_;
		// A stored max puts the row in edit mode: Edit replaces OK, both stay disabled until the
		// text changes, and Delete is enabled. Without a max the row is in add mode with every
		// button disabled.
		if (gameRestrictions.HasField("max") && Format.ToString(gameRestrictions["max"]) != "")
		{
            restrictionInput.text = Format.ToString(gameRestrictions["max"]);
			ShowOkBtn(false);
			ShowEditBtn(true);
			EnabledOkBtn(false);
			EnabledEditBtn(false);
			EnabledDelBtn(true);
		}
		else
		{
			restrictionInput.text = String.Empty;
			ShowOkBtn(true);
			ShowEditBtn(false);
            EnabledOkBtn(false);
			EnabledEditBtn(false);
			EnabledDelBtn(false);
		}
		if (gameRestrictions.HasField("available") && Format.ToString(gameRestrictions["available"]) != "")
		{
            // available is read as a whole number of dollars, converted to cents, then formatted
            // with cents for display.
            balanceValue.SetText(Format.CentFlexFormatWithCent(Format.dollarToCent(Format.ToInt(gameRestrictions["available"]))));
		}
		else
		{
			balanceValue.SetText(String.Empty);
		}
		if (gameRestrictions.HasField("countDown") && Format.ToString(gameRestrictions["countDown"]) != "")
		{
            restrictionCountdownValue.SetText(Format.ToString(gameRestrictions["countDown"]));
		}
		else
		{
			restrictionCountdownValue.SetText(String.Empty);
		}
	}

    public void OnValueChangedRestrictionInput() {

        // Without a max the row is adding, so OK is enabled for any nonzero number. With a max it
        // is editing, so Edit is enabled only when the text differs from the stored max. For
        // example, a stored "500" and a typed "500" leave Edit off.
        if (gameRestrictions != null)
        {
            if (!gameRestrictions.HasField("max"))
            {
                if (restrictionInput.text != "")
                {
                    int tmpValue;
                    // TryParse gives 0 on failure, so letters, "0" or a number past int range such
                    // as "9999999999" all clear the field and disable the button.
                    int.TryParse(restrictionInput.text, out tmpValue);
                    if (tmpValue == 0)
                    {
                        restrictionInput.text = "";
                        EnabledOkBtn(false);
                        return;
                    }
					ValidateInput(tmpValue);
                    EnabledOkBtn(true);
                }
                else
                {
                    EnabledOkBtn(false);
                }
            }
            else
            {
                if (Format.ToString(gameRestrictions["max"]) != restrictionInput.text)
                {
                    int tmpValue;
                    int.TryParse(restrictionInput.text, out tmpValue);
                    if (tmpValue == 0)
                    {
                        restrictionInput.text = "";
                        EnabledEditBtn(false);
                        return;
                    }
					ValidateInput(tmpValue);
					EnabledEditBtn(true);
                }
                else
                {
                    EnabledEditBtn(false);
                }
            }
        }
    }

	public void OnEndEditRestrictionInput() {
		int tmpValue;
        int.TryParse(restrictionInput.text, out tmpValue);
        if (tmpValue == 0)
        {
            restrictionInput.text = "";
            return;
        }
		ValidateInput(tmpValue);
	}


	/// <summary>
	/// Clamps the value into 1..99999 by rewriting the text. For example, 150000 becomes "99999",
	/// and 1 or any negative number becomes "1".
	/// </summary>
	private void ValidateInput(int value) {

		int maxValue = 99999;
		int minValue = 1;

		if (value > maxValue)
		{
            restrictionInput.text = maxValue.ToString();
			return;
		}

        if (value <= minValue)
        {
            restrictionInput.text = minValue.ToString();
        }
	}


    public void onClickRGGameRestrictions(string action)
    {
        switch (action) {
			case "add":
			case "edit":
                // The raw input text is stored as max; the parent converts it to cents.
                gameRestrictions.SetField("max", restrictionInput.text);
                break;
			case "del":
                // Delete sends a fresh empty object, and the parent's check lets a view model
                // without max through.
                gameRestrictions = null;
                gameRestrictions = new JSONObject(JSONObject.Type.OBJECT);
                break;
        }
        // gameRestrictionTransform must carry a GameRestrictionsController. The mode becomes the
        // category, e.g. "P7D" for the weekly row.
        gameRestrictionTransform.GetComponent<GameRestrictionsController>().onClickRGGameRestrictions("debits", gameRestrictionMode , action, gameRestrictions);
    }

	private void Init()
	{
		restrictionInput.text = string.Empty;
		balanceValue.SetText(string.Empty);
		restrictionCountdownValue.SetText(string.Empty);
		EnabledOkBtn(false);
		EnabledDelBtn(false);
		UpdateSkinColor();
		SetLocalizableString();
	}

	private void SetLocalizableString()
	{
		if (Global.global.langDesktopWebsiteView1 != null)
		{
			// Only the three GR_TYPE values set a title; any other mode leaves the title text as
			// it was.
			switch (gameRestrictionMode)
			{
				case GameRestrictionsController.GR_TYPE_DAILY:
                    itemTitle.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["game-restriction-daily"]));
					break;
				case GameRestrictionsController.GR_TYPE_WEEKLY:
					itemTitle.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["game-restriction-weekly"]));
					break;
				case GameRestrictionsController.GR_TYPE_MONTHLY:
					itemTitle.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["game-restriction-monthly"]));
					break;
			}
            restrictionsLabel.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["restrictions"]) + ":");
            restrictionCountdownLabel.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["restriction-countdown"]) + ":");
            editBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView1["stakinglobby"]["edit"]));
		}
		if (Global.global.langDesktopWebsiteView2 != null)
		{
            balanceLabel.SetText(Format.ToString(Global.global.langDesktopWebsiteView2["mycash"]["balance"]) + ":");
            okBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["OK"]));
            delBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["del"]));
		}
	}

	private void UpdateSkinColor()
	{
		// The tint happens once per component and needs only that colorConfig exists; the colour
		// itself is always red.
		if (isUpdated)
		{
			return;
		}
		isUpdated = true;
		if (Global.global.colorConfig != null)
		{
			string redColor = "#ff0000";
			okBtn.GetComponent<Image>().color = Format.ParseColor32(redColor);
			editBtn.GetComponent<Image>().color = Format.ParseColor32(redColor);
			delBtn.GetComponent<Image>().color = Format.ParseColor32(redColor);
		}
	}
	private void EnabledOkBtn(bool isEnabled) { okBtn.interactable = isEnabled; }
	private void ShowOkBtn(bool isShow) { okBtn.GetComponent<RectTransform>().gameObject.SetActive(isShow); }
	private void EnabledEditBtn(bool isEnabled) { editBtn.interactable = isEnabled; }
	private void ShowEditBtn(bool isShow) { editBtn.GetComponent<RectTransform>().gameObject.SetActive(isShow); }
	private void EnabledDelBtn(bool isEnabled) { delBtn.interactable = isEnabled; }
}
