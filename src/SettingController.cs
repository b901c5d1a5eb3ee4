/*
 * Drives a layered settings screen where each button handler turns one panel on and the panel it
 * came from off, so each back handler reverses the same pair. Start first tints the root Image
 * from the skin config, fills the labels from the localization tables and builds four language
 * rows under languageContents. When Global.global.isNextPahseAccount() is false, it hides the
 * sounds entry and two menu entries. It then requests the profile from restAccount and ticks the
 * language row whose label matches. Responsible-gaming navigation is keyed by string identifiers
 * that OnClickResponsibleGaming and OnClickBackButton must share.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class SettingController : MonoBehaviour
{
    /// <summary>
    /// Root panel of the whole screen; hiding it closes settings when they were not opened through
    /// the Global.global.isSettingClicked path.
    /// </summary>
    public RectTransform settings;

    public TextMeshProUGUI settingsHeader;
    public TextMeshProUGUI settingPlayingExperienceMenu;
    public TextMeshProUGUI settingPlayingToolsMenu;
    public TextMeshProUGUI settingResponsibleGamingMenu;

    public RectTransform mainSetting;
    public RectTransform playingToolsMenu;
    public RectTransform responsibleGamingMenu;

    //playingExperience's items
    public RectTransform playingExperience;
    public RectTransform playingExperienceHeader;
    public TextMeshProUGUI playingExperienceTitle;
    public RectTransform gamePlayTitle;
    public RectTransform gamePlay;
    public RectTransform sounds;
    public RectTransform soundsSetting;
    
    public RectTransform language;
    public RectTransform languageContents;
    public RectTransform languageSetting;
    public RectTransform languageSettingPrefab;

    /// <summary>
    /// Rows created at runtime by setUpLanguageSettings; checkedLanguage does not use these fields
    /// and finds rows by walking languageContents' children instead.
    /// </summary>
    RectTransform languageSetting_English;
    RectTransform languageSetting_Spanish;
    RectTransform languageSetting_Portuguese;
    RectTransform languageSetting_Russian;

    //playingTools's items
    public RectTransform playingTools;
    public RectTransform playingToolsHeader;
    public TextMeshProUGUI playingToolsTitle;
    public RectTransform AllinOptions;
    public RectTransform playingToolsGamePlay;
    public TextMeshProUGUI playingToolsAllInOptionsMenu;
    public TextMeshProUGUI playingToolsGamePlayMenu;
    public TextMeshProUGUI playingToolsBuyInAndTopUp;
    public RectTransform buyInAndTopUp;

    //recponsibleGaming's items
    public RectTransform responsibleGaming;
    public RectTransform responsibleGamingHeader;
    public TextMeshProUGUI responsibleGamingTitle;
    public RectTransform banGames;
    public RectTransform disableAccount;
    public RectTransform gameRestrictions;
    public RectTransform disableGames;
    public TextMeshProUGUI banGamesTitle;
    public TextMeshProUGUI disableAccountTitle;
    public TextMeshProUGUI gameRestrictionsTitle;
    public TextMeshProUGUI disableGamesTitle;
    public RectTransform banGamesPanel;
    public TextMeshProUGUI banGamesPanelTitle;
    public RectTransform disableAccountPanel;
    public TextMeshProUGUI disableAccountPanelTitle;
    public RectTransform gameRestrictionPanel;
    public TextMeshProUGUI gameRestrictionsPanelTitle;
    public RectTransform disableGamesPanel;
    public TextMeshProUGUI disableGamesPanelTitle;

    /// <summary>
    /// Guard for UpdateSkinColor so the background colour is applied at most once per instance,
    /// even if the public method is called again.
    /// </summary>
    private bool isUpdated = false;

    // Start is called before the first frame update
    void Start()
    {
        // The language rows are built before the profile request is issued, so the callback's
        // checkedLanguage call has children under languageContents to scan.
        UpdateSkinColor();
        SetLocalizableString();
        setUpLanguageSettings();

        // Hiding these entries is paired with the same check inside OnClickSoundsSetting and
        // OnClickResponsibleGaming, so a click that still reaches those handlers does nothing.
        if (!Global.global.isNextPahseAccount())
        {
            sounds.gameObject.SetActive(false);
            playingToolsMenu.gameObject.SetActive(false);
            responsibleGamingMenu.gameObject.SetActive(false);
        }

        // The profile's "language" field holds a three-letter code. A known code is mapped through
        // langDesktopWebsiteView2["languages"] to the label text that is compared with each row.
        // An unknown code passes "eng" and a missing field passes "English". The match is exact,
        // so a string that no row shows leaves every tick hidden.
        restAccount.raccount.getProfile().Then((JSONObject data) =>
        {
            if (data.HasField("language"))
            {
                string language = Format.ToString(data["language"]);
                if (language == "eng" || language == "spa" || language == "por" || language == "rus")
                {
                    checkedLanguage(Format.ToString(Global.global.langDesktopWebsiteView2["languages"][language]));
                }
                else
                {
                    checkedLanguage("eng");
                }
            }
            else
            {
                checkedLanguage("English");
            }
        });
    }

    //mainSetting button click functions
    public void OnClickMainSettingBackBtn()
    {
        // When the flag is set, back loads "GameScene" instead of hiding the panel. The flag is
        // cleared afterwards on both paths, so the next back press just hides unless something
        // sets it again.
        if (Global.global.isSettingClicked)
        {
            SceneManager.LoadScene("GameScene");
        }
        else
        {
            settings.gameObject.SetActive(false);
        }
        Global.global.isSettingClicked = false;
    }

    //playing experience
    public void OnClickPlayingExperienceSetting()
    {
        // Forward and back handlers come in pairs that toggle exactly two panels, so only one
        // level of the menu is visible at a time.
        playingExperience.gameObject.SetActive(true);
        mainSetting.gameObject.SetActive(false);
    }

    public void OnClickPlayingExperienceBackButton()
    {
        playingExperience.gameObject.SetActive(false);
        mainSetting.gameObject.SetActive(true);
    }

    //playing tools
    public void OnClickPlayingToolsSetting()
    {
        playingTools.gameObject.SetActive(true);
        mainSetting.gameObject.SetActive(false);
    }

    public void OnClickPlayingToolsBackButton()
    {
        playingTools.gameObject.SetActive(false);
        mainSetting.gameObject.SetActive(true);
    }

    //playing experience - language
    public void OnClickLanguageSetting()
    {
        languageSetting.gameObject.SetActive(true);
        playingExperience.gameObject.SetActive(false);
    }

    public void OnClickLanguageSettingBackButton()
    {
        playingExperience.gameObject.SetActive(true);
        languageSetting.gameObject.SetActive(false);
    }

    //playing experience - sounds
    public void OnClickSoundsSetting()
    {
        // Same account check as Start; without it the sounds panel could open even though its
        // entry was hidden.
        if (!Global.global.isNextPahseAccount())
        {
            return;
        }
        
        soundsSetting.gameObject.SetActive(true);
        playingExperience.gameObject.SetActive(false);
    }

    public void OnClickSoundsSettingBackButton()
    {
        playingExperience.gameObject.SetActive(true);
        soundsSetting.gameObject.SetActive(false);
    }

    //playing experience - game play
    public void OnClickGamePlay()
    {
        gamePlay.gameObject.SetActive(true);
        playingExperience.gameObject.SetActive(false);
    }

    public void OnClickGamePlayBackBtn()
    {
        gamePlay.gameObject.SetActive(false);
        playingExperience.gameObject.SetActive(true);
    }

    //playing tools - all in options
    public void OnClickAllinOptionsSetting()
    {
        AllinOptions.gameObject.SetActive(true);
        playingTools.gameObject.SetActive(false);
    }

    public void OnClickAllinOptionsSettingBackBtn()
    {
        AllinOptions.gameObject.SetActive(false);
        playingTools.gameObject.SetActive(true);
    }

    //playing tools - game Play
    public void OnClickPlayingToolsGamePlay()
    {
        playingTools.gameObject.SetActive(false);
        playingToolsGamePlay.gameObject.SetActive(true);
    }

    public void OnClickPlayingToolsGamePlayBackBtn()
    {
        playingTools.gameObject.SetActive(true);
        playingToolsGamePlay.gameObject.SetActive(false);
    }

    // playing tools - buy in and top up
    public void OnClickBuyInAndTopUp()
    {
        playingTools.gameObject.SetActive(false);
        buyInAndTopUp.gameObject.SetActive(true);
    }

    public void OnClickBuyInAndTopUpBackBtn()
    {
        playingTools.gameObject.SetActive(true);
        buyInAndTopUp.gameObject.SetActive(false);
    }

    //responsible gaming
    public void OnClickResponsibleGaming(string type) {

        if (!Global.global.isNextPahseAccount())
        {
            return;
        }
        
        // "responsibleGaming" opens the hub from the main menu, and the other four values open a
        // sub-panel from the hub. An unrecognised string does nothing. The strings must match
        // those handled in OnClickBackButton so each panel has a way back.
        switch (type)
        {
            case "responsibleGaming":
                responsibleGaming.gameObject.SetActive(true);
                mainSetting.gameObject.SetActive(false);
                break;
            case "banGames":
                responsibleGaming.gameObject.SetActive(false);
                banGamesPanel.gameObject.SetActive(true);
                break;
            case "disableAccount":
                responsibleGaming.gameObject.SetActive(false);
                disableAccountPanel.gameObject.SetActive(true);
                break;
            case "gameRestrictions":
                responsibleGaming.gameObject.SetActive(false);
                gameRestrictionPanel.gameObject.SetActive(true);
                break;
            case "disableGames":
                responsibleGaming.gameObject.SetActive(false);
                disableGamesPanel.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    public void CloseSettings()
    {
        // Turns off each listed sub-panel so the next opening does not resume on a deeper page
        // left over from the last visit.
        settings.gameObject.SetActive(false);
        mainSetting.gameObject.SetActive(true);
        playingExperience.gameObject.SetActive(false);
        gamePlay.gameObject.SetActive(false);
        soundsSetting.gameObject.SetActive(false);
        languageSetting.gameObject.SetActive(false);
        playingTools.gameObject.SetActive(false);
        playingToolsGamePlay.gameObject.SetActive(false);
        buyInAndTopUp.gameObject.SetActive(false);
        AllinOptions.gameObject.SetActive(false);
        banGamesPanel.gameObject.SetActive(false);
        disableAccountPanel.gameObject.SetActive(false);
        gameRestrictionPanel.gameObject.SetActive(false);
        disableGamesPanel.gameObject.SetActive(false);
        mainSetting.gameObject.SetActive(false);
    }

    public void OnClickBackButton(string type)
    {
        // Mirror of OnClickResponsibleGaming: a sub-panel returns to the responsible-gaming hub
        // and the hub returns to the main menu; an unknown string changes nothing.
        switch (type)
        {
            case "responsibleGaming":
                responsibleGaming.gameObject.SetActive(false);
                mainSetting.gameObject.SetActive(true);
                break;
            case "banGames":
                banGamesPanel.gameObject.SetActive(false);
                responsibleGaming.gameObject.SetActive(true);
                break;
            case "disableAccount":
                disableAccountPanel.gameObject.SetActive(false);
                responsibleGaming.gameObject.SetActive(true);
                break;
            case "gameRestrictions":
                gameRestrictionPanel.gameObject.SetActive(false);
                responsibleGaming.gameObject.SetActive(true);
                break;
            case "disableGames":
                disableGamesPanel.gameObject.SetActive(false);
                responsibleGaming.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    public void UpdateSkinColor()
    {
        if (isUpdated) return;
        isUpdated = true;

        // If colorConfig is null the Image keeps whatever colour it already has.
        JSONObject skinColorConfig = Global.global.colorConfig;
        if (skinColorConfig != null)
        {
            // Fallback colour used when the config has no "common" section; with that section
            // present, common.mainBg replaces it.
            string tColor = "#102544";
            if (skinColorConfig.HasField("common"))
            {
                tColor = Format.ToString(skinColorConfig["common"]["mainBg"]);
            }
            Color32 color = Format.ParseColor32(tColor);
            // Requires an Image component on this same GameObject; the colour is applied to the
            // screen background, not to child panels.
            GetComponent<Image>().color = color;
        }
    }

    void setUpLanguageSettings()
    {

        // Rows are added in creation order (English, Spanish, Portuguese, Russian), and that
        // sibling order is the order checkedLanguage visits them.
        languageSetting_English = Instantiate(languageSettingPrefab);
        languageSetting_English.transform.SetParent(languageContents.transform);
        // SetParent keeps the world transform by default, so localScale is then overwritten with
        // languageContents' own local scale values.
        languageSetting_English.transform.localScale = new Vector3(languageContents.transform.localScale.x, languageContents.transform.localScale.y, languageContents.transform.localScale.z);
        // The codes passed to the rows are the same four that Start accepts from the profile's
        // language field.
        languageSetting_English.GetComponent<LanguageSettingController>().setLanguageSetting("eng");

        languageSetting_Spanish = Instantiate(languageSettingPrefab);
        languageSetting_Spanish.transform.SetParent(languageContents.transform);
        languageSetting_Spanish.transform.localScale = new Vector3(languageContents.transform.localScale.x, languageContents.transform.localScale.y, languageContents.transform.localScale.z);
        languageSetting_Spanish.GetComponent<LanguageSettingController>().setLanguageSetting("spa");

        languageSetting_Portuguese = Instantiate(languageSettingPrefab);
        languageSetting_Portuguese.transform.SetParent(languageContents.transform);
        languageSetting_Portuguese.transform.localScale = new Vector3(languageContents.transform.localScale.x, languageContents.transform.localScale.y, languageContents.transform.localScale.z);
        languageSetting_Portuguese.GetComponent<LanguageSettingController>().setLanguageSetting("por");

        languageSetting_Russian = Instantiate(languageSettingPrefab);
        languageSetting_Russian.transform.SetParent(languageContents.transform);
        languageSetting_Russian.transform.localScale = new Vector3(languageContents.transform.localScale.x, languageContents.transform.localScale.y, languageContents.transform.localScale.z);
        languageSetting_Russian.GetComponent<LanguageSettingController>().setLanguageSetting("rus");

    }

    public void checkedLanguage(string selectedLanguage)
    {
        // Every child is expected to contain a Text and a LanguageSettingController. Exactly the
        // rows whose Text equals selectedLanguage show their tick image, and all others are
        // hidden, so calling this again moves the tick rather than adding one.
        foreach (RectTransform child in languageContents.transform)
        {
            if (child.GetComponentInChildren<Text>().text == selectedLanguage)
            {
                child.GetComponentInChildren<LanguageSettingController>().checkButtonImg.gameObject.SetActive(true);
            }
            else
            {
                child.GetComponentInChildren<LanguageSettingController>().checkButtonImg.gameObject.SetActive(false);
            }
        }
    }

    public void SetLocalizableString()
    {
        // Reads from two tables: langDesktopWebsiteView1["table-options_new"] for most labels and
        // langDesktopWebsiteView2 for the header and the language title. Indexing fails if either
        // table reference is null, so they must be loaded before Start runs.
        JSONObject localizableStrings_settingTable = Global.global.langDesktopWebsiteView1["table-options_new"];
        settingsHeader.SetText(Format.ToString(Global.global.langDesktopWebsiteView2["header-menu"]["options"]));
        settingPlayingExperienceMenu.SetText(Format.ToString(localizableStrings_settingTable["playing-experience"]));
        settingPlayingToolsMenu.SetText(Format.ToString(localizableStrings_settingTable["playing-tool"]));
        playingExperienceTitle.text = Format.ToString(localizableStrings_settingTable["playing-experience"]);
        gamePlayTitle.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(localizableStrings_settingTable["game-play"]));
        sounds.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(localizableStrings_settingTable["sounds"]));
        language.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langDesktopWebsiteView2["languages"]["language-title"]));

        // Child controllers on these panels refresh their own labels, so each of these panels must
        // carry its matching controller component.
        AllinOptions.GetComponent<AllInOptionsController>().SetLocalizableString();
        gamePlay.GetComponent<GamePlayController>().SetLocalizableString();

        playingToolsTitle.SetText(Format.ToString(localizableStrings_settingTable["playing-tool"]));
        playingToolsBuyInAndTopUp.SetText(Format.ToString(localizableStrings_settingTable["buyin-and-topup"]));
        playingToolsAllInOptionsMenu.SetText(Format.ToString(localizableStrings_settingTable["all-in-options"]));
        playingToolsGamePlayMenu.SetText(Format.ToString(localizableStrings_settingTable["game-play"]));
        playingToolsGamePlay.GetComponent<PlayingToolsGamePlayController>().SetLocalizableString();
        buyInAndTopUp.GetComponent<BuyInAndTopUpController>().SetLocalizableString();

        // The menu entry and the hub title share the "responsible-gaming" key, as the playing-tool
        // entries do above.
        settingResponsibleGamingMenu.SetText(Format.ToString(localizableStrings_settingTable["responsible-gaming"]));
        responsibleGamingTitle.SetText(Format.ToString(localizableStrings_settingTable["responsible-gaming"]));
        banGamesTitle.SetText(Format.ToString(localizableStrings_settingTable["ban-games"]));
        disableAccountTitle.SetText(Format.ToString(localizableStrings_settingTable["disable-account-text"]));
        gameRestrictionsTitle.SetText(Format.ToString(localizableStrings_settingTable["game-restrictions"]));
        disableGamesTitle.SetText(Format.ToString(localizableStrings_settingTable["disable-games"]));
    }

}
