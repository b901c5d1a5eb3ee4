using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One table entry in the lobby; its data is passed to the players panel when it is opened.
/// </summary>
public class TournamentTableController : MonoBehaviour
{
    public Text tableNumberText; //Table num. for observing the play 
    public Text players; //The amount of player playing this match
    public Text mostChips; //Maximum amount of chip in this match
    public Text leastChips; //Minimum amount of chip in this match
    public RectTransform playersPanel;
    
    //Data sets
    public int tableNumber;
    public List<JSONObject> rankLists;

    public void openTablePanel()
    {
        // The players panel component has to be on the playersPanel object itself.
        var ctrl = playersPanel.GetComponent<TournamentPlayersPanelController>();
        ctrl.bindDataSet(rankLists, tableNumber);
        ctrl.openPanel();
    }
}
