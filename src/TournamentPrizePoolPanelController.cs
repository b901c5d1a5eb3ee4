/*
 * Drives a modal prize-pool panel: bindDataSets stores the tournament data and flags, openPanel
 * fills the caption labels and prize rows and starts a slide-in, and closePanel clears the rows
 * and either hides everything at once or starts a slide-out. Update runs the animation each frame
 * while isMoving is set, moving prizePoolPanel and fading the dim overlay, whose colour is passed
 * on to the HeaderController. bindDataSets must come before openPanel, because the table reads
 * prizeOrderDataSet and gameDataSet. The positions captured in Start and the label count
 * remembered between opens decide where each slide starts and ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using BestHTTP;
using TMPro;

public class TournamentPrizePoolPanelController : MonoBehaviour {
	/// <summary>
	/// Set in Start to the latest instance, so other code can reach the panel without a reference;
	/// it stays null until Start has run.
	/// </summary>
	public static TournamentPrizePoolPanelController ctrl;

	public RectTransform dim;
	public RectTransform header;
	public RectTransform prizePoolPanel;
	public RectTransform closeBtn;
	public RectTransform paidBox;
	public Text firstPrizePoolLabel;
	public Text secondPrizePoolLabel;
	public Text thirdPrizePoolLabel;
	public Text fourthPrizePoolLabel;
	public TextMeshProUGUI paidBoxText;
	public RectTransform prizePoolTableContainer;
	public RectTransform prizePoolDataPrefab;
	public RectTransform chipLeaderFlightPoolTransform;
	public RectTransform multiDay1RankAndPrize;
	public RectTransform normalContainer;
	public RectTransform multidayContainer;
	public Text multiDay1RankText;
	public Text multiDay1PrizeText;


	private bool isDimFading = true;
	private bool isMoving = true;
	private bool isOpened = true;
	private JSONObject gameDataSet = new JSONObject();
	private JSONObject gameDetailSet = new JSONObject();
	/// <summary>
	/// openedPosition mirrors the starting y across zero; the original copies let Update restore
	/// both after closePanel overwrites closedPosition with the hiding y.
	/// </summary>
	private Vector2 openedPosition;
	private Vector2 originalOpenedPosition;
	private Vector2 closedPosition;
	private Vector2 originalClosedPosition;
	/// <summary>
	/// Captured once, on the first relayout in prizePoolTitleSetter, and used as the full-size base
	/// for every later resize.
	/// </summary>
	private Rect originalRect;
	private float originalYPos;
	private bool isPanelOpenedFirst = true;
	/// <summary>
	/// World y used as the off-screen start of each relayout slide-in and the end of each
	/// slide-out.
	/// </summary>
	private int panelHidingYPos = -700;

	private List<JSONObject> prizeOrderDataSet;
	private bool isMultiday;
	private bool isFlightPrize;
	private bool isSavingPrize;
	private bool isCashBack;
	private bool isLiveEvent;
	private bool isTimeBased;
	private string chipLeaderFlightPool;
	private string multiDay1Rank;
	private string multiDay1Prize;
	/// <summary>
	/// Number of caption labels shown last time; a change triggers the resize and slide-in in
	/// prizePoolTitleSetter. Starts at 0.
	/// </summary>
	private byte textLineCount;
	/// <summary>
	/// Target of the opening slide; set only when the label count changes, so an unchanged count
	/// reuses the previous goal.
	/// </summary>
	private Vector2 yPosGoal;

	/// <summary>
	/// Records the panel's scene position as the closed spot and the y-mirrored point as the open
	/// spot, e.g. a starting y of 300 gives an open y of -300.
	/// </summary>
	void Start ()
	{
		ctrl = this;
		closedPosition = prizePoolPanel.transform.position;
		openedPosition = new Vector2(prizePoolPanel.transform.position.x, prizePoolPanel.transform.position.y * -1.0f);
		originalClosedPosition = closedPosition;
		originalOpenedPosition = openedPosition;

		UpdateSkinColor();
	}

	void Update ()
	{
		if (isMoving) {
			// Per-frame step in world units, scaled to equal 220 per frame at 60 frames per
			// second; a deltaTime of 1/30 gives 440.
			float moveSpeed = 220f * Time.deltaTime  * 60;

			if (isOpened) {
				Color dimColor = dim.GetComponent<Image>().color;

				if (isDimFading) {
					// Alpha climbs 2.8 per second and is clamped to 0.35; fading stops only on the
					// frame after the clamp has landed exactly on 0.35.
					if (dimColor.a == 0.35f) {
						isDimFading = false;
					}

					if (dimColor.a > 0.35f) {
						dimColor.a = 0.35f;
					} else {
						dimColor.a += 2.8f * Time.deltaTime;
					}
				}

				// The slide targets yPosGoal set by prizePoolTitleSetter; the stop test below
				// compares with openedPosition and then snaps the panel and alpha to their final
				// values.
				prizePoolPanel.transform.position = Vector2.MoveTowards(prizePoolPanel.transform.position, yPosGoal, moveSpeed);

				if (Vector2.Distance (prizePoolPanel.transform.position, openedPosition) < 0.001f) {
					isMoving = false;
					prizePoolPanel.transform.position = openedPosition;
					dimColor.a = 0.35f;
				}

				dim.GetComponent<Image>().color = dimColor;

				// The header has its own dim, so it gets the same colour every frame to stay in
				// step with the overlay.
				header.GetComponent<HeaderController>().applyDimColor(dimColor);
			} else {
				if (isDimFading) {
					Color dimColor = dim.GetComponent<Image>().color;
					// Alpha drops 2.4 per second; the check runs before the subtraction, so the
					// last applied value can dip just below zero before fading stops.
					if (dimColor.a <= 0.0f) {
						isDimFading = false;
					}

					dimColor.a -= 2.4f * Time.deltaTime;

					dim.GetComponent<Image>().color = dimColor;

					header.GetComponent<HeaderController>().applyDimColor(dimColor);
				}
				prizePoolPanel.transform.position = Vector2.MoveTowards(prizePoolPanel.transform.position, closedPosition, moveSpeed);

				// On arrival the panel is deactivated and both positions are restored, since
				// closePanel replaced closedPosition with the hiding y.
				if (Vector2.Distance (prizePoolPanel.transform.position, closedPosition) < 0.001f) {
					isMoving = false;
					prizePoolPanel.transform.position = closedPosition;
					prizePoolPanel.gameObject.SetActive(false);
					closedPosition = originalClosedPosition;
					openedPosition = originalOpenedPosition;
				}
			}
		}
	}

	/// <summary>
	/// Clears old state through initDatas, then stores every argument; isMultiday is derived here
	/// and is true when displayGroup contains "MultiDay". The list is kept by reference, so the
	/// sort in setPrizePoolTable reorders the caller's list.
	/// </summary>
	public void bindDataSets(JSONObject _gameDataSet, JSONObject _gameDetailSet, List<JSONObject> _prizeOrderDataSet, bool _isFlightPrize, bool _isCashBack, bool _isLiveEvent, bool _isTimeBased, string _chipLeaderFlightPool, string _multiDay1Rank, string _multiDay1Prize, bool _isSavingPrize) {
		initDatas();
		gameDataSet = _gameDataSet;
		gameDetailSet = _gameDetailSet;
		prizeOrderDataSet = _prizeOrderDataSet;
		isFlightPrize = _isFlightPrize;
		isSavingPrize = _isSavingPrize;
		isCashBack = _isCashBack;
		isLiveEvent = _isLiveEvent;
		isTimeBased = _isTimeBased;
		chipLeaderFlightPool = _chipLeaderFlightPool;
		multiDay1Rank = _multiDay1Rank;
		multiDay1Prize = _multiDay1Prize;
		if (Format.indexOf(gameDataSet["displayGroup"],"MultiDay") >= 0) {
			isMultiday = true;
		}
	}

	/// <summary>
	/// The panel is activated before setPrizePoolTable, whose relayout may move it to the hiding y
	/// and restart the slide.
	/// </summary>
	public void openPanel() {
		isDimFading = true;
		isMoving = true;
		isOpened = true;

		dim.gameObject.SetActive(true);
		prizePoolPanel.gameObject.SetActive(true);

		header.GetComponent<HeaderController>().activateDim();

		setPrizePoolTable();
	}

	/// <summary>
	/// Rows are destroyed first so the next open builds a fresh table. closedPosition is moved to
	/// panelHidingYPos, so both paths end off-screen; immediateClose zeroes alpha and places the
	/// panel at once, otherwise Update performs the fade and slide.
	/// </summary>
	public void closePanel(bool immediateClose) {
		destoryAllChildren(normalContainer);

		dim.gameObject.SetActive(false);
		closedPosition = new Vector2(prizePoolPanel.transform.position.x, panelHidingYPos);
		multidayContainer.gameObject.SetActive(false);

		if (immediateClose) {
			Color temp = dim.GetComponent<Image>().color;
			dim.GetComponent<Image>().color = new Color(temp.r, temp.g, temp.b, 0.0f);

			isMoving = false;
			prizePoolPanel.transform.position = closedPosition;
			prizePoolPanel.gameObject.SetActive(false);

			header.GetComponent<HeaderController>().deactivateDim(true);
		} else {
			isDimFading = true;
			isMoving = true;
			isOpened = false;

			header.GetComponent<HeaderController>().deactivateDim(false);
		}
	}

	private void setPrizePoolTable() {
		prizePoolTitleSetter();

		string paidPlaces = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["PlacesPaid"]).ToUpper();

		// With no prize rows the paid count shows 0 and no rows or containers are touched; the
		// caption labels were still set above.
		if (prizeOrderDataSet.Count == 0) {
			paidBoxText.text = paidPlaces + ": 0";
			return;
		}

		// Sorts numerically by the leading number of displayPlace, else places, else place: "10 -
		// 20" yields 10 and sorts after "4 - 6", which yields 4. Int32.Parse accepts the trailing
		// space left by splitting "4 - 6" on '-'. A key is used only when both entries have it.
		prizeOrderDataSet.Sort(delegate(JSONObject pair1, JSONObject pair2) {
			int first, second;
			if (pair1.HasField("displayPlace") && pair2.HasField("displayPlace")) {
				first = Int32.Parse(Format.ToString(pair1["displayPlace"]).Split('-')[0]);
				second = Int32.Parse(Format.ToString(pair2["displayPlace"]).Split('-')[0]);

			} else if (pair1.HasField("places") && pair2.HasField("places")) {
				first = Int32.Parse(Format.ToString(pair1["places"]).Split('-')[0]);
				second = Int32.Parse(Format.ToString(pair2["places"]).Split('-')[0]);
			} else {
				first = Int32.Parse(Format.ToString(pair1["place"]));
				second = Int32.Parse(Format.ToString(pair2["place"]));
			}
			return first.CompareTo(second);
		});

		string show_last_place;
		// The paid count is the top of the last range: "7 - 9" split on " - " gives 7 and 9, so 9
		// is shown; otherwise the single place value is used.
		if (prizeOrderDataSet[prizeOrderDataSet.Count - 1].HasField("places")) {
			show_last_place = Format.ToString(prizeOrderDataSet[prizeOrderDataSet.Count - 1]["places"]).Split(new string[]{" - "}, StringSplitOptions.None)[1];
		} else {
			show_last_place = Format.ToString(prizeOrderDataSet[prizeOrderDataSet.Count - 1]["place"]);
		}

		// Time-based events show only the caption and a space; live events show the caption and
		// colon with no count.
		paidBoxText.text = paidPlaces + " " + (isTimeBased ? "" : (" : " + ((gameDataSet != null && !isLiveEvent && !isTimeBased)? show_last_place : "")));

		// Cashback multiday events linked to an upper tournament show the three prepared strings
		// instead of a row table.
		if (isMultiday && isCashBack && gameDataSet.HasField("upperTournamentNumber") && gameDataSet["upperTournamentNumber"] != null && gameDataSet["upperTournamentNumber"] != JSONObject.nullJO) {
			normalContainer.gameObject.SetActive(false);
			multidayContainer.gameObject.SetActive(true);

			chipLeaderFlightPoolTransform.GetComponent<Text>().text = chipLeaderFlightPool;
			multiDay1RankText.text = multiDay1Rank;
			multiDay1PrizeText.text = multiDay1Prize;

		} else {
			// A finished multiday event with an upper tournament shows no rows and leaves both
			// containers as they were.
			if (isMultiday && gameDataSet.HasField("upperTournamentNumber") && Format.ToString(gameDataSet["state"]) == "Finished") {
				return;
			}
			normalContainer.gameObject.SetActive(true);
			multidayContainer.gameObject.SetActive(false);


			for (int i = 0; i < prizeOrderDataSet.Count; i++) {
				RectTransform newRow = Instantiate(prizePoolDataPrefab);
				newRow.transform.SetParent(normalContainer);
				// The scale is copied from prizePoolTableContainer so each new row matches the
				// table after reparenting.
				newRow.transform.localScale = new Vector3(prizePoolTableContainer.localScale.x,prizePoolTableContainer.localScale.y,prizePoolTableContainer.localScale.z);
				// Place text comes from displayPlace, else place; an entry with only places still
				// reads the place key.
				newRow.GetComponent<TournamentPrizePoolDataController>().place.text = Format.ToString(prizeOrderDataSet[i][prizeOrderDataSet[i].HasField("displayPlace") ? "displayPlace" : "place"]);
				string award;
				if (prizeOrderDataSet[i].HasField("displayAward")) {
					award = Format.ToString(prizeOrderDataSet[i]["displayAward"]);
				} else {
					// Without displayAward, the award is read from the English name of the first
					// prize.
					award = Format.ToString(prizeOrderDataSet[i]["prizes"][0]["value"]["name"]["@contents"]["eng"]);
				}

				newRow.GetComponent<TournamentPrizePoolDataController>().award.text = award;
			}
		}
	}

	/// <summary>
	/// Resets per-open state before new data is bound; isSavingPrize is left alone here, but
	/// bindDataSets assigns it right after.
	/// </summary>
	private void initDatas() {
		gameDataSet = new JSONObject();
		gameDetailSet = new JSONObject();
		prizeOrderDataSet = null;
		isMultiday = false;
		isFlightPrize = false;
		isCashBack = false;
		isLiveEvent = false;
		isTimeBased = false;
		chipLeaderFlightPool = null;
		multiDay1Rank = null;
		multiDay1Prize = null;

	}

	/// <summary>
	/// Re-enables all four labels, then fills or hides them by bountyEnable, isFlightPrize,
	/// isCashBack and isSavingPrize. Each label reads caption, colon and value in upper case, with
	/// the value left empty for live or time-based events or when the detail field is missing. The
	/// number of labels left visible sets the panel height.
	/// </summary>
	private void prizePoolTitleSetter() {
		firstPrizePoolLabel.gameObject.SetActive(true);
		secondPrizePoolLabel.gameObject.SetActive(true);
		thirdPrizePoolLabel.gameObject.SetActive(true);
		fourthPrizePoolLabel.gameObject.SetActive(true);

		byte lineCount = 0;

		// Bounty with a flight prize: total, regular and bounty pools, plus the flight pool when
		// present, giving 4 labels, else 3.
		if (Format.ToBool(gameDataSet["bountyEnable"]) && isFlightPrize) {
			firstPrizePoolLabel.text = (Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["TotalPrizePool"]) + ": " + ((gameDetailSet.HasField("displayPrizePool") && !isLiveEvent && !isTimeBased)? Format.ToString(gameDetailSet["displayPrizePool"]) : "")).ToUpper();
			secondPrizePoolLabel.text = (Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["RegularPrizePool"]) + ": " + ((gameDetailSet.HasField("displayRegularPrizePool") && !isLiveEvent && !isTimeBased)? Format.ToString(gameDetailSet["displayRegularPrizePool"]) : "")).ToUpper();
			thirdPrizePoolLabel.text = (Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["BountyPrizePool"]) + ": " + ((gameDetailSet.HasField("displayBountyPrizePool") && !isLiveEvent && !isTimeBased)? Format.ToString(gameDetailSet["displayBountyPrizePool"]) : "")).ToUpper();
			if (gameDetailSet.HasField("displayFlightPrizePool")) {
				fourthPrizePoolLabel.text = (Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["FlightPrizePool"]) + ": " + ((gameDetailSet.HasField("displayFlightPrizePool") && !isLiveEvent && !isTimeBased)? Format.ToString(gameDetailSet["displayFlightPrizePool"]) : "")).ToUpper();
				lineCount = 4;
			} else {
				fourthPrizePoolLabel.gameObject.SetActive(false);
				lineCount = 3;
			}
		} else if (Format.ToBool(gameDataSet["bountyEnable"]) && !isFlightPrize) {
			firstPrizePoolLabel.text = (Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["TotalPrizePool"]) + ": " + ((gameDetailSet.HasField("displayPrizePool") && !isLiveEvent && !isTimeBased)? Format.ToString(gameDetailSet["displayPrizePool"]) : "")).ToUpper();
			secondPrizePoolLabel.text = (Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["RegularPrizePool"]) + ": " + ((gameDetailSet.HasField("displayRegularPrizePool") && !isLiveEvent && !isTimeBased)? Format.ToString(gameDetailSet["displayRegularPrizePool"]) : "")).ToUpper();
			thirdPrizePoolLabel.text = (Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["BountyPrizePool"]) + ": " + ((gameDetailSet.HasField("displayBountyPrizePool") && !isLiveEvent && !isTimeBased)? Format.ToString(gameDetailSet["displayBountyPrizePool"]) : "")).ToUpper();
			fourthPrizePoolLabel.gameObject.SetActive(false);
			lineCount = 3;
		} else if (!Format.ToBool(gameDataSet["bountyEnable"]) && isCashBack && isFlightPrize) {
			// Without bounty, a cashback flight prize shows the regular pool under the plain
			// PrizePool caption, plus the flight pool when present.
			firstPrizePoolLabel.text = (Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["PrizePool"]) + ": " + ((gameDetailSet.HasField("displayRegularPrizePool") && !isLiveEvent && !isTimeBased)? Format.ToString(gameDetailSet["displayRegularPrizePool"]) : "")).ToUpper();
			if (gameDetailSet.HasField("displayFlightPrizePool")) {
				secondPrizePoolLabel.text = (Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["FlightPrizePool"]) + ": " + ((gameDetailSet.HasField("displayFlightPrizePool") && !isLiveEvent && !isTimeBased)? Format.ToString(gameDetailSet["displayFlightPrizePool"]) : "")).ToUpper();
				lineCount = 2;
			} else {
				secondPrizePoolLabel.gameObject.SetActive(false);
				lineCount = 1;
			}
			thirdPrizePoolLabel.gameObject.SetActive(false);
			fourthPrizePoolLabel.gameObject.SetActive(false);
		} else if (!Format.ToBool(gameDataSet["bountyEnable"]) && isSavingPrize) {
			firstPrizePoolLabel.text = (Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["PrizePool"]) + ": " + ((gameDetailSet.HasField("displayPrizePool") && !isLiveEvent && !isTimeBased)? Format.ToString(gameDetailSet["displayPrizePool"]) : "")).ToUpper();
			secondPrizePoolLabel.text = (Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["RegularPrizePool"]) + ": " + ((gameDetailSet.HasField("displayRegularPrizePool") && !isLiveEvent && !isTimeBased)? Format.ToString(gameDetailSet["displayRegularPrizePool"]) : "")).ToUpper();
			// The saving pool caption comes from the detail data rather than the language table,
			// and is empty when missing.
			thirdPrizePoolLabel.text = (((gameDetailSet.HasField("displaySavingPrizePoolText") ? Format.ToString(gameDetailSet["displaySavingPrizePoolText"]) : "")) + ": " + ((gameDetailSet.HasField("displaySavingPrizePool") && !isLiveEvent && !isTimeBased)? Format.ToString(gameDetailSet["displaySavingPrizePool"]) : "")).ToUpper();
			fourthPrizePoolLabel.gameObject.SetActive(false);
			lineCount = 3;
		} else if (!Format.ToBool(gameDataSet["bountyEnable"])) {
			if (!isCashBack || (isCashBack && !isFlightPrize && !isSavingPrize)) {
				firstPrizePoolLabel.text = (Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["PrizePool"]) + ": " + ((gameDetailSet.HasField("displayPrizePool") && !isLiveEvent && !isTimeBased)? Format.ToString(gameDetailSet["displayPrizePool"]) : "")).ToUpper();
				secondPrizePoolLabel.gameObject.SetActive(false);
				thirdPrizePoolLabel.gameObject.SetActive(false);
				fourthPrizePoolLabel.gameObject.SetActive(false);
				lineCount = 1;
			}
		} 

		// Relayout runs only when the label count changes, which includes the first open because
		// textLineCount starts at 0.
		if (lineCount != textLineCount) {
			
			textLineCount = lineCount;

			RectTransform rt = this.GetComponent<RectTransform>();

			// The base rect and y are taken from the panel as first seen, before any resize.
			if (isPanelOpenedFirst) {
				isPanelOpenedFirst = false;
				originalRect = prizePoolPanel.gameObject.GetComponent<RectTransform>().rect;
				originalYPos = prizePoolPanel.transform.position.y;
			}

			Vector2 pos = prizePoolPanel.transform.position;
			// Every count uses the original y as goal and shrinks this object's own RectTransform
			// by 50/700 of the base height per missing label: a base height of 700 gives 650 for 3
			// labels, 600 for 2 and 550 for 1.
			switch (lineCount) {
			case 4:
				yPosGoal = new Vector2(pos.x, originalYPos);
				rt.sizeDelta = new Vector2(originalRect.width, originalRect.height);
				break;
			case 3:
				yPosGoal = new Vector2(pos.x, originalYPos);
				rt.sizeDelta = new Vector2(originalRect.width, originalRect.height * 650.0f/700.0f);
				break;
			case 2:
				yPosGoal = new Vector2(pos.x, originalYPos);
				rt.sizeDelta = new Vector2(originalRect.width, originalRect.height * 600.0f/700.0f);
				break;
			case 1:
				yPosGoal = new Vector2(pos.x, originalYPos);
				rt.sizeDelta = new Vector2(originalRect.width, originalRect.height * 550.0f/700.0f);
				break;
			default:
				break;
			}

			// The panel jumps to the hiding y and isMoving restarts, so it slides up into place at
			// the new size.
			prizePoolPanel.transform.position = new Vector2(pos.x, panelHidingYPos);
			isMoving = true;
		}
	}

	/// <summary>
	/// Removes every descendant of parent except this object's own transform;
	/// GetComponentsInChildren also returns grandchildren and skips inactive objects, and Destroy
	/// takes effect at the end of the frame.
	/// </summary>
	private void destoryAllChildren(Transform parent) {
		Transform[] children = parent.GetComponentsInChildren<Transform>();
		if (children != null) {
			// Skip first child, since it is the parent itself.
			for (int i = 1; i < children.Length; ++i) {
				if (children[i] != this.transform) {
					Destroy(children[i].gameObject);
				}
			}
		}
	}

	public void UpdateSkinColor(){
		// Skips recolouring while no colour configuration is loaded.
		if (Global.global.colorConfig == null) {
			return;
		}

		string color_prize_pool = "#102544";
		string button_prize_pool = "#ffffff";
		string paid_box_prize_pool = "#ffffff";
		// The defaults apply unless the configuration has a prizePool section, which must then
		// supply bg, btnClose and paidBox.
		if (Global.global.colorConfig.HasField("prizePool")) {
			color_prize_pool = Format.ToString(Global.global.colorConfig["prizePool"]["bg"]);
			button_prize_pool = Format.ToString(Global.global.colorConfig["prizePool"]["btnClose"]);
			paid_box_prize_pool = Format.ToString(Global.global.colorConfig["prizePool"]["paidBox"]);
		}

		prizePoolPanel.GetComponent<Image>().color = Format.ParseColor32(color_prize_pool);
		closeBtn.GetComponent<Image>().color = Format.ParseColor32(button_prize_pool);
		paidBox.GetComponent<Image>().color = Format.ParseColor32(paid_box_prize_pool);
	}

	public void SetLocalizableString(){
	}
}
