/*
 * Lets a player tag another seated player with a note picked from a toggle group.
 * openPlayerNotePopUP stores the seat, shows the panel and places it next to that seat for the
 * current table size. playerNoteColor then sends the selected toggle's name as the note, or a
 * removal when nothing is selected, updates the seat's shown note, and closes the panel shortly
 * after.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.UI;

#region Using Custom
using ElRaccoone.Promises;
#endregion
public class CommonUiPlayerNote : MonoBehaviour
{
    public static CommonUiPlayerNote playerNote;

    public ToggleGroup ToggleGroup;
    public Toggle Down;
    public Toggle Brown;
    public Toggle Exclamation;
    public Toggle Basic;
    public Toggle Up;
    public Toggle Darkgreen;
    public Toggle Dot;
    public Toggle Darkblue;
    public Toggle X;
    public Toggle Question;
    /// <summary>
    /// While false, the next playerNoteColor call sends nothing and only sets it to true.
    /// </summary>
    public bool isNoteChanged;

    public RectTransform playerNotePanel;

    public bool playerNotePopUp = false;
    /// <summary>
    /// Seat stored by openPlayerNotePopUP and read by playerNoteColor; -1 until a popup has been
    /// opened.
    /// </summary>
    public int playerNum = -1;

    private void Awake()
    {
        playerNote = this;
    }

    void Start()
    {
        ToggleGroup = ToggleGroup.GetComponent<ToggleGroup>();
    }

    public void openPlayerNotePopUP(int playerNum, int positionNum)
    {

        playerNotePanel.gameObject.SetActive(true);
        this.playerNum = playerNum;
        playerNotePopUp = true;

        // Placement depends on the active game channel's seat count and the seat's position index.
        playerNotePanel.transform.localPosition = inc_position.getPlayerNotePosition(Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<gameModel>().maxSeat, positionNum);
    }

    public void playerNoteColor(int playerNum)
    {
        if (SceneManager.GetActiveScene().name != "GameScene") return;
        // Uses the seat stored when the popup opened, not the method's argument.
        string externalId = Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getPlayerExternalId(this.playerNum);
        string nickname = Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<GameView>().playerView.GetComponent<PlayView>().getPlayerNickname(this.playerNum);

        if (isNoteChanged == true)
        {
            if (ToggleGroup.AnyTogglesOn() == true)
            {
                // The toggle's GameObject name is the note value sent to the server and to the
                // view.
                Toggle firstSelection = ToggleGroup.ActiveToggles().FirstOrDefault();

                GamesApiPlayerNote.gamesApiPlayerNote.sendMessage_AddPlayerNote(Kpoker.kpoker.gameChannel, externalId, "", firstSelection.name);

                Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setNoteInfo(nickname, "", firstSelection.name, true);
            }
            else
            {
                GamesApiPlayerNote.gamesApiPlayerNote.sendMessage_RemovePlayerNote(Kpoker.kpoker.gameChannel, externalId);

                Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<GameView>().playerView.GetComponent<PlayView>().setNoteInfo(nickname, "", "Remove", false);
            }

            // Closing is delayed by 0.1 seconds through a by-name Invoke, so renaming
            // closePlayerNotePopup would silently break it.
            Invoke("closePlayerNotePopup", 0.1f);
        }
        isNoteChanged = true;
    }

    public void closePlayerNotePopup()
    {
        playerNotePanel.gameObject.SetActive(false);
        playerNotePopUp = false;
    }
}
