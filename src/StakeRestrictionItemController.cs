/*
 * Backs one row of a stake-restriction editor for a single mode ("Cash", "Scheduled" or "SitGo").
 * The row keeps a JSON object, shows its stored limit in an input field and forwards add, edit and
 * delete actions to a GameRestrictionsController on gameRestrictionTransform. The mode selects
 * both the JSON key (maxStake for Cash, buyIn otherwise) and the title, so SetType is expected to
 * run before UpdateData. Input handlers keep typed numbers within 1 to 99999, enabling OK only for
 * a new value and Edit only for a changed one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class StakeRestrictionItemController : MonoBehaviour
{
    public TextMeshProUGUI itemTitle; 
    public TextMeshProUGUI restrictionsLabel; 
    public TMP_InputField restrictionInput; 
    public Button okBtn;
    public Button editBtn;
    public Button delBtn;
    public RectTransform gameRestrictionTransform;

    /// <summary>
    /// Null until UpdateData supplies data; OnValueChangedRestrictionInput ignores typing while it
    /// is null.
    /// </summary>
    JSONObject stakeRestrictions;
    bool isUpdated = false;
    /// <summary>
    /// Compared against "Cash", "Scheduled" and "SitGo"; any other value still works for data,
    /// using buyIn, but leaves the title unset.
    /// </summary>
    public string stakeRestrictionMode;

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    //func is for get the referregce from the parent
    public void SetType(string type_)
    {
        stakeRestrictionMode = type_;
    }

    public void UpdateData(JSONObject data_)
    {
        // Labels are set again here because the title depends on stakeRestrictionMode; a null or
        // unknown mode leaves the current title untouched.
        SetLocalizableString();
        stakeRestrictions = data_;

        string restictionData = "";

        if (stakeRestrictionMode == "Cash")
        {
            if (stakeRestrictions.HasField("maxStake"))
            {
                restictionData = Format.ToString(stakeRestrictions["maxStake"]);
            }
        }
        else
        {
            // For non-Cash modes the buyIn entry first goes through the JSONObject bool
            // conversion, and its text is used only when that conversion yields true.
            bool hasData = (bool)stakeRestrictions["buyIn"];
            if (hasData)
            {
                restictionData = Format.ToString(stakeRestrictions["buyIn"]);    
            }   
        }

        // With a stored value the row shows Edit, still disabled until the text changes, and
        // enables Del. With no value it shows an empty field and a disabled OK, which turns on
        // once a valid number is typed.
        if(restictionData != "")
        {
            restrictionInput.text = restictionData;
            ShowOkBtn(false);
            ShowEditBtn(true);
            EnabledOkBtn(false);
            EnabledEditBtn(false);
            EnabledDelBtn(true);
        }
        else
        {
            restrictionInput.text = string.Empty;
            ShowOkBtn(true);
            ShowEditBtn(false);
            EnabledOkBtn(false);
            EnabledEditBtn(false);
            EnabledDelBtn(false);
        }
    }

    public void onClickRGGameRestrictions(string action)
    {
        switch (action)
        {
            // Add and edit share one path: the raw input text is written under the mode's key of
            // the held object, which is then passed on unchanged.
            case "add":
            case "edit":
                if (stakeRestrictionMode == "Cash")
                {
                    stakeRestrictions.SetField("maxStake", restrictionInput.text);
                }
                else
                {
                    stakeRestrictions.SetField("buyIn", restrictionInput.text);
                }
                break;
            case "del":
                // Delete replaces the held object with an empty one, so the parent receives no
                // maxStake or buyIn field for this mode.
                stakeRestrictions = null;
                stakeRestrictions = new JSONObject(JSONObject.Type.OBJECT);
                break;
            default:
                break;
        }

        // Every action, including unknown ones, is reported to the parent with the "stakes"
        // category, the mode and the current object.
        gameRestrictionTransform.GetComponent<GameRestrictionsController>().onClickRGGameRestrictions("stakes", stakeRestrictionMode, action,  stakeRestrictions);
    }

    public void OnValueChangedRestrictionInput()
    {
        if(stakeRestrictions != null)
        {
            string dataString = "";

            if (stakeRestrictionMode == "Cash")
            {
                dataString = "maxStake";
            }
            else
            {
                dataString = "buyIn";
            }

            // With no stored value, typing drives the OK button. With a stored value it drives
            // Edit, which is enabled only when the text differs. For example, stored "500" and
            // typed "500" leaves Edit off, while "600" turns it on.
            if (!stakeRestrictions.HasField(dataString))
            {
                if(restrictionInput.text != "")
                {
                    int num;
                    // TryParse yields 0 for text that is not a number or does not fit in an int,
                    // so such input, or a literal "0", clears the field and disables the button.
                    int.TryParse(restrictionInput.text, out num);
                    if(num == 0)
                    {
                        restrictionInput.text = "";
                        EnabledOkBtn(false);
                        return;
                    }
                    // Values outside the range are rewritten in the field. For example, typing
                    // 150000 becomes "99999", while 500 is kept as typed.
                    ValidateInput(num);
                    EnabledOkBtn(true);
                }
                else
                {
                    EnabledOkBtn(false);
                }
            }
            else
            {
                if (Format.ToString(stakeRestrictions[dataString]) != restrictionInput.text)
                {
                    int num;
                    int.TryParse(restrictionInput.text, out num);
                    if (num == 0)
                    {
                        restrictionInput.text = "";
                        EnabledEditBtn(false);
                        return;
                    }
                    ValidateInput(num);
                    EnabledEditBtn(true);
                }
                else
                {
                    EnabledEditBtn(false);
                }
            }
        }
    }

    public void OnEndEditRestrictionInput()
    {
        int num;
        // Applies the same rules when editing ends: text such as "abc" is cleared, and an
        // out-of-range number is clamped.
        int.TryParse(restrictionInput.text, out num);
        if (num == 0)
        {
            restrictionInput.text = "";
        }
        else
        {
            ValidateInput(num);
        }
    }

    void ValidateInput(int value)
    {
        // Any value at or below 1 is written back as "1", so typing -5 ends up as "1"; values up
        // to 99999 pass unchanged.
        int min = 1;
        int max = 99999;

        if (value > max)
        {
            restrictionInput.text = max.ToString();
        }
        else if (value <= min)
        {
            restrictionInput.text = min.ToString();
        }
    }

    void Init()
    {
        restrictionInput.text = string.Empty;
        EnabledOkBtn(false);
        EnabledDelBtn(false);
        // Input is cleared and OK and Del start non-interactive until UpdateData or typing decides
        // otherwise.
        UpdateSkinColor();
        SetLocalizableString();
    }

    void SetLocalizableString()
    {
        if (Global.global.langDesktopWebsiteView1 != null)
        {
            if (stakeRestrictionMode != null)
            {
                switch (stakeRestrictionMode)
                {
                    case "Scheduled":
                        itemTitle.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["game-restriction-max-scheduled-buy-in"]));
                        break;
                    case "SitGo":
                        itemTitle.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["game-restriction-max-sitgo-buy-in"]));
                        break;
                    case "Cash":
                        itemTitle.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["game-restriction-max-cash-limit"]));
                        break;
                    default:
                        break;
                }
            }
            restrictionsLabel.SetText(Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"]["restrictions"]) + ":");
            editBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView1["stakinglobby"]["edit"]));
        }

        if(Global.global.langDesktopWebsiteView2 != null)
        {
            okBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["OK"]));
            delBtn.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["del"]));
        }

    }

    void UpdateSkinColor()
    {
        // Only sets the guard and checks for a skin config; no colour is applied to this row.
        if (isUpdated) return;
        isUpdated = true;

        JSONObject skinColorConfig = Global.global.colorConfig;
        if (skinColorConfig == null) return;
    }

    /// <summary>
    /// Enabled helpers switch interactable and Show helpers switch the button's GameObject. There
    /// is no Show helper for Del, so the delete button stays visible and only its interactability
    /// changes.
    /// </summary>
    void EnabledOkBtn(bool isEnabled)
    {
        okBtn.interactable = isEnabled;
    }

    void ShowOkBtn(bool isShow)
    {
        okBtn.GetComponent<RectTransform>().gameObject.SetActive(isShow);
    }

    void EnabledEditBtn(bool isEnabled)
    {
        editBtn.interactable = isEnabled;
    }

    void ShowEditBtn(bool isShow)
    {
        editBtn.GetComponent<RectTransform>().gameObject.SetActive(isShow);
    }

    void EnabledDelBtn(bool isEnabled)
    {
        delBtn.interactable = isEnabled;
    }

}
