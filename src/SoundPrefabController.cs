/*
 * Drives one sound row: a dropdown choosing which sound set to use, a volume slider and a preview
 * button. The row compares its current values with the originals set by SoundController and
 * reports each control as changed or unchanged through valueChanged. It also answers
 * tryGetChangedValue when the Apply step asks for its values.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using TMPro;
using UnityEngine.UI;

public class SoundPrefabController : MonoBehaviour
{
    public Text soundName;
    public TMP_Dropdown dropdown;
    public RectTransform playBtn;
    public Slider slider;
    public RectTransform sliderFill;
    public RectTransform soundsSetting;
    /// <summary>
    /// Stored values the row compares against; initValues restores them and onSettingApplied
    /// replaces them.
    /// </summary>
    public string originalDropdownValue;
    public float originalVolumeValue;
    public string audioClipName;

    /// <summary>
    /// Makes both change handlers return without reporting while it is set.
    /// </summary>
    bool preventEventListener = false;

    public void onDropdownValueChanged()
    {
        if (preventEventListener) return;
        // Compares the selected option's text with the stored target string, not the option index.
        bool isModified = dropdown.options[dropdown.value].text == originalDropdownValue ? false : true;
        soundsSetting.GetComponent<SoundController>().valueChanged(isModified, soundName.text + "dropdown");
    }

    public void onSliderValueChanged()
    {
        if (preventEventListener) return;
        bool isModified = slider.value == originalVolumeValue ? false : true;
        soundsSetting.GetComponent<SoundController>().valueChanged(isModified, soundName.text + "slider");
    }

    public void onPlayBtnClicked()
    {
        // Returns without playing when the sound key has no file name mapped to it.
        string audioClipNameFile = lib_sound.sound.getAudioClipNameByKey(audioClipName);
        if (audioClipNameFile == null) return;
        // The path is built from the selected set, e.g. target "Default" gives "Audio/Default/"
        // followed by the file name.
        string path = "Audio/" + dropdown.options[dropdown.value].text + "/" + audioClipNameFile;
        // Row volume times master volume over 10000, e.g. 50 × 80 / 10000 = 0.4.
        float volume = slider.value * soundsSetting.GetComponent<SoundController>().masterVolumeSlider.value / 10000;
        AudioClip audioClip = Resources.Load<AudioClip>(path);
        lib_sound.sound.playSoundOneShot(audioClip, volume);
    }

    public void initValues()
    {
        // A target other than these three leaves the dropdown on its current option.
        switch (originalDropdownValue)
        {
            case "Default":
                dropdown.value = 0;
                break;
            case "Outer Space":
                dropdown.value = 1;
                break;
            case "Western Cowboy":
                dropdown.value = 2;
                break;
        }
        slider.value = originalVolumeValue;
    }

    public (string, string, string) tryGetChangedValue(string name)
    {
        // The key matches when it contains the row's display name; the suffix then picks which
        // value is returned.
        if (name.Contains(soundName.text)) {
            if (name.Contains("dropdown")) {
                return (audioClipName, "target", dropdown.options[dropdown.value].text);
            }
            if (name.Contains("slider")) {
                return (audioClipName, "volume", slider.value.ToString());
            }
        }
        return (null, null, null);
    }

    public void onSettingApplied()
    {
        preventEventListener = true;
        originalVolumeValue = slider.value;
        originalDropdownValue = dropdown.options[dropdown.value].text;
        preventEventListener = false;
    }
}
