// The scenes of the project, as the start builds them: Unity would load them from its scene files, which are not
// here. Each scene is its root objects with the project's components that the scene starts; a component is named
// as its class, as a scene file names its scripts. Children that the code finds by name or by type are supplied by
// the stand-in (scene objects), so only the objects that carry the project's own scripts are listed, and the
// elements of a component array (under a child named after the array's field).
using System;
using System.Collections.Generic;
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
			// The one-time-code popup's six digit boxes (CommonUiOTPPopup.inputFields).
			("LobbyCanvas/inputFields", new string[0]),
			("LobbyCanvas/inputFields/1", new[] { "TMPro.TMP_InputField" }), ("LobbyCanvas/inputFields/2", new[] { "TMPro.TMP_InputField" }),
			("LobbyCanvas/inputFields/3", new[] { "TMPro.TMP_InputField" }), ("LobbyCanvas/inputFields/4", new[] { "TMPro.TMP_InputField" }),
			("LobbyCanvas/inputFields/5", new[] { "TMPro.TMP_InputField" }), ("LobbyCanvas/inputFields/6", new[] { "TMPro.TMP_InputField" }),
		},
		["GameScene"] = new[] {
			("Kpoker", new[] { "Kpoker" }),
		},
	};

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
