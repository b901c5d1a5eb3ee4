// The start: does Unity's part. It registers the scenes, loads the first one and runs the frame loop until the
// program quits. `--login ID PASSWORD` types the id and password into the login view and taps "Log in", as a user
// would, once the login view is up.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		Engine.LoadFirstScene(Scenes.First);
		if (args.Length >= 3 && args[0] == "--login")
		{
			Engine.RunUntil(() => SceneManager.GetActiveScene().name == "IntroScene", 30);
			Engine.RunFor(1);
			var login = GameObject.Find("LobbyCanvas").GetComponent<LoginButton>();
			login.inputId.text = args[1];
			login.inputPassword.text = args[2];
			login.OnClickLogIn();
		}
		Engine.Run();
		return 0;
	}
}
