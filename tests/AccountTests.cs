using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

[Collection("client")]
public class AccountTests
{
	readonly ITestOutputHelper output;
	public AccountTests(ITestOutputHelper output) { this.output = output; }

	static GameObject Canvas => Client.Canvas;
	static LobbyController Lobby => Client.Lobby;
	static ServerState State => ServerHost.State;

	void Dump()
	{
		foreach (var e in Engine.Errors) output.WriteLine(e.ToString());
	}

	// A version published while the app runs gives the update notice 101; the balance is fetched again.
	[Fact]
	public void SessionKeepsBalanceAndNoticesNewVersion()
	{
		Client.LogIn();
		lock (State.Sync) { State.Accounts["alice"].Cash = 123400; State.Skin["version"] = "1.0.1"; }
		try
		{
			Engine.TimeScale = 1000; // the 5- and 10-minute timers in a second
			Client.RunUntil(() => Global.global.cashAmount == 123400, "balance refresh");
			Client.RunUntil(() => CommonUiPopup.popup.isOpened, "update popup");
			Assert.Contains("v1.0.1", CommonUiPopup.popup.bodyText.text);
		}
		finally
		{
			lock (State.Sync) { State.Skin["version"] = "1.0.0"; State.Accounts["alice"].Cash = 100000; }
		}
		Dump();
	}

	// A ban that the server pushes (PlayerRestrictions) hides the poker categories of the home view and the side menu.
	[Fact]
	public void PushedRestrictionHidesPoker()
	{
		Client.LogIn();
		var intro = Lobby.introView.GetComponent<IntroViewController>();
		Assert.True(intro.categoryItemTransformDic["Holdem"].gameObject.activeSelf);
		Account alice;
		lock (State.Sync)
		{
			alice = State.Accounts["alice"];
			alice.PlayRestriction["games"] = new JsonObject { ["Poker"] = new JsonObject { ["duration"] = "P7D", ["dateTime"] = ServerState.Time(System.DateTime.UtcNow) } };
		}
		try
		{
			State.Push("alice", "PlayerRestrictions", new JsonObject { ["enabled"] = SocketHub.EnabledRestrictions(alice) }).Wait();
			Client.RunUntil(() => !intro.categoryItemTransformDic["Holdem"].gameObject.activeSelf, "Hold'em hidden");
			Assert.False(intro.categoryItemTransformDic["Tourney"].gameObject.activeSelf);
			Assert.True(intro.categoryItemTransformDic["Casino"].gameObject.activeSelf);
			var side = Canvas.transform.Find("SideNavigation").GetComponent<SideNaviController>();
			side.openSideNavigation();
			Engine.RunFor(0.2);
			var rows = side.contents.GetComponentsInChildren<SideNaviMainMenuController>(true);
			Assert.False(rows.Single(r => r.menuType == "Poker Games").gameObject.activeSelf);
			Assert.True(rows.Single(r => r.menuType == "Settings").gameObject.activeSelf);
		}
		finally
		{
			lock (State.Sync) alice.PlayRestriction.Remove("games");
		}
		Dump();
	}

	// The messages come with the login (footer badge), show in the inbox, and a tapped one is read on the server.
	[Fact]
	public void MessagesFetchedOnLoginAndRead()
	{
		Client.LogIn();
		var badge = Lobby.footerView.GetComponent<FooterController>().inbox.GetComponent<FooterButtonController>();
		Client.RunUntil(() => badge.newMessageCntText.text == "3", "unread count");
		Assert.True(badge.newMessage.gameObject.activeSelf);
		var held = Global.global.globalMessageCenterData;
		badge.OnClickInbox();
		var center = Lobby.messageCenterView.GetComponent<MessageCenterController>();
		// The rows as the inbox's own fetch answered (an answer after the tap's would show the count before the read).
		Client.RunUntil(() => Global.global.globalMessageCenterData != held && center.contents.childCount == 3, "three rows");
		var first = center.contents.GetChild(0);
		Assert.Equal("Your ticket", first.Find("title").GetComponent<TextMeshProUGUI>().text);
		first.GetComponent<Button>().onClick.Invoke();
		Client.RunUntil(() => badge.newMessageCntText.text == "2", "two unread");
		lock (State.Sync) Assert.Contains(3, State.Accounts["alice"].ReadMessages);
		Assert.False(center.contents.GetChild(0).Find("newIcon").gameObject.activeSelf);
		// A new message: the server's notice makes the client fetch what is newer than the newest it holds.
		lock (State.Sync) State.ClientMessages.Add(new JsonObject { ["number"] = 4, ["title"] = "Bonus", ["content"] = "A bonus.", ["dateTime"] = "2024-01-07T00:00:00Z" });
		try
		{
			State.Push("alice", "NotifyClientMessage", new JsonObject()).Wait();
			Client.RunUntil(() => badge.newMessageCntText.text == "3" && center.contents.childCount == 4, "the new message");
			Assert.Equal("Bonus", center.contents.GetChild(0).Find("title").GetComponent<TextMeshProUGUI>().text);
		}
		finally
		{
			lock (State.Sync) { State.ClientMessages.RemoveAt(3); State.Accounts["alice"].ReadMessages.Clear(); }
		}
		Dump();
	}

	// "Log out" in the side menu: the server's session ends, the tokens are cleared and the login view shows.
	[Fact]
	public void LogOut()
	{
		Client.LogIn();
		string token = Global.global.internalToken;
		var side = Canvas.transform.Find("SideNavigation").GetComponent<SideNaviController>();
		side.openSideNavigation();
		Engine.RunFor(0.1);
		var logOut = side.LogOutContent.GetComponentInChildren<SideNaviMainMenuController>();
		logOut.logOutPanel.onClick.Invoke();
		Client.RunUntil(() => Global.global.currentIntroView == LobbyMenu.Login, "login view");
		Assert.Null(Global.global.internalToken);
		Assert.Null(Global.global.sessionToken);
		Assert.True(Canvas.GetComponent<LoginButton>().loginPanel.gameObject.activeInHierarchy);
		Assert.False(Lobby.introView.gameObject.activeSelf);
		lock (State.Sync) Assert.Null(State.ByInternalToken(token));
		Dump();
	}

	static SettingController OpenSettings()
	{
		Lobby.OnClickSettings();
		var settings = Canvas.transform.Find("Settings").GetComponent<SettingController>();
		Engine.RunFor(0.2);
		return settings;
	}

	// A language row saves the language to the profile, and the lobby's texts are read again in it.
	[Fact]
	public void LanguageChangeRelabelsTheLobby()
	{
		Client.LogIn();
		var settings = OpenSettings();
		Assert.Equal("Options", settings.settingsHeader.text);
		settings.OnClickPlayingExperienceSetting();
		settings.OnClickLanguageSetting();
		var rows = settings.languageContents.GetComponentsInChildren<LanguageSettingController>();
		Client.RunUntil(() => rows[0].checkButtonImg.gameObject.activeSelf, "English checked");
		var spanish = rows.Single(r => r.languageType == "spa");
		Assert.Equal("Español", spanish.title.text);
		spanish.languageSettingPanel.onClick.Invoke();
		Client.RunUntil(() => settings.settingsHeader.text == "Opciones", "Spanish texts");
		lock (State.Sync) Assert.Equal("spa", State.Accounts["alice"].Language);
		Assert.True(spanish.checkButtonImg.gameObject.activeSelf);
		Assert.False(rows[0].checkButtonImg.gameObject.activeSelf);
		Assert.Equal("Idioma", settings.language.GetComponentInChildren<TextMeshProUGUI>().text);
		lock (State.Sync) State.Accounts["alice"].Language = "eng";
		Dump();
	}

	// A sound's volume and set, the master volume and an all-in option, applied: saved in the preference and
	// applied to the sounds.
	[Fact]
	public void SoundAndAllInOptionsSavedAndApplied()
	{
		Client.LogIn();
		var settings = OpenSettings();
		settings.OnClickPlayingExperienceSetting();
		settings.OnClickSoundsSetting();
		var sounds = settings.soundsSetting.GetComponent<SoundController>();
		Engine.RunFor(0.1);
		var fold = sounds.generalSoundsContainer.GetComponentsInChildren<SoundPrefabController>().Single(r => r.audioClipName == "fold");
		fold.slider.value = 40;
		fold.onSliderValueChanged();
		fold.dropdown.value = 1;
		fold.onDropdownValueChanged();
		sounds.masterVolumeSlider.value = 50;
		sounds.OnMasterVolumeChanged();
		sounds.OnApplyBtnClicked();
		JsonNode saved() { lock (State.Sync) return State.Accounts["alice"].Preference?.DeepClone(); }
		float Volume(string clip) => lib_sound.sound.clips[clip].audioSource.volume;
		try
		{
			Client.RunUntil(() => (int?)saved()?["sounds"]?["sound-list-v2"]?["fold"]?["volume"] == 40, "saved volume");
			Assert.Equal("Outer Space", (string)saved()["sounds"]["sound-list-v2"]["fold"]["target"]);
			Assert.Equal(50, (double)saved()["sounds"]["master-volume"]);
			Client.RunUntil(() => Volume("FoldingCard") < 1 && Format.ToInt(Global.global.preference["sounds"]["master-volume"]) == 50, "sounds applied, preference read again");
			Assert.Equal(0.2f, Volume("FoldingCard"), 3);

			settings.OnClickSoundsSettingBackButton();
			settings.OnClickPlayingExperienceBackButton();
			settings.OnClickPlayingToolsSetting();
			settings.OnClickAllinOptionsSetting();
			Engine.RunFor(0.1);
			var allIn = settings.AllinOptions.GetComponent<AllInOptionsController>();
			Assert.Equal((false, true, true), (allIn.alwaysRunitTwice.isOn, allIn.neverRunitTwice.isOn, allIn.alwaysAskMe.isOn));
			// Taps: each choice is one of its group.
			allIn.alwaysRunitTwice.isOn = !allIn.alwaysRunitTwice.isOn;
			allIn.neverPlayItSafe.isOn = !allIn.neverPlayItSafe.isOn;
			Assert.Equal((false, false), (allIn.neverRunitTwice.isOn, allIn.alwaysAskMe.isOn));
			allIn.OnClickApplyBtn();
			Assert.Equal(0.5f, Volume("AllInAnimation"), 3);
			Client.RunUntil(() => (string)saved()["runItTwiceV2"]["cash"] == "always", "saved run it twice");
			Assert.Equal("never", (string)saved()["playItSafe"]["suggestion"]);
			// Each save applies the sounds again: the master volume scales every sound once, not once per save.
			Engine.RunFor(0.3);
			Assert.Equal(0.2f, Volume("FoldingCard"), 3);
			Assert.Equal(0.5f, Volume("AllInAnimation"), 3);
		}
		finally
		{
			lock (State.Sync) State.Accounts["alice"].Preference = null;
		}
		Dump();
	}

	static SettingController OpenResponsibleGaming(string panel)
	{
		var settings = OpenSettings();
		settings.OnClickResponsibleGaming("responsibleGaming");
		settings.OnClickResponsibleGaming(panel);
		Engine.RunFor(0.3);
		return settings;
	}

	static JsonNode Restrictions()
	{
		lock (State.Sync) return State.Accounts["alice"].PlayRestriction.DeepClone();
	}

	// A temporary ban of poker, typed in days (a first count cancelled and typed again) and confirmed with the
	// confirm word: saved, shown back with its time remaining, and the poker categories hidden.
	[Fact]
	public void TemporaryBan()
	{
		Client.LogIn();
		var panel = OpenResponsibleGaming("banGames").banGamesPanel.GetComponent<BanGamesController>();
		var poker = panel.banGamesItems["Poker"].GetComponent<BanGamesItemController>();
		try
		{
			var popup = panel.confirmPopupPanel.GetComponent<BanGamesConfirmPopupController>();
			poker.temporaryBanDayInput.text = "3"; // a count asked for, then cancelled and typed again
			poker.OnValueChangedTemporaryBanDayInput();
			poker.OnClickTemporaryBan();
			Engine.RunFor(0.1);
			popup.OnClickCancelBtn();
			poker.temporaryBanDayInput.text = "7";
			poker.OnValueChangedTemporaryBanDayInput();
			Assert.True(poker.okBtn.interactable);
			poker.OnClickTemporaryBan();
			Assert.True(popup.banGamesConfirmPopupPanel.gameObject.activeSelf);
			Engine.RunFor(0.1);
			popup.confirmWordInput.text = "restrict";
			popup.OnValueChangedConfirmWordInput();
			popup.OnClickActionBtn();
			Client.RunUntil(() => poker.timeRemainingDaysValue.text == "7", "time remaining");
			Assert.Equal("P7D", (string)Restrictions()["games"]["Poker"]["duration"]);
			Assert.False(poker.temporaryBanDayInput.interactable);
			var intro = Lobby.introView.GetComponent<IntroViewController>();
			Client.RunUntil(() => !intro.categoryItemTransformDic["Holdem"].gameObject.activeSelf, "poker hidden");
		}
		finally
		{
			lock (State.Sync) State.Accounts["alice"].PlayRestriction = new JsonObject();
		}
		Dump();
	}

	// A daily loss limit and a cash stake limit typed in dollars: saved in cents, shown back with the amount still
	// available; then the loss limit and the stake limit raised.
	[Fact]
	public void LossAndStakeLimits()
	{
		List<(System.DateTime, long)> spent;
		lock (State.Sync) { spent = State.Accounts["alice"].Debits.ToList(); State.Accounts["alice"].Debits.Clear(); } // nothing spent yet today
		Client.LogIn();
		var panel = OpenResponsibleGaming("gameRestrictions").gameRestrictionPanel.GetComponent<GameRestrictionsController>();
		var daily = panel.gameRestrictionsItems["P1D"].GetComponent<GameRestrictionItemController>();
		var cash = panel.stakeRestrictionsItems["Cash"].GetComponent<StakeRestrictionItemController>();
		try
		{
			daily.restrictionInput.text = "100";
			daily.OnValueChangedRestrictionInput();
			Assert.True(daily.okBtn.interactable);
			daily.onClickRGGameRestrictions("add");
			Client.RunUntil(() => daily.balanceValue.text == "$100", "available amount");
			Assert.Equal(10000, (long)Restrictions()["debits"]["P1D"]["max"]["value"]);
			Assert.Equal("100", daily.restrictionInput.text);
			Assert.True(daily.editBtn.gameObject.activeSelf);

			cash.restrictionInput.text = "5";
			cash.OnValueChangedRestrictionInput();
			cash.onClickRGGameRestrictions("add");
			Client.RunUntil(() => Restrictions()["stakes"]?["Cash"] != null, "stake limit saved");
			Assert.Equal(500, (long)Restrictions()["stakes"]["Cash"]["maxStake"]["value"]);
			Assert.Equal(10000, (long)Restrictions()["debits"]["P1D"]["max"]["value"]);
			Client.RunUntil(() => cash.editBtn.gameObject.activeSelf, "stake limit shown");
			Assert.Equal("5", cash.restrictionInput.text);

			daily.restrictionInput.text = "150";
			daily.OnValueChangedRestrictionInput();
			Assert.True(daily.editBtn.interactable);
			daily.onClickRGGameRestrictions("edit");
			Client.RunUntil(() => (long)Restrictions()["debits"]["P1D"]["max"]["value"] == 15000, "raised limit saved");
			Client.RunUntil(() => daily.balanceValue.text == "$150", "raised limit shown");
			Assert.Equal("150", daily.restrictionInput.text);

			cash.restrictionInput.text = "8";
			cash.OnValueChangedRestrictionInput();
			Assert.True(cash.editBtn.interactable);
			cash.onClickRGGameRestrictions("edit");
			Client.RunUntil(() => (long)Restrictions()["stakes"]["Cash"]["maxStake"]["value"] == 800, "raised stake limit saved");
		}
		finally
		{
			lock (State.Sync) { State.Accounts["alice"].PlayRestriction = new JsonObject(); State.Accounts["alice"].Debits.AddRange(spent); }
		}
		Dump();
	}

	// A game category switched off and applied: saved in the preference and hidden on the home view.
	[Fact]
	public void DisableGameCategory()
	{
		Client.LogIn();
		var panel = OpenResponsibleGaming("disableGames").disableGamesPanel.GetComponent<DisableGamesController>();
		var holdem = panel.gameListBox.GetComponentsInChildren<DisableGameItemController>().Single(r => r.game == "holdemCashGames");
		Assert.Equal("Holdem Cash Game", holdem.gameTitleLabel.text);
		holdem.toggleBtn.isOn = true;
		holdem.OnValueChaned();
		Assert.True(panel.applyBtn.enabled);
		panel.OnClickApplyButton();
		JsonNode saved() { lock (State.Sync) return State.Accounts["alice"].Preference?.DeepClone(); }
		try
		{
			Client.RunUntil(() => (bool?)saved()?["disableGames"]?["holdemCashGames"] == true, "saved");
			var intro = Lobby.introView.GetComponent<IntroViewController>();
			Client.RunUntil(() => !intro.categoryItemTransformDic["Holdem"].gameObject.activeSelf, "Hold'em hidden");
			Assert.True(intro.categoryItemTransformDic["OmahaStud"].gameObject.activeSelf);
			Assert.False(panel.applyBtn.enabled);
		}
		finally
		{
			lock (State.Sync) State.Accounts["alice"].Preference = null;
		}
		Dump();
	}

	// Disabling the account, confirmed by the word and a reason: the server closes it and signs the player out.
	[Fact]
	public void DisableAccount()
	{
		Client.LogIn();
		var panel = OpenResponsibleGaming("disableAccount").disableAccountPanel.GetComponent<DisableAccountController>();
		try
		{
			panel.daInput.text = "disable";
			panel.OnValueChangedTemporaryBanDayInput();
			Assert.True(panel.disableBtn.enabled);
			panel.OnClickDisableBtn();
			var popup = panel.disableAccountPopupPanel.GetComponent<DisableAccountPopupController>();
			Assert.True(popup.disableAccountConfirmPopupPanel.gameObject.activeSelf);
			Engine.RunFor(0.1);
			popup.reasonMsgInput.text = "Taking a break";
			popup.OnValueChangedReasonMsgInput();
			popup.OnClickSendBtn();
			Client.RunUntil(() => Global.global.internalToken == null && CommonUiPopup.popup.isOpened, "signed out");
			lock (State.Sync)
			{
				Assert.True(State.Accounts["alice"].Disabled);
				Assert.Equal("Taking a break", (string)State.Accounts["alice"].PlayRestriction["accountClosure"]["reason"]);
			}
			CommonUiPopup.popup.OnClickOneButton();
			Assert.Equal(LobbyMenu.Login, Global.global.currentIntroView);
			Assert.False(Canvas.transform.Find("Settings").gameObject.activeSelf);
		}
		finally
		{
			lock (State.Sync) { State.Accounts["alice"].Disabled = false; State.Accounts["alice"].PlayRestriction = new JsonObject(); }
		}
		Dump();
	}

	// Auto buy-in at the table minimum and auto top-up to 30 big blinds, switched on and applied: saved in the
	// preference, and sent to the game server on entering a cash table.
	[Fact]
	public void AutoBuyInAndTopUpSavedAndSent()
	{
		Client.LogIn();
		var settings = OpenSettings();
		settings.OnClickPlayingToolsSetting();
		settings.OnClickBuyInAndTopUp();
		Engine.RunFor(0.1);
		var panel = settings.buyInAndTopUp.GetComponent<BuyInAndTopUpController>();
		Assert.True(panel.buyInDim.gameObject.activeSelf);
		panel.buyInTopUp["isAutoBuyIn"].isOn = true;
		panel.buyInTopUp["BuyInNLPL"].isOn = true;
		panel.buyInTopUp["isAutoTopUp"].isOn = true;
		panel.buyInTopUp["TopUpNLPL"].isOn = true;
		panel.buyInTopUp["TopUpBigBlinds"].isOn = true;
		Assert.False(panel.buyInTopUp["TopUpMin"].isOn); // one amount of three
		panel.topUpInputNLPL.text = "30";
		Assert.False(panel.buyInDim.gameObject.activeSelf);
		Assert.True(panel.applyBtn.enabled);
		panel.OnClickApplyButton();
		JsonNode saved() { lock (State.Sync) return State.Accounts["alice"].Preference?["buyInTopUp"]?.DeepClone(); }
		try
		{
			Client.RunUntil(() => (bool?)saved()?["isAutoTopUp"] == true, "saved");
			Assert.True((bool)saved()["isAutoBuyIn"]);
			Assert.True((bool)saved()["buyIn"]["isNLPL"]);
			Assert.Equal("Min", (string)saved()["buyIn"]["NLPLType"]);
			Assert.True((bool)saved()["topUp"]["isNLPL"]);
			Assert.Equal("BigBlinds", (string)saved()["topUp"]["NLPLType"]);
			Assert.Equal("30", saved()["topUp"]["NLPLBlinds"].ToString());
			Client.RunUntil(() => !panel.applyBtn.enabled, "apply done");

			// Entering a cash table, the client tells the game server its auto top-up.
			int before;
			lock (State.Sync) before = State.Received.Count;
			TableTests.OpenTable(1003, 1);
			JsonNode sent() { lock (State.Sync) return State.Received.Skip(before).LastOrDefault(r => r.AccountId == "alice" && (string)r.Packet["header"]["type"] == "UpdatePreference").Packet?.DeepClone(); }
			Client.RunUntil(() => sent()?["payload"]?["preference"]?["autoTopUp"] != null, "UpdatePreference sent");
			var autoTopUp = sent()["payload"]["preference"]["autoTopUp"];
			Assert.True((bool)autoTopUp["enable"]);
			Assert.Equal(30, (int)autoTopUp["otherLimit"]["onMultiplier"]);
		}
		finally
		{
			lock (State.Sync) State.Accounts["alice"].Preference = null;
		}
		Dump();
	}

	// The ban view shows a ban that ran out as none (open to a new one) and the rows after it still show theirs.
	[Fact]
	public void EndedBanShowsAsNone()
	{
		lock (State.Sync)
			State.Accounts["alice"].PlayRestriction = new JsonObject { ["games"] = new JsonObject {
				["Poker"] = new JsonObject { ["duration"] = "P1D", ["dateTime"] = "2024-01-01T00:00:00Z" },
				["Sports"] = new JsonObject { ["duration"] = "Inf", ["dateTime"] = "2024-01-01T00:00:00Z" } } };
		try
		{
			Client.LogIn();
			var panel = OpenResponsibleGaming("banGames").banGamesPanel.GetComponent<BanGamesController>();
			var poker = panel.banGamesItems["Poker"].GetComponent<BanGamesItemController>();
			var sports = panel.banGamesItems["Sports"].GetComponent<BanGamesItemController>();
			Client.RunUntil(() => !sports.permanentBanBtnTransform.gameObject.activeSelf, "Sports shown banned");
			Assert.True(sports.bannedLabel.gameObject.activeSelf);
			Assert.True(poker.temporaryBanDayInput.interactable);
			Assert.Equal("", poker.temporaryBanDayInput.text);
			Assert.True(poker.permanentBanBtnTransform.gameObject.activeSelf);
		}
		finally
		{
			lock (State.Sync) State.Accounts["alice"].PlayRestriction = new JsonObject();
		}
		Dump();
	}

	// An error at a table (here the server's redirection) is reported to the server, with the table's numbers.
	[Fact]
	public void TableErrorReportedToTheServer()
	{
		int before;
		lock (State.Sync) before = State.ClientReports.Count;
		TableTests.OpenTable(1004, 1);
		Client.RunUntil(() => Kpoker.kpoker.channelList.Count == 1 && Format.ToInt(Kpoker.kpoker.channelList[0]["connectChannel"]) >= 0, "the table");
		int connectChannel = Format.ToInt(Kpoker.kpoker.channelList[0]["connectChannel"]); // the server's channel of the table
		State.Push("alice", "Redirection", new JsonObject { ["reason"] = "Moved" }, connectChannel).Wait();
		JsonObject report() { lock (State.Sync) return State.ClientReports.Skip(before).LastOrDefault(r => (string)r["accountId"] == "alice"); }
		Client.RunUntil(() => report() != null, "the report");
		lock (State.Sync)
		{
			var r = report();
			Assert.Equal(-118, (int)r["errorCode"]);
			Assert.Equal("Cash", (string)r["playType"]);
			Assert.StartsWith("1004:T1", (string)r["uniqueId"]);
			Assert.Equal("alice", (string)r["playerId"]);
		}
		Dump();
	}
}
