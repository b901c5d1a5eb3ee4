/*
 * A single row in the side navigation menu. `setMenu` gives the row its label and decides whether
 * an expand arrow shows. Clicking the row flips its expanded state, then branches on the label:
 * the row either expands or collapses a submenu group through the parent `SideNaviController`, or
 * closes the navigation and switches the parent `LobbyController` to another view. The separate
 * log-out button clears the session fields on `Global` once the account logout promise resolves,
 * then shows the login view. Both controllers are found with `GetComponentInParent`, so the row
 * must sit below both of them in the hierarchy.
 */
using ElRaccoone.Promises;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SideNaviMainMenuController : MonoBehaviour
{
	public Button menuPanel;
	public Button logOutPanel;
	public RectTransform contents;
	public Text title;
	public RectTransform openButtonImg;
	public RectTransform closeButtonImg;

	/// <summary>
	/// The label is shown as the title and is also the key for the switch in `OnClickRow`, so it
	/// must match one of the case strings exactly.
	/// </summary>
	public string menuType;
	public bool haveSubMenus;

	/// <summary>
	/// Flips on every click, even for rows without submenus, and `CloseMenu` reads it.
	/// </summary>
	private bool isExpanded;

	void Start()
	{
		menuPanel.onClick.AddListener(OnClickRow);
		logOutPanel.onClick.AddListener(OnClickLogOut);		
	}

	public void setMenu(string _menuType, bool _haveSubMenus)
	{
		menuType = _menuType;
		haveSubMenus = _haveSubMenus;
		title.text = _menuType;
		// Rows with submenus start with the open arrow showing; the close arrow is left as it is
		// here.
		if(_haveSubMenus)
			openButtonImg.gameObject.SetActive(true);
		else openButtonImg.gameObject.SetActive(false);
	}

	private void OnClickLogOut()
	{
		// Registrations are dropped and the spinner shown before the server logout request is
		// sent.
		RegisteredGamesController.rgames.unRegegisterAllForced(false);
		CommonUiLoading.loading.spinOn();
		restAccount.raccount.LogOut().Then(() =>
		{
				// The tokens and restrictions are cleared only after the logout promise resolves
				// successfully.
				Global.global.sessionToken = null;
				Global.global.internalToken = null;
				Global.global.playerRestrictions = null;
				Global.global.balanceSwitchForMaximizer = false;	

				GetComponentInParent<SideNaviController>().closeSideNavigation();	
				GetComponentInParent<LobbyController>().setActiveView(LobbyMenu.Login);
		}).Catch(e => { 
				CommonUiLoading.loading.spinOff(); 
		});
	}

	/// <summary>
	/// Collapses by reusing `OnClickRow`, which flips `isExpanded` back to false and runs the row's
	/// switch case again; group rows then send their expand call with false.
	/// </summary>
	public void CloseMenu()
	{
		if(isExpanded)
		{
			OnClickRow();
		}
	}

	private void OnClickRow()
	{
		// The flip happens before the switch so the expand calls receive the new state; for
		// example, the first click turns false into true and sends `setExpandPokerGames(true)`.
		isExpanded = !isExpanded;
		if(haveSubMenus)
		{
			if(!isExpanded)
			{
				openButtonImg.gameObject.SetActive(true);
				closeButtonImg.gameObject.SetActive(false);
			}
			else
			{
				openButtonImg.gameObject.SetActive(false);
				closeButtonImg.gameObject.SetActive(true);
			}
		}

		// There is no default case, so a label that matches no case only toggles `isExpanded` and
		// the arrows.
		switch(menuType)
		{
			case "Home":
			{
				GetComponentInParent<SideNaviController>().closeSideNavigation();	
				GetComponentInParent<LobbyController>().setActiveView(LobbyMenu.Intro);
				break;
			}

			case "Poker Games":
			{
				GetComponentInParent<SideNaviController>().setExpandPokerGames(isExpanded);
				break;
			}

			case "Tourney":			
			{
				GetComponentInParent<SideNaviController>().closeSideNavigation();	
				GetComponentInParent<LobbyController>().OnClickTournamentGames();
				break;
			}

			case "Sit & Go":
			{
				GetComponentInParent<SideNaviController>().closeSideNavigation();	
				GetComponentInParent<LobbyController>().OnClickSngGames();
				break;
			}

			case "Jackpots":
			{
				GetComponentInParent<SideNaviController>().closeSideNavigation();	
				GetComponentInParent<LobbyController>().OnClickJackpots();
				break;
			}

			case "Rewards":
			{
				GetComponentInParent<SideNaviController>().closeSideNavigation();	
				GetComponentInParent<LobbyController>().setActiveView(LobbyMenu.Rewards);
				break;
			}

			case "My Account":
			{
				GetComponentInParent<SideNaviController>().setExpandMyAccount(isExpanded);
				break;
			}

			case "Game Info":
			{
				GetComponentInParent<SideNaviController>().setExpandGameInfo(isExpanded);
				break;
			}

			case "Promotions":
			{
				GetComponentInParent<SideNaviController>().closeSideNavigation();	
				GetComponentInParent<LobbyController>().setActiveView(LobbyMenu.Promotions);
				break;
			}
			// This case calls the lobby before closing the navigation; the other navigating cases
			// close the navigation first.
			case "Settings":
			{
				GetComponentInParent<LobbyController>().OnClickSettings();				
				GetComponentInParent<SideNaviController>().closeSideNavigation();	
				break;
			}

			case "Help":
			{
				GetComponentInParent<SideNaviController>().closeSideNavigation();	
				GetComponentInParent<LobbyController>().setActiveView(LobbyMenu.Help);
				break;
			}
		}
	}
}
