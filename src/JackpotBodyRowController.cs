/*
 * Fills one jackpot list row from a JSON data set and hands clicks to the JackpotsController found
 * among the row's parents. setDataSet should run before any click, since OnClickRow forwards the
 * stored dataSet.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JackpotBodyRowController : MonoBehaviour
{
    public Button btnFrame;
    public Text titleGameType;
    public Text titleUpTo;
    public Text buyInDisplayText;
    public JSONObject dataSet;
    public RectTransform cashIcon;
    public RectTransform specialEventIcon;

    // Start is called before the first frame update
    void Start() {
        btnFrame.onClick.AddListener(OnClickRow);
    }

    /// <summary>
    /// "Holdem" is shown as "Hold'em", and other game types appear unchanged.
    /// gameTable.gtable.isSpecialInstance on displayGroup decides between the cash icon with a
    /// "Jackpot" title and the special-event icon with its own title prefix.
    /// </summary>
    public void setDataSet(JSONObject _dataSet) {
        dataSet = _dataSet;

        var gameTypeText = Format.ToString(dataSet["gameType"]) == "Holdem" ? "Hold'em" : Format.ToString(dataSet["gameType"]);
        buyInDisplayText.text  = Format.ToString(dataSet["buyInText"]);
        titleUpTo.text = Format.ToString(Global.global.langDesktopWebsiteView2["jackpot"]["up-to-text"]).ToLower() + " " + Format.ToString(dataSet["prizePoolInText"]);

        if(!gameTable.gtable.isSpecialInstance(dataSet["displayGroup"])) {
            cashIcon.gameObject.SetActive(true);
            specialEventIcon.gameObject.SetActive(false);
            titleGameType.text = "Jackpot " + gameTypeText;
        } else {
            cashIcon.gameObject.SetActive(false);
            specialEventIcon.gameObject.SetActive(true);
            titleGameType.text = "Win $1M JPT " + gameTypeText;
        }
    }

    public void OnClickRow() {
        GetComponentInParent<JackpotsController>().OnClickedJackpotGame(dataSet);
    }
}
