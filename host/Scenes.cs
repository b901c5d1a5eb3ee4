// The scenes of the project, as the start builds them: Unity would load them from its scene files, which are not
// here. Each scene is its root objects with the project's components that the scene starts; a component is named
// as its class, as a scene file names its scripts. Children that the code finds by name or by type are supplied by
// the stand-in (scene objects), so only the objects that carry the project's own scripts are listed.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public static class Scenes
{
	public const string First = "LiveUpdate";

	// Objects that a scene references as prefabs: not in the scene, cloned by the code.
	static readonly HashSet<string> prefabs = new HashSet<string> {
		"LobbyCanvas/SideNavigation/LogOutBtnPrefab", "LobbyCanvas/Settings/languageSettingPrefab",
		"LobbyCanvas/Settings/soundsSetting/generalSoundPrefab", "LobbyCanvas/Settings/disableGamesPanel/disableGameItemRow",
	};

	// Objects that the scene holds inactive: the side menu and the settings' panels until their buttons open them.
	static readonly HashSet<string> inactive = new HashSet<string> { "LobbyCanvas/SideNavigation", "LobbyCanvas/Settings" };

	// The sound sets (Resources/Audio/<set>) in the order of the sound settings' dropdowns.
	static readonly string[] soundSets = { "Default", "Outer Space", "Western Cowboy" };

	// Values of the scene file that are not fields of the project's components.
	static readonly Dictionary<string, Action<GameObject>> sceneData = new Dictionary<string, Action<GameObject>>
	{
		["LobbyCanvas/Settings/soundsSetting/generalSoundPrefab/dropdown"] = go => go.GetComponent<TMP_Dropdown>().options = soundSets.Select(n => new TMP_Dropdown.OptionData(n)).ToList(),
		["LobbyCanvas/Settings/soundsSetting/changeAllSoundsToDropdown"] = go => go.GetComponent<TMP_Dropdown>().options = soundSets.Select(n => new TMP_Dropdown.OptionData(n)).ToList(),
	};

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
				"LobbyController", "SocketController lobbyCanvas=@LobbyCanvas", "LoginButton", "Login", "restAccount", "AccountApi", "RestCash",
				"RestMessageCenter", "SessionController", "CtrLog", "EffectManager", "RegisteredGamesController" }),
			("LobbyCanvas/SideNavigation", new[] { "SideNaviController" }),
			("LobbyCanvas/SideNavigation/LogOutBtnPrefab", new[] { "SideNaviMainMenuController" }),
		}.Concat(Settings("LobbyCanvas/Settings")).ToArray(),
		["GameScene"] = new[] {
			("Kpoker", new[] { "Kpoker" }),
		},
	};

	// The lobby's settings (opened over the lobby): the panels that SettingController shows, each with its controller.
	// "@path" in a field value refers to that object of the scene.
	static (string, string[])[] Settings(string path)
	{
		var list = new List<(string, string[])> {
			(path, new[] { "SettingController settings=@" + path }),
			(path + "/languageSettingPrefab", new[] { "LanguageSettingController" }),
			(path + "/soundsSetting", new[] { "SoundController" }),
			(path + "/soundsSetting/generalSoundPrefab", new[] { "SoundPrefabController" }),
			(path + "/soundsSetting/generalSoundPrefab/dropdown", new[] { "TMPro.TMP_Dropdown" }),
			(path + "/soundsSetting/changeAllSoundsToDropdown", new[] { "TMPro.TMP_Dropdown" }),
			(path + "/gamePlay", new[] { "GamePlayController" }),
			(path + "/AllinOptions", new[] { "AllInOptionsController" }),
			(path + "/playingToolsGamePlay", new[] { "PlayingToolsGamePlayController" }),
			(path + "/buyInAndTopUp", new[] { "BuyInAndTopUpController" }),
			(path + "/banGamesPanel", new[] { "BanGamesController" }),
			(path + "/banGamesPanel/confirmPopupPanel", new[] { "BanGamesConfirmPopupController banGamesConfirmPopupPanel=@" + path + "/banGamesPanel/confirmPopupPanel banGamesTransform=@" + path + "/banGamesPanel" }),
			(path + "/disableAccountPanel", new[] { "DisableAccountController lobbyCanvas=@LobbyCanvas" }),
			(path + "/disableAccountPanel/disableAccountPopupPanel", new[] { "DisableAccountPopupController disableAccountConfirmPopupPanel=@" + path + "/disableAccountPanel/disableAccountPopupPanel" }),
			(path + "/gameRestrictionPanel", new[] { "GameRestrictionsController" }),
			(path + "/disableGamesPanel", new[] { "DisableGamesController lobbyCanvas=@LobbyCanvas" }),
			(path + "/disableGamesPanel/disableGameItemRow", new[] { "DisableGameItemController" }),
		};
		foreach (var game in new[] { "Casino", "Poker", "Sports" })
			list.Add((path + "/banGamesPanel/" + game, new[] { "BanGamesItemController banGamesTransform=@" + path + "/banGamesPanel" }));
		foreach (var period in new[] { "P1D", "P7D", "P30D" })
			list.Add((path + "/gameRestrictionPanel/" + period, new[] { "GameRestrictionItemController gameRestrictionMode=" + period + " gameRestrictionTransform=@" + path + "/gameRestrictionPanel" }));
		foreach (var playType in new[] { "Scheduled", "SitGo", "Cash" })
			list.Add((path + "/gameRestrictionPanel/" + playType, new[] { "StakeRestrictionItemController stakeRestrictionMode=" + playType + " gameRestrictionTransform=@" + path + "/gameRestrictionPanel" }));
		// The panels start hidden; SettingController's buttons show them.
		foreach (var panel in new[] { "playingExperience", "gamePlay", "soundsSetting", "languageSetting", "playingTools", "AllinOptions",
			"playingToolsGamePlay", "buyInAndTopUp", "responsibleGaming", "banGamesPanel", "banGamesPanel/confirmPopupPanel",
			"disableAccountPanel", "disableAccountPanel/disableAccountPopupPanel", "gameRestrictionPanel", "disableGamesPanel" })
		{
			inactive.Add(path + "/" + panel);
			if (!list.Any(o => o.Item1 == path + "/" + panel))
				list.Add((path + "/" + panel, new string[0]));
		}
		return list.ToArray();
	}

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
			go.isPrefab = prefabs.Contains(path);
			go.SetActive(!inactive.Contains(path));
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
					string value = word.Split('=')[1];
					field.SetValue(component, value.StartsWith("@") ? Reference(made[value.Substring(1)], field.FieldType) : Convert.ChangeType(value, field.FieldType));
				}
			}
			if (sceneData.TryGetValue(path, out var data)) data(go);
		}
	}

	static object Reference(GameObject go, Type type) =>
		type == typeof(GameObject) ? go : typeof(Transform).IsAssignableFrom(type) ? go.transform : go.GetComponent(type);

	static Type FindType(string name)
	{
		return typeof(Global).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType(name);
	}
}
