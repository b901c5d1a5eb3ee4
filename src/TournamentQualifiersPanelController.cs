/*
 * Slides a qualifiers panel in and out and fills it with one row per qualifier tournament that is
 * neither cancelled nor finished. A caller first passes the ordered keys and the keyed records
 * through bindDataSets, then calls openPanel, which starts the slide, shows the dim layer and
 * builds the rows. closePanel destroys the rows and either snaps the panel shut or leaves Update
 * to animate it back. Update drives both animations from three flags (moving, opened, dim fading)
 * that openPanel and closePanel set, and it copies the dim colour to the header's HeaderController
 * as the alpha changes. Start records the closed and opened positions and applies the skin colours
 * and the localized title.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class TournamentQualifiersPanelController : MonoBehaviour {

    /// <summary>
    /// Set in Start to the most recently started instance, so other code can reach the panel
    /// without holding a reference; it stays null until then.
    /// </summary>
    public static TournamentQualifiersPanelController ctrl;

    public RectTransform dim;
    public RectTransform header;
    public RectTransform qualifiersPanel;
    public RectTransform closeBtn;
    public RectTransform qualifiersBodyContainer;
    public RectTransform qualifierPrefab;
    public Text qualifiersLabel;

    private Vector2 openedPosition;
    private Vector2 originalOpenedPosition;
    private Vector2 closedPosition;
    private Vector2 originalClosedPosition;
    /// <summary>
    /// Gives the row order; each key must exist in lowerTournaments, because setQualifiers reads
    /// the dictionary by key and a missing key throws KeyNotFoundException.
    /// </summary>
    private List<string> lowerTournamentKeys;
    private Dictionary<string, JSONObject> lowerTournaments = new Dictionary<string, JSONObject>();

    /// <summary>
    /// All three start true, so once Start has set the positions, Update slides the panel toward
    /// the opened position until openPanel or closePanel changes the flags.
    /// </summary>
    private bool isDimFading = true;
    private bool isMoving = true;
    private bool isOpened = true;

    void Start(){
        TournamentQualifiersPanelController.ctrl = this;
        closedPosition = qualifiersPanel.transform.position;
        // The opened spot mirrors the starting y across zero, for example a starting y of -400
        // gives an opened y of 400.
        openedPosition = new Vector2(qualifiersPanel.transform.position.x, qualifiersPanel.transform.position.y * -1f);
        originalClosedPosition = closedPosition;
        originalOpenedPosition = openedPosition;
        UpdateSkinColor();
        SetLocalizableString();
    }

    void Update(){
        if(this.isMoving == true){
            // 220 units per frame at 60 frames per second, scaled by deltaTime so the speed stays
            // about 13200 units per second at any frame rate.
            float speed = (220f * Time.deltaTime) * 60f;
            if(this.isOpened == true){
                Color currDimColor = this.dim.GetComponent<Image>().color;
                // Alpha grows by 2.8 per second, so it reaches 0.35 in about 0.125 s. Once it
                // passes 0.35 it is clamped, and the equality test on the following frame clears
                // the fading flag.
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
                this.qualifiersPanel.transform.position = Vector2.MoveTowards(this.qualifiersPanel.transform.position, openedPosition, speed);
                // Within 0.001 of the target the panel is snapped exactly into place, the alpha is
                // forced to 0.35 and the animation stops.
                if(Vector2.Distance(this.qualifiersPanel.transform.position, openedPosition) < 0.001f){
                    this.isMoving = false;
                    this.qualifiersPanel.transform.position = openedPosition;
                    currDimColor.a = 0.35f;
                }
                this.dim.GetComponent<Image>().color = currDimColor;
                this.header.GetComponent<HeaderController>().applyDimColor(currDimColor);
            } else {
                // Fading out subtracts 2.4 per second; the flag is cleared on the frame after the
                // alpha has reached zero or below.
                if(this.isDimFading == true){
                    Color currDimColor = this.dim.GetComponent<Image>().color;
                    if(currDimColor.a <= 0f){
                        this.isDimFading = false;
                    }
                    currDimColor.a = currDimColor.a - (2.4f * Time.deltaTime);
                    this.dim.GetComponent<Image>().color = currDimColor;
                    this.header.GetComponent<HeaderController>().applyDimColor(currDimColor);
                }
                this.qualifiersPanel.transform.position = Vector2.MoveTowards(this.qualifiersPanel.transform.position, closedPosition, speed);
                if(Vector2.Distance(this.qualifiersPanel.transform.position, closedPosition) < 0.001f){
                    this.isMoving = false;
                    this.qualifiersPanel.transform.position = closedPosition;
                    // The panel is hidden only after it has fully reached the closed position.
                    this.qualifiersPanel.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Stores the references as given. This must run before openPanel, since setQualifiers reads
    /// lowerTournamentKeys, which is null until then.
    /// </summary>
    public void bindDataSets(List<string> _lowerTournamentKeys, Dictionary<string, JSONObject> _lowerTournaments){
        this.lowerTournamentKeys = _lowerTournamentKeys;
        this.lowerTournaments = _lowerTournaments;
    }

    public void openPanel(){
        this.isDimFading = true;
        this.isMoving = true;
        this.isOpened = true;
        this.dim.gameObject.SetActive(true);
        this.qualifiersPanel.gameObject.SetActive(true);
        this.header.GetComponent<HeaderController>().activateDim();
        // Rows are added on every open and destroyed only by closePanel, so each open expects a
        // close before it.
        setQualifiers();
    }

    public void closePanel(bool immediateClose){
        // Rows are destroyed and the dim object is hidden on both paths; in the animated path only
        // the header's dim keeps fading afterwards.
        destoryAllChildren(qualifiersBodyContainer);
        this.dim.gameObject.SetActive(false);
        // An immediate close zeroes the dim alpha, stops any animation and puts the panel back at
        // the closed position within this call.
        if(immediateClose){
            Color newDimColor = this.dim.GetComponent<Image>().color;
            this.dim.GetComponent<Image>().color = new Color(newDimColor.r, newDimColor.g, newDimColor.b, 0f);
            this.isMoving = false;
            this.qualifiersPanel.transform.position = this.closedPosition;
            this.qualifiersPanel.gameObject.SetActive(false);
            this.header.GetComponent<HeaderController>().deactivateDim(true);
        } else {
            this.isDimFading = true;
            this.isMoving = true;
            this.isOpened = false;
            this.header.GetComponent<HeaderController>().deactivateDim(false);
        }
    }

    /// <summary>
    /// GetComponentsInChildren returns the parent's own transform first, so starting at index 1
    /// keeps the container and removes its descendants; Destroy takes effect at the end of the
    /// frame.
    /// </summary>
    private void destoryAllChildren(Transform parent) {
        var allChildren = parent.GetComponentsInChildren<Transform>();
        if (allChildren != null) {
            for (int i = 1; i < allChildren.Length; ++i) {
                if (allChildren[i] != transform) 
                    Destroy(allChildren[i].gameObject);
            }
        }
    } 

    private void setQualifiers(){
        for(int i = 0; i < this.lowerTournamentKeys.Count; i++){
            string currKey = this.lowerTournamentKeys[i];
            JSONObject currQualifierDataSet = this.lowerTournaments[currKey];
            string currState = Format.ToString(currQualifierDataSet["state"]);
            // Qualifiers whose state is Cancelled or Finished get no row.
            if(
                currState != "Cancelled"
                &&
                currState != "Finished"
            ){
                // The buy-in and the fee each go through Format's cent formatting and are joined
                // with " + ".
                string currBuyin = Format.CentFixFormatWithCent(Format.ToInt(currQualifierDataSet["buyInMethods"]["buyIn"]), true) + " + " + Format.CentFixFormatWithCent(Format.ToInt(currQualifierDataSet["buyInMethods"]["buyInFee"]), true);
                RectTransform row = Instantiate(this.qualifierPrefab);
                row.transform.SetParent(this.qualifiersBodyContainer);
                // After parenting, the container's scale is copied onto the new row.
                row.transform.localScale = new Vector3(this.qualifiersBodyContainer.localScale.x, this.qualifiersBodyContainer.localScale.y, this.qualifiersBodyContainer.localScale.z);
                row.GetComponent<TournamentQualifierController>().dataSet = currQualifierDataSet;
                row.GetComponent<TournamentQualifierController>().title.text = Format.ToString(currQualifierDataSet["title"]["text"]);
                row.GetComponent<TournamentQualifierController>().sitters.text = Format.ToString(currQualifierDataSet["displayEnrolled"]);
                row.GetComponent<TournamentQualifierController>().dateAndTime.text = Format.ToString(currQualifierDataSet["displayStartTime"]);
                row.GetComponent<TournamentQualifierController>().limit.text = Format.ToString(currQualifierDataSet["betLimitType"]);
                row.GetComponent<TournamentQualifierController>().buyin.text = currBuyin;
                row.GetComponent<TournamentQualifierController>().state.text = Format.ToString(currQualifierDataSet["displayState"]);
            }
        }
    }

    public void UpdateSkinColor(){
        // Without a colour config nothing is changed; a config that has no qualifiers section gets
        // the built-in colours.
        if(Global.global.colorConfig == null){ return; }
        string bg = "#102544";
        string btnClose = "#ffffff";
        if(Global.global.colorConfig.HasField("qualifiers")){
            bg = Format.ToString(Global.global.colorConfig["qualifiers"]["bg"]);
            btnClose = Format.ToString(Global.global.colorConfig["qualifiers"]["btnClose"]);
        }
        this.qualifiersPanel.GetComponent<Image>().color = Format.ParseColor32(bg);
        this.closeBtn.GetComponent<Image>().color = Format.ParseColor32(btnClose);
    }

    public void SetLocalizableString(){
        JSONObject lang = Global.global.langDesktopWebsiteView2["tournament"];
        // The looked-up label text is upper-cased before display.
        qualifiersLabel.text = Format.ToString(lang["Qualifiers"]).ToUpper();
    }
}
