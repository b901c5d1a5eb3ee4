using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using GameServer;
using TMPro;
using UnityEngine.UI;
using Xunit;
using static TableTests;

[Collection("client")]
public class JackpotTableTests
{
	static JsonObject Rates(string first, string second, string third) => new() { ["rates"] = new JsonObject { ["1"] = first, ["2"] = second, ["3"] = third } };

	// A jackpot whose lottery offers a deal: after the roll the popup shows the deal's and
	// the no-deal payouts; its Deal button accepts, the server's players accept too, the notice shows the deal and the
	// game now pays by the deal's rates.
	[Fact]
	public void DealOfferedAcceptedAndSplit()
	{
		// The roll runs over the lotteries' multipliers (it needs more than one); the pool, three buy-ins, picks "3 / 1".
		var table = TournamentTableTests.Start(4001, 100, t => t.Details["lotteries"] = new JsonArray(new JsonObject { ["multiplier"] = "2 / 1" }, new JsonObject
		{
			["multiplier"] = "3 / 1", ["primaryPrizeOption"] = Rates("100 / 100", "0 / 100", "0 / 100"), ["secondaryPrizeOption"] = Rates("50 / 100", "30 / 100", "20 / 100")
		}, new JsonObject { ["multiplier"] = "10 / 1" }));
		var popup = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiJackpotDealMakingPopup>();
		Client.RunUntil(() => popup.isOpened && popup.jackpotDealMakingPopupPanel.gameObject.activeSelf, "the deal offer", 30);
		Assert.Equal("1st - $1.50 , 2nd - $0.90 , 3rd - $0.60", popup.dealStructureText.GetComponent<Text>().text);
		Assert.Equal("1st - $3 , 2nd - $0 , 3rd - $0", popup.noDealStructureText.GetComponent<Text>().text);
		popup.onClickDealBtn();
		var notice = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiSystemWidePopup>();
		Client.RunUntil(() => !popup.isOpened, "the deal accomplished");
		Assert.True(notice.systemWideMsgPanel.gameObject.activeSelf);
		Assert.Equal("All players accepted the deal: 1st - $1.50, 2nd - $0.90, 3rd - $0.60.", ((TextMeshProUGUI)typeof(CommonUiSystemWidePopup).GetField("popupText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(notice)).text);
		lock (ServerHost.State.Sync)
			Assert.Equal(new long[] { 150, 90, 60 }, Lobby.Prizes(table.Tour).Select(p => Lobby.Long(p["prizes"][0]["value"])));
	}

	// Busted out of a jackpot's game, the table offers to play again at the buy-in; yes registers me (paid) in the
	// jackpot the game came from, where two players wait: a new game of it starts and its table opens.
	[Fact]
	public void PlayAgainAfterBust()
	{
		long dollars;
		lock (ServerHost.State.Sync)
		{
			dollars = ServerHost.State.FindAccount("alice").TournamentDollars;
			var jackpot = Lobby.FindTournament(ServerHost.State, 4001);
			foreach (var name in new[] { "Rex", "Mia" })
				jackpot.Players.Add(new JsonObject { ["name"] = name, ["chips"] = Lobby.Long(jackpot.Details["startChip"]) });
		}
		// One and a half big blinds against a hundred times that: the blinds soon put me all in and out.
		int game = TournamentTableTests.Start(4001, 10, t => t.Game["entranceFrom"] = 4001, 3000).GameNumber;
		var popup = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiPopup>();
		TournamentTableTests.Play(() => popup.isOpened && popup.bodyText.text.Contains("Play again?"), "the offer to play again", 60);
		Assert.Equal("Better luck next time.\r\n\r\nPlay again?\r\n1TB will be charged.", popup.bodyText.text);
		popup.OnClickTwoButtonRight();
		Client.RunUntil(() => popup.isOpened && popup.bodyText.text == "A rematch is starting.", "the rematch notice");
		Client.RunUntil(() => Kpoker.kpoker.channelList.Any(c => Model(Format.ToInt(c["channel"])).gameNumber > game && Model(Format.ToInt(c["channel"])).mySeat >= 0), "the new game's table");
		lock (ServerHost.State.Sync)
		{
			var next = Lobby.FindTournament(ServerHost.State, game + 1);
			Assert.Equal(("Running", 4001), (next.State, (int)next.Game["entranceFrom"]));
			Assert.Equal(new[] { "Rex", "Mia", "alice" }, next.Players.Select(p => (string)p["account"] ?? (string)p["name"]));
			Assert.Equal(dollars - 100, ServerHost.State.FindAccount("alice").TournamentDollars); // the client pays with tournament dollars first
		}
	}
}
