/// <summary>
/// Shows and edits the all-in preferences: all-in suspense, the run-it-twice setting for cash games
/// and the play-it-safe suggestion, all stored in a JSON preference object. Start loads the saved
/// preference into the toggles, then colors the panel, then fills its labels.
/// checkPreferenceDifference builds a copy of the preference from the toggles, compares it with the
/// saved one and turns Apply on or off. OnClickApplyBtn sends that copy through RestConfiguration;
/// if the call succeeds, the copy becomes the new saved preference. Cancel sets the toggles back
/// from the saved preference.
/// </summary>
public class AllInOptionsController : UnityEngine.MonoBehaviour
{
    public UnityEngine.UI.Toggle isUseAllinSuspense;
    public UnityEngine.UI.Toggle alwaysRunitTwice;
    public UnityEngine.UI.Toggle neverRunitTwice;
    public UnityEngine.UI.Toggle alwaysPlayItSafe;
    public UnityEngine.UI.Toggle neverPlayItSafe;
    public UnityEngine.UI.Toggle alwaysAskMe;
    public TMPro.TextMeshProUGUI headerText;
    public UnityEngine.UI.Text useAllInSuspense_first;
    public UnityEngine.UI.Text useAllInSuspense_second;
    public TMPro.TextMeshProUGUI runItTwiceLabel;
    public UnityEngine.UI.Text alwaysRunItTwiceLabel;
    public UnityEngine.UI.Text neverRunItTwiceLabel;
    public TMPro.TextMeshProUGUI playItSafeLabel;
    public UnityEngine.UI.Text alwaysPlayItSafeLabel;
    public UnityEngine.UI.Text neverPlayItSafeLabel;
    public UnityEngine.UI.Text alwaysAskMeLabel;
    public TMPro.TextMeshProUGUI description;
    public TMPro.TextMeshProUGUI cancel;
    public TMPro.TextMeshProUGUI apply;
    public UnityEngine.UI.Button backBtn;
    public UnityEngine.UI.Button cancelBtn;
    public UnityEngine.UI.Button applyBtn;
    //color skin
    public UnityEngine.UI.Image useAllinSuspenseColor_on;
    public UnityEngine.UI.Image useAllinSuspenseColor_off;
    public UnityEngine.UI.Image alwaysRunitTwice_on;
    public UnityEngine.UI.Image alwaysRunitTwice_off;
    public UnityEngine.UI.Image neverRunitTwice_on;
    public UnityEngine.UI.Image neverRunitTwice_off;
    public UnityEngine.UI.Image alwaysPlayItSafe_on;
    public UnityEngine.UI.Image alwaysPlayItSafe_off;
    public UnityEngine.UI.Image neverPlayItSafe_on;
    public UnityEngine.UI.Image neverPlayItSafe_off;
    public UnityEngine.UI.Image alwaysAskMePlayItSafe_on;
    public UnityEngine.UI.Image alwaysAskMePlayItSafe_off;

    /// <summary>
    /// Stops UpdateSkinColor from running more than once.
    /// </summary>
    private bool isUpdated = false;
    /// <summary>
    /// Only manageApplyBtn changes this flag. While it is false, OnClickApplyBtn does nothing.
    /// </summary>
    private bool isAppliable = false;
    /// <summary>
    /// Set by the first initPreference. After that, preference is never read from Global.global
    /// again, so Cancel goes back to the last applied values.
    /// </summary>
    private bool isInited = false;
    /// <summary>
    /// The saved preference that the toggles are compared with. It changes only on the first init
    /// and after a successful apply.
    /// </summary>
    private JSONObject preference;

    /// <summary>
    /// Set only when a color config exists. Otherwise they keep their default value, which
    /// manageApplyBtn still paints onto Apply.
    /// </summary>
    private UnityEngine.Color32 redBtnApplyOnColor;
    private UnityEngine.Color32 redBtnApplyOffColor;

    void Start ()
    {
        this.initPreference();
        this.UpdateSkinColor();
        this.SetLocalizableString();
    }

    public void OnClickCancelBtn()
    {
        this.initPreference();
    }

    public void OnClickApplyBtn()
    {
        // Ignores clicks while nothing differs from the saved preference.
        if (!this.isAppliable) { return; }

        JSONObject currPreference = this.getCurrentPreference();

        // The spinner stays on until the request ends, because Finally turns it off on both
        // success and failure.
        CommonUiLoading.loading.spinOn();
        // On success the copy becomes the saved preference and Apply turns off. The empty Catch
        // leaves the saved preference and the Apply state as they were, so the user can press
        // Apply again.
        RestConfiguration.restConfiguration.setPreference(currPreference).Then(delegate () {
            this.preference = currPreference;
            this.manageApplyBtn(false);
        }).Catch(delegate (System.Exception rej) {
        }).Finally(delegate () {
            CommonUiLoading.loading.spinOff();
        });
    }

    public void checkPreferenceDifference()
    {
        // Returns early until initPreference has run, because preference is not set before then.
        if (!this.isInited) { return; }

        JSONObject currPref = this.getCurrentPreference();
        bool isPrevUseAllInSuspense = Format.ToBool(this.preference["general"]["game-options"]["allin-experience"]);
        bool isCurrUseAllInSuspense = Format.ToBool(currPref["general"]["game-options"]["allin-experience"]);
        string prevAlwaysItTwice = Format.ToString(this.preference["runItTwiceV2"]["cash"]);
        string currAlwaysItTwice = Format.ToString(currPref["runItTwiceV2"]["cash"]);
        string prevAlwaysPlaySafe = Format.ToString(this.preference["playItSafe"]["suggestion"]);
        string currAlwaysPlaySafe = Format.ToString(currPref["playItSafe"]["suggestion"]);

        // Compares only these three fields. Example: the saved cash value is "always" and the user
        // picks never, so Apply turns on; picking always again makes them equal and Apply turns
        // off.
        if (isPrevUseAllInSuspense == isCurrUseAllInSuspense && prevAlwaysItTwice == currAlwaysItTwice && prevAlwaysPlaySafe == currAlwaysPlaySafe)
        {
            this.manageApplyBtn(false);
        }
        else
        {
            this.manageApplyBtn(true);
        }
    }

    private void initPreference()
    {
        // Reads Global.global only on the first call. Later calls, such as Cancel, reuse the saved
        // preference.
        if (!this.isInited) {
            this.preference = Global.global.preference;
        }

        this.isUseAllinSuspense.isOn = Format.ToBool(this.preference["general"]["game-options"]["allin-experience"]);
        // Only toggles matching a known value are switched on. An unrecognized value leaves both
        // toggles as they are.
        switch (Format.ToString(this.preference["runItTwiceV2"]["cash"]))
        {
            case "always":
                this.alwaysRunitTwice.isOn = true;
                break;
            case "never":
                this.neverRunitTwice.isOn = true;
                break;
            default:
                break;
        }

        switch (Format.ToString(this.preference["playItSafe"]["suggestion"]))
        {
            case "always":
                this.alwaysPlayItSafe.isOn = true;
                break;
            case "never":
                this.neverPlayItSafe.isOn = true;
                break;
            // A stored "none" stands for the "always ask me" choice.
            case "none":
                this.alwaysAskMe.isOn = true;
                break;
            default:
                break;
        }

        this.isInited = true;
    }
    private void manageApplyBtn(bool isAble)
    {
        UnityEngine.Color32 btnColor = isAble ? this.redBtnApplyOnColor : this.redBtnApplyOffColor;
        this.applyBtn.GetComponent<UnityEngine.UI.Image>().color = btnColor;
        this.isAppliable = isAble;
    }

    private JSONObject getCurrentPreference()
    {
        // Edits a copy, so the saved preference stays unchanged until the server call succeeds.
        JSONObject newPreference = this.preference.Copy();

        newPreference["general"]["game-options"].SetField("allin-experience", this.isUseAllinSuspense.isOn);
        // Anything other than always-run-it-twice being on is written as "never". A stored value
        // other than "always" or "never" therefore counts as a change in
        // checkPreferenceDifference.
        newPreference["runItTwiceV2"].SetField("cash", this.alwaysRunitTwice.isOn ? "always" : "never");

        string alwaysPlaySafeValue;
        // Checks in this order: always, then never, then "none" when neither is on.
        if (this.alwaysPlayItSafe.isOn)
        {
            alwaysPlaySafeValue = "always";
        } else if (this.neverPlayItSafe.isOn)
        {
            alwaysPlaySafeValue = "never";
        } else
        {
            alwaysPlaySafeValue = "none";
        }
        newPreference["playItSafe"].SetField("suggestion", alwaysPlaySafeValue);

        return newPreference;
    }

    public void UpdateSkinColor()
    {
        if (this.isUpdated) { return; }

        this.isUpdated = true;

        // With no color config, nothing is recolored and the Apply colors keep their defaults.
        if (Global.global.colorConfig != null)
        {
            // These defaults are used only when there is no "allinoptions" section. When that
            // section exists, every key is read from it and none falls back to these defaults.
            string btnBg = "#102544";
            string btnBack = "#ffffff";
            string check = "#ffffff";
            string redBtnCancel = "#525252";
            string redBtnApplyOn = "#ff0000";
            string redBtnApplyOff = "#a3a3a3";

            if (Global.global.colorConfig.HasField("allinoptions"))
            {
                JSONObject skinJSON = Global.global.colorConfig["allinoptions"];
                btnBg = Format.ToString(skinJSON["bg"]);
                btnBack = Format.ToString(skinJSON["btnBack"]);
                check = Format.ToString(skinJSON["check"]);
                redBtnCancel = Format.ToString(skinJSON["redBtnCancel"]);
                redBtnApplyOn = Format.ToString(skinJSON["redBtnApplyOn"]);
                redBtnApplyOff = Format.ToString(skinJSON["redBtnApplyOff"]);
            }
            UnityEngine.Color32 btnBgColor = Format.ParseColor32(btnBg);
            UnityEngine.Color32 btnBackColor = Format.ParseColor32(btnBack);
            UnityEngine.Color32 checkColor = Format.ParseColor32(check);
            UnityEngine.Color32 redBtnCancelColor = Format.ParseColor32(redBtnCancel);
            // These two are kept in fields because manageApplyBtn switches Apply between them
            // later.
            this.redBtnApplyOnColor = Format.ParseColor32(redBtnApplyOn);
            this.redBtnApplyOffColor = Format.ParseColor32(redBtnApplyOff);

            this.GetComponent<UnityEngine.UI.Image>().color = btnBgColor;
            this.backBtn.GetComponent<UnityEngine.UI.Image>().color = btnBackColor;
            // Every on/off check image gets the same check color.
            this.useAllinSuspenseColor_on.GetComponent<UnityEngine.UI.Image>().color = checkColor;
            this.useAllinSuspenseColor_off.GetComponent<UnityEngine.UI.Image>().color = checkColor;
            this.alwaysRunitTwice_on.GetComponent<UnityEngine.UI.Image>().color = checkColor;
            this.alwaysRunitTwice_off.GetComponent<UnityEngine.UI.Image>().color = checkColor;
            this.neverRunitTwice_on.GetComponent<UnityEngine.UI.Image>().color = checkColor;
            this.neverRunitTwice_off.GetComponent<UnityEngine.UI.Image>().color = checkColor;
            this.alwaysPlayItSafe_on.GetComponent<UnityEngine.UI.Image>().color = checkColor;
            this.alwaysPlayItSafe_off.GetComponent<UnityEngine.UI.Image>().color = checkColor;
            this.neverPlayItSafe_on.GetComponent<UnityEngine.UI.Image>().color = checkColor;
            this.neverPlayItSafe_off.GetComponent<UnityEngine.UI.Image>().color = checkColor;
            this.alwaysAskMePlayItSafe_on.GetComponent<UnityEngine.UI.Image>().color = checkColor;
            this.alwaysAskMePlayItSafe_off.GetComponent<UnityEngine.UI.Image>().color = checkColor;
            this.cancelBtn.GetComponent<UnityEngine.UI.Image>().color = redBtnCancelColor;
            // Apply starts in its off color, which matches isAppliable starting as false.
            this.applyBtn.GetComponent<UnityEngine.UI.Image>().color = this.redBtnApplyOffColor;
        }
    }

    public void SetLocalizableString()
    {
        JSONObject lang = Global.global.langDesktopWebsiteView1["table-options_new"];
        JSONObject langGameView = Global.global.langGameView;

        this.headerText.SetText(Format.ToString(lang["all-in-options"]));

        // Splits the label at " (" so the part in brackets can go on its own text. Example: "Use
        // all-in suspense (beta)" gives "Use all-in suspense" and "(beta)".
        string[] strs = Format.ToString(lang["use-all-in-suspense"]).Split(" (");
        this.useAllInSuspense_first.text = strs[0];
        // The split removes the "(" separator, so it is added back here. With no bracket part, the
        // second text is left empty.
        this.useAllInSuspense_second.text = strs.Length > 1 ? "(" + strs[1] : "";
        this.runItTwiceLabel.text = Format.ToString(lang["run-it-twice"]);
        this.alwaysRunItTwiceLabel.text = Format.ToString(lang["always-run-it-twice"]);
        this.neverRunItTwiceLabel.text = Format.ToString(lang["never-run-it-twice"]);
        this.playItSafeLabel.text = Format.ToString(lang["play-it-safe"]);
        this.alwaysPlayItSafeLabel.text = Format.ToString(lang["always-play-it-safe"]);
        this.neverPlayItSafeLabel.text = Format.ToString(lang["never-play-it-safe"]);
        this.alwaysAskMeLabel.text = Format.ToString(lang["always-ask-play-it-safe"]);

        string desc1 = Format.ToString(lang["all-in-desc1"]);
        string desc2 = Format.ToString(lang["all-in-desc2"]);
        string desc3 = Format.ToString(lang["all-in-desc3"]);
        // The three description paragraphs are joined with a blank line between each.
        this.description.SetText(desc1 + "\n\n" + desc2 + "\n\n" + desc3);

        // Button captions come from the game view language table and are trimmed and upper-cased,
        // so " cancel " is shown as "CANCEL".
        this.cancel.SetText(Format.ToString(langGameView["buy"]["cancel-btn"]).Trim().ToUpper());
        this.apply.SetText(Format.ToString(langGameView["buy"]["apply"]).Trim().ToUpper());
    }
}
