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

	/// Alice takes the first empty seat of the open table with $50 (the seat's tap, the buy-in popup).
	static int SitDown(CashTable table)
	{
		int seat;
		lock (ServerHost.State.Sync)
			seat = Array.FindIndex(table.Seats, x => x == null);
		Input.Tap(Box(seat).transform.position);
		var buyIn = Kpoker.kpoker.gView[0].GetComponentInChildren<CommonUiBuyInPopup>();
		Client.RunUntil(() => buyIn.isCompletelyOpened, "the buy-in popup");
		buyIn.buyInAmountValueInput.text = "50";
		buyIn.OnClickedBuyInBtn();
		Client.RunUntil(() => Model().mySeat == seat && !buyIn.isCompletelyOpened, "seated");
		return seat;
	}

	// G10: a tap on another player's seat opens the notes; a marker chosen is saved on the server and shown on the
	// seat, and the next tap on the seat opens the notes with that marker on.
	[Fact]
	public void PlayerNoteSavedAndShown()
	{
		OpenTable(1008, 1);
		var table = ServerTable(1008, 1);
		Client.RunUntil(() => SeatsShowServer(table), "the server's seats");
		int mine = SitDown(table);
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

	// G10: a tap on my own seat opens the avatar wheel; the face chosen is my seat's avatar, saved in the profile and
	// told to the table.
	[Fact]
	public void AvatarChanged()
	{
		OpenTable(1005, 1);
		var table = ServerTable(1005, 1);
		Client.RunUntil(() => SeatsShowServer(table), "the server's seats");
		int mine = SitDown(table);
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
}
