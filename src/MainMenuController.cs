/*
 * Toggles one collapsible filter row on each click. The click flips an expanded flag and swaps
 * which of two icons is visible. It then passes the new state to a filter controller found on this
 * object or a parent. The string field picks both the controller type and which of its sections
 * receives the state, so the same component serves rows of three different controllers.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
    public Button menuPanel;
    public RectTransform openButtonImg;
    public RectTransform closeButtonImg;
    /// <summary>
    /// Must exactly match one of the case labels in OnClickRow. Any other value, including null,
    /// still toggles the icons but notifies no controller.
    /// </summary>
    public string menuType;

    /// <summary>
    /// Starts false, so the first click shows the close icon and reports true.
    /// </summary>
    private bool isExpanded;
    // Start is called before the first frame update
    void Start()
    {
        // Registered once in Start, so the listener then runs on every click; menuPanel must be
        // assigned before Start or this line throws.
        menuPanel.onClick.AddListener(OnClickRow);
    }

    // Update is called once per frame
    void Update()
    {
       
    }

    void OnClickRow()
    {
        // Flipped before the icon swap and the switch, so both reflect the new state.
        isExpanded = !isExpanded;
        if (isExpanded == false)
        {
            openButtonImg.gameObject.SetActive(true);
            closeButtonImg.gameObject.SetActive(false);
        }
        else
        {
            openButtonImg.gameObject.SetActive(false);
            closeButtonImg.gameObject.SetActive(true);
        }

        switch (menuType)
        {
            case "GameType":
                // The parent lookup repeats on every click; if no matching controller is found, it
                // returns null and this call throws.
                GetComponentInParent<TournamentFilterController>().setExpandGameType(isExpanded);
            break;

            case "Format":
                GetComponentInParent<TournamentFilterController>().setExpandFormat(isExpanded);
            break;

            case "Speed":
                GetComponentInParent<TournamentFilterController>().setExpandSpeed(isExpanded);
                break;

            case "State":
                GetComponentInParent<TournamentFilterController>().setExpandState(isExpanded);
                break;

            case "PlayersPerTable":
                GetComponentInParent<TournamentFilterController>().setExpandPlayersPerTable(isExpanded);
                break;

            case "BuyIn":
                GetComponentInParent<TournamentFilterController>().setExpandBuyIn(isExpanded);
                break;

            case "GameTypeSng":
                GetComponentInParent<SngFilterController>().setExpandGameType(isExpanded);
                break;

            case "FormatSng":
                GetComponentInParent<SngFilterController>().setExpandFormat(isExpanded);
                break;

            case "SpeedSng":
                GetComponentInParent<SngFilterController>().setExpandSpeed(isExpanded);
                break;

            case "StateSng":
                GetComponentInParent<SngFilterController>().setExpandState(isExpanded);
                break;

            case "PlayersPerTableSng":
                GetComponentInParent<SngFilterController>().setExpandPlayersPerTable(isExpanded);
                break;

            case "BuyInSng":
                GetComponentInParent<SngFilterController>().setExpandBuyIn(isExpanded);
                break;

            // These cases report to the third controller type.
            case "MaxPlayers":
                GetComponentInParent<CashFilterController>().setExpandMaxPlayers(isExpanded);
                break;

            case "BuyInType":
                GetComponentInParent<CashFilterController>().setExpandBuyInType(isExpanded);
                break;

            case "Stakes":
                GetComponentInParent<CashFilterController>().setExpandStakes(isExpanded);
                break;

            case "HideTables":
                GetComponentInParent<CashFilterController>().setExpandHideTables(isExpanded);
                break;

            case "SeatedPlayers":
                GetComponentInParent<CashFilterController>().setExpandSeatedPlayers(isExpanded);
                break;
        }
    }
  
}
