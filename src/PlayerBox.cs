/*
 * Drives one seat's player box on a poker table: it shows the nickname or a short-lived action
 * label, the balance (masked, formatted or replaced by a play-it-safe amount), and reacts to
 * left-clicks near the seat. A click on an open seat checks the running-game count, reserves the
 * seat in the parent gameModel, may show a bomb-pot notice, and then calls tryJoinForSeat, which
 * asks for a password on private tables. A click on another occupied seat toggles the player-note
 * popup and preselects its stored style, while a click on the local seat can open the avatar
 * wheel, whose choice is saved to preferences and the profile. Table state is read from
 * Kpoker.kpoker.gView at the index from getId(), which falls back to the parent gameModel's
 * channel until one is set. setPlayerAction schedules rollToNickName to bring the nickname back
 * after two seconds, and stopTimersAndAnimations cancels that pending restore.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Most methods read the PlayerArea on playerArea or in the parent chain, and a gameModel in the
/// parent chain, so those components must be present for clicks and redraws to work.
/// </summary>
public class PlayerBox : MonoBehaviour
{
    //コンポーネント
    public Transform playerArea;
    public Transform infoBox;
    public Transform emptyBox;
    public Transform nickNameText;
    public Transform infoText;
    /// <summary>
    /// infoBg and infoBgForMySeat are alternatives: setPlayerBox turns exactly one of them on,
    /// depending on whether this box's seat is the local player's mySeat.
    /// </summary>
    public Transform infoBg;
    public Transform infoBgForMySeat;
    public Transform infoBoxDecoration;

    // プレイヤーのフォント
    public TMP_FontAsset nicknameFont;
    /// <summary>
    /// actionFont is used while an action label is on screen, and nicknameFont is restored by
    /// setNicknameAndBox when the label rolls back.
    /// </summary>
    public TMP_FontAsset actionFont;

    /// <summary>
    /// -99 means the nickname text's resting Y has not been captured yet; the first redraw on a
    /// layout where isMySeat6Seat() is true records it, and later redraws position the text
    /// relative to that value.
    /// </summary>
    public float originalYPos = -99f;

    private string nickname = "";
    /// <summary>
    /// Last value given to setPlayerBalance; a negative balance is shown masked and also keeps a
    /// click on this seat from opening the player note.
    /// </summary>
    private long balance;
    /// <summary>
    /// The action code from the latest setPlayerAction call.
    /// </summary>
    private string btnType;
    /// <summary>
    /// Seat number from setPlayerBox; it stays 0 until that call, and setPlayerBalance compares it
    /// with mySeat to decide whether to update the model's currentBalance.
    /// </summary>
    private int number;
    /// <summary>
    /// -1 means no channel has been set yet, so getId and Start fall back to the parent gameModel.
    /// </summary>
    private int channel = -1;
    /// <summary>
    /// Handle of the pending nickname restore, kept so stopTimersAndAnimations can cancel it.
    /// </summary>
    private Coroutine rollCoroutine;

    private Ray ray;
    private RaycastHit hit;
    /// <summary>
    /// Returns the table index used for every Kpoker.kpoker.gView lookup; while channel is negative
    /// it asks the nearest parent gameModel on each call instead of caching.
    /// </summary>
    public int getId()
    {
        if (channel < 0)
        {
            return GetComponentInParent<gameModel>().channel;
        }
        return channel;
    }
    /// <summary>
    /// Any value of 0 or more ends the parent lookup, and Start then keeps it instead of
    /// overwriting it.
    /// </summary>
    public void onChannel(int _channel)
    {
        channel = _channel;
    }

    /// <summary>
    /// Caches the parent's channel only if onChannel has not run first, then applies the configured
    /// background color to the local-seat box.
    /// </summary>
    void Start()
    {
        if (channel < 0)
        {
            channel = GetComponentInParent<gameModel>().channel;
        }

        UpdateSkinColor();
    }

    /// <summary>
    /// Polls for a left-click each frame; clicks over any UI element are ignored, so popups on top
    /// of the table do not also trigger seat actions.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                // Only X and Y of the world point are used, so the hit test below is a 2D distance
                // that ignores depth.
                Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector2 mousePos2D = new Vector2(mousePos.x, mousePos.y);

                // A hit is within 0.8 world units of the box: with the box at (1, 2), a click at
                // (1.5, 2.5) is about 0.71 away and counts, one at (1.6, 2.6) is about 0.85 away
                // and does not. Taking the seat then needs a non-rush table, no one seated in
                // playerArea, mySeat below 0, maxSeat at least 0, reservedSeat at -1 or below,
                // isRestrictedJoinTable false and isObserved false.
                if (Vector2.Distance(mousePos2D, transform.position) < 0.8f)
                {
                    //まだ空いてる場合
                    if (!lib_pokerrule.pokerrule.isRushPoker(getId()) && (playerArea.GetComponent<PlayerArea>().model_isSeat == false &&
                         Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat < 0 &&
                         Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().maxSeat >= 0 &&
                         Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().reservedSeat <= -1 &&
                         !Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isRestrictedJoinTable &&
                         !Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isObserved))
                    {
                        //ゲーム進行中に同時プレイ数が超えてた場合のチェック
                        RegisteredGamesController.rgames.GetRegisteredCount().Then(runningCnt =>
                        {
                            // Only cash games act on the running-game count; for other game types
                            // this click ends here with no reservation.
                            if (!lib_pokerrule.pokerrule.isCashGame(getId()))
                            {
                                return;
                            }

                            // A count of four or more stops the join, for example 3 proceeds and 4
                            // stops: the loading spinner is turned off and the error popup is
                            // requested with the given code, and no seat is reserved.
                            if (runningCnt >= 4)
                            {
                                //エラー表示
                                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiLoading>().spinOff();
                                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().onErrorPopupRequest("-10101", null, false);
                            }
                            else
                            {

                                //============================================
                                // 席確約処理
                                //============================================
                                playerArea.GetComponent<PlayerArea>().setReservation(true);
                                // The area is marked reserved and clearSeatAll runs before this
                                // seat's playerNum is written to reservedSeat, which
                                // tryJoinForSeat and its password-cancel path read back later.
                                GetComponentInParent<PlayView>().clearSeatAll();
                                GetComponentInParent<gameModel>().reservedSeat = playerArea.GetComponent<PlayerArea>().playerNum;

                                //============================================
                                // ボムポット用の処理（ボムポット情報要求応答受信後に着席処理）
                                //============================================
                                if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().isBombPotGame)
                                {
                                    // On bomb-pot tables the notice and the join run only in the
                                    // callback of the bomb-pot info request, so the join waits for
                                    // that reply; the notice then reads bombPotCountPerHour and
                                    // bombPotMultiplier from the model.
                                    GamesApiDataSet.gamesApiDataSet.sendMessage_RequestBombPotInfo(getId(),
                                        () =>
                                        {
                                            // The notice is shown when bomb_pot_dont_show is empty
                                            // or parses as false; once it has been stored as
                                            // "True" later joins skip straight to tryJoinForSeat.
                                            if (string.IsNullOrEmpty(PlayerPrefs.GetString("bomb_pot_dont_show")) ||
                                                PlayerPrefs.HasKey("bomb_pot_dont_show") && !(bool.Parse(PlayerPrefs.GetString("bomb_pot_dont_show"))))
                                            {
                                                string message = Format.ToString(Global.global.langCommonMessage["GC-bomb-pot-notice"]);
                                                // %1 becomes an opening span tag carrying the
                                                // configured bomb-pot hours value and %2 its closing
                                                // tag; MigrateMsg then turns that span into a
                                                // TextMeshPro link with colored, underlined text.
                                                message = message.Replace("%1", $"<span {Global.global.websiteConfig["siteUrl"]["desktopWebsite"]["bombPotHoursInfo"]}>");
                                                message = message.Replace("%2", "</span>");
                                                message = MigrateMsg(message);
                                                // %3 and %4 are filled only after MigrateMsg, so
                                                // their values never pass through its quote
                                                // stripping or span matching.
                                                message = message.Replace("%3", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bombPotCountPerHour);
                                                // Any limitType other than "fixed" gives the
                                                // multiplier in big blinds with a lowercased label,
                                                // and "fixed" gives it in small bets: a multiplier
                                                // of 2 yields "2 " followed by the matching label.
                                                string jackpotMult = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType != "fixed" ?
                                                    Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bombPotMultiplier.ToString() + " " + (Format.ToString(Global.global.langGameView["buy"]["big-blinds"])).ToLower() :
                                                    Kpoker.kpoker.gView[channel].GetComponent<gameModel>().bombPotMultiplier.ToString() + " " + Format.ToString(Global.global.langGameView["buy"]["small-bets"]);
                                                message = message.Replace("%4", jackpotMult);

                                                // The callback stores the checkbox state and then
                                                // joins, so the join happens whether or not the box
                                                // was checked; only the stored value decides if the
                                                // notice shows again.
                                                CommonUiPopup.popup.openPopUpWithCheckBoxOneButton(message, Format.ToString(Global.global.langCommonMessage["GT-jackpot-rejoin-check"]),
                                                99, (isChecked) =>
                                                {
                                                    PlayerPrefs.SetString("bomb_pot_dont_show", isChecked.ToString());
                                                    tryJoinForSeat();
                                                }, null);
                                            }
                                            else
                                            {
                                                tryJoinForSeat();
                                            }
                                        });
                                }
                                else
                                {
                                    // Tables without bomb pots join as soon as the seat is
                                    // reserved.
                                    tryJoinForSeat();
                                }
                            }
                        }).Catch((e) =>
                        {
                            //エラー表示
                            Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiLoading>().spinOff();
                        });
                    }
                    //着席中クリック
                    if (GetComponentInParent<PlayerArea>().model_isSeat == true)
                    {
                        // A click on another player's seat with a balance of 0 or more toggles
                        // that player's note popup, unless isNotGetCardsCashGame is true for this
                        // table.
                        if (playerArea.GetComponent<PlayerArea>().playerNum != Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat //かつ,
                           && balance >= 0   //かつ,
                           && !CtrUiSeat.ctrUiSeat.isNotGetCardsCashGame(getId())           //かつ,自分の場合は,CtrOutboarder.cs側でイベントを処理するので除外
                           )     //プレイヤーノートポップアップ起動
                        {
                            //ドラッグ中の場合、PlayerNote起動させない
                            if (GetComponentInParent<PlayView>().padView
                                .GetComponent<padViewController>().sliderLayer.gameObject.activeSelf
                                && playerArea.GetComponent<PlayerArea>().positionNum == 8)
                            {
                                // Returning here skips both opening and closing the note, so this
                                // click leaves the popup state unchanged while the pad view's
                                // slider layer is active and this area's positionNum is 8.
                                return;
                            }

                            // The note popup acts as a toggle: this click opens it when it is
                            // closed and closes it when it is already open.
                            if (!Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().playerNotePopUp)
                            {
                                // No note opens while the buy-in popup is fully open, a general
                                // popup is open, or the jackpot deal-making popup is open.
                                if (Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiBuyInPopup>().isCompletelyOpened ||
                                    Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPopup>().isOpened ||            //ポップアップが開かれている
                                    Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiJackpotDealMakingPopup>().isOpened) //ディールメイキングポップアップが開かれている
                                {
                                    return;
                                }

                                // Opens the note for this seat first, then brings the style
                                // toggles in line with the style stored in the area's noteInfo.
                                Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().openPlayerNotePopUP(GetComponentInParent<PlayerArea>().playerNum, GetComponentInParent<PlayerArea>().positionNum);
                                // With a stored style, any toggle that is on is switched off and
                                // isNoteChanged is left false, then the toggle named by the style
                                // is switched on.
                                if (GetComponentInParent<PlayerArea>().noteInfo.HasField("style") && !string.IsNullOrEmpty(Format.ToString(GetComponentInParent<PlayerArea>().noteInfo["style"])))
                                {
                                    // TOGGLEがチェックされてる場合はTOGGLE解除

                                    if (Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().ToggleGroup.AnyTogglesOn())
                                    {
                                        Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().isNoteChanged = false;
                                        Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().ToggleGroup.SetAllTogglesOff(true);
                                    }

                                    Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().isNoteChanged = false;
                                    // A style name that matches no case leaves every toggle off.
                                    switch (Format.ToString(GetComponentInParent<PlayerArea>().noteInfo["style"]))
                                    {
                                        case "Down":
                                            Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().Down.isOn = true;
                                            break;
                                        case "Brown":
                                            Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().Brown.isOn = true;
                                            break;
                                        case "Exclamation":
                                            Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().Exclamation.isOn = true;
                                            break;
                                        case "Basic":
                                            Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().Basic.isOn = true;
                                            break;
                                        case "Up":
                                            Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().Up.isOn = true;
                                            break;
                                        case "Darkgreen":
                                            Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().Darkgreen.isOn = true;
                                            break;
                                        case "Dot":
                                            Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().Dot.isOn = true;
                                            break;
                                        case "Darkblue":
                                            Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().Darkblue.isOn = true;
                                            break;
                                        case "X":
                                            Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().X.isOn = true;
                                            break;
                                        case "Question":
                                            Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().Question.isOn = true;
                                            break;
                                    }
                                }
                                else
                                {
                                    // With no stored style all toggles are cleared; isNoteChanged
                                    // is computed before the clear, so it becomes true when no
                                    // toggle was on and false when one was on.
                                    Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().isNoteChanged = !Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().ToggleGroup.AnyTogglesOn();
                                    Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().ToggleGroup.SetAllTogglesOff(true);
                                }
                            }
                            else
                            {
                                // A second click on the same kind of seat while the note is open
                                // closes it.
                                Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPlayerNote>().closePlayerNotePopup();
                            }
                        }


                        //自分のアバター設定ポップアップ起動
                        else if (GetComponentInParent<PlayerArea>().playerNum == Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat)
                        {
                            //パケットロック中など、クリックさせない
                            if (Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().packetLock ||
                                !GetComponentInParent<PlayerArea>().model_isSeat)
                            {
                                // Clicks on the local seat are ignored while the tournament model
                                // has packetLock set or the parent area reports no seat.
                                return;
                            }

                            // Avatar picking is blocked only when the whole preference path
                            // general / game-options / show-player-avatar exists and is false; a
                            // missing preference or missing key lets it continue.
                            if (Global.global.preference != null &&
                               Global.global.preference.HasField("general") &&
                               Global.global.preference["general"].HasField("game-options") &&
                               Global.global.preference["general"]["game-options"].HasField("show-player-avatar") &&
                               !Format.ToBool(Global.global.preference["general"]["game-options"]["show-player-avatar"]))
                            {
                                return;
                            }

                            //自分のポジションの場合
                            if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().currentSeat == GetComponentInParent<PlayerArea>().playerNum)
                            {
                                // Nothing opens when the model's currentSeat equals this seat's
                                // playerNum.
                                return;
                            }
                            //自分のポジションでない場合
                            else
                            {
                                // The avatar wheel opens only when isNextPahseAccount is true,
                                // CtrUI.isDim is false for this table, and this seat is still the
                                // local mySeat.
                                if (Global.global.isNextPahseAccount() &&
                                    !CtrUI.ctrUI.isDim(getId()) &&
                                    Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat == GetComponentInParent<PlayerArea>().playerNum)
                                {
                                    showAvatarWheelView(true);
                                }

                            }
                        }
                    }//End of model_isSeat
                }
            }
        }
    }

    //---------------------------------------------------------------------
    // プレイヤーボックスを初期化
    //---------------------------------------------------------------------
    public void initLayer()
    {
        // Rush poker tables hide the empty-seat box, and other tables keep it while blanking the
        // nickname and balance texts.
        if (lib_pokerrule.pokerrule.isRushPoker(getId()))
        {
            emptyBox.gameObject.SetActive(false);
        }
        else
        {
            nickNameText.GetComponent<TextMeshPro>().SetText("");
            infoText.GetComponent<TextMeshPro>().SetText("");
        }
    }

    /// <summary>
    /// Sends the join for the seat stored in the parent gameModel's reservedSeat, so it must run
    /// after Update has written that field.
    /// </summary>
    private void tryJoinForSeat()
    {
        // Private tables go through a password prompt; public tables send the join at once with
        // the parent model's channel and reserved seat.
        if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isPrivate)
        {
            // Submitting a password sends a protected join for the same reserved seat; whether the
            // password is accepted is decided by the reply to that request.
            Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiPopup>().showPrivatePopup(25,
            (passwd) =>
            {
                GamesApiConnect.gamesApiConnect.sendMessage_tryJoinForProtected(getId(),
                GetComponentInParent<gameModel>().reservedSeat,
                passwd);
            },
            () =>
            {
                // NOTE:トーナメントはパスワードありのテーブルにはブラインド席にもつかないし
                //      ブラインド席にいる時に着席処理もしないので何もしないでok
                if (!lib_pokerrule.pokerrule.isTournament(getId()))
                {
                    // パスワード入力失敗として席予約をはずす
                    int currentReservedSeat = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().reservedSeat;
                    // On cancel, the reserved seat is read before reservedSeat is reset to -1, so
                    // clearSeat still gets the seat number after OnEmptySeat has run for the
                    // table.
                    GetComponentInParent<gameModel>().reservedSeat = -1;
                    CtrUI.ctrUI.OnEmptySeat(getId());
                    GetComponentInParent<PlayView>().clearSeat(currentReservedSeat);
                    // The incorrect-password text is hidden so it does not show the next time the
                    // prompt opens.
                    CommonUiPopup.popup.incorrectPasswordText.gameObject.SetActive(false);
                }
            }
            );
        }
        else
        {
            //着席処理
            GamesApiConnect.gamesApiConnect.sendMessage_TryJoin(GetComponentInParent<gameModel>().channel, GetComponentInParent<gameModel>().reservedSeat);
        }
    }

    //ポーカープレイヤーボックスの値、スキン設定
    public void setPlayerBox(int _number, long _balance, string _nickname)
    {
        // number and nickname are stored before the redraw, because setNicknameAndBox shows
        // nickname and setPlayerBalance compares number with mySeat.
        number = _number;
        nickname = _nickname;

        setNicknameAndBox();
        setPlayerBalance(_balance);

        // The local seat uses infoBgForMySeat, whose color comes from UpdateSkinColor; every other
        // seat uses infoBg.
        if (_number == Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat)
        {
            infoBg.gameObject.SetActive(false);
            infoBgForMySeat.gameObject.SetActive(true);
        }
        else
        {
            infoBg.gameObject.SetActive(true);
            infoBgForMySeat.gameObject.SetActive(false);
        }
    }

    //ポーカープレイヤーボックスの値、スキン設定
    public void setPlayerAction(string btnType)
    {
        // Maps the action to one of three color groups: bets, raises, all-ins and blinds go to
        // "Yellow", the three fold variants go to "Red", and anything else, including unknown
        // codes, goes to "Green".
        this.btnType = btnType;
        string btnColorType;
        if (btnType == "AllIn" || btnType == "RaiseTo" || btnType == "Bet" || btnType == "AllInRaise" || btnType == "DoubleRaiseTo" || btnType == "BigBlind" || btnType == "SmallBlind" || btnType == "PostBlind")
        {
            btnColorType = "Yellow";
        }
        else if (btnType == "Fold" || btnType == "FoldAndShow" || btnType == "FoldAndStay")
        {
            btnColorType = "Red";
        }
        else
        {
            btnColorType = "Green";
        }

        // The label text comes from getTypeText; each color branch replaces only the RGB values
        // and keeps the text's current alpha.
        nickNameText.GetComponent<TextMeshPro>().SetText(getTypeText(btnType));
        if (btnColorType == "Green")
        {
            nickNameText.GetComponent<TextMeshPro>().color = new Color(0.1882f, 0.7098f, 0.3372f, nickNameText.GetComponent<TextMeshPro>().color.a);
        }
        else if (btnColorType == "Red")
        {
            nickNameText.GetComponent<TextMeshPro>().color = new Color(0.8784f, 0.1176f, 0.149f, nickNameText.GetComponent<TextMeshPro>().color.a);
        }
        else
        {
            nickNameText.GetComponent<TextMeshPro>().color = new Color(0.9843f, 0.6901f, 0.2313f, nickNameText.GetComponent<TextMeshPro>().color.a);
        }

        // Every action except SitOut switches to actionFont with a larger maximum size and
        // schedules a return to the nickname; a SitOut label stays until something else redraws
        // the text.
        if (this.btnType != "SitOut")
        {
            nickNameText.GetComponent<TextMeshPro>().font = actionFont;
            nickNameText.GetComponent<TextMeshPro>().fontSizeMax = 2.9f;

            if (playerArea.GetComponent<PlayerArea>().isMySeat6Seat())
            {
                if (originalYPos == -99)
                {
                    originalYPos = nickNameText.position.y;
                }
                // The label is lifted 0.02 above the captured resting Y: with a resting Y of 1.50
                // it sits at 1.52, and setNicknameAndBox moves it back to 1.50.
                nickNameText.position = new Vector2(nickNameText.position.x, originalYPos + 0.02f);
            }

            // Only the newest handle is kept, so stopTimersAndAnimations cancels the most recently
            // scheduled restore.
            rollCoroutine = StartCoroutine(rollToNickName(2.0f));
        }
    }

    /// <summary>
    /// Waits the given number of seconds in scaled game time, then puts the nickname, its color,
    /// font and size back.
    /// </summary>
    public IEnumerator rollToNickName(float sec)
    {
        yield return new WaitForSeconds(sec);
        setNicknameAndBox();
    }

    /// <summary>
    /// Restores the nickname style with a maximum size of 2.0; on six-seat local layouts it
    /// captures the resting Y first if no action has done so, then puts the text at exactly that Y.
    /// </summary>
    private void setNicknameAndBox()
    {
        nickNameText.GetComponent<TextMeshPro>().SetText(nickname);
        nickNameText.GetComponent<TextMeshPro>().color = new Color(1.0f, 0.9647f, 0.7176f, nickNameText.GetComponent<TextMeshPro>().color.a);
        nickNameText.GetComponent<TextMeshPro>().font = nicknameFont;
        nickNameText.GetComponent<TextMeshPro>().fontSizeMax = 2.0f;

        if (playerArea.GetComponent<PlayerArea>().isMySeat6Seat())
        {
            if (originalYPos == -99)
            {
                originalYPos = nickNameText.position.y;
            }
            nickNameText.position = new Vector2(nickNameText.position.x, originalYPos);
        }
        
    }

    // プレイヤーボックスの文字内容を変更する
    public void setPlayerBalance(long _balance)
    {
        // Stores the balance before anything is drawn, so the click handler and
        // setAllAmountWithShowChipsModel see the new value.
        balance = _balance;

        //15秒中に全員がベッティング完了するとき問題が生じた為、処理を追加しました
        if (number == Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat)
        {
            // For the local seat the model's currentBalance follows each balance update, so it
            // matches the value shown in this box.
            Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().currentBalance = balance;
        }
        setAllAmountWithShowChipsModel();
    }

    public void setAllAmountWithShowChipsModel()
    {
        // Balance redraws are skipped while PlayerArea.isPlayItSafeDisplay is true, so a
        // play-it-safe amount shown by setPlayItSafeAction is not overwritten.
        if (playerArea.GetComponent<PlayerArea>() != null
            && playerArea.GetComponent<PlayerArea>().isPlayItSafeDisplay)
        {
            return;
        }

        // A negative balance is masked; zero and positive balances are formatted through
        // CentFixFormat and then KeyPadCommmaFormat.
        if (balance < 0)
        {
            infoText.GetComponent<TextMeshPro>().SetText("$***");
        }
        else if (balance >= 0)
        {
            // The real-money flag passed to the formatter is true only when the model's mode is
            // exactly "real".
            infoText.GetComponent<TextMeshPro>().SetText(Format.KeyPadCommmaFormat(Format.CentFixFormat(balance),
                Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mode == "real", getId()));
        }
        else
        {
            infoText.GetComponent<TextMeshPro>().SetText("");
        }
    }
	
	//プレイヤーボックスの文字色を初期色（緑色）に戻る
    public void setDefaultSeat()
    {
        // Resets only the balance text color; the text itself is left for
        // setAllAmountWithShowChipsModel to redraw.
        infoText.GetComponent<TextMeshPro>().color = Format.ParseColor32("#30ff79");
    }

    public void setPlayItSafeAction(long playItSafeAmount)
    {
        // Another player's seat gets no play-it-safe amount when isNotGetCardsCashGame is true;
        // the local seat always shows it.
        if (GetComponentInParent<PlayerArea>().playerNum != Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat //かつ,返す
            && CtrUiSeat.ctrUiSeat.isNotGetCardsCashGame(getId()))           //かつ,自分の場合は,CtrOutboarder.cs側でイベントを処理するので除外

        {
            return;
        }
        // Shows "+ " followed by the amount from CentLongFlexFormatWithCent, then changes the text
        // color, which stays until setDefaultSeat runs.
        infoText.GetComponent<TextMeshPro>().SetText("+ " + Format.CentLongFlexFormatWithCent(playItSafeAmount,
            Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mode == "real", getId()));
        infoText.GetComponent<TextMeshPro>().color = Format.ParseColor32("#fffc00");
    }

    /// <summary>
    /// The color is reset before the balance is redrawn; the redraw still does nothing while
    /// isPlayItSafeDisplay is true.
    /// </summary>
    public void unsetPlayItSafeAction()
    {
        setDefaultSeat();
        setAllAmountWithShowChipsModel();
    }

    /// <summary>
    /// プレイヤーボックスの残高表示を更新する
    /// </summary>
    public void updateViewGetCardCondition()
    {
        setAllAmountWithShowChipsModel();
    }

    /// <summary>
    /// Returns the nickname from the last setPlayerBox call, or an empty string before any call.
    /// </summary>
    public string GetNickName()
    {
        return nickname;
    }

    /// <summary>
    /// Maps an action code to its localized playerinfo text; Bet and DoubleBet share one entry, as
    /// do RaiseTo and DoubleRaiseTo.
    /// </summary>
    private string getTypeText(string btnType)
    {
        switch (btnType)
        {

            /****************************************
             * Post Ante
             ***************************************/
            case "PostAnte":
                return Format.ToString(Global.global.langGameView["playerinfo"]["postante"]);

            /****************************************
             * Bring-In
             ***************************************/
            case "BringIn":
                return Format.ToString(Global.global.langGameView["playerinfo"]["bringin"]);

            /****************************************
             * ImBack
             ***************************************/
            case "ImBack":
                return Format.ToString(Global.global.langGameView["playerinfo"]["imback"]);

            /****************************************
             * New Hand
             ***************************************/
            case "NewHand":
                return Format.ToString(Global.global.langGameView["playerinfo"]["newhand"]);

            /****************************************
             * Re-BuyIn
             ***************************************/
            case "Rebuy-In":
                return Format.ToString(Global.global.langGameView["playerinfo"]["btn_re_buyin"]);

            /****************************************
             * Sit-Out
             ***************************************/
            case "SitOut":
                // SitOut is shown with the fold_myseat entry, and setPlayerAction schedules no
                // nickname restore for it.
                return Format.ToString(Global.global.langGameView["playerinfo"]["fold_myseat"]);

            /****************************************
            * PostBlind
            ***************************************/
            case "SmallBlind":
                return Format.ToString(Global.global.langGameView["playerinfo"]["sblind"]);

            case "BigBlind":
                return Format.ToString(Global.global.langGameView["playerinfo"]["bblind"]);
            case "PostBlind":
                return Format.ToString(Global.global.langGameView["playerinfo"]["postblind"]);

            /****************************************
            * Dead
            ***************************************/
            case "PostDead":
                return Format.ToString(Global.global.langGameView["playerinfo"]["postdead"]);

            /****************************************
             * Check
             ***************************************/
            case "Check":
                return Format.ToString(Global.global.langGameView["playerinfo"]["check"]);

            /****************************************
             * Bet
             ***************************************/
            case "Bet":
            case "DoubleBet":
                return Format.ToString(Global.global.langGameView["playerinfo"]["bet"]);

            /****************************************
             * Call
             ***************************************/
            case "Call":
                return Format.ToString(Global.global.langGameView["playerinfo"]["call"]);

            /****************************************
             * Raise
             ***************************************/
            case "RaiseTo":
            case "DoubleRaiseTo":
                return Format.ToString(Global.global.langGameView["playerinfo"]["raise"]);

            /****************************************
             * Fold
             ***************************************/
            case "Fold":
                // Every branch of the Fold case returns the same fold entry, so seat and sitState
                // do not change the text.
                if (playerArea.GetComponent<PlayerArea>().playerNum == Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat)
                {
                    //席にいた時
                    if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().sitState >= 1)
                    {
                        return Format.ToString(Global.global.langGameView["playerinfo"]["fold"]);
                    }
                    //席をはずされた時
                    else
                    {
                        return Format.ToString(Global.global.langGameView["playerinfo"]["fold"]);
                    }
                }
                else
                {
                    return Format.ToString(Global.global.langGameView["playerinfo"]["fold"]);
                }

            /****************************************
             * ALLIN
             ***************************************/
            case "AllIn":
                return Format.ToString(Global.global.langGameView["playerinfo"]["allin"]);

            /****************************************
             * AllIn RAISE
             ***************************************/
            case "AllInRaise":
                return Format.ToString(Global.global.langGameView["playerinfo"]["allin_raise"]);

            /****************************************
             * Show
             ***************************************/
            case "ShowCards":
                return Format.ToString(Global.global.langGameView["playerinfo"]["show_cards"]);

            /****************************************
             * Muck
             ***************************************/
            case "MuckCards":
                return Format.ToString(Global.global.langGameView["playerinfo"]["muckcards"]);

            /****************************************
             * No Show
             ***************************************/
            case "NoShowCards":
                return Format.ToString(Global.global.langGameView["playerinfo"]["no_show_cards"]);

            /****************************************
             * Fold and Show
             ***************************************/
            case "FoldAndShow":
                return Format.ToString(Global.global.langGameView["playerinfo"]["fold_show"]);

            /****************************************
             * Fold and Stay
             ***************************************/
            case "FoldAndStay":
                return Format.ToString(Global.global.langGameView["playerinfo"]["fold_stay"]);

            /****************************************
             * Wait for bblind
             ***************************************/
            case "WaitForBigBlind":
                return Format.ToString(Global.global.langGameView["playerinfo"]["wait_for_bblind"]);

            /****************************************
             * Draw Cards
             ***************************************/
            case "DrawCards":
                return Format.ToString(Global.global.langGameView["playerinfo"]["drawcards"]);

            /****************************************
             * Cap
             ***************************************/
            case "Cap":
                return Format.ToString(Global.global.langGameView["playerinfo"]["cap"]);

            default:
                // An unknown code is returned as-is, so the raw code appears as the label.
                return btnType;
        }
    }

    /// <summary>
    /// Cancels the pending nickname restore and clears its handle, so repeated calls do nothing
    /// more; an action label already on screen stays until the text is redrawn elsewhere.
    /// </summary>
    public void stopTimersAndAnimations()
    {
        //タイマーを全部STOPさせる
        void stopTimers()
        {
            if (rollCoroutine != null)
            {
                StopCoroutine(rollCoroutine);
                rollCoroutine = null;
            }
        }

        stopTimers();
    }

    // スキンの色を変更する
    public void UpdateSkinColor()
    {
        // Without colorConfig the local-seat background keeps its current color; with it,
        // playerArea.mySeatBoxBg is used when present, and otherwise the fallback value below.
        if (Global.global.colorConfig == null)
        {
            return;
        }

        // 色変更
        string playerBoxColor = "#ff0000";
        if (Global.global.colorConfig.HasField("playerArea") &&
            Global.global.colorConfig["playerArea"].HasField("mySeatBoxBg"))
        {
            playerBoxColor = Format.ToString(Global.global.colorConfig["playerArea"]["mySeatBoxBg"]);
        }
        infoBgForMySeat.GetComponent<SpriteRenderer>().color = Format.ParseColor32(playerBoxColor);
    }

    //アバター設定View表示・非表示
    private void showAvatarWheelView(bool isShow)
    {
        // Opens the wheel with the area's current avatar, seat, position and proPlayer values; the
        // callback gets the choice as a JSON object plus the proPlayer avatar value.
        if (isShow)
        {
            //リストから選択時に反映するため引数を設定する
            PlayerArea playerArea = this.playerArea.GetComponent<PlayerArea>();
            Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiAvatarWheelPopup>().showAvatarWheelView(true,
                         playerArea.avatarNumber,
                         playerArea.playerNum,
                         playerArea.positionNum,
                         playerArea.proPlayer,
                (obj, proPlayerAvatar) =>
                {
                    //obj = {
                    //"preference_modifiedProPlayerAvatar": bool
                    //"modifiedProPlayerAvatar": bool,
                    //"seatNumber": int,
                    //"selectedAvatarNum": int
                    //}

                    bool preference_modifiedProPlayerAvatar = false;
                    // Fields missing from the callback object fall back to false or -1.
                    bool modifiedProPlayerAvatar = false;
                    int seatNumber = -1;
                    int selectedAvatarNum = -1;
                    if (obj.HasField("preference_modifiedProPlayerAvatar"))
                    {
                        preference_modifiedProPlayerAvatar = Format.ToBool(obj["preference_modifiedProPlayerAvatar"]);

                    }
                    if (obj.HasField("modifiedProPlayerAvatar"))
                    {
                        modifiedProPlayerAvatar = Format.ToBool(obj["modifiedProPlayerAvatar"]);

                    }
                    if (obj.HasField("seatNumber"))
                    {
                        seatNumber = Format.ToInt(obj["seatNumber"]);

                    }
                    if (obj.HasField("selectedAvatarNum"))
                    {
                        selectedAvatarNum = Format.ToInt(obj["selectedAvatarNum"]);

                    }

                    // When proPlayerAvatar is set and the preference flag is false,
                    // modifiedProPlayerAvatar is saved to preferences first, and the avatar and
                    // profile update run only after that save succeeds; otherwise they run at
                    // once. Rejections go to empty handlers, so a failed save leaves the avatar as
                    // it was.
                    if (proPlayerAvatar != null && !preference_modifiedProPlayerAvatar)
                    {
                        Global.global.preference.SetField("modifiedProPlayerAvatar", modifiedProPlayerAvatar);
                        RestConfiguration.restConfiguration.setPreference(Global.global.preference)
                        .Then(() =>
                        {
                            // seatNumber comes from the callback object and indexes the PlayView
                            // player list; it is not taken from this box.
                            Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().
                                player[seatNumber].GetComponent<PlayerArea>().SetAvatar(selectedAvatarNum.ToString(), false);

                            // The profile update sends only the avatar field, as a string.
                            JSONObject updateProfile = new JSONObject();
                            updateProfile.AddField("avatar", selectedAvatarNum.ToString());

                            restAccount.raccount.SetProfile(updateProfile)
                            .Then(() =>
                            {
                            })
                            .Catch(rej =>
                            {
                            });

                        })
                        .Catch(rej =>
                        {
                        });
                    }
                    else
                    {
                        // Same avatar and profile update as the saved-preference path, without
                        // waiting for a preference save.
                        Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().
                            player[seatNumber].GetComponent<PlayerArea>().SetAvatar(selectedAvatarNum.ToString(), false);

                        JSONObject updateProfile = new JSONObject();
                        updateProfile.AddField("avatar", selectedAvatarNum.ToString());

                        restAccount.raccount.SetProfile(updateProfile)
                        .Then(() =>
                        {
                        })
                        .Catch(rej =>
                        {
                        });
                    }

                });
        }
        else
        {
            // Hiding goes through the static popup instance instead of the per-table lookup; the
            // only call here passes true.
            CommonUiAvatarWheelPopup.popup.hideAvatarWheelView();
        }
    }

    /// <summary>
    ///  メッセージ中の改行、HTMLタグの置換処理
    /// </summary>
    /// <param name="msg">メッセージ</param>
    /// <returns></returns>
    private string MigrateMsg(string msg)
    {
        // エスケープ文字除去
        msg = msg.Replace("\"", "");

        // Because every double quote is removed first, span attributes match without quotes; the
        // pattern takes "<span " plus a run of letters, digits, URL punctuation, spaces and
        // colons, and ends at a '>' or '$' character.
        string pattern = @"(<span\s)[a-zA-Z0-9-_\.\/\?=&#\""\s\:]+[>$]";
        string patternURL = @"(https?:\/\/|www\.)[a-zA-Z0-9-_\.\/\?=&]+";
        RegexOptions options = RegexOptions.Multiline;

        var spanList = new List<string>();
        var linkList = new List<string>();

        // spanタグ
        foreach (Match m in Regex.Matches(msg, pattern, options))
        {
            // Each matched span is paired with a link opener holding its first URL, or an empty
            // link when the span has none; both lists grow together, so their indexes line up.
            spanList.Add(m.Value);

            string link = "<link=\"%1\">";
            // link: the first URL of the span, or an empty link when it holds none
            Match link_m = Regex.Match(m.Value, patternURL);
            linkList.Add(link.Replace("%1", link_m.Success ? link_m.Value : ""));
        }

        // spanList and linkList line up by index: one link entry per span.
        for (int i = 0; i < spanList.Count; i++)
        {
            // Replace acts on every occurrence, so duplicate span texts are all converted on the
            // first pass; with "<span A>text</span>", where A holds URL U, the result is
            // <link="U"><color=#00B3ED><u>text</u></color></link>. With no span matched the loop
            // never runs and any "</span>" stays in the text.
            msg = msg.Replace(spanList[i], linkList[i] + "<color=#00B3ED><u>");
            msg = msg.Replace("</span>", "</u></color></link>");
        }

        // Only the two-character sequence backslash-n becomes "<br>"; real newline characters are
        // left as they are.
        msg = msg.Replace("\\n", "<br>");
        return msg;
    }
}
