/*
 * Shows the blitz-satellite pay control: a pay button with a check mark, a tooltip, a price label,
 * and a bar graph of chips toward the winning ticket. resetObjectsForBlitzSatellite stores the
 * ticket target and computes the ftwChip price ratio on the table's tournamentModel.
 * setFtwButtonAmount uses that ratio to price the remaining chips, and
 * setAtmAmountForBlitzSatellite calls it before moving the bar. OnClickPayButton toggles
 * isReservedFtw on the same model and may buy the prize at once. The amount and graph methods read
 * the ftwChip and winningTicketChips values set by the reset call.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FtwView : MonoBehaviour {

    /// <summary>
    /// Chip target for the ticket; the graph caps the current amount at this value.
    /// </summary>
    private long winningTicketChips;
    /// <summary>
    /// Set to -1 on reset, then to the latest amount by setAtmAmountForBlitzSatellite.
    /// </summary>
    private long currentTicketChips;
    private string ticketName;

    // Select Start
    public RectTransform toolTipGroup;
    public RectTransform toolTipText;
    public RectTransform payLabelCheckOn;
    public RectTransform payLabelBg;
    public RectTransform payLabel;
    public RectTransform ticketGraphGroup;
    public RectTransform ticketGraphBar;
    public RectTransform ticketLine;
    // Select End


    // object
    private int channel = -1;

    public int getId()
    {
        if (channel < 0)
        { // if not set channel then set to game channel (perhaps in dispatch error)
            return GetComponentInParent<gameModel>().channel;

        }
        return channel;
    }

    public void onChannel(int _channel)
    {
        channel = _channel;

        // Only the view on the currently shown game channel stays active.
        if (channel == Kpoker.kpoker.gameChannel)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    // init
    void Start() {
        // Unlike getId, Start stores the parent's channel, so later calls skip the parent lookup.
        if (channel < 0)
        {
            channel = GetComponentInParent<gameModel>().channel;
        }
    }

    // timer
    void Update() {
    }

    public void OnClickPayButton()
    {
        // The tooltip is shown when turning the reservation on and is hidden after 3.5 seconds.
        // Invoke finds setHiddenToolTip by its name, so renaming that method stops the hide.
        if (!Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isReservedFtw)
        {
            toolTipGroup.gameObject.SetActive(true);
            Invoke("setHiddenToolTip", 3.5f);
        }
        else
        {
            toolTipGroup.gameObject.SetActive(false);
        }
        // The flag flips after the tooltip decision, so the branch above tests the old value.
        Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isReservedFtw = !Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isReservedFtw;

        clickFtwBtn(Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isReservedFtw);

        if(Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isBlitzSatellite && Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isReservedFtw == true)
        {
            // With the reservation now on, the prize is bought at once when sitState is 2 or at
            // most one player is seated.
            if(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().sitState == 2 || Kpoker.kpoker.gView[channel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getSeatPlayerCount() <= 1)
            {
                CtrUI.ctrUI.buyZonePrize(getId());
            }
        }
    }


    public void resetObjectsForBlitzSatellite(string ticketName, long winningTicketChips, int ticketNumWon)
    {
        this.winningTicketChips = winningTicketChips;
        this.currentTicketChips = (long)-1;
        this.ticketName = ticketName;

        // ftwChip is (buyIn + buyInFee) / zonePrizeChip, computed as a double, e.g. (900 + 100) /
        // 2000 = 0.5.
        Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().ftwChip = (double)(Format.ToLong(Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().zonePrizeItem["value"]["buyIn"]) + Format.ToLong(Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().zonePrizeItem["value"]["buyInFee"])) / (double)Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().zonePrizeChip;

        updateTicketNumWon(ticketNumWon);

        toolTipText.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langCommonMessage["GC-ftw-tooltip"]));

        // The check mark and pay label background are updated only when the ratio is positive.
        if (Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().ftwChip > 0)
        {
            clickFtwBtn(Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isReservedFtw);

            payLabelBg.gameObject.SetActive(true);
        }
    }

    public void clickFtwBtn(bool isReservedFtw)
    {
        payLabelCheckOn.gameObject.SetActive(isReservedFtw);
    }

    public void updateTicketNumWon(int ticketNumWon)
    {
    }

    /* ########################################
     * #tool-tip 
     * 
     * */
    private void setHiddenToolTip()
    {
        toolTipGroup.gameObject.SetActive(false);
    }


    public void setFtwButtonAmount(long myChip)
    {
        // A zero ratio means the ticket has not been priced, so the label is left unchanged.
        if (Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().ftwChip == 0)
        {
            return;
        }

        // The price is the remaining chips times ftwChip, floored, with a minimum of 10, then
        // rounded up to the next 5 or 10. For example, (2000 - 1400) * 0.5 = 300 stays 300, 123
        // becomes 125, 127 becomes 130, and 125 stays.
        long reqValue = (long)Math.Floor((Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().zonePrizeChip - myChip) * Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().ftwChip);

        if (reqValue < 10)
        {
            reqValue = 10;
        }

        long base10 = reqValue % 10;
        if (base10 > 0 && base10 < 5)
        {
            reqValue = reqValue - base10 + 5;
        }
        else if (base10 > 5)
        {
            reqValue = reqValue - base10 + 10;
        }

        Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().ftwValue = reqValue;

        string value = Format.CentLongFlexFormatWithCent(Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().ftwValue);
        payLabel.GetComponent<TextMeshProUGUI>().SetText("PAY " + value);
    }

    public void setAtmAmountForBlitzSatellite(long amount)
    {
        setFtwButtonAmount(amount);

        // Zero chips hides the graph, but only after the price label above has been updated.
        if (amount == 0)
        {
            ticketLine.gameObject.SetActive(false);
            ticketGraphBar.gameObject.SetActive(false);
            return;
        }

        ticketGraphBar.gameObject.SetActive(true);

        long adjustedAmount = amount > winningTicketChips ? winningTicketChips : amount;
        currentTicketChips = amount;
        // The width scales to 200 units using long arithmetic before the cast, e.g. 300 of 1000
        // chips gives 200 * 300 / 1000 = 60. Amounts above the target are capped, so the width
        // never exceeds 200.
        int graphWidth = Mathf.FloorToInt((float)(200 * adjustedAmount / winningTicketChips));
        ticketGraphBar.transform.localPosition = new Vector2(graphWidth, ticketGraphBar.transform.localPosition.y);
        // The line sits at the group's x minus 102 plus the same width given to the bar.
        ticketLine.transform.localPosition = new Vector2(ticketGraphGroup.transform.localPosition.x - 102 + graphWidth, ticketLine.transform.localPosition.y);
    }
}
