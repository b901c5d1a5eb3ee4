/*
 * Runs the lobby's top bar. For each lobby view it chooses between the logo and a localized title,
 * and it shows either the side-navigation button or the back button. It also controls a dim
 * overlay, shows the cash balance, and maps the back button to a previous view through
 * LobbyController and the footer. Most decisions read shared state on Global.global
 * (currentIntroView, selectedPlayView, seletedGameType and selectedTournamentCategory), so callers
 * must set those before calling SetHeaderTitle or pressing back. Start applies the skin color, the
 * October logo swap and the iPhone offset once, and OnEnable refreshes the balance each time the
 * header is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class HeaderController : MonoBehaviour {
	/// <summary>
	/// Overlay toggled by activateDim and deactivateDim; it needs an Image for the color changes.
	/// </summary>
	public RectTransform dim;
	public RectTransform sideNavigationView;
	public RectTransform backButton;
	public RectTransform logo;
	public RectTransform headerTitle;
	public RectTransform sideNaviButton;
	public RectTransform introView;
	/// <summary>
	/// Must carry a FooterController; back navigation to Intro resets its highlighted tab to
	/// "Home".
	/// </summary>
	public RectTransform footer;
	/// <summary>
	/// Sprite swapped into the logo Image by checkIfOctoberAndChangeLogo.
	/// </summary>
	public Sprite pinkRibbon;

    public Text avatarBalanceText;

	// Use this for initialization
	void Start () {
		this.UpdateSkinColor();
		this.checkIfOctoberAndChangeLogo();
		this.relocateObjectsOnIPhone ();
    }
    private void OnEnable()
    {
        this.setAvatarBalanceText();
    }

    public void OnClickBackButton()
	{
		// Top-level views all go back to Intro with the Home tab highlighted. A view not listed in
		// any branch below makes the button do nothing.
		if(Global.global.currentIntroView == LobbyMenu.CashGamesIntro
			|| Global.global.currentIntroView == LobbyMenu.OmahaGamesIntro
			|| Global.global.currentIntroView == LobbyMenu.TournamentGamesIntro
			|| Global.global.currentIntroView == LobbyMenu.Casino
			|| Global.global.currentIntroView == LobbyMenu.Sports
			|| Global.global.currentIntroView == LobbyMenu.Profile
			|| Global.global.currentIntroView == LobbyMenu.Cashier
			|| Global.global.currentIntroView == LobbyMenu.Deposit
			|| Global.global.currentIntroView == LobbyMenu.Refer
			|| Global.global.currentIntroView == LobbyMenu.Rewards
			|| Global.global.currentIntroView == LobbyMenu.Promotions
			|| Global.global.currentIntroView == LobbyMenu.Help
			|| Global.global.currentIntroView == LobbyMenu.MessageCenter
			|| Global.global.currentIntroView == LobbyMenu.MyTournaments 
			|| Global.global.currentIntroView == LobbyMenu.BlitzGames
			)
		{
			this.GetComponentInParent<LobbyController>().setActiveView(LobbyMenu.Intro);
            footer.GetComponent<FooterController>().setActiveMenu("Home");
        }
		else if(Global.global.currentIntroView == LobbyMenu.Jackpots)
		{
			// Jackpots opened from My Tournaments returns there; otherwise it behaves like a
			// top-level view.
			if(Global.global.selectedPlayView == LobbyMenu.MyTournaments)
			{
				this.GetComponentInParent<LobbyController>().OnClickMyTournaments();
			}
			else
			{
				this.GetComponentInParent<LobbyController>().setActiveView(LobbyMenu.Intro);
                footer.GetComponent<FooterController>().setActiveMenu("Home");
            }
		}
		else if(Global.global.currentIntroView == LobbyMenu.CashGames)
		{
			this.GetComponentInParent<LobbyController>().setActiveView(LobbyMenu.CashGamesIntro);
		}
		else if(Global.global.currentIntroView == LobbyMenu.OmahaGames)
		{
			this.GetComponentInParent<LobbyController>().setActiveView(LobbyMenu.OmahaGamesIntro);
		}
		else if(Global.global.currentIntroView == LobbyMenu.TournamentGames || Global.global.currentIntroView == LobbyMenu.SngGames)
		{
			this.GetComponentInParent<LobbyController>().setActiveView(LobbyMenu.TournamentGamesIntro);
		}
		else if(Global.global.currentIntroView == LobbyMenu.BigLobby)
		{
			// The big lobby returns to whichever list opened it. A cash game flagged system-wide
			// sends the player back into GameScene. LoadScene completes later in the frame, so the
			// flag is still cleared on the next line and a later back press goes to the tournament
			// list.
			if(Global.global.selectedPlayView == LobbyMenu.MessageCenter)
			{
				this.GetComponentInParent<LobbyController>().OnClickMessageCenter();
			}
			else if(Global.global.selectedPlayView == LobbyMenu.MyTournaments)
			{
				this.GetComponentInParent<LobbyController>().OnClickMyTournaments();	
			}
			else
			{
				if(Global.global.isSystemWideInCashGame)
				{
					SceneManager.LoadScene("GameScene");
					Global.global.isSystemWideInCashGame=false;	
				}else
				{
					this.GetComponentInParent<LobbyController>().GoTournamentList();	
				}
				
			}
		}
		else if(Global.global.currentIntroView == LobbyMenu.CreateAccount
			|| Global.global.currentIntroView == LobbyMenu.ForgotPassword)
		{
			this.GetComponentInParent<LobbyController>().setActiveView(LobbyMenu.Login);
		}
    }

	public void OnClickSideNavigationButton()
	{
		sideNavigationView.GetComponent<SideNaviController>().openSideNavigation();
	}

	/// <summary>
	/// Exactly one of the side-navigation button and the back button is visible at a time.
	/// </summary>
	public void setActiveSideNaviIcon(bool isActive)
	{
		if(isActive)
		{
			sideNaviButton.gameObject.SetActive(true);
			backButton.gameObject.SetActive(false);

		}else
		{
			sideNaviButton.gameObject.SetActive(false);
			backButton.gameObject.SetActive(true);
		}
	}

	public void activateDim()
	{
		dim.gameObject.SetActive(true);
	}

	public void deactivateDim(bool immediateClose=false)
	{
		dim.gameObject.SetActive(false);

		// Zeroing alpha while keeping RGB means a later activateDim shows a transparent overlay
		// until applyDimColor sets a new color.
		if (immediateClose) {
			Color dimColor = dim.GetComponent<Image> ().color;
			dim.GetComponent<Image> ().color = new Color (dimColor.r, dimColor.g, dimColor.b, 0.0f);
		}

	}

	public void applyDimColor(Color _color)
	{
		dim.GetComponent<Image> ().color = _color;
	}

    private void setAvatarBalanceText()
    {
        // With no login token, no request is made and the balance text is left unchanged.
        if (Global.global.internalToken == null || Global.global.internalToken == "")
        {
            return;
        }

        // The text is written from Global.global.cashAmount once the request resolves. Errors from
        // the request or from formatting are swallowed, so the previous text stays.
        RestCash.restCash.getCashBalance().Then(() =>{
            
			try{
                	this.avatarBalanceText.text = Format.ToDollarFormat(Global.global.cashAmount,1,true);
				}catch(System.Exception)
				{

				}

		}).Catch((e) =>
        {

        });

	}

	public void UpdateSkinColor()
	{
		if(Global.global.colorConfig==null)
		{
			return;
		}

		// Fallback used when the skin config has no "common" section; a null config leaves the
		// Image color untouched.
		string bgColorHex="#102544";

		if(Global.global.colorConfig.HasField("common"))
		{
			bgColorHex=Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
		}

		this.GetComponent<Image> ().color=Format.ParseColor32 (bgColorHex);
	}

	public void SetHeaderTitle(LobbyMenu _viewName)
	{
		// Each case passes either a key that _SetTitle localizes or a literal that is shown as is,
		// such as "Tourneys". An OmahaGames view with an unlisted seletedGameType, or
		// TournamentGamesIntro with another selectedPlayView, calls nothing, so the header keeps
		// its previous title and logo state.
		switch (_viewName) 
		{
		case LobbyMenu.CashGamesIntro:
		case LobbyMenu.CashGames:
			this._SetTitle (true, "Hold'em");
			break;
		case LobbyMenu.OmahaGamesIntro:
			this._SetTitle (true, "Omaha & Stud");
			break;
		case LobbyMenu.OmahaGames:
			if (Global.global.seletedGameType == "Omaha") {
				this._SetTitle (true, "Omaha");
			} else if (Global.global.seletedGameType == "Omaha H/L") {
				this._SetTitle (true, "Omaha H/L");
			} else if (Global.global.seletedGameType == "5Card Omaha") {
				this._SetTitle (true, "5 Omaha");
			} else if (Global.global.seletedGameType == "5Card Omaha H/L") {
				this._SetTitle (true, "5 Omaha H/L");
			} else if (Global.global.seletedGameType == "7Stud") {
				this._SetTitle (true, "7 Stud");
			} else if (Global.global.seletedGameType == "7Stud H/L") {
				this._SetTitle (true, "7 Stud H/L");
			}
			break;
		case LobbyMenu.BlitzGames:
			this._SetTitle (true, "Blitz Poker");
			break;
		case LobbyMenu.TournamentGamesIntro:
			if (Global.global.selectedPlayView == LobbyMenu.TournamentGames) {
				this._SetTitle (true, "Tourneys");
			} else if (Global.global.selectedPlayView == LobbyMenu.SngGames) {
				this._SetTitle (true, "Sit & Go");
			}
			break;
		case LobbyMenu.TournamentGames:
			// Example: with Satellite selected, the title is "Tourneys / " plus the localized
			// Satellite text. This composed string matches no case in _SetTitle and is shown as
			// built.
			if (Global.global.selectedTournamentCategory != TournamentCategory.All) {
				this._SetTitle (true, "Tourneys / " + this._GetSubTournamentCategoryText (Global.global.selectedTournamentCategory));
			} else {
				this._SetTitle (true, "Tourneys");
			}

			break;
		case LobbyMenu.SngGames:
			if (Global.global.selectedTournamentCategory != TournamentCategory.All) {
				this._SetTitle (true, "Sit & Go / " + this._GetSubTournamentCategoryText(Global.global.selectedTournamentCategory));
			} else {
				this._SetTitle (true, "Sit & Go");
			}


			break;
		case LobbyMenu.Jackpots:
			this._SetTitle (true, "Jackpots");
			break;
		case LobbyMenu.MessageCenter:
			this._SetTitle (true, "Message Center");
			break;
		case LobbyMenu.MyTournaments:
			this._SetTitle (true, "My Tournaments");
			break;
		default:
			// Unlisted views show the logo and hide the title, whose text is set to empty.
			this._SetTitle (false);
			break;
		}
	}
		
	private void checkIfOctoberAndChangeLogo()
	{
		// Uses the device's local clock, checked once in Start.
		if ( System.DateTime.Now.Month == 10) 
		{
			logo.GetComponent<Image>().sprite=this.pinkRibbon;
		}
	}

	private string _GetSubTournamentCategoryText(TournamentCategory _category)
	{
		// The result comes from Global.global.selectedTournamentCategory; the only caller passes
		// that same value. Steps is read from the "cashier" section and the others from
		// "global-common", while Etc returns the enum name.
		switch (Global.global.selectedTournamentCategory) 
		{
		case TournamentCategory.All:
			return Format.ToString (Global.global.langDesktopWebsiteView2 ["global-common"] ["all"]);
		case TournamentCategory.Guaranteed:
			return Format.ToString (Global.global.langDesktopWebsiteView2 ["global-common"] ["Guaranteed"]);
		case TournamentCategory.Satellite:
			return Format.ToString (Global.global.langDesktopWebsiteView2 ["global-common"] ["Satellite"]);
		case TournamentCategory.Venom:
			return Format.ToString (Global.global.langDesktopWebsiteView2 ["global-common"] ["Venom"]);
		case TournamentCategory.Freeroll:
			return Format.ToString (Global.global.langDesktopWebsiteView2 ["global-common"] ["Freeroll"]);
		case TournamentCategory.Steps:
			return Format.ToString (Global.global.langDesktopWebsiteView2 ["cashier"] ["Steps"]);
		case TournamentCategory.Private:
			return Format.ToString (Global.global.langDesktopWebsiteView2 ["global-common"] ["Private"]);
		case TournamentCategory.Etc:
			return Global.global.selectedTournamentCategory.ToString ();
		default:
			return "";
		}
	}

	/// <summary>
	/// The switch below turns known keys into localized text; any other string, including the
	/// composed tournament titles, is written unchanged. Hold'em and Message Center come from
	/// different language tables than the rest.
	/// </summary>
	private void _SetTitle(bool _isShow, string title="")
	{
		JSONObject langWebsiteView2=Global.global.langDesktopWebsiteView2;

		if (_isShow) 
		{
			logo.gameObject.SetActive (false);
			headerTitle.gameObject.SetActive (true);
		}
		else 
		{
			logo.gameObject.SetActive (true);
			headerTitle.gameObject.SetActive (false);
		}

		switch (title) 
		{
		case "Hold'em":
			title=Format.ToString(Global.global.langGameView["status"]["holdem"]);
			break;
		case "Omaha":
			title=Format.ToString(langWebsiteView2["global-common"]["Omaha"]);
			break;
		case "Omaha H/L":
			title=Format.ToString(langWebsiteView2["global-common"]["Omaha H/L"]);
			break;
		case "5 Omaha":
			title=Format.ToString(langWebsiteView2["global-common"]["5Card Omaha"]);
			break;
		case "5 Omaha H/L":
			title=Format.ToString(langWebsiteView2["global-common"]["5Card Omaha H/L"]);
			break;
		case "7 Stud":
			title=Format.ToString(langWebsiteView2["global-common"]["7Stud"]);
			break;
		case "7 Stud H/L":
			title=Format.ToString(langWebsiteView2["global-common"]["7Stud H/L"]);
			break;
		case "Blitz Poker":
			title=Format.ToString(langWebsiteView2["m-handhistory"]["check-blitz"]);
			break;
		case "Jackpots":
			title=Format.ToString(langWebsiteView2["m-handhistory"]["check-jackpots"]);
			break;
		case "Message Center":
			title=Format.ToString(Global.global.langDesktopWebsiteView1["message-center"]["message-center-title-unity"]);
			break;	
		case "My Tournaments":
			title=Format.ToString(langWebsiteView2["tournament"]["MyTournaments"]);
			break;
		}

		headerTitle.GetComponent<TextMeshProUGUI> ().SetText (title);

	}

	private void relocateObjectsOnIPhone()
	{
		// Runs only in the iOS player on a device whose model name lacks "iPad"; elsewhere the
		// positions stay as authored.
		if (Application.platform != RuntimePlatform.IPhonePlayer || SystemInfo.deviceModel.Contains("iPad")) {
			return;
		} 
		// Logo and title each move 35 local units down. Calling the method again would move them
		// another 35, so it runs once from Start.
		Vector3 logoPosition = logo.localPosition;
		logo.localPosition = new Vector3 (logoPosition.x, logoPosition.y-35, logoPosition.z);
		Vector3 headerTitlePosition = headerTitle.localPosition;
		headerTitle.localPosition = new Vector3 (headerTitlePosition.x, headerTitlePosition.y-35, headerTitlePosition.z);

	}
}
