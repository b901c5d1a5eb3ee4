/*
 * Handles system-level server messages for a single table channel. Each handler finds that
 * channel's view in Kpoker.kpoker.gView and then does one of these: shows an alert, shows a
 * one-button popup with localized text, changes game state, clears session data, or passes the
 * error to GamesApi. Awake puts the instance in a static field, so callers that reach it through
 * that field need Awake to have run first.
 */
using System;
using BestHTTP.JSON;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Solmerex;
using DG.Tweening;

public class GamesApiSys : MonoBehaviour 
{
	public static GamesApiSys gamesApiSys;

	void Awake()
	{
		gamesApiSys = this;
	}

	public void ReceiveMessage_SystemWideMessage (int channel, JSONObject payload)
	{
		// Escaped quotes in the text are turned back into plain quotes before the text is shown.
		string theAlertMessage = ((JSONObject)payload["content"]["text"]).ToString().Replace("\\\"", "\"");
		// The alert duration stays at 10 unless the payload has a duration field.
		int timeToGo = 10;

		if (payload.HasField ("duration"))
		{
			timeToGo = Format.ToInt (payload ["duration"]);
		}
		Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiBubblePopup>().SetAlertMsg(true, theAlertMessage, timeToGo, "");
	}

	public void ReceiveMessage_TableDeletion (int channel, JSONObject payload)
	{
        Transform transform = Kpoker.kpoker.gView[channel].transform;
        tournamentModel tournamentModel = transform.GetComponent<tournamentModel>();
        gameModel gameModel = transform.GetComponent<gameModel>();
        // Split jackpot games get no removal notice.
        if (tournamentModel.isSplitGame && tournamentModel.isJackpot)
            return;
        
		// Rush poker tables removed for table balancing get no popup.
		if (lib_pokerrule.pokerrule.isRushPoker (channel) && Format.ToString (payload ["reason"]) == "TableBalancing")
		{
			return;
		}

		// No removal notice is shown while the shared popup's key is set to the crash or
		// satellite-win message.
		if(CommonUiPopup.popup.mlKey == "GT-crash" || CommonUiPopup.popup.mlKey == "GT-blitz-satellite-win")
		{
			return;
		}

		if (gameModel.category == "scheduled" || gameModel.category == "sit-and-go") 
		{
			if (Format.ToString (payload ["reason"]) == "GameCancellation") 
			{
				var msg  = Format.ToString (Global.global.langCommonMessage ["GC-notice-removetable"]);
				transform.GetComponentInChildren<CommonUiPopup> ().openPopUpWithOneButton (msg,(int)ScreenType.None, delegate
				{
				});
			} 
			else 
			{
				var msg = Format.ToString (Global.global.langCommonMessage ["GC-table-removed"]);
				transform.GetComponentInChildren<CommonUiPopup> ().openPopUpWithOneButton (msg,(int)ScreenType.None, delegate
				{
				});
			}
		} 
		else 
		{
			// Only this branch writes the key onto the shared popup, so a later crash check sees
			// the removal message here.
			CommonUiPopup.popup.mlKey = "GC-table-removed";
			var msg = Format.ToString (Global.global.langCommonMessage ["GC-table-removed"]);
			transform.GetComponentInChildren<CommonUiPopup> ().openPopUpWithOneButton (msg,(int)ScreenType.None, delegate
			{
			});
		}
	}

	public void ReceiveMessage_Error (int channel, JSONObject payload)
	{
		// The error is forwarded if it has a reason but no context, or if its context is anything
		// other than ReadyForNextHand. A payload with neither field is ignored.
		if ((payload.HasField ("reason") && !payload.HasField ("context")) ||
		    (payload.HasField ("context") && Format.ToString (payload ["context"]) != "ReadyForNextHand"))
		{
			GamesApi.gamesApi.receiveMessage_callback_failure (payload, channel);
		}
	}

	public void receiveMessage_KickOut(int channel, JSONObject payload) 
	{
		var jsonObj_payload = new JSONObject (payload);

		// ignore if the reason is InvalidreCaptcha
		if ((jsonObj_payload.HasField ("reason") && Format.ToString (jsonObj_payload ["reason"]) == "InvalidreCaptcha"))
		{
			return;
		}

		// For every kick-out except InvalidreCaptcha, the session token, internal token and
		// restrictions are cleared before the popup opens.
		cleanUpToken ();
		showPopup ();

		void cleanUpToken()
		{
			Global.global.sessionToken = null;
			Global.global.internalToken = null;
			Global.global.playerRestrictions = null;
		}

		void showPopup()
		{
			var msg = Format.ToString (Global.global.langCommonMessage ["GC-notice-adminout"]);
            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, (int)ScreenType.None, delegate
            {
            });
        }
	}

	public void receiveMessage_GameCompletion(int channel) 
	{
		// Only the table state changes here; nothing is shown.
		Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableStateType = "Completed";
	}
	public void receiveMessage_GameCancellation(int channel) 
	{
		// Only scheduled and sit-and-go games get this popup, and its button closes this channel's
		// window.
		if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "scheduled" || 
		    Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "sit-and-go") 
		{
			var msg = Format.ToString (Global.global.langCommonMessage ["GT-crash"]);
			Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, (int)ScreenType.TournamentLobby, delegate
			{
				lib_path.path.closeWindow(channel);
			});
		}
	}
}
