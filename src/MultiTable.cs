/*
 * Drives one button of the multi-table bar, bound by channel to one slot of Kpoker.gView. The
 * button shows the table's state through colors: one set when no table is open on the channel,
 * another when it is the focused table, another when it is open but not focused. A blinking
 * overlay alternates two shades when it is the player's turn on a table not in view. A click asks
 * CtrUI to switch to the channel. turnInfo holds the status and seconds that MultiTableBarView
 * writes and compares when it picks a table to move to.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class MultiTable : MonoBehaviour
{
    /*
	MultiTable
	*/
    public int channel;
    public RectTransform table;
    public RectTransform blink;
    public Button btnFrame;
    /// <summary>
    /// Holds "status" and "sec" fields; a sec of -1 means no time is known.
    /// </summary>
    public JSONObject turnInfo = new JSONObject();
    public Transform tableNumber;
    private bool blinkFlag = false;

    void Start()
    {
        // Both fields are added at start, so lookups in MultiTableBarView.updateGameStatus find
        // them before any status has arrived.
        turnInfo.AddField("status", "");
        turnInfo.AddField("sec", -1);
        btnFrame.onClick.AddListener(OnClickTable);
    }

    public void OnClickTable()
    {
        // These guards match those in MultiTableBarView.moveChannel: no table, already focused, or
        // a move in progress.
        if (Kpoker.kpoker.gView[channel] == null)
        {
            return;
        }

        if (channel == Kpoker.kpoker.gameChannel)
        {
            return;
        }

        if(Kpoker.kpoker.isChannelChanging == true)
        {
            return;
        }

        CtrUI.ctrUI.changeChannel(channel);
        // Marks the switch as manual so the bar's automatic move waits until a turn has 4 seconds
        // or less left.
        Kpoker.kpoker.multiTableBarView.GetComponent<MultiTableBarView>().activeTableToNull();
        myturnAnimStop();
        setTableColor(true);
    }

    public void setCurrentSeat()
    {
        if(Kpoker.kpoker.gView[channel] == null)
        {
            return;
        }

        int currentSeat = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currentSeat;
        int mySeat = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mySeat;

        // The button blinks only when it is the player's turn (mySeat >= 0 means seated) on a
        // table other than the focused one; in every other case the blink is stopped.
        if (currentSeat == mySeat && Kpoker.kpoker.gameChannel != channel && mySeat >= 0)
        {
            myturnAnimStop();
            // Stopping first restarts the blink from a clean state instead of stacking a second
            // repeating call.
            myturnAnimPlay();
        }
        else
        {
            myturnAnimStop();
        }
    }

    void myturnAnimPlay()
    {
        //중복실행 방지 혹시 모르니깐
        CancelInvoke("runMyTurnAnim");
        blink.gameObject.SetActive(true);
        // Runs now and then every 0.5 s, so each shade is held for half a second and a full blink
        // takes one second.
        InvokeRepeating("runMyTurnAnim", 0f, 0.5f);
    }

    void runMyTurnAnim()
    {
        if (blinkFlag)
        {
            table.GetComponent<Image>().color = Format.ParseColor32("#962700");  //RGB   150 39 0 Alpha 255
        }
        else
        {
            table.GetComponent<Image>().color = Format.ParseColor32("#b42f00");  //RGB   180 47 0 Alpha 255
        }
        blinkFlag = !blinkFlag;
    }

    void myturnAnimStop()
    {
        CancelInvoke("runMyTurnAnim");
        blink.gameObject.SetActive(false);
    }

    /// <summary>
    /// Three cases: no table on the channel, this channel is the focused one (isTurn true), or the
    /// table is open but not focused. Callers pass isTurn as "this index equals the channel to
    /// highlight".
    /// </summary>
    public void setTableColor(bool isTurn)
    {
        if (Kpoker.kpoker.gView[channel] == null)
        {
            //not in game
            CancelInvoke("runMyTurnAnim");
            GetComponent<Image>().color = Format.ParseColor32("#1f1f1f");
            // The parsed color is applied first and then rebuilt with the same RGB and an alpha of
            // 0.6, which dims the whole button.
            GetComponent<Image>().color = new Color(GetComponent<Image>().color.r, GetComponent<Image>().color.g, GetComponent<Image>().color.b, 0.6f);
            table.GetComponent<Image>().color = Format.ParseColor32("#1f1f1f");
            tableNumber.GetComponent<TextMeshProUGUI>().color = Format.ParseColor32("#575757");
        }
        else
        {
            // Only the no-table and focused cases cancel the blink invocation; in the
            // open-but-unfocused case any running blink keeps alternating the inner table color.
            if (isTurn)
            {
                CancelInvoke("runMyTurnAnim");
                GetComponent<Image>().color = Format.ParseColor32("#0d402c");
                GetComponent<Image>().color = new Color(GetComponent<Image>().color.r, GetComponent<Image>().color.g, GetComponent<Image>().color.b, 1.0f);
                table.GetComponent<Image>().color = Format.ParseColor32("#0d402c");
                tableNumber.GetComponent<TextMeshProUGUI>().color = Format.ParseColor32("#ffffff");
            }
            else
            {
                GetComponent<Image>().color = Format.ParseColor32("#353535");
                GetComponent<Image>().color = new Color(GetComponent<Image>().color.r, GetComponent<Image>().color.g, GetComponent<Image>().color.b, 1.0f);
                table.GetComponent<Image>().color = Format.ParseColor32("#353535");
                tableNumber.GetComponent<TextMeshProUGUI>().color = Format.ParseColor32("#ffffff");
            }
        }
    }
}
