/*
 * Runs a sliding filter panel for scheduled tournaments. The panel moves sideways between the spot
 * where it starts and that spot's mirror across x = 0. The user's choices live in one JSON object
 * that is saved under a PlayerPrefs key. When enabled, the panel loads that JSON (or builds
 * defaults), pushes it into the input fields, toggles and dropdowns, and then attaches the toggle
 * listeners; disabling removes them. Apply copies the controls back into the JSON, saves it,
 * starts the close slide and tells the tournament games view to apply the filter. Each toggle
 * group is kept from ending with every toggle off, and the buy-in dropdowns push each other so
 * that a change never leaves min above max.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class TournamentFilterController : MonoBehaviour {

	/// <summary>
	/// Set true by openTournamentFilter and closeTournamentFilter. Update clears it once the panel
	/// reaches its target, so it is true only while a slide is in progress.
	/// </summary>
	public bool isMoving = false;
	/// <summary>
	/// Gives the slide direction that Update follows: true moves toward openedPosition, false moves
	/// toward closedPosition and then deactivates the object.
	/// </summary>
	public bool isOpened = false;

	/// <summary>
	/// Both positions are computed once in Start, so the panel must sit at its closed spot when
	/// Start runs. For example, a start x of 500 gives an opened x of -500 with the same y.
	/// </summary>
	Vector2 openedPosition;
	Vector2 closedPosition;

	public RectTransform tournamentGameView;
	public RectTransform sngFilter;
	public RectTransform dim;

	public RectTransform filterHeaderLabel;
	public RectTransform filterHeaderResetText;
	public RectTransform tournamentNameText;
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
	public RectTransform foramtFreezeOutText;
	public RectTransform foramtReEntryText;
	public RectTransform foramtReBuyText;
	public RectTransform foramtBountyKnockoutText;
	public RectTransform foramtOnDemandText;
	public RectTransform foramtTimeBasedEndText;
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
    /// The fields from here down are read by bindTransformByFilterModel and written back by
    /// saveFilterToFile. The dictionary keys must match the JSON keys in initFilter exactly,
    /// because both methods index them by literal strings.
    /// </summary>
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
    /// These two fields hold buy-in amounts taken from the fixed fee list, not dropdown indexes.
    /// They are what gets saved; the dropdown index is derived from them in buyInDropdownInit.
    /// </summary>
    public int searchBuyIn_MinValue;
    public int searchBuyIn_MaxValue;
    public Toggle searchBuyIn_MinCheckBox;
    public Toggle searchBuyIn_MaxCheckBox;
    /// <summary>
    /// Guards searchBuyInInit so the dropdown listeners are added only on the first enable.
    /// OnDisable never removes them, so adding them again would stack duplicate handlers.
    /// </summary>
    private bool searchBuyInInitialized;

	/// <summary>
	/// The single shared model. It has title, tournamentId, five objects of bool flags (gameType,
	/// format, speed, state, maxPlayers) and a buyin object with Min/Max flags and
	/// MinValue/MaxValue amounts. initFilter replaces it, loadFilterInfo parses it, and
	/// bindTransformByFilterModel and saveFilterToFile copy it to and from the controls.
	/// </summary>
	JSONObject filter = new JSONObject();

    // Use this for initialization
    void Start () {

		closedPosition = transform.position;
		// Mirrors only x, so the panel slides horizontally through the world origin.
		openedPosition = new Vector2 (transform.position.x * -1, transform.position.y);
		UpdateSkinColor();
		SetLocalizableString();
	}

	// Update is called once per frame
	void Update () {

		if (isMoving) {

			// The step is scaled by frame time, which keeps the speed independent of frame rate.
			// It comes to 6000 units per second, so at 60 fps (deltaTime about 0.0167) each frame
			// moves about 100 units.
			float step = 100f * Time.deltaTime * 60f;

			if (isOpened) {
				transform.position = Vector2.MoveTowards(transform.position, openedPosition, step);

				// MoveTowards lands exactly on the target when the remaining distance is under one
				// step. The threshold check and the assignment below end the slide and pin the
				// final position.
				if (Vector2.Distance(transform.position, openedPosition) < 0.001f) {
					isMoving = false;
					transform.position = openedPosition;
				}
			} else {
				transform.position = Vector2.MoveTowards(transform.position, closedPosition, step);

				if (Vector2.Distance(transform.position, closedPosition) < 0.001f) {
					isMoving = false;
					transform.position = closedPosition;
					// Deactivating at the end of the close slide triggers OnDisable, which strips
					// the toggle listeners. The next openTournamentFilter re-enables the object,
					// and that reloads the saved filter.
					gameObject.SetActive(false);
				}
			}
		}
	}

    void OnEnable() {
        // The filter is bound into the controls before any toggle listener is attached. Setting
        // isOn during binding therefore does not run _OnToggleValueChanged.
        loadFilterInfo();
        if(!searchBuyInInitialized)
        {
            searchBuyInInitialized = true;
            searchBuyInInit();
        }

        try {
            // In C# 5 and later each foreach iteration has its own btns, so every delegate keeps
            // its own key. The delegate looks up the toggle by that key again each time it fires
            // and passes the group name, so _OnToggleValueChanged knows which dictionary to check.
            foreach (KeyValuePair<string, Toggle> btns in searchGameTypeDic) {
                searchGameTypeDic[btns.Key].onValueChanged.AddListener(delegate (bool t) { _OnToggleValueChanged("gameType", searchGameTypeDic[btns.Key], t); });
            }
            foreach (KeyValuePair<string, Toggle> btns in searchFormatDic) {
                searchFormatDic[btns.Key].onValueChanged.AddListener(delegate (bool t) { _OnToggleValueChanged("format", searchFormatDic[btns.Key], t); });
            }
            foreach (KeyValuePair<string, Toggle> btns in searchSpeedDic) {
                searchSpeedDic[btns.Key].onValueChanged.AddListener(delegate (bool t) { _OnToggleValueChanged("speed", searchSpeedDic[btns.Key], t); });
            }
            foreach (KeyValuePair<string, Toggle> btns in searchStateDic) {
                searchStateDic[btns.Key].onValueChanged.AddListener(delegate (bool t) { _OnToggleValueChanged("state", searchStateDic[btns.Key], t); });
            }
            foreach (KeyValuePair<string, Toggle> btns in searchMaxPlayersDic) {
                searchMaxPlayersDic[btns.Key].onValueChanged.AddListener(delegate (bool t) { _OnToggleValueChanged("maxPlayers", searchMaxPlayersDic[btns.Key], t); });
            }
        } catch (Exception e) {

        }
    }

    void OnDisable() {
        // RemoveAllListeners drops every runtime listener on these toggles, not only the ones
        // OnEnable added. Anything else that subscribes to them at runtime is cleared too.
        try {
            foreach (KeyValuePair<string, Toggle> btns in searchGameTypeDic) {
                searchGameTypeDic[btns.Key].onValueChanged.RemoveAllListeners();
            }
            foreach (KeyValuePair<string, Toggle> btns in searchFormatDic) {
                searchFormatDic[btns.Key].onValueChanged.RemoveAllListeners();
            }
            foreach (KeyValuePair<string, Toggle> btns in searchSpeedDic) {
                searchSpeedDic[btns.Key].onValueChanged.RemoveAllListeners();
            }
            foreach (KeyValuePair<string, Toggle> btns in searchStateDic) {
                searchStateDic[btns.Key].onValueChanged.RemoveAllListeners();
            }
            foreach (KeyValuePair<string, Toggle> btns in searchMaxPlayersDic) {
                searchMaxPlayersDic[btns.Key].onValueChanged.RemoveAllListeners();
            }
        } catch (Exception e) {

        }
    }
    /// <summary>
    /// Closing through the dim does not save. Unsaved edits stay in the controls only until the
    /// next OnEnable reloads the stored JSON over them.
    /// </summary>
    public void OnClickDim() {
		closeTournamentFilter();
	}

	public void OnClickFilterButton() {
		// Saving comes before the games view is notified, so the stored JSON already holds the new
		// choices when OnApplyDetailFilter runs.
		saveFilterToFile ();
		closeTournamentFilter ();
		tournamentGameView.GetComponent<TournamentGamesController> ().OnApplyDetailFilter ();
	}

	public void OnClickResetButton() {
		// Reset rebuilds the defaults, pushes them into the controls and saves at once, and the
		// panel stays open. The toggle listeners are attached at this point, but every default is
		// on, so the at-least-one check never forces a toggle.
		initFilter ();
		bindTransformByFilterModel ();
		saveFilterToFile ();
	}

	public void openTournamentFilter() {

		// For sit-and-go listings the other filter panel is opened instead, and this panel is
		// neither activated nor moved.
		if (tournamentGameView.GetComponent<TournamentGamesController> ().tournamentType == "sitgo") {
			sngFilter.GetComponent<SngFilterController> ().openSngFilter ();
			return;
		}

		// The flags are set before activation, so the first Update after OnEnable starts sliding
		// toward openedPosition.
		isMoving = true;
		isOpened = true;

        // Activation runs OnEnable, which reloads the filter from PlayerPrefs and rebinds the
        // controls each time the panel opens.
        gameObject.SetActive(true);
		dim.gameObject.SetActive(true);
	}

	public void closeTournamentFilter() {
        // Closing only starts the slide and hides the dim at once. The object itself is
        // deactivated later by Update when it reaches closedPosition.
        isMoving = true;
		isOpened = false;

        dim.gameObject.SetActive(false);
    }

	/// <summary>
	/// Each of these setters shows or hides one collapsible section body. They hold no state of
	/// their own.
	/// </summary>
	public void setExpandGameType(bool isExpand) {
		contentGameType.gameObject.SetActive (isExpand);
	}

	public void setExpandFormat(bool isExpand) {
		contentFormat.gameObject.SetActive (isExpand);
	}

	public void setExpandSpeed(bool isExpand) {
		contentSpeed.gameObject.SetActive (isExpand);
	}

	public void setExpandState(bool isExpand) {
		contentState.gameObject.SetActive (isExpand);
	}

	public void setExpandPlayersPerTable(bool isExpand) {
		contentPlayersPerTable.gameObject.SetActive (isExpand);
	}

	public void setExpandBuyIn(bool isExpand) {
		contentBuyIn.gameObject.SetActive (isExpand);
	}

	void loadFilterInfo() {
		// PlayerPrefs.GetString returns an empty string when the key is absent, so the empty check
		// below treats a first run as missing data. The saved text is parsed without checking
		// which fields it contains.
		var prefJsonStr = PlayerPrefs.GetString("pokerScheduledFilter5");

		if (prefJsonStr != null && prefJsonStr != "") {
			filter = new JSONObject (prefJsonStr);
		} else {
			// On a first run the defaults are written out at once. This reads the controls, so
			// every control must already be assigned.
			initFilter ();
			saveFilterToFile ();
		}

		bindTransformByFilterModel ();
	}

	/// <summary>
	/// Builds the default model: all 16 game types, 6 formats, 3 speeds, 5 states and 5 table sizes
	/// are on. Both buy-in bounds are off, with amounts 100 and 200, which are the first two
	/// entries of the fee list.
	/// </summary>
	void initFilter() {
		// game type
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

		// format
		JSONObject format = new JSONObject();

		format.AddField("FreezeOut", true);
		format.AddField("ReEntry", true);
		format.AddField("ReBuy", true);
		format.AddField("BountyKnockout", true);
		format.AddField("OnDemand", true);
		format.AddField("TimeBased", true);


		// speed
		JSONObject speed = new JSONObject();

		speed.AddField("Normal", true);
		speed.AddField("Turbo", true);
		speed.AddField("HyperTurbo", true);

		// state
		JSONObject state = new JSONObject();

		state.AddField("Announced", true);
		state.AddField("LateReg", true);
		state.AddField("Registering", true);
		state.AddField("Running", true);
		state.AddField("Finished", true);

		// maxPlayers
		JSONObject maxPlayers = new JSONObject();

		maxPlayers.AddField("HeadsUp", true);
		maxPlayers.AddField("3Max", true);
		maxPlayers.AddField("4Max", true);
		maxPlayers.AddField("6Max", true);
		maxPlayers.AddField("7/8/9Max", true);

		// BuyIn
		JSONObject buyin = new JSONObject ();
		buyin.AddField ("Min", false);
		buyin.AddField ("Max", false);
		buyin.AddField ("MinValue", 100);
		buyin.AddField ("MaxValue", 200);

		// A fresh object replaces the old filter, so any extra fields from a previously loaded
		// JSON are dropped.
		filter = new JSONObject ();
		filter.AddField ("title", "");
		filter.AddField ("tournamentId", "");
		filter.AddField ("gameType", gameType);
		filter.AddField ("format", format);
		filter.AddField ("speed", speed);
		filter.AddField ("state", state);
		filter.AddField ("maxPlayers", maxPlayers);
		filter.AddField ("buyin", buyin);
	}

	void bindTransformByFilterModel() {
		// Copies every stored value into its control by literal key. A key missing from a
		// dictionary or from the JSON is not skipped here.
		searchTitle.text = Format.ToString(filter ["title"]);
		searchId.text = Format.ToString(filter ["tournamentId"]);

		searchGameTypeDic ["NoLimitHoldem"].isOn = Format.ToBool(filter ["gameType"] ["NoLimitHoldem"]);
		searchGameTypeDic ["PotLimitHoldem"].isOn = Format.ToBool(filter ["gameType"] ["PotLimitHoldem"]);
		searchGameTypeDic ["LimitHoldem"].isOn = Format.ToBool(filter ["gameType"] ["LimitHoldem"]);
		searchGameTypeDic ["AOFHoldem"].isOn = Format.ToBool(filter ["gameType"] ["AOFHoldem"]);

		searchGameTypeDic ["NoLimitOmaha"].isOn = Format.ToBool(filter ["gameType"] ["NoLimitOmaha"]);
		searchGameTypeDic ["PotLimitOmaha"].isOn = Format.ToBool(filter ["gameType"] ["PotLimitOmaha"]);
		searchGameTypeDic ["LimitOmaha"].isOn = Format.ToBool(filter ["gameType"] ["LimitOmaha"]);
		searchGameTypeDic ["AOFOmaha"].isOn = Format.ToBool(filter ["gameType"] ["AOFOmaha"]);

		searchGameTypeDic ["NoLimitOmahaH/L"].isOn = Format.ToBool(filter ["gameType"] ["NoLimitOmahaH/L"]);
		searchGameTypeDic ["PotLimitOmahaH/L"].isOn = Format.ToBool(filter ["gameType"] ["PotLimitOmahaH/L"]);
		searchGameTypeDic ["LimitOmahaH/L"].isOn = Format.ToBool(filter ["gameType"] ["LimitOmahaH/L"]);
		searchGameTypeDic ["AOFOmahaH/L"].isOn = Format.ToBool(filter ["gameType"] ["AOFOmahaH/L"]);

		searchGameTypeDic ["5CardOmaha"].isOn = Format.ToBool(filter ["gameType"] ["5CardOmaha"]);
		searchGameTypeDic ["5CardOmahaH/L"].isOn = Format.ToBool(filter ["gameType"] ["5CardOmahaH/L"]);

		searchGameTypeDic ["7CardStud"].isOn = Format.ToBool(filter ["gameType"] ["7CardStud"]);
		searchGameTypeDic ["7CardStudH/L"].isOn = Format.ToBool(filter ["gameType"] ["7CardStudH/L"]);


		searchFormatDic ["FreezeOut"].isOn = Format.ToBool(filter ["format"] ["FreezeOut"]);
		searchFormatDic ["ReEntry"].isOn = Format.ToBool(filter ["format"] ["ReEntry"]);
		searchFormatDic ["ReBuy"].isOn = Format.ToBool(filter ["format"] ["ReBuy"]);
		searchFormatDic ["BountyKnockout"].isOn = Format.ToBool(filter ["format"] ["BountyKnockout"]);
		searchFormatDic ["OnDemand"].isOn = Format.ToBool(filter ["format"] ["OnDemand"]);
		searchFormatDic ["TimeBased"].isOn = Format.ToBool(filter ["format"] ["TimeBased"]);

		searchSpeedDic ["Normal"].isOn = Format.ToBool(filter ["speed"] ["Normal"]);
		searchSpeedDic ["Turbo"].isOn = Format.ToBool(filter ["speed"] ["Turbo"]);
		searchSpeedDic ["HyperTurbo"].isOn = Format.ToBool(filter ["speed"] ["HyperTurbo"]);

		searchStateDic ["Announced"].isOn = Format.ToBool(filter ["state"] ["Announced"]);
		searchStateDic ["LateReg"].isOn = Format.ToBool(filter ["state"] ["LateReg"]);
		searchStateDic ["Registering"].isOn = Format.ToBool(filter ["state"] ["Registering"]);
		searchStateDic ["Running"].isOn = Format.ToBool(filter ["state"] ["Running"]);
		searchStateDic ["Finished"].isOn = Format.ToBool(filter ["state"] ["Finished"]);

		searchMaxPlayersDic ["HeadsUp"].isOn = Format.ToBool(filter ["maxPlayers"] ["HeadsUp"]);
		searchMaxPlayersDic ["3Max"].isOn = Format.ToBool(filter ["maxPlayers"] ["3Max"]);
		searchMaxPlayersDic ["4Max"].isOn = Format.ToBool(filter ["maxPlayers"] ["4Max"]);
		searchMaxPlayersDic ["6Max"].isOn = Format.ToBool(filter ["maxPlayers"] ["6Max"]);
		searchMaxPlayersDic ["7/8/9Max"].isOn = Format.ToBool(filter ["maxPlayers"] ["7/8/9Max"]);

		searchBuyIn_MinCheckBox.isOn = Format.ToBool(filter ["buyin"] ["Min"]);
		// The stored numbers are set here. The dropdown indexes are matched to these values
		// in buyInDropdownInit below.
		searchBuyIn_MinValue = Format.ToInt(filter ["buyin"] ["MinValue"]);
		// The checkbox flags only mark whether each bound is in use. The amounts are restored
		// either way, so the dropdowns keep their last amount while the bound is off.
		searchBuyIn_MaxCheckBox.isOn = Format.ToBool(filter ["buyin"]["Max"]);
		searchBuyIn_MaxValue = Format.ToInt(filter ["buyin"]["MaxValue"]);
		// This maps the restored amounts to dropdown indexes. An amount that is not in the fee
		// list is replaced by 100 before the next save.
		buyInDropdownInit();
	}

	void saveFilterToFile() {
		// Writes every control back into the existing filter with SetField and then serializes the
		// whole object under the same PlayerPrefs key that loadFilterInfo reads.
		filter.SetField ("title", searchTitle.text);
		filter.SetField ("tournamentId", searchId.text);

		filter ["gameType"].SetField ("NoLimitHoldem", searchGameTypeDic ["NoLimitHoldem"].isOn);
		filter ["gameType"].SetField ("PotLimitHoldem", searchGameTypeDic ["PotLimitHoldem"].isOn);
		filter ["gameType"].SetField ("LimitHoldem", searchGameTypeDic ["LimitHoldem"].isOn);
		filter ["gameType"].SetField ("AOFHoldem", searchGameTypeDic ["AOFHoldem"].isOn);

		filter ["gameType"].SetField ("NoLimitOmaha", searchGameTypeDic ["NoLimitOmaha"].isOn);
		filter ["gameType"].SetField ("PotLimitOmaha", searchGameTypeDic ["PotLimitOmaha"].isOn);
		filter ["gameType"].SetField ("LimitOmaha", searchGameTypeDic ["LimitOmaha"].isOn);
		filter ["gameType"].SetField ("AOFOmaha", searchGameTypeDic ["AOFOmaha"].isOn);

		filter ["gameType"].SetField ("NoLimitOmahaH/L", searchGameTypeDic ["NoLimitOmahaH/L"].isOn);
		filter ["gameType"].SetField ("PotLimitOmahaH/L", searchGameTypeDic ["PotLimitOmahaH/L"].isOn);
		filter ["gameType"].SetField ("LimitOmahaH/L", searchGameTypeDic ["LimitOmahaH/L"].isOn);
		filter ["gameType"].SetField ("AOFOmahaH/L", searchGameTypeDic ["AOFOmahaH/L"].isOn);

		filter ["gameType"].SetField ("5CardOmaha", searchGameTypeDic ["5CardOmaha"].isOn);
		filter ["gameType"].SetField ("5CardOmahaH/L", searchGameTypeDic ["5CardOmahaH/L"].isOn);

		filter ["gameType"].SetField ("7CardStud", searchGameTypeDic ["7CardStud"].isOn);
		filter ["gameType"].SetField ("7CardStudH/L", searchGameTypeDic ["7CardStudH/L"].isOn);

		filter ["format"].SetField ("FreezeOut", searchFormatDic ["FreezeOut"].isOn);
		filter ["format"].SetField ("ReEntry", searchFormatDic ["ReEntry"].isOn);
		filter ["format"].SetField ("ReBuy", searchFormatDic ["ReBuy"].isOn);
		filter ["format"].SetField ("BountyKnockout", searchFormatDic ["BountyKnockout"].isOn);
		filter ["format"].SetField ("OnDemand", searchFormatDic ["OnDemand"].isOn);
		filter ["format"].SetField ("TimeBased", searchFormatDic ["TimeBased"].isOn);

		filter ["speed"].SetField ("Normal", searchSpeedDic ["Normal"].isOn);
		filter ["speed"].SetField ("Turbo", searchSpeedDic ["Turbo"].isOn);
		filter ["speed"].SetField ("HyperTurbo", searchSpeedDic ["HyperTurbo"].isOn);

		filter ["state"].SetField ("Announced", searchStateDic ["Announced"].isOn);
		filter ["state"].SetField ("LateReg", searchStateDic ["LateReg"].isOn);
		filter ["state"].SetField ("Registering", searchStateDic ["Registering"].isOn);
		filter ["state"].SetField ("Running", searchStateDic ["Running"].isOn);
		filter ["state"].SetField ("Finished", searchStateDic ["Finished"].isOn);

		filter ["maxPlayers"].SetField ("HeadsUp", searchMaxPlayersDic ["HeadsUp"].isOn);
		filter ["maxPlayers"].SetField ("3Max", searchMaxPlayersDic ["3Max"].isOn);
		filter ["maxPlayers"].SetField ("4Max", searchMaxPlayersDic ["4Max"].isOn);
		filter ["maxPlayers"].SetField ("6Max", searchMaxPlayersDic ["6Max"].isOn);
		filter ["maxPlayers"].SetField ("7/8/9Max", searchMaxPlayersDic ["7/8/9Max"].isOn);

		filter ["buyin"].SetField ("Min", searchBuyIn_MinCheckBox.isOn);
		// The amounts come from the int fields kept by onSearchBuyInValueChanged, not from the
		// dropdown indexes.
		filter ["buyin"].SetField ("MinValue", searchBuyIn_MinValue);
		filter ["buyin"].SetField ("Max", searchBuyIn_MaxCheckBox.isOn);
		filter ["buyin"].SetField ("MaxValue", searchBuyIn_MaxValue);

		PlayerPrefs.SetString ("pokerScheduledFilter5", filter.ToString());
	}

    /// <summary>
    /// This runs once. The indexes are set before the listeners are added, so the first setup
    /// cannot trigger the min/max adjustment.
    /// </summary>
    private void searchBuyInInit() {
        buyInDropdownInit();

        // The index argument is ignored, and the handler reads change.value itself. The bool tells
        // it which bound moved.
        searchBuyIn_Min.onValueChanged.AddListener(delegate (int a) { onSearchBuyInValueChanged(searchBuyIn_Min, true); });
        searchBuyIn_Max.onValueChanged.AddListener(delegate (int a) { onSearchBuyInValueChanged(searchBuyIn_Max, false); });
    }
    private void buyInDropdownInit() {
        // The fee list is ascending and must match the option order of both dropdowns, because
        // dropdown indexes map straight onto it. The same list is repeated in
        // onSearchBuyInValueChanged.
        int[] entryFeeDdList = { 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000, 100000, 200000, 500000, 1000000, 2000000, 5000000, 10000000 };
        bool minFind = false;
        bool maxFind = false;

        // This is a linear search for both amounts at once. For example, MinValue 500 gives min
        // index 2 and MaxValue 10000 gives max index 6. Once the listeners are attached, assigning
        // a new value can run onSearchBuyInValueChanged, which may move the other bound.
        for (int i = 0; i < entryFeeDdList.Length; i++) {
            if (searchBuyIn_MinValue == entryFeeDdList[i]) {
                searchBuyIn_Min.value = i;
                minFind = true;
            }
            if (searchBuyIn_MaxValue == entryFeeDdList[i]) {
                searchBuyIn_Max.value = i;
                maxFind = true;
            }
            // The loop stops early once both amounts are found, because later entries cannot match
            // again.
            if (minFind && maxFind) {
                break;
            }
        }
        // An amount that is not in the list falls back to index 0 and 100. For example, a stored
        // max of 300 becomes 100.
        if (!minFind) {
            searchBuyIn_Min.value = 0;
            searchBuyIn_MinValue = entryFeeDdList[0];
        }
        if (!maxFind) {
            searchBuyIn_Max.value = 0;
            searchBuyIn_MaxValue = entryFeeDdList[0];
        }
    }
    /// <summary>
    /// Converts the chosen index to an amount and keeps min not above max by dragging the other
    /// bound to the same index. For example, with max at 2000, choosing min index 5 gives 5000 for
    /// both bounds and sets the max dropdown to index 5. That assignment fires the max handler,
    /// which finds min not above max and stops.
    /// </summary>
    private void onSearchBuyInValueChanged(Dropdown change, bool isMin) {
        int[] entryFeeDdList = { 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000, 100000, 200000, 500000, 1000000, 2000000, 5000000, 10000000 };
        // An index past the end of the list throws here, so each dropdown must have no more
        // options than the list has entries.
        int value = entryFeeDdList[change.value];

        if (isMin) {
            searchBuyIn_MinValue = value;
            if (searchBuyIn_MaxValue < searchBuyIn_MinValue) {
                searchBuyIn_MaxValue = searchBuyIn_MinValue;
                searchBuyIn_Max.value = change.value;
            }
        } else {
            searchBuyIn_MaxValue = value;
            if (searchBuyIn_MinValue > searchBuyIn_MaxValue) {
                searchBuyIn_MinValue = searchBuyIn_MaxValue;
                searchBuyIn_Min.value = change.value;
            }
        }
    }

    public void UpdateSkinColor() {
        // Without a colour config the prefab's own colours are kept untouched.
        if (Global.global.colorConfig == null)
            return;
        
        // These defaults apply to any section that the config lacks: if "common" or "filter" is
        // absent, its colours keep these values.
        var mainBgColor      = "#102544";
        var btnCloseColor   = "#ffffff";
        var searchBoxColor   = "#ff0000";
        
        if (Global.global.colorConfig.HasField ("common")) {
            mainBgColor    = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
        }
        if (Global.global.colorConfig.HasField ("filter")) {
            btnCloseColor = Format.ToString(Global.global.colorConfig ["filter"] ["btnClose"]);
            searchBoxColor = Format.ToString(Global.global.colorConfig ["filter"] ["boxType"]);
        }

        GetComponent<Image>().color                                     = Format.ParseColor32(mainBgColor);
        // Appending "00" to a #RRGGBB string gives the #RRGGBBAA form with zero alpha. The
        // container and scroll rect take the background's hue but stay fully transparent.
        contentsContainer.GetComponent<Image>().color                   = Format.ParseColor32(mainBgColor + "00");
        scrollRect.GetComponent<Image>().color                          = Format.ParseColor32(mainBgColor + "00");
        filterHeader.GetComponent<Image>().color                        = Format.ParseColor32(mainBgColor);
        filterHeaderCloseBtn.GetComponent<Image>().color                = Format.ParseColor32(btnCloseColor);
        filterApplyBtn.GetComponent<Image>().color                      = Format.ParseColor32(searchBoxColor);
    }


    public void SetLocalizableString() {
        // The labels come from the localization JSON. An exception at any label leaves that label
        // and all later ones unchanged and is ignored.
        try {
            JSONObject langs              = Global.global.langDesktopWebsiteView2;
            JSONObject globalCommon       = langs["global-common"];
            JSONObject tournament         = langs["tournament"];
            JSONObject btns               = langs["btns"];

            filterHeaderLabel.         GetComponent<Text> ().text    = Format.CapitalizeString(Format.ToString(globalCommon ["Filters"]));
            filterHeaderResetText.     GetComponent<Text> ().text    = Format.CapitalizeString(Format.ToString(btns["reset"]));
            tournamentNameText.        GetComponent<Text> ().text    = Format.ToString(tournament ["TournamentName"]);
            tournamentIdText.          GetComponent<Text> ().text    = Format.ToString(tournament ["TournamentId"]);

            gameTypeText.                   GetComponent<Text> ().text = Format.ToString(globalCommon ["GameType"]);
            // Game-type labels are joined from a limit word and a game word with a space, for
            // example the "No Limit" string followed by the "Holdem" string.
            noLimitHoldemText.              GetComponent<Text> ().text = Format.ToString(globalCommon ["No Limit"]) + " " + Format.ToString(globalCommon ["Holdem"]);
            potLimitHoldemText.             GetComponent<Text> ().text = Format.ToString(globalCommon ["Pot Limit"]) + " " + Format.ToString(globalCommon ["Holdem"]);
            limitHoldemText.                GetComponent<Text> ().text = Format.ToString(globalCommon ["Limit"]) + " " + Format.ToString(globalCommon ["Holdem"]);
            allInOrFoldHoldemText.          GetComponent<Text> ().text = Format.ToString(globalCommon ["AOF"]) + " " + Format.ToString(globalCommon ["Holdem"]);

            noLimitOmahaText.               GetComponent<Text> ().text = Format.ToString(globalCommon ["No Limit"]) + " " + Format.ToString(globalCommon ["Omaha"]);
            potLimitOmahaText.              GetComponent<Text> ().text = Format.ToString(globalCommon ["Pot Limit"]) + " " + Format.ToString(globalCommon ["Omaha"]);
            limitOmahaText.                 GetComponent<Text> ().text = Format.ToString(globalCommon ["Limit"]) + " " + Format.ToString(globalCommon ["Omaha"]);
            allInOrFoldOmahaText.           GetComponent<Text> ().text = Format.ToString(globalCommon ["AOF"]) + " " + Format.ToString(globalCommon ["Omaha"]);

            noLimitOmahaHLText.             GetComponent<Text> ().text = Format.ToString(globalCommon ["No Limit"]) + " " + Format.ToString(globalCommon ["Omaha H/L"]);
            potLimitOmahaHLText.            GetComponent<Text> ().text = Format.ToString(globalCommon ["Pot Limit"]) + " " + Format.ToString(globalCommon ["Omaha H/L"]);
            limitOmahaHLText.               GetComponent<Text> ().text = Format.ToString(globalCommon ["Limit"]) + " " + Format.ToString(globalCommon ["Omaha H/L"]);
            allInOrFoldOmahaHLText.         GetComponent<Text> ().text = Format.ToString(globalCommon ["AOF"]) + " " + Format.ToString(globalCommon ["Omaha H/L"]);

            // Both five-card Omaha labels always take the "Pot Limit" prefix. Unlike the other
            // game types, they have no limit variant in this list.
            fiveCardOmahaText.              GetComponent<Text> ().text = Format.ToString(globalCommon ["Pot Limit"]) + " " + Format.ToString(globalCommon ["5Card Omaha"]);
            fiveCardOmahaHLText.            GetComponent<Text> ().text = Format.ToString(globalCommon ["Pot Limit"]) + " " + Format.ToString(globalCommon ["5Card Omaha Hi/Lo"]);

            StudText.                       GetComponent<Text> ().text = Format.ToString(globalCommon ["7CardStud"]);
            StudHLText.                     GetComponent<Text> ().text = Format.ToString(globalCommon ["7CardStud Hi/Lo"]);

            formatText.                     GetComponent<Text> ().text = Format.ToString(globalCommon ["Format"]);
            foramtFreezeOutText.            GetComponent<Text> ().text = Format.ToString(tournament ["FreezeOut"]);
            foramtReEntryText.              GetComponent<Text> ().text = Format.ToString(tournament ["ReEntry"]);
            foramtReBuyText.                GetComponent<Text> ().text = Format.ToString(tournament ["Re-buy"]);
            foramtBountyKnockoutText.       GetComponent<Text> ().text = Format.ToString(tournament ["BountyKnockout"]);
            foramtOnDemandText.             GetComponent<Text> ().text = Format.ToString(tournament ["OnDemand"]);
            foramtTimeBasedEndText.         GetComponent<Text> ().text = Format.ToString(tournament ["TimeBasedEnd"]);

            speedText.                      GetComponent<Text> ().text = Format.ToString(globalCommon ["Speed"]);
            speedNormalText.                GetComponent<Text> ().text = Format.ToString(globalCommon ["Normal"]);
            speedTurboText.                 GetComponent<Text> ().text = Format.ToString(globalCommon ["Turbo"]);
            speedHyperTurboText.            GetComponent<Text> ().text = Format.ToString(globalCommon ["HyperTurbo"]);
            
            stateText.                      GetComponent<Text> ().text = Format.ToString(globalCommon ["State"]);
            stateAnnouncedText.             GetComponent<Text> ().text = Format.ToString(tournament ["Announced"]);
            stateLateRegText.               GetComponent<Text> ().text = Format.ToString(tournament ["LateReg"]);
            stateRegisteringText.           GetComponent<Text> ().text = Format.ToString(tournament ["Registering"]);
            stateRunningText.               GetComponent<Text> ().text = Format.ToString(tournament ["Running"]);
            stateFinishedText.              GetComponent<Text> ().text = Format.ToString(tournament ["Finished"]);

            playersPerTableText.            GetComponent<Text> ().text = Format.ToString(tournament ["PlayersPerTable"]);
            playersPerTableHeadsUpText.     GetComponent<Text> ().text = Format.ToString(globalCommon ["HeadsUp"]);
            // Table-size labels put a fixed number and a hyphen before the localized "Max" word.
            // The Max buy-in label below reuses the same "Max" string.
            playersPerTable3MaxText.        GetComponent<Text> ().text = "3-" + Format.ToString(globalCommon ["Max"]);
            playersPerTable4MaxText.        GetComponent<Text> ().text = "4-" + Format.ToString(globalCommon ["Max"]);
            playersPerTable6MaxText.        GetComponent<Text> ().text = "6-" + Format.ToString(globalCommon ["Max"]);
            playersPerTable789MaxText.      GetComponent<Text> ().text = "7/8/9-" + Format.ToString(globalCommon ["Max"]);

            buyInText.                      GetComponent<Text> ().text = Format.ToString(globalCommon ["Buy-In"]);
            buyInMinText.                   GetComponent<Text> ().text = Format.ToString(globalCommon ["Min"]);
            buyInMaxText.                   GetComponent<Text> ().text = Format.ToString(globalCommon ["Max"]);
        } catch (Exception e) {
            
        }

    }

    /**
         * 클릭한 Toggle에 대한 예외처리. 최소 하나의 toggle은 On 상태여야 한다.
         */
    void _OnToggleValueChanged(string type, Toggle toggle, bool newValue) {
        // Maps the group name given by the OnEnable delegate to its dictionary. An unknown name
        // leaves it null, and then no toggle is forced.
        ToggleBtnDictionary togglesDic = null;
        switch (type) {
            case "gameType": togglesDic = searchGameTypeDic; break;
            case "format": togglesDic = searchFormatDic; break;
            case "speed": togglesDic = searchSpeedDic; break;
            case "state": togglesDic = searchStateDic; break;
            case "maxPlayers": togglesDic = searchMaxPlayersDic; break;
        }

        // Runs after the toggle has already changed. If that change turned off the last toggle in
        // its group, it is switched back on. For example, with only Turbo on, tapping Turbo gives
        // a count of 0, so Turbo is set on again. That fires the listener once more with a count
        // of 1, and nothing further changes.
        if (togglesDic != null && _GetCntOfIsOnToggle(togglesDic) == 0) {
            toggle.isOn = true;
        }
    }

    /// <summary>
    /// Counts the toggles that are on across the whole dictionary. The count is scanned again on
    /// every change, not cached.
    /// </summary>
    int _GetCntOfIsOnToggle(ToggleBtnDictionary togglesDic) {
        int cntOfIsOn = 0;
        foreach (KeyValuePair<string, Toggle> btns in togglesDic) {
            if (togglesDic[btns.Key].isOn) {
                cntOfIsOn++;
            }
        }
        return cntOfIsOn;
    }
}
