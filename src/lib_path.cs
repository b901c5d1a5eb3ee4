/*
 * Closes a table channel's game window, using the static instance that Awake sets for callers.
 */
using System;				// for Action
using UnityEngine;

public class lib_path : MonoBehaviour {
	public static lib_path path;

	public void Awake() {
		path = this;
	}

	public void closeWindow(int channel) {
		if(channel < 0 || Kpoker.kpoker.gView[channel] == null) return;

		// With other channels open and the socket connected, only this channel is left. Otherwise
		// the leave goes through the games API and the lobby is shown.
		if(Kpoker.kpoker.channelList.Count > 1 && SocketController.socketManager.isConnected) {
			CtrUI.ctrUI.leaveChannel(channel, true);		// 사운드 재생함.
		} else {
			GamesApiConnect.gamesApiConnect.sendMessage_Leave(channel);
			Kpoker.kpoker.tableInfoView.GetComponent<TableInfoViewController>().goLobby();
		}
		
	}
}
