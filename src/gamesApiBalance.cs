/*
 * Refreshes the player's balance through RestCash and copies the fresh amount into a channel's
 * gameModel.userAmount, taking cash for "real" mode and play money otherwise. RequestBalance then
 * runs RequestBalanceAll, which picks the next step for that table: tournament replay or jackpot
 * popups, stopping the loading spinner, sending a pending chip buy, or opening the buy-in popup.
 * The custom-callback variants only patch the amount and report the outcome, and the retry variant
 * sends the request once more if the first one fails. Per-table state lives in components on
 * Kpoker.kpoker.gView[channel].
 */
using System;

using System.Text;
using UnityEngine;
using ElRaccoone.Promises;
using System.Linq;
using TMPro;

public class GamesApiBalance : MonoBehaviour
{
	public delegate void CallbackRequestBalance_success();
	public delegate void CallbackRequestBalance_failure();

	public static GamesApiBalance gamesApiBalance;
	void Awake()
	{
		// Stores the static instance that the promise callbacks and other classes use, so this
		// Awake must run before any request is made.
		gamesApiBalance = this;
	}

	public void RequestBalance(int channel)
	{
		RestCash.restCash.getCashBalance()
		.Then(() => {
			try
			{
				gamesApiBalance.PatchDataOfRequestBalance(channel);
				gamesApiBalance.RequestBalanceAll(channel);
				// Runs after both the patch and RequestBalanceAll, including when
				// RequestBalanceAll returns early. If either step throws, the broadcast is
				// skipped.
				Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableInfoView.gameObject.BroadcastMessage("OnUpdatedBalance");
			}
			catch(Exception e)
			{
				// An exception from the patch, from RequestBalanceAll or from the broadcast only
				// stops the spinner. The request's own rejection below does the same.
				Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiLoading>().spinOff();
			}
		})
		.Catch(fail => {
			Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiLoading>().spinOff();
		});
	}
	/// <summary>
	/// Unlike RequestBalance, this neither runs RequestBalanceAll nor stops the spinner. When cbf
	/// is null, failures end silently.
	/// </summary>
	public void RequestBalanceForCustomCallback( int channel,CallbackRequestBalance_success cbs, CallbackRequestBalance_failure cbf = null)
	{
		// Callbacks are kept per call, so a second call before the first reply arrives
		// does not replace the callbacks of the earlier request.
		CallbackRequestBalance_success custom_successCallback = cbs;
		CallbackRequestBalance_failure custom_failureCallback = cbf;

		RestCash.restCash.getCashBalance()
		.Then(() => {
			try
			{
				gamesApiBalance.PatchDataOfRequestBalance(channel);
				if(custom_successCallback != null)
				{
					custom_successCallback();
				}
			}
			catch(Exception e)
			{
				// This also catches an exception thrown by the success callback itself, so in that
				// case both callbacks run.
				if(custom_failureCallback != null)
				{
					custom_failureCallback();
				}
			}
		})
		.Catch(fail => {
			if(custom_failureCallback != null)
			{
				custom_failureCallback();
			}
		});
	}

	/// <summary>
	/// Behaves like RequestBalanceForCustomCallback but allows one retry. Only a rejected request
	/// is retried. An exception while patching or in the success callback goes straight to cbf.
	/// </summary>
	public void RequestBalanceForCustomCallbackRetry( int channel,CallbackRequestBalance_success cbs, CallbackRequestBalance_failure cbf = null)
	{
		CallbackRequestBalance_success custom_successCallback = cbs;
		CallbackRequestBalance_failure custom_failureCallback = cbf;

		RestCash.restCash.getCashBalance()
		.Then(() => {
			try
			{
				gamesApiBalance.PatchDataOfRequestBalance(channel);
				if(custom_successCallback != null)
				{
					custom_successCallback();
				}
			}
			catch(Exception e)
			{
				if(custom_failureCallback != null)
				{
					custom_failureCallback();
				}
			}
		})
		.Catch(fail => {
			// Second and last attempt. If it is rejected, fail2 ends the chain with cbf.
			RestCash.restCash.getCashBalance()
			.Then(() => {
				try
				{
					gamesApiBalance.PatchDataOfRequestBalance(channel);
					if(custom_successCallback != null)
					{
						custom_successCallback();
					}
				}
				catch(Exception e)
				{
					if(custom_failureCallback != null)
					{
						custom_failureCallback();
					}
				}
			})
			.Catch(fail2 => {
				if(custom_failureCallback != null)
				{
					custom_failureCallback();
				}
			});
		});
	}




	public void PatchDataOfRequestBalance(int channel)
	{
		// Any mode other than "real", including "fun", falls through to playMoney. The values are
		// read from Global.global after the balance request has resolved.
		if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode == "real")
		{
			Kpoker.kpoker.gView[channel].GetComponent<gameModel>().userAmount = Global.global.cashAmount;
		}
		else
		{
			Kpoker.kpoker.gView[channel].GetComponent<gameModel>().userAmount = Global.global.playMoney;
		}
	}

	/// <summary>
	/// The checks run in order and the first match wins. Only a jackpot tournament that does not
	/// offer a rerun popup, or a non-tournament table, reaches the spinner stop and the buy steps
	/// at the end.
	/// </summary>
	public void RequestBalanceAll(int channel)
	{
		
		// A non-jackpot tournament with a pending reGameType opens the similar-game popup when the
		// type is "Replay". For any reGameType the field is cleared and the method returns, so
		// neither the spinner stop nor the buy steps below run.
		if(lib_pokerrule.pokerrule.isTournament(channel) && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().reGameType != null && !Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot)
		{
			if(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().reGameType == "Replay")
			{
				//토너먼트 리플레이 비슷한 게임 진행 팝업
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiOpenSimilarPopup>().openPopup();
			}
			// Cleared so the next balance refresh does not act on the same replay again.
			Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().reGameType = null;
			return;
		}
		else if(lib_pokerrule.pokerrule.isTournament(channel) && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isShowReEnterView)
		{
			// While the re-enter view is showing, the method returns and leaves the spinner and
			// buy steps untouched.
			return;
		}
		else if(lib_pokerrule.pokerrule.isTournament(channel) && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isJackpot)
		{
			//잭팟 토너먼트 autoLogin
			string email = Format.ToString(Global.global.profile["externalName"]);
			// The auto-registration preference is stored per player under the profile's
			// externalName. It is a JSON string whose "enabled" field turns on autoLogin.
			string key = "autoRegistration_"+email;
			bool autoLogin = false;
			if(PlayerPrefs.HasKey(key))
			{
				JSONObject obj_info = new JSONObject(PlayerPrefs.GetString(key));
				if(obj_info.HasField("enabled"))
				{
					autoLogin =  Format.ToBool(obj_info["enabled"]);
				}
			}

			// The rerun offer appears only when autoLogin is off, fewer than 4 channels are open
			// and the tournament has a currency. Otherwise the else branch shows only the win or
			// lose message.
			if(!autoLogin && Kpoker.kpoker.channelList.Count < 4 && GamesApiTournament.gamesApiTournament.getCurrency(channel) != null)
			{
				//리바이할때 표시할 메시지
				string message = "";
				if(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeType != null && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeType != "")
				{
					message = Format.ToString(Global.global.langCommonMessage["GT-jackpot-win"]);
					message = message.Replace("%1" , Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeType);
				}
				else
				{
					message = Format.ToString(Global.global.langCommonMessage["GT-jackpot-lose"]);
				}

				JSONObject current_currency = GamesApiTournament.gamesApiTournament.getCurrency(channel);
				string CurrencyToString = "";
				if(current_currency == null)
				{
					long regularCash = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyIn + Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyInFee;
					current_currency = new JSONObject();
					current_currency.AddField("type", "Cash");
					current_currency.AddField("value", regularCash);
				}
				// Fun mode formats the value with false as the second formatting argument,
				// whatever the currency type. Real mode formats by type: tournament dollars, cash,
				// or a ticket whose name is looked up by the value as its ID.
				if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode == "fun")
				{
					CurrencyToString = Format.CentFixFormatWithCent(Format.ToLong(current_currency["value"]),false,-1);
				}
				else
				{
					if(Format.ToString(current_currency["type"]) == "Tournament Dollars")
					{
						CurrencyToString = Format.CentToTournamentDollorCurrencyFlexed(Format.ToLong(current_currency["value"]),-1);
					}
					else if(Format.ToString(current_currency["type"]) == "Cash")
					{
						CurrencyToString = Format.CentFixFormatWithCent(Format.ToLong(current_currency["value"]),true,-1);
					}
					else
					{
						string ticketName = Format.ToString(Global.global.useableTicketToDetails[Format.ToString(current_currency["value"])]["name"]["text"]);
						CurrencyToString = "Ticket("+ticketName+")";
					}
				}
				string charged = "";
				if(current_currency != null)
				{
					charged = Format.ToString(Global.global.langGameView["common"]["will-be-charged"]);
					charged = charged.Replace("%1" , CurrencyToString);
				}
				// The finished text is the win or lose line, a blank line, the play-again prompt,
				// then the charge line.
				message = message + "\r\n\r\n" + Format.ToString(Global.global.langCommonMessage["GT-jackpot-again"]);
				message = message + "\r\n" + charged;
				// The popup opens on the active gameChannel's view, which can be a different table
				// from channel. Cancel closes channel's window, and OK starts the jackpot game
				// again through reJackpotGame.
				Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponentInChildren<CommonUiPopup>().openPopUpWithTwoButtons(message, 101, () => {//Cancle Button Callback
                    lib_path.path.closeWindow(channel);
                }, () => {//OK Button Callback
                    CtrUI.ctrUI.reJackpotGame(channel);
                }, 0);
				// The return leaves the spinner on and skips the buy steps while the choice is
				// pending.
				return;
			}
			else
			{
				// When autoLogin is on, or the limits above block the offer, only the result popup
				// is shown and the code falls through to the spinner stop and buy steps.
				if(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeType != null && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeType != "")
				{
					string message = Format.ToString(Global.global.langCommonMessage["GT-jackpot-win"]);
					message = message.Replace("%1" , Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().prizeType);
					Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message,1,() =>{
					});	
				}
				else
				{
					string message = Format.ToString(Global.global.langCommonMessage["GT-jackpot-lose"]);
					Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message,1,() =>{
					});	
				}
			}
		}
		Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiLoading>().spinOff();


		// 재참여 요청시 balance 요청 후 재참여 진행
		if( Kpoker.kpoker.gView[channel].GetComponent<gameModel>().requestBuyChip > 0)
		{
			//노말 게임에서 리바이인에 실패해도 창을 안닫게하기 위해 BalanceRequest를 보내지 않음
			GamesApiBuy.gamesApiBuy.sendMessage_BuyChip (channel, Kpoker.kpoker.gView [channel].GetComponent<gameModel> ().requestBuyChip);
		}
		else if(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyType == "Buy-In" && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category != "rush")
		{
			JSONObject messageForBuyInPopUp = new JSONObject(JSONObject.Type.OBJECT);
			messageForBuyInPopUp.AddField("channel" , channel);
			messageForBuyInPopUp.AddField("displayMin" , Kpoker.kpoker.gView[channel].GetComponent<gameModel>().displayMin.ToString());
			messageForBuyInPopUp.AddField("displayMax" , Kpoker.kpoker.gView[channel].GetComponent<gameModel>().displayMax.ToString());
			messageForBuyInPopUp.AddField("defaultBuyin" , Kpoker.kpoker.gView[channel].GetComponent<gameModel>().defaultBuyin);
			messageForBuyInPopUp.AddField("stakesText" , Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableInfoView.GetComponent<TableInfoViewController>().GetStakesText(channel));
			messageForBuyInPopUp.AddField("tableName" , Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableTitle);
			messageForBuyInPopUp.AddField("mode" , Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode);
			messageForBuyInPopUp.AddField("userAmount" , Kpoker.kpoker.gView[channel].GetComponent<gameModel>().userAmount);
			messageForBuyInPopUp.AddField("bblindAmount" , Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bblindAmount);
			messageForBuyInPopUp.AddField("buytimpStamp" , Kpoker.kpoker.gView[channel].GetComponent<gameModel>().buytimpStamp);
			messageForBuyInPopUp.AddField("currentBalance" , Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currentBalance);
			messageForBuyInPopUp.AddField("currencyType" , Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currencyType);
			// The isAllinOrFold field is added only when it is true, so the popup gets no field at
			// all for other tables.
			if(lib_pokerrule.pokerrule.isAllinOrFold(channel))
			{
				messageForBuyInPopUp.AddField("isAllinOrFold" , lib_pokerrule.pokerrule.isAllinOrFold(channel));
			}	

			var openBuyInPopupDelegate = Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiBuyInPopup>();
			{
				try {
					// If the popup returns no requestBuyChip, or a value of 0 or less, nothing
					// happens. For example, with requestBuyChip 5000 and sitState 0, the amount is
					// stored and RequestBalance runs again, and its RequestBalanceAll then calls
					// sendMessage_BuyChip(channel, 5000). A seated player (sitState 1 or more)
					// gets a one-time top-up instead.
					openBuyInPopupDelegate.OpenBuyInPopup(messageForBuyInPopUp, obj => 
					{
						long requestBuyChip = 0;
						if(obj.HasField("requestBuyChip"))
						{
							requestBuyChip = Format.ToLong(obj["requestBuyChip"]);
						}
						if(requestBuyChip > 0)
						{
							if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sitState < 1)
							{
								Kpoker.kpoker.gView[channel].GetComponent<gameModel>().requestBuyChip = (int)requestBuyChip;
								gamesApiBalance.RequestBalance(channel);
								return;
							}
							AccountApi.accountApi.SetOneTimeTopup (channel,(int)requestBuyChip);
						}
					});
				} catch (Exception ex) {
				}
			}
		}
	}
}
