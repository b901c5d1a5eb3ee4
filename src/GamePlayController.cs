/*
 * Edits the player's general game-play preferences through toggles and a colour picker, keeping a
 * snapshot of the stored general section and a working copy of it. Enabling the panel loads the
 * snapshot from Global.global.preference, resets the toggles from it and wires each toggle to
 * write its key into the working copy. After each edit the two copies are compared, and Apply is
 * lit only while they differ. Apply, or OK in the colour picker, moves the working copy into
 * Global and sends the whole preference object through RestConfiguration; the snapshot is re-taken
 * on success and restored on rejection. Skin colours and labels are set once in Start from the
 * global colour and language tables.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class GamePlayController : MonoBehaviour
{
    /// <summary>
    /// Keys used here are BeastPoints, Animations, ShowOpponentsAvatarHighlight and
    /// HandWinAnimations, and initPreference looks up all four by key.
    /// </summary>
    public ToggleBtnDictionary gamePlayDic;
    public RectTransform dim;

    public TextMeshProUGUI headerTitle;
    public TextMeshProUGUI headerSettingsTxt;

    public Text showBeastPointsLabel;
    public Text showAnimationsLabel;
    public Text showHandWinAnimationLabel;

    public TextMeshProUGUI cancel;
    public TextMeshProUGUI apply;
    public TextMeshProUGUI ok;

    public TextMeshProUGUI cancelForColorPicker;

    /// <summary>
    /// Guards UpdateSkinColor so its colours are applied at most once per component instance.
    /// </summary>
    bool isUpdated = false;

    public Button backBtn;
    public Button applyBtn;
    public Button cancelBtn;
    public Button okBtnForColorPicker;
    public Button cancelBtnForColorPicker;
    public Button closeBtn;

    public Image showBeastPointsOn;
    public Image showBeastPointsOff;
    public Image showAnimationsOn;
    public Image showAnimationsOff;
    public Image showHandWinAniOn;
    public Image showHandWinAniOff;

    /// <summary>
    /// Apply palette filled by UpdateSkinColor and chosen between by setApplyBtn; these keep the
    /// default Color32 value if no colour config was loaded.
    /// </summary>
    Color32 applyOnBtnColor;
    Color32 applyOnBtnTextColor;
    Color32 applyOffBtnColor;
    Color32 applyOffBtnTextColor;

    public RectTransform colorPickerObj;
    public InputField colorInputField;
    /// <summary>
    /// The picker's OK button uses the same palette as Apply, and UpdateSkinColor copies the values
    /// across.
    /// </summary>
    Color32 okOnBtnForColorPicker;
    Color32 okOnBtnTextForColorPicker;
    Color32 okOffBtnForColorPicker;
    Color32 okOffBtnTextForColorPicker;

    /// <summary>
    /// originalGeneralOptionsData is the last loaded or saved general section, and
    /// generalOptionsData is the copy that the toggles and the colour field edit; the Apply and OK
    /// states come from comparing the two.
    /// </summary>
    JSONObject originalGeneralOptionsData = new JSONObject();
    JSONObject generalOptionsData = new JSONObject();

    /// <summary>
    /// Start makes this renderer's material a per-renderer instance, so SetColor tints only this
    /// preview.
    /// </summary>
    public Renderer colorPickerRenderer;

    public RectTransform ShowOpponentsAvatarHighlight;




    void Start()
    {
        UpdateSkinColor();
        SetLocalizableString();

        // Reading Renderer.material creates an instance of the material for this renderer; storing
        // it back as sharedMaterial lets SetColor change the colour through sharedMaterial without
        // altering the shared asset.
        colorPickerRenderer.sharedMaterial = colorPickerRenderer.material;

        // The avatar-highlight row keeps its scene state unless this check passes, and it is only
        // ever switched on here.
        if (Global.global.isNextPahseAccount())
        {
            ShowOpponentsAvatarHighlight.gameObject.SetActive(true);
        }
    }

    void OnEnable()
    {
        // Loading first gives the toggles their stored values and gives the working copy its
        // sections before any handler writes into it.
        initPreference();

        try
        {
            // Each lambda captures its own iteration's key, because foreach variables are fresh
            // per iteration in C# 5 and later, so every toggle reports under its own name.
            foreach (KeyValuePair<string, Toggle> options in gamePlayDic)
            {
                // GameplayDic에 있는 각 toggle onVauleChangedEvent 설정하는 함수
                gamePlayDic[options.Key].onValueChanged.AddListener(delegate {
                    _OnToggleValueChanged(gamePlayDic[options.Key], options.Key);
                });
            }
        }
        catch (System.Exception)
        {

        }
    }

    private void _OnToggleValueChanged(UnityEngine.UI.Toggle toggle, string options)
    {
        JSONObject value = new JSONObject(toggle.isOn);

        // BeastPoints is the one key stored under other-options and the rest go to game-options;
        // an unlisted key writes nothing but still reruns the comparison below.
        switch (options)
        {
            case "BeastPoints":
                generalOptionsData["other-options"]["show-beast-points"] = value;
                break;
            case "Animations":
                generalOptionsData["game-options"]["show-animations"] = value;
                break;
            case "ShowOpponentsAvatarHighlight":
                generalOptionsData["game-options"]["show-opponents-avatar-highlight"] = value;
                break;
            case "HandWinAnimations":
                generalOptionsData["game-options"]["show-hand-win-animation"] = value;
                break;
        }

        // Apply goes dark only when both sections match the snapshot. Except yields the working
        // copy's entries that are absent from the snapshot, so the count check is what catches a
        // key the working copy lacks. Example: Animations is on in the snapshot and is switched
        // off and then on again; the counts are equal and Except is empty, so Apply turns off
        // again.
        if ((generalOptionsData["game-options"].ToDictionary().Count == originalGeneralOptionsData["game-options"].ToDictionary().Count &&
            generalOptionsData["game-options"].ToDictionary().Except(originalGeneralOptionsData["game-options"].ToDictionary()).Any() == false)
            && (generalOptionsData["other-options"].ToDictionary().Count == originalGeneralOptionsData["other-options"].ToDictionary().Count &&
            generalOptionsData["other-options"].ToDictionary().Except(originalGeneralOptionsData["other-options"].ToDictionary()).Any() == false))
        {
            setApplyBtn(false);
        }
        else
            setApplyBtn(true);
    }

    void initPreference()
    {
        // Each toggle is set from the stored preference rather than the working copy, so calling
        // this again discards pending edits.
        gamePlayDic["BeastPoints"].isOn = Format.ToBool(Global.global.preference["general"]["other-options"]["show-beast-points"]);
        gamePlayDic["Animations"].isOn = Format.ToBool(Global.global.preference["general"]["game-options"]["show-animations"]);
        gamePlayDic["ShowOpponentsAvatarHighlight"].isOn = Format.ToBool(Global.global.preference["general"]["game-options"]["show-opponents-avatar-highlight"]);
        gamePlayDic["HandWinAnimations"].isOn = Format.ToBool(Global.global.preference["general"]["game-options"]["show-hand-win-animation"]);

        // The snapshot is taken from Global's general section, and the working copy is a copy of
        // it, so edits stay out of the snapshot until a save succeeds.
        originalGeneralOptionsData = Global.global.preference["general"];
        generalOptionsData = originalGeneralOptionsData.Copy();
    }


    public void OnClickCancelButton()
    {
        // Reloading from Global resets the four toggles to the stored values and replaces the
        // working copy.
        initPreference();
    }

    public void OnClickApplyButton()
    {
        CommonUiLoading.loading.spinOn();
        // The working copy goes into Global before the request is sent; a rejection puts the
        // snapshot back into Global.
        Global.global.preference["general"] = generalOptionsData;

        // A rejection restores the snapshot in Global. The spinner is cleared in Finally either
        // way, and the snapshot is refreshed only on success.
        RestConfiguration.restConfiguration.setPreference(Global.global.preference).Then(() =>
        {
            // After a save the working copy equals Global, so Apply is dimmed and a fresh snapshot
            // and copy are taken for further edits.
            setApplyBtn(false);
            originalGeneralOptionsData = Global.global.preference["general"];
            generalOptionsData = originalGeneralOptionsData.Copy();
            
        }).Catch((rej) => { Global.global.preference["general"] = originalGeneralOptionsData; }).Finally(() =>
        {
            CommonUiLoading.loading.spinOff();
        });
    }


    public void OnClickCancelButtonForColorPicker()
    {

        colorPickerObj.gameObject.SetActive(false);
        dim.gameObject.SetActive(false);

        ColorPicker.modifiedColor = ColorPicker.originalColor;
        ColorPicker.Done();
        // The working copy drops the colour typed in the cancelled picker.
        if (originalGeneralOptionsData["game-options"].HasField("custom-opponent-avatar-highlight-color"))
            generalOptionsData["game-options"].SetField("custom-opponent-avatar-highlight-color", originalGeneralOptionsData["game-options"]["custom-opponent-avatar-highlight-color"]);
        else
            generalOptionsData["game-options"].RemoveField("custom-opponent-avatar-highlight-color");
    }

    public void OnClickOkButtnoForColorPicker()
    {
        colorPickerObj.gameObject.SetActive(false);
        dim.gameObject.SetActive(false);

        ColorPicker.Done();
        // The working copy, including any unsaved toggle edits, replaces Global's general section
        // before the save, and a rejection puts the snapshot back.
        Global.global.preference["general"] = generalOptionsData;

        RestConfiguration.restConfiguration.setPreference(Global.global.preference).Then(() =>
        {
            // On success OK is dimmed and the snapshot and copy are rebuilt from what Global now
            // holds; the spinner is cleared in Finally on either outcome.
            setOkBtn(false);
            originalGeneralOptionsData = Global.global.preference["general"];
            generalOptionsData = originalGeneralOptionsData.Copy();

        }).Catch((rej) => { Global.global.preference["general"] = originalGeneralOptionsData; }).Finally(() =>
        {
            CommonUiLoading.loading.spinOff();
        });
    }

    public void OnClickColorPickerButton()
    {
        colorPickerObj.gameObject.SetActive(true);

        // The picker opens on the saved colour in Global, not on any unsaved value in the working
        // copy.
        Color customColor = Format.ParseColor(Format.ToString(Global.global.preference["general"]["game-options"]["custom-opponent-avatar-highlight-color"]));

        dim.gameObject.SetActive(true);
        // SetColor and ColorFinished are handed to the picker as callbacks, and SetColor tints the
        // preview material.
        ColorPicker.Create(customColor, "", SetColor, ColorFinished, false);
    }

    private void SetColor(Color currentColor)
    {
        // sharedMaterial here is the per-renderer instance set up in Start.
        colorPickerRenderer.sharedMaterial.color = currentColor;
    }

    private void ColorFinished(Color finishedColor)
    {

    }



    public void _OnInPutValueChanged()
    {
        // Each change stores the typed text with a leading '#', even while it is too short, so the
        // working copy holds the latest input.
        generalOptionsData["game-options"].SetField("custom-opponent-avatar-highlight-color", "#" + colorInputField.text);


        // && binds tighter than ||, so OK is disabled when the text is under six characters or
        // when game-options matches the snapshot. Example: if the snapshot holds "#ff0000", typing
        // "ff00" disables OK by length, "ff0000" disables it by matching, and "00ff00" enables it.
        // If the snapshot has no custom colour key, adding one changes the count and enables OK.
        if (colorInputField.text.Length < 6 ||
                        generalOptionsData["game-options"].ToDictionary().Count == originalGeneralOptionsData["game-options"].ToDictionary().Count &&
                (generalOptionsData["game-options"].ToDictionary().Except(originalGeneralOptionsData["game-options"].ToDictionary()).Any() == false))
        {
            setOkBtn(false);

        }
	else
            setOkBtn(true);
	
    }

    void setApplyBtn(bool isAvailable)
    {
        // A disabled Button component ignores clicks, so a dimmed Apply cannot send a save.
        applyBtn.GetComponent<Image>().color = isAvailable ? applyOnBtnColor : applyOffBtnColor;
        apply.color = isAvailable ? applyOnBtnTextColor : applyOffBtnTextColor;
        applyBtn.enabled = isAvailable;
    }

    void setOkBtn(bool isAvailable)
    {
        // Mirrors setApplyBtn for the picker's OK button and its label.
        okBtnForColorPicker.GetComponent<Image>().color = isAvailable ? okOnBtnForColorPicker : okOffBtnForColorPicker;
        ok.color = isAvailable ? okOnBtnTextForColorPicker : okOffBtnTextForColorPicker;
        okBtnForColorPicker.enabled = isAvailable;
    }

    public void UpdateSkinColor()
    {
        // isUpdated is set before the config check, so a missing colour config is not retried on
        // later calls.
        if (isUpdated)
            return;

        isUpdated = true;

        if (Global.global.colorConfig != null)
        {
            //Color
            string mainBgColor = "#102544";

            // These hex defaults are used when the config lacks a section, and a present section
            // overrides every value it covers.
            string colorPickerBgColor = "#ffffffcc";

            string backBtnColor = "#ffffff";
            string buttonBgColor = "#ff0000";
            string applyOnBtnTextColor = "#ffffff";
            string applyOffBtnColor = "#a3a3a3";
            string applyOffBtnTextColor = "#666666";
            string cancelBtnColor = "#525252";
            string checkColor = "#ffffff";
            string closeBtnColor = "#000000";



            // common supplies the background and the shared button colour, and settings supplies
            // the rest, with the game-play values under its gamePlay key.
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
                closeBtnColor = Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["closeBtn"]);

                colorPickerBgColor = Format.ToString(Global.global.colorConfig["settings"]["gamePlay"]["colorPickerBg"]);
            }

            colorPickerObj.GetComponent<Image>().color = Format.ParseColor32(colorPickerBgColor);

            // The OK button reuses the Apply palette, so both look the same in their on and off
            // states.
            applyOnBtnColor = Format.ParseColor32(buttonBgColor);
            okOnBtnForColorPicker = Format.ParseColor32(buttonBgColor);

            // The locals hold hex strings under the same names as the Color32 fields, so this. is
            // needed to reach the fields.
            this.applyOnBtnTextColor = Format.ParseColor32(applyOnBtnTextColor);
            okOnBtnTextForColorPicker = Format.ParseColor32(applyOnBtnTextColor);

            this.applyOffBtnColor = Format.ParseColor32(applyOffBtnColor);
            okOffBtnForColorPicker = Format.ParseColor32(applyOffBtnColor);

            this.applyOffBtnTextColor = Format.ParseColor32(applyOffBtnTextColor);
            okOffBtnTextForColorPicker = Format.ParseColor32(applyOffBtnTextColor);


            GetComponent<Image>().color = Format.ParseColor32(mainBgColor);
            backBtn.GetComponent<Image>().color = Format.ParseColor32(backBtnColor);
            // Apply and OK start in their off colours, and setApplyBtn and setOkBtn switch them
            // once edits exist.
            applyBtn.GetComponent<Image>().color = Format.ParseColor32(applyOffBtnColor);
            okBtnForColorPicker.GetComponent<Image>().color = Format.ParseColor32(applyOffBtnColor);
            apply.color = Format.ParseColor32(applyOffBtnTextColor);
            ok.color = Format.ParseColor32(applyOffBtnTextColor);
            cancelBtn.GetComponent<Image>().color = Format.ParseColor32(cancelBtnColor);
            // The picker's Cancel uses the main button colour, while the panel's Cancel uses the
            // cancelBtn entry.
            cancelBtnForColorPicker.GetComponent<Image>().color = Format.ParseColor32(buttonBgColor);
            closeBtn.GetComponent<Image>().color = Format.ParseColor32(closeBtnColor);

            // The on and off images of each toggle share the check colour.
            showBeastPointsOn.GetComponent<Image>().color = Format.ParseColor32(checkColor);
            showBeastPointsOff.GetComponent<Image>().color = Format.ParseColor32(checkColor);
            showAnimationsOn.GetComponent<Image>().color = Format.ParseColor32(checkColor);
            showAnimationsOff.GetComponent<Image>().color = Format.ParseColor32(checkColor);
            showHandWinAniOn.GetComponent<Image>().color = Format.ParseColor32(checkColor);
            showHandWinAniOff.GetComponent<Image>().color = Format.ParseColor32(checkColor);
        }
    }

    public void SetLocalizableString()
    {
        // The header and labels come from the table-options_new table of one language view, and
        // the settings caption comes from another view's header-menu.
        JSONObject translations = Global.global.langDesktopWebsiteView1["table-options_new"];
        JSONObject GameViewTranslations = Global.global.langGameView;

        headerTitle.SetText(Format.ToString(translations["game-play"]));
        headerSettingsTxt.SetText(Format.ToString(Global.global.langDesktopWebsiteView2["header-menu"]["options"]));

        showBeastPointsLabel.text = Format.ToString(translations["show-beast-points"]);
        showAnimationsLabel.text = Format.ToString(translations["show-animations"]);
        showHandWinAnimationLabel.text = Format.ToString(translations["show-hand-win-animation"]);

        // Apply and both Cancel labels are trimmed and upper-cased, while the OK label keeps the
        // table's text as it is.
        apply.SetText(Format.ToString(GameViewTranslations["buy"]["apply"]).Trim().ToUpper());
        ok.SetText(Format.ToString(GameViewTranslations["buy"]["ok-btn"]));
        cancel.SetText(Format.ToString(GameViewTranslations["buy"]["cancel-btn"]).Trim().ToUpper());
        cancelForColorPicker.SetText(Format.ToString(GameViewTranslations["buy"]["cancel-btn"]).Trim().ToUpper());

    }
}
