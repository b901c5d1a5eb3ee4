/*
 * Shows a popup listing up to 20 mystery bounty prizes in two lines. showBountyTableInfoPopup caps
 * the count and creates or reuses one instantiated box per prize. It positions each box through
 * getPrizeInfoBoxPos_, which asks getLineWithIdx_ how the count splits between the lines. It then
 * sets the title labels and shifts the container by the size of the first line. Created boxes stay
 * in prizeInfoBoxList across shows until clearObjects destroys them, and a click on the popup's
 * own background object closes it.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EventSystem = UnityEngine.EventSystems;

public class CommonUiMysteryBountyTableInfoPopup : MonoBehaviour, EventSystem.IPointerClickHandler {
    public static CommonUiMysteryBountyTableInfoPopup mysteryBountyTableInfoPopup;

    public RectTransform mysteryBountyTableInfoPopupPanel;
    public RectTransform smallTitleBar;
    public RectTransform bigTitleBar;
    public TextMeshProUGUI st_entriesLabel;
    public TextMeshProUGUI st_remainingLabel;
    public TextMeshProUGUI st_bountyLabel;
    public TextMeshProUGUI bt_entriesLabel_1;
    public TextMeshProUGUI bt_remainingLabel_1;
    public TextMeshProUGUI bt_bountyLabel_1;
    public TextMeshProUGUI bt_entriesLabel_2;
    public TextMeshProUGUI bt_remainingLabel_2;
    public TextMeshProUGUI bt_bountyLabel_2;
    public RectTransform bountyTableInfoBox;
    public RectTransform bountyTableInfoNode;

    /// <summary>
    /// Instantiated prize boxes in creation order, with index i holding prize i. Set to null by
    /// DestroyBountyPrizeList and recreated on the next create.
    /// </summary>
    private List<RectTransform> prizeInfoBoxList = new List<RectTransform>();
    private List<JSONObject> bountyPrizes;
    /// <summary>
    /// Number of prizes shown, capped at 20. createPrizeInfoBox reads it for positioning, so it
    /// must be set before boxes are created.
    /// </summary>
    private int maxCnt;

    /// <summary>
    /// Vertical step between rows in a line; OFFSET_NODE_POS_Y moves the container up by the same
    /// amount for each row beyond the first.
    /// </summary>
    private readonly float SPACING_POS_Y = -34F;
    private readonly float NODE_FIRST_POS_Y = -560F;
    private readonly float OFFSET_NODE_POS_Y = 34F;
    private readonly String PREFIX_PRIZE_INFO_BOX_NAME = "Bounty Table Info Box";

    #region public method

    public void showBountyTableInfoPopup(List<JSONObject> bountyPrizes_) {
        this.bountyPrizes = bountyPrizes_;
        this.maxCnt = (this.bountyPrizes.Count > 20) ? 20 : this.bountyPrizes.Count;
        // Boxes are created only on the first show. Later shows reuse them, add any missing ones
        // and hide the rows beyond the current count.
        if (this.prizeInfoBoxList == null || this.prizeInfoBoxList.Count == 0) {
            for (var i = 0; i < this.maxCnt; i++) {
                createPrizeInfoBox(i + 1, this.bountyPrizes[i]);
            }
        }
        else {
            for (var i = 0; i < this.maxCnt; i++) {
                if (i >= this.prizeInfoBoxList.Count) {
                    createPrizeInfoBox(i + 1, this.bountyPrizes[i]);
                    continue;
                }
                this.prizeInfoBoxList[i].gameObject.SetActive(true);
                this.prizeInfoBoxList[i].GetComponent<MysteryBountyTableInfoBoxController>().initPrizeBox(this.bountyPrizes[i]);
                this.prizeInfoBoxList[i].transform.localPosition = this.getPrizeInfoBoxPos_(i + 1, this.maxCnt);
            }
            for (var i = this.maxCnt; i < this.prizeInfoBoxList.Count; i++) {
                this.prizeInfoBoxList[i].gameObject.SetActive(false);
            }
        }

        var langGameView = Global.global.langGameView;
        // Exactly one prize uses the small title bar; every other count, zero included, uses the
        // big bar with one label set per line.
        if (maxCnt == 1) {
            st_entriesLabel.SetText(Format.ToString(langGameView["common"]["start"]));
            st_remainingLabel.SetText(Format.ToString(langGameView["common"]["remaining"]));
            st_bountyLabel.SetText(Format.ToString(langGameView["statistics"]["bounty"]["text"]));
            smallTitleBar.gameObject.SetActive(true);
            bigTitleBar.gameObject.SetActive(false);
        }
        else {
            bt_entriesLabel_1.SetText(Format.ToString(langGameView["common"]["start"]));
            bt_remainingLabel_1.SetText(Format.ToString(langGameView["common"]["remaining"]));
            bt_bountyLabel_1.SetText(Format.ToString(langGameView["statistics"]["bounty"]["text"]));
            bt_entriesLabel_2.SetText(Format.ToString(langGameView["common"]["start"]));
            bt_remainingLabel_2.SetText(Format.ToString(langGameView["common"]["remaining"]));
            bt_bountyLabel_2.SetText(Format.ToString(langGameView["statistics"]["bounty"]["text"]));
            smallTitleBar.gameObject.SetActive(false);
            bigTitleBar.gameObject.SetActive(true);
        }
        this.mysteryBountyTableInfoPopupPanel.gameObject.SetActive(true);
        this.AdjustPositionOfBountyTableInfoNode(this.maxCnt);
    }
    public void hideBountyTableInfoPopup() {
        this.closeBountyTableInfoPopup();
    }
    public void closeBountyTableInfoPopup() {
        this.mysteryBountyTableInfoPopupPanel.gameObject.SetActive(false);
    }

    public void createPrizeInfoBox(int idx, JSONObject bountyPrizeData_) {
        var prizeInfoBox = Instantiate(this.bountyTableInfoBox);
        // Named with its 1-based position, e.g. "Bounty Table Info Box_3".
        prizeInfoBox.name = string.Format("{0}_{1}", this.PREFIX_PRIZE_INFO_BOX_NAME, idx.ToString());
        prizeInfoBox.transform.SetParent(this.bountyTableInfoNode);
        prizeInfoBox.GetComponent<MysteryBountyTableInfoBoxController>().initPrizeBox(bountyPrizeData_);
        // Exceptions while positioning or scaling are swallowed, so the box is still initialised
        // and added to the list.
        try {
            prizeInfoBox.transform.localPosition = this.getPrizeInfoBoxPos_(idx, this.maxCnt);
            prizeInfoBox.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
        catch (Exception) {
        }

        if (this.prizeInfoBoxList == null) {
            this.prizeInfoBoxList = new List<RectTransform>();
        }

        this.prizeInfoBoxList.Add(prizeInfoBox);
    }

    public void updateBountyTableInfo(List<JSONObject> bountyPrizes_) {
        this.bountyPrizes = bountyPrizes_;
        this.maxCnt = (this.bountyPrizes.Count > 20) ? 20 : this.bountyPrizes.Count;

        // Refreshes the data of existing boxes without creating, repositioning or hiding any;
        // bountyPrizes_ needs at least as many entries as there are boxes.
        for (var i = 0; i < this.prizeInfoBoxList.Count; i++) {
            this.prizeInfoBoxList[i].GetComponent<MysteryBountyTableInfoBoxController>().initPrizeBox(this.bountyPrizes[i]);
        }
    }
    public void clearObjects() {
        this.DestroyBountyPrizeList();
    }

    public void OnPointerClick(EventSystem.PointerEventData eventData) {
        // Only a hit on the object named MysteryBountyTableInfoPopup closes the popup, so clicks
        // on boxes or title bars inside it do nothing here.
        if (eventData.pointerCurrentRaycast.gameObject.name == "MysteryBountyTableInfoPopup" && this.mysteryBountyTableInfoPopupPanel.gameObject.activeSelf) {
            this.hideBountyTableInfoPopup();
        }
    }

    public bool isOpenedSnapshotPopup() {
        return this.mysteryBountyTableInfoPopupPanel.gameObject.activeSelf;
    }
    #endregion
    #region private method
    private void DestroyBountyPrizeList() {
        try {
            foreach (var item in this.prizeInfoBoxList) {
                Destroy(item.gameObject);
            }
            // Nulling the list lets the next show or create start a fresh one.
            this.prizeInfoBoxList = null;
        }
        catch (Exception) {
        }
    }
    private Vector3 getPrizeInfoBoxPos_(int idx_, int maxCnt_) {
        var xPos = 0F;
        var yPos = 0F;
        var posInfoObj = this.getLineWithIdx_(idx_, maxCnt_);

        // The position table has one row per line, holding that line's x and starting y.
        xPos = inc_position.POS_MYSTERY_BOUNTY_TABLE_INFO_PRIZE[Format.ToInt(posInfoObj["lineNum"]) - 1, 0];
        yPos = inc_position.POS_MYSTERY_BOUNTY_TABLE_INFO_PRIZE[Format.ToInt(posInfoObj["lineNum"]) - 1, 1];
        var prevCnt = 0;
        var lineInIdx = 0;
        if (Format.ToInt(posInfoObj["lineNum"]) > 1) {
            for (var i = 0; i < Format.ToInt(posInfoObj["lineNum"]) - 1; i++) {
                prevCnt += Format.ToInt(posInfoObj["lineArr"][i]);
            }

            lineInIdx = idx_ - prevCnt - 1;
        }
        else {
            lineInIdx = idx_ - 1;
        }

        yPos += (lineInIdx * this.SPACING_POS_Y);

        return new Vector3(xPos, yPos);
    }
    private JSONObject getLineWithIdx_(int idx_, int maxCnt_) {
        var lineArr = new int[2];
        var lineCount = 2;
        var cntInLineAvg = 0;
        var returnObj = new JSONObject(JSONObject.Type.OBJECT);
        // Returns null for an index past the count.
        if (idx_ > maxCnt_) {
            return null;
        }

        cntInLineAvg = maxCnt_ / 2;
        lineArr[0] = cntInLineAvg;
        lineArr[1] = cntInLineAvg;
        // The odd prize goes to the first line. For 5, each line starts at 2 and the remainder of
        // 1 makes the split 3 and 2; 20 gives 10 and 10.
        var remainCnt = (int)(maxCnt_ % lineCount);
        for (var i = 0; i < lineArr.Length; i++) {
            lineArr[i] += remainCnt > 0 ? 1 : 0;
            remainCnt--;
        }

        var idxInLine = 1;
        var prevCnt = 0;
        for (var i = 0; i < lineArr.Length; i++) {
            prevCnt += lineArr[i];
            if (idx_ <= prevCnt) {
                idxInLine += i;
                break;
            }
        }

        var lineObjArr = new JSONObject(JSONObject.Type.ARRAY);
        for (var i = 0; i < lineArr.Length; i++) {
            lineObjArr.Add(lineArr[i]);
        }

        returnObj.AddField("lineArr", lineObjArr);
        returnObj.AddField("lineNum", idxInLine);

        return returnObj;
    }
    private void AdjustPositionOfBountyTableInfoNode(int maxCnt_) {
        var posInfoObj = this.getLineWithIdx_(0, maxCnt_);
        // Index 0 is passed only to get the split. The container starts at -560 and moves up 34
        // per extra row in the first line: 5 prizes give -560 + 2 * 34 = -492.
        var translatePos = this.NODE_FIRST_POS_Y + (Format.ToInt(posInfoObj["lineArr"][0]) - 1) * this.OFFSET_NODE_POS_Y;
        this.bountyTableInfoNode.transform.localPosition = new Vector2(-13F, translatePos);
    }
    #endregion
}
