// The scenes of the project, as the start builds them: Unity would load them from its scene files, which are not
// here. Each scene is its root objects with the project's components that the scene starts; a component is named
// as its class, as a scene file names its scripts. Children that the code finds by name or by type are supplied by
// the stand-in (scene objects), so only the objects that carry the project's own scripts are listed, and the
// elements of a component array (under a child named after the array's field).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using TMPro;
using UnityEngine;

public static class Scenes
{
	public const string First = "LiveUpdate";

	// scene name -> (object path, components)
	static readonly Dictionary<string, (string path, string[] components)[]> scenes = new Dictionary<string, (string, string[])[]>
	{
		[First] = new[] {
			("Global", new[] { "Global" }),
			("LogController", new[] { "LogController" }),
			("Sound", new[] { "lib_sound" }),
			("Canvas", new[] { "UnityEngine.UI.CanvasScaler", "CommonUiLoading", "CommonUiPopup", "RestConfiguration" }),
			("Canvas/LiveUpdate", new[] { "LiveUpdate" }),
		},
		["IntroScene"] = new[] {
			("LobbyCanvas", new[] { "UnityEngine.UI.CanvasScaler", "CommonUiLoading", "CommonUiPopup", "RestConfiguration",
				"LobbyController", "SocketController", "gameTable", "LoginButton", "Login", "restAccount", "AccountApi", "RestCash",
				"RestMessageCenter", "SessionController", "CtrLog", "EffectManager", "CommonUiOTPPopup", "CommonUiBuyInPopup", "ws_cash",
				"ws_tournament", "Ws_common", "TournamentTableService", "CommonUiTonyRegisterPopup", "CommonUiJackpotRegisterPopup" }),
			("LobbyCanvas/popupPanel", new string[0]), ("LobbyCanvas/OTPPopupObj", new string[0]),
			// The register popups of the tournament lobby and the jackpots.
			("LobbyCanvas/tonyRegisterPopupPanel", new string[0]), ("LobbyCanvas/reEnterPopupPanel", new string[0]),
			("LobbyCanvas/jackpotRegisterPopupPanel", new string[0]), ("LobbyCanvas/privatePopup", new string[0]), // and the password prompt
			("LobbyCanvas/incorrectPasswordText", new string[0]),
			("LobbyCanvas/checkBox", new[] { "UnityEngine.UI.Toggle isOn=False" }), // the popups' "don't show again", unticked
			// The login view's remember-password and auto-login, unticked.
			("LobbyCanvas/isRememberPassword", new[] { "UnityEngine.UI.Toggle isOn=False" }),
			("LobbyCanvas/isAutoLogin", new[] { "UnityEngine.UI.Toggle isOn=False" }),
			("LobbyCanvas/wrongCode", new string[0]), ("LobbyCanvas/resendRequested", new string[0]),
			// The lobby's views, each with its controller; the cash list's row prefab and stakes chips.
			("LobbyCanvas/introView", new[] { "IntroViewController" }),
			("LobbyCanvas/cashGamesView", new[] { "CashGamesController" }),
			("LobbyCanvas/cashGamesView/bodyRow", new[] { "BodyRowController" }),
		}.Concat(new[] { "High", "Medium", "Low", "Micro", "PlayMoney" }.Select(stakes => ("LobbyCanvas/cashGamesView/stakes" + stakes + "Btn",
			new[] { "CategoryButtonController categoryType=" + stakes.ToLower() + " gameView=.." }))).Concat(new[] {
			("LobbyCanvas/tournamentGamesView", new[] { "TournamentGamesController" }), ("LobbyCanvas/jackpotsView", new[] { "JackpotsController" }),
			// The tournament list's row prefab and its chips: state (scheduled only), stakes.
			("LobbyCanvas/tournamentGamesView/bodyRow", new[] { "TournamentBodyRowController" }),
			("LobbyCanvas/tournamentGamesView/filterStateTransform", new string[0]),
		}).Concat(new[] { "Late Registering", "Registering", "Announced", "Running" }.Select(state => ("LobbyCanvas/tournamentGamesView/filterStateTransform/state" + state.Replace(" ", ""),
			new[] { "CategoryButtonController filterType=TournamentState gameView=../.." })))
		.Concat(new[] { "high", "medium", "low", "micro", "play" }.Select(stakes => ("LobbyCanvas/tournamentGamesView/stakes" + stakes,
			new[] { "CategoryButtonController filterType=TournamentStakes categoryType=" + stakes + " gameView=.." }))).Concat(new[] {
			// The tournament list's filter panels (opened over the list).
			("LobbyCanvas/SngFilter", new[] { "SngFilterController tournamentGameView=../tournamentGamesView" }),
			("LobbyCanvas/TournamentFilter", new[] { "TournamentFilterController tournamentGameView=../tournamentGamesView sngFilter=../SngFilter" }),
		}).Concat(new[] { "SngFilter", "TournamentFilter" }.SelectMany(panel => new[] { "Min", "Max" }.Select(end => ("LobbyCanvas/" + panel + "/searchBuyIn_" + end + "CheckBox",
			new[] { "UnityEngine.UI.Toggle isOn=False" })))).Concat(new[] { // their buy-in limits start unticked
			// The jackpots' row prefabs: a jackpot and a registration waiting to start.
			("LobbyCanvas/jackpotsView/bodyRow", new[] { "JackpotBodyRowController" }),
			("LobbyCanvas/jackpotsView/waitingToStartRow", new[] { "WaitingToStartRow" }),
			("LobbyCanvas/myTournamentsView", new[] { "MyTournamentsController" }), ("LobbyCanvas/bigLobbyView", new[] { "LobbyperController" }),
			("LobbyCanvas/myTournamentsView/myTournamentRow", new[] { "MyTournamentsRow" }), // the row prefab of My tournaments
			("LobbyCanvas/RegisteredGames", new[] { "RegisteredGamesController cashGameView=../cashGamesView tournamentView=../tournamentGamesView " +
				"jackpotsView=../jackpotsView bigTournamentLobbyView=../bigLobbyView myTournamentsView=../myTournamentsView" }),
			// The Blitz buy-in popup's slider sets the amount to join with.
			("LobbyCanvas/betSlider", new[] { "UnityEngine.UI.Slider onValueChanged=..:CommonUiBuyInPopup.OnValueChanged" }),
			// The cash filter panel; its check boxes for hiding tables and for the stakes and seated-players bounds start off.
			("LobbyCanvas/CashFilter", new[] { "CashFilterController cashGameView=../cashGamesView" }),
		}).Concat(new[] { "searchHideTables_FullTables", "searchHideTables_EmptyTables", "searchStakes_MinChecked", "searchStakes_MaxChecked",
			"searchSeatedPlayers_MinChecked", "searchSeatedPlayers_MaxChecked" }.Select(box => ("LobbyCanvas/CashFilter/" + box,
			new[] { "UnityEngine.UI.Toggle isOn=False" }))).Concat(new[] {
			// The seated-players bounds list the seat counts that a saved bound snaps to (sceneData).
			("LobbyCanvas/CashFilter/searchSeatedPlayers_Min", new[] { "UnityEngine.UI.Dropdown" }),
			("LobbyCanvas/CashFilter/searchSeatedPlayers_Max", new[] { "UnityEngine.UI.Dropdown" }),
			// The side menu (its rows are made from the two prefabs), the footer's five tabs and the header.
			("LobbyCanvas/SideNavigation", new[] { "SideNaviController" }),
			("LobbyCanvas/SideNavigation/MainMenuPrefab", new[] { "SideNaviMainMenuController" }),
			("LobbyCanvas/SideNavigation/SubMenuPrefab", new[] { "SideNaviSubMenuController" }),
			("LobbyCanvas/SideNavigation/LogOutBtnPrefab", new[] { "SideNaviMainMenuController" }),
			("LobbyCanvas/footerView", new[] { "FooterController" }),
		}).Concat(new[] { "Home", "Profile", "Cashier", "Inbox", "Refer" }.Select(tab => ("LobbyCanvas/footerView/" + tab.ToLower(),
			new[] { "UnityEngine.UI.Button", "FooterButtonController menu=" + tab }))).Concat(new[] {
			("LobbyCanvas/headerView", new[] { "HeaderController footer=../footerView sideNavigationView=../SideNavigation introView=../introView" }),
		}).Concat(List("LobbyCanvas/inputFields", 6, "TMPro.TMP_InputField")) // the one-time code's six digit boxes
			.Concat(List("LobbyCanvas/verifyingFrames", 12)) // and the twelve frames of its "verifying" animation
			.Concat(Settings("LobbyCanvas/Settings")).ToArray(),
		["GameScene"] = new[] {
			("GameController", new[] { "MessageController", "SocketController", "Login", "restAccount", "AccountApi", "RestCash",
				"RestConfiguration", "SessionController", "CtrLog", "PokerModel", "RegisteredGamesController", "GamesApi",
				"GamesApiBalance", "GamesApiBuy", "GamesApiCo", "GamesApiConnect", "GamesApiDataSet", "GamesApiPlay",
				"GamesApiPlayerNote", "GamesApiSelection", "GamesApiSyncBreak", "GamesApiSys", "GamesApiTournament", "CtrUI",
				"CtrUIAniCombination", "CtrUiCondition", "CtrUiPopup", "CtrUiPreference", "CtrUiSeat", "lib_path", "lib_pokerrule",
				"lib_util", "Lib_sprite" }),
			("Kpoker", new[] { "Kpoker" }),
			("Kpoker/tableInfoView", new[] { "TableInfoViewController" }),
			("Kpoker/multiTableBarView", new[] { "MultiTableBarView" }),
			("Kpoker/multiTableBarView/table0", new[] { "MultiTable channel=0" }),
			("Kpoker/multiTableBarView/table1", new[] { "MultiTable channel=1" }),
			("Kpoker/multiTableBarView/table2", new[] { "MultiTable channel=2" }),
			("Kpoker/multiTableBarView/table3", new[] { "MultiTable channel=3" }),
		}.Concat(TableView("Kpoker/gameView")).Concat(TableView("Kpoker/gViewPrefab")).ToArray(),
	};

	// Objects that a scene references as prefabs: not in the scene, cloned by the code.
	static readonly HashSet<string> prefabs = new HashSet<string> { "Kpoker/gViewPrefab", "LobbyCanvas/cashGamesView/bodyRow",
		"LobbyCanvas/myTournamentsView/myTournamentRow", "LobbyCanvas/tournamentGamesView/bodyRow", "LobbyCanvas/jackpotsView/bodyRow", "LobbyCanvas/jackpotsView/waitingToStartRow",
		"LobbyCanvas/SideNavigation/MainMenuPrefab", "LobbyCanvas/SideNavigation/SubMenuPrefab",
		"LobbyCanvas/SideNavigation/LogOutBtnPrefab", "LobbyCanvas/Settings/languageSettingPrefab",
		"LobbyCanvas/Settings/soundsSetting/generalSoundPrefab", "LobbyCanvas/Settings/disableGamesPanel/disableGameItemRow" };

	// A table of GameScene (the first one in the scene, and the prefab of the others): its models and views.
	static (string, string[])[] TableView(string path) => new[] {
		(path, new[] { "gameModel", "tournamentModel", "GameView", "UnityEngine.Rendering.SortingGroup" }),
		(path + "/playerView", new[] { "PlayView" }),
		(path + "/playerView/dealerChip", new[] { "DealerChip playView=.." }),
		(path + "/playerView/playerArea", new string[0]), // the seat template; its knock-out fire has ten frames
	}.Concat(List(path + "/playerView/playerArea/fireSprites", 10)).Concat(new[] {
		(path + "/boardCardLayer", new[] { "BoardCardLayer" }),
		(path + "/padView", new[] { "padViewController" }),
		(path + "/padView/BTN_ACTION_FOLD", new[] { "GameButton btnType=Fold" }),
		(path + "/padView/BTN_ACTION_FOLD_STAY", new[] { "GameButton btnType=Fold" }),
		(path + "/padView/BTN_ACTION_CALL", new[] { "GameButton btnType=Call" }),
		(path + "/padView/BTN_ACTION_CHECK", new[] { "GameButton btnType=Check" }),
		(path + "/padView/BTN_ACTION_BET", new[] { "GameButton btnType=Bet" }),
		(path + "/padView/BTN_ACTION_RAISE", new[] { "GameButton btnType=RaiseTo" }),
		(path + "/padView/BTN_ACTION_ALLIN", new[] { "GameButton btnType=AllIn" }),
		(path + "/padView/BTN_ACTION_SIT_OUT", new[] { "GameButton btnType=SitOut" }),
		(path + "/padView/BTN_ACTION_POSTBLIND", new[] { "GameButton btnType=PostBlind" }),
		(path + "/padView/BTN_ACTION_WAIT_FOR_BBLIND", new[] { "GameButton btnType=WaitForBigBlind" }),
		(path + "/padView/BTN_ACTION_BRINGIN", new[] { "GameButton btnType=BringIn" }),
		(path + "/padView/BTN_FOLD_NOW", new[] { "GameButton btnType=FoldNow" }), // Blitz: fold before my turn
		(path + "/padView/sliderLayer", new[] { "sliderController" }),
		(path + "/padView/sliderLayer/slider_min", new[] { "PotButton btnType=min sliderLayer=.." }), // the slider's presets
		(path + "/padView/sliderLayer/slider_oneQuartersPot", new[] { "PotButton btnType=oneQuartersPot sliderLayer=.." }),
		(path + "/padView/sliderLayer/slider_half", new[] { "PotButton btnType=halfpot sliderLayer=.." }),
		(path + "/padView/sliderLayer/slider_threeQuartersPot", new[] { "PotButton btnType=threeQuartersPot sliderLayer=.." }),
		(path + "/padView/sliderLayer/slider_pot", new[] { "PotButton btnType=pot sliderLayer=.." }),
		(path + "/padView/sliderLayer/slider_allin", new[] { "PotButton btnType=allin sliderLayer=.." }),
		(path + "/padView/gameButtons", new string[0]),
		(path + "/padView/preActionButtons", new string[0]),
		(path + "/padView/showButtons", new string[0]),
		(path + "/padView/AOFLButtons", new string[0]), // the all-in-or-fold buttons, made with it (sceneData)
		(path + "/padView/PREACTION_FOLD", new[] { "PreCheckButton btnType=Fold" }),
		(path + "/padView/PREACTION_CHECKFOLD", new[] { "PreCheckButton btnType=CheckFold" }),
		(path + "/padView/PREACTION_CALL", new[] { "PreCheckButton btnType=Call" }),
		(path + "/padView/PREACTION_CHECK", new[] { "PreCheckButton btnType=Check" }),
		(path + "/padView/PREACTION_RAISE", new[] { "PreCheckButton btnType=Raise" }),
		(path + "/padView/PREACTION_BET", new[] { "PreCheckButton btnType=Bet" }),
		(path + "/padView/bookView", new[] { "BookView" }),
		(path + "/padView/bookView/sitOutNextHand", new[] { "UnityEngine.UI.Button", "PreCheckButton btnType=SitOutNextHand" }),
		(path + "/padView/bookView/sitOutNextBB", new[] { "UnityEngine.UI.Button", "PreCheckButton btnType=SitOutNextBB" }),
		(path + "/padView/bookView/runItTwice", new[] { "UnityEngine.UI.Button", "PreCheckButton btnType=RunItTwice" }),
	}).Concat(new[] { "ImBack", "ReJoin", "Rebuy-In", "DoubleRebuy-In", "AddOn", "LeaveTournament", "WaitList", "LeaveWaitList", "NewHand",
		"Skip", "Unregister" }.Select(type => (path + "/padView/" + type, new[] { "GameButton btnType=" + type })))
		.Concat(new[] {
		(path + "/padView/railTableView", new[] { "RailTableView" }), // the rail ticket's button and notice
		(path + "/padView/railTableView/railTableBtn", new[] { "UnityEngine.UI.Image" }),
		(path + "/padView/railTableView/railTableNotice", new string[0]),
		(path + "/padView/ftwLayer", new[] { "FtwView" }), // a Blitz satellite's pay-to-win button (its channel broadcast to it)
		(path + "/tableView", new[] { "tableView" }),
		(path + "/frameView", new[] { "FrameView" }),
		(path + "/animationView", new[] { "AnimationView" }),
		(path + "/animationView/mysteryBountyView", new string[0]),
		(path + "/animationView/mysteryBountyView/mysteryBountyKoVillain", new string[0]), // a knock-out's player and prize box frames
	}).Concat(List(path + "/animationView/mysteryBountyView/mysteryBountyKoVillain/bountyPlayerSprites", 24))
	.Concat(List(path + "/animationView/mysteryBountyView/mysteryBountyKoVillain/bountyBoxSprites", 12)).Concat(new[] {
		(path + "/commonUiRootPanel", new[] { "CommonUiLoading", "CommonUiPopup", "CommonUiBuyInPopup", "CommonUiSystemWidePopup",
			"CommonUiPlayerNote", "CommonUiKeyPad", "CommonUiJackpotDealMakingPopup", "CommonUiAvatarWheelPopup",
			"CommonUiOpenSimilarPopup", "CommonUiLevelUpPopup", "CommonUiBubblePopup", "CommonUiMysteryBountyTableInfoPopup" }),
		(path + "/commonUiRootPanel/keyPadPanel", new string[0]),
		(path + "/commonUiRootPanel/privatePopup", new string[0]), // the password prompt
		(path + "/commonUiRootPanel/incorrectPasswordText", new string[0]),
		(path + "/commonUiRootPanel/wheelPanel", new string[0]), (path + "/commonUiRootPanel/playerNotePanel", new string[0]),
		(path + "/commonUiRootPanel/ToggleGroup", new[] { "UnityEngine.UI.ToggleGroup" }), // the player note's markers
	}).Concat(new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "dot", "del" }.Select(key => "KeyPadBtn_" + key).Append("OKBtn")
		.Select(button => (path + "/commonUiRootPanel/keyPadPanel/" + button, new[] { "UnityEngine.UI.Button" })))
		.Concat(new[] { "Down", "Brown", "Exclamation", "Basic", "Up", "Darkgreen", "Dot", "Darkblue", "X", "Question" }
		.Select(marker => (path + "/commonUiRootPanel/" + marker, new[] { "UnityEngine.UI.Toggle isOn=False group=../ToggleGroup" })))
		.Concat(List(path + "/commonUiRootPanel/faces", 5)).ToArray(); // the avatar wheel's five faces

	// Objects that the scenes hold hidden until the code shows them: the lobby's popups, the one-time code's notices, the
	// lobby's views (not the home view: it starts with the scene, LobbyController hides it a frame later), side menu and
	// filter panel, the settings and their panels, the table's bet slider, button groups, avatar wheel, player notes and
	// password prompt.
	static readonly HashSet<string> hidden = new HashSet<string> {
		"LobbyCanvas/popupPanel", "LobbyCanvas/OTPPopupObj", "LobbyCanvas/wrongCode", "LobbyCanvas/resendRequested",
		"LobbyCanvas/cashGamesView", "LobbyCanvas/tournamentGamesView", "LobbyCanvas/jackpotsView",
		"LobbyCanvas/myTournamentsView", "LobbyCanvas/bigLobbyView", "LobbyCanvas/CashFilter", "LobbyCanvas/SideNavigation",
		"LobbyCanvas/tonyRegisterPopupPanel", "LobbyCanvas/reEnterPopupPanel", "LobbyCanvas/jackpotRegisterPopupPanel",
		"LobbyCanvas/privatePopup", "LobbyCanvas/incorrectPasswordText", "LobbyCanvas/SngFilter", "LobbyCanvas/TournamentFilter",
		"LobbyCanvas/Settings" }.Concat(new[] { "padView/sliderLayer", "padView/gameButtons", "padView/preActionButtons", "padView/showButtons",
		"padView/AOFLButtons",
		"padView/railTableView/railTableBtn", "padView/railTableView/railTableNotice", "commonUiRootPanel/wheelPanel",
		"commonUiRootPanel/playerNotePanel", "commonUiRootPanel/privatePopup",
		"commonUiRootPanel/incorrectPasswordText" }.SelectMany(p => new[] { "Kpoker/gameView/" + p, "Kpoker/gViewPrefab/" + p })).Concat(new[] {
		"playingExperience", "gamePlay", "soundsSetting", "languageSetting", "playingTools", "AllinOptions", "playingToolsGamePlay",
		"buyInAndTopUp", "responsibleGaming", "banGamesPanel", "banGamesPanel/confirmPopupPanel", "disableAccountPanel",
		"disableAccountPanel/disableAccountPopupPanel", "gameRestrictionPanel", "disableGamesPanel" }.Select(p => "LobbyCanvas/Settings/" + p)).ToHashSet();

	// The sound sets (Resources/Audio/<set>) in the order of the sound settings' dropdowns.
	static readonly string[] soundSets = { "Default", "Outer Space", "Western Cowboy" };


	// A list the scene holds (CommonUiOTPPopup.inputFields, .verifyingFrames): the object named after the field, with
	// count numbered children carrying the components.
	static IEnumerable<(string, string[])> List(string path, int count, params string[] components) =>
		new[] { (path, new string[0]) }.Concat(Enumerable.Range(1, count).Select(i => (path + "/" + i, components)));

	static void SeatCounts(GameObject go) =>
		go.GetComponent<UnityEngine.UI.Dropdown>().options = new[] { "2", "4", "6", "8", "9" }.Select(n => new UnityEngine.UI.Dropdown.OptionData(n)).ToList();

	// Values of the scene file that are not fields of the project's components.
	static readonly Dictionary<string, Action<GameObject>> sceneData = new Dictionary<string, Action<GameObject>>
	{
		["LobbyCanvas/Settings/soundsSetting/generalSoundPrefab/dropdown"] = go => go.GetComponent<TMP_Dropdown>().options = soundSets.Select(n => new TMP_Dropdown.OptionData(n)).ToList(),
		["LobbyCanvas/Settings/soundsSetting/changeAllSoundsToDropdown"] = go => go.GetComponent<TMP_Dropdown>().options = soundSets.Select(n => new TMP_Dropdown.OptionData(n)).ToList(),
		// The auto buy-in and top-up toggles, by the names the code reads them; each amount's three choices are one of a group.
		["LobbyCanvas/Settings/buyInAndTopUp"] = go =>
		{
			var toggles = Toggles(go, "isAutoBuyIn", "BuyInNLPL", "BuyInFixedLimit", "BuyInMin", "BuyInMax", "BuyInBigBlinds", "isAutoTopUp",
				"TopUpNLPL", "TopUpFixedLimit", "TopUpMin", "TopUpMax", "TopUpBigBlinds");
			foreach (var amount in new[] { "BuyIn", "TopUp" })
			{
				var group = Engine.NewSceneObject(amount + "Amount", go.transform).AddComponent<UnityEngine.UI.ToggleGroup>();
				foreach (var choice in new[] { "Min", "Max", "BigBlinds" }) toggles[amount + choice].group = group;
			}
			go.GetComponent<BuyInAndTopUpController>().buyInTopUp = toggles;
		},
		// The game play toggles, by the names the code reads them.
		["LobbyCanvas/Settings/gamePlay"] = go => go.GetComponent<GamePlayController>().gamePlayDic = Toggles(go, "BeastPoints", "Animations",
			"ShowOpponentsAvatarHighlight", "HandWinAnimations"),
		["LobbyCanvas/CashFilter/searchSeatedPlayers_Min"] = SeatCounts,
		["LobbyCanvas/CashFilter/searchSeatedPlayers_Max"] = SeatCounts,
		// Volumes are 0 to 100.
		["LobbyCanvas/Settings/soundsSetting/generalSoundPrefab/slider"] = go => go.GetComponent<UnityEngine.UI.Slider>().maxValue = 100,
		["LobbyCanvas/Settings/soundsSetting/masterVolumeSlider"] = go => go.GetComponent<UnityEngine.UI.Slider>().maxValue = 100,
		["LobbyCanvas/tournamentGamesView/filterStateTransform/stateLateRegistering"] = go => go.GetComponent<CategoryButtonController>().categoryType = "Late Registering",
		["LobbyCanvas/tournamentGamesView/filterStateTransform/stateRegistering"] = go => go.GetComponent<CategoryButtonController>().categoryType = "Registering",
		["LobbyCanvas/tournamentGamesView/filterStateTransform/stateAnnounced"] = go => go.GetComponent<CategoryButtonController>().categoryType = "Announced",
		["LobbyCanvas/tournamentGamesView/filterStateTransform/stateRunning"] = go => go.GetComponent<CategoryButtonController>().categoryType = "Running",
		// The jackpot register popup (on the canvas) works out the entries through the jackpots view.
		["LobbyCanvas/jackpotsView"] = go => go.transform.parent.GetComponent<CommonUiJackpotRegisterPopup>().jackpots = (RectTransform)go.transform,
		["Kpoker/gameView/padView/AOFLButtons"] = AOFLButtons, ["Kpoker/gViewPrefab/padView/AOFLButtons"] = AOFLButtons,
	};

	// The pad's all-in-or-fold buttons by their mode (padViewController.AOFLBtns), each with its tick mark off.
	static void AOFLButtons(GameObject go)
	{
		var buttons = new AOFLBtnDictionary();
		foreach (AOFLButton.BTN_MODE mode in new[] { AOFLButton.BTN_MODE.CASH_OUT, AOFLButton.BTN_MODE.FOLD, AOFLButton.BTN_MODE.ALL_IN })
		{
			var button = Engine.NewSceneObject(mode.ToString(), go.transform);
			Engine.NewSceneObject("check", button.transform).SetActive(false);
			buttons[(int)mode] = button.AddComponent<AOFLButton>();
			buttons[(int)mode].BtnMode = mode;
		}
		go.transform.parent.GetComponent<padViewController>().AOFLBtns = buttons;
	}

	// Toggles saved off (the panel sets them from the preference).
	static ToggleBtnDictionary Toggles(GameObject go, params string[] names)
	{
		var toggles = new ToggleBtnDictionary();
		foreach (var name in names)
		{
			toggles[name] = Engine.NewSceneObject(name, go.transform).AddComponent<UnityEngine.UI.Toggle>();
			toggles[name].isOn = false;
		}
		return toggles;
	}

	// The lobby's settings (opened over the lobby): the panels that SettingController shows, each with its controller.
	static (string, string[])[] Settings(string path)
	{
		var list = new List<(string, string[])> {
			(path, new[] { "SettingController settings=." }),
			(path + "/languageSettingPrefab", new[] { "LanguageSettingController" }),
			(path + "/soundsSetting", new[] { "SoundController" }),
			(path + "/soundsSetting/generalSoundPrefab", new[] { "SoundPrefabController" }),
			(path + "/soundsSetting/generalSoundPrefab/dropdown", new[] { "TMPro.TMP_Dropdown" }),
			(path + "/soundsSetting/changeAllSoundsToDropdown", new[] { "TMPro.TMP_Dropdown" }),
			(path + "/soundsSetting/generalSoundPrefab/slider", new[] { "UnityEngine.UI.Slider" }),
			(path + "/soundsSetting/masterVolumeSlider", new[] { "UnityEngine.UI.Slider" }),
			(path + "/gamePlay", new[] { "GamePlayController" }),
			(path + "/AllinOptions", new[] { "AllInOptionsController" }),
			// Its toggles tell it of each change; run it twice is one of two, play it safe one of three.
			(path + "/AllinOptions/isUseAllinSuspense", new[] { "UnityEngine.UI.Toggle onValueChanged=..:AllInOptionsController.checkPreferenceDifference" }),
			(path + "/AllinOptions/runItTwice", new[] { "UnityEngine.UI.ToggleGroup" }),
			(path + "/AllinOptions/playItSafe", new[] { "UnityEngine.UI.ToggleGroup" }),
			(path + "/playingToolsGamePlay", new[] { "PlayingToolsGamePlayController" }),
			(path + "/buyInAndTopUp", new[] { "BuyInAndTopUpController" }),
			(path + "/banGamesPanel", new[] { "BanGamesController" }),
			(path + "/banGamesPanel/confirmPopupPanel", new[] { "BanGamesConfirmPopupController banGamesConfirmPopupPanel=. banGamesTransform=.." }),
			(path + "/disableAccountPanel", new[] { "DisableAccountController lobbyCanvas=../.." }),
			(path + "/disableAccountPanel/disableAccountPopupPanel", new[] { "DisableAccountPopupController disableAccountConfirmPopupPanel=." }),
			(path + "/gameRestrictionPanel", new[] { "GameRestrictionsController" }),
			(path + "/disableGamesPanel", new[] { "DisableGamesController lobbyCanvas=../.." }),
			(path + "/disableGamesPanel/disableGameItemRow", new[] { "DisableGameItemController" }),
			(path + "/playingExperience", new string[0]),
			(path + "/languageSetting", new string[0]),
			(path + "/playingTools", new string[0]),
			(path + "/responsibleGaming", new string[0]),
		};
		foreach (var (toggle, group) in new[] { ("alwaysRunitTwice", "runItTwice"), ("neverRunitTwice", "runItTwice"), ("alwaysPlayItSafe", "playItSafe"),
			("neverPlayItSafe", "playItSafe"), ("alwaysAskMe", "playItSafe") })
			list.Add((path + "/AllinOptions/" + toggle, new[] { "UnityEngine.UI.Toggle isOn=False group=../" + group +
				" onValueChanged=..:AllInOptionsController.checkPreferenceDifference" }));
		foreach (var game in new[] { "Casino", "Poker", "Sports" })
			list.Add((path + "/banGamesPanel/" + game, new[] { "BanGamesItemController banGamesTransform=.." }));
		foreach (var period in new[] { "P1D", "P7D", "P30D" })
			list.Add((path + "/gameRestrictionPanel/" + period, new[] { "GameRestrictionItemController gameRestrictionMode=" + period + " gameRestrictionTransform=.." }));
		foreach (var playType in new[] { "Scheduled", "SitGo", "Cash" })
			list.Add((path + "/gameRestrictionPanel/" + playType, new[] { "StakeRestrictionItemController stakeRestrictionMode=" + playType + " gameRestrictionTransform=.." }));
		return list.ToArray();
	}

	public static void Register()
	{
		// The clip events of the animations the code triggers (the clips are not here): the bounty title calls the
		// prize boxes in, then hands on to the publish panel's bounce (AnimationReceiver).
		Animator.RegisterClipEvents("BountyTitle_Run", (0.5f, "OnAniMysteryBounty", "StartBountyPrizeBoxAni"), (2f, "OnAniComplete", "BountySafeTitleAni"));
		// The bomb pot's clip starts the dealer's spin (whose end lets the table go on), then takes the bomb away.
		Animator.RegisterClipEvents("BombPot_Run", (1f, "OnAniComplete", "StartBombPotDealerAni"), (1.5f, "OnAniComplete", "BombPotOut"));
		foreach (var scene in scenes)
		{
			var objects = scene.Value;
			Engine.RegisterScene(scene.Key, () => Build(objects));
		}
	}

	static void Build((string path, string[] components)[] objects)
	{
		var made = new Dictionary<string, GameObject>();
		foreach (var (path, components) in objects)
		{
			int slash = path.LastIndexOf('/');
			Transform parent = slash < 0 ? null : made[path.Substring(0, slash)].transform;
			var go = Engine.NewSceneObject(path.Substring(slash + 1), parent);
			go.SetActive(!hidden.Contains(path));
			go.isPrefab = prefabs.Contains(path);
			made[path] = go;
			foreach (var spec in components)
			{
				// "Class field=value ...": the values the scene file holds for the component's fields.
				string[] words = spec.Split(' ');
				var type = FindType(words[0]);
				if (type == null) { Debug.LogWarning("Scene " + path + ": no class " + words[0] + " in the build"); continue; }
				var component = go.AddComponent(type);
				foreach (var word in words.Skip(1))
				{
					var field = type.GetField(word.Split('=')[0]);
					var property = field == null ? type.GetProperty(word.Split('=')[0]) : null; // a widget's value (Toggle.isOn)
					Type valueType = field?.FieldType ?? property.PropertyType;
					string value = word.Split('=')[1];
					if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(valueType))
					{
						Wire(property.GetValue(component), go.transform, value);
						continue;
					}
					object set = typeof(UnityEngine.Object).IsAssignableFrom(valueType)
						? Reference(go.transform, value, valueType) : valueType.IsEnum ? Enum.Parse(valueType, value) : Convert.ChangeType(value, valueType);
					if (field != null) field.SetValue(component, set); else property.SetValue(component, set);
				}
			}
			if (sceneData.TryGetValue(path, out var data)) data(go);
		}
	}

	// A field's reference: a path from the object ("." itself, ".." its parent, names its children).
	static object Reference(Transform from, string path, Type type)
	{
		foreach (var part in path.Split('/'))
			from = part == ".." ? from.parent : part == "." ? from : from.Find(part);
		return type == typeof(GameObject) ? from.gameObject : typeof(Transform).IsAssignableFrom(type) ? from : from.GetComponent(type);
	}

	// A widget's event wired in the scene to a method of a component ("onValueChanged=..:CommonUiBuyInPopup.OnValueChanged").
	static void Wire(object evt, Transform from, string value)
	{
		string[] target = value.Split(':')[1].Split('.');
		var add = evt.GetType().GetMethod("AddListener");
		Type listener = add.GetParameters()[0].ParameterType;
		object component = Reference(from, value.Split(':')[0], FindType(target[0]));
		// A method without the event's argument is called without it, as a scene file may wire it.
		add.Invoke(evt, new object[] { Delegate.CreateDelegate(listener, component, target[1], false, false)
			?? Expression.Lambda(listener, Expression.Call(Expression.Constant(component), component.GetType().GetMethod(target[1], Type.EmptyTypes)),
				listener.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType))).Compile() });
	}

	static Type FindType(string name)
	{
		return typeof(Global).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType(name);
	}
}
