/*
 * Handles popup actions for one table: a view-players confirmation sends a rail table ticket
 * request for the channel, and a close request shuts the table's CommonUiPopup.
 */
using UnityEngine;

public class CtrUiPopup : MonoBehaviour {

    public static CtrUiPopup ctrUiPopup			= null;


	void Awake() {

        ctrUiPopup     = this;
	}

	// 뷰플레이어로 전광판 광고 클릭 시 이동되는 곳 
	public void confirmPopUpForViewPlayers(int channel)
	{
		GamesApiBuy.gamesApiBuy.sendMessage_UseRailTableTicket (channel);
	}


	// 팝업 닫기 
	public void OnStopBeforePopUp (int channel)
	{
		if(Kpoker.kpoker.gView [channel] == null)
		{
			return;
		}

		Kpoker.kpoker.gView [channel].GetComponentInChildren <CommonUiPopup> ().closePopUp ();
	}
}
