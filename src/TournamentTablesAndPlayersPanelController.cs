/*
 * Slides a tables-and-players panel in and out over a dimmed background and fills it with one row
 * per tournament table. Data is bound first through bindDataSets. openPanel then sets the
 * animation flags and builds the rows via setTables, and Update moves the panel and fades the dim
 * each frame until the panel arrives. closePanel either snaps everything shut or flips the flags
 * so Update animates the panel back, deactivating it on arrival. Start publishes the instance
 * through the static ctrl field and records both end positions.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentTablesAndPlayersPanelController : MonoBehaviour
{
    public static TournamentTablesAndPlayersPanelController ctrl;
    public RectTransform dim;
    public RectTransform innerDim;
    public RectTransform header;
    public RectTransform tablesAndPlayersPanel;
    public RectTransform closeBtn;
    public RectTransform tablesAndPlayersBodyContainer;
    public RectTransform tablePrefab;
    public RectTransform playersPanel;
    public Text panelTitle;
    public Text mostChipsLabel;
    public Text leastChipsLabel;

    /// <summary>
    /// Closed is where the panel sits at Start, and opened is its mirror across world y = 0; the
    /// original copies are written only in Start.
    /// </summary>
    private Vector2 openedPosition;
    private Vector2 originalOpenedPosition;
    private Vector2 closedPosition;
    private Vector2 originalClosedPosition;

    /// <summary>
    /// isMoving drives Update, isOpened picks the direction and isDimFading decides whether the dim
    /// alpha still changes; all three start true.
    /// </summary>
    private bool isDimFading = true;
    private bool isMoving = true;
    private bool isOpened = true;

    private List<JSONObject> tableDataSet;
    private List<string> rankDataSetKeys;
    private Dictionary<string, JSONObject> rankDataSet;

    private bool isFinished;
    // Start is called before the first frame update
    void Start()
    {
        ctrl = this;
        
        // The initial value is used to close the panel.
        closedPosition = tablesAndPlayersPanel.transform.position;
        // Example: a panel starting at world y = -400 opens at y = 400, with x unchanged.
        openedPosition = new Vector2(tablesAndPlayersPanel.transform.position.x, tablesAndPlayersPanel.transform.position.y * -1);
        originalClosedPosition = closedPosition;
        originalOpenedPosition = openedPosition;
        UpdateSkinColor();
        SetLocalizableString();
    }
    // Update is called once per frame
    void Update()
    {
        if (isMoving)
        {
            // Scaled by 60 so the step equals 220 units per frame at 60 fps, which is 13,200 units
            // per second at any frame rate.
            float speed = 220f * Time.deltaTime * 60f;

            if (isOpened)
            {
                Color newColor = dim.GetComponent<Image>().color;
                if (isDimFading)
                {
                    // Alpha rises by 2.8 per second and is clamped to 0.35 once it goes over; the
                    // fade flag clears when a frame starts with alpha exactly at 0.35.
                    if (newColor.a == 0.35f)
                    {
                        isDimFading = false;
                    }
                    if (newColor.a > 0.35f)
                    {
                        newColor.a = 0.35f;
                    }
                    else
                    {
                        newColor.a += 2.8f * Time.deltaTime;
                    }
                }
                tablesAndPlayersPanel.transform.position = (Vector3)Vector2.MoveTowards(tablesAndPlayersPanel.transform.position, openedPosition, speed);
                // Within 0.001 the panel snaps to the target, so float drift cannot keep isMoving
                // true; on opening, the dim alpha is also set to 0.35.
                if (Vector2.Distance(tablesAndPlayersPanel.transform.position, openedPosition) < 0.001f)
                {
                    isMoving = false;
                    tablesAndPlayersPanel.transform.position = (Vector3)openedPosition;
                    newColor.a = 0.35f;
                }
                // The header receives the same color every frame so its own dim matches the
                // backdrop.
                dim.GetComponent<Image>().color = newColor;
                header.GetComponent<HeaderController>().applyDimColor(newColor);
            }
            else
            {
                if (isDimFading)
                {
                    Color newColor = dim.GetComponent<Image>().color;
                    // While closing, alpha drops by 2.4 per second; the fade flag clears once a
                    // frame starts at or below zero.
                    if (newColor.a <= 0f)
                    {
                        isDimFading = false;
                    }
                    newColor.a -= 2.4f * Time.deltaTime;
                    dim.GetComponent<Image>().color = newColor;
                    header.GetComponent<HeaderController>().applyDimColor(newColor);
                }
                tablesAndPlayersPanel.transform.position = (Vector3)Vector2.MoveTowards(tablesAndPlayersPanel.transform.position, closedPosition, speed);
                if (Vector2.Distance(tablesAndPlayersPanel.transform.position, closedPosition) < 0.001f)
                {
                    isMoving = false;
                    tablesAndPlayersPanel.transform.position = (Vector3)closedPosition;
                    // The panel is hidden only after it has slid back; closePanel has already
                    // hidden the dim, the inner dim and the players panel.
                    tablesAndPlayersPanel.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// tournamentsPanel에서 only Bind 내려온 tables, rankList
    /// </summary>
    public void bindDataSets(List<JSONObject> _tableDataSet, List<string> _rankDataSetKeys, Dictionary<string, JSONObject> _rankDataSet, bool _isFinished)
    {
        // The lists and the dictionary are stored by reference; they must be bound before
        // openPanel, because setTables iterates them.
        tableDataSet = _tableDataSet;
        rankDataSetKeys = _rankDataSetKeys;
        rankDataSet = _rankDataSet;
        isFinished = _isFinished;
    }
    public void openPanel()
    {
        // Resetting all three flags makes Update replay the fade-in and the slide toward
        // openedPosition.
        isDimFading = true;
        isMoving = true;
        isOpened = true;
        dim.gameObject.SetActive(true);
        tablesAndPlayersPanel.gameObject.SetActive(true);
        header.GetComponent<HeaderController>().activateDim();

        setTables();
    }
    public void closePanel(bool immediateClose)
    {
        // Rows are removed first in both modes, so the next openPanel starts from an empty
        // container.
        destroyAllChildren(tablesAndPlayersBodyContainer);

        dim.gameObject.SetActive(false);
        innerDim.gameObject.SetActive(false);
        playersPanel.gameObject.SetActive(false);

        if (immediateClose)
        {
            // Immediate close zeroes the alpha and snaps the panel closed, so a later openPanel
            // fades in from zero.
            Color originalColor = dim.GetComponent<Image>().color;
            dim.GetComponent<Image>().color = new Color(originalColor.r, originalColor.g, originalColor.b, 0);
            isMoving = false;
            tablesAndPlayersPanel.transform.position = (Vector3)closedPosition;
            tablesAndPlayersPanel.gameObject.SetActive(false);
            header.GetComponent<HeaderController>().deactivateDim(true);
        }
        else
        {
            isDimFading = true;
            isMoving = true;
            isOpened = false;
            header.GetComponent<HeaderController>().deactivateDim(false);
        }
    }
    private void destroyAllChildren(Transform parent)
    {
        // GetComponentsInChildren returns the parent itself first and then every active
        // descendant, so starting at 1 spares the container; inactive descendants are not returned
        // and survive, and Destroy takes effect at frame end.
        Transform[] children = parent.GetComponentsInChildren<Transform>();
        if (children != null)
        {
            for (int i = 1; i < children.Length; i++)
            {
                if (children[i] != transform)
                {
                    Destroy(children[i].gameObject);
                }
            }
        }
    }
    /// <summary>
    /// prefab 에 bind 되어온 tables로 table instance 만들기
    /// </summary>
    private void setTables()
    {
        // A finished tournament gets no table rows at all.
        if (isFinished)
        {
            return;
        }
        foreach (JSONObject t in tableDataSet)
        {
            int tableNumber = Format.ToInt(t["tableNumber"]);
            List<JSONObject> ranks = new List<JSONObject>();
            // Collects, in rankDataSetKeys order, the entries that carry isFinished set to false
            // and a tableNumber equal to this table's; every key must exist in rankDataSet.
            foreach (string key in rankDataSetKeys)
            {
                JSONObject r = rankDataSet[key];
                if (r.HasField("isFinished") && !Format.ToBool(r["isFinished"]) && r.HasField("tableNumber") && Format.ToInt(r["tableNumber"]) == tableNumber)
                {
                    ranks.Add(r);
                }
            }

            RectTransform instance = Instantiate(tablePrefab);
            instance.transform.SetParent(tablesAndPlayersBodyContainer);
            instance.transform.localScale = new Vector3(tablesAndPlayersBodyContainer.transform.localScale.x, tablesAndPlayersBodyContainer.transform.localScale.y, tablesAndPlayersBodyContainer.transform.localScale.z);

            instance.GetComponent<TournamentTableController>().tableNumberText.text = Format.ToString(t["tableNumber"]);
            instance.GetComponent<TournamentTableController>().players.text = Format.ToString(t["sitters"]);
            instance.GetComponent<TournamentTableController>().mostChips.text = Format.ToString(t["displayLargestStack"]);
            instance.GetComponent<TournamentTableController>().leastChips.text = Format.ToString(t["displaySmallestStack"]);
            // Besides the display texts, the row receives its table number, its ranks and the
            // shared playersPanel reference.
            instance.GetComponent<TournamentTableController>().tableNumber = tableNumber;
            instance.GetComponent<TournamentTableController>().rankLists = ranks;
            instance.GetComponent<TournamentTableController>().playersPanel = playersPanel;
        }
    }
    public void UpdateSkinColor()
    {
        // The fallback colors apply when colorConfig has no tablesAndPlayers section; the close
        // button image takes the btnClose value.
        if (Global.global.colorConfig == null) return;
        string hightlight = "#102544";
        string textColor = "#ffffff";

        if (Global.global.colorConfig.HasField("tablesAndPlayers"))
        {
            hightlight = Format.ToString(Global.global.colorConfig["tablesAndPlayers"]["bg"]);
            textColor = Format.ToString(Global.global.colorConfig["tablesAndPlayers"]["btnClose"]);
        }
        tablesAndPlayersPanel.GetComponent<Image>().color = (Color32)Format.ParseColor32(hightlight);
        closeBtn.GetComponent<Image>().color = (Color32)Format.ParseColor32(textColor);
    }
    public void SetLocalizableString()
    {
        var tournament = Global.global.langDesktopWebsiteView2["tournament"];
        var common = Global.global.langDesktopWebsiteView2["global-common"];
        string Table = Format.ToString(common["Table"]);
        string Players = Format.ToString(common["Players"]);
        string MostChips = Format.ToString(tournament["MostChips"]);
        string LeastChips = Format.ToString(tournament["LeastChips"]);

        // The title is the localized Table and Players words joined by " / ".
        panelTitle.text = Table + " / " + Players;
        mostChipsLabel.text = MostChips;
        leastChipsLabel.text = LeastChips;
    }
}
