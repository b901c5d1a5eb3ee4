/*
 * Fills one row of the cash-game lobby list from a JSON table description and handles a tap on
 * that row. setDataSet must be called first: it stores the JSON, decides from displayGroup whether
 * the row is a regular cash table or a blitz pool, and sets every text, icon and colour from it.
 * OnClickRow later reads the stored dataSet and cashType to start the table through gameTable or
 * pass the pool to the parent CashGamesController. Start wires the button and paints the row
 * background from the skin colour config in Global.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BodyRowController : MonoBehaviour {

	public Button btnFrame;
	public Text title, limitType, stakes, players, plfl, hr, wait, avgPot;
	public RectTransform waitIcon, bombPotIcon, aofIcon;
    public RectTransform potImgForHoldem, potImgForOmaha, potImgForStud;
    /// <summary>
    /// Only ever "cash" or "blitz". setDataSet overwrites it and OnClickRow branches on it, so a
    /// row clicked before setDataSet is treated as a cash table.
    /// </summary>
    public string cashType = "cash";

    public JSONObject dataSet;

	void Start () {
		btnFrame.onClick.AddListener (() => OnClickRow ());
        UpdateSkinColor();
	}

    /// <summary>
    /// All-in or Fold is shown as no limit. Any other unrecognised value, including an empty one,
    /// falls back to the fixed-limit label.
    /// </summary>
    string getLimitText(string limitType) {
        if(limitType == "No Limit" || limitType == "All-in or Fold Limit") {
            return "NO LIMIT";
        }else if(limitType == "Pot Limit") {
            return "POT LIMIT";
        }else {
            return "FIXED LIMIT";
        }
    }

	/// <summary>
	/// Builds a short tag from the limit and the game. For example, "Pot Limit" with "Omaha" gives
	/// "PLO", and "No Limit" with "5Card Omaha H/L" gives "NL5O H/L".
	/// </summary>
	string getLimitAndGameMinimalText(string limitType, string gameType) {
		string _strLimit = "";
		if (limitType == "No Limit") {
			_strLimit = "NL";
		}else if(limitType == "Pot Limit") {
			_strLimit = "PL";
		}else {
			_strLimit = "FL";
		}
		if (gameType == "Holdem") {
			_strLimit = _strLimit + "H";
		}else if(gameType == "Omaha") {
			_strLimit = _strLimit + "O";
		}else if(gameType == "Omaha H/L") {
			_strLimit = _strLimit + "O H/L";
		}else if(gameType == "5Card Omaha") {
			_strLimit = _strLimit + "5O";
		}else if(gameType == "5Card Omaha H/L") {
			_strLimit = _strLimit + "5O H/L";
		} 

		// Stud games replace the whole tag, so "7Stud H/L" yields "7STUD H/L". An unknown game
		// type leaves only the limit letters, for example "FL".
		if(gameType == "7Stud" || gameType == "7Stud H/L") {
			_strLimit = gameType.ToUpper();
		}
		return _strLimit;
	}
	  
	public void setDataSet(JSONObject _dataSet) {
		dataSet = _dataSet;

        // Any displayGroup in which Format.indexOf finds "Zone" marks the row as blitz. Every
        // other value, including a missing one, marks it as cash.
        if(Format.indexOf(_dataSet["displayGroup"], "Zone") >= 0)
        {
            cashType = "blitz";
        } else
        {
            cashType = "cash";
        }

        limitType.text = getLimitText (Format.ToString (_dataSet ["betLimitType"]));
        // Stakes are written only when both fields exist. Otherwise the label keeps its previous
        // text.
        if(_dataSet.HasField("displayMinStakes") && _dataSet.HasField("displayMaxStakes")) {
            stakes.text = Format.ToString (_dataSet ["displayMinStakes"]) + "/" + Format.ToString (_dataSet ["displayMaxStakes"]);
        }
        // Uses displayTitle when it is present and falls back to the nested title.text otherwise.
        string _title = _dataSet.HasField("displayTitle") ? Format.ToString (_dataSet ["displayTitle"]) : Format.ToString (_dataSet ["title"]["text"]);
        // Blitz titles add the seat count, for example "Alpha -  6Seats NLH". Cash titles carry
        // only the limit and game tag.
        if (cashType == "blitz") {
			title.text = _title + " -  " + Format.ToInt (_dataSet ["seats"]).ToString () + "Seats " + getLimitAndGameMinimalText (Format.ToString (_dataSet ["betLimitType"]), Format.ToString (_dataSet ["gameType"]));
		} else {
			title.text = _title + " -  " + getLimitAndGameMinimalText (Format.ToString (_dataSet ["betLimitType"]), Format.ToString (_dataSet ["gameType"]));
		}

		// Cash rows show occupancy as sitters/seats, for example "5/9", and the flop ratio with a
		// percent sign. The waiting rank defaults to "0" when it is absent.
		if (cashType == "cash") {
			players.text = Format.ToInt (_dataSet ["sitters"]).ToString () + "/" + Format.ToInt (_dataSet ["seats"]).ToString ();
			plfl.text = Format.ToInt (_dataSet ["flopPassRatio"]).ToString () + "%";
			hr.text = Format.ToInt (_dataSet ["handsPerHour"]).ToString () == null ? "" : Format.ToInt (_dataSet ["handsPerHour"]).ToString ();
            wait.text = _dataSet.HasField("displayWaitingRank") ? Format.ToString (_dataSet ["displayWaitingRank"]) : "0";
            avgPot.text = _dataSet.HasField("displayAveragePot") ? Format.ToString (_dataSet ["displayAveragePot"]) : "";
            waitIcon.gameObject.SetActive(true);
		} else {//Blitz
            // Blitz rows show the players field as given, clear the wait text and hide the wait
            // icon.
            players.text = Format.ToString(_dataSet["players"]);
            plfl.text = Format.ToInt(_dataSet["flopPassRatio"]).ToString() + "%";
			hr.text = Format.ToInt (_dataSet ["handsPerHour"]).ToString () == null ? "" : Format.ToInt (_dataSet ["handsPerHour"]).ToString ();
			wait.text = "";
            avgPot.text = _dataSet.HasField("displayAveragePot") ? Format.ToString(_dataSet["displayAveragePot"]) : "";
            waitIcon.gameObject.SetActive(false);
		}

        // This check runs after both branches and sets the final visibility of the wait icon and
        // text. Both are hidden only when displayWaitingRank is exactly "0". Otherwise both are
        // shown, which includes blitz rows whose icon was just hidden.
        if (_dataSet.HasField("displayWaitingRank") && Format.ToString(_dataSet["displayWaitingRank"]) == "0") {
            waitIcon.gameObject.SetActive(false);
            wait.gameObject.SetActive(false);
        }else {
            waitIcon.gameObject.SetActive(true);
            wait.gameObject.SetActive(true);
        }

        // Registered games get the highlight colour and a bold title. All other games get a white
        // title.
        if (_dataSet.HasField("isRegisteredGame") && Format.ToBool(_dataSet["isRegisteredGame"])) {
            title.GetComponent<Text>().color = Format.ParseColor("#0c9730");
            title.fontStyle = FontStyle.Bold;
        }else {
			title.GetComponent<Text>().color = new Color (255f/255f, 255f/255f, 255f/255f);
		}

        // Holdem shows the Holdem pot image, and any of the four Omaha variants shows the Omaha
        // image. Everything else, including stud and unknown types, shows the stud image.
        var gameType = Format.ToString(_dataSet["gameType"]);
        if (gameType == "Holdem")
        {
            potImgForHoldem.gameObject.SetActive(true);
            potImgForOmaha.gameObject.SetActive(false);
            potImgForStud.gameObject.SetActive(false);
        } else if( gameType == "Omaha" || gameType == "Omaha H/L" || gameType == "5Card Omaha" || gameType == "5Card Omaha H/L")
        {
            potImgForHoldem.gameObject.SetActive(false);
            potImgForOmaha.gameObject.SetActive(true);
            potImgForStud.gameObject.SetActive(false);
        } else
        {
            potImgForHoldem.gameObject.SetActive(false);
            potImgForOmaha.gameObject.SetActive(false);
            potImgForStud.gameObject.SetActive(true);
        }
        
        // Reads the stored dataSet field, which holds the same object as _dataSet.
        aofIcon.gameObject.SetActive(Format.ToString(dataSet["betLimitType"]) == "All-in or Fold Limit");
		bombPotIcon.gameObject.SetActive(dataSet.HasField("isBombPot") && Format.ToBool(dataSet["isBombPot"]));
    }

	public JSONObject getDataSet() { 
		return dataSet;
	}

	public string getTitle() {
		return title.text;
	}

	/// <summary>
	/// selectedItem is set before branching, so Global holds this row for both the cash path and
	/// the blitz path.
	/// </summary>
	public void OnClickRow() {
        Global.global.selectedItem = dataSet;
        if (cashType == "cash") {
            gameTable.gtable.gameStart(dataSet,null);
        } else if (cashType == "blitz") { //blitz
            Global.global.selectedItem = dataSet;
            GetComponentInParent<CashGamesController>().OnClickedBlitzGame(dataSet);
		}
    }

	public void UpdateSkinColor()
    {
        // Nothing changes until a colour config has been loaded. A config without cashGameView
        // uses the built-in default, and one with it uses its bodyRowBg.
        if (Global.global.colorConfig == null) return;
        string _color = "#272727";
        if (Global.global.colorConfig.HasField("cashGameView"))
        {
            _color = Format.ToString(Global.global.colorConfig["cashGameView"]["bodyRowBg"]);
        }

        btnFrame.GetComponent<Image>().color = Format.ParseColor32(_color);
    }
}
