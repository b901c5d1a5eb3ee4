/*
 * A leaf row under an expanded group in the side navigation. `setMenu` sets its label. A click
 * closes the navigation and opens the lobby section chosen by that label. `Start` wires the click
 * handler and fixes the row's height.
 */
using ElRaccoone.Promises;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SideNaviSubMenuController : MonoBehaviour
{
	public Button menuPanel;
	public Text title;

	public string menuType;

	void Start()
	{
		menuPanel.onClick.AddListener(OnClickRow);
		// Fixes the row at 50 units tall on the vertical axis and keeps the current anchors,
		// whatever height the prefab had.
		GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 50);
	}
	
	void Update()
	{
	}

	public void setMenu(string _menuType)
	{
		menuType = _menuType;
		title.text = _menuType;
	}

	private void OnClickRow()
	{
		// The label must equal one of these case strings; any other label makes the click do
		// nothing.
		switch(menuType)
		{
			case "Holdem":
			{
				GetComponentInParent<SideNaviController>().closeSideNavigation();	
				GetComponentInParent<LobbyController>().OnClickCashGames();
				break;
			}

			case "Omaha & Stud":
			{
				GetComponentInParent<SideNaviController>().closeSideNavigation();					
				GetComponentInParent<LobbyController>().OnClickOmahaGames();
				break;
			}

			case "Blitz Poker":
			{
				GetComponentInParent<SideNaviController>().closeSideNavigation();
				GetComponentInParent<LobbyController>().OnClickBlitzGames();
				break;
			}

			case "My Tournaments":
			{
				GetComponentInParent<SideNaviController>().closeSideNavigation();				
				GetComponentInParent<LobbyController>().OnClickMyTournaments();
				break;
			}

			case "Cashier":
			{
				GetComponentInParent<SideNaviController>().closeSideNavigation();				
				GetComponentInParent<LobbyController>().setActiveView(LobbyMenu.Cashier);
				// Only the Cashier case also tells the footer to mark its "Cashier" entry as
				// active, so the footer highlight stays in step with the view.
				GetComponentInParent<LobbyController>().footerView.GetComponent<FooterController>().setActiveMenu("Cashier");
				break;
			}
		}
	}
	

}
