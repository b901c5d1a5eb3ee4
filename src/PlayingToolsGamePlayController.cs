/*
 * Edits the playing-tool preferences in the game-options section: five toggles and a dropdown of
 * card-showing seconds. On enable, the stored general section from Global.global.preference
 * becomes a snapshot, and a copy of it becomes the working copy. The controls are set from the
 * stored values and wired to write their keys into that copy. After each edit the game-options of
 * both copies are compared, and Apply is lit only while they differ. Apply moves the copy into
 * Global and sends the whole preference object, refreshing the snapshot on success and restoring
 * it on rejection, while Cancel reloads everything from Global.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class PlayingToolsGamePlayController : MonoBehaviour
{
    /// <summary>
    /// Keys used are SortHoleCards, ShowHandHints, AutoSwitch, NeverShowMyWinningHands and
    /// NeverShowIFold, and initPreference looks up all five.
    /// </summary>
    public ToggleBtnDictionary gamePlayDic;
    public TMP_Dropdown dropDown;

    public TextMeshProUGUI headerTitle;

    public Text sortHoleCardsLabel;
    public Text showHandHintsLabel;
    public Text autoSwitchLabel;
    
    public Text neverShowMyWinningHandLabel;
    public Text neverShowIFoldLabel;

    public TextMeshProUGUI cancel;
    public TextMeshProUGUI apply;

    /// <summary>
    /// Guards UpdateSkinColor so the skin is applied at most once per component instance.
    /// </summary>
    bool isUpdated = false;

    public Button backBtn;
    public Button applyBtn;
    public Button cancelBtn;

    public Image sortHoleCardsOn;
    public Image sortHoleCardsOff;
    public Image showHandHintsOn;
    public Image showHandHintsOff;
    public Image autoSwitchOn;
    public Image autoSwitchOff;
    public Image neverShowMyWinningHandOn;
    public Image neverShowMyWinningHandOff;
    public Image neverShowIFoldOn;
    public Image neverShowIFoldOff;

    /// <summary>
    /// Apply palette, set by UpdateSkinColor and picked by setApplyBtn; default Color32 values
    /// remain if no colour config exists.
    /// </summary>
    Color32 applyOnBtnColor;
    Color32 applyOnBtnTextColor;
    Color32 applyOffBtnColor;
    Color32 applyOffBtnTextColor;

    /// <summary>
    /// Snapshot of the stored general section and the working copy edited by the controls; Apply's
    /// state reflects whether their game-options differ.
    /// </summary>
    JSONObject originalGeneralOptionsData = new JSONObject();
    JSONObject generalOptionsData = new JSONObject();



    void Start()
    {
        UpdateSkinColor();
        SetLocalizableString();
    }

    void OnEnable()
    {
        // Loading first gives the controls their stored values and gives the working copy its
        // sections before any listener writes into it.
        initPreference();

        try
        {
            // Every lambda captures its own key, because foreach variables are fresh per iteration
            // in C# 5 and later. An exception anywhere in this block ends the wiring and is
            // ignored.
            foreach(KeyValuePair<string, Toggle> options in gamePlayDic)
            {
                // GameplayDic에 있는 각 toggle onVauleChangedEvent 설정하는 함수
                gamePlayDic[options.Key].onValueChanged.AddListener(delegate {
                    _OnToggleValueChanged(gamePlayDic[options.Key], options.Key);                   
                });
            }

            dropDown.onValueChanged.AddListener(delegate { _OnDropDownValueChanged(dropDown); });
        }
        catch(System.Exception)
        {

        }
    }
    
    private void _OnDropDownValueChanged(TMP_Dropdown select)
    {
        // The selected option's display text is itself the stored value, so an option labelled "5"
        // is saved as the string "5", and initPreference finds the option by the same text.
        string gameCardSeconds = select.options[select.value].text;


        generalOptionsData["game-options"].SetField("show-cards-seconds", gameCardSeconds);

        // Only game-options is compared because every control here writes there. Counts are
        // checked as well, since Except alone misses a key that the snapshot has and the copy
        // lacks.
        if (generalOptionsData["game-options"].ToDictionary().Count == originalGeneralOptionsData["game-options"].ToDictionary().Count &&
                    generalOptionsData["game-options"].ToDictionary().Except(originalGeneralOptionsData["game-options"].ToDictionary()).Any() == false)
        {
            setApplyBtn(false);

        }
        else
            setApplyBtn(true);

    }

    private void _OnToggleValueChanged(UnityEngine.UI.Toggle toggle, string options)
    {
        JSONObject value = new JSONObject(toggle.isOn);

        // Each known key maps to a game-options field, and an unknown key writes nothing but still
        // reruns the comparison.
        switch (options)
        {
            case "SortHoleCards":
                generalOptionsData["game-options"]["hole-card-sorting"] = value;
                break;
            case "ShowHandHints":
                generalOptionsData["game-options"]["show-hand-hints"] = value;
                break;
            case "AutoSwitch":
                generalOptionsData["game-options"]["auto-switch"] = value;
                break;
            case "NeverShowMyWinningHands":
                generalOptionsData["game-options"]["never-show-my-winning-hand"] = value;
                break;
            case "NeverShowIFold":
                generalOptionsData["game-options"]["never-show-i-fold"] = value;
                break;
            default:
                break;
        }

        // Example: hole-card-sorting is off in the snapshot and gets switched on, which makes
        // Except non-empty and lights Apply; switching it off again restores equality and dims
        // Apply.
        if (generalOptionsData["game-options"].ToDictionary().Count == originalGeneralOptionsData["game-options"].ToDictionary().Count &&
                    generalOptionsData["game-options"].ToDictionary().Except(originalGeneralOptionsData["game-options"].ToDictionary()).Any() == false)
        {
            setApplyBtn(false);
            
        }
        else
            setApplyBtn(true);
        
    }
    
    void initPreference()
    {
        // The controls take their values from Global rather than the working copy, so calling this
        // again discards pending edits.
        gamePlayDic["SortHoleCards"].isOn = Format.ToBool(Global.global.preference["general"]["game-options"]["hole-card-sorting"]);
        gamePlayDic["ShowHandHints"].isOn = Format.ToBool(Global.global.preference["general"]["game-options"]["show-hand-hints"]);
        gamePlayDic["AutoSwitch"].isOn = Format.ToBool(Global.global.preference["general"]["game-options"]["auto-switch"]);
        gamePlayDic["NeverShowMyWinningHands"].isOn = Format.ToBool(Global.global.preference["general"]["game-options"]["never-show-my-winning-hand"]);
        gamePlayDic["NeverShowIFold"].isOn = Format.ToBool(Global.global.preference["general"]["game-options"]["never-show-i-fold"]);

        // FindIndex returns -1 when no option's text equals the stored seconds string.
        dropDown.value = dropDown.options.FindIndex(selected => selected.text == Format.ToString(Global.global.preference["general"]["game-options"]["show-cards-seconds"]));

        // Copying keeps edits out of the snapshot until a save succeeds.
        originalGeneralOptionsData = Global.global.preference["general"];
        generalOptionsData = originalGeneralOptionsData.Copy();
    }

    void setApplyBtn(bool isAvailable)
    {
        applyBtn.GetComponent<Image>().color = isAvailable ? applyOnBtnColor : applyOffBtnColor;
        apply.color = isAvailable ? applyOnBtnTextColor : applyOffBtnTextColor;
        // A disabled Button component ignores clicks, so a dimmed Apply cannot send a save.
        applyBtn.enabled = isAvailable;
    }

    public void OnClickCancelButton()
    {
        // Reloading from Global resets the toggles and the dropdown and replaces the working copy.
        initPreference();
    }

    public void OnClickApplyButton()
    {
        CommonUiLoading.loading.spinOn();
        // Global takes the edits before the request; on rejection Global gets the snapshot back.
        Global.global.preference["general"] = generalOptionsData;

        // On success Apply is dimmed and the snapshot and copy are rebuilt from what Global now
        // holds; the spinner is cleared in Finally either way.
        RestConfiguration.restConfiguration.setPreference(Global.global.preference).Then(() =>
        {
            setApplyBtn(false);
            originalGeneralOptionsData = Global.global.preference["general"];
            generalOptionsData = originalGeneralOptionsData.Copy();

        }).Catch((rej) =>
        {
            Global.global.preference["general"] = originalGeneralOptionsData;
        }).Finally(() =>
        {
            CommonUiLoading.loading.spinOff();
        });
    }

    

    public void UpdateSkinColor()
    {
        // isUpdated is set before the config is checked, so a missing config is not retried.
        if (isUpdated)
            return;

        isUpdated = true;

        if (Global.global.colorConfig != null)
        {
            // These hex defaults can be overridden: the common section sets the background and
            // button colour, the settings section sets the back button, and its gamePlay key sets
            // the rest.
            string mainBgColor = "#102544";

            string backBtnColor = "#ffffff";
            string buttonBgColor = "#ff0000";
            string applyOnBtnTextColor = "#ffffff";
            string applyOffBtnColor = "#a3a3a3";
            string applyOffBtnTextColor = "#666666";
            string cancelBtnColor = "#525252";
            string checkColor = "#ffffff";

            

            if (Global.global.colorConfig.HasField("common"))
            {
                mainBgColor = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
                buttonBgColor = Format.ToString(Global.global.colorConfig["common"]["buttonBg"]);
            }

            if (Global.global.colorConfig.HasField("settings"))
            {
                backBtnColor = Format.ToString(Global.global.colorConfig["settings"]["backBtn"]);

                applyOnBtnTextColor = Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["applyOnBtnText"]);
                applyOffBtnColor = Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["applyOffBtn"]);
                applyOffBtnTextColor = Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["applyOffBtnText"]);
                cancelBtnColor = Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["cancelBtn"]);
                checkColor = Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["check"]);
            }

            // 공통 색상 적용
            applyOnBtnColor = Format.ParseColor32(buttonBgColor);

            // 게임플레이 전용 색상 적용
            this.applyOnBtnTextColor = Format.ParseColor32(applyOnBtnTextColor);
            
            // The locals share names with the Color32 fields, so this. selects the field.
            this.applyOffBtnColor = Format.ParseColor32(applyOffBtnColor);

            this.applyOffBtnTextColor = Format.ParseColor32(applyOffBtnTextColor);


            GetComponent<Image>().color = Format.ParseColor32(mainBgColor);
            backBtn.GetComponent<Image>().color = Format.ParseColor32(backBtnColor);
            // Apply starts in its off colours until setApplyBtn lights it after an edit.
            applyBtn.GetComponent<Image>().color = Format.ParseColor32(applyOffBtnColor);
            apply.color = Format.ParseColor32(applyOffBtnTextColor);
            cancelBtn.GetComponent<Image>().color = Format.ParseColor32(cancelBtnColor);


            // The on and off images of each toggle share the check colour.
            sortHoleCardsOn.GetComponent<Image>().color = Format.ParseColor32(checkColor); ;
            sortHoleCardsOff.GetComponent<Image>().color = Format.ParseColor32(checkColor); ;
            showHandHintsOn.GetComponent<Image>().color = Format.ParseColor32(checkColor);
            showHandHintsOff.GetComponent<Image>().color = Format.ParseColor32(checkColor);
            autoSwitchOn.GetComponent<Image>().color = Format.ParseColor32(checkColor);
            autoSwitchOff.GetComponent<Image>().color = Format.ParseColor32(checkColor);
            neverShowMyWinningHandOn.GetComponent<Image>().color = Format.ParseColor32(checkColor);
            neverShowMyWinningHandOff.GetComponent<Image>().color = Format.ParseColor32(checkColor);
            neverShowIFoldOn.GetComponent<Image>().color = Format.ParseColor32(checkColor);
            neverShowIFoldOff.GetComponent<Image>().color = Format.ParseColor32(checkColor);
        }
    }

    public void SetLocalizableString()
    {
        // Labels come from the table-options_new table; the never-show-my-winning-hand label reads
        // its own -unity key and passes through Format.replaceNewLine.
        JSONObject translations = Global.global.langDesktopWebsiteView1["table-options_new"];
        JSONObject GameViewTranslations = Global.global.langGameView;

        headerTitle.SetText(Format.ToString(translations["game-play"]));

        sortHoleCardsLabel.text = Format.ToString(translations["hole-card-sorting"]);
        showHandHintsLabel.text = Format.ToString(translations["show-hand-hints"]);
        autoSwitchLabel.text = Format.ToString(translations["auto-switch"]);
        neverShowMyWinningHandLabel.text = Format.replaceNewLine(Format.ToString(translations["never-show-my-winning-hand-unity"]));
        neverShowIFoldLabel.text = Format.ToString(translations["never-show-i-fold"]);

        // The Cancel and Apply labels are trimmed and upper-cased, matching the other options
        // panel.
        cancel.SetText(Format.ToString(GameViewTranslations["buy"]["cancel-btn"]).Trim().ToUpper());
        apply.SetText(Format.ToString(GameViewTranslations["buy"]["apply"]).Trim().ToUpper());

    }
}
