/*
 * A tournament prize list that slides in over a dimmed backdrop. `Start` stores the instance in
 * the static `ctrl` field, takes the panel's current position as closed, and derives the open
 * position from it. It also applies skin colours and the localized title. `openPanel` and
 * `closePanel` only set flags and activate or deactivate objects; `Update` then moves the panel
 * toward its target each frame and fades the dim alpha, mirroring the colour to the header.
 * `bindDataSets` must run before `openPanel`, because `setAllPrizesDatas` reads the bound list.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentAllPrizesPanelController : MonoBehaviour
{
    /// <summary>
    /// Assigned in `Start`, so it is null until then; if there are several instances, the one whose
    /// `Start` ran last is stored.
    /// </summary>
    public static TournamentAllPrizesPanelController ctrl;
    public RectTransform dim;
    public RectTransform header;

    //allPrizesPanel
    public RectTransform allPrizesPanel;
    public RectTransform closeBtn;
    public TextMeshProUGUI prizesText;
    public Text allPrizesTitle;

    /// <summary>
    /// All three flags start true, so `Update` runs an opening animation from the first frame
    /// unless `closePanel` is called.
    /// </summary>
    private bool isDimFading = true;
    private bool isMoving = true;
    private bool isOpened = true;

    private Vector2 openedPosition;
    private Vector2 originalOpenedPosition;
    private Vector2 closedPosition;
    private Vector2 originalClosedPosition;

    private List<JSONObject> prizeOrderDataSet;

    private void Start()
    {
        ctrl = this;

        closedPosition = allPrizesPanel.transform.position;
        // The open position mirrors the closed one across y = 0 in world space; for example, a
        // closed y of -300 gives an open y of 300.
        openedPosition = new Vector2(allPrizesPanel.transform.position.x, allPrizesPanel.transform.position.y * -1);
        originalClosedPosition = closedPosition;
        originalOpenedPosition = openedPosition;
        
        UpdateSkinColor();
        SetLocalizableString();
    }

    private void Update()
    {        
        if (isMoving)
        {
            // A step of 220 units per frame at 60 fps; for example, a `deltaTime` of 1/60 gives
            // 220 * (1/60) * 60 = 220, so travel speed does not depend on frame rate.
            float speed = 220 * Time.deltaTime * 60;
            if (isOpened)
            {                
                Color color = dim.GetComponent<Image>().color;
                if (isDimFading)
                {                    
                    // The dim alpha rises at 2.8 per second and is clamped to 0.35, which is the
                    // open backdrop opacity.
                    if (color.a == 0.35f)
                    {
                        isDimFading = false;
                    }

                    if (color.a > 0.35f)
                    {
                        color.a = 0.35f;
                    }
                    else
                    {
                        color.a += 2.8f * Time.deltaTime;
                    }
                }

                allPrizesPanel.transform.position = Vector2.MoveTowards(allPrizesPanel.transform.position, openedPosition, speed);

                // Once the panel is within 0.001 of its target, it snaps there, stops moving, and
                // has its alpha forced to 0.35 whatever the fade reached.
                if (Vector2.Distance(allPrizesPanel.transform.position, openedPosition) < 0.001f)
                {
                    isMoving = false;
                    allPrizesPanel.transform.position = openedPosition;
                    color.a = 0.35f;
                }

                // The header gets the same colour so the dim covers it as well.
                dim.GetComponent<Image>().color = color;
                header.GetComponent<HeaderController>().applyDimColor(color);
            }
            else
            {
                if (isDimFading)
                {
                    Color color = dim.GetComponent<Image>().color;
                    // Fades out at 2.4 per second; the check against zero runs before the
                    // subtraction.
                    if (color.a <= 0)
                    {
                        isDimFading = false;
                    }
                    color.a -= 2.4f * Time.deltaTime;
                    dim.GetComponent<Image>().color = color;
                    header.GetComponent<HeaderController>().applyDimColor(color);

                }

                allPrizesPanel.transform.position = Vector2.MoveTowards(allPrizesPanel.transform.position, closedPosition, speed);

                if (Vector2.Distance(allPrizesPanel.transform.position, closedPosition) < 0.001f)
                {
                    isMoving = false;

                    allPrizesPanel.transform.position = closedPosition;
                    // The panel is deactivated only after it reaches the closed position.
                    allPrizesPanel.gameObject.SetActive(false);
                }
            }
        }
    }

    public void bindDataSets(List<JSONObject> _prizeOrderDataSet)
    {
        prizeOrderDataSet = _prizeOrderDataSet;
    }

    public void openPanel()
    {
        isDimFading = true;
        isMoving = true;
        isOpened = true;

        dim.gameObject.SetActive(true);
        allPrizesPanel.gameObject.SetActive(true);
        header.GetComponent<HeaderController>().activateDim();

        setAllPrizesDatas();
    }

    public void closePanel(bool immediateClose)
    {
        // The dim object is hidden at once in both branches.
        dim.gameObject.SetActive(false);

        if (immediateClose)
        {
            //dim
            Color color = dim.GetComponent<Image>().color;
            // The alpha is reset to zero so the next open fades in from fully transparent.
            dim.GetComponent<Image>().color = new Color(color.r, color.g, color.b, 0);

            isMoving = false;
            allPrizesPanel.transform.position = closedPosition;
            allPrizesPanel.gameObject.SetActive(false);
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

    private void setAllPrizesDatas()
    {
        prizesText.text = "";
        // Builds one line per prize, joined with TextMeshPro `<br>` tags; for example, two entries
        // give "Place 1: A<br>Place 2: B", with "Place" taken from the localization table.
        for (int i = 0; i < prizeOrderDataSet.Count; i++)
        {
            if (i != 0)
            {
                prizesText.text += "<br>";
            }

            string strPlace = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["Place"]);
            string currentPlace = Format.ToString(prizeOrderDataSet[i]["place"]);
            string displayAward = Format.ToString(prizeOrderDataSet[i]["displayAward"]);
            prizesText.text += strPlace + " " + currentPlace + ": " + displayAward;
        }
    }

    public void UpdateSkinColor()
    {
        // Without a colour config the panel and the close button keep the colours set on the
        // prefab.
        if (Global.global.colorConfig == null)
        {
            return;
        }

        // Defaults used when the config has no "allPrizes" section.
        string bgPanelHexCode = "#102544";
        string btnClose = "#ffffff";

        if (Global.global.colorConfig.HasField("allPrizes"))
        {
            bgPanelHexCode = Format.ToString(Global.global.colorConfig["allPrizes"]["bg"]);
            btnClose = Format.ToString(Global.global.colorConfig["allPrizes"]["btnClose"]);
        }
        this.allPrizesPanel.GetComponent<Image>().color = Format.ParseColor32(bgPanelHexCode);
        this.closeBtn.GetComponent<Image>().color = Format.ParseColor32(btnClose);
    }

    public void SetLocalizableString()
    {
        if (Global.global.langDesktopWebsiteView2 == null)
        {
            return;
        }

        // The localized title is shown in upper case.
        allPrizesTitle.text = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["AllPrizes"]).ToUpper();
    }
}
