/*
 * Controls one tournament qualifier row: it localizes its captions on Start and, on a click,
 * selects the tournament in the lobby unless the row is filtered out.
 */
using UnityEngine;
using UnityEngine.UI;


public class TournamentQualifierController : MonoBehaviour {
	public Text title;
	public Text sitters;
	public Text dateAndTimeLabel;
	public Text dateAndTime;
	public Text limitLabel;
	public Text limit;
	public Text buyinLabel;
	public Text buyin;
	public Text stateLabel;
	public Text state;
	public JSONObject dataSet;

	void Start() {
		SetLocalizableString();
	}

	public void SetLocalizableString() {
		JSONObject common = Global.global.langDesktopWebsiteView2["global-common"];
		JSONObject tournament = Global.global.langDesktopWebsiteView2["tournament"];
		JSONObject jackpots = Global.global.langDesktopWebsiteView2["jackpots"];

		dateAndTimeLabel.text = Format.ToString(tournament["DateAndTime"]) + ":";
		limitLabel.text = Format.ToString(common["Limit"]) + ":";
		buyinLabel.text = Format.ToString(jackpots["buyin-condition-title"]) + ":";
		stateLabel.text = Format.ToString(common["State"]) + ":";
	}

	/// <summary>
	/// Ignores clicks with no data or on Zone groups; when isNextPahseAccount is false it also
	/// ignores the All-in or Fold limit and both 7Stud types. Otherwise it stores the game number
	/// and play type in Global before asking the parent LobbyController to open the big lobby.
	/// </summary>
	public void OnClickRow() {
		if (dataSet == null || (dataSet.HasField("displayGroup") && Format.indexOf(dataSet["displayGroup"],"Zone") >= 0)) {
			return;
		}
		
		if (!Global.global.isNextPahseAccount() && Format.ToString(dataSet["betLimitType"]) == "All-in or Fold Limit") {
			return;
		}
		
		if (!Global.global.isNextPahseAccount()) {
			if (Format.ToString(dataSet["gameType"]) == "7Stud" || Format.ToString(dataSet["gameType"]) == "7Stud H/L") {
				return;
			}
		}
		
		Global.global.selectedBigLobbyGameNumber = Format.ToInt(dataSet["gameNumber"]);
		Global.global.selectedBigLobbyTournamentType =  Format.ToString(dataSet["playType"]);
		GetComponentInParent<LobbyController>().OnClickBigLobby();
	}
}
