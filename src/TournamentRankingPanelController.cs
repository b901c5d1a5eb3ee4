/*
 * Slides a tournament ranking panel in and out and fills it with one row per player, sorted by
 * rank. A caller passes the player records and the cash-back, flight and bounty settings through
 * bindDataSets, then calls openPanel, which starts the slide and dim fade and builds the rows
 * through setRanks. closePanel destroys the rows and either snaps the panel shut or leaves Update
 * to animate it back. When neither bounty nor flight is enabled, setRanks shifts the rank header
 * right and closePanel shifts it back, so every open needs a matching close.
 * onBountyToggleBtnClicked switches the header and the rows between the bounty and flight columns.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TournamentRankingPanelController : MonoBehaviour {

    public static TournamentRankingPanelController ctrl;

    public RectTransform dim;
    public RectTransform header;
    public RectTransform dealMaking;
    public RectTransform rankingPanel;
    public RectTransform closeBtn;
    public RectTransform rankPrefab;
    public RectTransform rankingBodyContainer;
    public RectTransform bountyToggleBtn;
    public Text playerLabel;
    public Text rankLabel;
    public Text bountyLabel;
    public Text chipsLabel;

    private Vector2 openedPosition;
    private Vector2 originalOpenedPosition;
    private Vector2 closedPosition;
    private Vector2 originalClosedPosition;
    private Dictionary<string, JSONObject> rankDataSet;
    private List<string> rankDataSetKeys;
    private bool isBeforeRunning = false;
    private bool isCashBack = false;
    private bool hasFlight = false;
    private bool isBountyEnable = false;
    private string bountyML;
    private string flightML;
    /// <summary>
    /// Horizontal shift applied to the rank header and to each rank value when there is no bounty
    /// or flight column: 30 when the canvas reference width is 1000, otherwise 55.
    /// </summary>
    private readonly int RANK_PUSH_POS_X_AMOUNT = Common.getCanvasReferenceWidth() == 1000 ? 30 : 55;

    /// <summary>
    /// All three start true, so after Start sets the positions, Update slides the panel toward the
    /// opened position until openPanel or closePanel changes the flags.
    /// </summary>
    private bool isDimFading = true;
    private bool isMoving = true;
    private bool isOpened = true;

    void Start(){
        TournamentRankingPanelController.ctrl = this;
        closedPosition = rankingPanel.transform.position;
        // The opened position mirrors the starting y across zero; a closed y of -400 opens at y
        // 400.
        openedPosition = new Vector2(rankingPanel.transform.position.x, rankingPanel.transform.position.y * -1f);
        originalClosedPosition = closedPosition;
        originalOpenedPosition = openedPosition;
        UpdateSkinColor();
        SetLocalizableString();
    }

    void Update(){
        if(this.isMoving == true){
            // About 13200 units per second, which is 220 per frame at 60 frames per second.
            float speed = (220f * Time.deltaTime) * 60f;
            if(this.isOpened == true){
                Color currDimColor = this.dim.GetComponent<Image>().color;
                // Alpha rises by 2.8 per second and is clamped once it passes 0.35; the equality
                // test on the next frame then ends the fade.
                if(this.isDimFading == true){
                    if(currDimColor.a == 0.35f){
                        this.isDimFading = false;
                    }
                    if(currDimColor.a > 0.35f){
                        currDimColor.a = 0.35f;
                    } else {
                        currDimColor.a = currDimColor.a + (2.8f * Time.deltaTime);
                    }
                }
                this.rankingPanel.transform.position = Vector2.MoveTowards(this.rankingPanel.transform.position, openedPosition, speed);
                // Within 0.001 of the target the panel is snapped into place, the alpha is forced
                // to 0.35 and movement stops.
                if(Vector2.Distance(this.rankingPanel.transform.position, openedPosition) < 0.001f){
                    this.isMoving = false;
                    this.rankingPanel.transform.position = openedPosition;
                    currDimColor.a = 0.35f;
                }
                this.dim.GetComponent<Image>().color = currDimColor;
                this.header.GetComponent<HeaderController>().applyDimColor(currDimColor);
            } else {
                // Alpha falls by 2.4 per second; the flag clears on the frame after it reaches
                // zero or below.
                if(this.isDimFading == true){
                    Color currDimColor = this.dim.GetComponent<Image>().color;
                    if(currDimColor.a <= 0f){
                        this.isDimFading = false;
                    }
                    currDimColor.a = currDimColor.a - (2.4f * Time.deltaTime);
                    this.dim.GetComponent<Image>().color = currDimColor;
                    this.header.GetComponent<HeaderController>().applyDimColor(currDimColor);
                }
                this.rankingPanel.transform.position = Vector2.MoveTowards(this.rankingPanel.transform.position, closedPosition, speed);
                if(Vector2.Distance(this.rankingPanel.transform.position, closedPosition) < 0.001f){
                    this.isMoving = false;
                    this.rankingPanel.transform.position = closedPosition;
                    this.rankingPanel.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Stores the record dictionary as given, along with the flags that choose columns and colours.
    /// This must run before openPanel, since setRanks reads rankDataSet.
    /// </summary>
    public void bindDataSets(Dictionary<string, JSONObject> _rankDataSet, List<string> _rankDataSetKeys,bool _isBeforeRunning, bool _isCashBack, bool _hasFlight, bool _isBountyEnable){
        this.rankDataSet = _rankDataSet;
        this.rankDataSetKeys = _rankDataSetKeys;
        this.isBeforeRunning = _isBeforeRunning;
        this.isCashBack = _isCashBack;
        this.hasFlight = _hasFlight;
        this.isBountyEnable = _isBountyEnable;
    }

    public void openPanel(){
        this.isDimFading = true;
        this.isMoving = true;
        this.isOpened = true;
        this.dim.gameObject.SetActive(true);
        this.rankingPanel.gameObject.SetActive(true);
        this.header.GetComponent<HeaderController>().activateDim();
        // The header starts on the bounty text; setRanks replaces it with the flight text in the
        // flight-only case.
        this.bountyLabel.text = this.bountyML;
        setRanks();
    }

    public void closePanel(bool immediateClose){
        // Rows are destroyed on both paths; the dim object is hidden at once, and in the animated
        // path only the header's dim keeps fading.
        destroyAllChildren(rankingBodyContainer);
        this.dim.gameObject.SetActive(false);
        if(immediateClose){
            Color newDimColor = this.dim.GetComponent<Image>().color;
            this.dim.GetComponent<Image>().color = new Color(newDimColor.r, newDimColor.g, newDimColor.b, 0f);
            this.isMoving = false;
            // Undoes the rank header shift from setRanks. The activeSelf check skips it when the
            // panel is already hidden, so an immediate close after a finished animated close does
            // not shift the header twice.
            if(this.isBountyEnable == false && this.hasFlight == false && this.rankingPanel.gameObject.activeSelf == true){
                this.rankLabel.transform.position = new Vector2((this.rankLabel.transform.position.x - RANK_PUSH_POS_X_AMOUNT), this.rankLabel.transform.position.y);
            }
            this.rankingPanel.transform.position = this.closedPosition;
            this.rankingPanel.gameObject.SetActive(false);
            this.header.GetComponent<HeaderController>().deactivateDim(true);
            this.bountyLabel.gameObject.SetActive(false);
            // Both paths hide the bounty header and show again the toggle button that setRanks may
            // have hidden.
            bountyToggleBtn.gameObject.SetActive(true);
        } else {
            this.isDimFading = true;
            this.isMoving = true;
            this.isOpened = false;
            this.header.GetComponent<HeaderController>().deactivateDim(false);
            this.bountyLabel.gameObject.SetActive(false);
            bountyToggleBtn.gameObject.SetActive(true);
            if(this.isBountyEnable == false && this.hasFlight == false){
                this.rankLabel.transform.position = new Vector2((this.rankLabel.transform.position.x - RANK_PUSH_POS_X_AMOUNT), this.rankLabel.transform.position.y);
            }
        }
    }

    private void destroyAllChildren(Transform parent) {
        var allChildren = parent.GetComponentsInChildren<Transform>();
        if (allChildren != null) {
            // Index 0 is the container's own transform, so only its descendants are destroyed.
            for (int i = 1; i < allChildren.Length; ++i) {
                if (allChildren[i] != transform) 
                    Destroy(allChildren[i].gameObject);
            }
        }
    } 

    private void setRanks(){
        // With a bounty or flight column the header label is shown. Without either, the rank
        // header moves right by RANK_PUSH_POS_X_AMOUNT to use the free space, and each row's rank
        // value is moved the same way further down.
        if(this.isBountyEnable || this.hasFlight){
            this.bountyLabel.gameObject.SetActive(true);
        } else {
            this.rankLabel.transform.position = new Vector2((this.rankLabel.transform.position.x + RANK_PUSH_POS_X_AMOUNT), this.rankLabel.transform.position.y);
        }
        if(this.isBountyEnable == false && this.hasFlight == true){
            // The flight text is loaded from the language data if it is still empty, and "$"
            // characters are removed before it becomes the header.
            if(this.flightML == "" || this.flightML == null){
                this.SetLocalizableString();
            }
            this.bountyLabel.text = this.flightML.Replace("$", "");
        }
        // Sorts a list copy of the entries. If the first record in a comparison has orderRank,
        // both records are compared by the number before its first hyphen, so "3-5" sorts as 3;
        // otherwise the rank field is used. Both records are expected to carry the same field, and
        // the value must parse as an integer or int.Parse throws.
        List<KeyValuePair<string, JSONObject>> rankDataSetPairs = this.rankDataSet.ToList();
        rankDataSetPairs.Sort((pair1, pair2) => {
            int pair1Index;
            int pair2Index;
            if(this.rankDataSet[pair1.Key]["orderRank"] != null){
                pair1Index = int.Parse(Format.ToString(this.rankDataSet[pair1.Key]["orderRank"]).Split('-')[0]);
                pair2Index = int.Parse(Format.ToString(this.rankDataSet[pair2.Key]["orderRank"]).Split('-')[0]);
            } else {
                pair1Index = int.Parse(Format.ToString(this.rankDataSet[pair1.Key]["rank"]));
                pair2Index = int.Parse(Format.ToString(this.rankDataSet[pair2.Key]["rank"]));
            }
            return pair1Index.CompareTo(pair2Index);
        });
        // The deal-making banner follows the dealMakingDealt flag of the LobbyperController found
        // on this object or one of its parents.
        if(GetComponentInParent<LobbyperController>().dealMakingDealt == true){
            this.dealMaking.gameObject.SetActive(true);
        } else {
            this.dealMaking.gameObject.SetActive(false);
        }

        // The bounty/flight toggle stays visible only when cash-back, flight and bounty are all
        // enabled.
        if(this.isCashBack == false || this.hasFlight == false || this.isBountyEnable == false){
            this.bountyToggleBtn.gameObject.SetActive(false);
        }

        foreach(KeyValuePair<string, JSONObject> row in rankDataSetPairs){
            JSONObject currDataSet = row.Value;
            RectTransform currRankRow = Instantiate(this.rankPrefab);
            currRankRow.transform.SetParent(this.rankingBodyContainer);
            currRankRow.transform.localScale = new Vector3(this.rankingBodyContainer.localScale.x, this.rankingBodyContainer.localScale.y, this.rankingBodyContainer.localScale.z);
            currRankRow.GetComponent<TournamentRankController>().player.text = Format.ToString(currDataSet["displayName"]);

            // Rows with a dealt field get a visible background that alternates by sorted position:
            // indexes 0 and 2 take the first green, 1 and 3 the second.
            if(currDataSet.HasField("dealt") == true){ 
                currRankRow.GetComponent<Image>().enabled = true;
                switch ((rankDataSetPairs.IndexOf(row) % 2 == 0) ? "Even" : "Odd")
                {
                    case "Even": 
                        currRankRow.GetComponent<Image>().color = Format.ParseColor32("#103300"); 
                        break;
                    case "Odd": 
                        currRankRow.GetComponent<Image>().color = Format.ParseColor32("#072700"); 
                        break;
                    default: 
                        break;
                }
            }

            // Before the tournament runs, only the player name is filled in; rank, chips, bounty
            // and flight keep the prefab's text.
            if(this.isBeforeRunning == false){
                TournamentRankController ctrl = currRankRow.GetComponent<TournamentRankController>();
                ctrl.rank.text = Format.ToString(currDataSet["displayRank"]);
                // The award replaces the chip count only when the record has both displayAward and
                // rank.
                if(currDataSet.HasField("displayAward") && currDataSet.HasField("rank")){
                    ctrl.chips.text = Format.ToString(currDataSet["displayAward"]);
                } else {
                    ctrl.chips.text = Format.ToString(currDataSet["displayChip"]);
                }
                ctrl.bounty.text = Format.ToString(currDataSet["displayBounty"]);
                ctrl.flight.text = (currDataSet.HasField("displayFlight") == true) ? Format.ToString(currDataSet["displayFlight"]) : "";
                // When displayChip reads Finished, every text in the row is coloured green.
                if(Format.ToString(currDataSet["displayChip"]) == "Finished"){
                    ctrl.player.color = Format.ParseColor32("#008400");
                    ctrl.rank.color = Format.ParseColor32("#008400");
                    ctrl.chips.color = Format.ParseColor32("#008400");
                    ctrl.bounty.color = Format.ParseColor32("#008400");
                    ctrl.flight.color = Format.ParseColor32("#008400");
                }
                // In the flight-only case, a row that carries a flight value flips its columns so
                // the flight value shows.
                if(this.isBountyEnable == false && this.hasFlight == true && currDataSet.HasField("displayFlight") == true){
                    ctrl.toggleBounty();
                }
            }
            // Matches the rank header shift made at the top of this method.
            if(this.isBountyEnable == false && this.hasFlight == false){
                currRankRow.GetComponent<TournamentRankController>().adjustRankValuePosX(RANK_PUSH_POS_X_AMOUNT);
            }
        }
    }

    public void onBountyToggleBtnClicked(){
        // Swaps the header between the bounty and flight texts and flips each row's columns to
        // match. The name filter selects rows only: Instantiate gives each copy the prefab name
        // plus "(Clone)", and the text transforms nested under each row do not match it.
        Transform[] children = this.rankingBodyContainer.GetComponentsInChildren<Transform>();
        this.bountyLabel.text = (this.bountyLabel.text == this.bountyML) ? this.flightML : this.bountyML;
        if (children != null) {
            for (int i = 1; i < children.Length; ++i) {
                if(children[i] != transform && children[i].name == "Ranking(Clone)"){
                    children[i].GetComponent<TournamentRankController>().toggleBounty();
                }
            }
        }
    }

    public void UpdateSkinColor(){
        // Without a colour config nothing is changed; a config that has no ranking section gets
        // the built-in colours.
        if(Global.global.colorConfig == null){ return; }
        string bg = "#102544";
        string btnClose = "#ffffff";
        if(Global.global.colorConfig.HasField("ranking")){
            bg = Format.ToString(Global.global.colorConfig["ranking"]["bg"]);
            btnClose = Format.ToString(Global.global.colorConfig["ranking"]["btnClose"]);
        }
        this.rankingPanel.GetComponent<Image>().color = Format.ParseColor32(bg);
        this.closeBtn.GetComponent<Image>().color = Format.ParseColor32(btnClose);
    }

    public void SetLocalizableString(){
        JSONObject common = Global.global.langDesktopWebsiteView2["global-common"];
        JSONObject tournament = Global.global.langDesktopWebsiteView2["tournament"];
        string player = Format.ToString(common["Player"]);
        string rank = Format.ToString(common["Rank"]);
        string bounty = Format.ToString(tournament["Bounty"]);
        string flight = Format.ToString(tournament["flight"]);
        string chips = Format.ToString(common["Chips"]);
        string dealMaking = Format.ToString(tournament["deal-making"]);
        playerLabel.text = player;
        rankLabel.text = rank;
        chipsLabel.text = chips;
        bountyML = bounty;
        // The bounty header is filled only when it is empty, so a flight text already placed by
        // setRanks stays; bountyML and flightML are kept for the toggle.
        if(bountyLabel.text == ""){
            bountyLabel.text = bountyML;
        }
        flightML = flight;
        // The deal-making text goes into the first Text found under the banner.
        this.dealMaking.GetComponentInChildren<Text>().text = dealMaking;
    }
}
