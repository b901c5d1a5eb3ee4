using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

[Collection("client")]
public class TournamentLobbyTests
{
	readonly ITestOutputHelper output;
	public TournamentLobbyTests(ITestOutputHelper output) { this.output = output; }

	static GameObject Canvas => GameObject.Find("LobbyCanvas");
	static LobbyController Lobby => Canvas.GetComponent<LobbyController>();

	static void LogIn(string id = "alice", string password = "secret1")
	{
		Client.Start();
		Client.RunUntil(() => Client.InScene("IntroScene") && Global.global.currentIntroView == LobbyMenu.Login && SocketController.socketManager.webViewLoaded, "login view");
		var login = Canvas.GetComponent<LoginButton>();
		login.inputId.text = id;
		login.inputPassword.text = password;
		login.OnClickLogIn();
		Client.RunUntil(() => Global.global.currentIntroView == LobbyMenu.Intro && Lobby.introView.gameObject.activeInHierarchy, "home view");
	}

	System.Collections.Generic.HashSet<string> seen = new();
	void Dump(GameObject root, bool onlyNew = false)
	{
		if (!onlyNew) seen.Clear();
		foreach (var e in Engine.Errors) W("ERR " + e);
		foreach (var t in root.GetComponentsInChildren<Text>(true)) if (!string.IsNullOrEmpty(t.text)) W(Path(t.gameObject) + (t.gameObject.activeInHierarchy ? "" : " (hidden)") + ": " + t.text);
		foreach (var t in root.GetComponentsInChildren<TMP_Text>(true)) if (!string.IsNullOrEmpty(t.text)) W(Path(t.gameObject) + (t.gameObject.activeInHierarchy ? "" : " (hidden)") + ": " + t.text);
	}

	void W(string line) { if (seen.Add(line)) output.WriteLine(line); }

	static string Path(GameObject go) => go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;

	[Fact]
	public void Scratch()
	{
		LogIn();
		Global.global.selectedBigLobbyGameNumber = int.Parse(System.Environment.GetEnvironmentVariable("GAME") ?? "2001");
		Global.global.selectedBigLobbyTournamentType = System.Environment.GetEnvironmentVariable("PLAYTYPE") ?? "Scheduled";
		Lobby.OnClickBigLobby();
		Engine.RunUntil(() => false, 3);
		var lp = Lobby.bigLobbyView.GetComponent<LobbyperController>();
		Dump(Lobby.bigLobbyView.gameObject);
		foreach (var (name, open) in new (string, System.Action)[] { ("structure", lp.OnClickStructureBtn), ("prizepool", lp.OnClickPrizePoolBtn), ("tables", lp.OnClickTablesAndPlayersBtn), ("ranking", lp.OnClickRankingBtn), ("qualifiers", lp.OnClickQualifiersBtn) }.Where(p => p.Item1 != "qualifiers" || lp.qualifierRowTransform.gameObject.activeSelf))
		{
			output.WriteLine("=== " + name);
			open();
			Engine.RunUntil(() => false, 1);
			Dump(Lobby.bigLobbyView.gameObject, true);
		}
		Engine.RunUntil(() => false, 3);
		lp.OnClickTablesAndPlayersBtn();
		Engine.RunUntil(() => false, 0.5);
		output.WriteLine("table rows after a poll: " + Lobby.bigLobbyView.GetComponentsInChildren<TournamentTableController>().Count(c => c.gameObject.name.Contains("Clone")));
	}
}
