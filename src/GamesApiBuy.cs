/*
 * Handles the buy-in side of each table channel: it reacts to the server's chip-purchase requests
 * and results, sends BuyChip, BuyPrize, CashOut and UseRailTableTicket packets, and opens the
 * matching popups. All state lives on the gameModel and tournamentModel components of
 * Kpoker.kpoker.gView[channel]. A request stores buytimpStamp, then sendMessage_BuyChip sends it
 * and clears it, so each stored timestamp is used once. Most receive handlers end by calling
 * MessageController.messageManager.nextDelayPacketTurn(channel), which lets the next queued packet
 * for that channel be processed. OpenBuyInPopup is the fallback used whenever an automatic buy-in
 * cannot go ahead.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GamesApiBuy : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake, so it stays null until this component has awoken; other classes reach the
	/// handlers through it.
	/// </summary>
	public static GamesApiBuy gamesApiBuy;

	void Awake()
	{
		gamesApiBuy = this;
	}

	/// <summary>
	/// Picks one of three paths. A rush table on a channel other than Kpoker.kpoker.gameChannel
	/// buys silently. A cash-style request either tries an automatic buy-in or sets up the buy-in
	/// popup timeout. Any other request fills tournamentModel and shows rebuy or add-on buttons.
	/// </summary>
	public void receiveMessage_RequestBuyChip(int channel, JSONObject payload)
	{
		// Check Private //
		if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isPrivate && !Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().getHidden())
			Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().invalidPrivatePopup(false);

		// isTryBuyMore set means the player asked for more chips, so the silent rush path only
		// covers server-driven requests.
		if(!Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isTryBuyMore && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "rush" && channel != Kpoker.kpoker.gameChannel) {
			// This must be stored before sendMessage_BuyChip, which reads buytimpStamp into the
			// packet and then clears it. With no currency argument the packet's currency field is
			// null.
			Kpoker.kpoker.gView[channel].GetComponent<gameModel>().buytimpStamp = Format.ToString(payload["timestamp"]);
			sendMessage_BuyChip(channel);
			MessageController.messageManager.nextDelayPacketTurn(channel);
			return;
		}

		// Fields missing from the payload leave the previous values on gameModel. The auto buy-in
		// checks and OpenBuyInPopup both read displayMin, displayMax and defaultBuyin from there.
		if (payload.HasField ("buyInMethods")) {
			if (payload ["buyInMethods"].HasField ("min"))
				Kpoker.kpoker.gView[channel].GetComponent<gameModel>().displayMin = Format.ToInt(payload ["buyInMethods"]["min"]);
			if (payload ["buyInMethods"].HasField ("max"))
				Kpoker.kpoker.gView[channel].GetComponent<gameModel>().displayMax = Format.ToLong(payload ["buyInMethods"]["max"]);
			if (payload ["buyInMethods"].HasField ("default"))
				Kpoker.kpoker.gView[channel].GetComponent<gameModel>().defaultBuyin = Format.ToInt(payload ["buyInMethods"]["default"]);
		}

		if (payload.HasField ("timeout"))
			Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timeout = Format.ToInt(payload ["timeout"]);

		if(payload.HasField("timestamp"))
			Kpoker.kpoker.gView[channel].GetComponent<gameModel>().buytimpStamp = Format.ToString(payload["timestamp"]);

		if(payload.HasField("remainedRatholingTimeout"))
			Kpoker.kpoker.gView[channel].GetComponent<gameModel>().remainedRatholingTimeout = Format.ToInt(payload["remainedRatholingTimeout"]);

		// SitOut TimeBank feature - Rathole
		if(payload.HasField("remainedSitOutTimeBankTimeout")) {
			// The sit-out time bank value overwrites the rathole timeout read just above. The flag
			// is reset when the field is absent, so it does not carry over from an earlier
			// request.
			Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isSitOutTimeBankRathole = true;
			Kpoker.kpoker.gView[channel].GetComponent<gameModel>().remainedRatholingTimeout = Format.ToInt(payload["remainedSitOutTimeBankTimeout"]);
		} else {
			Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isSitOutTimeBankRathole = false;
		}

		// The loading spinner is only turned on for non-tournament tables.
		if(!lib_pokerrule.pokerrule.isTournament(channel))
			Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiLoading>().spinOn();

		GamesApiBalance.gamesApiBalance.RequestBalance(channel);

		// && binds tighter than ||, so this reads (has specification and it equals "Buy-In") or
		// type equals "CashBuyInMethods". A payload with specification "Rebuy" but type
		// "CashBuyInMethods" still takes this branch.
		if (payload ["buyInMethods"].HasField("specification") && (Format.ToString(payload ["buyInMethods"]["specification"]) == "Buy-In") || Format.ToString(payload ["buyInMethods"]["type"]) == "CashBuyInMethods") {
			bool isNextPhaseAutoTopUp = false;
			// Auto buy-in needs a next-phase account with buyInTopUp.isAutoBuyIn true. It also
			// needs the flag for the table's limit type: isNLPL for any non-"fixed" limit,
			// isFixedLimit for "fixed".
			if(Global.@global.isNextPahseAccount() && Global.@global.preference != null && Global.@global.preference.HasField("buyInTopUp") && Global.@global.preference["buyInTopUp"].HasField("isAutoBuyIn") && Format.ToBool(Global.@global.preference["buyInTopUp"]["isAutoBuyIn"])) {
				if((Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType != "fixed" && Format.ToBool(Global.@global.preference["buyInTopUp"]["buyIn"]["isNLPL"])) || (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType == "fixed" && Format.ToBool(Global.@global.preference["buyInTopUp"]["buyIn"]["isFixedLimit"])))
					isNextPhaseAutoTopUp = true;
				else
					isNextPhaseAutoTopUp = false;
			}

			// The single & evaluates both operands but gives the same result as &&. A
			// player-initiated buy-more always goes through the popup path instead.
			bool isAutoBuyIn = !Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isTryBuyMore & isNextPhaseAutoTopUp;

			if (isAutoBuyIn) {
				// Only cash and rush tables buy automatically. Other categories fall through to
				// the popup timeout setup below.
				if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "cash" || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category == "rush") {
					Kpoker.kpoker.gView[channel].GetComponent<gameModel>().buytimpStamp = Format.ToString(payload["timestamp"]);
					// The balance is fetched first. The first delegate runs with fresh Global
					// amounts, and the second opens the popup when the fetch fails.
					GamesApiBalance.gamesApiBalance.RequestBalanceForCustomCallback (channel, delegate {
						long sendBuyIn = 0;
						if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode == "real") {
							sendBuyIn = Global.@global.cashAmount;
						} else {
							// play money
							sendBuyIn = Global.@global.playMoney;
						}
						// Example: displayMin 2000, displayMax 10000, balance 5000. A no-limit
						// table opens the popup because 5000 < 10000. A "fixed" table goes on
						// because 5000 ≥ 2000.
						if(sendBuyIn < Kpoker.kpoker.gView[channel].GetComponent<gameModel>().displayMin ||
							(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType != "fixed" && 
								sendBuyIn < Kpoker.kpoker.gView[channel].GetComponent<gameModel>().displayMax)) {
							if(Global.@global.isNextPahseAccount()) {
								OpenBuyInPopup(channel);
							}
						}  
						else {
							if(Global.@global.isNextPahseAccount()) {
								long NLPL_FinalBuyInAmount = 0;
								
								if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType != "fixed" && Format.ToBool (Global.@global.preference ["buyInTopUp"] ["buyIn"] ["isNLPL"])) {
									// "Min" and "Max" take the amount straight from this payload's
									// buyInMethods, not from the stored displayMin or displayMax.
									if(Format.ToString(Global.@global.preference["buyInTopUp"]["buyIn"]["NLPLType"]) == "Min") {
										gamesApiBuy.sendMessage_BuyChip(channel, Format.ToLong(payload["buyInMethods"]["min"]));
										return;
									} else if(Format.ToString(Global.@global.preference["buyInTopUp"]["buyIn"]["NLPLType"]) == "Max") {
										gamesApiBuy.sendMessage_BuyChip(channel, Format.ToLong(payload["buyInMethods"]["max"]));
										return;
									} else {
										// Any other NLPLType buys NLPLBlinds × bblindAmount.
										// Example: 50 × 200 = 10000 against displayMin 4000 and
										// balance 15000 passes the check. If payload max is 8000,
										// the cap below sends 8000.
										if(Format.ToLong(Global.@global.preference["buyInTopUp"]["buyIn"]["NLPLBlinds"]) * Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bblindAmount < Kpoker.kpoker.gView[channel].GetComponent<gameModel>().displayMin
						  				|| Format.ToLong(Global.@global.preference["buyInTopUp"]["buyIn"]["NLPLBlinds"]) * Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bblindAmount > sendBuyIn) {

											OpenBuyInPopup(channel);

											return;
										} 
										NLPL_FinalBuyInAmount = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bblindAmount * Format.ToLong(Global.@global.preference["buyInTopUp"]["buyIn"]["NLPLBlinds"]);

										// The blinds-based amount is capped at the payload maximum
										// but never raised to the minimum; amounts below the
										// minimum already went to the popup.
										if(NLPL_FinalBuyInAmount > Format.ToLong(payload["buyInMethods"]["max"])) {
											NLPL_FinalBuyInAmount = Format.ToLong(payload["buyInMethods"]["max"]);
										}

										gamesApiBuy.sendMessage_BuyChip(channel, NLPL_FinalBuyInAmount);

										NLPL_FinalBuyInAmount = 0;

										return;
									}
								} else if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType == "fixed" && Format.ToBool (Global.@global.preference ["buyInTopUp"] ["buyIn"] ["isFixedLimit"])) {
									
									// Fixed limit buys FixedLimitBets × maxStakes. It must lie
									// between displayMin and the balance, and unlike the no-limit
									// case there is no cap at the maximum.
									if(Format.ToLong(Global.@global.preference["buyInTopUp"]["buyIn"]["FixedLimitBets"]) * Kpoker.kpoker.gView[channel].GetComponent<gameModel>().maxStakes < Kpoker.kpoker.gView[channel].GetComponent<gameModel>().displayMin
					  				|| Format.ToLong(Global.@global.preference["buyInTopUp"]["buyIn"]["FixedLimitBets"]) * Kpoker.kpoker.gView[channel].GetComponent<gameModel>().maxStakes > sendBuyIn ){

										OpenBuyInPopup(channel);

										return;
									}
									gamesApiBuy.sendMessage_BuyChip(channel, Kpoker.kpoker.gView[channel].GetComponent<gameModel>().maxStakes * Format.ToLong(Global.@global.preference["buyInTopUp"]["buyIn"]["FixedLimitBets"]));
								}
							}
						}
					}, delegate {

						OpenBuyInPopup(channel);

					});
					
					// The queue is released right away because the balance callback runs later.
					// The return skips the popup timeout setup below.
					MessageController.messageManager.nextDelayPacketTurn(channel);
					return;
				}
			}
			// Manual cash buy-in: any buy-in popup already open is closed and the new timeout is
			// handed to it. This method does not open the popup itself.
			Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyType = "Buy-In";
			if(!Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiBuyInPopup>().getHidden())
				Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiBuyInPopup>().CloseBuyInPopup(true, true);
			Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiBuyInPopup>().SetTimeout(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().timeout);
		} else {
			// The rebuy confirmation popup is only dismissed when the player started the buy-more
			// and that exact popup (mlKey "rebuyConfirmPopup") is showing.
			if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isTryBuyMore && !Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().getHidden()) {
				if(Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey == "rebuyConfirmPopup") {
					Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().closePopUpIgnoreCallback("");
					Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isTryBuyMore = false;
				}
			}

			if(payload.HasField("timestamp"))
				Kpoker.kpoker.gView[channel].GetComponent<gameModel>().buytimpStamp = Format.ToString(payload["timestamp"]);

			// Tournament path: records which buy-in methods and amounts the server offers for a
			// rebuy or add-on.
			if (payload.HasField ("buyInMethods")) {
				if (payload ["buyInMethods"].HasField ("methods"))
					Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInMethods
					 = payload ["buyInMethods"] ["methods"];
				// The type compared here is the one already stored on the model. This payload's
				// specification only replaces it after the amounts are stored. Missing amounts
				// become 0.
				if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyType == "Addon") {
					Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonAmount = payload["buyInMethods"].HasField("buyIn") ? Format.ToLong (payload ["buyInMethods"] ["buyIn"]) : 0;
					Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonFee = payload["buyInMethods"].HasField("buyInFee") ? Format.ToLong(payload ["buyInMethods"] ["buyInFee"]) : 0;
				} else if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyType == "Rebuy") {
					Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyIn = payload ["buyInMethods"].HasField("buyIn") ? Format.ToLong (payload ["buyInMethods"] ["buyIn"]) : 0;
					Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyInFee = payload["buyInMethods"].HasField("buyInFee") ? Format.ToLong(payload ["buyInMethods"] ["buyInFee"]) : 0;
				}
				Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInPoint = payload ["buyInMethods"].HasField("buyInPoint") ? Format.ToLong (payload ["buyInMethods"] ["buyInPoint"]) : 0;
				if (payload ["buyInMethods"].HasField ("specification")) {
					Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyType = Format.ToString (payload ["buyInMethods"] ["specification"]);
				}
			}
			// Defaults to -1 when absent, so every count check below (≥1, ≥2) fails and no buttons
			// are shown.
			Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().remainedRebuyOrAddonCount = payload.HasField ("remainedRebuyOrAddonCount") ? Format.ToInt (payload ["remainedRebuyOrAddonCount"]) : -1;

			if(!Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isTryBuyMore) {
				// Button label amount, buy-in plus fee. Example: rebuyIn 1000 and rebuyInFee 100
				// give 1100, or 2200 for the double rebuy button.
				long rebuyChip = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyIn + Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyInFee;

				// Buttons are only offered when "Cash" is among the listed buy-in methods.
				if(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyType == "Addon" && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInMethods != null && Format.indexOf(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInMethods, "Cash") > -1) {
					if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().remainedRebuyOrAddonCount >= 1) {
						Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setSButtons("AddOn", Format.ToInt(payload["timeout"]));
						Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setSButtons("Skip", Format.ToInt(payload["timeout"]));
						long showAmt = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonAmount + Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonFee;
						Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().updateShowBtnAmount("AddOn", showAmt);
					}
				} else if(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyType == "Rebuy" && Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInMethods != null && Format.indexOf(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().buyInMethods, "Cash") > -1) {
					// A rebuy is only offered with buttons when the stack is 0. A player who still
					// has chips is bought in straight away with no currency field.
					if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currentBalance == 0) {
						if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().remainedRebuyOrAddonCount >= 1) {
							Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setSButtons("Rebuy-In", Format.ToInt(payload["timeout"]));
							Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().updateShowBtnAmount("Rebuy-In", rebuyChip);
						}
						// The double-rebuy amount label is only filled in when the AddOn button is
						// hidden.
						if(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().remainedRebuyOrAddonCount >= 2) {
							Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setSButtons("DoubleRebuy-In", Format.ToInt(payload["timeout"]));
							if(Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().isHiddenShowBtn("AddOn"))
								Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().updateShowBtnAmount("DoubleRebuy-In", rebuyChip * 2);
						}
						// When the stack is 0, a LeaveTournament button is added in every case,
						// even when no rebuy is left.
						Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setSButtons("LeaveTournament", 0);
					} else {
						gamesApiBuy.sendMessage_BuyChip(channel);
					}
				}
			}
		}
		// Reached on every path that did not return earlier, so the channel's packet queue always
		// moves on.
		MessageController.messageManager.nextDelayPacketTurn(channel);
	}

	/// <summary>
	/// A popup is shown only when there is no failure and the amount is non-zero. The packet queue
	/// is released in every case.
	/// </summary>
	public void ReceiveMessage_OneTimeTopUpResult(int channel, JSONObject payload) {
		if (!payload.HasField("failure"))
		{
			if (payload.HasField("amount")) 
			{
				if (Format.ToInt (payload["amount"]) != 0) 
				{
					string str1;

					str1 = Format.ToString (Global.@global.langCommonMessage ["GC-add-chip-success"]);			
					// The amount is formatted as cents, then with thousands separators; the
					// real/play flag is taken from the table mode.
					string a = Format.KeyPadCommmaFormat( Format.CentFixFormat(Format.ToInt(payload["amount"]), false), Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode == "real", -1);
					str1 = str1.Replace("%1" ,a);

					Kpoker.kpoker.gView [channel].GetComponentInChildren<CommonUiPopup> ().openPopUpWithOneButton (str1, 99, delegate {});
				}
			}
		}
		MessageController.messageManager.nextDelayPacketTurn(channel);
	}

	/// <summary>
	/// requestBuyChip is cleared and the queue is released before anything else, so the early
	/// return below still leaves both done.
	/// </summary>
	public void receiveMessage_BuyChipResult(int channel, JSONObject payload)
	{
		Kpoker.kpoker.gView[channel].GetComponent<gameModel>().requestBuyChip = 0;
		//
		MessageController.messageManager.nextDelayPacketTurn(channel);

		// An empty payload is treated as a finished purchase with nothing to report.
		if (payload.list.Count == 0) {
			Kpoker.kpoker.gView [channel].GetComponent<gameModel>().isTryBuyMore = false;
			return;
		}

		if(payload.HasField("failure")) {
			Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isTryBuyMore = false;

			if(Global.@global.isNextPahseAccount()) {
					// Contains matches any failure text that includes 901 or 902. These show the
					// insufficient-fund popup and turn off auto top-up. Other failures go to the
					// shared failure handler, and accounts that are not next-phase get no failure
					// UI here.
					if(Format.ToString(payload["failure"]).Contains("901") || Format.ToString(payload["failure"]).Contains("902")) {

					string str2 = Format.ToString(Global.@global.langCommonMessage["GC-autotopup-insufficient-fund"]);
					
					Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithTwoButtons(str2, 12, delegate {
						
					}, delegate {
						
						
					}, 0);
						
						AccountApi.accountApi.setDisableAutoTopUp(-1);
				}
					else {
					
						GamesApi.gamesApi.receiveMessage_callback_failure(payload["failure"], channel);
					}
			}
		} else {
			// sitState below 1 means the player is not seated, per the codes listed below. A
			// successful buy then waits for the big blind.
			if(payload.HasField("amount") && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().sitState < 1) {
				Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isWaitFor = true;
				Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setCustomPreActionForWaitForBB();
			}

			if(payload.HasField("entryNumber")) {
				Kpoker.kpoker.gView[channel].GetComponent<gameModel>().entryNumber = Format.ToInt(payload["entryNumber"]);
			}
			
			Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().hideRebuyBtn(false);

			// SFS13 - sitState string: LEAVING = 0, SITTING = 1, SITOUT = 2
			if (Kpoker.kpoker.gView [channel].GetComponent<gameModel> ().sitState == 2) {
				Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().setSButtons("ImBack", -1);
			}

			if(lib_pokerrule.pokerrule.isTournament(channel)) {
				string strChip = Format.KeyPadCommmaFormat(Format.CentFixFormat(Format.ToInt(payload["amount"]), false), false, channel);
				long rebuyChip = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyIn + Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyInFee;
				long addonChip = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonAmount + Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonFee;
				// Integer division, so chipToCharge must be non-zero or this throws. Example:
				// amount 2000 with chipToCharge 1000 gives 2, a double rebuy. Amount 1500 gives 1,
				// a single rebuy.
				bool isDoubleRebuy = Format.ToInt(payload["amount"]) / (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().chipToCharge) > 1 ? true : false;

				if(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyType == "Rebuy") {
					int rebuyCount = (isDoubleRebuy) ? 2 : 1;
					if(isDoubleRebuy) {
						rebuyChip *= 2;
					}

					// Subtracts the one or two rebuys just used from the count the request
					// reported.
					int remainedRebuyCount = (isDoubleRebuy) ? Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().remainedRebuyOrAddonCount - 2 : Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().remainedRebuyOrAddonCount - 1;
					Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().remainedRebuyCount = remainedRebuyCount;

					string messageCount = remainedRebuyCount.ToString();
					// The check uses the count before subtraction; anything above 1000 is shown as
					// the localized "unlimited" text.
					if(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().remainedRebuyOrAddonCount > 1000) {
						// Message Count - Unlimited
						messageCount = Format.ToString(Global.@global.langGameView["reenter"]["unlimited"]);
					}

					string message = Format.ToString(Global.@global.langCommonMessage["GC-message"]);
					// Inner template placeholders: %1 rebuy count, %2 remaining count, %3 chips
					// received, %4 cost. The result fills %1 of the outer GC-message template.
					message = message.Replace("%1", Format.ToString(Global.@global.langCommonMessage["GT-success-rebuy-transaction"]).Replace("%1", rebuyCount.ToString()).Replace("%2", messageCount).Replace("%3", strChip).ToString().Replace("%4", Format.CentFixFormat(rebuyChip, true)));
					Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message, 99, delegate {
					});
				} else if(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyType == "Addon") {
					// An add-on always uses one, so the remaining add-on count is the reported
					// count minus 1.
					Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().remainedAddonCount = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().remainedRebuyOrAddonCount - 1;

					string message = Format.ToString(Global.@global.langCommonMessage["GC-message"]);
					message = message.Replace("%1", Format.ToString(Global.@global.langCommonMessage["GT-success-addon-transaction"]).Replace("%1", strChip).Replace("%2", Format.CentFixFormat(addonChip, true)));
					Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message, 99, delegate {
					});
				}
			} else {
				// Non-tournament success only refreshes the table status.
				Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableView.GetComponent<tableView>().setStatus();
			}

			Kpoker.kpoker.gView [channel].GetComponent<gameModel>().isTryBuyMore = false;
		}

		// Cleared after both failure and success, so the next request starts with no rebuy type.
		// The empty-payload return above skips this.
		Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyType = "";
	}
	
	public void receiveMessage_BuyMore(int channel, JSONObject payload)
	{
	}
	
	public void receiveMessage_BuyMoreFailure(int channel, JSONObject payload)
	{	
	}

	/// <summary>
	/// Builds the BuyChip packet. With currency 0 the "currency" field is null. Otherwise
	/// Tournament Dollars are used for categories other than cash and rush when the
	/// tournamentDollars balance covers the amount; in all other cases it is Cash.
	/// </summary>
	public void sendMessage_BuyChip(int channel, long currency = 0)
	{
		JSONObject jsonData = new JSONObject(JSONObject.Type.OBJECT);	
		
			// only use currency for buying chips
			JSONObject c = null;
			if(currency != 0) {
				c = new JSONObject(JSONObject.Type.OBJECT);
				if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category != "cash" &&
					Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category != "rush" && 
					Global.@global.tournamentDollars >= currency) {
					c.AddField("type", "Tournament Dollars");
				} else {
					c.AddField("type", "Cash");
				}
				c.AddField("value", currency);
			}

			jsonData.AddField("currency", c);

		jsonData.AddField("timestamp", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().buytimpStamp);

		// Sent on the connection channel mapped from the table channel. The timestamp is then
		// cleared so it cannot be sent twice.
		SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "BuyChip", jsonData);		

		Kpoker.kpoker.gView[channel].GetComponent<gameModel>().buytimpStamp = "";
	}

	public void sendMessage_BuyMoreChip(int channel)
	{
	}
	
	/// <summary>
	/// Sums every payout value except the entry keyed "BountyPayout". No popup for time-based play
	/// options, a zero total, unfinished results or blitz satellites.
	/// </summary>
	public void receiveMessage_AdvancedPayout(int channel, JSONObject payload, bool isUnfinished)
	{
		if(!payload.HasField("payout")) {
			return;
		}
		if (Kpoker.kpoker.gView [channel].GetComponent<tournamentModel> ().isTimeBasedPlayOption) {
			return;
		}
		long totalPayoutAmt = 0;
		// Entries are read by position, and keys[i] gives the name of the entry at that position.
		// Example: Cash 5000, BountyPayout 2000, Ticket 1000 gives 6000.
		for(int i = 0; i < payload["payout"].Count; i++) {
			if(payload["payout"].keys[i] == "BountyPayout") {
				continue;
			}
			if(payload ["payout"][i].HasField("value"))
				totalPayoutAmt += Format.ToLong(payload ["payout"] [i] ["value"]);
		}

		if(totalPayoutAmt == 0) {
			return;
		}
		if(!isUnfinished && !Kpoker.kpoker.gView [channel].GetComponent<tournamentModel> ().isBlitzSatellite) {
			string message = Format.ToString (Global.@global.langGameView ["atm"] ["atm-info"]) + " " + Format.CentLongFlexFormatWithCent(totalPayoutAmt, true, channel);
			Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message, 99, delegate {

			});
		}
	}

	/// <summary>
	/// The packet is built before the async balance refresh, and the closure captures it. It is
	/// only sent if the balance for the table's mode covers currency; errors from the refresh are
	/// swallowed.
	/// </summary>
	public void sendMessage_BuyPrize(int channel, long currency = 0)	// ... Blitz Satellite
	{
		JSONObject jsonData = new JSONObject(JSONObject.Type.OBJECT);	

		JSONObject c = null;
		c = new JSONObject(JSONObject.Type.OBJECT);
		c.AddField("type", "Cash");
		c.AddField("value", currency);

		jsonData.AddField("currency", c);

		RestCash.restCash.getCashBalance().Then(() => 
			{
				long balance = (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode == "real") ? Global.@global.cashAmount : Global.@global.playMoney;
				if (balance >= currency) {
					SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "BuyPrize", jsonData);
				} else {
					string message = Format.ToString(Global.@global.langCommonMessage["WL-not-enough-for-ftw"]);
					Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message, 0, delegate {});
				}
			}).Catch(e => {});
	}
	
	/// <summary>
	/// On success the alert is cleared and the win animation starts. The prize popup comes 3
	/// seconds later through the coroutine, but the queue is released at once.
	/// </summary>
	public void receiveMessage_BuyPrizeResult(int channel, JSONObject payload) {
		if (payload.HasField ("failure")) {
			GamesApi.gamesApi.receiveMessage_callback_failure (payload ["failure"], channel);
		} else {
			Kpoker.kpoker.gView [channel].GetComponentInChildren<CommonUiSystemWidePopup> ().SetAlertMsg (false, "");
			Kpoker.kpoker.gView [channel].GetComponent<GameView> ().frameView.GetComponent<FrameView> ().setAtmItmAnimationForBlitzSatellite ();

			string prizeText;
			// Only Ticket prizes get a name; runs of three spaces in it become " + ". Other prize
			// types pass an empty string.
			if (Kpoker.kpoker.gView [channel].GetComponent<tournamentModel> ().zonePrizeItem != null && Format.ToString (Kpoker.kpoker.gView [channel].GetComponent<tournamentModel> ().zonePrizeItem ["type"]) == "Ticket") {
				prizeText = Format.ToString (Kpoker.kpoker.gView [channel].GetComponent<tournamentModel> ().zonePrizeItem ["value"] ["name"] ["text"]);
				prizeText = prizeText.Replace ("   ", " + ");
			} else {
				prizeText = "";
			}

			StartCoroutine (openCyclonePrizePopup(channel, prizeText));
		}
		MessageController.messageManager.nextDelayPacketTurn(channel);
	}
	
	IEnumerator openCyclonePrizePopup(int channel, string prizeText) {
		yield return new WaitForSeconds (3);
		// The table view may be gone after the 3-second wait, so it is checked before use.
		if(Kpoker.kpoker.gView[channel] != null) {
			Kpoker.kpoker.gView [channel].GetComponentInChildren<CommonUiSystemWidePopup> ().SetAlertMsg (false, "");
			string message = Format.ToString(Global.@global.langCommonMessage["GT-blitz-satellite-win-no-confirm"]).Replace("%1", prizeText);
			Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message, 1, delegate {});
		}
	}

	/// <summary>
	/// Fetches tickets first, then uses the first one with a serial and no usedTime. Nothing is
	/// sent when none qualifies; gameNumber and tableNumber are only added when positive.
	/// </summary>
	public void sendMessage_UseRailTableTicket(int channel)
	{
		GamesApiDataSet.gamesApiDataSet.sendMessage_FetchRailTableTickets(channel, delegate () {
			string availableSerial = null;
			if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().railTableTickets != null
				&& Kpoker.kpoker.gView[channel].GetComponent<gameModel>().railTableTickets.Count > 0)
			{
				for(int i = 0; i < Kpoker.kpoker.gView[channel].GetComponent<gameModel>().railTableTickets.Count; i++) {
					if(!Kpoker.kpoker.gView[channel].GetComponent<gameModel>().railTableTickets[i].HasField("usedTime")
						&& Kpoker.kpoker.gView[channel].GetComponent<gameModel>().railTableTickets[i].HasField("serial")) {
						availableSerial = Format.ToString(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().railTableTickets[i]["serial"]);
						break;
					}
				}
			}

			if(availableSerial != null) {
				JSONObject jsonData = new JSONObject();
				jsonData.AddField("serial", availableSerial);
				if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber > 0) {
					jsonData.AddField("gameNumber", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().gameNumber);
				}
				if(Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableNumber > 0) {
					jsonData.AddField("tableNumber",Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableNumber);
				}
				SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "UseRailTableTicket", jsonData);
			}
		});
	}

	/// <summary>
	/// A failure shows the interrupted popup. On success the player leaves the wait list, and the
	/// refreshed ticket list is copied into Global. This handler does not release the packet queue.
	/// </summary>
	public void receiveMessage_UseRailTableTicketResult(int channel, JSONObject payload)
	{
		channel = 0;/* default channel table RGT shoud be 0*/
		if(payload.HasField("failure")) {
			string message = Format.ToString(Global.@global.langCommonMessage["WL-interrupted"]);
			Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(message, 0, delegate {});
		} else {
			CtrUiSeat.ctrUiSeat.checkAndLeaveWaitList(channel);
			GamesApiDataSet.gamesApiDataSet.sendMessage_FetchRailTableTickets(channel, delegate () {
				Global.@global.railTableTickets = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().railTableTickets.Copy();
			});
		}
	}

	/// <summary>
	/// The default chipToCarry of -1, or any value ≤ 0, leaves the field out of the packet.
	/// </summary>
	public void sendMessage_CashOut(int channel, bool continuous, long chipToCarry = -1) 
	{
		JSONObject jsonData = new JSONObject ();      
		jsonData.AddField("continuous", continuous);
		if(chipToCarry > 0) {
			jsonData.AddField("chipToCarry", chipToCarry);
		}
		SocketController.socketManager.sendCorePacketWithChannel (GamesApiConnect.gamesApiConnect.getConnectChannel (channel), "CashOut", jsonData);        
	}

	public void receiveMessage_CashOutResult(int channel, JSONObject payload) 
	{
		if(payload.HasField("failure")) {
			string failure = Format.ToString(payload["failure"]);
			// Exact match here, unlike the Contains check in receiveMessage_BuyChipResult. Both
			// buttons of the popup do nothing.
			if(failure == "901" || failure == "902") {
				// Leave while transferring to main account.
				string message = Format.ToString (Global.@global.langCommonMessage ["GC-add-chip-nomoney-fail"]);
				Kpoker.kpoker.gView [channel].GetComponentInChildren<CommonUiPopup> ().openPopUpWithTwoButtons (message, 12, delegate {
				}, delegate {
				}, 0);
			} else {
				GamesApi.gamesApi.receiveMessage_callback_failure(payload["failure"], channel);
			}
		}
		MessageController.messageManager.nextDelayPacketTurn(channel);
	}

	/// <summary>
	/// Passes the table's limits, stakes, mode, balances and timestamp to the popup. isAllinOrFold
	/// is only added when true.
	/// </summary>
	public void OpenBuyInPopup(int channel)
	{
		JSONObject data = new JSONObject (JSONObject.Type.OBJECT);
		data.AddField ("channel", channel);
		data.AddField ("displayMin", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().displayMin.ToString());
		data.AddField ("displayMax", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().displayMax.ToString());
		data.AddField ("defaultBuyin", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().defaultBuyin);
		data.AddField ("stakesText", Kpoker.kpoker.gView[channel].GetComponent<GameView>().tableInfoView.GetComponent<TableInfoViewController>().GetStakesText (channel));
		data.AddField ("tableName", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().tableTitle);

		data.AddField ("mode", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode);
		data.AddField ("userAmount", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().userAmount);
		data.AddField ("bblindAmount", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bblindAmount);
		data.AddField ("buytimpStamp", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().buytimpStamp);

		data.AddField ("currentBalance", Kpoker.kpoker.gView [channel].GetComponent<gameModel> ().currentBalance);
		data.AddField ("currencyType", Kpoker.kpoker.gView [channel].GetComponent<gameModel> ().currencyType);

		if (lib_pokerrule.pokerrule.isAllinOrFold (channel)) {
			data.AddField ("isAllinOrFold", lib_pokerrule.pokerrule.isAllinOrFold (channel));
		}

		try {
			// A confirmed amount above 0 is stored as requestBuyChip if the player is not seated,
			// or topped up at once if seated. Both cast to int, which truncates values above
			// int.MaxValue. Exceptions from opening the popup are swallowed.
			Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiBuyInPopup>().OpenBuyInPopup (data, delegate(JSONObject obj) {
				long amount = 0;
				if (obj.HasField ("requestBuyChip"))
					amount = Format.ToLong(obj ["requestBuyChip"]);
				if (amount > 0) {
					// Has not yet sat down, buy in after sitting.
					if (Kpoker.kpoker.gView[channel].GetComponent<gameModel> ().sitState < 1) {
						Kpoker.kpoker.gView [channel].GetComponent<gameModel> ().requestBuyChip = (int)amount;
					} else {
						AccountApi.accountApi.SetOneTimeTopup (channel, (int)amount);
					}
				}
			});
		}
		catch (Exception) {
		}
	}
}
