/*
 * Slides a tournament info panel between the position it has at Start and a position mirrored
 * across the y axis, while fading a dim overlay and passing the dim color on to a
 * HeaderController. openPanel and closePanel only set flags and activate or hide objects; Update
 * then moves the panel and changes the dim alpha each frame until the target is reached. bindText
 * turns span markup into TextMeshPro link tags, and OnPointerClick opens a clicked link's id as a
 * URL. Start captures the positions and applies skin colors once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

public class TournamentMoreInfoPanelController : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Set in Start, so it refers to the most recently started instance.
    /// </summary>
    public static TournamentMoreInfoPanelController ctrl;
    public RectTransform dim;
    public RectTransform header;
    public RectTransform moreInfoPanel;
    public RectTransform moreInfoHeaderCloseBtn;
    public TextMeshProUGUI text;
    Vector2 openedPosition;
    Vector2 originalOpenedPosition;
    Vector2 closedPosition;
    Vector2 originalClosedPosition;
    /// <summary>
    /// Set before the Global check, so a first call made while the config is missing still blocks
    /// every later call.
    /// </summary>
    bool isUpdated;
    bool isMoving = false;
    bool isOpened = false;
    bool isDimFading = false;

    // Use this for initialization
    void Start()
    {
        ctrl = this;
        closedPosition = moreInfoPanel.transform.position;
        // The opened spot mirrors y across zero: a closed y of -500 gives an opened y of 500.
        openedPosition = new Vector2(moreInfoPanel.transform.position.x, moreInfoPanel.transform.position.y * -1);
        originalClosedPosition = closedPosition;
        originalOpenedPosition = openedPosition;

        UpdateSkinColor();
    }

    // Update is called once per frame
    void Update()
    {
        if (isMoving)
        {
            // Scaled so the panel moves 220 units per frame at 60 fps, which is 13200 units per
            // second.
            float speed = 220 * Time.deltaTime * 60;
            if (isOpened)
            {
                Color dimColor = dim.GetComponent<Image>().color;
                if (isDimFading)
                {
                    // Exact equality only holds after the clamp below has run. Alpha rises by 2.8
                    // per second, overshoots 0.35, is clamped on the next frame, and fading stops
                    // on the frame after that.
                    if (dimColor.a == 0.35f)
                        isDimFading = false;

                    if (dimColor.a > 0.35f)
                        dimColor.a = 0.35f;
                    else
                        dimColor.a += 2.8f * Time.deltaTime;
                }
                moreInfoPanel.transform.position = Vector2.MoveTowards(moreInfoPanel.transform.position, openedPosition, speed);
                if (Vector2.Distance(moreInfoPanel.transform.position, openedPosition) < 0.001f)
                {
                    isMoving = false;
                    moreInfoPanel.transform.position = openedPosition;
                    // Forces the final alpha in case the panel arrives before the fade has
                    // finished.
                    dimColor.a = 0.35f;
                }
                dim.GetComponent<Image>().color = dimColor;

                // apply color for header
                header.GetComponent<HeaderController>().applyDimColor(dimColor);
            }
            else
            {
                if (isDimFading)
                {
                    Color dimColor = dim.GetComponent<Image>().color;
                    // The check runs before the subtraction, so alpha drops below zero once before
                    // fading stops.
                    if (dimColor.a <= 0)
                        isDimFading = false;

                    dimColor.a -= 2.4f * Time.deltaTime;
                    dim.GetComponent<Image>().color = dimColor;

                    // apply color for header
                    header.GetComponent<HeaderController>().applyDimColor(dimColor);
                }

                moreInfoPanel.transform.position = Vector2.MoveTowards(moreInfoPanel.transform.position, closedPosition, speed);
                if (Vector2.Distance(moreInfoPanel.transform.position, closedPosition) < 0.001f)
                {
                    isMoving = false;
                    moreInfoPanel.transform.position = closedPosition;
                    // The panel is hidden only when the slide ends. The dim object was already
                    // hidden in closePanel, so this fade mostly reaches the header through
                    // applyDimColor.
                    moreInfoPanel.gameObject.SetActive(false);
                }

            }
        }
    }

    public void openPanel()
    {
        isDimFading = true;
        isMoving = true;
        isOpened = true;
        dim.gameObject.SetActive(true);
        moreInfoPanel.gameObject.SetActive(true);

        // Activate dim for header
        header.GetComponent<HeaderController>().activateDim();
    }

    public void closePanel(bool immediateClose = false)
    {
        // Hidden on both paths. Only the immediate path also resets alpha to 0 and skips the
        // animation.
        dim.gameObject.SetActive(false);
        if (immediateClose)
        {
            Color dimColor = dim.GetComponent<Image>().color;
            dim.GetComponent<Image>().color = new Color(dimColor.r, dimColor.g, dimColor.b, 0);

            isMoving = false;
            moreInfoPanel.transform.position = closedPosition;
            moreInfoPanel.gameObject.SetActive(false);

            // Deactivate dim for header immediately
            header.GetComponent<HeaderController>().deactivateDim(true);
        }
        else
        {
            isDimFading = true;
            isMoving = true;
            isOpened = false;

            // Deactivate dim for header
            header.GetComponent<HeaderController>().deactivateDim(false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Any exception from the link lookup or from opening the URL is swallowed, so the click
        // simply does nothing.
        try
        {
            // A null camera is passed to the link lookup, which fits a screen-space overlay
            // canvas.
            if (gameObject.activeSelf && eventData.rawPointerPress == text.gameObject)
            {
                int linkIndex = TMP_TextUtilities.FindIntersectingLink(text, Input.mousePosition, null);
                if (linkIndex != -1)
                { // was a link clicked?
                    TMP_LinkInfo linkInfo = text.textInfo.linkInfo[linkIndex];

                    // open the link id as a url, which is the metadata we added in the text field
                    if (linkInfo.GetLinkID().Length > 0)
                        Application.OpenURL(linkInfo.GetLinkID());
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public void bindText(string textToBind)
    {
        text.GetComponent<TextMeshProUGUI>().text = MigrateMsg(textToBind);
    }

    string MigrateMsg(string textToBind)
    {
        // Every double quote is removed first, so the link ids built below carry the URL without
        // its original quotes.
        string text = textToBind.Replace("\"", "");

        string patternStyle = "(<span\\s)[a-zA-Z0-9-_\\.\\/\\?=&\\\"\\s\\:]+[>$]";
        string patternUrl = @"(https?:\/\/|www\.)[a-zA-Z0-9-_\.\/\?=&]+";
        RegexOptions options = RegexOptions.Multiline;
        List<string> listOne = new List<string>();
        List<string> listTwo = new List<string>();

        // Each span open tag is paired by index with the first URL found in it; a tag with no URL
        // gets an empty link id.
        foreach (Match m in Regex.Matches(text, patternStyle, options))
        {
            listOne.Add(m.Value);

            string replacementUrl = "<link=\"%1\">";
            Match mInner = Regex.Match(m.Value, patternUrl);
            listTwo.Add(replacementUrl.Replace("%1", mInner.Success ? mInner.Value : string.Empty));
        }

        for (int i = 0; i < listOne.Count; i++)
        {
            // Replace swaps every occurrence, so identical span tags are all handled on the first
            // matching pass.
            text = text.Replace(listOne[i], listTwo[i] + "<color=#00B3ED><u>");
            // All closing tags are replaced on the first iteration. They change only when at least
            // one opening tag matched.
            text = text.Replace("</span>", "</u></color></link>");
        }

        // These are literal backslash-letter pairs, not control characters. Any backslashes still
        // left after them are removed.
        text = text.Replace("\\n", "<br>");
        text = text.Replace("\\t", string.Empty);
        text = text.Replace("\\", string.Empty);

        return text;
    }

    // update ui colors from skin
    public void UpdateSkinColor()
    {
        if (isUpdated)
            return;

        isUpdated = true;
        if (Global.global != null && Global.global.colorConfig != null)
        {
            string bgColor = "#102544";
            string iconColor = "#ffffff";

            // Without a "moreInfo" section, the defaults above are used. When the section exists,
            // both keys are read and the defaults are replaced.
            if (Global.global.colorConfig.HasField("moreInfo"))
            {
                var moreInfos = Global.global.colorConfig["moreInfo"];

                bgColor = Format.ToString(moreInfos["bg"]);
                iconColor = Format.ToString(moreInfos["btnClose"]);
            }

            // update close panel background color
            moreInfoPanel.GetComponentInChildren<Image>().color = Format.ParseColor32(bgColor);

            // update close btn
            moreInfoHeaderCloseBtn.GetComponentInChildren<Image>().color = Format.ParseColor32(iconColor);
        }
    }
}
