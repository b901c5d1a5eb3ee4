// Drives the program as the start joins it: the server stand-in on loopback, the start's scene builders, the frame
// loop. One server for the whole run; each test starts the client anew from the first scene.
using System;
using System.IO;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class ServerFixture : IDisposable
{
	public readonly Microsoft.AspNetCore.Builder.WebApplication App;

	public ServerFixture()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "poker-client-tests-" + Environment.ProcessId));
		// GAMESERVER_PORT moves the server and the client's skin (its host and socket address) to another local port.
		string port = Environment.GetEnvironmentVariable("GAMESERVER_PORT") ?? "5180";
		string skin = Path.Combine(AppContext.BaseDirectory, "Assets/StreamingAssets/local_www/skin-info/mobile-skin.json");
		File.WriteAllText(skin, File.ReadAllText(skin).Replace("127.0.0.1:5180", "127.0.0.1:" + port));
		App = ServerHost.StartAsync("http://127.0.0.1:" + port).GetAwaiter().GetResult();
		Scenes.Register();
	}

	public void Dispose()
	{
		App.StopAsync().GetAwaiter().GetResult();
	}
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
}
