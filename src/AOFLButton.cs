/*
 * Drives one fold, all-in or cash-out button that works either as a pre-selection or as a live
 * action. Setup code assigns the modes, the button type string and an optional amount through the
 * properties and setButton. A click, hooked up in Start, ends in runAction, which reports the
 * choice to CtrUI, opens the one-time top-up, or sends a selection through GamesApiSelection. The
 * check mark's active state doubles as the button's selected flag.
 */
using zenvazo.objects.viewobject;
using zenvazo.objects.viewobject.@base;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AOFLButton : MonoBehaviour
{
    // Select Start
    public RectTransform padView;
    public RectTransform check;
    public TextMeshProUGUI labelText;
    public RectTransform icon;
    public Button btnFrame;

    public enum ACTION_MODE
    {
        NONE = -1,
        PRE_ACTION,
        ACTION,
    }
    public enum BTN_MODE
    {
        NONE = -1,
        CASH_OUT,
        FOLD,
        ALL_IN
    }
    
    private string btnType;
    /// <summary>
    /// Only replaced by setButton when an amount other than -1 is given, so an earlier value, or
    /// the default 0, is kept otherwise; it is cast to int when sent for all-in.
    /// </summary>
    private long amount;

    private ACTION_MODE actionMode;
    
    [SerializeField]
    private BTN_MODE btnMode;

    public string BtnType { get { return btnType; } set { btnType = value; } }

    public ACTION_MODE ActionMode { get { return actionMode; } set { actionMode = value; } }

    public BTN_MODE BtnMode { get { return btnMode; } set { btnMode = value; } }

    // object
    private int channel = -1;

    public int getId()
    {
        if (channel < 0) { // if not set channel then set to game channel (perhaps in dispatch error)
            return GetComponentInParent<gameModel>().channel;

        }
        return channel;
    }

    public void onChannel(int _channel)
    {
        channel = _channel;
    }

    private void Start()
    {
        btnFrame.onClick.AddListener(onClickBtn);
    }


    private void onClickBtn()
    {
        runAction();
    }

    public void setButton(string btnType, long opt_amount = -1)
    {
        BtnType = btnType;

        if (opt_amount != -1)
        {
            amount = opt_amount;
        }
    }

    public void setText(string text = null)
    {
        if (text != null)
        {
            if (labelText != null)
            {
                labelText.text = text;
            }
        }
    }

    public string getText()
    {
        if (labelText != null)
        {
            return labelText.text;
        }
        else
        {
            return "";
        }
    }

    public void runAction()
    {
        // In PRE_ACTION mode a choice is only recorded, or a top-up opened, and nothing is sent
        // through GamesApiSelection; the NONE action mode does nothing at all.
        switch (ActionMode)
        {
        case ACTION_MODE.PRE_ACTION:
            if (btnMode == BTN_MODE.FOLD || btnMode == BTN_MODE.ALL_IN)
            {
                // Once the pad view reports the choice as already performed, further pre-action
                // clicks are ignored.
                if (padView.GetComponent<padViewController>().WasPerformedAOFL)
                    return;
                
                // Passes the current check-mark state so CtrUI can tell whether this pre-selection
                // is on.
                CtrUI.ctrUI.AOFLBtnClicked(getId(), btnMode, actionMode, getChecked());
                return;
            }
            else if (btnMode == BTN_MODE.CASH_OUT)
            {
                CtrUI.ctrUI.OnBuyChipClickedForOneTimeTopUp(getId());
                return;
            }
            return;
        case ACTION_MODE.ACTION:
            break;
        default:
            return;
        }



        // Cash-out behaves the same in both modes and returns before the check mark is cleared.
        if (btnMode == BTN_MODE.CASH_OUT)
        {
            CtrUI.ctrUI.OnBuyChipClickedForOneTimeTopUp(getId());
            return;
        }

        if (btnMode == BTN_MODE.FOLD)
        {
            // Fold sends -1 in the amount slot, while all-in sends the amount stored by setButton.
            GamesApiSelection.gamesApiSelection.sendMessage_Selection
            (
                getId(), btnType, -1, ""
            );
        }
        else if (btnMode == BTN_MODE.ALL_IN)
        {
            GamesApiSelection.gamesApiSelection.sendMessage_Selection
            (
                getId(), btnType, (int)amount, ""
            );
        }

        // Reached for FOLD, ALL_IN and also the NONE button mode, which sends nothing; the click
        // is reported with checked false to match the cleared mark.
        setChecked(false);
        CtrUI.ctrUI.AOFLBtnClicked(getId(), btnMode, actionMode, false);
    }

    public void setChecked(bool isChecked)
    {
        if (check != null)
        {
            check.gameObject.SetActive(isChecked);
        }
    }

    public bool getChecked()
    {
        // A missing check mark reads as unchecked.
        if(check != null && check.gameObject.activeSelf)
        {
            return true;
        }

        return false;
    }
}
