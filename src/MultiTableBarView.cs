/*
 * Owns the four bar buttons and decides when to move the view automatically to the table whose
 * turn runs out soonest. updateGameStatus records each table's turn status and seconds in the
 * MultiTable's turnInfo. When no table is active, or the active one has just turned off, it picks
 * the "TurnOn" table with the smallest seconds and moves there through CtrUI. A manual click or
 * swipe sets isManualTouch, which holds the automatic move back until the chosen turn has 4
 * seconds or less left. The color methods only repaint buttons; camera moves go through Kpoker.
 */
using UnityEngine;

public class MultiTableBarView : MonoBehaviour
{
    /// <summary>
    /// initTable and the selection loop in updateGameStatus index 0 to 3 directly, so all four
    /// slots must be assigned in the scene.
    /// </summary>
    public Transform[] table = new Transform[4];
    /// <summary>
    /// Channel the view was last moved to automatically; -1 when none is being followed.
    /// </summary>
    public int activeTable = -1;
    /// <summary>
    /// Cleared after an automatic move, and also when the focused table's turn turns off.
    /// </summary>
    public bool isManualTouch = false;

    void Start()
    {
        initTable();
    }

    void Update()
    {
    }

    void initTable()
    {
        for (int i = 0; i < 4; i++)
        {
            // Reset to the same empty state as MultiTable.Start, so neither "TurnOn" nor "TurnOff"
            // matches until a status arrives.
            table[i].GetComponent<MultiTable>().
                turnInfo.SetField("status", "");
            table[i].GetComponent<MultiTable>().
                turnInfo.SetField("sec", -1);
        }
    }

    public void activeTableToNull()
    {
        //call activeTableToNull
        //table click, close button click
        isManualTouch = true;
        activeTable = -1;
    }

    /// <summary>
    /// Performs the actual switch when updateGameStatus picks a table; requests to the focused
    /// channel, during a move or to an empty slot are ignored.
    /// </summary>
    public void moveChannel(int channel, int minSec = 0)
    {
        if (channel == Kpoker.kpoker.gameChannel)
        {
            return;
        }

        if (Kpoker.kpoker.isChannelChanging == true)
        {
            return;
        }

        if (Kpoker.kpoker.gView[channel] == null)
        {
            return;
        }

        CtrUI.ctrUI.changeChannel(channel);
        setTableColor(channel);
    }

    /// <summary>
    /// Only repaints; Kpoker.changeChannel calls this before starting the camera move.
    /// </summary>
    public void changeChannel(int channel)
    {
        setTableColor(channel);
    }

    public void setTableColor(int channel)
    {
        for (int i = 0; i < table.Length; i++)
        {
            // Exactly one button, the one whose index equals channel, gets the focused colors;
            // passing -1 paints none of them as focused.
            table[i].GetComponent<MultiTable>().setTableColor(i == channel);
        }
    }

    public void setTableColorForRemovedTable(int channel)
    {
        table[channel].GetComponent<MultiTable>().setTableColor(false);
    }

    public void myTurnAnimationStop(int channel)
    {
        setTableColor(channel);
    }

    public void updateGameStatus(int channel, string status, int sec = -1) //t -1 sec 안보냄 >= 0 sec 보냄.
    {
        if (channel < 0)
        {
            return;
        }

        if (table[channel] == null)
        {
            return;
        }

        if (Kpoker.kpoker.gView[channel] == null)
        {
            return;
        }

        table[channel].GetComponent<MultiTable>().turnInfo.SetField("status", status);
        if (sec >= 0)
        {
            table[channel].GetComponent<MultiTable>().turnInfo.SetField("sec", sec);
        }

        // A table that turns off loses its seconds so the selection loop below cannot pick it.
        if (Format.ToString(table[channel].GetComponent<MultiTable>().turnInfo["status"]) == "TurnOff")
        {
            table[channel].GetComponent<MultiTable>().turnInfo.SetField("sec", -1);
            if (Kpoker.kpoker.gameChannel == channel)
            {
                isManualTouch = false;
            }
        }

        //자동이동해야할 경우 체크
        if (activeTable < 0 || (activeTable == channel && Format.ToString(table[channel].GetComponent<MultiTable>().turnInfo["status"]) == "TurnOff"))
        {   //처음일때, 끝날때
            int minSec = 9999;
            int newActiveTable = -1;
            // Example: channel 1 is TurnOn with 12 s and channel 3 is TurnOn with 3 s, so channel
            // 3 is chosen. On equal seconds the lower index wins because the comparison is strict;
            // seconds of 9999 or more are never chosen.
            for (int i = 0; i < 4; i++)
            {
                if (Format.ToString(table[i].GetComponent<MultiTable>().turnInfo["status"]) == "TurnOn" &&
                    minSec > Format.ToInt(table[i].GetComponent<MultiTable>().turnInfo["sec"]))
                {
                    minSec = Format.ToInt(table[i].GetComponent<MultiTable>().turnInfo["sec"]);
                    newActiveTable = i;
                }
            }

            if (newActiveTable >= 0 && Kpoker.kpoker.isChannelChanging == false)
            {
                // 마지막 시간이 5초 초과이고 수동클릭이면 멘트 종료 후 이동하도록
                if (isManualTouch == false || (isManualTouch == true && minSec <= 4))
                {
                    moveChannel(newActiveTable, minSec);
                    // activeTable is recorded even if moveChannel returned early, for instance
                    // when the chosen table is already focused.
                    activeTable = newActiveTable;
                    isManualTouch = false;
                }
            }
            else
            {
                activeTable = -1;
            }
        }

        // A followed table whose status is now "TurnOff" is dropped, so the next status update
        // runs the selection again.
        if (activeTable >= 0 && Format.ToString(table[activeTable].GetComponent<MultiTable>().turnInfo["status"]) == "TurnOff")
        {   //만약 끝났다면 activeTable를 null로
            activeTable = -1;
        }

    }

    public void clearTable(int channel)
    {
        if (table[channel] == null)
        {
            return;
        }

        // "TurnOff" is sent first so the automatic move logic releases this table, and then the
        // status is blanked so the table counts as neither on nor off.
        updateGameStatus(channel, "TurnOff", -1);
        table[channel].GetComponent<MultiTable>().turnInfo.SetField("status", "");
        table[channel].GetComponent<MultiTable>().turnInfo.SetField("sec", -1);
    }

    public void setCurrentSeat(int channel)
    {
        if (Kpoker.kpoker.gView[channel] == null)
        {
            return;
        }

        if (table[channel] == null)
        {
            return;
        }

        table[channel].GetComponent<MultiTable>().setCurrentSeat();
    }

    public void relocateMultiTableBtnOnIPhone()
    {
        int idx = 0;

        foreach (var _table in table)
        {
            // Example: buttons 0 and 1 move 155 left and buttons 2 and 3 move 155 right; the
            // middle two move another 20 outward (1 by -175 and 2 by +175 in total). The shifts
            // are added to the current positions, so each call widens the bar again.
            int offsetLocalPosX = idx < 2 ? -155 : 155;
            int offsetX = idx < 2 ? -20 : 20;
            _table.localPosition = new Vector3(_table.localPosition.x + offsetLocalPosX, _table.localPosition.y, _table.localPosition.z);

            if (idx == 1 || idx == 2)
            {
                _table.localPosition = new Vector3(_table.localPosition.x + offsetX, _table.localPosition.y, _table.localPosition.z);
            }

            idx++;
        }
    }
}
