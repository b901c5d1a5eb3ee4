using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using static TableTests;

[Collection("client")]
public class TableExtrasTests
{
	static CommonUiPlayerNote Note() => Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiPlayerNote>();

	// A tap on another player's seat opens the notes; a marker chosen is saved on the server and shown on the
	// seat, and the next tap on the seat opens the notes with that marker on.
	[Fact]
	public void PlayerNoteSavedAndShown()
	{
		var table = SitDown(1006, 1, out int mine, 30);
		Client.RunUntil(() => Model().isGetCard, "dealt in", 40); // notes are for the players of my hand
		int seat;
		string id;
		lock (ServerHost.State.Sync)
		{
			seat = Array.FindIndex(table.Seats, x => x != null && x.No != mine);
			id = table.Seats[seat].Id;
		}
		Input.Tap(Box(seat).transform.position);
		Client.RunUntil(() => Note().playerNotePopUp, "the notes");
		Note().Up.isOn = true;
		Note().playerNoteColor(seat); // the toggle's onValueChanged
		Client.RunUntil(() => { lock (ServerHost.State.Sync) return (string)ServerHost.State.FindAccount("alice").PlayerNotes[id]?["styles"] == "Up"; }, "the note saved");
		Client.RunUntil(() => !Note().playerNotePopUp, "the notes closed");
		Assert.True(Box(seat).infoBoxDecoration.gameObject.activeSelf);
		Assert.Equal(new Color(151f / 255f, 1f, 68f / 255f), Box(seat).infoBoxDecoration.GetComponent<SpriteRenderer>().color);
		Note().Up.isOn = false;
		Input.Tap(Box(seat).transform.position);
		Client.RunUntil(() => Note().playerNotePopUp, "the notes");
		Assert.True(Note().Up.isOn, "the saved marker on");
	}

	// A tap on my own seat opens the avatar wheel; the face chosen is my seat's avatar, saved in the profile and
	// told to the table.
	[Fact]
	public void AvatarChanged()
	{
		var table = SitDown(1005, 1, out int mine, 30);
		Client.RunUntil(() => Seats().player[mine].GetComponent<PlayerArea>().model_isSeat, "my seat shown");
		var wheel = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiAvatarWheelPopup>();
		Input.Tap(Box(mine).transform.position);
		Client.RunUntil(() => !wheel.getHidden(), "the avatar wheel");
		wheel.changeAvatar("right");
		wheel.OnFaceClicked(4);
		wheel.OnCenterFaceClicked();
		Assert.True(wheel.getHidden());
		var area = Seats().player[mine].GetComponent<PlayerArea>();
		Client.RunUntil(() => area.avatarNumber % 10 == 4, "my new avatar shown");
		string avatar = area.avatarNumber.ToString();
		Client.RunUntil(() => { lock (ServerHost.State.Sync) return ServerHost.State.FindAccount("alice").Avatar == avatar && table.Seats[mine].Avatar == avatar; }, "the avatar saved");
	}

	// The table's settings button opens the settings over the lobby; a game play option applied is saved in the
	// preference, and going back returns to the table.
	[Fact]
	public void TableSettingsSaved()
	{
		OpenTable(1001, 2);
		Client.RunUntil(() => Model().category == "cash", "the table's game");
		TableInfoViewController.tableInfoViewController.goSettings();
		Client.RunUntil(() => Client.InScene("IntroScene") && GameObject.Find("LobbyCanvas") != null, "the lobby");
		var settings = GameObject.Find("LobbyCanvas").transform.Find("Settings").GetComponent<SettingController>();
		Client.RunUntil(() => settings.gameObject.activeSelf, "the settings");
		settings.OnClickGamePlay();
		var gamePlay = settings.gamePlay.GetComponent<GamePlayController>();
		Assert.True(gamePlay.gamePlayDic["Animations"].isOn);
		gamePlay.gamePlayDic["Animations"].isOn = false;
		gamePlay.OnClickApplyButton();
		Client.RunUntil(() => { lock (ServerHost.State.Sync) return (bool?)ServerHost.State.FindAccount("alice").Preference?["general"]?["game-options"]?["show-animations"] == false; }, "the preference saved");
		Assert.False(Format.ToBool(Global.global.preference["general"]["game-options"]["show-animations"]));
		settings.OnClickMainSettingBackBtn();
		Client.RunUntil(() => Client.InScene("GameScene") && Model().gameNumber == 1001 && Model().tableNumber == 2, "back at the table");
	}

	// The table's lobby button goes back to the lobby's list of the table's game.
	[Fact]
	public void BackToLobby()
	{
		OpenTable(1005, 1);
		Client.RunUntil(() => Model().category == "cash", "the table's game");
		TableInfoViewController.tableInfoViewController.goLobby();
		Client.RunUntil(() => Client.InScene("IntroScene") && Global.global.currentIntroView == LobbyMenu.OmahaGames, "the Omaha lobby");
		Assert.Equal("Omaha", Global.global.seletedGameType);
	}
}
