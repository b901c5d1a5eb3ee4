/*
 * Drives a sliding filter panel for a cash-game table list, keeping its choices as one JSON string
 * in PlayerPrefs. On enable it loads that JSON, or builds defaults, and binds it into an input
 * field, toggle groups and dropdowns. It sets up dropdown options and listeners once, and it adds
 * toggle listeners that are removed again on disable. Open and close only set flags, and Update
 * reads them to slide the panel between two positions. Stakes and seated-player bounds live in int
 * fields beside their dropdowns: indices are derived from the ints, and every change keeps min no
 * greater than max.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CashFilterController : MonoBehaviour
{
    /// <summary>
    /// Update animates only while this is true, and it is cleared once the panel is within 0.001
    /// units of its target.
    /// </summary>
    public bool isMoving = false;
    /// <summary>
    /// Chooses the slide target: openedPosition when true, closedPosition when false; it stays set
    /// after the slide ends.
    /// </summary>
    public bool isOpened = false;

    /// <summary>
    /// Mirrors the starting x across zero and keeps y: a panel that starts at x = -500 opens at x =
    /// 500.
    /// </summary>
    private Vector2 openedPosition;
    /// <summary>
    /// The world position the panel has when Start runs; the close slide returns here and then
    /// deactivates the object.
    /// </summary>
    private Vector2 closedPosition;

    public RectTransform cashGameView;
    public RectTransform dim;
    public RectTransform filterHeaderLabel;
    public RectTransform filterHeaderResetText;
    public RectTransform tableNameText;
    public RectTransform maxPlayersText;
    public RectTransform maxPlayersHeadsUpText;
    public RectTransform maxPlayers4MaxText;
    public RectTransform maxPlayers6MaxText;
    public RectTransform maxPlayers8MaxText;
    public RectTransform maxPlayers9MaxText;
    public RectTransform buyInTypeText;
    public RectTransform buyInType7DayNoRatholeText;
    public RectTransform buyInTypeShortText;
    public RectTransform buyInTypeStandardText;
    public RectTransform buyInTypeCapText;
    public RectTransform buyInTypeBombPotText;
    public RectTransform buyInTypeAllinOrFoldText;
    public RectTransform shortBBMaxText;
    public RectTransform standardBBMaxText;
    public RectTransform capBBPerHandText;
    public RectTransform stakesText;
    public RectTransform stakesMinText;
    public RectTransform stakesMaxText;
    public RectTransform hideTablesText;
    public RectTransform hideTablesFullTablesText;
    public RectTransform hideTablesEmptyTablesText;
    public RectTransform seatedPlayersText;
    public RectTransform seatedPlayersMinText;
    public RectTransform seatedPlayersMaxText;

    public RectTransform scrollRect;
    public RectTransform contentsContainer;
    public RectTransform filterHeader;
    public RectTransform filterHeaderCloseBtn;
    public RectTransform typeBoxShort;
    public RectTransform typeBoxStandard;
    public RectTransform typeBoxCap;
    public RectTransform filterApplyBtn;

    public RectTransform contentMaxPlayers;
    public RectTransform contentBuyInType;
    public RectTransform contentStakes;
    public RectTransform contentHideTables;
    public RectTransform contentSeatedPlayers;

    public InputField searchTitle;
    /// <summary>
    /// Keyed by "HeadsUp", "3Players", "4Players", "6Players", "8Players" and "9Players"; the bind
    /// and save code index those exact keys, so a missing key throws there.
    /// </summary>
    public ToggleBtnDictionary searchMaxPlayersDic;
    /// <summary>
    /// Keyed by "7Day", "Short", "Standard", "Cap", "BombPot" and "AllInOrFold", matching the
    /// fields of the filter's "buyinType" object.
    /// </summary>
    public ToggleBtnDictionary searchBuyInTypeDic;

    public Dropdown searchStakes_Min;
    public Dropdown searchStakes_Max;
    /// <summary>
    /// Holds an entry of the stakes values table, not a dropdown index; stakesDropdownInit converts
    /// it to an index.
    /// </summary>
    public int searchStakes_MinValue = 0;
    public int searchStakes_MaxValue = 0;
    public Toggle searchStakes_MinChecked;
    public Toggle searchStakes_MaxChecked;

    public Toggle searchHideTables_FullTables;
    public Toggle searchHideTables_EmptyTables;

    public Dropdown searchSeatedPlayers_Min;
    public Dropdown searchSeatedPlayers_Max;
    /// <summary>
    /// Holds a player count such as 2 or 9, not a dropdown index.
    /// </summary>
    public int searchSeatedPlayers_MinValue = 0;
    public int searchSeatedPlayers_MaxValue = 0;
    public Toggle searchSeatedPlayers_MinChecked;
    public Toggle searchSeatedPlayers_MaxChecked;

    /// <summary>
    /// The in-memory filter model. loadFilterInfo, initFilter and saveFilterToFile replace or
    /// overwrite it, and it is serialized whole under a single PlayerPrefs key.
    /// </summary>
    private JSONObject filter = new JSONObject();
    /// <summary>
    /// Marks that stakes options and listeners exist, so OnEnable sets them up only once and
    /// bindTransformByFilterModel syncs the dropdowns only after that.
    /// </summary>
    private bool searchStakesInitialized = false;
    private bool searchSeatedPlayersInitialized = false;

    // Use this for initialization
    void Start()
    {
        // Unity runs OnEnable before Start, so the first load and bind happen before these
        // positions are captured.
        closedPosition = transform.position;
        openedPosition = new Vector2(transform.position.x * -1.0f, transform.position.y);

        UpdateSkinColor();
        SetLocalizableString();
    }

    void Update()
    {
        if (isMoving)
        {
            // This is 6000 units per second, about 100 units per frame at 60 fps. MoveTowards
            // never overshoots, so the snap below only removes float residue.
            float speed = 100 * Time.deltaTime * 60;

            if (isOpened)
            {
                transform.position = Vector2.MoveTowards(transform.position, openedPosition, speed);

                if (Vector2.Distance(transform.position, openedPosition) < 0.001)
                {
                    isMoving = false;
                    transform.position = openedPosition;
                }
            }
            else
            {
                transform.position = Vector2.MoveTowards(transform.position, closedPosition, speed);

                if (Vector2.Distance(transform.position, closedPosition) < 0.001)
                {
                    isMoving = false;
                    transform.position = closedPosition;
                    // Deactivating stops Update and triggers OnDisable, which strips the toggle
                    // listeners.
                    gameObject.SetActive(false);
                }
            }
        }
    }

    private void OnEnable()
    {

        // Loading first sets the stakes and seated ints. The one-time init calls below then map
        // those ints to dropdown indices after the options exist.
        loadFilterInfo();
        if(!searchStakesInitialized)
        {
            searchStakesInitialized = true;
            searchStakesInit();
        }
        if (!searchSeatedPlayersInitialized)
        {
            searchSeatedPlayersInitialized = true;
            searchSeatedPlayersInit();
        }

        try
        {
            // Listeners are added on every enable and removed in OnDisable, so they do not pile
            // up. Each closure captures its own iteration key, so each toggle reports to its own
            // group.
            foreach (KeyValuePair<string, Toggle> btns in searchMaxPlayersDic)
                searchMaxPlayersDic[btns.Key].onValueChanged.AddListener((bool t) => {
                    _OnToggleValueChanged("maxPlayers", searchMaxPlayersDic[btns.Key], t);
                });

            foreach (KeyValuePair<string, Toggle> btns in searchBuyInTypeDic)
                searchBuyInTypeDic[btns.Key].onValueChanged.AddListener((bool t) => {
                    _OnToggleValueChanged("buyInType", searchBuyInTypeDic[btns.Key], t);
                });

        }
        catch (Exception e)
        {

        }
    }

    private void OnDisable()
    {
        try
        {
            // RemoveAllListeners clears only listeners added from script, which covers every
            // listener added in OnEnable.
            foreach (KeyValuePair<string, Toggle> btns in searchMaxPlayersDic)
                searchMaxPlayersDic[btns.Key].onValueChanged.RemoveAllListeners();

            foreach (KeyValuePair<string, Toggle> btns in searchBuyInTypeDic)
                searchBuyInTypeDic[btns.Key].onValueChanged.RemoveAllListeners();
        }
        catch (Exception e)
        {

        }
    }

    public void OnClickDim()
    {
        closeCashFilter();
    }

    public void OnClickFilterButton()
    {
        // Saving runs before CashGamesController is told to apply, so PlayerPrefs already holds
        // the new filter when OnApplyDetailFilter runs.
        saveFilterToFile();
        closeCashFilter();
        cashGameView.GetComponent<CashGamesController>().OnApplyDetailFilter();
    }

    public void OnClickResetButton()
    {
        // Order matters. saveFilterToFile reads from the UI, so the defaults must be bound into
        // the controls before saving, or the old UI state would be written back.
        initFilter();
        bindTransformByFilterModel();
        saveFilterToFile();
    }

    public void openCashFilter()
    {
        // When the object was inactive, SetActive(true) fires OnEnable, which reloads and rebinds
        // the stored filter before the slide starts.
        isMoving = true;
        isOpened = true;
        this.gameObject.SetActive(true);
        dim.gameObject.SetActive(true);
    }

    public void closeCashFilter()
    {
        // The object stays active until Update finishes the slide back to closedPosition; only the
        // dim overlay hides at once.
        isMoving = true;
        isOpened = false;
        dim.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each setter shows or hides the body of one filter section.
    /// </summary>
    public void setExpandMaxPlayers(bool isExpand) { this.contentMaxPlayers.gameObject.SetActive(isExpand); }
    public void setExpandBuyInType(bool isExpand) { this.contentBuyInType.gameObject.SetActive(isExpand); }
    public void setExpandStakes(bool isExpand) { this.contentStakes.gameObject.SetActive(isExpand); }
    public void setExpandHideTables(bool isExpand) { this.contentHideTables.gameObject.SetActive(isExpand); }
    public void setExpandSeatedPlayers(bool isExpand) { this.contentSeatedPlayers.gameObject.SetActive(isExpand); }

    void loadFilterInfo()
    {
        // Unity's GetString returns an empty string for a missing key, so a first run takes the
        // default branch.
        string str_filter = PlayerPrefs.GetString("pokerCashFilter5");
        if (str_filter != null && str_filter.Equals("") == false)
        {
            filter = new JSONObject(str_filter, -2, false, false);
        }
        else
        {
            // When nothing is stored, a model is built and written immediately, so the key exists
            // on the next load.
            initFilter();
            saveFilterToFile();
        }

        bindTransformByFilterModel();
    }

    /// <summary>
    /// Defaults are all six max-player and all six buy-in flags on, both hide flags off, and both
    /// bound checks off. Stakes are 100 to 200, indices 6 and 9 in the values table; seated players
    /// are 2 to 9, indices 0 and 4.
    /// </summary>
    private void initFilter()
    {
        JSONObject maxPlayers = new JSONObject();
        maxPlayers.AddField("HeadsUp", true);
        maxPlayers.AddField("3Players", true);
        maxPlayers.AddField("4Players", true);
        maxPlayers.AddField("6Players", true);
        maxPlayers.AddField("8Players", true);
        maxPlayers.AddField("9Players", true);

        JSONObject buyInType = new JSONObject();
        buyInType.AddField("7Day", true);
        buyInType.AddField("Short", true);
        buyInType.AddField("Standard", true);
        buyInType.AddField("Cap", true);
        buyInType.AddField("BombPot", true);
        buyInType.AddField("AllInOrFold", true);

        JSONObject stakes = new JSONObject();
        stakes.AddField("Min", false);
        stakes.AddField("Max", false);
        stakes.AddField("MinValue", 100);
        stakes.AddField("MaxValue", 200);

        JSONObject hideTables = new JSONObject();
        hideTables.AddField("FullTable", false);
        hideTables.AddField("EmptyTable", false);

        JSONObject seatedPlayer = new JSONObject();
        seatedPlayer.AddField("Min", false);
        seatedPlayer.AddField("Max", false);
        seatedPlayer.AddField("MinValue", 2);
        seatedPlayer.AddField("MaxValue", 9);

        filter = new JSONObject();
        filter.AddField("title", "");
        filter.AddField("maxPlayers", maxPlayers);
        filter.AddField("hideTables", hideTables);
        // The JSON key is "buyinType" with a lowercase i, while the toggle-listener type string is
        // "buyInType"; the two are never compared.
        filter.AddField("buyinType", buyInType);
        filter.AddField("stakes", stakes);
        filter.AddField("seatedPlayer", seatedPlayer);
    }

    /// <summary>
    /// Copies the model into the controls. Flags go straight into toggles, but the stakes and
    /// seated bounds go into int fields first; the dropdowns follow only when already initialized.
    /// </summary>
    private void bindTransformByFilterModel()
    {
        searchTitle.text = Format.ToString(filter["title"]);

        searchMaxPlayersDic["HeadsUp"].isOn = Format.ToBool(filter["maxPlayers"]["HeadsUp"]);
        searchMaxPlayersDic["3Players"].isOn = Format.ToBool(filter["maxPlayers"]["3Players"]);
        searchMaxPlayersDic["4Players"].isOn = Format.ToBool(filter["maxPlayers"]["4Players"]);
        searchMaxPlayersDic["6Players"].isOn = Format.ToBool(filter["maxPlayers"]["6Players"]);
        searchMaxPlayersDic["8Players"].isOn = Format.ToBool(filter["maxPlayers"]["8Players"]);
        searchMaxPlayersDic["9Players"].isOn = Format.ToBool(filter["maxPlayers"]["9Players"]);

        searchBuyInTypeDic["7Day"].isOn = Format.ToBool(filter["buyinType"]["7Day"]);
        searchBuyInTypeDic["Short"].isOn = Format.ToBool(filter["buyinType"]["Short"]);
        searchBuyInTypeDic["Standard"].isOn = Format.ToBool(filter["buyinType"]["Standard"]);
        searchBuyInTypeDic["Cap"].isOn = Format.ToBool(filter["buyinType"]["Cap"]);
        searchBuyInTypeDic["BombPot"].isOn = Format.ToBool(filter["buyinType"]["BombPot"]);
        searchBuyInTypeDic["AllInOrFold"].isOn = Format.ToBool(filter["buyinType"]["AllInOrFold"]);

        searchStakes_MinChecked.isOn = Format.ToBool(filter["stakes"]["Min"]);
        // The ints are set here. The dropdown indices are derived from them in
        // stakesDropdownInit.
        searchStakes_MinValue = Format.ToInt(filter["stakes"]["MinValue"]);
        searchStakes_MaxChecked.isOn = Format.ToBool(filter["stakes"]["Max"]);
        searchStakes_MaxValue = Format.ToInt(filter["stakes"]["MaxValue"]);

        searchHideTables_FullTables.isOn = Format.ToBool(filter["hideTables"]["FullTable"]);
        searchHideTables_EmptyTables.isOn = Format.ToBool(filter["hideTables"]["EmptyTable"]);

        searchSeatedPlayers_MinChecked.isOn = Format.ToBool(filter["seatedPlayer"]["Min"]);
        searchSeatedPlayers_MinValue = Format.ToInt(filter["seatedPlayer"]["MinValue"]);
        searchSeatedPlayers_MaxChecked.isOn = Format.ToBool(filter["seatedPlayer"]["Max"]);
        searchSeatedPlayers_MaxValue = Format.ToInt(filter["seatedPlayer"]["MaxValue"]);

        // On the first enable these flags are still false. searchStakesInit and
        // searchSeatedPlayersInit then do the index sync themselves, after the options are in
        // place.
        if (searchStakesInitialized)
            stakesDropdownInit();
        if (searchSeatedPlayersInitialized)
            seatedPlayersDropdownInit();
    }

    /// <summary>
    /// Pulls every control's current state into the model, then stores the whole JSON string.
    /// Stakes and seated bounds are saved as values, not indices, so a reordered option list does
    /// not change what is stored.
    /// </summary>
    private void saveFilterToFile()
    {
        filter.SetField("title", searchTitle.text);
        filter["maxPlayers"].SetField("HeadsUp", searchMaxPlayersDic["HeadsUp"].isOn);
        filter["maxPlayers"].SetField("3Players", searchMaxPlayersDic["3Players"].isOn);
        filter["maxPlayers"].SetField("4Players", searchMaxPlayersDic["4Players"].isOn);
        filter["maxPlayers"].SetField("6Players", searchMaxPlayersDic["6Players"].isOn);
        filter["maxPlayers"].SetField("8Players", searchMaxPlayersDic["8Players"].isOn);
        filter["maxPlayers"].SetField("9Players", searchMaxPlayersDic["9Players"].isOn);

        filter["buyinType"].SetField("7Day", searchBuyInTypeDic["7Day"].isOn);
        filter["buyinType"].SetField("Short", searchBuyInTypeDic["Short"].isOn);
        filter["buyinType"].SetField("Standard", searchBuyInTypeDic["Standard"].isOn);
        filter["buyinType"].SetField("Cap", searchBuyInTypeDic["Cap"].isOn);
        filter["buyinType"].SetField("BombPot", searchBuyInTypeDic["BombPot"].isOn);
        filter["buyinType"].SetField("AllInOrFold", searchBuyInTypeDic["AllInOrFold"].isOn);

        filter["stakes"].SetField("Min", searchStakes_MinChecked.isOn);
        filter["stakes"].SetField("MinValue", searchStakes_MinValue);
        filter["stakes"].SetField("Max", searchStakes_MaxChecked.isOn);
        filter["stakes"].SetField("MaxValue", searchStakes_MaxValue);

        filter["hideTables"].SetField("FullTable", searchHideTables_FullTables.isOn);
        filter["hideTables"].SetField("EmptyTable", searchHideTables_EmptyTables.isOn);

        filter["seatedPlayer"].SetField("Min", searchSeatedPlayers_MinChecked.isOn);
        filter["seatedPlayer"].SetField("MinValue", searchSeatedPlayers_MinValue);
        filter["seatedPlayer"].SetField("Max", searchSeatedPlayers_MaxChecked.isOn);
        filter["seatedPlayer"].SetField("MaxValue", searchSeatedPlayers_MaxValue);

        // Uses the same key that loadFilterInfo reads.
        PlayerPrefs.SetString("pokerCashFilter5", filter.ToString());
    }


    // Stakes

    private void searchStakesInit()
    {
        // Both dropdowns get the same 25 labels. Their order must match the values table in
        // stakesDropdownInit and onStakesChanged, because the two are joined only by index.
        searchStakes_Min.options = stakesValueSetter(searchStakes_Min.options, true);
        searchStakes_Max.options = stakesValueSetter(searchStakes_Max.options, false);

        // The indices are synced before the listeners are attached, so this first sync does not
        // run onStakesChanged.
        stakesDropdownInit();

        // Setting a Dropdown's value from code also fires onValueChanged, so the bound corrections
        // in onStakesChanged chain through these listeners.
        searchStakes_Min.onValueChanged.AddListener(delegate
        {
            onStakesChanged(searchStakes_Min, true);
        });

        searchStakes_Max.onValueChanged.AddListener(delegate
        {
            onStakesChanged(searchStakes_Max, false);
        });
    }

    /// <summary>
    /// Clears the passed list in place, refills it and returns the same list.
    /// </summary>
    private List<Dropdown.OptionData> stakesValueSetter(List<Dropdown.OptionData> options, bool isMin)
    {
        options.Clear();

        string[] valueTexts = new string[] { "$0.01/$0.02", "$0.02/$0.05", "$0.05/$0.10", "$0.10/$0.20", "$0.10/$0.25", "$0.25/$0.50", "$0.50/$1", "$0.60/$1.20", "$0.75/$1.50", "$1/$2",
                                                     "$2/$4", "$3/$6", "$4/$8", "$5/$10", "$10/$20", "$15/$30", "$20/$40", "$25/$50", "$30/$60", "$50/$100", "$100/$200", "$200/$400", "$250/$500",
                                                     "$500/$1,000", "$1,000/$2,000" };

        for (int i = 0; i < valueTexts.Length; i++)
        {
            options.Add(new Dropdown.OptionData(valueTexts[i]));
        }

        return options;
    }

    private void stakesDropdownInit()
    {
        // Ascending, with one entry per label and in the same order: index 9 pairs "$1/$2" with
        // 200, and index 24 pairs "$1,000/$2,000" with 200000.
        int[] values = new int[] { 2, 5, 10, 20, 25, 50, 100, 120, 150, 200, 400, 600, 800, 1000, 2000, 3000, 4000, 5000, 6000, 10000,
                                    20000, 40000, 50000, 100000, 200000 };

        bool isMaxInit = false;
        bool isMinInit = false;

        // Finds the index of each stored bound and stops once both are found. With the defaults
        // 100 and 200, min gets index 6 and max gets index 9.
        for (int i = 0; i < values.Length; i++)
        {
            if (searchStakes_MinValue == values[i])
            {
                searchStakes_Min.value = i;
                isMinInit = true;
            }
            if (searchStakes_MaxValue == values[i])
            {
                searchStakes_Max.value = i;
                isMaxInit = true;
            }
            if (isMaxInit && isMinInit)
            {
                break;
            }
        }
        // An unmatched bound resets to index 0, the value 2.
        if (isMinInit == false)
        {
            searchStakes_Min.value = 0;
            searchStakes_MinValue = values[0];
        }
        if (isMaxInit == false)
        {
            searchStakes_Max.value = 0;
            searchStakes_MaxValue = values[0];
        }
    }

    /// <summary>
    /// Reads the value at the chosen index and drags the other bound along so that min stays no
    /// greater than max. Because the table ascends, equal indices mean equal values.
    /// </summary>
    private void onStakesChanged(Dropdown change, bool isMin)
    {
        int[] values = new int[] { 2, 5, 10, 20, 25, 50, 100, 120, 150, 200, 400, 600, 800, 1000, 2000, 3000, 4000, 5000, 6000, 10000,
                                    20000, 40000, 50000, 100000, 200000 };
        int changeValue;

        if (isMin)
        {
            changeValue = values[change.value];
            searchStakes_MinValue = changeValue;
            // Example: max is 200 (index 9) and the user picks min index 13 (1000). Then max
            // becomes 1000 and its dropdown moves to 13, which refires this handler for max with
            // nothing left to fix.
            if (searchStakes_MaxValue < searchStakes_MinValue)
            {
                searchStakes_MaxValue = searchStakes_MinValue;
                searchStakes_Max.value = change.value;
            }
        }
        else
        {
            changeValue = values[change.value];
            searchStakes_MaxValue = changeValue;
            // Mirror case: picking a max below the current min pulls min down to the same index
            // and value.
            if (searchStakes_MinValue > searchStakes_MaxValue)
            {
                searchStakes_MinValue = searchStakes_MaxValue;
                searchStakes_Min.value = change.value;
            }
        }
    }



    // Seated Players    

    private void searchSeatedPlayersInit()
    {
        // These dropdowns keep the options they already have. The init maps ints through {2, 4, 6,
        // 8, 9}, while the change handler parses option text, so the two agree only if the options
        // read 2, 4, 6, 8, 9 in that order.
        seatedPlayersDropdownInit();

        searchSeatedPlayers_Min.onValueChanged.AddListener(delegate
        {
            onSeatedPlayersChanged(searchSeatedPlayers_Min, true);
        });

        searchSeatedPlayers_Max.onValueChanged.AddListener(delegate
        {
            onSeatedPlayersChanged(searchSeatedPlayers_Max, false);
        });
    }

    private void seatedPlayersDropdownInit()
    {
        // The index positions must match the dropdown's own options; a stored 6 selects index 2.
        int[] values = new int[] { 2, 4, 6, 8, 9 };

        bool isMaxInit = false;
        bool isMinInit = false;

        for (int i = 0; i < values.Length; i++)
        {
            if (searchSeatedPlayers_MinValue == values[i])
            {
                searchSeatedPlayers_Min.value = i;
                isMinInit = true;
            }
            if (searchSeatedPlayers_MaxValue == values[i])
            {
                searchSeatedPlayers_Max.value = i;
                isMaxInit = true;
            }
            if (isMaxInit && isMinInit)
            {
                break;
            }
        }

        // An unmatched stored count falls back to index 0 and the value 2.
        if (isMinInit == false)
        {
            searchSeatedPlayers_Min.value = 0;
            searchSeatedPlayers_MinValue = values[0];
        }
        if (isMaxInit == false)
        {
            searchSeatedPlayers_Max.value = 0;
            searchSeatedPlayers_MaxValue = values[0];
        }
    }

    private void onSeatedPlayersChanged(Dropdown change, bool isMin)
    {

        if (isMin)
        {
            // Takes the count from the option label; int.Parse throws FormatException if the label
            // is not a plain integer.
            searchSeatedPlayers_MinValue = int.Parse(change.options[change.value].text);
            if (searchSeatedPlayers_MaxValue < searchSeatedPlayers_MinValue)
            {
                searchSeatedPlayers_MaxValue = searchSeatedPlayers_MinValue;
                // Moves max to the same index as min, which agrees with the parsed value only
                // while labels and indices line up as noted above.
                searchSeatedPlayers_Max.value = change.value;
            }
        }
        else
        {
            searchSeatedPlayers_MaxValue = int.Parse(change.options[change.value].text);
            if (searchSeatedPlayers_MinValue > searchSeatedPlayers_MaxValue)
            {
                searchSeatedPlayers_MinValue = searchSeatedPlayers_MaxValue;
                searchSeatedPlayers_Min.value = change.value;
            }
        }
    }


    /// <summary>
    /// Uses the hex defaults unless colorConfig has a "common" or "filter" section, in which case
    /// the listed keys override them. It does nothing at all when colorConfig is null.
    /// </summary>
    public void UpdateSkinColor()
    {
        if (Global.global.colorConfig == null)
            return;

        string mainBg = "#102544";
        string btnClose = "#ffffff";
        string redBtn = "#ff0000";
        string boxType = "#ff0000";

        if (Global.global.colorConfig.HasField("common") == true)
        {
            mainBg = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
        }
        if (Global.global.colorConfig.HasField("filter") == true)
        {
            btnClose = Format.ToString(Global.global.colorConfig["filter"]["btnClose"]);
            redBtn = Format.ToString(Global.global.colorConfig["filter"]["redBtn"]);
            boxType = Format.ToString(Global.global.colorConfig["filter"]["boxType"]);
        }

        GetComponent<Image>().color = Format.ParseColor32(mainBg);

        // Appends "00" to the background hex string for the two containers, giving them the same
        // base hex with a zero alpha pair.
        contentsContainer.GetComponent<Image>().color = Format.ParseColor32(mainBg + "00");
        scrollRect.GetComponent<Image>().color = Format.ParseColor32(mainBg + "00");

        filterHeader.GetComponent<Image>().color = Format.ParseColor32(mainBg);
        filterHeaderCloseBtn.GetComponent<Image>().color = Format.ParseColor32(btnClose);

        typeBoxShort.GetComponent<Image>().color = Format.ParseColor32(redBtn);
        typeBoxStandard.GetComponent<Image>().color = Format.ParseColor32(redBtn);
        typeBoxCap.GetComponent<Image>().color = Format.ParseColor32(redBtn);

        filterApplyBtn.GetComponent<Image>().color = Format.ParseColor32(boxType);
    }

    public void SetLocalizableString()
    {
        // All label assignments share one try block, so an exception on any lookup skips the
        // labels after it and is swallowed.
        try
        {
            JSONObject lang = Global.global.langDesktopWebsiteView2;
            JSONObject global_common = lang["global-common"];
            JSONObject cashgame = lang["cashgame"];
            JSONObject btns = lang["btns"];

            // header
            filterHeaderLabel.GetComponent<Text>().text = Format.CapitalizeString(Format.ToString(global_common["Filters"]));
            filterHeaderResetText.GetComponent<Text>().text = Format.CapitalizeString(Format.ToString(btns["reset"]));

            // filter contents
            tableNameText.GetComponent<Text>().text = Format.CapitalizeString(Format.ToString(cashgame["TableName"]));
            maxPlayersText.GetComponent<Text>().text = Format.ToString(cashgame["MaxPlayers"]);

            maxPlayers4MaxText.GetComponent<Text>().text = Format.ToString(cashgame["4-Max"]);
            maxPlayers6MaxText.GetComponent<Text>().text = Format.ToString(cashgame["6-Max"]);
            maxPlayers8MaxText.GetComponent<Text>().text = Format.ToString(cashgame["8-Max"]);
            maxPlayers9MaxText.GetComponent<Text>().text = Format.ToString(cashgame["9-Max"]);

            buyInTypeText.GetComponent<Text>().text = Format.ToString(cashgame["BuyInType"]);
            buyInType7DayNoRatholeText.GetComponent<Text>().text = Format.ToString(cashgame["7DayNoRathole"]);
            buyInTypeShortText.GetComponent<Text>().text = Format.ToString(global_common["Short"]);
            buyInTypeStandardText.GetComponent<Text>().text = Format.ToString(global_common["Standard"]);
            buyInTypeCapText.GetComponent<Text>().text = Format.ToString(global_common["Cap"]);
            buyInTypeBombPotText.GetComponent<Text>().text = Format.ToString(global_common["Bombpot"]);
            buyInTypeAllinOrFoldText.GetComponent<Text>().text = Format.ToString(global_common["AllInOrFold"]);

            // The numeric ranges are fixed text and only the unit is localized: "20-50 " followed
            // by the BBMax string.
            shortBBMaxText.GetComponent<Text>().text = "20-50 " + Format.ToString(cashgame["BBMax"]);
            standardBBMaxText.GetComponent<Text>().text = "40-100 " + Format.ToString(cashgame["BBMax"]);
            capBBPerHandText.GetComponent<Text>().text = "30 " + Format.ToString(cashgame["BBperHand"]);

            stakesText.GetComponent<Text>().text = Format.ToString(global_common["Stakes"]);
            stakesMinText.GetComponent<Text>().text = Format.ToString(global_common["Min"]);
            stakesMaxText.GetComponent<Text>().text = Format.ToString(global_common["Max"]);

            hideTablesText.GetComponent<Text>().text = Format.ToString(global_common["HideTables"]);
            hideTablesFullTablesText.GetComponent<Text>().text = Format.ToString(global_common["FullTables"]);
            hideTablesEmptyTablesText.GetComponent<Text>().text = Format.ToString(global_common["EmptTables"]);

            seatedPlayersText.GetComponent<Text>().text = Format.ToString(global_common["SeatedPlayers"]);
            seatedPlayersMinText.GetComponent<Text>().text = Format.ToString(global_common["Min"]);
            seatedPlayersMaxText.GetComponent<Text>().text = Format.ToString(global_common["Max"]);
        }
        catch (Exception e)
        {

        }
    }

    /// <summary>
    /// Keeps at least one toggle on in each group. If this change switched off the last one, that
    /// toggle is turned back on. The resulting second callback counts one active toggle and stops
    /// there.
    /// </summary>
    private void _OnToggleValueChanged(string type, Toggle toggle, bool newValue)
    {
        ToggleBtnDictionary toggleDictionary = null;

        // The type strings must match the ones registered in OnEnable; any other string leaves the
        // dictionary null and does nothing.
        switch (type)
        {
            case "maxPlayers":
                toggleDictionary = searchMaxPlayersDic;
                break;
            case "buyInType":
                toggleDictionary = searchBuyInTypeDic;
                break;
            default:
                break;
        }

        if (toggleDictionary != null)
        {
            if (this._GetCntOfIsOnToggle(toggleDictionary) == 0)
            {
                toggle.isOn = true;
            }
        }
    }

    /// <summary>
    /// Counts the toggles that are on in one group, from 0 up to the number of entries.
    /// </summary>
    private int _GetCntOfIsOnToggle(ToggleBtnDictionary togglesDic)
    {
        int cnt = 0;
        foreach (KeyValuePair<string, Toggle> toggle in togglesDic)
        {
            if (togglesDic[toggle.Key].isOn == true)
            {
                cnt++;
            }
        }

        return cnt;
    }
}
