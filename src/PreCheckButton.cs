/*
 * A pre-action toggle on the betting pad, where btnType selects the localized label and what a
 * click does. A click on an ordinary pre-action first unchecks every pad button through
 * padViewController and then flips this one, so at most one stays checked. The two sit-out types
 * instead clear each other through CtrUI. ActionForBtn is a separate path that sends the
 * wait-for-big-blind selection.
 */
using UnityEngine;
using UnityEngine.UI;
using static lib_pokerrule;
using TMPro;
using static lib_sound;

public class PreCheckButton : MonoBehaviour
{
    public string btnType;
    public Text btnText;
    public Button btnFrame;
    public RectTransform buttonChecked;
    public bool isChecked = false;

    private int tmpPotValue;
    public long chip;

    int channel = -1;

    /// <summary>
    /// Falls back to the parent gameModel channel until onChannel sets one.
    /// </summary>
    public int getId()
    {
        if (this.channel < 0)
            return this.GetComponentInParent<gameModel>().channel;
        else
            return this.channel;
    }


    public void onChannel(int _channel)
    {
        this.channel = _channel;
    }

    void Start()
    {
        btnFrame.onClick.AddListener(onClickBtn);
    }

    void Update()
    {

    }

    /// <summary>
    /// Reacts only to the exact string "WaitForBigBlind"; the bet argument and the btnType field
    /// are not consulted.
    /// </summary>
    public void ActionForBtn(string btnType, long bet)
    {
        if (btnType == "WaitForBigBlind")
        {
            startBlindAction();
        }
    }

    private void startBlindAction()
    {
        GamesApiSelection.gamesApiSelection.sendMessage_Selection(this.getId(), "WaitForBigBlind", -1, "");
        CtrUI.ctrUI.selectionWaitForBB(this.getId());
    }

    private void onClickBtn()
    {
        if (this.btnType != "SitOutNextHand" && this.btnType != "SitOutNextBB") {
            // The others are cleared only when this button is being turned on; unchecking leaves
            // the rest as they are.
            if(!this.isChecked)
            Kpoker.kpoker.gView[this.getId()].GetComponent<GameView>().padView.GetComponent<padViewController>().setAllPButtonsUnChecked();
        }
        this.isChecked = !this.isChecked;
        this.setButtonChecked(this.isChecked);
        switch (btnType)
        {
            case "waitForBB":
                break;
            case "Fold":
            case "CheckFold":
                // startDownSButtons is called on every Fold or CheckFold click, whether the button
                // was just checked or unchecked.
                Kpoker.kpoker.gView[this.getId()].GetComponent<GameView>().padView.GetComponent<padViewController>().startDownSButtons();
                break;
            case "SitOutNextHand":
                // Checking one sit-out option unchecks the other, so at most one sit-out choice is
                // set; unchecking has no side effect.
                if (this.isChecked)
                {
                    CtrUI.ctrUI.SetSitOutNextBbCheck(this.getId(), false);
                }
                break;
            case "SitOutNextBB":
                if (this.isChecked)
                {
                    CtrUI.ctrUI.SetSitOutNextHandCheck(this.getId(), false);
                }
                break;
        }
    }

    /// <summary>
    /// Keeps isChecked and the check mark object in step; onClickBtn relies on this after toggling.
    /// </summary>
    public void setButtonChecked(bool isCheck)
    {
        this.isChecked = isCheck;
        if (isCheck == true)
            this.buttonChecked.gameObject.SetActive(true);
        else
            this.buttonChecked.gameObject.SetActive(false);
    }

    /// <summary>
    /// chip is stored, but the label text depends only on btnType.
    /// </summary>
    public void setButton(long _chip)
    {
        chip = _chip;
        btnText.text = _SetString();
    }
    string _SetString()
    {
        switch (btnType)
        {
            case "waitForBB":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["pre-waitforbb-pc"]["text"]);
            case "Fold":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["pre-fold"]["text"]);
            case "CheckFold":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["pre-foldcheck_pc"]["text"]);
            case "Call":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["pre-callany"]["text"]);
            case "Check":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["pre-check"]["text"]);
            case "Raise":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["pre-raise"]["text"]);
            case "Bet":    // 없는 버튼이지만 혹시 그 중간에서 라이즈가 베팅으로 바뀔 수 있어서 넣은거임
                return Format.ToString(Global.global.langGameView["padbutton_new"]["pre-bet"]["text"]);
            case "SitOutNextHand":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["sitout_hand"]["text"]);
            case "SitOutNextBB":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["sitoutbbig"]["text"]);
            case "RunItTwice":
                return Format.ToString(Global.global.langGameView["padbutton_new"]["runittwice"]["text"]);
            // Any unlisted type, including "WaitForBigBlind", gets an empty label.
            default:
                return "";
        }
    }

    public void stopTimersAndAnimations()
    {

    }
}
