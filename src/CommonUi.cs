/*
 * Keeps the common UI of the channel the game is currently showing visible. Other channels hide
 * theirs, but only while "GameScene" is the active scene. The check compares the channel with
 * Kpoker.kpoker.gameChannel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class CommonUi : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onChannel(int channel)
    {
        if (SceneManager.GetActiveScene().name == "GameScene" )
        {
            if(channel == Kpoker.kpoker.gameChannel )
            {
                this.gameObject.SetActive(true);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
    }

    public void checkCommonUiForActiveChannel()
    {
        // The parent gameModel must hold a non-negative channel with a view in gView. Only views
        // of channels other than the current game channel have their common UI panel hidden.
        if (SceneManager.GetActiveScene().name == "GameScene" && GetComponentInParent<gameModel>().channel >= 0 &&
            Kpoker.kpoker.gView[GetComponentInParent<gameModel>().channel] != null &&
            GetComponentInParent<gameModel>().channel != Kpoker.kpoker.gameChannel)
        {
            Kpoker.kpoker.gView[GetComponentInParent<gameModel>().channel].GetComponent<GameView>().commonUiRootPanel.gameObject.SetActive(false);
        }
    }

}
