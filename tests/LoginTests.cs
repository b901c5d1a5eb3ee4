/*
 * Runs the client's login flow against the in-process server and checks both sides: the client's
 * Global state and views, and the server's accounts and sessions. Each test starts the client,
 * types or saves credentials, and then runs frames until a view or popup appears. Server state is
 * changed under ServerHost.State.Sync, and pushed messages are awaited with Wait before the popup
 * they cause is looked for. Tests that change shared server state, such as down time, put it back
 * in a finally block so the other tests in the "client" collection see a normal server.
 */
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;

// Logging in from the login view of IntroScene, against the server stand-in.
[Collection("client")]
public class LoginTests
{
	/// <summary>
	/// This is looked up on every use, and GameObject.Find returns only active objects, so it gives
	/// null if the lobby canvas is inactive, and the GetComponent call then throws.
	/// </summary>
	static LobbyController Lobby => GameObject.Find("LobbyCanvas").GetComponent<LobbyController>();

	static string Lang(string key) => Format.ToString(Global.global.langCommonMessage[key]);

	// Types the id and password into the login view and taps "Log in".
	static void LogIn(string id, string password)
	{
		var login = Lobby.GetComponent<LoginButton>();
		login.inputId.text = id;
		login.inputPassword.text = password;
		login.OnClickLogIn();
	}

	/// <summary>
	/// Both the view state held in Global and the view object's activity must agree, so a stale
	/// Global value alone does not pass.
	/// </summary>
	static bool AtHome() => Global.global.currentIntroView == LobbyMenu.Intro && Lobby.introView.gameObject.activeInHierarchy;

	static bool AtLogin() => Global.global.currentIntroView == LobbyMenu.Login && Lobby.GetComponent<LoginButton>().loginPanel.gameObject.activeInHierarchy;

	// The popup's text once it shows what is looked for (its text is laid out a moment after it opens).
	static string Popup(System.Func<string, bool> shown)
	{
		var popup = CommonUiPopup.popup;
		// The wait ends once the panel is active and its text passes the check. The assert after
		// it reports a popup that never opened.
		Engine.RunUntil(() => popup.popupPanel.gameObject.activeSelf && shown(popup.bodyText.text), 5);
		Assert.True(popup.popupPanel.gameObject.activeSelf, "no popup");
		return popup.bodyText.text;
	}

	static string Popup(string expected) => Popup(text => text == expected);

	static void Terms(string account)
	{
		// The lock is held for this write, as for every other write to State in these tests.
		lock (ServerHost.State.Sync)
			ServerHost.State.Accounts[account].TermsAndConditions = new JsonObject { ["message"] = "https://example.test/terms", ["token"] = "tc-" + account };
	}

	[Fact]
	public void RightPasswordLogsInToTheLobbyHome()
	{
		Client.StartAtLogin();
		LogIn("alice", "secret1");
		Client.RunUntil(AtHome, "the lobby's home view");
		Assert.False(Lobby.GetComponent<LoginButton>().loginPanel.gameObject.activeInHierarchy);
		Assert.False(string.IsNullOrEmpty(Global.global.sessionToken));
		Assert.Equal("alice", ServerHost.State.ByInternalToken(Global.global.internalToken).Id);
		Assert.Equal("Alice", Format.ToString(Global.global.profile["name"]));
		// The remember-password and auto-login boxes left unticked: neither the password nor auto-login is saved.
		Assert.Equal(("False", false), (PlayerPrefs.GetString("isAutoLogin"), PlayerPrefs.HasKey("keyScriptPw")));
		Assert.Empty(Engine.Errors);
	}

	// A refused login shows its reason and stays at the login view: a wrong password, a suspended account, down time.
	[Fact]
	public void RefusedLoginShowsWhy()
	{
		Client.StartAtLogin();
		void Refused(string id, string password, string message)
		{
			LogIn(id, password);
			// Popup already waits for this exact text, so this assert fails only when the wait ran
			// out.
			Assert.Equal(message, Popup(message));
			CommonUiPopup.popup.OnClickOneButton();
			Assert.True(AtLogin());
			// A refused login must leave no internal token behind.
			Assert.True(string.IsNullOrEmpty(Global.global.internalToken));
		}
		Refused("alice", "secret2", Lang("WL-login-incorrect"));
		Refused("dave", "secret4", Lang("ML-account-suspended"));
		// The finally block clears down time even when the assert fails, because State outlives
		// this test.
		lock (ServerHost.State.Sync) ServerHost.State.IsDownTime = true;
		try
		{
			Refused("alice", "secret1", Lang("WL-downtime"));
		}
		finally
		{
			lock (ServerHost.State.Sync) ServerHost.State.IsDownTime = false;
		}
	}

	[Fact]
	public void SavedAutoLoginLogsInWithoutTyping()
	{
		Client.Start();
		PlayerPrefs.SetString("isAutoLogin", "True");
		PlayerPrefs.SetString("isRememberPassword", "True");
		PlayerPrefs.SetString("keyScriptId", "alice");
		PlayerPrefs.SetString("keyScriptPw", "secret1");
		Client.RunUntil(AtHome, "the lobby's home view");
		Assert.Equal("alice", ServerHost.State.ByInternalToken(Global.global.internalToken).Id);
	}

	[Fact]
	public void OneTimeCodeWrongResendRight()
	{
		Client.StartAtLogin();
		LogIn("bob", "secret2");
		var otp = CommonUiOTPPopup.popup;
		Client.RunUntil(() => otp.OTPPopupObj.activeInHierarchy, "the one-time-code popup");
		// No session token is set while the one-time code is still pending.
		Assert.True(string.IsNullOrEmpty(Global.global.sessionToken));
		var code = otp.inputValueContainer.GetComponent<TMPro.TMP_InputField>();
		code.text = "654321";
		otp.onInputValueChanged();
		Client.RunUntil(() => otp.wrongCode.gameObject.activeInHierarchy, "the wrong-code notice");
		Assert.Equal(Format.ToString(Global.global.langDesktopWebsiteView2["login"]["otp-failed"]), otp.wrongCode.GetComponent<TMPro.TMP_Text>().text);
		otp.onResendCodeClicked();
		Client.RunUntil(() => otp.resendRequested.gameObject.activeInHierarchy, "the new-code notice");
		Assert.False(otp.wrongCode.gameObject.activeInHierarchy);
		code.text = "123456";
		otp.onInputValueChanged();
		Client.RunUntil(AtHome, "the lobby's home view");
		Assert.False(otp.OTPPopupObj.activeInHierarchy);
		Assert.Equal("bob", ServerHost.State.ByInternalToken(Global.global.internalToken).Id);
	}

	[Fact]
	public void AcceptedTermsStayLoggedIn()
	{
		Terms("carol");
		Client.StartAtLogin();
		LogIn("carol", "secret3");
		Assert.Contains("terms and conditions", Popup(text => text.Contains("terms")));
		CommonUiPopup.popup.OnClickTwoButtonRight();
		// Waiting on the server's account field proves that the accept reached the server, not
		// just that the popup closed.
		Client.RunUntil(() => ServerHost.State.Accounts["carol"].TermsAndConditions == null, "the server's confirm");
		Assert.True(AtHome());
		Assert.NotNull(ServerHost.State.ByInternalToken(Global.global.internalToken));
	}

	[Fact]
	public void DeclinedTermsLogOut()
	{
		Terms("carol");
		Client.StartAtLogin();
		LogIn("carol", "secret3");
		Assert.Contains("terms and conditions", Popup(text => text.Contains("terms")));
		// The token is kept before declining, so that the server's session can still be looked up
		// after the client clears its copy.
		string token = Global.global.internalToken;
		CommonUiPopup.popup.OnClickTwoButtonLeft();
		Client.RunUntil(AtLogin, "the login view");
		Assert.Null(Global.global.internalToken);
		Assert.Null(ServerHost.State.ByInternalToken(token));
		Assert.NotNull(ServerHost.State.Accounts["carol"].TermsAndConditions);
	}

	[Fact]
	public void KickOutSignsOutToTheLoginView()
	{
		Client.StartAtLogin();
		LogIn("frank", "secret6");
		Client.RunUntil(AtHome, "the lobby's home view");
		// Wait returns once the push has been sent. The popup itself appears only as frames run
		// inside Popup.
		ServerHost.State.Push("frank", "KickOut", new JsonObject { ["reason"] = "Admin" }).Wait();
		Assert.Equal(Lang("GC-notice-adminout"), Popup(Lang("GC-notice-adminout")));
		Assert.Null(Global.global.internalToken);
		CommonUiPopup.popup.OnClickOneButton();
		Assert.True(AtLogin());
	}

	// Each server error shows its mapped message; OK goes back to the login view.
	[Fact]
	public void ServerErrorsRedirectionAndLostConnectionShowTheirPopups()
	{
		Client.StartAtLogin();
		LogIn("frank", "secret6");
		Client.RunUntil(AtHome, "the lobby's home view");
		void Expect(string message)
		{
			Assert.Equal(message, Popup(message));
			CommonUiPopup.popup.OnClickOneButton();
			Assert.True(AtLogin());
		}
		ServerHost.State.Push("frank", "Error", new JsonObject { ["reason"] = "200 Connection limit reached" }).Wait();
		Expect(Lang("ML-connection-limit"));
		ServerHost.State.Push("frank", "Error", new JsonObject { ["reason"] = "423 Account suspended" }).Wait();
		Expect(Lang("ML-account-suspended"));
		// A redirection with an empty payload expects the same message as a lost connection.
		ServerHost.State.Push("frank", "Redirection", new JsonObject()).Wait();
		Expect(Lang("WL-connection-interrupted"));
		// The sockets are aborted inside the lock, so the Where filter runs over Connections while
		// no other writer can change it.
		lock (ServerHost.State.Sync)
			foreach (var c in ServerHost.State.Connections.Where(c => c.AccountId == "frank"))
				c.Socket.Abort();
		Expect(Lang("WL-connection-interrupted"));
	}
}
