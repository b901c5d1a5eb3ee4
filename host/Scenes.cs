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
				"LobbyController", "SocketController", "LoginButton", "Login", "restAccount", "AccountApi", "RestCash",
				"RestMessageCenter", "SessionController", "CtrLog", "EffectManager", "CommonUiOTPPopup" }),
			("LobbyCanvas/popupPanel", new string[0]), ("LobbyCanvas/OTPPopupObj", new string[0]),
			("LobbyCanvas/wrongCode", new string[0]), ("LobbyCanvas/resendRequested", new string[0]),
		}.Concat(List("LobbyCanvas/inputFields", 6, "TMPro.TMP_InputField")) // the one-time code's six digit boxes
			.Concat(List("LobbyCanvas/verifyingFrames", 12)).ToArray(), // and the twelve frames of its "verifying" animation
		["GameScene"] = new[] {
			("Kpoker", new[] { "Kpoker" }),
		},
	};

	// Objects that the scenes hold hidden until the code shows them: the lobby's popups and the one-time code's notices.
	static readonly HashSet<string> hidden = new HashSet<string> {
		"LobbyCanvas/popupPanel", "LobbyCanvas/OTPPopupObj", "LobbyCanvas/wrongCode", "LobbyCanvas/resendRequested" };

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
			made[path] = go;
			foreach (var name in components)
			{
				var type = FindType(name);
				if (type == null) Debug.LogWarning("Scene " + path + ": no class " + name + " in the build");
				else go.AddComponent(type);
			}
		}
	}

	static Type FindType(string name)
	{
		return typeof(Global).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType(name);
	}
}
