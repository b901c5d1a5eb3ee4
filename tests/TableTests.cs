using System;
using System.Linq;
using GameServer;
using TMPro;
using UnityEngine;
using Xunit;

[Collection("client")]
public class TableTests
{
	/// Logs in as alice and opens the cash table as the lobby row's tap does (BodyRowController.OnClickRow ->
	/// gameTable.gameStart with the row's data set).
	static void OpenTable(int gameNumber, int tableNumber)
	{
		Client.Start();
		Client.RunUntil(() => Client.InScene("IntroScene"), "IntroScene");
		Engine.RunFor(0.3);
		var login = GameObject.Find("LobbyCanvas").GetComponent<LoginButton>();
		login.inputId.text = "alice";
		login.inputPassword.text = "secret1";
		login.OnClickLogIn();
		Client.RunUntil(() => Global.global.currentIntroView == LobbyMenu.Intro, "the lobby");
		JSONObject row;
		lock (ServerHost.State.Sync)
			row = new JSONObject(ServerHost.State.Tables.First(t => (int?)t["gameNumber"] == gameNumber && (int?)t["tableNumber"] == tableNumber).ToJsonString());
		Global.global.selectedItem = row;
		gameTable.gtable.gameStart(row, null);
		Client.RunUntil(() => Client.InScene("GameScene"), "GameScene");
	}

	static CashTable ServerTable(int gameNumber, int tableNumber)
	{
		lock (ServerHost.State.Sync)
			return Tables.Find(ServerHost.State, gameNumber, tableNumber);
	}

	static GameView View(int channel = 0) => Kpoker.kpoker.gView[channel].GetComponent<GameView>();
	static gameModel Model(int channel = 0) => Kpoker.kpoker.gView[channel].GetComponent<gameModel>();
	static PlayView Seats(int channel = 0) => View(channel).playerView.GetComponent<PlayView>();
	static PlayerBox Box(int seat, int channel = 0) => Seats(channel).player[seat].GetComponent<PlayerArea>().playerBox.GetComponent<PlayerBox>();
	static string Text(Transform t) => t.GetComponent<TextMeshPro>().text;
	static string Dollars(long cents) => cents % 100 == 0 ? "$" + cents / 100 : "$" + (cents / 100m).ToString("0.00");

	/// Each seat as the server holds it: empty, or the player's id with the stack.
	static bool SeatsShowServer(CashTable table, int channel = 0)
	{
		lock (ServerHost.State.Sync)
			return Seats(channel).player.Length == table.Seats.Length && table.Seats.Select((x, i) => x == null
				? Box(i, channel).emptyBox.gameObject.activeSelf
				: Seats(channel).player[i].GetComponent<PlayerArea>().externalId == x.Id && Text(Box(i, channel).infoText) == Dollars(x.Chips)).All(ok => ok);
	}

	// G1: the table opens from the lobby row: the title, the blinds, the seats with their players and stacks as the
	// server holds them, and the dealer button once a hand starts.
	[Fact]
	public void OpenTableShowsTitleSeatsStacksAndBlinds()
	{
		OpenTable(1001, 1);
		var table = ServerTable(1001, 1);
		Client.RunUntil(() => SeatsShowServer(table), "the server's seats and stacks");
		var title = View().tableView.GetComponent<tableView>();
		Assert.Equal("Anaconda - No Limit", Text(title.tableNameFirst));
		Assert.StartsWith("$0.10 / $0.25 Hold'em", Text(title.tableNameSecond));
		Client.RunUntil(() => Model().dealerSeat >= 0 && Seats().dealerChip.GetComponent<SpriteRenderer>().enabled, "the dealer button");
		lock (ServerHost.State.Sync)
			Assert.NotNull(table.Seats[Model().dealerSeat]);
	}
}
