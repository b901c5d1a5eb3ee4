using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The IntroScene lobby canvas. setActiveView shows one view (Global.targetIntroView becomes
/// Global.currentIntroView), sets the header and footer for it and starts it; the OnClick* entries
/// of the side menu, header, footer and lists pick what the view shows first. Lobby packets go to
/// the active view only. The canvas also holds SocketController, Login, LoginButton and
/// RestConfiguration, and its children SideNavigation, Settings, CashFilter, TournamentFilter and
/// SngFilter.
/// </summary>
public class LobbyController : MonoBehaviour {
	public Transform introView;
	public Transform cashGamesView;
	public Transform tournamentGamesView;
	public Transform jackpotsView;
	public Transform myTournamentsView;
	public Transform bigLobbyView;
	public Transform messageCenterView;
	public Transform headerView;
	public Transform footerView;

	void Start()
	{
		StartCoroutine(setFirstView());
	}

	/// <summary>
	/// A frame later, so that every view has run its Start (IntroViewController's sets up the
	/// restrictions and game preferences it is handed later) before it is hidden. Without a session,
	/// or when a scene asked for Login, the login view shows. Back from the game scene with a session,
	/// nothing shows until the server's welcome (ConnectedServer) opens targetIntroView.
	/// </summary>
	IEnumerator setFirstView()
	{
		yield return null;
		if (Global.global.targetIntroView == LobbyMenu.Login || string.IsNullOrEmpty(Global.global.internalToken))
		{
			setActiveView(LobbyMenu.Login);
		}
		else
		{
			hideViews();
			headerView.gameObject.SetActive(false);
			footerView.gameObject.SetActive(false);
			Global.global.currentIntroView = LobbyMenu.None;
		}
	}

	/// <summary>
	/// Broadcast by SocketController on the server's welcome, after a login or a reconnection. Only
	/// the first welcome after the login view (or after arriving from the game scene) changes the
	/// view: to targetIntroView, or home when that is Login.
	/// </summary>
	void ConnectedServer()
	{
		if (Global.global.currentIntroView != LobbyMenu.Login && Global.global.currentIntroView != LobbyMenu.None)
		{
			return;
		}

		LobbyMenu view = Global.global.targetIntroView;
		if (view == LobbyMenu.Login || view == LobbyMenu.None)
		{
			view = LobbyMenu.Intro;
		}
		setActiveView(view);
		if (view == LobbyMenu.Intro)
		{
			footerView.GetComponent<FooterController>().setActiveMenu("Home");
		}
		// Settings asked for from a table opens over the lobby; its back button returns to the table.
		if (Global.global.isSettingClicked)
		{
			OnClickSettings();
		}
	}

	/// <summary>
	/// Broadcast right after ConnectedServer on every welcome: the list views reload themselves, the
	/// intro views ask for their live player counts here.
	/// </summary>
	void initWsPageLoad()
	{
		if (introView.gameObject.activeInHierarchy)
		{
			SocketController.socketManager.sendCorePacket("LiveConnectivity", new JSONObject(JSONObject.Type.OBJECT));
		}
	}

	private Transform getView(LobbyMenu view)
	{
		switch (view)
		{
		case LobbyMenu.Login:
			return GetComponent<LoginButton>().loginPanel;
		case LobbyMenu.Intro:
		case LobbyMenu.CashGamesIntro:
		case LobbyMenu.OmahaGamesIntro:
		case LobbyMenu.TournamentGamesIntro:
			return introView;
		case LobbyMenu.CashGames:
		case LobbyMenu.OmahaGames:
		case LobbyMenu.BlitzGames:
			return cashGamesView;
		case LobbyMenu.TournamentGames:
		case LobbyMenu.SngGames:
			return tournamentGamesView;
		case LobbyMenu.Jackpots:
			return jackpotsView;
		case LobbyMenu.MyTournaments:
			return myTournamentsView;
		case LobbyMenu.BigLobby:
			return bigLobbyView;
		case LobbyMenu.MessageCenter:
			return messageCenterView;
		default:
			return null;
		}
	}

	private void hideViews()
	{
		Transform[] views = { GetComponent<LoginButton>().loginPanel, introView, cashGamesView, tournamentGamesView, jackpotsView, myTournamentsView, bigLobbyView, messageCenterView };
		foreach (Transform view in views)
		{
			view.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Every view is hidden first, so a view shown again (another list kind, another tournament)
	/// goes through its OnDisable and OnEnable and starts clean. The page views (Cashier, Profile,
	/// Refer, Deposit, Casino, Sports, Rewards, Promotions, Help) have no view of their own: their
	/// page address comes from the site's page service and opens outside the app.
	/// </summary>
	public void setActiveView(LobbyMenu view)
	{
		Global.global.targetIntroView = view;
		Global.global.currentIntroView = view;

		hideViews();
		Transform target = getView(view);
		if (target != null)
		{
			target.gameObject.SetActive(true);
		}

		// The account forms keep the header for its back button; only the login view has neither.
		headerView.gameObject.SetActive(view != LobbyMenu.Login);
		footerView.gameObject.SetActive(view != LobbyMenu.Login && view != LobbyMenu.CreateAccount && view != LobbyMenu.ForgotPassword);
		if (view != LobbyMenu.Login)
		{
			headerView.GetComponent<HeaderController>().setActiveSideNaviIcon(view == LobbyMenu.Intro);
			headerView.GetComponent<HeaderController>().SetHeaderTitle(view);
		}

		switch (view)
		{
		case LobbyMenu.Intro:
		case LobbyMenu.CashGamesIntro:
		case LobbyMenu.OmahaGamesIntro:
		case LobbyMenu.TournamentGamesIntro:
			IntroViewController intro = introView.GetComponent<IntroViewController>();
			intro.cashGamesIntroGroup.gameObject.SetActive(view == LobbyMenu.CashGamesIntro);
			intro.omahaGamesIntroGroup.gameObject.SetActive(view == LobbyMenu.OmahaGamesIntro);
			intro.tournamentGamesIntroGroup.gameObject.SetActive(view == LobbyMenu.TournamentGamesIntro);
			intro.setScrollUp();
			// The live player counts come with the answer; IntroViewController then asks again every 10 seconds.
			if (SocketController.socketManager.isConnected)
			{
				SocketController.socketManager.sendCorePacket("LiveConnectivity", new JSONObject(JSONObject.Type.OBJECT));
			}
			break;
		case LobbyMenu.CashGames:
		case LobbyMenu.OmahaGames:
		case LobbyMenu.BlitzGames:
			Global.global.selectedPlayView = view;
			cashGamesView.GetComponent<CashGamesController>().OnMessageInitPageLoad();
			break;
		case LobbyMenu.TournamentGames:
		case LobbyMenu.SngGames:
			Global.global.selectedPlayView = view;
			tournamentGamesView.GetComponent<TournamentGamesController>().OnMessageInitPageLoad();
			break;
		case LobbyMenu.Jackpots:
			jackpotsView.GetComponent<JackpotsController>().OnMessageInitPageLoad();
			break;
		case LobbyMenu.BigLobby:
			bigLobbyView.GetComponent<LobbyperController>().OnMessageInitPageLoad();
			break;
		case LobbyMenu.Cashier:
		case LobbyMenu.Profile:
		case LobbyMenu.Refer:
		case LobbyMenu.Deposit:
		case LobbyMenu.Casino:
		case LobbyMenu.Sports:
		case LobbyMenu.Rewards:
		case LobbyMenu.Promotions:
		case LobbyMenu.Help:
			// On a failure RestConfiguration shows the side menu button again and an error popup.
			CommonUiLoading.loading.spinOn();
			RestConfiguration.restConfiguration.getWpnPageUrl(view.ToString()).Then((JSONObject resp) =>
			{
				Application.OpenURL(Format.ToString(resp["url"]));
			}).Catch(e =>
			{
			});
			break;
		}
	}

	/// <summary>
	/// Hands a lobby packet to the active view only: the jackpot list would also take the
	/// tournament lobby's Sit &amp; Go replies, and a view's polling restarts with each packet it gets.
	/// </summary>
	public void onSocketMessage(JSONObject packet)
	{
		switch (Global.global.currentIntroView)
		{
		case LobbyMenu.Login:
			GetComponent<LoginButton>().onSocketMessage(packet);
			break;
		case LobbyMenu.Intro:
		case LobbyMenu.CashGamesIntro:
		case LobbyMenu.OmahaGamesIntro:
		case LobbyMenu.TournamentGamesIntro:
			introView.GetComponent<IntroViewController>().onSocketMessage(packet);
			break;
		case LobbyMenu.CashGames:
		case LobbyMenu.OmahaGames:
		case LobbyMenu.BlitzGames:
			cashGamesView.GetComponent<CashGamesController>().onSocketMessage(packet);
			break;
		case LobbyMenu.TournamentGames:
		case LobbyMenu.SngGames:
			tournamentGamesView.GetComponent<TournamentGamesController>().onSocketMessage(packet);
			break;
		case LobbyMenu.Jackpots:
			jackpotsView.GetComponent<JackpotsController>().onSocketMessage(packet);
			break;
		case LobbyMenu.BigLobby:
			bigLobbyView.GetComponent<LobbyperController>().onSocketMessage(packet);
			break;
		}
	}

	/// <summary>
	/// SocketController hands the same restrictions to SideNaviController itself.
	/// </summary>
	public void onPlayerRestrictions(JSONObject restrictions)
	{
		introView.GetComponent<IntroViewController>().onPlayerRestrictions(restrictions);
	}

	public void setDisableGames()
	{
		introView.GetComponent<IntroViewController>().setDisableGames();
		transform.Find("SideNavigation").GetComponent<SideNaviController>().setDisableGames();
	}

	/// <summary>
	/// After a language change: every lobby part that holds texts reads them again.
	/// </summary>
	public void SetLocalizableString()
	{
		introView.GetComponent<IntroViewController>().SetLocalizableString();
		cashGamesView.GetComponent<CashGamesController>().SetLocalizableString();
		tournamentGamesView.GetComponent<TournamentGamesController>().SetLocalizableString();
		jackpotsView.GetComponent<JackpotsController>().SetLocalizableString();
		bigLobbyView.GetComponent<LobbyperController>().SetLocalizableString();
		footerView.GetComponent<FooterController>().SetLocalizableString();
		headerView.GetComponent<HeaderController>().SetHeaderTitle(Global.global.currentIntroView);
		transform.Find("SideNavigation").GetComponent<SideNaviController>().SetLocalizableString();
		transform.Find("Settings").GetComponent<SettingController>().SetLocalizableString();
		transform.Find("CashFilter").GetComponent<CashFilterController>().SetLocalizableString();
		transform.Find("TournamentFilter").GetComponent<TournamentFilterController>().SetLocalizableString();
		transform.Find("SngFilter").GetComponent<SngFilterController>().SetLocalizableString();
	}

	public void OnClickCashGames()
	{
		Global.global.selectedPlayView = LobbyMenu.CashGames;
		setActiveView(LobbyMenu.CashGamesIntro);
	}

	public void OnClickOmahaGames()
	{
		Global.global.selectedPlayView = LobbyMenu.OmahaGames;
		setActiveView(LobbyMenu.OmahaGamesIntro);
	}

	public void OnClickBlitzGames()
	{
		setActiveView(LobbyMenu.BlitzGames);
	}

	/// <summary>
	/// Hold'em intro, a limit picked: "No Limit", "Pot Limit" or "Fixed Limit".
	/// </summary>
	public void OnClickLimitType(string limitType)
	{
		Global.global.selecedLimitType = limitType;
		setActiveView(LobbyMenu.CashGames);
	}

	/// <summary>
	/// Omaha &amp; Stud intro, a game picked: "Omaha", "Omaha H/L", "5Card Omaha", "5Card Omaha H/L",
	/// "7Stud" or "7Stud H/L".
	/// </summary>
	public void OnClickGameType(string gameType)
	{
		Global.global.seletedGameType = gameType;
		setActiveView(LobbyMenu.OmahaGames);
	}

	/// <summary>
	/// Tourneys and Sit &amp; Go share the tournament intro; selectedPlayView tells which list it opens.
	/// </summary>
	public void OnClickTournamentGames()
	{
		Global.global.selectedPlayView = LobbyMenu.TournamentGames;
		Global.global.selectedTournamentCategory = TournamentCategory.All;
		setActiveView(LobbyMenu.TournamentGamesIntro);
	}

	public void OnClickSngGames()
	{
		Global.global.selectedPlayView = LobbyMenu.SngGames;
		Global.global.selectedTournamentCategory = TournamentCategory.All;
		setActiveView(LobbyMenu.TournamentGamesIntro);
	}

	/// <summary>
	/// Tournament intro, a category picked (a TournamentCategory name): its list opens.
	/// </summary>
	public void OnClickTournamentCategory(string category)
	{
		TournamentCategory selected;
		if (Enum.TryParse(category, out selected))
		{
			Global.global.selectedTournamentCategory = selected;
		}
		GoTournamentList();
	}

	public void GoTournamentList()
	{
		setActiveView(Global.global.selectedPlayView == LobbyMenu.SngGames ? LobbyMenu.SngGames : LobbyMenu.TournamentGames);
	}

	/// <summary>
	/// selectedPlayView is kept, so the header's back button returns to where the jackpots were opened from.
	/// </summary>
	public void OnClickJackpots()
	{
		setActiveView(LobbyMenu.Jackpots);
	}

	/// <summary>
	/// The caller has set Global's selectedBigLobbyGameNumber and selectedBigLobbyTournamentType.
	/// </summary>
	public void OnClickBigLobby()
	{
		setActiveView(LobbyMenu.BigLobby);
	}

	public void OnClickMyTournaments()
	{
		Global.global.selectedPlayView = LobbyMenu.MyTournaments;
		setActiveView(LobbyMenu.MyTournaments);
	}

	public void OnClickMessageCenter()
	{
		Global.global.selectedPlayView = LobbyMenu.MessageCenter;
		setActiveView(LobbyMenu.MessageCenter);
	}

	/// <summary>
	/// Settings open over the current view; SettingController closes them.
	/// </summary>
	public void OnClickSettings()
	{
		transform.Find("Settings").gameObject.SetActive(true);
	}

	public void OnClickCashier()
	{
		setActiveView(LobbyMenu.Cashier);
	}

	public void OnClickRefer()
	{
		setActiveView(LobbyMenu.Refer);
	}

	public void onClickProfile()
	{
		setActiveView(LobbyMenu.Profile);
	}
}
