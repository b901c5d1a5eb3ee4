/*
 * Drives the action pad for one table channel, showing and hiding the live action buttons,
 * pre-action tick boxes, show buttons, show-card buttons, all-in-or-fold (AOFL) buttons and the
 * bet slider from action lists that arrive as JSONObject. setGButtons is the main turn entry: it
 * first honours a ticked wait-for-big-blind box, then any ticked pre-action, and only then builds
 * buttons one action at a time through setGButton. setGButton may call setSlider, which works out
 * pot-fraction presets. setPButtons and setPButton build pre-actions by folding each action
 * group's flags into a bit mask, and the AOFL methods keep their own checked state and ACTION or
 * PRE_ACTION mode. Table state is read from gameModel through Kpoker.kpoker.gView[getId()], while
 * Update runs a short glow on the mystery bounty box.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using static lib_pokerrule;
using TMPro;

public class padViewController : MonoBehaviour
{
    /// <summary>
    /// Container for the live action buttons. Start hides it, startUpGButtons shows it with every
    /// child hidden, and setGButton then enables only the buttons the server offered.
    /// </summary>
    public RectTransform gameButtons;
    public RectTransform BTN_ACTION_FOLD_STAY;
    public RectTransform BTN_ACTION_FOLD;
    public RectTransform BTN_ACTION_CALL;
    public RectTransform BTN_ACTION_SIT_OUT;
    public RectTransform BTN_ACTION_RAISE;
    public RectTransform BTN_ACTION_BET;
    public RectTransform BTN_ACTION_POSTBLIND;
    public RectTransform BTN_ACTION_CHECK;
    public RectTransform BTN_ACTION_ALLIN;
    public RectTransform BTN_ACTION_WAIT_FOR_BBLIND;
    public RectTransform BTN_ACTION_BRINGIN;

    public RectTransform showCardButtons;
    /// <summary>
    /// Looked up by the string keys "0", "1" and "2" in SetShowCardButton, so the serialized
    /// dictionary needs those entries for the show-card paths to work.
    /// </summary>
    public ShowCardBtnDictionary showCardBtns;

    public RectTransform showButtons;
    /// <summary>
    /// Looked up by string keys such as "Rebuy-In", "WaitList" and "LeaveWaitList". Several methods
    /// below index it without checking the key first.
    /// </summary>
    public ShowBtnDictionary showBtns;

    public RectTransform preActionButtons;
    public RectTransform PREACTION_FOLD;
    public RectTransform PREACTION_CHECKFOLD;
    public RectTransform PREACTION_CALL;
    public RectTransform PREACTION_CHECK;
    public RectTransform PREACTION_RAISE;
    public RectTransform PREACTION_BET;
    public RectTransform BTN_FOLD_NOW;

    public RectTransform customButtons;

    public RectTransform waitForBbBtn;

    public RectTransform AOFLButtons;
    public RectTransform AOFLBox;
    /// <summary>
    /// Keyed by int. Slot 1 takes Fold and slot 2 takes Bet, RaiseTo or Call in setAOFLButtons, and
    /// performAOFLButton_ indexes it by the BTN_MODE value.
    /// </summary>
    public AOFLBtnDictionary AOFLBtns;

    /// <summary>
    /// The enum value is the index into AOFLBoxSprite, with Box at 0 and Box_Small at 1, so the
    /// array needs both entries filled.
    /// </summary>
    private enum AOFLBOX_TYPE { Box, Box_Small };
    public Sprite[] AOFLBoxSprite = new Sprite[2];


    public RectTransform sliderLayer;

    public RectTransform bookView;

    public RectTransform padActionView;

    public RectTransform settingBtn;
    public RectTransform padActionBtn;
    public RectTransform mysteryBountyBoxBtn;
    [SerializeField] RectTransform padActionBtn_On;
    [SerializeField] RectTransform padActionBtn_Off;
    /// <summary>
    /// Starts true, meaning the pad action view is shown and the book view hidden;
    /// OnClickedPadActionBtn flips it and swaps the two views.
    /// </summary>
    private bool isPadActionOn = true;
    /// <summary>
    /// -1 means no channel has been assigned yet. getId then falls back to the parent gameModel's
    /// channel, and Start copies that value in if onChannel has not run.
    /// </summary>
    private int channel = -1;

    public RectTransform playItSafeLayer;
    public RectTransform ftwLayer;

    public RectTransform ftwSettingBtn;
    [SerializeField] RectTransform ftwSettingBtn_On;
    [SerializeField] RectTransform ftwSettingBtn_Off;

    public RectTransform railTableView;

    public RectTransform handStrengthTransform;
    public RectTransform lowHandStrengthTransform;
    public TextMeshProUGUI handStrength;
    public TextMeshProUGUI lowHandStrength;

    /// <summary>
    /// While true, the Call and RaiseTo buttons get the SplashThePot effect. startDownGButtons
    /// resets it to false, so it lasts for one turn's buttons.
    /// </summary>
    public bool isAvailableSplashPot = false;

    /// <summary>
    /// The getter hands out the serialized dictionary itself, and the setter passes the incoming
    /// map to CopyFrom on that dictionary rather than replacing the field.
    /// </summary>
    public IDictionary<string,ShowCardButton> ShowCardBtnDictionary { get { return this.showCardBtns; } set { this.showCardBtns.CopyFrom(value); } }
    public IDictionary<string,GameButton> ShowBtnDictionary { get{ return this.showBtns; } set { this.showBtns.CopyFrom(value); } }
    /// <summary>
    /// The Call chip from the current turn. setGButtons resets it to 0, and setSlider uses it for
    /// its fallback pot estimate when no attributes arrive.
    /// </summary>
    private Int64 callValue = 0;
    /// <summary>
    /// Pot estimate from setSlider, capped at the slider maximum.
    /// </summary>
    private Int64 tmpPotValue = 0;
    /// <summary>
    /// Set true by AOFLBtnClicked when an AOFL button fires in ACTION mode.
    /// </summary>
    private bool wasPerformedAOFL = false;

    public bool WasPerformedAOFL{
        get{ return this.wasPerformedAOFL; }
        set{ this.wasPerformedAOFL = value; }
    }

    /// <summary>
    /// Resolves the table channel that every gameModel lookup uses: the assigned channel if there
    /// is one, otherwise the parent gameModel's channel.
    /// </summary>
    public int getId()
    {
        if (this.channel < 0) return GetComponentInParent<gameModel>().channel;
        return this.channel;
    }

    /// <summary>
    /// Stores the channel and shows this pad only when that channel matches the channel Kpoker
    /// currently displays, so pads of background tables stay inactive.
    /// </summary>
    public void onChannel(int _channel)
    {
        this.channel = _channel;
        if ( this.channel == Kpoker.kpoker.gameChannel) {
            gameObject.SetActive(true);
        } else {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The channel fallback runs first because the later steps may read table state. The glow
    /// colour is taken from the image's current colour, so mysteryBountyBoxImage must be assigned
    /// in the scene.
    /// </summary>
    void Start ()
    {
        if (this.channel < 0) this.channel = GetComponentInParent<gameModel>().channel;
        gameButtons.gameObject.SetActive(false);
        UpdateViewWithReferenceResolution();
        SetLocalizableString();

        this.mysteryBountyBoxGlowColor = this.mysteryBountyBoxImage.color;
    }

    bool isMysteryBountyBoxGlowing = false;
    float glowingTime = 0.0f;

    /// <summary>
    /// While glowing, alpha rises by the frame time for the first 0.75 s and falls afterwards. Past
    /// 1.5 s the colour resets to transparent white and the timer to 0, so one run brightens by
    /// about 0.75 and fades back.
    /// </summary>
    void Update() {
        if(isMysteryBountyBoxGlowing) {
            if(glowingTime < 0.75f) {
                mysteryBountyBoxGlowColor.a += Time.deltaTime;
            } else {
                mysteryBountyBoxGlowColor.a -= Time.deltaTime;
                if(glowingTime > 1.5f) {
                    isMysteryBountyBoxGlowing = false;
                    mysteryBountyBoxGlowColor = new Color(1f, 1f, 1f, 0f);
                    glowingTime = 0;
                }
            }
            mysteryBountyBoxImage.color = mysteryBountyBoxGlowColor;
            glowingTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Only the reference width varies, coming from Common; the height is fixed at 600, so the
    /// CanvasScaler scales this pad against that width.
    /// </summary>
    private void UpdateViewWithReferenceResolution()
    {
        int deviceHeight = Screen.height;
        int deviceWidth = Screen.width;
        int mainReferenceWidht = Common.getCanvasReferenceWidthForGC();
        GetComponent<CanvasScaler>().referenceResolution = new Vector2(mainReferenceWidht, 600);
    }

    /// <summary>
    /// Hides both the game and the pre-action layers, then clears every pre-action tick.
    /// </summary>
    private void initLayer()
    {
        initButton();
        setAllPButtonsUnChecked();
    }

    /// <summary>
    /// startDownPButtons may leave the pre-action layer up for observers, so this does not always
    /// hide everything.
    /// </summary>
    public void initButton()
    {
        startDownGButtons();
        startDownPButtons();
    }

    public void SetLocalizableString(){
        sliderLayer.GetComponent<sliderController>().SetLocalizableString();
    }

    /// <summary>
    /// Shows the container but hides every action and show-card button, so the following setGButton
    /// calls start from a blank pad. The pre-action layer, slider and shared keypad are hidden
    /// because they cannot be used during a live turn.
    /// </summary>
    public void startUpGButtons()
    {
        gameButtons.gameObject.SetActive(true);
        preActionButtons.gameObject.SetActive(false);
        sliderLayer.gameObject.SetActive(false);
        Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiKeyPad>().keyPadPanel.gameObject.SetActive(false);

        BTN_ACTION_FOLD_STAY.gameObject.SetActive(false);
        BTN_ACTION_FOLD.gameObject.SetActive(false);
        BTN_ACTION_CALL.gameObject.SetActive(false);
        BTN_ACTION_SIT_OUT.gameObject.SetActive(false);
        BTN_ACTION_RAISE.gameObject.SetActive(false);
        BTN_ACTION_BET.gameObject.SetActive(false);
        BTN_ACTION_POSTBLIND.gameObject.SetActive(false);
        BTN_ACTION_CHECK.gameObject.SetActive(false);
        BTN_ACTION_ALLIN.gameObject.SetActive(false);
        BTN_ACTION_WAIT_FOR_BBLIND.gameObject.SetActive(false);
        BTN_ACTION_BRINGIN.gameObject.SetActive(false);

        showCardButtons.gameObject.SetActive(false);
        foreach (var cc in showCardBtns){
            showCardBtns[cc.Key].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Besides hiding the buttons, this clears pre-action ticks and the splash-pot flag so that no
    /// stale choice from this turn carries into the next.
    /// </summary>
    public void startDownGButtons()
    {
        gameButtons.gameObject.SetActive(false);
        sliderLayer.gameObject.SetActive(false);
        setAllPButtonsUnChecked();
        setIsAvailableSplashPot(false);

        showCardButtons.gameObject.SetActive(false);
        foreach (var cc in showCardBtns){
            showCardBtns[cc.Key].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each element of actions is itself a list of action objects that makes up one pre-action
    /// group. An empty list returns at once and leaves the current pre-action buttons as they are.
    /// </summary>
    public void setPButtons(JSONObject actions)
    {
        if( actions.list.Count == 0 ) return;

        startUpPButtons();

        foreach (var action in actions.list) {
            setPButton(action);
        }
    }

    /// <summary>
    /// Flags combine into a mask: Fold 0x01, Check 0x02, Bet 0x04, Call with chip 0x08, Raise with
    /// chip 0x10, Call without chip 0x20, Raise without chip 0x40. amount keeps the chip of the
    /// last Bet, Call or Raise seen in the group.
    /// </summary>
    public void setPButton(JSONObject preActionObject)
    {
        int bitOr = 0;
        Int64 amount = 0;

        foreach (JSONObject action in preActionObject.list) {
            switch( Format.ToString(action["flag"]) ){
            case "Fold":
                bitOr |= 0x01;
                break;
            case "Check":
                bitOr |= 0x02;
                break;
            case "Call":
                if (action.HasField("chip")) {
                    bitOr |= 0x08;
                    amount = Format.ToLong(action["chip"]);
                } else {
                    bitOr |= 0x20;
                }
                break;
            case "Bet":
                bitOr |= 0x04;
                amount = (action.HasField("chip"))? Format.ToLong(action["chip"]) : 0;
                break;
            case "RaiseTo":
            case "Raise":
                if (action.HasField("chip")) {
                    bitOr |= 0x10;
                    amount = (action.HasField("chip"))? Format.ToLong(action["chip"]) : 0;
                } else {
                    bitOr |= 0x40;
                }
                break;
            }
        }

        // Only exact masks show a button. For example, the group [Fold, Check] gives 0x03 and
        // shows Check/Fold, while [Fold, Call 200] gives 0x09 and shows nothing.
        switch (bitOr) {
        // In rush poker before a less-than-full start, a ticked Check/Fold turns into an immediate
        // give-up request; otherwise the Fold Now button appears. At other tables the Fold box
        // appears, and an existing Check/Fold tick moves onto it.
        case 0x01: // Fold
            if (pokerrule.isRushPoker(this.getId()) && !Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().lessThanFullStarted) {
                if (this.PREACTION_CHECKFOLD.GetComponent<PreCheckButton>().isChecked) {
                    this.startDownPButtons();
                    GamesApiSelection.gamesApiSelection.sendMessage_GiveUpPlayNow(this.getId(), false);
                } else {
                    this.BTN_FOLD_NOW.gameObject.SetActive(true);
                }
            } else {
                this.PREACTION_FOLD.gameObject.SetActive(true);
                if (this.PREACTION_CHECKFOLD.GetComponent<PreCheckButton>().isChecked) {
                    setAllPButtonsUnChecked();
                    this.PREACTION_FOLD.GetComponent<PreCheckButton>().setButtonChecked(true);
                }
            }
            break;
        case 0x02: // Check
            this.PREACTION_CHECK.gameObject.SetActive(true);
            break;
        case 0x03: // Fold + Check
            this.PREACTION_CHECKFOLD.gameObject.SetActive(true);
            break;
        case 0x04: // Bet
            this.PREACTION_BET.gameObject.SetActive(true);
            this.PREACTION_BET.GetComponent<PreCheckButton>().setButton(amount);
            break;
        case 0x10: // Raise
            this.PREACTION_RAISE.gameObject.SetActive(true);
            this.PREACTION_RAISE.GetComponent<PreCheckButton>().setButton(amount);
            break;
        }
    }

    /// <summary>
    /// Returns early while sitState is 2 or 4. Otherwise it swaps the game layer for the pre-action
    /// layer and hides every pre-action and show button, so setPButton only needs to enable the
    /// ones that apply.
    /// </summary>
    public void startUpPButtons()
    {
        if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().sitState == 2 || Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().sitState == 4) {  // DELAYED_SIT or DELAYED_SIT_IN
            return;
        }

        this. preActionButtons.gameObject.SetActive(true);
        this. gameButtons.gameObject.SetActive(false);

        startDownSButtons();
        this.sliderLayer.gameObject.SetActive(false);

        this.PREACTION_FOLD.gameObject.SetActive(false);
        this.PREACTION_CHECKFOLD.gameObject.SetActive(false);
        this.PREACTION_CALL.gameObject.SetActive(false);
        this.PREACTION_CHECK.gameObject.SetActive(false);
        this.PREACTION_RAISE.gameObject.SetActive(false);
        this.PREACTION_BET.gameObject.SetActive(false);
        this.BTN_FOLD_NOW.gameObject.SetActive(false);

        showCardButtons.gameObject.SetActive(false);
        foreach (var cc in showCardBtns)
            showCardBtns[cc.Key].gameObject.SetActive(false);
    }

    /// <summary>
    /// Leaves the layer visible for an observer, meaning not a participant with sitState 1.
    /// startDownPButtonsForced below hides it without that check.
    /// </summary>
    public void startDownPButtons()
    {
        if ((Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isParticipant == false) && (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().sitState == 1)) {	// OBSERVER
            return;
        }

        this. preActionButtons.gameObject.SetActive(false);
    }

    public void startDownPButtonsForced()
    {
        this. preActionButtons.gameObject.SetActive(false);
    }

    public void setAllPButtonsUnChecked()
    {
        this.PREACTION_FOLD.GetComponent<PreCheckButton>().setButtonChecked(false);
        this.PREACTION_CHECKFOLD.GetComponent<PreCheckButton>().setButtonChecked(false);
        this.PREACTION_CALL.GetComponent<PreCheckButton>().setButtonChecked(false);
        this.PREACTION_CHECK.GetComponent<PreCheckButton>().setButtonChecked(false);
        this.PREACTION_RAISE.GetComponent<PreCheckButton>().setButtonChecked(false);
        this.PREACTION_BET.GetComponent<PreCheckButton>().setButtonChecked(false);
    }

    public void preActionBtnClearChecked()
    {
        setAllPButtonsUnChecked();
    }

    /// <summary>
    /// Only one tick is reported, in the priority Bet, Raise, Call, Check, CheckFold, Fold. The
    /// result is an empty string when nothing is ticked.
    /// </summary>
    private string getCheckedPreActionButton()
    {
        string checkedButton = "";

        if(this.PREACTION_BET.GetComponent<PreCheckButton>().isChecked) {
            checkedButton = "Bet";
        } else if(this.PREACTION_RAISE.GetComponent<PreCheckButton>().isChecked) {
            checkedButton = "Raise";
        } else if(this.PREACTION_CALL.GetComponent<PreCheckButton>().isChecked) {
            checkedButton = "Call";
        } else if(this.PREACTION_CHECK.GetComponent<PreCheckButton>().isChecked) {
            checkedButton = "Check";
        } else if(this.PREACTION_CHECKFOLD.GetComponent<PreCheckButton>().isChecked) {
            checkedButton = "CheckFold";
        } else if(this.PREACTION_FOLD.GetComponent<PreCheckButton>().isChecked) {
            checkedButton = "Fold";
        }

        return checkedButton;
    }

    /// <summary>
    /// Tests one offered action against the ticked pre-action and fires the matching live button. A
    /// Bet or Raise tick accepts either a Bet or a RaiseTo offer, and RaiseTo sends the action's
    /// min when present, otherwise its chip.
    /// </summary>
    private bool performPreAction_(JSONObject action, string checkedPreAction)
    {
        switch (checkedPreAction) {
            case "Bet":
            case "Raise":
                if ("Bet" == Format.ToString(action["flag"])) {
                    this.sendMessageToGButton("Bet", Format.ToLong(action["chip"]));
                    return true;
                } else if ("RaiseTo" == Format.ToString(action["flag"])) {
                    this.sendMessageToGButton("RaiseTo", (action.HasField("min"))? Format.ToLong(action["min"]) : Format.ToLong(action["chip"]));
                    return true;
                }
            break;
            case "Check":
                if ("Check" == Format.ToString(action["flag"])) {
                    this.sendMessageToGButton("Check", -1);
                    return true;
                }
            break;
            case "Call":
                if ("Call" == Format.ToString(action["flag"])) {
                    this.sendMessageToGButton("Call", Format.ToLong(action["chip"]));
                    return true;
                }
            break;
           // setGButtons stops at the first action that matches. A CheckFold tick therefore sends
           // whichever of Check or Fold comes first in the server's list.
           case "CheckFold":
                if ("Check" == Format.ToString(action["flag"])) {
                    this.sendMessageToGButton("Check", -1);
                    return true;
                } else if ("Fold" == Format.ToString(action["flag"])) {
                    this.sendMessageToGButton("Fold", -1);
                    return true;
                }
            break;
            case "Fold":
                if ("Fold" == Format.ToString(action["flag"])) {
                    this.sendMessageToGButton("Fold", -1);
                    return true;
                }
            break;
        }
        return false;
    }

    /// <summary>
    /// Runs in this order: reset the turn state and blank the pad; honour a ticked
    /// wait-for-big-blind box; then, for each action, try the ticked pre-action before building
    /// that action's button.
    /// </summary>
    public void setGButtons(JSONObject actions, JSONObject attributes, JSONObject customBetSizes, int raiseCount)
    {
        this.callValue = 0;

        // Cleared at the start of every turn and set true again only when setGButton meets a Check
        // or BringIn action.
        Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isCanRejoin = false;

        this.startUpGButtons();
        this.startDownSButtons();

        // A ticked wait-for-big-blind box wins over everything else. If the server offers it, the
        // choice is sent and no button is built.
        foreach (var action in actions.list) {
            if ("WaitForBigBlind" == Format.ToString(action["flag"]) && this.getCheckedWaitForBB()) {
                this.sendMessageToGButton("WaitForBigBlind", -1);
                return;
            }
        }

        // The ticked pre-action is read again for each action. On the first match the turn is
        // answered and the loop returns, and any buttons already built for earlier actions stay as
        // they were set.
        foreach (var action in actions.list) {
            string flag = this.getCheckedPreActionButton();
            if (flag != "") {
                if (this.performPreAction_(action, flag)) {
                    Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isPerformedPreAction = true;
                    return;
                }
            }

            // When ShowCards is the only action offered, the choice is sent without showing
            // anything.
            if (actions.Count == 1 && Format.ToString(action["flag"]) == "ShowCards") {
                this.sendMessageToGButton("ShowCards", -1);
                return;
            }

            // In a draw-bye show-cards hand, ShowCards builds the show-card buttons and
            // NoShowCards is skipped, and neither reaches setGButton. An exception while handling
            // one action skips only that action.
            try {
                if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isDrawByeShowCards) {
                    if (Format.ToString(action["flag"]) == "ShowCards" || Format.ToString(action["flag"]) == "NoShowCards") {
                        if (Format.ToString(action["flag"]) == "ShowCards") {
                            SetGButtonForShowCards(Format.ToString(action["flag"]), action["cards"]);
                        }
                        continue;
                    }
                }

                // A missing chip, min or max field counts as 0.
                Int64 chip = (action.HasField("chip"))? Format.ToLong(action["chip"]) : 0;
                Int64 min = (action.HasField("min"))? Format.ToLong(action["min"]) : 0;
                Int64 max = (action.HasField("max"))? Format.ToLong(action["max"]) : 0;

                setGButton(Format.ToString(action["flag"]), chip, min, max, attributes, customBetSizes, raiseCount);
            }
            catch (Exception ) { }
        }
    }

    /// <summary>
    /// Enables and fills the button for one action flag. Blinds and antes are sent straight away
    /// instead of being shown.
    /// </summary>
    public void setGButton(string btn, Int64 chip, Int64 min, Int64 max, JSONObject attributes, JSONObject customBetSizes, int raiseCount) {

        switch (btn) {
            case "MuckCards":
                break;
            // Outside rush poker, a booked SitOutNextBB sends SitOut instead of posting the big
            // blind. Otherwise the pad is hidden and the blind is posted with the offered chip.
            case "BigBlind":
                if (!pokerrule.isRushPoker(this.getId()) && this.bookView.GetComponent<BookView>().getButtonChecked("SitOutNextBB")) {
                    GamesApiSelection.gamesApiSelection.sendMessage_Selection(this.getId(), "SitOut", -1, "");
                    break;
                }
                this.startDownGButtons();
                GamesApiSelection.gamesApiSelection.sendMessage_Selection(this.getId(), btn, chip, "");
                break;
            case "SmallBlind":
            case "PostBlind":
            case "PostDead":
            case "PostAnte":
                this.startDownGButtons();
                GamesApiSelection.gamesApiSelection.sendMessage_Selection(this.getId(), btn, chip, "");
                break;
            case "Bet":
            case "RaiseTo":
                if (btn == "Bet") {
                    this.BTN_ACTION_BET.gameObject.SetActive(true);
                } else {
                    this.BTN_ACTION_RAISE.gameObject.SetActive(true);
                    if (isAvailableSplashPot) {
                        BTN_ACTION_RAISE.GetComponent<GameButton>().setEffectButton("SplashThePot", isAvailableSplashPot, CtrUiCondition.ctrUiCondition.isSplashPotEnableCondition(getId()));
                    }
                }
                // Outside fixed limit, when min equals max there is one possible amount. If that
                // amount equals the player's whole stack plus the current bet, the button becomes
                // All-in; for example, min = max = 500 with 300 behind and 200 already bet.
                if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().limitType != "fixed") {
                    if (min == max) {
                        if (this.isAllin(max, "RaiseTo")) {
                            this.setButtonToAllin(btn, max);
                        } else {
                            if (btn == "Bet") {
                                this.BTN_ACTION_BET.GetComponent<GameButton>().setMinAndMaxAmount(min, max);
                                this.BTN_ACTION_BET.GetComponent<GameButton>().setButton(max, "");
                            }

                            if (btn == "RaiseTo") {
                                this.BTN_ACTION_RAISE.GetComponent<GameButton>().setMinAndMaxAmount(min, max);
                                this.BTN_ACTION_RAISE.GetComponent<GameButton>().setButton(max, "");
                            }
                        }
                    } else {
                        // When min is below max, the slider is configured and given the range min
                        // to max, with max as the third argument. The button opens at min.
                        setSlider(btn, min, max, attributes);
                        sliderLayer.GetComponent<sliderController>().SetRange(min, max, max);
                        if (btn == "Bet") {
                            this.BTN_ACTION_BET.GetComponent<GameButton>().setMinAndMaxAmount(min, max);
                            this.BTN_ACTION_BET.GetComponent<GameButton>().setButton(min, "", true);
                        }

                        if (btn == "RaiseTo") {
                            this.BTN_ACTION_RAISE.GetComponent<GameButton>().setMinAndMaxAmount(min, max);
                            this.BTN_ACTION_RAISE.GetComponent<GameButton>().setButton(min, "", true);
                        }
                    }
                } else {
                    if (this.isAllin(chip, "RaiseTo")) {
                        this.setButtonToAllin(btn, chip);
                    } else {
                        if (btn == "Bet") {
                            this.BTN_ACTION_BET.GetComponent<GameButton>().setMinAndMaxAmount(min, max);
                            this.BTN_ACTION_BET.GetComponent<GameButton>().setButton(chip, "");
                        }

                        if (btn == "RaiseTo") {
                            this.BTN_ACTION_BET.GetComponent<GameButton>().setMinAndMaxAmount(min, max);
                            this.BTN_ACTION_RAISE.GetComponent<GameButton>().setButton(chip, "");
                        }
                    }
                }
                break;
            case "Check":
            case "BringIn":
                // Check or BringIn being offered is the only case that marks the seat as able to
                // rejoin for this turn.
                Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isCanRejoin = true;

                if (btn == "Check") {
                    BTN_ACTION_CHECK.gameObject.SetActive(true);
                } else {
                    BTN_ACTION_BRINGIN.gameObject.SetActive(true);
                    BTN_ACTION_BRINGIN.GetComponent<GameButton>().setButton(chip, "");
                }
                break;
            case "NoShowCards":
                break;
            case "Call":
                // Stored for setSlider. In isAllin, a Call is compared with the stack alone, so
                // with 300 behind and 100 already bet, a Call of 300 becomes All-in.
                this.callValue = chip;
                if (this.isAllin(chip, btn)) {
                    this.setButtonToAllin(btn, chip);
                } else {
                    this.BTN_ACTION_CALL.gameObject.SetActive(true);
                    this.BTN_ACTION_CALL.GetComponent<GameButton>().setButton(chip, "");
                }
                    
                // The splash effect is applied to the Call button even when the call was turned
                // into All-in.
                if( isAvailableSplashPot ){
                    this.BTN_ACTION_CALL.GetComponent<GameButton>().setEffectButton("SplashThePot", isAvailableSplashPot, CtrUiCondition.ctrUiCondition.isSplashPotEnableCondition(getId()));
                }
                break;
            case "WaitForBigBlind":
                this.BTN_ACTION_WAIT_FOR_BBLIND.gameObject.SetActive(true);
                break;
            case "Fold":
                // In rush poker before a less-than-full start, a Fold & Stay button appears next
                // to the normal Fold.
                if (pokerrule.isRushPoker(getId()) && !Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().lessThanFullStarted) {
                    this.BTN_ACTION_FOLD_STAY.gameObject.SetActive(true);
                }
                this.BTN_ACTION_FOLD.gameObject.SetActive(true);
                break;
            case "SitOut":
                this.BTN_ACTION_SIT_OUT.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Reads the cards in this player's own seat and builds the show-card buttons from them. Any
    /// exception leaves those buttons as they were.
    /// </summary>
    public void SetGButtonForShowCards(string btn = "",JSONObject cards = null){
    try {
            int seatPos = Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat;
            var myCard = Kpoker.kpoker.gView[channel].GetComponent< GameView >().playerView.GetComponent< PlayView >().player[seatPos].GetComponent<PlayerArea>().GetMyCards();

            if (btn == "ShowCards"){
                SetShowCardButton(cards,myCard);
            }
        }catch( Exception ){}
    }

    /// <summary>
    /// Does nothing when myCard is null. Game types not listed below still show the container but
    /// leave the buttons unchanged.
    /// </summary>
    public void SetShowCardButton(JSONObject cards = null, List<string> myCard = null){

        if (myCard != null) {
            showCardButtons.gameObject.SetActive(true);
            string gameType = Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType;
            switch (gameType) {
                case "omaha":
                case "omaha+h/l":
                case "omaha h/l":
                case "5card omaha":
                case "5card omaha h/l":
                case "5card+omaha+h/l":
                case "7stud":
                case "7stud h/l":
                case "7stud+h/l":
                    // For Omaha and stud variants only button "2" is shown, and it is set up
                    // without a card index.
                    showCardBtns["2"].Clear();
                    showCardBtns["2"].gameObject.SetActive(true);
                    showCardBtns["2"].SetButton(null);
                    showCardBtns["1"].gameObject.SetActive(false);
                    showCardBtns["0"].gameObject.SetActive(false);
                break;
                case "holdem":
                    // In holdem, button "2" shows card 0, button "1" shows card 1 and button "0"
                    // shows both, so at least two cards are needed here.
                    showCardBtns["2"].Clear();
                    showCardBtns["2"].gameObject.SetActive(true);
                    showCardBtns["2"].SetButton(0,myCard[0]);

                    showCardBtns["1"].Clear();
                    showCardBtns["1"].gameObject.SetActive(true);
                    showCardBtns["1"].SetButton(1,myCard[1]);

                    showCardBtns["0"].Clear();
                    showCardBtns["0"].gameObject.SetActive(true);
                    showCardBtns["0"].SetButton(myCard);
                break;                
            }
        }
    }

    /// <summary>
    /// Hides each show button and then their container.
    /// </summary>
    public void startDownSButtons()
    {
        foreach (var cc in showBtns) {
            showBtns[cc.Key].gameObject.SetActive(false);
        }
        this.showButtons.gameObject.SetActive(false);
    }

    public void startUpBookButton() {
        bookView.gameObject.SetActive(true);
    }

    /// <summary>
    /// The book view is not hidden directly. If the book view is up, this flips back to the pad
    /// action view through the toggle, which keeps isPadActionOn and the on/off icons consistent.
    /// </summary>
    public void startDownBookButton() {
        if(!isPadActionOn)
            OnClickedPadActionBtn();
    }

    public void startUpCustomButtons() {
        this.customButtons.gameObject.SetActive(true);
    }

    public void startDownCustomButtons() {
        this.customButtons.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reveals each named show button on a blank pad, hiding the AOFL layer for next-phase accounts
    /// at all-in-or-fold tables. Unlike the single-button version, it does not reset amounts, start
    /// timers or hide the book view.
    /// </summary>
    public void setSButtons(string[] btnType, int opt_time)
    {
        this.startUpGButtons();

        showButtons.gameObject.SetActive(true);
        if(Global.global.isNextPahseAccount() && pokerrule.isAllinOrFold(getId())){
            this.startDownAOFLButtons(false);
        }
        for (int i = 0; i < btnType.Length; i++) {
            showBtns[btnType[i]].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Resets the button's amount to 0 and starts its timer only when opt_time is non-zero. It also
    /// hides the book view.
    /// </summary>
    public void setSButtons(string btnType, int opt_time = 0)
    {
        this.startUpGButtons();

        showButtons.gameObject.SetActive(true);
        if(Global.global.isNextPahseAccount() && pokerrule.isAllinOrFold(getId()))
        {
            this.startDownAOFLButtons(false);
        }
        showBtns[btnType].setButton(0, "");
        showBtns[btnType].gameObject.SetActive(true);
        if (opt_time != 0) {
            showBtns[btnType].GetComponent<GameButton>().setTimer(opt_time);
        }
        this.bookView.gameObject.SetActive(false);
    }

    /// <summary>
    /// WaitForBigBlind goes through the pre-check box and returns with the other ticks untouched.
    /// Every other type fires the matching live button and then clears all pre-action ticks so that
    /// a pre-action fires only once; an unknown type only clears them.
    /// </summary>
    public void sendMessageToGButton(string btnType, Int64 chip)
    {
        if (btnType == "WaitForBigBlind") {
            this.waitForBbBtn.GetComponent<PreCheckButton>().ActionForBtn(btnType, chip);
            return;
        } else if (btnType == "Bet") {
            this.BTN_ACTION_BET.GetComponent<GameButton>().ActionForBtn(btnType, chip);
        } else if (btnType == "RaiseTo") {
            this.BTN_ACTION_RAISE.GetComponent<GameButton>().ActionForBtn(btnType, chip);
        } else if (btnType == "Call") {
            this.BTN_ACTION_CALL.GetComponent<GameButton>().ActionForBtn(btnType, chip);
        } else if (btnType == "Fold") {
            this.BTN_ACTION_FOLD.GetComponent<GameButton>().ActionForBtn(btnType, chip);
        } else if (btnType == "Check") {
            this.BTN_ACTION_CHECK.GetComponent<GameButton>().ActionForBtn(btnType, chip);
        }
        this.setAllPButtonsUnChecked();
    }

    /// <summary>
    /// Hides the Bet, Raise or Call button and shows All-in with the chip. The original action type
    /// is passed on so that All-in still sends that action.
    /// </summary>
    private void setButtonToAllin(string btn, Int64 chip)
    {
        if (btn == "Bet") {
            this.BTN_ACTION_BET.gameObject.SetActive(false);
            this.BTN_ACTION_ALLIN.gameObject.SetActive(true);
            this.BTN_ACTION_ALLIN.GetComponent<GameButton>().setButton(chip, btn);
        } else if (btn == "RaiseTo") {
            this.BTN_ACTION_RAISE.gameObject.SetActive(false);
            this.BTN_ACTION_ALLIN.gameObject.SetActive(true);
            this.BTN_ACTION_ALLIN.GetComponent<GameButton>().setButton(chip, btn);
        } else if (btn == "Call") {
            this.BTN_ACTION_CALL.gameObject.SetActive(false);
            this.BTN_ACTION_ALLIN.gameObject.SetActive(true);
            this.BTN_ACTION_ALLIN.GetComponent<GameButton>().setButton(chip, btn);
        }
    }

    /// <summary>
    /// Returns false when the player has no seat. Otherwise the chip counts as all-in when it
    /// equals stack plus current bet, or stack alone for a Call: with 800 behind and 200 bet, a
    /// RaiseTo of 1000 or a Call of 800 is all-in.
    /// </summary>
    private bool isAllin(Int64 chip, string type = "")
    {
        if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().mySeat >= 0) {
            PlayView playView = Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>();
            gameModel game = Kpoker.kpoker.gView[channel].GetComponent<gameModel>();
            PlayerArea pa = playView.player[game.mySeat].GetComponent<PlayerArea>();

            Int64 model_betAmount = (type == "Call") ? 0 : pa.model_betamount;
            if ((pa.model_maxamount + model_betAmount) == chip) {
                return true;
            } else {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Pushes a chosen amount to the All-in button when it is shown, and to Bet or RaiseTo. The
    /// RaiseTo button is made visible again because setButtonToAllin may have hidden it.
    /// </summary>
    public void setPotAmount(Int64 chip, string btn)
    {
        if (this.BTN_ACTION_ALLIN.gameObject.activeSelf) {
            this.BTN_ACTION_ALLIN.GetComponent<GameButton>().setAmount(chip);
        }
        if (btn == "Bet") {
            this.BTN_ACTION_BET.GetComponent<GameButton>().setAmount(chip);
        } else if (btn == "RaiseTo") {
            this.BTN_ACTION_RAISE.gameObject.SetActive(true);
            this.BTN_ACTION_RAISE.GetComponent<GameButton>().setAmount(chip);
        }
    }

    /// <summary>
    /// First works out pot and the half, three-quarter and quarter presets, then configures the
    /// preset buttons through the two local functions at the end. A preset left at -1 means the
    /// server did not offer it, and that disables its button.
    /// </summary>
    public void setSlider(string btn,Int64 min,Int64 max,JSONObject attributes)
    {
        this.sliderLayer.GetComponent<sliderController>().setPotButtonsToRevertColor();
        this.sliderLayer.GetComponent<sliderController>().setSlider(btn);
        // This local channel shadows the field and comes from the gameModel, and it feeds the
        // stack and bet lookups.
        int channel = Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().channel;
        Int64 maxAmount = CtrUI.ctrUI.ReturnMyPlayAmount(channel);
        Int64 betAmount = CtrUI.ctrUI.ReturnMyBetAmount(channel);

        Int64 halfPot = -1;
        Int64 threeQuartersPot = -1;
        Int64 oneQuartersPot = -1;
        Int64 pot = -1;

        // When pot is positive and the stack is at most the pot, both All-in and Pot show;
        // otherwise only Pot shows, disabled below min. Limit rules then adjust this: no-limit
        // always shows All-in, and pot-limit hides Pot when the stack is at most the pot.
        void _setPotValue(){
            if(pot > 0 && maxAmount <= pot){
                this.sliderLayer.GetComponent<sliderController>().slider_allin.gameObject.SetActive(true);
                this.sliderLayer.GetComponent<sliderController>().slider_pot.gameObject.SetActive(true);
            }
            else{
                this.sliderLayer.GetComponent<sliderController>().slider_allin.gameObject.SetActive(false);
                this.sliderLayer.GetComponent<sliderController>().slider_pot.gameObject.SetActive(true);
                if(pot < min)
                    this.sliderLayer.GetComponent<sliderController>().slider_pot.GetComponent<PotButton>().setEnabled(false);
                else
                    this.sliderLayer.GetComponent<sliderController>().slider_pot.GetComponent<PotButton>().setEnabled(true);
            }

            if(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().limitType == "no") {
                this.sliderLayer.GetComponent<sliderController>().slider_allin.gameObject.SetActive(true);
            } else if(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().limitType == "pot" && maxAmount <= pot) {
                this.sliderLayer.GetComponent<sliderController>().slider_pot.gameObject.SetActive(false);
            }

            // In cap games the visible All-in is replaced by the Cap button when the stack exceeds
            // capAmount, and restored otherwise.
            if(pokerrule.isCapGame(this.channel) && this.sliderLayer.GetComponent<sliderController>().slider_allin.gameObject.activeSelf) {
                if(maxAmount > Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().capAmount) {
                    this.sliderLayer.GetComponent<sliderController>().slider_allin.gameObject.SetActive(false);
                    this.sliderLayer.GetComponent<sliderController>().slider_cap.gameObject.SetActive(true);
                }
                else if(maxAmount <= Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().capAmount) {
                    this.sliderLayer.GetComponent<sliderController>().slider_allin.gameObject.SetActive(true);
                    this.sliderLayer.GetComponent<sliderController>().slider_cap.gameObject.SetActive(false);
                }
            }

            // The three-quarter button starts enabled. A value of at least min that is not 0 is
            // used as is, -1 disables it, and 0 or a value below min is raised to min; for
            // example, min 400 with a three-quarter of 300 shows 400.
            this.sliderLayer.GetComponent<sliderController>().slider_threeQuartersPot.gameObject.SetActive(true);
            this.sliderLayer.GetComponent<sliderController>().slider_threeQuartersPot.GetComponent<PotButton>().setEnabled(true);
            if(threeQuartersPot > -1 && threeQuartersPot != 0 && threeQuartersPot >= min) {
                this.sliderLayer.GetComponent<sliderController>().slider_threeQuartersPot.GetComponent<PotButton>().setEnabled(true);
                this.sliderLayer.GetComponent<sliderController>().setPotInfo("threeQuartersPot", threeQuartersPot);
            }
            else if((threeQuartersPot > -1 && (threeQuartersPot == 0 || threeQuartersPot < min)) || maxAmount <= threeQuartersPot || threeQuartersPot < 0) {
                if(threeQuartersPot == -1)
                   this.sliderLayer.GetComponent<sliderController>().slider_threeQuartersPot.GetComponent<PotButton>().setEnabled(false);
                else if(threeQuartersPot < min ||  threeQuartersPot == 0)
                    this.sliderLayer.GetComponent<sliderController>().setPotInfo("threeQuartersPot", min);
                else
                    this.sliderLayer.GetComponent<sliderController>().slider_threeQuartersPot.GetComponent<PotButton>().setEnabled(false);
            }
            else
            {
                this.sliderLayer.GetComponent<sliderController>().setPotInfo("threeQuartersPot", threeQuartersPot);
            }

            // In the NoRound, ForcedBet and FirstBet rounds, the Min button takes the place of the
            // quarter button.
            if( Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().round == "NoRound" ||  Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().round == "ForcedBet" || Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().round == "FirstBet") {
                this.sliderLayer.GetComponent<sliderController>().setPotInfo("min", min);
                this.sliderLayer.GetComponent<sliderController>().slider_oneQuartersPot.gameObject.SetActive(false);
                this.sliderLayer.GetComponent<sliderController>().slider_min.gameObject.SetActive(true);
            }
            else if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().bPreRaise == false) {
                if(oneQuartersPot > -1) {
                    this.sliderLayer.GetComponent<sliderController>().slider_oneQuartersPot.GetComponent<PotButton>().setEnabled(true);
                    this.sliderLayer.GetComponent<sliderController>().slider_oneQuartersPot.gameObject.SetActive(true);
                    this.sliderLayer.GetComponent<sliderController>().slider_min.gameObject.SetActive(false);
                    if(oneQuartersPot >= min) {
                        this.sliderLayer.GetComponent<sliderController>().setPotInfo("oneQuartersPot", oneQuartersPot);
                    }
                    else if(oneQuartersPot < min) {
                        this.sliderLayer.GetComponent<sliderController>().setPotInfo("oneQuartersPot", min);
                    }
                }
                else {
                    this.sliderLayer.GetComponent<sliderController>().slider_oneQuartersPot.GetComponent<PotButton>().setEnabled(false);
                }
            }
            else {
                // After a raise, the quarter preset is shown only when it is at least min and
                // below the stack. Otherwise Min is shown; for example, min 600 with a quarter of
                // 500 shows Min.
                if(oneQuartersPot > -1 && (oneQuartersPot < min || maxAmount <= oneQuartersPot)) {
                    this.sliderLayer.GetComponent<sliderController>().setPotInfo("min", min);
                    this.sliderLayer.GetComponent<sliderController>().slider_oneQuartersPot.gameObject.SetActive(false);
                    this.sliderLayer.GetComponent<sliderController>().slider_min.gameObject.SetActive(true);
                }
                else if(oneQuartersPot > -1 && (oneQuartersPot >= min)) {
                    this.sliderLayer.GetComponent<sliderController>().setPotInfo("oneQuartersPot", oneQuartersPot);
                    this.sliderLayer.GetComponent<sliderController>().slider_oneQuartersPot.gameObject.SetActive(true);
                    this.sliderLayer.GetComponent<sliderController>().slider_oneQuartersPot.GetComponent<PotButton>().setEnabled(true);
                    this.sliderLayer.GetComponent<sliderController>().slider_min.gameObject.SetActive(false);
                } else if (oneQuartersPot == -1) {
                    this.sliderLayer.GetComponent<sliderController>().setPotInfo("min", min);
                    this.sliderLayer.GetComponent<sliderController>().slider_oneQuartersPot.gameObject.SetActive(false);
                    this.sliderLayer.GetComponent<sliderController>().slider_min.gameObject.SetActive(true);
                }
            }

            // Min is disabled when the stack cannot reach the minimum raise.
            if (maxAmount < min) {
                this.sliderLayer.GetComponent<sliderController>().slider_min.GetComponent<PotButton>().setEnabled(false);
            } else {
                this.sliderLayer.GetComponent<sliderController>().slider_min.GetComponent<PotButton>().setEnabled(true);
            }

            this.sliderLayer.GetComponent<sliderController>().setPotInfo("pot", pot);
        }

        // Half-pot is used as is when it lies in [min, max) and within the stack, and -1 disables
        // it. A value below min is raised to min; any other value leaves the button enabled with
        // its previous amount.
        void setHalfPotValue() {
            this.sliderLayer.GetComponent<sliderController>().slider_half.gameObject.SetActive(true);
            this.sliderLayer.GetComponent<sliderController>().slider_half.GetComponent<PotButton>().setEnabled(true);
            if(halfPot >= min && halfPot < max && halfPot <= maxAmount) {
                this.sliderLayer.GetComponent<sliderController>().slider_half.GetComponent<PotButton>().setEnabled(true);
                this.sliderLayer.GetComponent<sliderController>().setPotInfo("halfpot", halfPot);
            }
            else if(halfPot == -1) {
                this.sliderLayer.GetComponent<sliderController>().slider_half.GetComponent<PotButton>().setEnabled(false);
            }
            else {
                this.sliderLayer.GetComponent<sliderController>().slider_half.GetComponent<PotButton>().setEnabled(true);
                if(halfPot < min) {
                    this.sliderLayer.GetComponent<sliderController>().setPotInfo("halfpot", min);
                }
            }
        }

        // The pot so far plus every player's street bet plus rakes. It is only used in the
        // fallback estimate below.
        Int64 totalBet = Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().totalPot +
                         Kpoker.kpoker.gView[this.channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getAllPlayerBet() +
                         Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().potRakes;
        // In pot-limit, the pot preset is the server's max. Missing fraction fields default to 0
        // rather than -1 and have BetChips added; halfPot checks that BetChips is present, while
        // the other two add it directly.
        if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().limitType == "pot") {
            pot = max;
            if (attributes != null) {
                halfPot = (attributes.HasField("HalfPotBet")) ? Format.ToLong(attributes["HalfPotBet"]) : 0;
                halfPot += (attributes.HasField("BetChips")) ? Format.ToLong(attributes["BetChips"]) : 0;

                threeQuartersPot = (attributes.HasField("ThreeQuartersPotBet")) ? Format.ToLong(attributes["ThreeQuartersPotBet"]) : 0;
                threeQuartersPot += Format.ToLong(attributes["BetChips"]);

                oneQuartersPot = (attributes.HasField("OneQuartersPotBet")) ? Format.ToLong(attributes["OneQuartersPotBet"]) : 0;
                oneQuartersPot += Format.ToLong(attributes["BetChips"]);
            }
        } else {
            // Outside pot-limit, a missing fraction field stays at -1, so its button is disabled,
            // and BetChips is added only to fractions that are present.
            if (attributes != null) {
                pot = (attributes.HasField("PotBet")) ? Format.ToLong(attributes["PotBet"]) : 0;
                pot += (attributes.HasField("BetChips")) ? Format.ToLong(attributes["BetChips"]) : 0;

                halfPot = (attributes.HasField("HalfPotBet")) ? Format.ToLong(attributes["HalfPotBet"]) : -1;
                if (halfPot > -1) {
                    halfPot += (attributes.HasField("BetChips")) ? Format.ToLong(attributes["BetChips"]) : 0;
                }

                threeQuartersPot = (attributes.HasField("ThreeQuartersPotBet")) ? Format.ToLong(attributes["ThreeQuartersPotBet"]) : -1;
                if (threeQuartersPot > -1) {
                    threeQuartersPot += Format.ToLong(attributes["BetChips"]);
                }

                oneQuartersPot = (attributes.HasField("OneQuartersPotBet")) ? Format.ToLong(attributes["OneQuartersPotBet"]) : -1;
                if (oneQuartersPot > -1) {
                    oneQuartersPot += Format.ToLong(attributes["BetChips"]);
                }
            } else {
                // Without attributes, pot is estimated as twice the call plus totalBet. The half
                // uses integer division before Math.Round, so pot 2350 gives 2350/2/100 = 11, and
                // the half preset is 1100.
                pot = callValue*2 + totalBet;
                halfPot = ((long)Math.Round((double)(pot / 2 / 100)))*100;
            }
        }
        // tmpPotValue is the pot clamped to the slider maximum; for example, pot 3000 with max
        // 2000 stores 2000.
        this.tmpPotValue = pot;
        if(pot > max) {
            this.tmpPotValue = max;
        }

        // The two local functions run only after all the preset values are set, because they read
        // them through the closure.
        _setPotValue();
        setHalfPotValue();
    }

    /// <summary>
    /// Skipped in 7-card games. Otherwise it shows the custom layer with the wait-for-big-blind
    /// box, whose tick mirrors gameModel.isWaitFor.
    /// </summary>
    public void setCustomPreActionForWaitForBB() {
        if (pokerrule.is7Card(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType)) {
            return;
        }
        this.customButtons.gameObject.SetActive(true);
        this.waitForBbBtn.gameObject.SetActive(true);
        this.waitForBbBtn.GetComponent<PreCheckButton>().setButtonChecked(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isWaitFor);
    }

    /// <summary>
    /// Shows or hides the same layer without touching the tick. This is also skipped in 7-card
    /// games.
    /// </summary>
    public void showCustomPreActionForWaitForBB(bool isShow) {
        if (pokerrule.is7Card(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType)) {
            return;
        }
        this.customButtons.gameObject.SetActive(isShow);
        this.waitForBbBtn.gameObject.SetActive(isShow);
    }

    /// <summary>
    /// Read by setGButtons before any other action is handled.
    /// </summary>
    public bool getCheckedWaitForBB()
    {
        return this.waitForBbBtn.GetComponent<PreCheckButton>().isChecked;
    }

    /// <summary>
    /// Both branches of the conditional give false, so the rebuy button is hidden whatever
    /// opt_isHide is.
    /// </summary>
    public void hideRebuyBtn(bool opt_isHide=false)  {
        this.showBtns["Rebuy-In"].gameObject.SetActive((opt_isHide) ? false : false);
    }

    public void hideShowBtnsAll()
    {
        foreach (var cc in showBtns) {
            showBtns[cc.Key].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Types that are not in the dictionary are ignored.
    /// </summary>
    public void updateShowBtnAmount(string btnType, Int64 changeAmount)
    {
        if( showBtns.ContainsKey(btnType) ){
        showBtns[btnType].setButton(changeAmount,"");
    }
    }

    /// <summary>
    /// A type that is not in the dictionary is reported as hidden.
    /// </summary>
    public bool isHiddenShowBtn(string btnType)
    {
        bool isHidden = true;
        if( showBtns.ContainsKey(btnType) ){
        isHidden = !showBtns[btnType].gameObject.activeSelf;
    }
        return isHidden;
    }

    /// <summary>
    /// Hides the button whatever the hidden argument is, and ignores unknown types.
    /// </summary>
    public void setHiddenSButton(string btnType, bool hidden = true)
    {
        if( showBtns.ContainsKey(btnType) ){
            showBtns[btnType].gameObject.SetActive(false);
        }
    }

    public void SetAllBButtonsDisabled(bool isDisabled)
    {
        bookView.GetComponent<BookView>().SetAllBButtonsDisabled(isDisabled);
    }

    public void setAllBButtonsUnChecked()
    {
        bookView.GetComponent<BookView>().setBookButtonAllUnChecked();
    }

    /// <summary>
    /// Flips isPadActionOn and keeps the on/off icons, the pad action view and the book view in
    /// step, so exactly one of the two views is visible.
    /// </summary>
    public void OnClickedPadActionBtn(){

        isPadActionOn = !isPadActionOn;
        padActionBtn_On.gameObject.SetActive(isPadActionOn);
        padActionBtn_Off.gameObject.SetActive(!isPadActionOn);

        padActionView.gameObject.SetActive(isPadActionOn);
        bookView.gameObject.SetActive(!isPadActionOn);
    }

    /// <summary>
    /// The On icon shows while the layer is hidden, and the Off icon while it is shown.
    /// </summary>
    public void OnClickFtwSettingBtn(){
        ftwLayer.gameObject.SetActive(!ftwLayer.gameObject.activeSelf);
        ftwSettingBtn_On.gameObject.SetActive(!ftwLayer.gameObject.activeSelf);
        ftwSettingBtn_Off.gameObject.SetActive(ftwLayer.gameObject.activeSelf);
    }

    public void SetStatusForTimeBank(string status)
    {
    }

    /// <summary>
    /// Stops timers and animations on the live buttons, the show and show-card buttons, the
    /// pre-action boxes, Fold Now, the wait-for-big-blind box, the slider and the book view.
    /// </summary>
    public void stopTimersAndAnimations()
    {
        this.BTN_ACTION_ALLIN.GetComponent<GameButton>().stopTimersAndAnimations();
        this.BTN_ACTION_BET.GetComponent<GameButton>().stopTimersAndAnimations();
        this.BTN_ACTION_CALL.GetComponent<GameButton>().stopTimersAndAnimations();
        this.BTN_ACTION_CHECK.GetComponent<GameButton>().stopTimersAndAnimations();
        this.BTN_ACTION_FOLD.GetComponent<GameButton>().stopTimersAndAnimations();
        this.BTN_ACTION_FOLD_STAY.GetComponent<GameButton>().stopTimersAndAnimations();
        this.BTN_ACTION_POSTBLIND.GetComponent<GameButton>().stopTimersAndAnimations();
        this.BTN_ACTION_RAISE.GetComponent<GameButton>().stopTimersAndAnimations();
        this.BTN_ACTION_SIT_OUT.GetComponent<GameButton>().stopTimersAndAnimations();
        this.BTN_ACTION_WAIT_FOR_BBLIND.GetComponent<GameButton>().stopTimersAndAnimations();

        foreach (var cc in showCardBtns.Values) {
            cc.GetComponent<ShowCardButton>().stopTimersAndAnimations();
        }

        foreach (KeyValuePair<string, GameButton> kvpair in showBtns) {
            showBtns[kvpair.Key].GetComponent<GameButton>().stopTimersAndAnimations();
        }

        this.PREACTION_BET.GetComponent<PreCheckButton>().stopTimersAndAnimations();
        this.PREACTION_CALL.GetComponent<PreCheckButton>().stopTimersAndAnimations();
        this.PREACTION_CHECK.GetComponent<PreCheckButton>().stopTimersAndAnimations();
        this.PREACTION_CHECKFOLD.GetComponent<PreCheckButton>().stopTimersAndAnimations();
        this.PREACTION_FOLD.GetComponent<PreCheckButton>().stopTimersAndAnimations();
        this.PREACTION_RAISE.GetComponent<PreCheckButton>().stopTimersAndAnimations();

        this.BTN_FOLD_NOW.GetComponent<GameButton>().stopTimersAndAnimations();
        this.waitForBbBtn.GetComponent<PreCheckButton>().stopTimersAndAnimations();

        this.sliderLayer.GetComponent<sliderController>().stopTimersAndAnimations();

        this.bookView.GetComponent<BookView>().stopTimersAndAnimations();
    }
        /// <summary>
        /// Tournaments use the small box, 456 wide, showing only slots 1 and 2. Other games use the
        /// full box, 680 wide, with all three slots.
        /// </summary>
        public void updateAOFButton()
        {
                if (pokerrule.isTournament(getId())) {
                        this.AOFLBox.GetComponentInChildren<Image>().sprite = this.GetAOFLBoxSprite(AOFLBOX_TYPE.Box_Small);
                        this.AOFLBox.sizeDelta = new Vector2(456.0f, 150f);

                        this.AOFLBtns[0].gameObject.SetActive(false);
                        this.AOFLBtns[1].gameObject.SetActive(true);
                        this.AOFLBtns[2].gameObject.SetActive(true);
                } else {
                        this.AOFLBox.GetComponentInChildren<Image>().sprite = this.GetAOFLBoxSprite(AOFLBOX_TYPE.Box);
                        this.AOFLBox.sizeDelta = new Vector2(680.0f, 150f);

                        this.AOFLBtns[0].gameObject.SetActive(true);
                        this.AOFLBtns[1].gameObject.SetActive(true);
                        this.AOFLBtns[2].gameObject.SetActive(true);
                }
        }

        /// <summary>
        /// If an AOFL choice is ticked and matches an offered action, it is performed, the buttons
        /// return to PRE_ACTION and a non-empty message is returned. Otherwise the buttons are
        /// shown in ACTION mode and filled from actions, and an empty string is returned.
        /// </summary>
        public string setAOFLButtons(JSONObject actions, AOFLButton.ACTION_MODE actionMode = AOFLButton.ACTION_MODE.NONE)
        {
                AOFLButton.BTN_MODE checkedBtnMode = this.getCheckedAOFLButton();
                if (checkedBtnMode != AOFLButton.BTN_MODE.NONE) {
                        foreach (var action in actions.list) {
                                if (this.performAOFLButton_(action, checkedBtnMode)) {
                                        this.startUpAOFLButtons(AOFLButton.ACTION_MODE.PRE_ACTION);
                                        return "AOFLButton action was performed";
                                }
                        }
                }

                this.startUpAOFLButtons(AOFLButton.ACTION_MODE.ACTION);
                this.startDownSButtons();

                bool isAllAble = false;
                // Slot 2 takes Bet or RaiseTo at its max in preference to Call at its chip,
                // whatever the order: a later RaiseTo overwrites Call, and an earlier one makes
                // Call skip.
                foreach (var action in actions.list) {
                        switch (Format.ToString(action["flag"])) {
                                case "Bet":
                                case "RaiseTo":
                                        this.AOFLBtns[2].gameObject.GetComponent<AOFLButton>().setButton(Format.ToString(action["flag"]), Format.ToLong(action["max"]));
                                        isAllAble = true;
                                        break;
                                case "Call":
                                        if (isAllAble) break;
                                        this.AOFLBtns[2].gameObject.GetComponent<AOFLButton>().setButton(Format.ToString(action["flag"]), Format.ToLong(action["chip"]));
                                        break;
                                case "Fold":
                                        this.AOFLBtns[1].gameObject.GetComponent<AOFLButton>().setButton(Format.ToString(action["flag"]), -1);
                                        break;
                        }
                }
                return "";
        }

        /// <summary>
        /// Returns the mode of the first checked slot in the dictionary's enumeration order, or
        /// NONE.
        /// </summary>
        public AOFLButton.BTN_MODE getCheckedAOFLButton()
        {
                foreach (KeyValuePair<int, AOFLButton> kvpair in this.AOFLBtns) {
                        if (this.AOFLBtns[kvpair.Key].getChecked()) {
                                return this.AOFLBtns[kvpair.Key].BtnMode;
                        }
                }
                return AOFLButton.BTN_MODE.NONE;
        }

        /// <summary>
        /// Slots are indexed by BTN_MODE's value. A ticked all-in returns true only when a Bet,
        /// Raise or Call matched.
        /// </summary>
        private bool performAOFLButton_(JSONObject action, AOFLButton.BTN_MODE checkedAOFLButton)
        {
                switch (checkedAOFLButton) {
                        case AOFLButton.BTN_MODE.FOLD:
                                if (this.AOFLBtns[(int)checkedAOFLButton] != null) {
                                        // The mode switches to ACTION before the flag test, so an
                                        // unmatched action still leaves this slot in ACTION until
                                        // the caller sets the mode again.
                                        this.AOFLBtns[(int)checkedAOFLButton].GetComponent<AOFLButton>().ActionMode = AOFLButton.ACTION_MODE.ACTION;
                                        if (Format.ToString(action["flag"]) == "Fold") {
                                                this.AOFLBtns[(int)checkedAOFLButton].GetComponent<AOFLButton>().setButton(Format.ToString(action["flag"]), -1);
                                                this.AOFLBtns[(int)checkedAOFLButton].GetComponent<AOFLButton>().runAction();
                                                return true;
                                        }
                                }
                                break;
                        case AOFLButton.BTN_MODE.ALL_IN:
                                if (this.AOFLBtns[(int)checkedAOFLButton] != null) {
                                        this.AOFLBtns[(int)checkedAOFLButton].GetComponent<AOFLButton>().ActionMode = AOFLButton.ACTION_MODE.ACTION;
                                        switch (Format.ToString(action["flag"])) {
                                                case "RaiseTo":
                                                case "Bet":
                                                        this.AOFLBtns[(int)checkedAOFLButton].GetComponent<AOFLButton>().setButton(Format.ToString(action["flag"]), Format.ToLong(action["max"]));
                                                        this.AOFLBtns[(int)checkedAOFLButton].GetComponent<AOFLButton>().runAction();
                                                        return true;
                                                case "Call":
                                                        this.AOFLBtns[(int)checkedAOFLButton].GetComponent<AOFLButton>().setButton(Format.ToString(action["flag"]), Format.ToLong(action["chip"]));
                                                        this.AOFLBtns[(int)checkedAOFLButton].GetComponent<AOFLButton>().runAction();
                                                        return true;
                                        }
                                }
                                break;
                        default:
                                break;
                }
                return false;
        }

        /// <summary>
        /// Returns early while sitState is 2 or 4. Otherwise every slot gets the same mode before
        /// the layer is shown.
        /// </summary>
        public void startUpAOFLButtons(AOFLButton.ACTION_MODE actionMode = AOFLButton.ACTION_MODE.PRE_ACTION)
        {
                if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().sitState == 2 || Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().sitState == 4) { // DELAYED_SIT or DELAYED_SIT_IN
                        return;
                }

                foreach (KeyValuePair<int, AOFLButton> kvpair in this.AOFLBtns) {
                        this.AOFLBtns[kvpair.Key].GetComponent<AOFLButton>().ActionMode = actionMode;
                }
                this.AOFLButtons.gameObject.SetActive(true);
        }

        /// <summary>
        /// Does nothing when the layer is unassigned. Each slot goes back to PRE_ACTION, and ticks
        /// are cleared only when isReset is true.
        /// </summary>
        public void startDownAOFLButtons(bool isReset = false)
        {
                if (this.AOFLButtons != null) {
                        this.AOFLButtons.gameObject.SetActive(false);
                        foreach (KeyValuePair<int, AOFLButton> kvpair in this.AOFLBtns) {
                                this.AOFLBtns[kvpair.Key].GetComponent<AOFLButton>().ActionMode = AOFLButton.ACTION_MODE.PRE_ACTION;
                                if (isReset) this.AOFLBtns[kvpair.Key].GetComponent<AOFLButton>().setChecked(false);
                        }
                }
        }

        public void setActionMode(AOFLButton.ACTION_MODE actionMode)
        {
                foreach (KeyValuePair<int, AOFLButton> kvpair in this.AOFLBtns) {
                        this.AOFLBtns[kvpair.Key].GetComponent<AOFLButton>().ActionMode = actionMode;
                }
        }

        /// <summary>
        /// In PRE_ACTION the slots act like radio buttons: the clicked slot becomes !isChecked,
        /// where isChecked is its state before the click, and the rest are unticked. In ACTION the
        /// use is recorded and every slot returns to PRE_ACTION.
        /// </summary>
        public void AOFLBtnClicked(AOFLButton.BTN_MODE btnMode, AOFLButton.ACTION_MODE actionMode, bool isChecked)
        {
                foreach (KeyValuePair<int, AOFLButton> kvpair in this.AOFLBtns) {
                        switch (actionMode) {
                                case AOFLButton.ACTION_MODE.PRE_ACTION:
                                        if ((int)btnMode == kvpair.Key) {
                                                this.AOFLBtns[kvpair.Key].GetComponent<AOFLButton>().setChecked(!isChecked);
                                        } else {
                                                this.AOFLBtns[kvpair.Key].GetComponent<AOFLButton>().setChecked(false);
                                        }
                                        break;
                                case AOFLButton.ACTION_MODE.ACTION:
                                        setPerformedStatusFORAOFL(true);
                                        this.AOFLBtns[kvpair.Key].GetComponent<AOFLButton>().ActionMode = AOFLButton.ACTION_MODE.PRE_ACTION;
                                        break;
                        }
                }
        }

        /// <summary>
        /// Forwards the chip display model update to every show button.
        /// </summary>
        public void setAllAmountWithShowChipsModel()
        {
                foreach (KeyValuePair<string, GameButton> kvpair in showBtns) {
                        this.showBtns[kvpair.Key].GetComponent<GameButton>().setAllAmountWithShowChipsModel();
                }
        }

        public void setPerformedStatusFORAOFL(bool wasPerformed) {
                WasPerformedAOFL = wasPerformed;
        }

        public bool getPerformedStatusFORAOFL() {
                return WasPerformedAOFL;
        }

        /// <summary>
        /// The enum value picks the array entry.
        /// </summary>
        private Sprite GetAOFLBoxSprite(AOFLBOX_TYPE boxType) {
                return this.AOFLBoxSprite[(int)boxType];
        }

    /// <summary>
    /// Shows the FTW setting button and has FtwView reset its objects for the satellite's ticket
    /// name, chip amount and ticket count.
    /// </summary>
    public void enableAtmBtnForBlitzSatellite(string ticketName,Int64 winningTicketChips,int ticketNumWon)
    {
        ftwSettingBtn.gameObject.SetActive(true);
        ftwLayer.GetComponent<FtwView>().resetObjectsForBlitzSatellite(ticketName,winningTicketChips,ticketNumWon);
    }

    /// <summary>
    /// Fixed-limit tables are ignored. ACTION shows the slider and OPTION hides it, and then the
    /// mode goes to Bet if it is visible, else to Raise if it is visible.
    /// </summary>
    public void UpdateOptionMode( GameButton.BTN_OPTION_MODE optionMode_ )
    {
        if(pokerrule.isFixed(getId()))
            return;
        switch(optionMode_)
        {
            case GameButton.BTN_OPTION_MODE.ACTION:
            sliderLayer.gameObject.SetActive(true);
            break;

            case GameButton.BTN_OPTION_MODE.OPTION:
            sliderLayer.gameObject.SetActive(false);
            break;
        }


        if(this.BTN_ACTION_BET.gameObject.activeSelf)
            this.BTN_ACTION_BET.GetComponent<GameButton>().toggleActionBtn( optionMode_ );
        else if(this.BTN_ACTION_RAISE.gameObject.activeSelf)
            this.BTN_ACTION_RAISE.GetComponent<GameButton>().toggleActionBtn( optionMode_ );            
    }

    /// <summary>
    /// In a run-it-twice hand the hint is cleared and hidden; otherwise the show-hand-hints
    /// preference, when present, sets visibility. A non-empty strength then sets the text without
    /// changing visibility, and an empty one hides the hint.
    /// </summary>
    public void setHandStrengthText(string strength = ""){
        if( GetComponentInParent<gameModel>().isRunItTwiceHand) {
            this.handStrength.SetText("");
            this.handStrengthTransform.gameObject.SetActive(false);
        } else if(Global.global.preference != null && Global.global.preference.HasField("general") && Global.global.preference["general"].HasField("game-options") && Global.global.preference["general"]["game-options"].HasField("show-hand-hints")) {
            this.handStrengthTransform.gameObject.SetActive(Format.ToBool(Global.global.preference["general"]["game-options"]["show-hand-hints"]));
        }
        if( strength != "") {
            this.handStrength.SetText(strength);
          
        } else {
            this.handStrengthTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Follows the same rules as setHandStrengthText, applied to the low-hand hint.
    /// </summary>
    public void setLowHandStrengthText(string lowStrength = ""){
        if( GetComponentInParent<gameModel>().isRunItTwiceHand) {
            this.lowHandStrength.SetText("");
            this.lowHandStrengthTransform.gameObject.SetActive(false);
        } else if (Global.global.preference != null && Global.global.preference.HasField("general") && Global.global.preference["general"].HasField("game-options") && Global.global.preference["general"]["game-options"].HasField("show-hand-hints")) {
            this.lowHandStrengthTransform.gameObject.SetActive(Format.ToBool(Global.global.preference["general"]["game-options"]["show-hand-hints"]));
        }
        if( lowStrength != "") {
            this.lowHandStrength.SetText(lowStrength);
        } else {
            this.lowHandStrengthTransform.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Clears and hides the low-hand hint unconditionally, without reading preferences.
    /// </summary>
    public void setLowHandStrengthTextClear() {
        this.lowHandStrength.SetText("");
        this.lowHandStrengthTransform.gameObject.SetActive(false);
    }
    public void setIsAvailableSplashPot(bool value_){
        isAvailableSplashPot = value_;
    }

    /// <summary>
    /// True while either waiting-list button is shown. Both keys must exist in showBtns.
    /// </summary>
    public bool isShowJoinWaitingListButton(){
        return showBtns["WaitList"].gameObject.activeSelf || showBtns["LeaveWaitList"].gameObject.activeSelf;
    }

    public void inActivePadActionBtnForObserver(){
        padActionBtn.gameObject.SetActive(false);
    }

    public Image mysteryBountyBoxImage;
    /// <summary>
    /// A working copy of the box colour whose alpha Update animates. Start seeds it, and
    /// stopMysteryBoxGlowAni resets it.
    /// </summary>
    Color mysteryBountyBoxGlowColor;
    /// <summary>
    /// Ignores the click while the intro coin object exists or the award coin animation is playing.
    /// Otherwise it publishes the tournament's random bounty distribution to the mystery bounty
    /// view.
    /// </summary>
    public void OnClickMysteryBountyBoxBtn() {
        if(Kpoker.kpoker.gView[channel].GetComponent<GameView>().animationView.GetComponent<AnimationView>().
        mysteryBountyView.GetComponent<MysteryBountyView>().
        GetComponentInChildren<MysteryBountyAniIntroCoinController>().introCoinObject != null ||
        Kpoker.kpoker.gView[channel].GetComponent<GameView>().animationView.GetComponent<AnimationView>().
        mysteryBountyView.GetComponent<MysteryBountyView>().
        GetComponentInChildren<MysteryBountyAwardCoinController>().isAnimationPlaying()) return;

        Kpoker.kpoker.gView[channel].GetComponent<GameView>().animationView.GetComponent<AnimationView>().mysteryBountyView.GetComponent<MysteryBountyView>().
        setMysteryBountyPublishSnapshot(
        Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().randomBountyDistribution,true);
    }

    public RectTransform mysteryBounty;

    /// <summary>
    /// Only sets the flag. Update drives the fade from the current colour and the elapsed time.
    /// </summary>
    public void runMysteryBoxGlowAni() {
        this.isMysteryBountyBoxGlowing = true;
    }

    /// <summary>
    /// Stops at once and resets the colour and timer, so the next run starts from transparent.
    /// </summary>
    public void stopMysteryBoxGlowAni() {
        this.isMysteryBountyBoxGlowing = false;
        mysteryBountyBoxGlowColor = new Color(1f, 1f, 1f, 0f);
        glowingTime = 0;
    }
}
