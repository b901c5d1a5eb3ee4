/*
 * Builds and runs a sound settings page: one row per entry in SOUNDS, plus a master volume slider
 * and Apply, Cancel and apply-to-all buttons. OnEnable rebuilds the rows from
 * Global.global.preference. Each row reports edits back through valueChanged, which keeps a list
 * of changed keys and turns the Apply button on or off. OnApplyBtnClicked copies the preference
 * and writes each changed row value and the master volume into the copy. It then sends the copy,
 * reloads all preferences and reruns the page init. Because isInited is then true, each row takes
 * its current values as its new originals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class SoundController : MonoBehaviour
{
    public RectTransform soundsSetting;

    public TextMeshProUGUI generalSoundLabel;
    public TextMeshProUGUI generalSounds;
    public RectTransform generalSoundPrefab;
    public RectTransform generalSoundsContainer;

    public TextMeshProUGUI changeAllSoundsToLabel;
    public TMP_Dropdown changeAllSoundsToDropdown;
    public TextMeshProUGUI applyToAllSoundsText;
    public Button applyToAllSoundsBtn;

    public TextMeshProUGUI masterVolumeLabel;
    public Slider masterVolumeSlider;
    public RectTransform masterVolumeSliderColor;

    public TextMeshProUGUI title;

    public TextMeshProUGUI cancelBtnText;
    public TextMeshProUGUI applyBtnText;

    public RectTransform applyBtn;

    /// <summary>
    /// Colour strings cached by UpdateSkinColor, so rows built later and the Apply button on/off
    /// toggle can use the skin colours.
    /// </summary>
    string playBtnColorStr = "";
    string sliderColorStr = "";
    string applyBtnOnColorStr = "";
    string applyBtnOffColorStr = "";

    /// <summary>
    /// False until the rows are built. While false, valueChanged and checkApplyBtnClickable do
    /// nothing, so values set during building are not counted as edits.
    /// </summary>
    bool isInited = false;

    /// <summary>
    /// Keys of edited controls, with no duplicates: a row's display name followed by "dropdown" or
    /// "slider", or "masterVolume" for the master slider.
    /// </summary>
    List<string> changedValues = new List<string>();
    JSONObject currentPreference = new JSONObject();

    /// <summary>
    /// Each key becomes one row, in this order, and is used to look up the label text and the
    /// preference entry.
    /// </summary>
    private readonly string[] SOUNDS = { 
        "beast-points",
        "begin-turn",
        "bomb-pot",
        "button-action",
        "blitz-new-table",
        "check",
        "chips",
        "chips-gather",
        "new-user-card",
        "fold",
        "new-pot-card",
        "slot-machine-spin",
        "slot-machine-win",
        "time-bank-countdown",
        "winning-DON",
        "winning-a-pot"
    };

    /// <summary>
    /// Set only by checkApplyBtnClickable; OnApplyBtnClicked does nothing while it is false.
    /// </summary>
    bool isAppliable = false;

    void Start()
    {
        UpdateSkinColor();
        SetLocalizableString();
    }

    void OnEnable()
    {
        // Resetting here makes initGeneralSounds destroy and rebuild every row each time the page
        // is shown.
        isInited = false;
        UpdateSkinColor();
        SetLocalizableString();
        initLogicalSoundPage();
    }

    void initLogicalSoundPage()
    {
        // The preference must be loaded before the rows and the master slider read from it.
        clearChangedValuesList();
        getCurrentPreference();
        initGeneralSounds();
        initMasterVolume();
    }

    void getCurrentPreference()
    {
        currentPreference = Global.global.preference;
    }

    void initGeneralSounds()
    {
        if (!isInited)
        {
            destroyAllChildren(generalSoundsContainer);
            foreach (string sound in SOUNDS)
            {
                // The "chips-gather" entry is looked up under "chip-gather" in both the language
                // table and the preference, and the row plays that key too.
                string realSound = sound;
                if (realSound == "chips-gather") realSound = "chip-gather";
                string soundName = Format.ToString(Global.global.langDesktopWebsiteView1["table-options_new"][realSound]);
                RectTransform prefab = Instantiate(generalSoundPrefab);
                prefab.transform.SetParent(generalSoundsContainer);
                // SetParent keeps the world transform by default, so the local scale is set to the
                // container's.
                prefab.transform.localScale = new Vector3(
                    generalSoundsContainer.localScale.x,
                    generalSoundsContainer.localScale.y,
                    generalSoundsContainer.localScale.z);
                // The row keeps the stored values from sounds.sound-list-v2.<key> so it can tell
                // whether the user has changed them.
                string originalDropdownValue = Format.ToString(currentPreference["sounds"]["sound-list-v2"][realSound]["target"]);
                float originalVolumeValue = Format.ToFloat(currentPreference["sounds"]["sound-list-v2"][realSound]["volume"]);
                prefab.GetComponent<SoundPrefabController>().soundsSetting = soundsSetting;
                prefab.GetComponent<SoundPrefabController>().originalDropdownValue = originalDropdownValue;
                prefab.GetComponent<SoundPrefabController>().originalVolumeValue = originalVolumeValue;
                prefab.GetComponent<SoundPrefabController>().audioClipName = realSound;
                // Backslashes are stripped from the localized name; this text also becomes the
                // prefix of the row's change keys.
                prefab.GetComponent<SoundPrefabController>().soundName.text = soundName.Replace("\\", "");
                prefab.GetComponent<SoundPrefabController>().playBtn.GetComponent<Image>().color = Format.ParseColor32(playBtnColorStr);
                prefab.GetComponent<SoundPrefabController>().sliderFill.GetComponent<Image>().color = Format.ParseColor32(sliderColorStr);
                prefab.GetComponent<SoundPrefabController>().initValues();
            }
            isInited = true;
        }
        else
        {
            // Rows already exist, as after a successful apply, so each one adopts its current
            // dropdown and slider values as the new originals.
            for (int i = 0; i < generalSoundsContainer.childCount; i++)
            {
                generalSoundsContainer.GetChild(i).GetComponent<SoundPrefabController>().onSettingApplied();
            }
        }

        checkApplyBtnClickable();
    }

    void initMasterVolume()
    {
        float originalMasterVolumeValue = Format.ToFloat(currentPreference["sounds"]["master-volume"]);
        masterVolumeSlider.value = originalMasterVolumeValue;
    }

    void destroyAllChildren(Transform parent)
    {
        Transform[] allSound;
        // GetComponentsInChildren returns the parent itself first and then every descendant, so
        // the loop starts at index 1 to keep the container.
        allSound = parent.GetComponentsInChildren<Transform>();
        if (allSound != null)
        {
            for (int i = 1; i < allSound.Length; i++)
            {
                if (allSound[i] != transform)
                    Destroy(allSound[i].gameObject);
            }
        }
    }

    public void OnApplyToAllSoundsBtnClicked()
    {
        // Copies the shared dropdown's selected index onto every row's dropdown. The rows keep
        // their own volumes.
        for (int i = 0; i < generalSoundsContainer.childCount; i++)
        {
            generalSoundsContainer.GetChild(i).GetComponent<SoundPrefabController>().dropdown.value
                = changeAllSoundsToDropdown.value;
        }
    }

    public void OnCancelBtnClicked()
    {
        // The finally block clears the change list and resets the master slider even if restoring
        // a row throws.
        try
        {
            for (int i = 0; i < generalSoundsContainer.childCount; i++)
            {
                generalSoundsContainer.GetChild(i).GetComponent<SoundPrefabController>().initValues();
            }
        }
        finally
        {
            clearChangedValuesList();
            initMasterVolume();
        }
    }

    public void OnApplyBtnClicked()
    {
        if (!isAppliable) return;
        CommonUiLoading.loading.spinOn();

        // The edits go into a copy, so currentPreference stays as it was until the page reloads
        // after a successful save.
        JSONObject preference = currentPreference.Copy();
        foreach (string changedValue in changedValues)
        {
            // Each key is matched against every row. Rows whose name is not in the key, and the
            // "masterVolume" key, return nulls and are skipped.
            for (int i = 0; i < generalSoundsContainer.childCount; i++)
            {
                (string, string, string) changedTuple = generalSoundsContainer.GetChild(i).GetComponent<SoundPrefabController>().tryGetChangedValue(changedValue);
                string changedValueName = changedTuple.Item1;
                string changedValueType = changedTuple.Item2;
                string changedValueValue = changedTuple.Item3;
                if (changedValueType != null)
                {
                    // A target is stored as its dropdown option text. A volume is parsed from the
                    // slider's string form and stored as an int.
                    if (changedValueType == "target")
                    {
                        preference["sounds"]["sound-list-v2"][changedValueName].SetField(changedValueType, changedValueValue);
                        break;
                    }
                    int intValue = int.Parse(changedValueValue);
                    preference["sounds"]["sound-list-v2"][changedValueName].SetField(changedValueType, intValue);
                }
            }
        }
        // The master volume is always written, whether it changed or not.
        preference["sounds"].SetField("master-volume", masterVolumeSlider.value);

        RestConfiguration.restConfiguration.setPreference(preference)
            .Then(() => {
                // After the save succeeds, all preferences are fetched again and the page
                // reinitialized. Failures are swallowed, and the spinner is stopped either way.
                RestConfiguration.restConfiguration.getPreferenceAll()
                    .Then(() => {
                        initLogicalSoundPage();
                    })
                    .Catch((Exception e) => {
                    });
            })
            .Catch((Exception rej) => {
            })
            .Finally(() => {
                CommonUiLoading.loading.spinOff();
            });
    }

    public void OnMasterVolumeChanged()
    {
        // Compares the slider with the saved master volume; the result adds or removes the
        // "masterVolume" key.
        bool isModified = masterVolumeSlider.value == Format.ToFloat(currentPreference["sounds"]["master-volume"]) ? false : true;
        valueChanged(isModified, "masterVolume");
    }

    public void valueChanged(bool isModified, string childName)
    {
        // Example: a row named "Check" moved off its original volume adds "Checkslider". Moving it
        // back removes the key and may turn Apply off again.
        if (!isInited) return;
        if (isModified)
        {
            if (!changedValues.Contains(childName))
            changedValues.Add(childName);
        }
        else
        {
            changedValues.Remove(childName);
        }
        checkApplyBtnClickable();
    }

    public void clearChangedValuesList()
    {
        changedValues = new List<string>();
    }

    void checkApplyBtnClickable()
    {
        if (!isInited) return;
        // Apply is on when any key is listed or the master slider differs from the saved value.
        // Example: no keys, saved 80, slider 60 gives on.
        if (changedValues.Count != 0 || masterVolumeSlider.value != Format.ToFloat(currentPreference["sounds"]["master-volume"]))
        {
            isAppliable = true;
            applyBtn.GetComponent<Image>().color = Format.ParseColor32(applyBtnOnColorStr);
        }
        else
        {
            isAppliable = false;
            applyBtn.GetComponent<Image>().color = Format.ParseColor32(applyBtnOffColorStr);
        }
    }

    public void UpdateSkinColor()
    {
        // These defaults are used when colorConfig has no settings.sounds section.
        string colorPlayBtn = "#ff0000";
        string colorSlider = "#ff0000";
        string colorSliderFill = "#ff0000";
        string colorApplyBtnOn = "#ff0000";
        string colorApplyBtnOff = "#a3a3a3";
        if (Global.global.colorConfig.HasField("settings")
            && Global.global.colorConfig["settings"].HasField("sounds"))
        {
            JSONObject soundsSetting = Global.global.colorConfig["settings"]["sounds"];
            colorPlayBtn = Format.ToString(soundsSetting["btnPlay"]);
            colorSlider = Format.ToString(soundsSetting["btn"]);
            colorSliderFill = Format.ToString(soundsSetting["sliderColor"]);
            colorApplyBtnOn = Format.ToString(soundsSetting["applyBtnOn"]);
            colorApplyBtnOff = Format.ToString(soundsSetting["applyBtnOff"]);
        }
        playBtnColorStr = colorPlayBtn;
        sliderColorStr = colorSlider;
        masterVolumeSliderColor.GetComponent<Image>().color = Format.ParseColor32(colorSlider);
        applyToAllSoundsBtn.GetComponent<Image>().color = Format.ParseColor32(colorSliderFill);
        // The Apply button is reset to its off colour here; only checkApplyBtnClickable switches
        // it to the on colour.
        applyBtn.GetComponent<Image>().color = Format.ParseColor32(colorApplyBtnOff);
        applyBtnOnColorStr = colorApplyBtnOn;
        applyBtnOffColorStr = colorApplyBtnOff;
    }

    public void SetLocalizableString()
    {
        // Page labels come from the table-options_new language table. The button captions come
        // from the game view's buy section and are shown in upper case.
        JSONObject langDesktopWebsiteView1 = Global.global.langDesktopWebsiteView1["table-options_new"];
        JSONObject langGameView = Global.global.langGameView;
        title.SetText(Format.ToString(langDesktopWebsiteView1["sounds"]));
        generalSoundLabel.SetText(Format.ToString(langDesktopWebsiteView1["general-sounds"]));
        changeAllSoundsToLabel.SetText(Format.ToString(langDesktopWebsiteView1["change-all-sounds-to"]));
        applyToAllSoundsText.SetText(Format.ToString(langDesktopWebsiteView1["apply-to-all-sounds"]));
        masterVolumeLabel.SetText(Format.ToString(langDesktopWebsiteView1["master-volume"]));
        cancelBtnText.SetText(Format.ToString(langGameView["buy"]["cancel-btn"]).ToUpper());
        applyBtnText.SetText(Format.ToString(langGameView["buy"]["apply"]).ToUpper());
    }
}
