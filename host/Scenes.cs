// The scenes of the project, as the start builds them: Unity would load them from its scene files, which are not
// here. Each scene is its root objects with the project's components that the scene starts; a component is named
// as its class, as a scene file names its scripts. Children that the code finds by name or by type are supplied by
// the stand-in (scene objects), so only the objects that carry the project's own scripts are listed, and the
// elements of a component array (under a child named after the array's field).
using System;
using System.Collections.Generic;
using System.Linq;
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
				"RestMessageCenter", "SessionController", "CtrLog", "EffectManager", "CommonUiOTPPopup" }),
			("LobbyCanvas/popupPanel", new string[0]), ("LobbyCanvas/OTPPopupObj", new string[0]),
			("LobbyCanvas/wrongCode", new string[0]), ("LobbyCanvas/resendRequested", new string[0]),
		}.Concat(List("LobbyCanvas/inputFields", 6, "TMPro.TMP_InputField")) // the one-time code's six digit boxes
			.Concat(List("LobbyCanvas/verifyingFrames", 12)).ToArray(), // and the twelve frames of its "verifying" animation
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
	static readonly HashSet<string> prefabs = new HashSet<string> { "Kpoker/gViewPrefab" };

	// A table of GameScene (the first one in the scene, and the prefab of the others): its models and views.
	static (string, string[])[] TableView(string path) => new[] {
		(path, new[] { "gameModel", "tournamentModel", "GameView", "UnityEngine.Rendering.SortingGroup" }),
		(path + "/playerView", new[] { "PlayView" }),
		(path + "/playerView/dealerChip", new[] { "DealerChip playView=.." }),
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
		(path + "/padView/sliderLayer", new[] { "sliderController" }),
		(path + "/padView/bookView", new[] { "BookView" }),
		(path + "/padView/bookView/sitOutNextHand", new[] { "UnityEngine.UI.Button", "PreCheckButton btnType=SitOutNextHand" }),
		(path + "/padView/bookView/sitOutNextBB", new[] { "UnityEngine.UI.Button", "PreCheckButton btnType=SitOutNextBB" }),
		(path + "/padView/bookView/runItTwice", new[] { "UnityEngine.UI.Button", "PreCheckButton btnType=RunItTwice" }),
	}.Concat(new[] { "ImBack", "ReJoin", "Rebuy-In", "DoubleRebuy-In", "AddOn", "LeaveTournament", "WaitList", "LeaveWaitList", "NewHand",
		"Skip", "Unregister" }.Select(type => (path + "/padView/" + type, new[] { "GameButton btnType=" + type }))).Concat(new[] {
		(path + "/tableView", new[] { "tableView" }),
		(path + "/frameView", new[] { "FrameView" }),
		(path + "/animationView", new[] { "AnimationView" }),
		(path + "/commonUiRootPanel", new[] { "CommonUiLoading", "CommonUiPopup", "CommonUiBuyInPopup", "CommonUiSystemWidePopup",
			"CommonUiPlayerNote", "CommonUiKeyPad", "CommonUiJackpotDealMakingPopup", "CommonUiAvatarWheelPopup",
			"CommonUiOpenSimilarPopup", "CommonUiLevelUpPopup", "CommonUiBubblePopup", "CommonUiMysteryBountyTableInfoPopup" }),
		(path + "/commonUiRootPanel/keyPadPanel", new string[0]),
		(path + "/commonUiRootPanel/wheelPanel", new string[0]), (path + "/commonUiRootPanel/playerNotePanel", new string[0]),
		(path + "/commonUiRootPanel/ToggleGroup", new[] { "UnityEngine.UI.ToggleGroup" }), // the player note's markers
	}).Concat(new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "dot", "del" }.Select(key => "KeyPadBtn_" + key).Append("OKBtn")
		.Select(button => (path + "/commonUiRootPanel/keyPadPanel/" + button, new[] { "UnityEngine.UI.Button" })))
		.Concat(new[] { "Down", "Brown", "Exclamation", "Basic", "Up", "Darkgreen", "Dot", "Darkblue", "X", "Question" }
		.Select(marker => (path + "/commonUiRootPanel/" + marker, new[] { "UnityEngine.UI.Toggle group=../ToggleGroup" })))
		.Concat(List(path + "/commonUiRootPanel/faces", 5)).ToArray(); // the avatar wheel's five faces

	// Objects that the scenes hold hidden until the code shows them: the lobby's popups, the one-time code's notices, the
	// table's bet slider, avatar wheel and player notes.
	static readonly HashSet<string> hidden = new HashSet<string> {
		"LobbyCanvas/popupPanel", "LobbyCanvas/OTPPopupObj", "LobbyCanvas/wrongCode", "LobbyCanvas/resendRequested",
		"Kpoker/gameView/padView/sliderLayer", "Kpoker/gViewPrefab/padView/sliderLayer",
		"Kpoker/gameView/commonUiRootPanel/wheelPanel", "Kpoker/gViewPrefab/commonUiRootPanel/wheelPanel",
		"Kpoker/gameView/commonUiRootPanel/playerNotePanel", "Kpoker/gViewPrefab/commonUiRootPanel/playerNotePanel" };

	// A list the scene holds (CommonUiOTPPopup.inputFields, .verifyingFrames): the object named after the field, with
	// count numbered children carrying the components.
	static IEnumerable<(string, string[])> List(string path, int count, params string[] components) =>
		new[] { (path, new string[0]) }.Concat(Enumerable.Range(1, count).Select(i => (path + "/" + i, components)));

	public static void Register()
	{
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
					var property = field == null ? type.GetProperty(word.Split('=')[0]) : null; // (a widget's group)
					var valueType = field?.FieldType ?? property.PropertyType;
					string value = word.Split('=')[1];
					object v = typeof(UnityEngine.Object).IsAssignableFrom(valueType) ? Reference(go.transform, value, valueType) : Convert.ChangeType(value, valueType);
					if (field != null) field.SetValue(component, v);
					else property.SetValue(component, v);
				}
			}
		}
	}

	// A reference to another object of the scene, by a path from this object ("..": the parent).
	static object Reference(Transform from, string path, Type type)
	{
		foreach (var part in path.Split('/'))
			from = part == ".." ? from.parent : from.Find(part);
		return type == typeof(GameObject) ? from.gameObject : typeof(Transform).IsAssignableFrom(type) ? from : from.GetComponent(type);
	}

	static Type FindType(string name)
	{
		return typeof(Global).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType(name);
	}
}
