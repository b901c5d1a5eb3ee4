/*
 * A language row that sends the chosen language to the account profile and, on success, reloads
 * the language data and refreshes the lobby texts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LanguageSettingController : MonoBehaviour
{
    public Button languageSettingPanel;
    public Text title;
    public RectTransform checkButtonImg;
    public string languageType;

    // Start is called before the first frame update
    void Start()
    {

        languageSettingPanel.onClick.AddListener(OnClickRow);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setLanguageSetting(string _languageType)
    {
        languageType = _languageType;
        // The pattern is a literal backslash-r-backslash-n, not a line break, so only those
        // character sequences are removed from the title.
        title.text = Format.ToString(Global.global.langDesktopWebsiteView2["languages"][_languageType]).Replace("\\r\\n", "");
    }

    void OnClickRow()
    {
        JSONObject profileData = new JSONObject();
        profileData.AddField("language", languageType);
        // The parent list marks this row before the request, and the spinner is cleared on success
        // or failure.
        GetComponentInParent<SettingController>().checkedLanguage(title.text);
        CommonUiLoading.loading.spinOn();
        restAccount.raccount.SetProfile(profileData).Then((JSONObject data) =>
        {
            Global.global.getLangInfo(languageType);
            GetComponentInParent<LobbyController>().SetLocalizableString();
            CommonUiLoading.loading.spinOff();
        }).Catch((System.Exception e) =>
        {
            CommonUiLoading.loading.spinOff();
        });
    }
}
