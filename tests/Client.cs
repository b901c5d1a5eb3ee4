// Drives the program as the start joins it: the server stand-in on loopback, the start's scene builders, the frame
// loop. Each test starts the client anew from the first scene, and the server anew from its data file after each test,
// so that no test sees another's seats, registrations or balances.
using System;
using System.IO;
using System.Reflection;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: FreshServer]

public sealed class ServerFixture : IDisposable
{
	static Microsoft.AspNetCore.Builder.WebApplication app;
	static string url;

	public ServerFixture()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "poker-client-tests-" + Environment.ProcessId));
		// GAMESERVER_PORT moves the server, the client's skin (its host and socket address) and the website config's
		// addresses to another local port (from whichever port an earlier run wrote there).
		string port = Environment.GetEnvironmentVariable("GAMESERVER_PORT") ?? "5180";
		foreach (string file in new[] { "skin-info/mobile-skin.json", "config/website-config.js" })
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Assets/StreamingAssets/local_www", file);
			File.WriteAllText(path, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(path), @"127\.0\.0\.1:\d+", "127.0.0.1:" + port));
		}
		url = "http://127.0.0.1:" + port;
		app = OffTheLoop(() => ServerHost.StartAsync(url));
		Scenes.Register();
	}

	public static void Restart()
	{
		if (app == null) return;
		OffTheLoop(Stop);
		app = OffTheLoop(() => ServerHost.StartAsync(url));
	}

	// The server starts and stops on the thread pool, away from the frame loop's context that this thread holds.
	static T OffTheLoop<T>(Func<System.Threading.Tasks.Task<T>> start) => System.Threading.Tasks.Task.Run(start).GetAwaiter().GetResult();
	static void OffTheLoop(Func<System.Threading.Tasks.Task> stop) => System.Threading.Tasks.Task.Run(stop).GetAwaiter().GetResult();

	// Disposed, not only stopped: a stopped server keeps its configuration's file watchers (an inotify instance each,
	// 128 at most for the user: a full run ran out of them).
	static async System.Threading.Tasks.Task Stop()
	{
		await app.StopAsync();
		await app.DisposeAsync();
	}

	public void Dispose()
	{
		OffTheLoop(Stop);
		app = null;
	}
}

[AttributeUsage(AttributeTargets.Assembly)]
public sealed class FreshServerAttribute : Xunit.Sdk.BeforeAfterTestAttribute
{
	public override void After(MethodInfo test) => ServerFixture.Restart();
}

[CollectionDefinition("client")]
public class ClientCollection : ICollectionFixture<ServerFixture> { }

public static class Client
{
	/// Starts the program from its first scene with clean saved settings.
	public static void Start()
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		Engine.TimeScale = 10;
		Engine.LoadFirstScene(Scenes.First);
	}

	public static void RunUntil(Func<bool> condition, string what, double seconds = 20)
	{
		Assert.True(Engine.RunUntil(condition, seconds), "timed out waiting for " + what);
	}

	public static bool InScene(string name) => SceneManager.GetActiveScene().name == name;

	public static GameObject Canvas => GameObject.Find("LobbyCanvas");

	public static LobbyController Lobby => Canvas.GetComponent<LobbyController>();

	/// Starts the program and waits for the login view, with the socket page loaded.
	public static void StartAtLogin()
	{
		Start();
		RunUntil(() => InScene("IntroScene") && Global.global.currentIntroView == LobbyMenu.Login && SocketController.socketManager.webViewLoaded, "the login view");
	}

	/// Logs in through the login view, as the user types and taps "Log in", and waits for the home view.
	public static void LogIn(string id = "alice", string password = "secret1")
	{
		StartAtLogin();
		var login = Canvas.GetComponent<LoginButton>();
		login.inputId.text = id;
		login.inputPassword.text = password;
		login.OnClickLogIn();
		RunUntil(() => Global.global.currentIntroView == LobbyMenu.Intro && Lobby.introView.gameObject.activeInHierarchy, "the home view");
	}
}
