/*
 * Shows one registered tournament as a clickable row. setDataSet fills the title and a state
 * label, and a click stores the game's number and play type in Global and opens the big lobby
 * through the parent LobbyController.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MyTournamentsRow : MonoBehaviour
{
    public RectTransform tournamentName;
    public RectTransform state;

    public Button btnFrame;
    private JSONObject dataSet;
    // Start is called before the first frame update
    void Start()
    {
        btnFrame.onClick.AddListener(OnClickRow);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void OnClickRow()
    {
        // Lottery, pooled and blitz-satellite rows are display-only: the click returns before
        // touching Global.
        if (gameTable.gtable.isLotteryInstance(dataSet["displayGroup"])
            || gameTable.gtable.isPooledInstance(dataSet["displayGroup"]))
        {
            return;
        }
        if (dataSet.HasField("isBlitzSatellite"))
        {
            return;
        }
        // Selection state goes into Global first, then the parent LobbyController is asked to open
        // the big lobby, and the loading spinner is stopped last.
        Global.global.selectedBigLobbyGameNumber = Format.ToInt(dataSet["gameNumber"]);
        Global.global.selectedBigLobbyTournamentType = Format.ToString(dataSet["playType"]);
        Global.global.selectedPlayView = LobbyMenu.MyTournaments;
        GetComponentInParent<LobbyController>().OnClickBigLobby();
        CommonUiLoading.loading.spinOff();
    }

    public void setDataSet(JSONObject dataSet)
    {
        this.dataSet = dataSet;
        tournamentName.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(dataSet["title"]["text"]), true);

        // Announced shows Registering and Running shows Running, each in its own color; blitz
        // satellites and any other state get an empty label.
        if (!dataSet.HasField("isBlitzSatellite") && Format.ToString(dataSet["gameState"]) == "Announced")
        {
            state.GetComponent<TextMeshProUGUI>().SetText("Registering", true);
            state.GetComponent<TextMeshProUGUI>().color = (Color32)Format.ParseColor32("#39be00");
        }
        else if (!dataSet.HasField("isBlitzSatellite") && Format.ToString(dataSet["gameState"]) == "Running")
        {
            state.GetComponent<TextMeshProUGUI>().SetText("Running", true);
            state.GetComponent<TextMeshProUGUI>().color = (Color32)Format.ParseColor32("#4350ff");
        }
        else
        {
            state.GetComponent<TextMeshProUGUI>().SetText("", true);
        }
    }
}
