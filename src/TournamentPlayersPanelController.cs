/*
 * Shows a modal list of the players at one tournament table, with one prefab row per rank entry
 * showing display name and chip amount. A caller passes the entries and table number through
 * bindDataSet and then calls openPanel, which turns on the dim and panel, rebuilds the rows and
 * writes the title. closePanel removes the rows and hides both. The observe button passes the
 * stored table number to the LobbyperController found among the parents.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TournamentPlayersPanelController : MonoBehaviour
{
    //Common objects
    public RectTransform innerDim;
    public RectTransform playersBodyContainer;
    public RectTransform playersPanel;
    public RectTransform closeBtn;
    public RectTransform observeTableBtn;
    public Text tableNumberText;

    //Prefabs
    public RectTransform playerPrefab;

    //etc
    private int tableNumber;
    /// <summary>
    /// Stays null until bindDataSet runs; setPlayers loops over it without a check, so openPanel
    /// needs a bind first or the foreach throws.
    /// </summary>
    private List<JSONObject> rankLists = null;
    public Text playerListTitle;
    public Text playersLabel;
    public Text chipsLabel;
    public Text observeTableText;

    public void bindDataSet(List<JSONObject> _rankLists, int _tableNumber)
    {
        rankLists = _rankLists;
        tableNumber = _tableNumber;
    }

    public void openPanel()
    {
        innerDim.gameObject.SetActive(true);
        playersPanel.gameObject.SetActive(true);
        setPlayers();
        setTableTitle();
    }

    public void closePanel()
    {
        destroyAllChildren(playersBodyContainer);
        innerDim.gameObject.SetActive(false);
        playersPanel.gameObject.SetActive(false);
    }

    public void OnClickObserveTable()
    {
        // Uses the table number from the last bindDataSet; GetComponentInParent checks this object
        // first, then its ancestors.
        GetComponentInParent<LobbyperController>().OnClickTable(tableNumber);
    }

    /// <summary>
    /// Destoryies all children.
    /// </summary>
    /// <param name="parent">Parent.</param>
    private void destroyAllChildren(Transform parent)
    {
        // GetComponentsInChildren returns the parent's own Transform first, then every active
        // descendant at any depth, so starting at 1 keeps the container while grandchildren go
        // with their parents.
        Transform[] children = parent.GetComponentsInChildren<Transform>();
        if (children != null)
        {
            for (int i = 1; i < children.Length; i++)
            {
                if (children[i] != this.transform)
                {
                    Destroy(children[i].gameObject);
                }
            }
        }
    }

    private void setTableTitle()
    {
        string players = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Players"]);
        // The English prefix is uppercased together with the localized word, giving for example
        // LIST OF PLAYERS; a tableNumber of 3 then reads - TABLE 3.
        playerListTitle.text = ("List of " + players).ToUpper();
        tableNumberText.text = String.Format("- TABLE {0}", tableNumber);
    }

    private void setPlayers()
    {
        // Clearing first stops a reopened panel from showing the previous list; Destroy takes
        // effect at the end of the frame, after the new rows exist.
        destroyAllChildren(playersBodyContainer);
        foreach (var data in rankLists)
        {
            RectTransform player = Instantiate(playerPrefab) as RectTransform;
            player.transform.SetParent(playersBodyContainer); //Setting player's parent
            player.localScale = new Vector3(playersBodyContainer.localScale.x, playersBodyContainer.localScale.y, playersBodyContainer.localScale.z);
            player.GetComponent<TournamentPlayersController>().playerName.text = Format.ToString(data["displayName"]);
            player.GetComponent<TournamentPlayersController>().chipAmount.text = Format.ToString(data["displayChip"]);
        }
    }

    public void UpdateSkinColor()
    {
        if (Global.global.colorConfig == null)
        {
            return;
        }

        // Fallback colours, used only when colorConfig lacks a playersList section; when that
        // section exists, all three keys are read from it.
        string bgColorText = "#102544";
        string btnCloseText = "#ffffff";
        // This local shadows the observeTableText Text field, which is why SetLocalizableString
        // reaches the field through this.
        string observeTableText = "#525252";

        if (Global.global.colorConfig.HasField("playersList"))
        {
            bgColorText = Format.ToString(Global.global.colorConfig["playersList"]["bg"]);
            btnCloseText = Format.ToString(Global.global.colorConfig["playersList"]["btnClose"]);
            observeTableText = Format.ToString(Global.global.colorConfig["playersList"]["observeTable"]);
        }
        playersPanel.GetComponent<Image>().color = Format.ParseColor32(bgColorText);
        closeBtn.GetComponent<Image>().color = Format.ParseColor32(btnCloseText);
        observeTableBtn.GetComponent<Image>().color = Format.ParseColor32(observeTableText);
    }

    public void SetLocalizableString()
    {
        JSONObject tlist = Global.global.langDesktopWebsiteView2["global-common"]; 
        string player = Format.ToString(tlist["Player"]);
        string chips = Format.ToString(tlist["Chips"]);
        string observeTabletext = Format.ToString(tlist["ObserveTable"]);
        playersLabel.text = player;
        chipsLabel.text = chips;
        this.observeTableText.text = observeTabletext.ToUpper();
    }
}
