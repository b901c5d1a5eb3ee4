/*
 * Drives a slide-in panel showing one tournament's structure: summary fields, one row per blind
 * level, and a prize table picked from a dropdown of entrant ranges. A caller passes the data
 * through bindDataSets, which first clears old rows and sets, then calls openPanel to fill the
 * views and start the animation. closePanel either snaps shut or lets Update slide the panel back.
 * Update moves the panel between two positions captured in Start and fades a dim overlay whose
 * colour the header mirrors. The dropdown listener, setPrizeStructure and onPrizeStructureChanged
 * all redraw prize rows through prizeStructureTableSetter, keyed into prizeStructureTable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TournamentStructurePanelController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it refers to the instance whose Start ran most recently.
    /// </summary>
    public static TournamentStructurePanelController ctrl;
    //Common objects
    public RectTransform dim;
    public RectTransform header;
    public RectTransform structurePanel;
    public RectTransform divideLine1;
    public RectTransform divideLine2;
    public RectTransform divideLine3;
    public RectTransform divideLine4;
    public RectTransform divideLine5;
    public RectTransform closeBtn;
    public RectTransform buyinBox;
    public RectTransform dropdownBtn;
    public RectTransform dropdownArrowDownIcon;
    public RectTransform bountyPerPlayerTransform;

    //Simple datas
    public Text bountyPerPlayer;
    public Text currentEntrants; //The number of people playing in the tournament now
    public Text minimumEntrants;
    public Text startingChips;

    //Blind structure
    public RectTransform blindStructureBodyContainer;

    //Prize structure
    public Dropdown prizeStructureDropdown;
    public RectTransform prizeStructureBodyContainer;

    //Prefabs
    public RectTransform blindPrefab;
    public RectTransform prizePrefab;

    //etc
    public Text limitType;
    public TextMeshProUGUI buyInBoxText;

    public Text currentEntrantsLabel;
    public Text minimumEntrantsLabel;
    public Text breakLabel;
    public Text bountyPerPlayerLabel;

    public Text blindStructureLabel;
    public Text blindStructureHeaderLevel;
    public Text blindStructureHeaderBlinds;
    public Text blindStructureHeaderAnte;
    public Text blindStructureHeaderMinutes;

    public Text prizeStructureLabel;
    public Text prizeStructureDescription;
    public Text prizeStructureHeaderPlace;
    public Text prizeStructureHeaderAward;
    public Text prizeStructureDropdownLabel;

    //Opened/closed position
    /// Current opened position
    private Vector2 openedPosition;
    /// Original opened position
    private Vector2 originalOpenedPosition;
    /// Current closed position
    private Vector2 closedPosition;
    /// Original closed position
    private Vector2 originalClosedPosition;

    //Data sets
    private List<JSONObject> levelDataSet = null;
    private JSONObject gameDataSet = null;
    private JSONObject gameDetailSet = null;
    private List<string> prizeStructureKeys = null;
    /// <summary>
    /// Starts empty so it is never null before a bind; initPanelDataSets replaces it and
    /// bindDataSets then stores the caller's dictionary.
    /// </summary>
    private Dictionary<string, JSONObject> prizeStructureList = new Dictionary<string, JSONObject>();
    private JSONObject displayRatesPerEnrollments = null;

    //Prize structure
    private int entrants = -1;
    /// <summary>
    /// Maps each prize structure's key to its entry from displayRatesPerEnrollments;
    /// setPrizeStructure fills it and prizeStructureTableSetter reads it.
    /// </summary>
    private Dictionary<string, JSONObject> prizeStructureTable = new Dictionary<string, JSONObject>();

    /// <summary>
    /// All three flags start true, so once Start has captured the positions, Update slides the
    /// panel towards openedPosition until openPanel or closePanel resets them.
    /// </summary>
    private bool isDimFading = true;
    private bool isMoving = true;
    private bool isOpened = true;
    void Start()
    {
        ctrl = this;

        // The position at Start becomes the closed spot, and the opened spot mirrors its y about
        // zero; for example a start at (400, 900) opens at (400, -900), both in world space.
        closedPosition = structurePanel.transform.position;
        openedPosition = new Vector2(structurePanel.transform.position.x, structurePanel.transform.position.y * -1);

        originalClosedPosition = closedPosition;
        originalOpenedPosition = openedPosition;
        UpdateSkinColor();
        SetLocalizableString();
    }

    void Update()
    {
        if (isMoving)
        {
            // Scaling by 60 gives 220 units per frame at 60 fps and keeps the pace frame-rate
            // independent; at 30 fps each step is 440.
            float speed = 220f * Time.deltaTime * 60f;
            if (isOpened)
            {
                Color tempColor = dim.GetComponent<Image>().color;
                // Alpha rises by 2.8 per second; a frame that overshoots is clamped to 0.35, and
                // the flag clears on a later frame that reads exactly 0.35. Arrival below forces
                // 0.35 in any case, so the opened dim rests at 0.35.
                if (isDimFading)
                {
                    if (tempColor.a == 0.35f)
                    {
                        isDimFading = false;
                    }
                    if (tempColor.a > 0.35f)
                    {
                        tempColor.a = 0.35f;
                    }
                    else
                    {
                        tempColor.a += 2.8f * Time.deltaTime;
                    }
                }

                structurePanel.transform.position = Vector2.MoveTowards(structurePanel.transform.position, openedPosition, speed);
                // MoveTowards never overshoots, so the distance does fall under 0.001; snapping
                // then removes any leftover drift.
                if ((float)Vector2.Distance(structurePanel.transform.position, openedPosition) < 0.001f)
                {
                    isMoving = false;
                    structurePanel.transform.position = openedPosition;
                    tempColor.a = 0.35f;
                }

                dim.GetComponent<Image>().color = tempColor;
                // The header takes the dim's colour every frame so the two fade together.
                header.GetComponent<HeaderController>().applyDimColor(tempColor);
            }
            else
            {
                if (isDimFading)
                {
                    Color tempColor = dim.GetComponent<Image>().color;
                    // The check runs before the decrement, so the last fading frame can take alpha
                    // just below zero.
                    if (tempColor.a <= 0f) isDimFading = false;
                    tempColor.a -= 2.4f * Time.deltaTime;
                    dim.GetComponent<Image>().color = tempColor;
                    header.GetComponent<HeaderController>().applyDimColor(tempColor);
                }

                structurePanel.transform.position = Vector2.MoveTowards(structurePanel.transform.position, closedPosition, speed);
                if ((float)Vector2.Distance(structurePanel.transform.position, closedPosition) < 0.001f)
                {
                    isMoving = false;
                    structurePanel.transform.position = closedPosition;
                    // Deactivating only on arrival lets the slide-out finish before the panel
                    // disappears.
                    structurePanel.gameObject.SetActive(false);
                }
            }
        }
    }

    private void OnEnable()
    {
        // Every change of the dropdown value, by the user or by code, redraws the prize table for
        // the selected entry.
        prizeStructureDropdown.onValueChanged.AddListener(delegate {
            onPrizeStructureChanged();
        });
    }

    public void bindDataSets(
            List<JSONObject> _levelDataSet,
            JSONObject _gameDataSet,
            JSONObject _gameDetailSet,
            List<string> _prizeStructureKeys,
            Dictionary<string, JSONObject> _prizeStructureList,
            JSONObject _displayRatesPerEnrollments,
            int _entrants
        )
    {
        // Clearing first drops the previous tournament's rows and prize table, so nothing stale
        // survives; the fields then hold the caller's objects by reference.
        initPanelDataSets();
        levelDataSet = _levelDataSet;
        gameDataSet = _gameDataSet;
        gameDetailSet = _gameDetailSet;
        prizeStructureKeys = _prizeStructureKeys;
        prizeStructureList = _prizeStructureList;
        displayRatesPerEnrollments = _displayRatesPerEnrollments;
        entrants = _entrants;
    }

    public void openPanel()
    {
        // Resetting the flags makes Update slide the panel towards openedPosition and fade the dim
        // in.
        isDimFading = true;
        isMoving = true;
        isOpened = true;
        dim.gameObject.SetActive(true);
        structurePanel.gameObject.SetActive(true);
        header.GetComponent<HeaderController>().activateDim();
        
        // Needs bindDataSets first: setBlindStructure loops over levelDataSet with no null check,
        // and if it throws, setPrizeStructure is never reached.
        bindSimpleDatas();
        setBlindStructure();
        setPrizeStructure();
    }

    public void closePanel(bool immediateClose)
    {
        // Only the blind rows go here; prize rows stay until the next prizeStructureTableSetter or
        // initPanelDataSets clears them.
        destoryAllChildren(blindStructureBodyContainer);
        // The Dropdown value setter fires onValueChanged when the value actually changes, so a
        // panel closed on another entry redraws the first prize structure here.
        prizeStructureDropdown.value = 0; 
        dim.gameObject.SetActive(false);
        // An immediate close skips the animation: alpha goes to zero, the panel snaps to
        // closedPosition and is hidden, and the header drops its dim at once.
        if (immediateClose)
        {
            Color tempColor = dim.GetComponent<Image>().color;
            dim.GetComponent<Image>().color = new Color(tempColor.r, tempColor.g, tempColor.b, 0);
            isMoving = false;
            structurePanel.transform.position = closedPosition;
            structurePanel.gameObject.SetActive(false);
            header.GetComponent<HeaderController>().deactivateDim(true);
            return;
        }
        // Otherwise Update handles the slide back and the fade out over the following frames and
        // hides the panel on arrival.
        isDimFading = true;
        isMoving = true;
        isOpened = false;
        header.GetComponent<HeaderController>().deactivateDim(false);
    }

    /// <summary>
    /// Destoryies all children.
    /// </summary>
    /// <param name="parent">Parent.</param>
    private void destoryAllChildren(Transform parent)
    {
        // Index 0 is the parent's own Transform, so the loop starts at 1; active descendants at
        // every depth are destroyed, at the end of the frame.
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

    //Setting the datas which needs to be rendered.
    private void bindSimpleDatas()
    {
        if (gameDataSet == null)
        {
            return;
        }

        // Any exception, for example from indexing a null gameDetailSet, ends the method silently,
        // and labels after the failing line keep their earlier text.
        try 
        {   
            JSONObject tlist = Global.global.langDesktopWebsiteView2["global-common"]; 
            JSONObject tnmlist = Global.global.langDesktopWebsiteView2["tournament"];

            limitType.text = Format.ToString(gameDataSet["displayGameType"]) + " " + Format.ToString(gameDataSet["displayLimitType"]);
            // ToUpper runs before the fee is appended, so the fee text keeps its own case.
            buyInBoxText.text = (Format.ToString(tlist["Buy-In"]) + ": " + Format.ToString(gameDataSet["displayBuyIn"])).ToUpper();

            if(gameDataSet.HasField("buyInToPayout") && Format.ToString(gameDataSet["buyInToPayout"]) == "RealToReal")
            {
                buyInBoxText.text = buyInBoxText.text + " + " + Format.ToString(gameDataSet["displayBuyInFee"]);
            }
            
            // The bounty row and its divider show only when bountyEnable is true and a bounty
            // value exists; RealToReal buy-ins pass true to the formatter.
            if(gameDataSet.HasField("bountyEnable") && Format.ToBool(gameDataSet["bountyEnable"])
                && gameDataSet.HasField("bounty")){
                bool isRealToReal = gameDataSet.HasField("buyInToPayout") && Format.ToString(gameDataSet["buyInToPayout"]) == "RealToReal";
                bountyPerPlayer.text = Format.CentLongFlexFormatWithCent(Format.ToLong(gameDataSet["bounty"]), isRealToReal, -1);
                divideLine1.gameObject.SetActive(true);
                bountyPerPlayerTransform.gameObject.SetActive(true);
            }else{
                //Hiding divide line 1 when the tournament is not a bounty one.
                divideLine1.gameObject.SetActive(false);
                bountyPerPlayerTransform.gameObject.SetActive(false);
            }
            
            currentEntrants.text = Format.ToString(gameDataSet["registeredPlayers"]);
            minimumEntrants.text = Format.ToString(gameDataSet["minRegistrationPlayers"]);
            startingChips.text = Format.ToString(tnmlist["StartingChips"]) + ": " + Format.ToString(gameDetailSet["displayStartChip"]);
        }
        catch (Exception)
        {
        }
    }

    //Setting BlindStructure
    private void setBlindStructure()
    {
        // One row per level, in list order. The ante column shows displayAnte only when both ante
        // fields exist and ante is nonzero; otherwise it shows 0.
        foreach (var data in levelDataSet)
        {
            RectTransform blindStructure = Instantiate(blindPrefab) as RectTransform;
            blindStructure.transform.SetParent(blindStructureBodyContainer); //Setting blindStructure's parent
            blindStructure.localScale = new Vector3(blindStructureBodyContainer.localScale.x, blindStructureBodyContainer.localScale.y, blindStructureBodyContainer.localScale.z);
            
            string level = Format.ToString(data["displayLevel"]);
            string blind = Format.ToString(data["displaySmallBlind"]) + "/" + Format.ToString(data["displayBigBlind"]);

            string ante;

            if (((data.HasField("ante")) && 
                (data.HasField("displayAnte")) && 
                (Format.ToLong(data["ante"]) != 0))) 
            {
                ante = Format.ToString(data["displayAnte"]);
            }
            else
            {
                ante = "0";
            }
            string minute = Format.ToString(data["interval"]);
            
            blindStructure.GetComponent<TournamentStructureDataSetController>().blindStructureLevel.text = level;
            blindStructure.GetComponent<TournamentStructureDataSetController>().blindStructureBlinds.text = blind;
            blindStructure.GetComponent<TournamentStructureDataSetController>().blindStructureAnte.text = ante;
            blindStructure.GetComponent<TournamentStructureDataSetController>().blindStructureMinutes.text = minute;
        }
    }

    //Setting prizeStructure
    private void setPrizeStructure()
    {
        // Options are cleared even when there are no keys, so tournaments without prize structures
        // leave the dropdown empty.
        prizeStructureDropdown.options.Clear(); //First, clear all options
        try
        {
            if (prizeStructureKeys == null)
            {
                return;
            }
            else
            {   
                //The default prize structure is the one whose entrant range holds the current number of entrants.
                int defaultPrizeStructureIndex = 0;
                // If several ranges hold the entrant count, the last one wins, and if none does,
                // index 0 stays. For example ranges 2-10 and 11-20 with 15 entrants select index
                // 1, while the initial entrants of -1 matches neither.
                for (int i = 0; i < prizeStructureKeys.Count; i++)
                {
                    string key = prizeStructureKeys[i];
                    prizeStructureDropdown.options.Add(new Dropdown.OptionData(Format.ToString(prizeStructureList[key]["displayKey"])));
                    string prizeStructureKey = Format.ToString(prizeStructureList[key]["key"]);
                    // prizeStructureTable is recreated only in initPanelDataSets, so each key must
                    // be new since the last bind; Add throws on a repeated key and the catch
                    // blanks the caption.
                    prizeStructureTable.Add(prizeStructureKey, displayRatesPerEnrollments[prizeStructureKey]);

                    if (entrants >= Format.ToInt(prizeStructureList[key]["start"]) && entrants <= Format.ToInt(prizeStructureList[key]["end"]))
                    {
                        defaultPrizeStructureIndex = i;
                    }
                }
                // An empty key list reaches here with index 0, which throws and lands in the catch
                // below.
                prizeStructureDropdownLabel.text = Format.ToString(prizeStructureList[prizeStructureKeys[defaultPrizeStructureIndex]]["displayKey"]);
                prizeStructureTableSetter(Format.ToString(prizeStructureList[prizeStructureKeys[defaultPrizeStructureIndex]]["key"]));
                // Setting the value after drawing fires onValueChanged only if the index differs
                // from the current one, and then the same table is drawn again.
                prizeStructureDropdown.value = defaultPrizeStructureIndex;
            }
        }
        catch (Exception)
        {
            prizeStructureDropdownLabel.text = "";
        }
    }

    private void prizeStructureTableSetter(string key)
    {
        destoryAllChildren(prizeStructureBodyContainer);

        // GetValueOrDefault yields null for an unknown key and toList then fails on it, so the key
        // must come from prizeStructureTable.
        JSONObject prizeStructures = prizeStructureTable.GetValueOrDefault(key);

        List<JSONObject> prizeStructuresList = toList(prizeStructures);

        // sortByOrder sorts in place and returns the same list, so prizeStructuresList and
        // sortedPrizeStructuresList are one object and both indexers below read the sorted order.
        List<JSONObject> sortedPrizeStructuresList = sortByOrder(prizeStructuresList);
        for (int i = 0; i < prizeStructuresList.Count; i++)
        {
            RectTransform prizeStructure = Instantiate(prizePrefab) as RectTransform;
            prizeStructure.transform.SetParent(prizeStructureBodyContainer); //Setting prizeStructure's parent
            prizeStructure.localScale = new Vector3(prizeStructureBodyContainer.localScale.x, prizeStructureBodyContainer.localScale.y, prizeStructureBodyContainer.localScale.z);

            prizeStructure.GetComponent<TournamentStructureDataSetController>().prizeStructurePlace.text = Format.ToString(sortedPrizeStructuresList[i]["order"]);
            prizeStructure.GetComponent<TournamentStructureDataSetController>().prizeStructureAward.text = Format.ToString(sortedPrizeStructuresList[i]["rate"]);

            // Guaranteed entries append the localized OR and the entry's prizePool to the rate
            // text.
            if (Format.ToBool(sortedPrizeStructuresList[i]["isGuaranteed"]))
            {
                Text text = prizeStructure.GetComponent<TournamentStructureDataSetController>().prizeStructureAward;
                text.text = text.text + " " + Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["OR"]) + " " + Format.ToString(prizeStructuresList[i]["prizePool"]);
            }

        }
    }


    private void onPrizeStructureChanged()
    {
        // The dropdown index matches prizeStructureKeys because setPrizeStructure adds options in
        // key order.
        int prizeStructureIndex = prizeStructureDropdown.value;
        var value = prizeStructureKeys[prizeStructureIndex];
        string prizeStructureKey = Format.ToString(prizeStructureList[value]["key"]);
        prizeStructureTableSetter(prizeStructureKey);
    }

    private void initPanelDataSets()
    {
        levelDataSet = null;
        gameDataSet = null;
        gameDetailSet = null;
        prizeStructureKeys = null;
        // New dictionaries leave any dictionary passed by an earlier bind untouched, where Clear
        // would empty it.
        prizeStructureList = new Dictionary<string, JSONObject>();
        displayRatesPerEnrollments = null;
        prizeStructureTable = new Dictionary<string, JSONObject>();

        destoryAllChildren(blindStructureBodyContainer);
        destoryAllChildren(prizeStructureBodyContainer);
    }


    private List<JSONObject> toList(JSONObject JSON)
    {
        List<JSONObject> list = new List<JSONObject>();
        // Copies entries by position, 0 to Count-1, so List.Sort can reorder them.
        for (int i = 0; i < JSON.Count; i++)
        {
            list.Add(JSON[i]);
        }
        return list;
    }

    private List<JSONObject> sortByOrder(List<JSONObject> list)
    {
        // The order field is an integer or text whose number comes before the first space; for
        // example text 4 to 9 sorts as 4. A failed ToInt marks that side with -1 and keeps its
        // text for parsing.
        list.Sort((x, y) =>
        {
            int xOrder = -1;
            int yOrder = -1;

            string xOrderStr = null;
            string yOrderStr = null;

            int xOrderInt = -1;
            int yOrderInt = -1;
            try
            {
                xOrder = Format.ToInt(x["order"]);
            }
            catch (Exception)
            {
                xOrder = -1;
                xOrderStr = Format.ToString(x["order"]);
            }

            try
            {
                yOrder = Format.ToInt(y["order"]);
            }
            catch (Exception)
            {
                yOrder = -1;
                yOrderStr = Format.ToString(y["order"]);
            }

            //When all datas are an integer
            if (!xOrder.Equals(-1) && !yOrder.Equals(-1))
            {
                xOrderInt = xOrder;
                yOrderInt = yOrder;
            }
            else if (xOrder.Equals(-1) && yOrder.Equals(-1))
            {
                string tempStr;
                int tempInt;
                
                tempStr = xOrderStr;
                // Text with no space makes IndexOf return -1, and Substring then throws inside the
                // comparison.
                tempInt = xOrderStr.IndexOf(" ") - 0;
                xOrderInt = int.Parse(tempStr.Substring(0, tempInt));
                
                tempStr = yOrderStr;
                tempInt = yOrderStr.IndexOf(" ") - 0;
                yOrderInt = int.Parse(tempStr.Substring(0, tempInt));
                
            }
            else
            {
                //When yOrder is an integer
                if (xOrder.Equals(-1))
                {
                    yOrderInt = Format.ToInt(y["order"]);
                    xOrderStr = Format.ToString(x["order"]);

                    string tempStr;
                    int tempInt;
                    tempStr = xOrderStr;
                    tempInt = xOrderStr.IndexOf(" ") - 0;
                    xOrderInt = int.Parse(tempStr.Substring(0, tempInt));
                }
                else
                {
                    xOrderInt = Format.ToInt(x["order"]);
                    yOrderStr = Format.ToString(y["order"]);

                    string tempStr;
                    int tempInt;
                    tempStr = yOrderStr;
                    tempInt = yOrderStr.IndexOf(" ") - 0;
                    yOrderInt = int.Parse(tempStr.Substring(0, tempInt));
                }
            }

            // Equal values return -1, so the comparison never reports a tie.
            if (xOrderInt > yOrderInt)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        });
        return list;
    }

    public void UpdateSkinColor()
    {
        if (Global.global.colorConfig == null)
        {
            return;
        }

        // Fallbacks used only when colorConfig has no structure section; otherwise all six keys
        // come from it.
        string bgColorText = "#102544";
        string btnCloseText = "#ffffff";
        string buyinBoxText = "#ffffff";
        string divdeLineText = "#ffffff";
        string dropdownBtnText = "#ffffff";
        string iconDropdownText = "#000000";

        if (Global.global.colorConfig.HasField("structure"))
        {
            bgColorText = Format.ToString(Global.global.colorConfig["structure"]["bg"]);
            btnCloseText = Format.ToString(Global.global.colorConfig["structure"]["btnClose"]);
            buyinBoxText = Format.ToString(Global.global.colorConfig["structure"]["buyinBox"]);
            divdeLineText = Format.ToString(Global.global.colorConfig["structure"]["divideLine"]);
            dropdownBtnText = Format.ToString(Global.global.colorConfig["structure"]["dropdownBtn"]);
            iconDropdownText = Format.ToString(Global.global.colorConfig["structure"]["iconDropdown"]);
        }
        structurePanel.GetComponent<Image>().color = Format.ParseColor32(bgColorText);
        closeBtn.GetComponent<Image>().color = Format.ParseColor32(btnCloseText);
        buyinBox.GetComponent<Image>().color = Format.ParseColor32(buyinBoxText);
        // All five divide lines share one colour.
        divideLine1.GetComponent<Image>().color = Format.ParseColor32(divdeLineText);
        divideLine2.GetComponent<Image>().color = Format.ParseColor32(divdeLineText);
        divideLine3.GetComponent<Image>().color = Format.ParseColor32(divdeLineText);
        divideLine4.GetComponent<Image>().color = Format.ParseColor32(divdeLineText);
        divideLine5.GetComponent<Image>().color = Format.ParseColor32(divdeLineText);
        dropdownBtn.GetComponent<Image>().color = Format.ParseColor32(dropdownBtnText);
        dropdownArrowDownIcon.GetComponent<Image>().color = Format.ParseColor32(iconDropdownText);
    }

    public void SetLocalizableString(){
        JSONObject tlist = Global.global.langDesktopWebsiteView2["global-common"];
        JSONObject tnmlist = Global.global.langDesktopWebsiteView2["tournament"];

        bountyPerPlayerLabel.text = Format.ToString(tnmlist["BountyPerPlayer"]);
        currentEntrantsLabel.text = Format.ToString(tnmlist["CurrentEntrants"]);
        breakLabel.text = Format.ToString(tnmlist["Breaks"]);
        minimumEntrantsLabel.text = Format.ToString(tnmlist["Minimum Entrants"]);

        blindStructureLabel.text = Format.ToString(tnmlist["BlindStructure"]).ToUpper() + ":";
        blindStructureHeaderLevel.text = Format.ToString(tnmlist["Level"]);
        // Start calls this before any bind, while gameDataSet is null, so that call writes the
        // Blinds heading; Stakes needs a later call with a Fixed Limit game bound.
        blindStructureHeaderBlinds.text = gameDataSet != null && Format.ToString(gameDataSet["betLimitType"]) == "Fixed Limit" ? Format.ToString(tlist["Stakes"]) : Format.ToString(tnmlist["Blinds"]);
        blindStructureHeaderAnte.text = Format.ToString(tlist["Ante"]);
        blindStructureHeaderMinutes.text = Format.ToString(tlist["Minutes"]);

        prizeStructureLabel.text = Format.ToString(tnmlist["PrizeStructure"]).ToUpper() + ":";
        prizeStructureDescription.text = Format.ToString(tnmlist["prize-structure-inform"]);
        prizeStructureHeaderPlace.text = Format.ToString(tnmlist["Place"]);
        prizeStructureHeaderAward.text = Format.ToString(tnmlist["Award"]);
    }
}
