/*
 * Fills a bounty table row from prize data that holds the entry count, remaining entries and
 * display bounty. It marks the row as untouched when both counts match, and otherwise greys it and
 * shows the icon. updateBountyTableInfo only stores new data, so updateData must follow it to
 * refresh the labels.
 */
using System;
using TMPro;
using UnityEngine;

public class MysteryBountyTableInfoBoxController : MonoBehaviour
{
    readonly string entriesDefaultColor = "#ffffff";
    readonly string entriesCheckedColor = "#999999";

    public TextMeshProUGUI entriesLabel;
    public Transform icon;
    public Transform remainedEntriesTransform;
    public TextMeshProUGUI remainedEntriesLabel;
    public TextMeshProUGUI prizeLabel;

    public JSONObject bountyPrizesData;

    /// <summary>
    /// Stores the data and refreshes the labels at once.
    /// </summary>
    public void initPrizeBox(JSONObject bountyPrizesData_)
    {
        bountyPrizesData = bountyPrizesData_;

        updateData();
    }

    public void updateData()
    {
        if (bountyPrizesData.HasField("entries"))
        {
            entriesLabel.SetText(String.Format("{0}x", Format.ToString(bountyPrizesData["entries"])));
        }

        if (bountyPrizesData.HasField("remainedEntries"))
        {
            remainedEntriesLabel.SetText(String.Format("{0}x", Format.ToString(bountyPrizesData["remainedEntries"])));
        }

        if (bountyPrizesData.HasField("displayBounty"))
        {
            prizeLabel.SetText(Format.ToString(bountyPrizesData["displayBounty"]));
        }

        // Runs even when the fields are missing; setEntryLabel parses both values as integers.
        setEntryLabel(Format.ToString(bountyPrizesData["entries"]), Format.ToString(bountyPrizesData["remainedEntries"]));
    }

    public void setEntryLabel(string entries, string remainedEntries)
    {
        // Equal counts mean none were used: the label stays white and the icon is hidden.
        // Otherwise the label turns grey, the icon is shown, and the remaining count is shown only
        // when it is not 0.
        if (int.Parse(entries) == int.Parse(remainedEntries))
        {
            entriesLabel.color = Format.ParseColor32(entriesDefaultColor);

            icon.gameObject.SetActive(false);
        }
        else 
        {
            if (int.Parse(remainedEntries) == 0)
            {
                remainedEntriesTransform.gameObject.SetActive(false);
            }
            else
            {
                remainedEntriesTransform.gameObject.SetActive(true);
            }

            entriesLabel.color = Format.ParseColor32(entriesCheckedColor);

            icon.gameObject.SetActive(true);
        }
    }

    public void updateBountyTableInfo(JSONObject bountyPrizesData_)
    {
        // Only stores the data; the labels keep their old values until updateData is called.
        bountyPrizesData = bountyPrizesData_;
    }
}
