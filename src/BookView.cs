/*
 * Manages three booking toggles for a table: sit out next hand, sit out next big blind, and run it
 * twice. setBButton reads the table's gameModel and tournamentModel, reached through Kpoker's
 * gView by channel, to decide which toggles are visible. The other methods read or set the
 * toggles' PreCheckButton state, or their Button interactable flags, by string name or numeric
 * code. setButtonChecked keeps the two sit-out toggles from being checked together.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using zenvazo.objects.viewobject;
using zenvazo.objects.viewobject.@base;

public class BookView : MonoBehaviour {

    /// <summary>
    /// Button codes of the top-up pair re-enabled for cash and rush participants, the same codes
    /// GamesApiPlay enables at hand start (2 and 7).
    /// </summary>
    public enum NAME { TOPF = 2, TOPQ = 7 }
    
    // Select Start
    public RectTransform bookView;
    public Button sitOutNextHand;
    public Button sitOutNextBB;
    public Button runItTwice;
    // Select End

                                                // object
    int channel = -1;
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
    }
    // init
    void Start () {
	}
	
	// timer
	void Update () {
	}

    public void setBButton()
    {
        int _chNum = getId();

        // All three start hidden, so each call rebuilds visibility from the current table state
        // instead of adding to what an earlier call showed.
        sitOutNextHand.gameObject.SetActive(false);
        sitOutNextBB.gameObject.SetActive(false);
        runItTwice.gameObject.SetActive(false);

        // Restricted tables are fixed limit, seven-card games, and tournaments or blitz satellites
        // without isRunItMore. They never get run-it-twice, because this branch returns before
        // that step.
        if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().limitType == "fixed"
            || lib_pokerrule.pokerrule.is7Card(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType)
            || (lib_pokerrule.pokerrule.isTournament(_chNum) && Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isRunItMore == false)
            || (Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isBlitzSatellite && Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isRunItMore == false))
        {
            // Jackpot, tournament and seven-card tables show only sit-out-next-hand; any other
            // restricted table, such as a fixed-limit cash game, also gets sit-out-next-BB.
            if(Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isJackpot)
            {
                sitOutNextHand.gameObject.SetActive(true);
            }
            else if (lib_pokerrule.pokerrule.isTournament(_chNum))
            {
                sitOutNextHand.gameObject.SetActive(true);
            }
            else if (lib_pokerrule.pokerrule.is7Card(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().gameType))
            {
                sitOutNextHand.gameObject.SetActive(true);
            }
            else
            {
                sitOutNextHand.gameObject.SetActive(true);
                sitOutNextBB.gameObject.SetActive(true);
            }
            return;
        }
        else
        {
            // Same choice as in the restricted branch, minus the seven-card case, which cannot
            // reach here.
            if (Kpoker.kpoker.gView[getId()].GetComponent<tournamentModel>().isJackpot)
            {
                sitOutNextHand.gameObject.SetActive(true);
            }
            else if (lib_pokerrule.pokerrule.isTournament(_chNum))
            {
                sitOutNextHand.gameObject.SetActive(true);
            }
            else
            {
                sitOutNextHand.gameObject.SetActive(true);
                sitOutNextBB.gameObject.SetActive(true);
            }
        }

        // Run-it-twice appears only when isAllinOrFold is false. It is pre-checked when the stored
        // preference runItTwiceV2.cash equals "always"; any other value, or a missing one, leaves
        // its current check state unchanged.
        if (!lib_pokerrule.pokerrule.isAllinOrFold(getId()))
        {
            runItTwice.gameObject.SetActive(true);
            if (Global.global.preference.HasField("runItTwiceV2") && Global.global.preference["runItTwiceV2"].HasField("cash"))
            {
                if (Format.ToString(Global.global.preference["runItTwiceV2"]["cash"]) == "always")
                {
                    runItTwice.GetComponent<PreCheckButton>().setButtonChecked(true);
                }
            }
        }

    }


    public bool getButtonChecked(string btnType)
    {
        // Unknown type strings fall through and report false.
        bool isCheck = false;

        switch (btnType)
        {
        case "SitOutNextHand":
            isCheck = sitOutNextHand.GetComponent<PreCheckButton>().isChecked;
            break;
        case "SitOutNextBB":
            isCheck = sitOutNextBB.GetComponent<PreCheckButton>().isChecked;
            break;
        case "RunItTwice":
            isCheck = runItTwice.GetComponent<PreCheckButton>().isChecked;
            break;
        }
        return isCheck;
    }

    public void setButtonChecked(string btnType, bool isCheck)
    {
        switch (btnType)
        {
        case "SitOutNextHand":
            sitOutNextHand.GetComponent<PreCheckButton>().setButtonChecked(isCheck);
            // Checking one sit-out option unchecks the other. Unchecking leaves the other as it
            // is.
            if (isCheck)
                sitOutNextBB.GetComponent<PreCheckButton>().setButtonChecked(false);
            break;
        case "SitOutNextBB":
            sitOutNextBB.GetComponent<PreCheckButton>().setButtonChecked(isCheck);
            if (isCheck)
                sitOutNextHand.GetComponent<PreCheckButton>().setButtonChecked(false);
            break;
        case "RunItTwice":
            runItTwice.GetComponent<PreCheckButton>().setButtonChecked(isCheck);
            break;
        }
    }

    public void SetAllBButtonsDisabled(bool isDisabled)
    {
        // These three assignments stay in effect even if the lookup below throws, since the catch
        // discards the exception.
        sitOutNextHand.GetComponent<Button>().interactable = !isDisabled;
        sitOutNextBB.GetComponent<Button>().interactable = !isDisabled;
        runItTwice.GetComponent<Button>().interactable = !isDisabled;
        
        try
        {
            // Only when enabling, and only if the table entry is present: on cash and rush tables,
            // a non-participant keeps sit-out-next-BB disabled.
            if (!isDisabled && Kpoker.kpoker.gView[getId()])
            {
                if (Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().category == "cash"
                || Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().category == "rush")
                {
                    if (!Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isParticipant)
                    {
                        sitOutNextBB.GetComponent<Button>().interactable = false;
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public void setBButtonDisabled(int btnType, bool isDisabled)
    {
        // Code 3 maps to sit-out-next-hand, 2 to sit-out-next-BB and 11 to run-it-twice; any other
        // code changes nothing.
        switch (btnType)
        {
        case 3:
            sitOutNextHand.GetComponent<Button>().interactable = !isDisabled;
            break;
        case 2:
            sitOutNextBB.GetComponent<Button>().interactable = !isDisabled;
            break;
        case 11:
            runItTwice.GetComponent<Button>().interactable = !isDisabled;
            break;
        }
    }


    public void setBookButtonAllUnChecked()
    {
        // An observer's toggles are left alone. Run-it-twice is not cleared by this method in
        // either case.
        if(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().isObserved)
        {
            return;
        }
        else
        {
            sitOutNextHand.GetComponent<PreCheckButton>().setButtonChecked(false);
            sitOutNextBB.GetComponent<PreCheckButton>().setButtonChecked(false);
        }
    }

    public void stopTimersAndAnimations()
    {
    }
}
