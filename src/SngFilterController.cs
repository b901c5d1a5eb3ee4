/*
 * Drives a slide-in panel for filtering sit-and-go tournaments, and persists the selection as JSON
 * in PlayerPrefs. Opening the panel activates it, and OnEnable then loads the stored filter into
 * the toggles, inputs and buy-in dropdowns before attaching toggle listeners. Update slides the
 * panel between two mirrored positions and deactivates it once it has closed, which runs OnDisable
 * and strips the toggle listeners. Applying copies the UI state back into the JSON model, saves it
 * and notifies TournamentGamesController. Per-group toggle handlers keep at least one option on in
 * each group, and the buy-in handlers keep the minimum at or below the maximum.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SngFilterController : MonoBehaviour
{
    // Common BEGIN
    public bool isMoving = false;
    /// <summary>
    /// Together with isMoving, this drives Update: isMoving says a slide is in progress, and
    /// isOpened picks its target (true slides toward openedPosition, false toward closedPosition).
    /// </summary>
    public bool isOpened = false;
    /// <summary>
    /// Both positions are world positions captured in Start; the opened one mirrors the closed x
    /// across zero and keeps the same y.
    /// </summary>
    Vector2 openedPosition;
    Vector2 closedPosition;
    /// <summary>
    /// Must carry a TournamentGamesController component, because onClickFilterButton fetches it
    /// with GetComponent on every apply.
    /// </summary>
    public RectTransform tournamentGameView;
    /// <summary>
    /// Overlay shown while the panel is open; its click handler is OnClickDim, and it is hidden as
    /// soon as closing starts, not when the slide ends.
    /// </summary>
    public RectTransform dim;
    // Common END

    // Biz BEGIN
    public RectTransform filterHeaderLabel;
    public RectTransform filterHeaderResetText;
    public RectTransform sitNGoNameText;
    public RectTransform tournamentIdText;
    public RectTransform gameTypeText;
    public RectTransform noLimitHoldemText;
    public RectTransform potLimitHoldemText;
    public RectTransform limitHoldemText;
    public RectTransform allInOrFoldHoldemText;
    public RectTransform noLimitOmahaText;
    public RectTransform potLimitOmahaText;
    public RectTransform limitOmahaText;
    public RectTransform allInOrFoldOmahaText;
    public RectTransform noLimitOmahaHLText;
    public RectTransform potLimitOmahaHLText;
    public RectTransform limitOmahaHLText;
    public RectTransform allInOrFoldOmahaHLText;
    public RectTransform fiveCardOmahaText;
    public RectTransform fiveCardOmahaHLText;
    public RectTransform StudText;
    public RectTransform StudHLText;
    public RectTransform formatText;
    public RectTransform foramtBountyKnockoutText;
    public RectTransform foramtOnDemandText;
    public RectTransform speedText;
    public RectTransform speedNormalText;
    public RectTransform speedTurboText;
    public RectTransform speedHyperTurboText;
    public RectTransform stateText;
    public RectTransform stateAnnouncedText;
    public RectTransform stateLateRegText;
    public RectTransform stateRegisteringText;
    public RectTransform stateRunningText;
    public RectTransform stateFinishedText;
    public RectTransform playersPerTableText;
    public RectTransform playersPerTableHeadsUpText;
    public RectTransform playersPerTable3MaxText;
    public RectTransform playersPerTable4MaxText;
    public RectTransform playersPerTable6MaxText;
    public RectTransform playersPerTable789MaxText;
    public RectTransform buyInText;
    public RectTransform buyInMinText;
    public RectTransform buyInMaxText;
    public RectTransform contentsContainer;
    public RectTransform scrollRect;
    public RectTransform filterHeader;
    public RectTransform filterHeaderCloseBtn;
    public RectTransform filterApplyBtn;
    public RectTransform contentGameType;
    public RectTransform contentFormat;
    public RectTransform contentSpeed;
    public RectTransform contentState;
    public RectTransform contentPlayersPerTable;
    public RectTransform contentBuyIn;
    /// <summary>
    /// In-memory filter model with the keys title, tournamentId, gameType, format, speed, state,
    /// maxPlayers and buyin; it is replaced wholesale by loadFilterInfo and initFilter and updated
    /// in place by saveFilterToFile.
    /// </summary>
    private JSONObject filter = new JSONObject();

    public InputField searchTitle;
    public InputField searchId;
    public ToggleBtnDictionary searchGameTypeDic;
    public ToggleBtnDictionary searchFormatDic;
    public ToggleBtnDictionary searchSpeedDic;
    public ToggleBtnDictionary searchStateDic;
    public ToggleBtnDictionary searchMaxPlayersDic;
    public Dropdown searchBuyIn_Min;
    public Dropdown searchBuyIn_Max;
    /// <summary>
    /// These hold buy-in amounts, not dropdown indexes; buyInDropdownInit maps amounts to indexes
    /// and onSearchBuyInValueChanged maps indexes back to amounts.
    /// </summary>
    public int searchBuyIn_MinValue;
    public int searchBuyIn_MaxValue;
    public Toggle searchBuyIn_MinCheckBox;
    public Toggle searchBuyIn_MaxCheckBox;
    /// <summary>
    /// Set on the first OnEnable so the dropdown listeners are attached once; OnDisable removes
    /// only toggle listeners, so attaching again on each enable would stack duplicate handlers.
    /// </summary>
    bool searchBuyInInitialized = false;
    // Biz END

    // Use this for initialization
    void Start()
    {
        // Whatever position the panel has when Start runs becomes its closed resting place, so the
        // scene must place it there.
        this.closedPosition = this.transform.position;
        // Mirrors x around zero: a closed x of 500 gives an opened x of -500 with y unchanged.
        this.openedPosition = new Vector2(this.transform.position.x * -1, this.transform.position.y);

        UpdateSkinColor();
        SetLocalizableString();
    }

    // Update is called once per frame
    void Update()
    {
        // Does nothing unless a slide was started by openSngFilter or closeSngFilter.
        if (this.isMoving)
        {
            // Scaled by deltaTime so speed is frame-rate independent, at 6000 units per second; at
            // 60 fps that is 100 units a frame, so a 1000-unit slide takes about a sixth of a
            // second.
            float distance = 100 * Time.deltaTime * 60;

            if (this.isOpened)
            {
                this.transform.position = Vector2.MoveTowards(this.transform.position, this.openedPosition, distance);

                // Once within the tolerance, the position is snapped exactly to the target so
                // later opens and closes start from exact values.
                if (Vector2.Distance(this.transform.position, this.openedPosition) < 0.001f)
                {
                    this.isMoving = false;
                    this.transform.position = this.openedPosition;
                }
            }
            else
            {
                this.transform.position = Vector2.MoveTowards(this.transform.position, this.closedPosition, distance);

                if (Vector2.Distance(this.transform.position, this.closedPosition) < 0.001f)
                {
                    this.isMoving = false;
                    this.transform.position = this.closedPosition;

                    // Deactivation happens only after the close slide finishes, which is what
                    // triggers OnDisable and unhooks the toggle listeners.
                    this.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Runs each time the panel is activated, before Start on the first activation. The model is
    /// loaded and bound to the UI before any toggle listener exists, so setting isOn during binding
    /// cannot run the at-least-one-on guard.
    /// </summary>
    void OnEnable()
    {
        this.loadFilterInfo();

        // The first call to searchBuyInInit happens here, after loadFilterInfo has already set the
        // dropdown indexes from the stored amounts.
        if (!searchBuyInInitialized)
        {
            searchBuyInInitialized = true;
            this.searchBuyInInit();
        }

        // Any exception, such as a null dictionary, ends the loops silently, so groups after the
        // failing one are left without listeners for this enable cycle.
        try
        {
            // https://stackoverflow.com/a/25853387
            foreach (KeyValuePair<string, Toggle> btns in searchGameTypeDic)
            {
                // Each listener passes its group name and the toggle that fired to
                // _OnToggleValueChanged; the loop variable is per-iteration in C#, so each lambda
                // keeps its own key.
                searchGameTypeDic[btns.Key].onValueChanged.AddListener((bool t) => _OnToggleValueChanged("gameType", searchGameTypeDic[btns.Key], t));
            }
            foreach (KeyValuePair<string, Toggle> btns in searchFormatDic)
            {
                searchFormatDic[btns.Key].onValueChanged.AddListener((bool t) => _OnToggleValueChanged("format", searchFormatDic[btns.Key], t));
            }
            foreach (KeyValuePair<string, Toggle> btns in searchSpeedDic)
            {
                searchSpeedDic[btns.Key].onValueChanged.AddListener((bool t) => _OnToggleValueChanged("speed", searchSpeedDic[btns.Key], t));
            }
            foreach (KeyValuePair<string, Toggle> btns in searchStateDic)
            {
                searchStateDic[btns.Key].onValueChanged.AddListener((bool t) => _OnToggleValueChanged("state", searchStateDic[btns.Key], t));
            }
            foreach (KeyValuePair<string, Toggle> btns in searchMaxPlayersDic)
            {
                searchMaxPlayersDic[btns.Key].onValueChanged.AddListener((bool t) => _OnToggleValueChanged("maxPlayers", searchMaxPlayersDic[btns.Key], t));
            }
        }
        catch (System.Exception)
        {

        }
    }

    /// <summary>
    /// Removes every listener on each toggle, including any that might have been added elsewhere,
    /// so the next OnEnable starts from none and does not stack handlers.
    /// </summary>
    void OnDisable()
    {
        try
        {
            foreach (KeyValuePair<string, Toggle> btns in searchGameTypeDic)
            {
                searchGameTypeDic[btns.Key].onValueChanged.RemoveAllListeners();
            }
            foreach (KeyValuePair<string, Toggle> btns in searchFormatDic)
            {
                searchFormatDic[btns.Key].onValueChanged.RemoveAllListeners();
            }
            foreach (KeyValuePair<string, Toggle> btns in searchSpeedDic)
            {
                searchSpeedDic[btns.Key].onValueChanged.RemoveAllListeners();
            }
            foreach (KeyValuePair<string, Toggle> btns in searchStateDic)
            {
                searchStateDic[btns.Key].onValueChanged.RemoveAllListeners();
            }
            foreach (KeyValuePair<string, Toggle> btns in searchMaxPlayersDic)
            {
                searchMaxPlayersDic[btns.Key].onValueChanged.RemoveAllListeners();
            }
        }
        catch (System.Exception)
        {

        }
    }

    public void OnClickDim()
    {
        this.closeSngFilter();
    }

    public void onClickFilterButton()
    {
        // Saving happens before the list controller is told to apply, so the stored JSON already
        // holds the current selections when OnApplyDetailFilter runs.
        this.saveFilterToFile();

        this.closeSngFilter();
        // The panel's slide-out starts first; the list is then told to apply the detail filter in
        // the same call.
        this.tournamentGameView.GetComponent<TournamentGamesController>().OnApplyDetailFilter();
    }

    public void OnClickResetButton()
    {
        // Reset order matters: the model is rebuilt with defaults, pushed into the UI, then saved,
        // so PlayerPrefs ends up holding the defaults. Toggle listeners are active at this point,
        // but the defaults turn every option on, so the guard never forces anything.
        this.initFilter();

        // File.Delete does not throw when the file is absent, so this is harmless when nothing
        // exists at that path.
        File.Delete(Application.persistentDataPath + "\\pokerSngFilter5.json");
        this.bindTransformByFilterModel();
        this.saveFilterToFile();
    }

    public void openSngFilter()
    {
        // Activating the object runs OnEnable, which reloads the stored filter into the UI, so any
        // unsaved edits from a previous opening are discarded.
        this.isMoving = true;
        this.isOpened = true;

        this.gameObject.SetActive(true);

        this.dim.gameObject.SetActive(true);
    }

    /// <summary>
    /// The object stays active during the slide; Update deactivates it when it reaches
    /// closedPosition.
    /// </summary>
    public void closeSngFilter()
    {
        this.isMoving = true;
        this.isOpened = false;

        this.dim.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each setExpand method shows or hides one section's content container; the matching header is
    /// expected to pass its own expanded state.
    /// </summary>
    public void setExpandGameType(bool isExpand)
    {
        this.contentGameType.gameObject.SetActive(isExpand);
    }

    public void setExpandFormat(bool isExpand)
    {
        this.contentFormat.gameObject.SetActive(isExpand);
    }

    public void setExpandSpeed(bool isExpand)
    {
        this.contentSpeed.gameObject.SetActive(isExpand);
    }

    public void setExpandState(bool isExpand)
    {
        this.contentState.gameObject.SetActive(isExpand);
    }

    public void setExpandPlayersPerTable(bool isExpand)
    {
        this.contentPlayersPerTable.gameObject.SetActive(isExpand);
    }

    public void setExpandBuyIn(bool isExpand)
    {
        this.contentBuyIn.gameObject.SetActive(isExpand);
    }

    /// <summary>
    /// Reads the saved filter from PlayerPrefs and binds it to the UI, creating and saving defaults
    /// on first use.
    /// </summary>
    private void loadFilterInfo()
    {
        // PlayerPrefs.GetString returns an empty string for a missing key, which takes the default
        // branch below.
        string str = PlayerPrefs.GetString("pokerSngFilter5");

        if (str != null && str != "")
        {
            this.filter = new JSONObject(str);
        }
        else
        {
            // Defaults are saved at once, so later loads find a stored value under the same key.
            this.initFilter();
            this.saveFilterToFile();
        }

        this.bindTransformByFilterModel();
    }

    /// <summary>
    /// Builds the default model: every option in every toggle group on, title and id empty, both
    /// buy-in bounds unchecked with amounts 100 and 200. The keys here must match the dictionary
    /// keys that bindTransformByFilterModel and saveFilterToFile use.
    /// </summary>
    private void initFilter()
    {
        JSONObject gameType = new JSONObject();
        gameType.AddField("NoLimitHoldem", true);
        gameType.AddField("PotLimitHoldem", true);
        gameType.AddField("LimitHoldem", true);
        gameType.AddField("AOFHoldem", true);
        gameType.AddField("NoLimitOmaha", true);
        gameType.AddField("PotLimitOmaha", true);
        gameType.AddField("LimitOmaha", true);
        gameType.AddField("AOFOmaha", true);
        gameType.AddField("NoLimitOmahaH/L", true);
        gameType.AddField("PotLimitOmahaH/L", true);
        gameType.AddField("LimitOmahaH/L", true);
        gameType.AddField("AOFOmahaH/L", true);
        gameType.AddField("5CardOmaha", true);
        gameType.AddField("5CardOmahaH/L", true);
        gameType.AddField("7CardStud", true);
        gameType.AddField("7CardStudH/L", true);

        JSONObject format = new JSONObject();
        format.AddField("BountyKnockout", true);
        format.AddField("OnDemand", true);

        JSONObject speed = new JSONObject();
        speed.AddField("Normal", true);
        speed.AddField("Turbo", true);
        speed.AddField("HyperTurbo", true);

        JSONObject state = new JSONObject();
        state.AddField("Announced", true);
        state.AddField("LateReg", true);
        state.AddField("Registering", true);
        state.AddField("Running", true);
        state.AddField("Finished", true);

        JSONObject maxPlayers = new JSONObject();
        maxPlayers.AddField("HeadsUp", true);
        maxPlayers.AddField("3Max", true);
        maxPlayers.AddField("4Max", true);
        maxPlayers.AddField("6Max", true);
        maxPlayers.AddField("7/8/9Max", true);

        // 100 and 200 are the first two entries of the buy-in table, so buyInDropdownInit maps
        // them to indexes 0 and 1.
        JSONObject buyin = new JSONObject();
        buyin.AddField("Min", false);
        buyin.AddField("Max", false);
        buyin.AddField("MinValue", 100);
        buyin.AddField("MaxValue", 200);

        // A new object replaces the old model, so no stale keys survive a reset.
        this.filter = new JSONObject();
        this.filter.AddField("title", "");
        this.filter.AddField("tournamentId", "");
        this.filter.AddField("gameType", gameType);
        this.filter.AddField("format", format);
        this.filter.AddField("speed", speed);
        this.filter.AddField("state", state);
        this.filter.AddField("maxPlayers", maxPlayers);
        this.filter.AddField("buyin", buyin);
    }

    /// <summary>
    /// Pushes every value of the model into the UI. A stored model missing a group or key reaches
    /// Format.ToBool or Format.ToInt with whatever the JSON indexer returns for it.
    /// </summary>
    private void bindTransformByFilterModel()
    {
        this.searchTitle.text = Format.ToString(this.filter["title"]);
        this.searchId.text = Format.ToString(this.filter["tournamentId"]);

        this.searchGameTypeDic["NoLimitHoldem"].isOn = Format.ToBool(this.filter["gameType"]["NoLimitHoldem"]);
        this.searchGameTypeDic["PotLimitHoldem"].isOn = Format.ToBool(this.filter["gameType"]["PotLimitHoldem"]);
        this.searchGameTypeDic["LimitHoldem"].isOn = Format.ToBool(this.filter["gameType"]["LimitHoldem"]);
        this.searchGameTypeDic["AOFHoldem"].isOn = Format.ToBool(this.filter["gameType"]["AOFHoldem"]);
        this.searchGameTypeDic["NoLimitOmaha"].isOn = Format.ToBool(this.filter["gameType"]["NoLimitOmaha"]);
        this.searchGameTypeDic["PotLimitOmaha"].isOn = Format.ToBool(this.filter["gameType"]["PotLimitOmaha"]);
        this.searchGameTypeDic["LimitOmaha"].isOn = Format.ToBool(this.filter["gameType"]["LimitOmaha"]);
        this.searchGameTypeDic["AOFOmaha"].isOn = Format.ToBool(this.filter["gameType"]["AOFOmaha"]);
        this.searchGameTypeDic["NoLimitOmahaH/L"].isOn = Format.ToBool(this.filter["gameType"]["NoLimitOmahaH/L"]);
        this.searchGameTypeDic["PotLimitOmahaH/L"].isOn = Format.ToBool(this.filter["gameType"]["PotLimitOmahaH/L"]);
        this.searchGameTypeDic["LimitOmahaH/L"].isOn = Format.ToBool(this.filter["gameType"]["LimitOmahaH/L"]);
        this.searchGameTypeDic["AOFOmahaH/L"].isOn = Format.ToBool(this.filter["gameType"]["AOFOmahaH/L"]);
        this.searchGameTypeDic["5CardOmaha"].isOn = Format.ToBool(this.filter["gameType"]["5CardOmaha"]);
        this.searchGameTypeDic["5CardOmahaH/L"].isOn = Format.ToBool(this.filter["gameType"]["5CardOmahaH/L"]);
        this.searchGameTypeDic["7CardStud"].isOn = Format.ToBool(this.filter["gameType"]["7CardStud"]);
        this.searchGameTypeDic["7CardStudH/L"].isOn = Format.ToBool(this.filter["gameType"]["7CardStudH/L"]);

        this.searchFormatDic["BountyKnockout"].isOn = Format.ToBool(this.filter["format"]["BountyKnockout"]);
        this.searchFormatDic["OnDemand"].isOn = Format.ToBool(this.filter["format"]["OnDemand"]);

        this.searchSpeedDic["Normal"].isOn = Format.ToBool(this.filter["speed"]["Normal"]);
        this.searchSpeedDic["Turbo"].isOn = Format.ToBool(this.filter["speed"]["Turbo"]);
        this.searchSpeedDic["HyperTurbo"].isOn = Format.ToBool(this.filter["speed"]["HyperTurbo"]);

        this.searchStateDic["Announced"].isOn = Format.ToBool(this.filter["state"]["Announced"]);
        this.searchStateDic["LateReg"].isOn = Format.ToBool(this.filter["state"]["LateReg"]);
        this.searchStateDic["Registering"].isOn = Format.ToBool(this.filter["state"]["Registering"]);
        this.searchStateDic["Running"].isOn = Format.ToBool(this.filter["state"]["Running"]);
        this.searchStateDic["Finished"].isOn = Format.ToBool(this.filter["state"]["Finished"]);

        this.searchMaxPlayersDic["HeadsUp"].isOn = Format.ToBool(this.filter["maxPlayers"]["HeadsUp"]);
        this.searchMaxPlayersDic["3Max"].isOn = Format.ToBool(this.filter["maxPlayers"]["3Max"]);
        this.searchMaxPlayersDic["4Max"].isOn = Format.ToBool(this.filter["maxPlayers"]["4Max"]);
        this.searchMaxPlayersDic["6Max"].isOn = Format.ToBool(this.filter["maxPlayers"]["6Max"]);
        this.searchMaxPlayersDic["7/8/9Max"].isOn = Format.ToBool(this.filter["maxPlayers"]["7/8/9Max"]);

        // Each check box is set before its amount; the amounts only reach the dropdowns when
        // buyInDropdownInit runs at the end.
        this.searchBuyIn_MinCheckBox.isOn = Format.ToBool(this.filter["buyin"]["Min"]);
        // The buy-in values are copied into the int fields, and the dropdown indexes are derived
        // from them in buyInDropdownInit below.
        this.searchBuyIn_MinValue = Format.ToInt(this.filter["buyin"]["MinValue"]);
        this.searchBuyIn_MaxCheckBox.isOn = Format.ToBool(this.filter["buyin"]["Max"]);
        this.searchBuyIn_MaxValue = Format.ToInt(this.filter["buyin"]["MaxValue"]);
        this.buyInDropdownInit();
    }

    /// <summary>
    /// Copies the current UI state into the existing model key by key, then serializes it into
    /// PlayerPrefs under the key loadFilterInfo reads. The nested groups are updated in place, so
    /// they must already exist, as loadFilterInfo or initFilter guarantees.
    /// </summary>
    private void saveFilterToFile()
    {
        // Biz BEGIN
        this.filter.SetField("title", this.searchTitle.text);
        this.filter.SetField("tournamentId", this.searchId.text);
        this.filter["gameType"].SetField("NoLimitHoldem", this.searchGameTypeDic["NoLimitHoldem"].isOn);
        this.filter["gameType"].SetField("PotLimitHoldem", this.searchGameTypeDic["PotLimitHoldem"].isOn);
        this.filter["gameType"].SetField("LimitHoldem", this.searchGameTypeDic["LimitHoldem"].isOn);
        this.filter["gameType"].SetField("AOFHoldem", this.searchGameTypeDic["AOFHoldem"].isOn);
        this.filter["gameType"].SetField("NoLimitOmaha", this.searchGameTypeDic["NoLimitOmaha"].isOn);
        this.filter["gameType"].SetField("PotLimitOmaha", this.searchGameTypeDic["PotLimitOmaha"].isOn);
        this.filter["gameType"].SetField("LimitOmaha", this.searchGameTypeDic["LimitOmaha"].isOn);
        this.filter["gameType"].SetField("AOFOmaha", this.searchGameTypeDic["AOFOmaha"].isOn);
        this.filter["gameType"].SetField("NoLimitOmahaH/L", this.searchGameTypeDic["NoLimitOmahaH/L"].isOn);
        this.filter["gameType"].SetField("PotLimitOmahaH/L", this.searchGameTypeDic["PotLimitOmahaH/L"].isOn);
        this.filter["gameType"].SetField("LimitOmahaH/L", this.searchGameTypeDic["LimitOmahaH/L"].isOn);
        this.filter["gameType"].SetField("AOFOmahaH/L", this.searchGameTypeDic["AOFOmahaH/L"].isOn);
        this.filter["gameType"].SetField("5CardOmaha", this.searchGameTypeDic["5CardOmaha"].isOn);
        this.filter["gameType"].SetField("5CardOmahaH/L", this.searchGameTypeDic["5CardOmahaH/L"].isOn);
        this.filter["gameType"].SetField("7CardStud", this.searchGameTypeDic["7CardStud"].isOn);
        this.filter["gameType"].SetField("7CardStudH/L", this.searchGameTypeDic["7CardStudH/L"].isOn);

        this.filter["format"].SetField("BountyKnockout", this.searchFormatDic["BountyKnockout"].isOn);
        this.filter["format"].SetField("OnDemand", this.searchFormatDic["OnDemand"].isOn);

        this.filter["speed"].SetField("Normal", this.searchSpeedDic["Normal"].isOn);
        this.filter["speed"].SetField("Turbo", this.searchSpeedDic["Turbo"].isOn);
        this.filter["speed"].SetField("HyperTurbo", this.searchSpeedDic["HyperTurbo"].isOn);

        this.filter["state"].SetField("Announced", this.searchStateDic["Announced"].isOn);
        this.filter["state"].SetField("LateReg", this.searchStateDic["LateReg"].isOn);
        this.filter["state"].SetField("Registering", this.searchStateDic["Registering"].isOn);
        this.filter["state"].SetField("Running", this.searchStateDic["Running"].isOn);
        this.filter["state"].SetField("Finished", this.searchStateDic["Finished"].isOn);

        this.filter["maxPlayers"].SetField("HeadsUp", this.searchMaxPlayersDic["HeadsUp"].isOn);
        this.filter["maxPlayers"].SetField("3Max", this.searchMaxPlayersDic["3Max"].isOn);
        this.filter["maxPlayers"].SetField("4Max", this.searchMaxPlayersDic["4Max"].isOn);
        this.filter["maxPlayers"].SetField("6Max", this.searchMaxPlayersDic["6Max"].isOn);
        this.filter["maxPlayers"].SetField("7/8/9Max", this.searchMaxPlayersDic["7/8/9Max"].isOn);

        this.filter["buyin"].SetField("Min", this.searchBuyIn_MinCheckBox.isOn);
        this.filter["buyin"].SetField("MinValue", this.searchBuyIn_MinValue);
        this.filter["buyin"].SetField("Max", this.searchBuyIn_MaxCheckBox.isOn);
        this.filter["buyin"].SetField("MaxValue", this.searchBuyIn_MaxValue);
        // Biz END

        PlayerPrefs.SetString("pokerSngFilter5", this.filter.ToString());
    }

    /// <summary>
    /// Runs once per component, guarded by searchBuyInInitialized; it syncs the dropdowns and then
    /// attaches handlers that keep the two bounds ordered.
    /// </summary>
    private void searchBuyInInit()
    {
        this.buyInDropdownInit();

        // Each dropdown passes itself and a flag for which bound it is, so one handler serves
        // both.
        this.searchBuyIn_Min.onValueChanged.AddListener(delegate
        {
            this.onSearchBuyInValueChanged(this.searchBuyIn_Min, true);
        });
        this.searchBuyIn_Max.onValueChanged.AddListener(delegate
        {
            this.onSearchBuyInValueChanged(this.searchBuyIn_Max, false);
        });
    }

    /// <summary>
    /// Maps the stored amounts to dropdown indexes using the same table as
    /// onSearchBuyInValueChanged. Once the dropdown listeners exist, assigning Dropdown.value here
    /// also runs onSearchBuyInValueChanged, which can move the other bound.
    /// </summary>
    private void buyInDropdownInit()
    {
        int[] buyInValues = { 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000, 100000, 200000, 500000, 1000000, 2000000, 5000000, 10000000 };
        bool isMinValueFound = false;
        bool isMaxValueFound = false;
        // One pass looks for both amounts. With MinValue 500 and MaxValue 5000, min gets index 2,
        // max gets index 5, and the loop stops there.
        for (int i = 0; i < buyInValues.Length; i++)
        {
            if (this.searchBuyIn_MinValue == buyInValues[i])
            {
                this.searchBuyIn_Min.value = i;

                isMinValueFound = true;
            }

            if (this.searchBuyIn_MaxValue == buyInValues[i])
            {
                this.searchBuyIn_Max.value = i;

                isMaxValueFound = true;
            }

            // Stops early only when both amounts have been matched; otherwise the scan covers the
            // whole table.
            if (isMinValueFound && isMaxValueFound)
            {
                break;
            }
        }

        // An amount not in the table falls back to index 0 and amount 100. With MaxValue 300, max
        // becomes index 0 and 100, so it can end up below a valid min.
        if (!isMinValueFound)
        {
            this.searchBuyIn_Min.value = 0;
            this.searchBuyIn_MinValue = buyInValues[0];
        }

        if (!isMaxValueFound)
        {
            this.searchBuyIn_Max.value = 0;
            this.searchBuyIn_MaxValue = buyInValues[0];
        }
    }

    /// <summary>
    /// Converts the chosen dropdown index to an amount and keeps min at or below max by dragging
    /// the other bound along. The option indexes are used directly as table positions, so each
    /// dropdown's options must follow the table order and number at most 16.
    /// </summary>
    private void onSearchBuyInValueChanged(Dropdown change, bool isMin)
    {
        int[] buyInValues = { 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000, 100000, 200000, 500000, 1000000, 2000000, 5000000, 10000000 };

        if (isMin)
        {
            this.searchBuyIn_MinValue = buyInValues[change.value];

            // Example: max is 1000 at index 3 and the user picks min index 5, giving 5000; max is
            // raised to 5000 and its dropdown moved to index 5.
            if (this.searchBuyIn_MaxValue < this.searchBuyIn_MinValue)
            {
                this.searchBuyIn_MaxValue = this.searchBuyIn_MinValue;
                this.searchBuyIn_Max.value = change.value;
            }
        }
        else
        {
            this.searchBuyIn_MaxValue = buyInValues[change.value];

            // Mirror case: lowering max below min pulls min down to the same amount and index.
            if (this.searchBuyIn_MinValue > this.searchBuyIn_MaxValue)
            {
                this.searchBuyIn_MinValue = this.searchBuyIn_MaxValue;
                this.searchBuyIn_Min.value = change.value;
            }
        }
    }

    /// <summary>
    /// Colours the panel from Global.global.colorConfig; with no config at all it leaves the
    /// current colours untouched. A missing "common" or "filter" section falls back to the built-in
    /// codes below.
    /// </summary>
    public void UpdateSkinColor()
    {
        if (Global.global.colorConfig == null)
        {
            return;
        }

        string mainBgColorCode = "#102544";
        string btnCloseColorCode = "#ffffff";
        string boxTypeColorCode = "#ff0000";

        // If "common" exists, its mainBg value is used without checking that the key is present.
        if (Global.global.colorConfig.HasField("common"))
        {
            mainBgColorCode = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
        }

        if (Global.global.colorConfig.HasField("filter"))
        {
            btnCloseColorCode = Format.ToString(Global.global.colorConfig["filter"]["btnClose"]);
            boxTypeColorCode = Format.ToString(Global.global.colorConfig["filter"]["boxType"]);
        }

        GetComponent<Image>().color = Format.ParseColor32(mainBgColorCode);
        // The content container and scroll area get the main code with "00" appended, while the
        // panel and header use it unchanged.
        this.contentsContainer.GetComponent<Image>().color = Format.ParseColor32(mainBgColorCode + "00");
        this.scrollRect.GetComponent<Image>().color = Format.ParseColor32(mainBgColorCode + "00");
        this.filterHeader.GetComponent<Image>().color = Format.ParseColor32(mainBgColorCode);
        this.filterHeaderCloseBtn.GetComponent<Image>().color = Format.ParseColor32(btnCloseColorCode);
        this.filterApplyBtn.GetComponent<Image>().color = Format.ParseColor32(boxTypeColorCode);
    }

    /// <summary>
    /// Fills every label from the loaded language tables. Any exception, such as a missing table,
    /// ends the block silently, so labels set before the failure show new text and the rest keep
    /// their previous text.
    /// </summary>
    public void SetLocalizableString()
    {
        try
        {
            JSONObject langDesktopWebsiteView2 = Global.global.langDesktopWebsiteView2;
            JSONObject langGlobalCommon = langDesktopWebsiteView2["global-common"];
            JSONObject langTournament = langDesktopWebsiteView2["tournament"];
            JSONObject langBtns = langDesktopWebsiteView2["btns"];

            this.filterHeaderLabel.GetComponent<Text>().text = Format.CapitalizeString(Format.ToString(langGlobalCommon["Filters"]));
            this.filterHeaderResetText.GetComponent<Text>().text = Format.CapitalizeString(Format.ToString(langBtns["reset"]));
            this.sitNGoNameText.GetComponent<Text>().text = Format.ToString(langTournament["SitGoName"]);
            this.tournamentIdText.GetComponent<Text>().text = Format.ToString(langTournament["TournamentId"]);
            this.gameTypeText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["GameType"]);
            // Game-type labels join a betting-limit word and a game word with a single space.
            this.noLimitHoldemText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["No Limit"]) + " " + Format.ToString(langGlobalCommon["Holdem"]);
            this.potLimitHoldemText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["Pot Limit"]) + " " + Format.ToString(langGlobalCommon["Holdem"]);
            this.limitHoldemText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["Limit"]) + " " + Format.ToString(langGlobalCommon["Holdem"]);
            this.allInOrFoldHoldemText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["AOF"]) + " " + Format.ToString(langGlobalCommon["Holdem"]);
            this.noLimitOmahaText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["No Limit"]) + " " + Format.ToString(langGlobalCommon["Omaha"]);
            this.potLimitOmahaText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["Pot Limit"]) + " " + Format.ToString(langGlobalCommon["Omaha"]);
            this.limitOmahaText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["Limit"]) + " " + Format.ToString(langGlobalCommon["Omaha"]);
            this.allInOrFoldOmahaText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["AOF"]) + " " + Format.ToString(langGlobalCommon["Omaha"]);
            this.noLimitOmahaHLText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["No Limit"]) + " " + Format.ToString(langGlobalCommon["Omaha H/L"]);
            this.potLimitOmahaHLText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["Pot Limit"]) + " " + Format.ToString(langGlobalCommon["Omaha H/L"]);
            this.limitOmahaHLText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["Limit"]) + " " + Format.ToString(langGlobalCommon["Omaha H/L"]);
            this.allInOrFoldOmahaHLText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["AOF"]) + " " + Format.ToString(langGlobalCommon["Omaha H/L"]);
            // Both five-card Omaha labels are prefixed with the pot-limit word, unlike the other
            // game types.
            this.fiveCardOmahaText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["Pot Limit"]) + " " + Format.ToString(langGlobalCommon["5Card Omaha"]);
            this.fiveCardOmahaHLText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["Pot Limit"]) + " " + Format.ToString(langGlobalCommon["5Card Omaha Hi/Lo"]);
            this.StudText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["7CardStud"]);
            this.StudHLText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["7CardStud Hi/Lo"]);
            this.formatText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["Format"]);
            this.foramtBountyKnockoutText.GetComponent<Text>().text = Format.ToString(langTournament["BountyKnockout"]);
            this.foramtOnDemandText.GetComponent<Text>().text = Format.ToString(langTournament["OnDemand"]);
            this.speedText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["Speed"]);
            this.speedNormalText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["Normal"]);
            this.speedTurboText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["Turbo"]);
            this.speedHyperTurboText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["HyperTurbo"]);
            this.stateText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["State"]);
            this.stateAnnouncedText.GetComponent<Text>().text = Format.ToString(langTournament["Announced"]);
            this.stateLateRegText.GetComponent<Text>().text = Format.ToString(langTournament["LateReg"]);
            this.stateRegisteringText.GetComponent<Text>().text = Format.ToString(langTournament["Registering"]);
            this.stateRunningText.GetComponent<Text>().text = Format.ToString(langTournament["Running"]);
            this.stateFinishedText.GetComponent<Text>().text = Format.ToString(langTournament["Finished"]);
            this.playersPerTableText.GetComponent<Text>().text = Format.ToString(langTournament["PlayersPerTable"]);
            this.playersPerTableHeadsUpText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["HeadsUp"]);
            // Table-size labels are a literal number prefix followed by the localized "Max" word,
            // such as "6-" plus that word.
            this.playersPerTable3MaxText.GetComponent<Text>().text = "3-" + Format.ToString(langGlobalCommon["Max"]);
            this.playersPerTable4MaxText.GetComponent<Text>().text = "4-" + Format.ToString(langGlobalCommon["Max"]);
            this.playersPerTable6MaxText.GetComponent<Text>().text = "6-" + Format.ToString(langGlobalCommon["Max"]);
            this.playersPerTable789MaxText.GetComponent<Text>().text = "7/8/9-" + Format.ToString(langGlobalCommon["Max"]);
            this.buyInText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["Buy-In"]);
            this.buyInMinText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["Min"]);
            this.buyInMaxText.GetComponent<Text>().text = Format.ToString(langGlobalCommon["Max"]);
        }
        catch (System.Exception)
        {

        }
    }

    /// <summary>
    /// Enforces that each toggle group keeps at least one option on. It resolves the group from its
    /// name; an unknown name leaves target null and nothing happens.
    /// </summary>
    private void _OnToggleValueChanged(string type, Toggle toggle, bool newValue)
    {
        ToggleBtnDictionary target = null;
        switch (type)
        {
            case "gameType":
                target = searchGameTypeDic;
                break;
            case "format":
                target = searchFormatDic;
                break;
            case "speed":
                target = searchSpeedDic;
                break;
            case "state":
                target = searchStateDic;
                break;
            case "maxPlayers":
                target = searchMaxPlayersDic;
                break;
        }

        if (target != null)
        {
            // The count reflects the toggle's new state, so it is zero only when the user has just
            // turned off the group's last checked option.
            if (this._GetCntOfIsOnToggle(target) == 0)
            {
                // Setting isOn again runs this handler once more with the toggle on; the count is
                // then 1 and nothing further happens, so there is no loop.
                toggle.isOn = true;
            }
        }
    }

    /// <summary>
    /// Counts the toggles in the group that are currently on; an empty dictionary gives 0.
    /// </summary>
    private int _GetCntOfIsOnToggle(ToggleBtnDictionary togglesDic)
    {
        int cntOfIsOnToggle = 0;
        foreach (KeyValuePair<string, Toggle> btns in togglesDic)
        {
            if (togglesDic[btns.Key].isOn)
            {
                cntOfIsOnToggle++;
            }
        }

        return cntOfIsOnToggle;
    }
}
