using System.Linq;
using GameServer;
using TMPro;
using UnityEngine;
using Xunit;

// The jackpots (pooled Sit & Go lotteries) of the lobby, logged in as alice against the server stand-in.
[Collection("client")]
public class JackpotTests
{
	static LobbyController Lobby => GameObject.Find("LobbyCanvas").GetComponent<LobbyController>();
	static JackpotsController Jackpots => Lobby.jackpotsView.GetComponent<JackpotsController>();

	static string[] Rows() => Lobby.jackpotsView.GetComponentsInChildren<JackpotBodyRowController>().Select(r => r.buyInDisplayText.text + " " + r.titleUpTo.text).ToArray();

	static string[] Waiting()
	{
		Engine.Frame(); // the rows taken away go at the end of the frame
		return Lobby.jackpotsView.GetComponentsInChildren<WaitingToStartRow>().Select(r => r.title.GetComponent<TMP_Text>().text).ToArray();
	}

	static (long, int) Alice()
	{
		lock (ServerHost.State.Sync)
			return (ServerHost.State.Accounts["alice"].TournamentDollars, ServerHost.State.Tournaments.First(t => t.GameNumber == 4002).Players.Count(p => (string)p["account"] == "alice"));
	}

	static void OpenJackpots()
	{
		Client.LogIn();
		Client.RunUntil(() => Global.global.cashAmount > 0, "the balance");
		Lobby.OnClickJackpots();
		Client.RunUntil(() => Rows().Length > 0, "the jackpots");
	}

	// The Hold'em jackpots by buy-in; four entries of the $5 one paid in tournament dollars wait to start; one is withdrawn.
	[Fact]
	public void RegisterFourEntriesAndWithdrawOne()
	{
		TournamentLobbyTests.ResetServer();
		try
		{
			OpenJackpots();
			Assert.Equal(new[] { "$1 up to $1,000", "$5 up to $10,000" }, Rows());
			Lobby.jackpotsView.GetComponentsInChildren<JackpotBodyRowController>()[1].OnClickRow();
			var popup = CommonUiJackpotRegisterPopup.jackpotRegisterPopup;
			Client.RunUntil(() => popup.jackpotRegisterPopupPanel.gameObject.activeSelf, "the register popup");
			Assert.Equal(("Jackpot $5", "50TB"), (popup.titleText.text, popup.tournamentBucksValue.text));
			for (int i = 0; i < 4; i++)
				popup.onClickEntryBtn("plus"); // the fifth is past the most entries
			Assert.Equal("4", popup.tableEntryValue.text);
			popup.onClickRegisterBtn();
			Client.RunUntil(() => Waiting().Length == 4, "four entries waiting");
			Assert.All(Waiting(), title => Assert.Equal("Jackpot $5", title));
			Assert.Equal((3000L, 4), Alice());

			Lobby.jackpotsView.GetComponentsInChildren<WaitingToStartRow>()[0].OnClickRow();
			Client.RunUntil(() => Waiting().Length == 3, "three entries waiting");
			Assert.Equal((3500L, 3), Alice());
			Assert.Empty(Engine.Errors);
		}
		finally { TournamentLobbyTests.ResetServer(); }
	}

	// The Omaha jackpots show for the other limit; the Maximizer's settings are kept for the next visit.
	[Fact]
	public void OmahaJackpotsAndMaximizerSettings()
	{
		OpenJackpots();
		var jackpots = Jackpots;
		jackpots.optionLimitType.value = 1;
		jackpots.OnChangeLimitTypeOption();
		Assert.Equal(new[] { "$2 up to $2,000" }, Lobby.jackpotsView.GetComponentsInChildren<JackpotBodyRowController>().Select(r => r.buyInDisplayText.text + " " + r.titleUpTo.text));

		jackpots.optionGameFormat.value = 1;
		jackpots.optionMaxBuyIn.value = 2;
		jackpots.OnClickMaximierTourneyBucks();
		jackpots.OnClickMaximizerButton();
		Assert.Equal(Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["TurnOff"]), jackpots.maximizerTurnOnOffButtonText.GetComponent<TMP_Text>().text);
		Assert.False(jackpots.optionMaxBuyIn.interactable);

		Lobby.OnClickMyTournaments();
		jackpots.optionGameFormat.value = 0;
		jackpots.optionMaxBuyIn.value = 0;
		Lobby.OnClickJackpots();
		Assert.Equal((1, 2), (jackpots.optionGameFormat.value, jackpots.optionMaxBuyIn.value));
		Assert.True(jackpots.maximizerTourneyBucksOnPanel.gameObject.activeSelf);
	}

	// A jackpot announced while the list is open takes its place by buy-in at the next poll; the rows after it move down.
	[Fact]
	public void NewJackpotTakesItsPlaceAtThePoll()
	{
		TournamentLobbyTests.ResetServer();
		try
		{
			OpenJackpots();
			var added = ServerState.Load(System.IO.Path.Combine(System.AppContext.BaseDirectory, "server-data.json")).Tournaments.First(t => t.GameNumber == 4001);
			added.Game["gameNumber"] = 4004;
			added.Game["buyInMethods"]["buyIn"] = 300;
			added.Game["maxLotteryPrize"] = 500000;
			lock (ServerHost.State.Sync) ServerHost.State.Tournaments.Add(added);
			Client.RunUntil(() => Rows().Length == 3, "the new jackpot");
			Assert.Equal(new[] { "$1 up to $1,000", "$3 up to $5,000", "$5 up to $10,000" }, Rows());
		}
		finally { TournamentLobbyTests.ResetServer(); }
	}
}
