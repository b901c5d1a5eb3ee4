using System.Linq;
using UnityEngine;
using Xunit;

// The tournament and Sit & Go lists of the lobby, their chips and filter panels, logged in as alice.
[Collection("client")]
public class TournamentListTests
{
	static LobbyController Lobby => GameObject.Find("LobbyCanvas").GetComponent<LobbyController>();
	static Transform View => Lobby.tournamentGamesView;

	static string[] Rows()
	{
		Engine.Frame(); // the rows taken away go at the end of the frame
		return View.GetComponentsInChildren<TournamentBodyRowController>().Select(r => r.title.text + " " + r.players.text + " " + r.buyin.text).ToArray();
	}

	static void Chip(string name) => View.GetComponentsInChildren<CategoryButtonController>(true).First(c => c.name == name).OnClickButton();

	// Scheduled: the state and stakes chips pick the rows; the filter panel (speed) narrows them further.
	[Fact]
	public void TournamentListByChipsAndFilter()
	{
		Client.LogIn();
		Lobby.OnClickTournamentGames();
		Lobby.OnClickTournamentCategory("All");
		Client.RunUntil(() => Rows().Length > 0, "the rows");
		Assert.Equal(new[] { "Late Night Deepstack 13 $5+$0.50" }, Rows()); // late registration, high stakes, as the lobby starts
		Chip("stateRegistering");
		Assert.Equal(new[] { "$10 Bounty Hunter 10 $10+$1" }, Rows());
		Chip("stakesmedium");
		Assert.Equal(new[] { "Private Club Cup 3 $2+$0.20" }, Rows());
		Chip("stakesmicro");
		Assert.Equal(new[] { "Roundup Freeroll 8 $0", "Sunday Freeroll 5 $0" }, Rows());

		Chip("stakeshigh");
		var filter = Lobby.transform.Find("TournamentFilter").GetComponent<TournamentFilterController>();
		filter.openTournamentFilter();
		filter.searchSpeedDic["Normal"].isOn = false;
		filter.OnClickFilterButton();
		Assert.Empty(Rows());
		Assert.Empty(Engine.Errors);
	}

	// Sit & Go: the list holds the Sit & Go games (and, for alice's next-phase account, the zone ones: the Blitz
	// satellite) but not the jackpots; the filter panel's speed narrows it; a row opens its lobby.
	[Fact]
	public void SitAndGoListFilterAndRow()
	{
		Client.LogIn();
		Lobby.OnClickSngGames();
		Lobby.OnClickTournamentCategory("All");
		Client.RunUntil(() => Rows().Length > 0, "the rows");
		Assert.Equal(new[] { "Blitz Satellite $5 2 $4.50+$0.50", "$5 Sit & Go 6-Max 3 / 6 $4.50+$0.50" }, Rows());
		Chip("stakesplay");
		Assert.Equal(new[] { "Heads-Up Play Money 0 / 2 10" }, Rows());

		Chip("stakeshigh");
		var filter = Lobby.transform.Find("TournamentFilter").GetComponent<TournamentFilterController>();
		filter.openTournamentFilter(); // opens the Sit & Go panel for this list
		var sng = Lobby.transform.Find("SngFilter").GetComponent<SngFilterController>();
		Assert.True(sng.gameObject.activeSelf);
		sng.searchSpeedDic["Turbo"].isOn = false;
		sng.onClickFilterButton();
		Assert.Empty(Rows());
		sng.openSngFilter();
		sng.searchSpeedDic["Turbo"].isOn = true;
		sng.onClickFilterButton();

		View.GetComponentsInChildren<TournamentBodyRowController>().First(r => r.title.text == "$5 Sit & Go 6-Max").OnClickRow();
		Client.RunUntil(() => Global.global.currentIntroView == LobbyMenu.BigLobby && Lobby.bigLobbyView.GetComponent<LobbyperController>().titleTransform.text == "$5 Sit & Go 6-Max", "the Sit & Go's lobby");
		Assert.Empty(Engine.Errors);
	}
}
