/*
 * Unity component behind one poker action-pad button: its btnType string picks both the caption it
 * shows and what a click sends to the game server. Clicks from btnFrame or the optional splash
 * button go to ActionForBtn. ActionForBtn resolves the table channel and either sends the matching
 * message through the GamesApi singletons or starts a balance check with a popup, then tells the
 * padViewController on padView which button groups to lower. setButton, setAmount and
 * setAllAmountWithShowChipsModel format betAmount into the labels, using USD formatting for rebuy
 * and add-on buttons. toggleActionBtn switches between ACTION and OPTION captions, using the
 * cached betAmountStr and the saved splash-button state to restore the ACTION view.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using SimpleJSON;

public class GameButton : MonoBehaviour {

    /// <summary>
    /// NONE is the default until toggleActionBtn is called. OPTION swaps the Bet and RaiseTo labels
    /// for option captions and hides the splash button, and ACTION restores the amount and caption.
    /// </summary>
    public enum BTN_OPTION_MODE { NONE, ACTION, OPTION }

    #region -------- 屬性區域 --------

    /** 按鈕暫存的key */
    public string allInBtnType = "";

    /** 按鈕要傳送大廳的類型 */
    [HideInInspector]
    public RectTransform padView;
    /// <summary>
    /// Selects the branch in ActionForBtn, the caption in _SetString, and whether amounts are
    /// formatted as USD; values are compared as exact, case-sensitive strings.
    /// </summary>
    public string btnType;
    /// <summary>
    /// Must be assigned before Start runs, since Start adds the click listener to it without a null
    /// check.
    /// </summary>
    [HideInInspector]public Button btnFrame;
    public Button splashPotBtn; //Splash the Tode效果專用按鈕

    /// <summary>
    /// Clamp bounds applied to the Bet, Call, RaiseTo group in ActionForBtn; a value of 0 turns
    /// that bound off.
    /// </summary>
    public long min;
    public long max;
    /// <summary>
    /// Amount a click on btnFrame sends; setButton updates it only for a nonzero chip, and
    /// setAmount always does.
    /// </summary>
    public long betAmount;

    public Text betAmountText;
    public Text btnText;
    public Text btnTextWithAmount;
    /// <summary>
    /// For Rebuy-In, DoubleRebuy-In and AddOn, setButton hides the plain caption and shows the
    /// caption-with-amount and amount objects instead.
    /// </summary>
    public RectTransform btnTextTransform;
    public RectTransform btnTextWithAmountTransform;
    public RectTransform betAmountTransform;

    /// <summary>
    /// Starts as NONE, the enum default, and only toggleActionBtn changes it.
    /// </summary>
    private BTN_OPTION_MODE currentOptionMode;
    private bool isShowingSlider;
    /// <summary>
    /// Table channel for this button; -1 means not set, so getId falls back to the parent
    /// gameModel.
    /// </summary>
    int channel = -1;

    /** 暫存按鈕中的數字金額 */
    public string betAmountStr = "";
    /** 暫存的效果類型 */
    public string playEffectType = "";
    /// <summary>
    /// Splash-button state saved by setEffectButton once a mode is set; toggleActionBtn(ACTION)
    /// applies it to splashPotBtn.
    /// </summary>
    public bool canShowSplashPotBtn;
    public bool isEnabledSplashPotBtn;
    #endregion
    #region -------- 事件區 --------
    /// <summary>
    /// Returns the channel set by onChannel, or, while that is still negative, the channel of the
    /// nearest gameModel up the hierarchy; GetComponentInParent also checks this GameObject itself.
    /// </summary>
    public int getId()
    {
        if (channel < 0)
        {
            return GetComponentInParent<gameModel>().channel;
        }
        return channel;
    }
    public void onChannel(int _channel)
    {
        channel = _channel;
    }
    /// <summary>
    /// Wires both buttons to the same dispatch path; the Unity null check on splashPotBtn skips it
    /// when it is unassigned or destroyed.
    /// </summary>
    void Start()
    {
        btnFrame.onClick.AddListener(onClickBtn);
        if (splashPotBtn)
        {
            splashPotBtn.onClick.AddListener(onClickSplashPotBtn);
        }
    }

    private void onClickBtn()
    {
        ActionForBtn(btnType, betAmount);
    }

    /// <summary>
    /// Marks the click as a splash effect before the usual dispatch. This class never resets
    /// playEffectType, and only the RaiseTo and Call branches send it.
    /// </summary>
    private void onClickSplashPotBtn()
    {
        playEffectType = "SplashThePot";
        ActionForBtn(btnType, betAmount);
    }
    #endregion
    #region -------- 功能施行區 --------
    /** 選擇不同的狀態執行動作 */
    public void ActionForBtn(string btnType, long bet)
    {
        // This local shadows the channel field; some branches use it and others call getId()
        // again, which gives the same value.
        int channel = getId();

        // FoldNow acts only at a rush table whose gameModel is not flagged lessThanFullStarted.
        // There it lowers the P buttons and sends GiveUpPlayNow with false; otherwise nothing is
        // sent, but the closing pad calls still run.
        if (btnType == "FoldNow")
        {
            if (lib_pokerrule.pokerrule.isRushPoker(getId()) && !Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().lessThanFullStarted)//Rush play with people or Waitlist rush playing
            {
                padView.GetComponent<padViewController>().startDownPButtons();
                GamesApiSelection.gamesApiSelection.sendMessage_GiveUpPlayNow(getId(), false);
            }
        }
        else if (btnType == "Skip")
        {
            // Skip and LeaveTournament send the same zero-amount buy and hide all show buttons.
            GamesApiBuy.gamesApiBuy.sendMessage_BuyChip(channel, 0);
            padView.GetComponent<padViewController>().hideShowBtnsAll();
        } 
        else if(btnType == "LeaveTournament")
        {
            GamesApiBuy.gamesApiBuy.sendMessage_BuyChip(channel, 0);
            padView.GetComponent<padViewController>().hideShowBtnsAll();
        }
        else if (btnType == "DoubleRebuy-In")
        {
            // The cost is rebuyIn plus rebuyInFee, and this branch needs twice that. For example,
            // rebuyIn 1000 and fee 100 give 1100, so 2200 must be covered.
            long amountOfRebuying = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyIn + Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyInFee;
            // The funds check runs in the callback after a fresh balance request; the second
            // delegate handles a failed request by showing the interrupted popup.
            GamesApiBalance.gamesApiBalance.RequestBalanceForCustomCallbackRetry(channel,

                delegate {

                    // Either the table's own balance (cashAmount when mode is "real", playMoney
                    // otherwise) or tournamentDollars must cover the whole amount alone; the two
                    // are not added together.
                    if ((Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode == "real" ? Global.global.cashAmount : Global.global.playMoney) >= amountOfRebuying * 2 || Global.global.tournamentDollars >= amountOfRebuying * 2)
                    {
                        GamesApiBuy.gamesApiBuy.sendMessage_BuyChip(channel, amountOfRebuying * 2);
                    }
                    else
                    {
                        string warningText = Format.ToString(Global.global.langCommonMessage["WL-not-enough-error"]);
                        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(warningText, 99, null);
                    }

                },
                delegate {

                    string failedConnect = Format.ToString(Global.global.langCommonMessage["WL-interrupted"]);
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(failedConnect, 99, null);
                });

            // Runs at once without waiting for the balance callback, and this branch then also
            // reaches the closing pad calls.
            this.padView.GetComponent<padViewController>().startDownSButtons();
        }
        //鎖桌重新購買//Rebuy が必要
        else if (btnType == "Rebuy-In")
        {
            // Tournament rebuys run the same balance check for a single rebuy amount, while other
            // tables open the one-time top-up. Both paths return early, which skips the closing
            // pad calls.
            if (lib_pokerrule.pokerrule.isTournament(getId()))
            {
                long amountOfRebuying = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyIn + Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().rebuyInFee;
                GamesApiBalance.gamesApiBalance.RequestBalanceForCustomCallbackRetry(channel,

                    delegate {

                        if ((Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode == "real" ? Global.global.cashAmount : Global.global.playMoney) >= amountOfRebuying || Global.global.tournamentDollars >= amountOfRebuying)
                        {
                            GamesApiBuy.gamesApiBuy.sendMessage_BuyChip(channel, amountOfRebuying);
                        }
                        else
                        {
                            string warningText = Format.ToString(Global.global.langCommonMessage["WL-not-enough-error"]);
                            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(warningText, 99, null);
                        }

                    },
                    delegate {

                        string failedConnect = Format.ToString(Global.global.langCommonMessage["WL-interrupted"]);
                        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(failedConnect, 99, null);
                    });

                this.padView.GetComponent<padViewController>().startDownSButtons();
                return;
            }
            else
            {
                CtrUI.ctrUI.OnBuyChipClickedForOneTimeTopUp(getId());
                return;
            }
        }
        else if (btnType == "ReJoin")
        {
            GamesApiConnect.gamesApiConnect.sendMessage_ReJoin(getId());
        }
        //鎖桌重新購買//リバイ解除
        else if (btnType == "Unregister")
        {
            GamesApiConnect.gamesApiConnect.sendMessage_ZoneUnregister(getId());
        }
        //鎖桌重新購買//再度参加登録
        else if (btnType == "ImBack")
        {
            CtrUI.ctrUI.OnImBackBtnAction(getId());
        }
        else if (btnType == "AddOn")
        {
            // The add-on cost is addonAmount plus addonFee. With enough funds, a two-button
            // confirmation shows that cost as %1 and addonChipToCharge as %2. The buy is sent and
            // the S buttons lowered only on confirm; cancel does nothing.
            long amountOfAddon = Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonAmount + Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonFee;
            GamesApiBalance.gamesApiBalance.RequestBalanceForCustomCallbackRetry(channel,

                delegate {

                    if ((Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode == "real" ? Global.global.cashAmount : Global.global.playMoney) >= amountOfAddon || Global.global.tournamentDollars >= amountOfAddon)
                    {

                        string payConfirmStr = Format.ToString(Global.global.langCommonMessage["GT-confirm-addon-buy-chips"]);
                        payConfirmStr = payConfirmStr.Replace("%1", Format.CentFixFormat(amountOfAddon));
                        payConfirmStr = payConfirmStr.Replace("%2", Format.CentFixFormat(Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().addonChipToCharge));

                        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithTwoButtons(
                            payConfirmStr,
                            5,
                            delegate {
                                GamesApiBuy.gamesApiBuy.sendMessage_BuyChip(channel, amountOfAddon);
                                this.padView.GetComponent<padViewController>().startDownSButtons();
                            },
                            delegate { 
                                
                            });

                    }
                    else
                    {
                        string warningText = Format.ToString(Global.global.langCommonMessage["WL-not-enough-error"]);
                        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(warningText, 99, null);
                    }

                },
                delegate {

                    string failedConnect = Format.ToString(Global.global.langCommonMessage["WL-interrupted"]);
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(failedConnect, 99, null);
                });
        }
        //鎖桌重新購買//WaitList 希望進入者
        else if (btnType == "WaitList")
        {
            GamesApiConnect.gamesApiConnect.sendMessage_TryJoinWithWaitlist(getId());
            this.padView.GetComponent<padViewController>().startDownSButtons();
        }
        else if (btnType == "SmallBlind" || btnType == "BigBlind" || btnType == "PostBlind" || btnType == "PostDead")
        {
            // Blind posts carry no amount; -1 is passed as the amount for every selection that has
            // none.
            GamesApiSelection.gamesApiSelection.sendMessage_Selection(getId(), btnType, -1, "");
        }//弃牌 //Muck
        else if (btnType == "Fold" ||
                btnType == "FoldAndShow") // action = Fold
        {
            // At a rush table not flagged lessThanFullStarted, a fold is sent as GiveUpPlayNow
            // with true and the turn timer for mySeat is stopped. Elsewhere Fold and FoldAndShow
            // go out as ordinary selections named by btnType.
            if (lib_pokerrule.pokerrule.isRushPoker(getId()) && !Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().lessThanFullStarted)//Rush play with people or Waitlist rush playing
            {
                GamesApiSelection.gamesApiSelection.sendMessage_GiveUpPlayNow(getId(), true);
                Kpoker.kpoker.gView[getId()].GetComponent<GameView>().playerView.GetComponent<PlayView>().stopTimerAnimation(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat);
            }
            else
            {
                GamesApiSelection.gamesApiSelection.sendMessage_Selection(getId(), btnType, -1, "");
            }
        }
        else if (btnType == "SitOut" ||
                btnType == "Check" ||
                btnType == "ShowCards" ||
                btnType == "MuckCards" ||
                btnType == "NoShowCards"
               ) // 全一樣就push
        {
            GamesApiSelection.gamesApiSelection.sendMessage_Selection(getId(), btnType, -1, "");
        }//大盲等待 //強制ベットを待つ
        else if (btnType == "WaitForBigBlind")
        {
            startBlindAction();
        }//一般action
        else if (btnType == "PostAnte" ||
                btnType == "Bet" ||
                btnType == "DoubleBet" ||
                btnType == "DoubleRaiseTo" ||
                btnType == "RaiseTo" ||
                btnType == "Call" ||
                btnType == "BringIn"
                )
        {
            // In OPTION mode a Bet or RaiseTo click only asks the pad to switch to ACTION and
            // returns, sending nothing and skipping the closing pad calls; the other types in this
            // group still send.
            if (currentOptionMode == BTN_OPTION_MODE.OPTION)
            {
                if (btnType == "Bet" || btnType == "RaiseTo")
                {
                    padView.GetComponent<padViewController>().UpdateOptionMode(BTN_OPTION_MODE.ACTION);
                    return;
                }

            }

            //已下 & 加註 & callは最大額以下にしない
            long actionAmount = bet;
            // This clamps the bet parameter, not betAmount. With min 200 and max 5000, a bet of
            // 150 sends 200 and a bet of 8000 sends 5000; when min is 0, only max is checked.
            if (min > 0 && bet < min)
            {
                actionAmount = min;
            }
            else if (max > 0 && bet > max)
            {
                actionAmount = max;
            }

            // Only RaiseTo and Call carry playEffectType; an empty one goes out as an empty string
            // on both paths.
            if (btnType == "RaiseTo" ||
                btnType == "Call")
            {
                if (playEffectType != "")
                {
                    GamesApiSelection.gamesApiSelection.sendMessage_Selection(getId(), btnType, actionAmount, playEffectType);
                }
                else
                {
                    GamesApiSelection.gamesApiSelection.sendMessage_Selection(getId(), btnType, actionAmount, "");
                }
            }
            else
            {
                GamesApiSelection.gamesApiSelection.sendMessage_Selection(getId(), btnType, actionAmount, "");
            }
        }//All-in
        else if (btnType == "AllIn")
        {
            // The action name sent is allInBtnType, as given to setButton, not the string AllIn,
            // and the bet is sent unclamped.
            GamesApiSelection.gamesApiSelection.sendMessage_Selection(getId(), allInBtnType, bet, "");
        }//希望進入をキャンセル
        else if (btnType == "LeaveWaitList")
        {
            GamesApiConnect.gamesApiConnect.sendMessage_Unjoin(getId());
        }//Next hand
        else if (btnType == "NewHand")
        {
            bool haveTableStat = false;
            // Scans the delayed payloads for a TableStat or HandResult header. If one is still
            // queued, only the P buttons are lowered and the queue keeps playing. Otherwise the
            // queue is cleared and switched on, and GiveUpPlayNow is sent with false.
            if (Kpoker.kpoker.gView[getId()].GetComponent<GameView>().delayQueue.pokerPayload.Count > 0)
            {
                foreach (JSONObject pokerPayload in Kpoker.kpoker.gView[getId()].GetComponent<GameView>().delayQueue.pokerPayload)
                {
                    String pType = Format.ToString(pokerPayload["header"]["type"]);
                    if (pType == "TableStat" || pType == "HandResult")
                    {
                        haveTableStat = true;
                        break;
                    }
                }
            }
            padView.GetComponent<padViewController>().startDownPButtons();
            if (!haveTableStat)
            {
                Kpoker.kpoker.gView[getId()].GetComponent<GameView>().delayQueue.clearQueue();
                Kpoker.kpoker.gView[getId()].GetComponent<GameView>().delayQueue.switchOn = true;
                GamesApiSelection.gamesApiSelection.sendMessage_GiveUpPlayNow(getId(),false);
            }
        }

        //鎖桌關閉自動跳回sbutton畫面
        if (btnType == "FoldAndStay")
        {
            // FoldAndStay is checked outside the chain above: it sends a plain Fold, lowers the S
            // buttons and puts a NewHand button in their place. Every other type that did not
            // return lowers the S buttons in the else.
            GamesApiSelection.gamesApiSelection.sendMessage_Selection(getId(), "Fold", -1, "");
            padView.GetComponent<padViewController>().startDownSButtons();
            padView.GetComponent<padViewController>().setSButtons("NewHand", -1);
        }
        else
        {
            padView.GetComponent<padViewController>().startDownSButtons();
        }
        // Every path that reaches the end also lowers the G buttons.
        padView.GetComponent<padViewController>().startDownGButtons();

    }

    public void setMinAndMaxAmount(long _min, long _max)
    {
        min = _min;
        max = _max;
    }
    /// <summary>
    /// With two arguments the inner call binds to the two-parameter overload, because C# prefers
    /// the candidate that needs no default values, so this does not recurse. The slider flag then
    /// switches the button to OPTION mode.
    /// </summary>
    public void setButton(long chip = 0, string opt_allInBtnType = "", bool isShowingSlider_ = false)
    {
        setButton(chip, opt_allInBtnType);
        if (isShowingSlider_)
        {
            toggleActionBtn(BTN_OPTION_MODE.OPTION);
        }
    }

    public void setButton(long chip = 0, string opt_allInBtnType = "") {
        long betAmount_ = chip;
        string betAmountStr_ = "";
        // A zero chip leaves betAmount unchanged and the amount string empty, except for AddOn,
        // whose template below is filled from the current betAmount.
        if (betAmount_ == 0)
        {
            betAmountStr_ = "";
        }
        else
        {
            this.betAmount = chip;
            // Rebuy-In, DoubleRebuy-In and AddOn are always formatted as USD, and other types use
            // the table's currencyType. The flag passed to KeyPadCommmaFormat is true only for
            // USD.
            if((((btnType == "Rebuy-In"
                  || btnType == "DoubleRebuy-In"
                  || btnType == "AddOn"))?"USD":Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().currencyType) == "USD")
            {
                betAmountStr_ = Format.KeyPadCommmaFormat(Format.CentFixFormat(this.betAmount), true);
            }
            else
            {
                betAmountStr_ = Format.KeyPadCommmaFormat(Format.CentFixFormat(this.betAmount), false);
            }
        }

        if (btnType == "AddOn")
        {
            // AddOn replaces the amount with the addon_amount template: %1 becomes the
            // USD-formatted betAmount and %2 becomes addonChipToCharge.
            betAmountStr_ = Format.ToString(Global.global.langGameView["padbutton_new"]["addon_amount"]["text"]).Replace("%1", Format.KeyPadCommmaFormat(Format.CentFixFormat(this.betAmount), true)).Replace("%2", Format.nFormmtter(Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().addonChipToCharge));
        }

        this.allInBtnType = opt_allInBtnType;
        // The caption is refreshed on every call, even when no amount is shown.
        btnText.text = _SetString();

        if(betAmountStr_ != "")
        {
            // betAmountStr is cached only when there is an amount label, so that
            // toggleActionBtn(ACTION) can restore it later.
            if (betAmountText != null)
            {
                betAmountStr = betAmountStr_;
            }
            //若為Rebuy-In改變x1，若有文字改文字，若沒有文字塞入金額//ReBuy-In 真ん中の部分を x1 から文字金額に変更、文字をアップデート
            if (btnType == "Rebuy-In" || btnType == "DoubleRebuy-In" || btnType == "AddOn")
            {
                // These three types move the caption into the text-with-amount object and show the
                // amount object instead of the plain caption.
                btnTextTransform.gameObject.SetActive(false);
                btnTextWithAmountTransform.gameObject.SetActive(true);
                btnTextWithAmountTransform.GetComponent<Text>().text = btnText.text;
                betAmountTransform.gameObject.SetActive(true);
            }

            // The amount label is written here, and it may stay unchanged when chips-in-BB display
            // is on.
            setAllAmountWithShowChipsModel();
        }
    }

    /// <summary>
    /// Stores the amount, and in NONE or ACTION mode also writes the formatted string and the
    /// label. In OPTION mode the label keeps its option caption and betAmountStr is left as it was.
    /// </summary>
    public void setAmount(long chip) {
        betAmount = chip;

        if ((((btnType == "Rebuy-In"
              || btnType == "DoubleRebuy-In"
              || btnType == "AddOn")) ? "USD" : Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().currencyType) == "USD")
        {
            if (currentOptionMode == BTN_OPTION_MODE.NONE || currentOptionMode == BTN_OPTION_MODE.ACTION)
            {
                betAmountStr = Format.KeyPadCommmaFormat(Format.CentFixFormat(this.betAmount), true);
                betAmountText.text = Format.KeyPadCommmaFormat(Format.CentFixFormat(this.betAmount), true);
            }
        }
        else
        {
            if (currentOptionMode == BTN_OPTION_MODE.NONE || currentOptionMode == BTN_OPTION_MODE.ACTION)
            {
                betAmountStr = Format.KeyPadCommmaFormat(Format.CentFixFormat(this.betAmount), false);
                betAmountText.text = Format.KeyPadCommmaFormat(Format.CentFixFormat(this.betAmount), false);
            }
        }
    }

    /** 設定 金額 和 類型*/
    public void setAllAmountWithShowChipsModel()
    {
        // Any exception in the body, such as from a missing label or table view, is caught and
        // ignored, leaving the label as it was.
        try
        {
            string chipType = (btnType == "Rebuy-In"
                               || btnType == "DoubleRebuy-In"
                               || btnType == "AddOn") ? "USD" : Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().currencyType;// "USD" or other

            string betAmountStr_ = "";
            bool isUSD = (btnType == "Rebuy-In"
                          || btnType == "DoubleRebuy-In"
                          || btnType == "AddOn") ? true : false;


            // A zero amount, or chips-in-BB display switched on for a non-USD type, leaves the
            // string empty, and then the label is not changed.
            if (betAmount == 0)
            {
                betAmountStr_ = "";
            }
            else if (!Global.global.isShowChipBB || isUSD)// if not 「Show in Chips」 then show dollars  or isUSD is true
            {
                if (chipType == "USD")
                {
                    betAmountStr_ = Format.KeyPadCommmaFormat(Format.CentFixFormat(this.betAmount), true);
                }
                else
                {
                    betAmountStr_ = Format.KeyPadCommmaFormat(Format.CentFixFormat(this.betAmount), false);
                }
            }

            // chipType is always "USD" for AddOn, so %1 and %2 in the template are always filled
            // here.
            if (btnType == "AddOn")
            {
                betAmountStr_ = Format.ToString(Global.global.langGameView["padbutton_new"]["addon_amount"]["text"]);
                if (chipType == "USD")
                {
                    betAmountStr_ = betAmountStr_.Replace("%1", Format.KeyPadCommmaFormat(Format.CentFixFormat(this.betAmount), true));
                    betAmountStr_ = betAmountStr_.Replace("%2", Format.nFormmtter(Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().addonChipToCharge));
                }
            }

            if (betAmountStr_ != "")
            {
                betAmountText.text = betAmountStr_;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Sends WaitForBigBlind as a selection with no amount, then lets CtrUI handle the waiting
    /// state for this channel.
    /// </summary>
    void startBlindAction()
    {
        GamesApiSelection.gamesApiSelection.sendMessage_Selection(getId(),"WaitForBigBlind", -1, "");
        CtrUI.ctrUI.selectionWaitForBB(getId());
    }
    #endregion
    #region -------- 輔助功能區 --------
    /// <summary>
    /// Maps btnType to its caption under padbutton_new in langGameView, and ImBack also goes
    /// through replaceNewLine. Types not listed, such as PostAnte, DoubleBet, ShowCards, SmallBlind
    /// or PostDead, return an empty string.
    /// </summary>
    string _SetString()
    {
        switch (btnType)
        {
            case "FoldAndStay":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["stay"]["text"]);
            case "Fold":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["fold"]["text"]);
            case "Check":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["check"]["text"]);
            case "BringIn":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["bringin"]["text"]);
            case "Call":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["call"]["text"]);
            case "SitOut":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["sit_out"]["text"]);
            case "RaiseTo":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["raise"]["text"]);
            case "Bet":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["bet"]["text"]);
            case "PostBlind":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["postblind"]["text"]);
            case "AllIn":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["allin"]["text"]);
            case "WaitForBigBlind":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["wait_for_bblind"]["text"]);
            case "ImBack":
                return Format.replaceNewLine(Format.ToString(Global.global.langGameView["padbutton_new"]["imback"]["text"]));
            case "ReEnter":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["reenter_pc"]["text"]);
            case "Unregister":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["unregister"]["text"]);
            case "LeaveTournament":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["leave-tournament"]["text"]);
            case "Skip":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["skip"]["text"]);
            case "NewHand":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["newhand"]["text"]);
            case "Rebuy-In":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["rebuy_in"]["text"]);
            case "WaitList":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["waitlist"]["text"]);
            case "LeaveWaitList":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["leave_waitlist"]["text"]);
            case "ReJoin":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["rejoin"]["text"]);
            case "DoubleRebuy-In":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["double-rebuy-in"]["text"]);
            case "AddOn":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["addon"]["text"]);
            case "FoldNow":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["foldnow"]["text"]);
        }
        return "";
    }

    public void stopTimersAndAnimations()
    {
    }

    public void setTimer(int opt_time)
    {

    }

    /// <summary>
    /// NONE only records the mode and changes nothing on screen.
    /// </summary>
    public void toggleActionBtn(BTN_OPTION_MODE optionMode)
    {
        currentOptionMode = optionMode;
        switch (optionMode)
        {
            case BTN_OPTION_MODE.ACTION:
                // ACTION restores the cached amount and caption, then applies the saved splash
                // state.
                _SetActionBtnText();
                if (splashPotBtn != null)
                {
                    splashPotBtn.gameObject.SetActive(canShowSplashPotBtn);
                    splashPotBtn.interactable = isEnabledSplashPotBtn;
                }
                break;
            case BTN_OPTION_MODE.OPTION:
                // OPTION always hides the splash button, whatever state was saved.
                _SetOptionsBtnText();
                if (splashPotBtn != null)
                {
                    splashPotBtn.gameObject.SetActive(false);
                }
                break;
        }
    }

    /** 設置按鈕金額 和 下注方式 Check or Call......*/
    void _SetActionBtnText()
    {
        if (betAmountText != null)
        {
            betAmountText.text = betAmountStr;
        }
        if (btnText != null)
        {
             this.btnText.text = _SetString();
        }
    }

    /** 設置按鈕金額 和 下注方式 Options*/
    void _SetOptionsBtnText()
    {
        // Both labels are required. Only Bet and RaiseTo change, and other types keep their text.
        // Afterwards the amount label holds a caption and the main label holds the common options
        // text.
        if(betAmountText == null || btnText == null)
        {
            return;
        }
        if (btnType == "Bet")
        {
            betAmountText.text = _SetString();
            btnText.text = Format.ToString(Global.global.langGameView["common"]["options"]);
        } else if (btnType == "RaiseTo") {
            betAmountText.text = Format.ToString(Global.global.langGameView["common"]["raise"]);
            btnText.text = Format.ToString(Global.global.langGameView["common"]["options"]);
        }
    }

    /** 依照不同效果類型切換按鈕顯示狀態 */
    public void setEffectButton(string effectType_,bool isShowed_,bool isEnabled_)
    {
        // Before any mode is set, the button changes at once. Afterwards the state is saved, applied
        // at once in ACTION mode, and toggleActionBtn(ACTION) applies it. This mirrors the ACTION path.
        switch (effectType_)
        {
            // Only SplashThePot is handled, and any other effect type is ignored.
            case "SplashThePot":
                if (currentOptionMode == BTN_OPTION_MODE.NONE)
                {
                    splashPotBtn.gameObject.SetActive(isShowed_);
                    splashPotBtn.interactable = isEnabled_;
                }
                else
                {
                    canShowSplashPotBtn = isShowed_;
                    isEnabledSplashPotBtn = isEnabled_;
                    if (currentOptionMode == BTN_OPTION_MODE.ACTION && splashPotBtn != null)
                    {
                        splashPotBtn.gameObject.SetActive(isShowed_);
                        splashPotBtn.interactable = isEnabled_;
                    }
                }
                break;
        }
    }
    #endregion
}
