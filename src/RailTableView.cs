/*
 * Shows a rail-table button and a time notice inside a table view. showRailTableBtn and
 * showRailTableNotice store the counts and times given by their callers, activate the view when
 * needed and refresh the texts. Both do nothing unless Global.global.isNextPahseAccount() returns
 * true. The button's label and color switch between a ticket count and an availability time, and
 * the button can be mirrored to either side.
 */
using UnityEngine;
using UnityEngine.UI;

public class RailTableView : MonoBehaviour
{
    public RectTransform railTableBtn;
    public Text railTableBtnViewPlayersLabel;
    public Text railTableBtnAvailableLabel;

    public RectTransform railTableNotice;
    public Text railTableNoticeUp;
    public Text railTableNoticeDown;

    public int ticketExtranCnt = 0;
    public int availableSec = 0;   //availableTiemr

    public int railTime = 0;   //validRemainTime
    public int sitTimeRestriction = 0;   //sitRestrictRemainTime

    private int channel = -1;

    public int getId()
    {
        if (this.channel < 0)
            return this.GetComponentInParent<gameModel>().channel;
        return this.channel;
    }

    /// <summary>
    /// Only the channel equal to Kpoker.kpoker.gameChannel keeps this view active.
    /// </summary>
    public void onChannel(int _channel)
    {
        this.channel = _channel;
        if (this.channel == Kpoker.kpoker.gameChannel)
        {
            this.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        if (this.channel < 0)
            this.channel = this.GetComponentInParent<gameModel>().channel;

    }

    public void OnClickRailTableButton()
    {
        CtrUiPopup.ctrUiPopup.confirmPopUpForViewPlayers(this.getId());
    }

    public void showRailTableBtn(bool isShow_, int ticketExtraCnt_, string position_, int availableSec_ = 0)
    {
        if (!Global.global.isNextPahseAccount()) return;

        if (isShow_)
        {
            if (this.gameObject.activeSelf == false)
            {
                this.gameObject.SetActive(true);
            }

            this.ticketExtranCnt = ticketExtraCnt_;
            this.availableSec = availableSec_;
            this.updateButtonText();
            this.updatePosition(position_);
        }
        else
        {
            // Hiding resets the stored values but leaves the view itself active; only the button
            // is hidden.
            this.ticketExtranCnt = 0;
            this.availableSec = 0;
        }
        this.railTableBtn.gameObject.SetActive(isShow_);
    }
    public void showRailTableNotice(bool isShow_, int railTime_, int sitTimeRestriction_)
    {
        if (!Global.global.isNextPahseAccount()) return;

        if (isShow_)
        {
            if(this.gameObject.activeSelf == false)
            {
                this.gameObject.SetActive(true);
            }

            // Both times are stored 3 lower than given: a railTime_ of 600 becomes 597, and an
            // input of 3 or less gives 0 or a negative value.
            this.railTime = railTime_ - 3;
            this.sitTimeRestriction = sitTimeRestriction_ - 3;
            this.updateNoticeText();
        }
        else
        {
            this.railTime = 0;
            this.sitTimeRestriction = 0;

        }
        this.railTableNotice.gameObject.SetActive(isShow_);
    }

    public void updateButtonText()
    {
        string text = null;
        if (this.railTableBtn != null)
        {
            text = Format.ToString(Global.global.langGameView["railtable"]["view-players"]);
            this.railTableBtnViewPlayersLabel.text = text;

            // A positive ticket count sets the enabled color and puts the count in the label. Zero
            // or a negative count sets the disabled color and shows the time until available,
            // taken from availableSec.
            if (this.ticketExtranCnt > 0)
            {
                setEnabledRailTableBtn(true);

                text = Format.ToString(Global.global.langGameView["railtable"]["tickets"]);
                text = text.Replace("%1", this.ticketExtranCnt.ToString());
                this.railTableBtnAvailableLabel.text = text;
            }
            else
            {
                setEnabledRailTableBtn(false);

                text = Format.ToString(Global.global.langGameView["railtable"]["available-in"]);
                text = text.Replace("%1", this.convertRailTableTime_(this.availableSec));
                this.railTableBtnAvailableLabel.text = text;
               
            }

        }
    }

    public void updateNoticeText()
    {
        string text = null;
        string timeStr = null;

        // A rail time of zero or below, including after the minus-3 adjustment, shows the expired
        // text in place of a time.
        if (this.railTime > 0)
            timeStr = this.convertRailTableTime_(this.railTime);
        else
            timeStr = Format.ToString(Global.global.langGameView["railtable"]["expired"]);

        text = Format.ToString(Global.global.langGameView["railtable"]["rail-time"]);
        text = text.Replace("%1", timeStr);
        this.railTableNoticeUp.text = text;

        // sitTimeRestriction is formatted as it is, with no expired case, even when it is zero or
        // negative.
        timeStr = this.convertRailTableTime_(this.sitTimeRestriction);
        text = Format.ToString(Global.global.langGameView["railtable"]["sit-time-restriction"]);
        text = text.Replace("%1", timeStr);
        this.railTableNoticeDown.text = text;

    }

    /// <summary>
    /// The enabled and disabled states differ only in the button's Image color; clicks are not
    /// blocked here.
    /// </summary>
    public void setEnabledRailTableBtn(bool isEnabled)
    {
        if (isEnabled) this.railTableBtn.GetComponent<Image>().color = Format.ParseColor32("#008203");
        else this.railTableBtn.GetComponent<Image>().color = Format.ParseColor32("#373737");

    }

    /// <summary>
    /// Mirrors the button horizontally around x = 0. "Default" puts it at the positive x of its
    /// current distance, and any other value puts it at the negative x; for example, an x of -120
    /// becomes 120 for "Default" and stays -120 otherwise.
    /// </summary>
    public void updatePosition(string position)
    {
        float width = Mathf.Abs(this.railTableBtn.transform.localPosition.x);
        
        if(position == "Default")
        {
            this.railTableBtn.transform.localPosition = new Vector2(width, this.railTableBtn.transform.localPosition.y);

        }
        else
            this.railTableBtn.transform.localPosition = new Vector2(width * -1, this.railTableBtn.transform.localPosition.y);
    }

    /// <summary>
    /// Formats a count of seconds by passing it through Format.ConvertSSToMMSS and then
    /// DateFormat.timeToStringWithoutSecForRailTable.
    /// </summary>
    public string convertRailTableTime_(int sec_)
    {
        return DateFormat.timeToStringWithoutSecForRailTable(Format.ConvertSSToMMSS(sec_));
    }


}
