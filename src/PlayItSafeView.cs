/*
 * Drives a panel that slides in to offer the local player a "play it safe" chip amount, or to show
 * a waiting message to everyone else. showPlayItSafeIt opens the layer. When it is given server
 * actions, it reads the offered chip amount, labels the run button and starts a countdown that
 * ticks once per second; without actions it shows the observer panel. While isMoving is set,
 * Update moves moveTransform toward the center or hidden marker. Reaching the center starts the
 * glow; reaching the hidden marker stops the timer, hides both panels and deactivates the object.
 * The run button, the no button and an expired countdown each send a selection through
 * GamesApiSelection.
 */
using UnityEngine;
using UnityEngine.UI;
using static lib_pokerrule;
using static lib_sound;
using TMPro;

public class PlayItSafeView : MonoBehaviour
{
    public RectTransform playerPanel;
    public RectTransform bgImg;
    public RectTransform observerPanel;
    public RectTransform infoLabel;
    public RectTransform waitingLabel;
    public RectTransform timeLabel;
    public RectTransform noBtnLabel;
    public RectTransform runBtnLabel;
    public RectTransform noBtn;
    public RectTransform runBtn;
    public RectTransform moveTransform;
    public RectTransform centerPosTransform;
    public RectTransform hidePosTransform;
    public RectTransform glowAnimations;
    private Animator glowAnimator;
    private Sprite glowDefaultImg;

    public bool isOpened = false;
    private int timeout;
    public long playItSafeAmount;

    int channel = -1;

    /// <summary>
    /// Uses the channel set by onChannel when there is one, otherwise the channel of the nearest
    /// parent gameModel.
    /// </summary>
    public int getId()
    {
        if (this.channel < 0)
            return this.GetComponentInParent<gameModel>().channel;
        else
            return this.channel;
    }


    public void onChannel(int _channel)
    {
        this.channel = _channel;
        // Only the channel equal to Kpoker.kpoker.gameChannel keeps the view active; any other
        // channel hides it, which also stops Update from running.
        if (this.channel == Kpoker.kpoker.gameChannel)
        {
            this.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    private bool isMoving;
    private Vector2 openedPosition;
    private Vector2 closedPosition;

    private void Start()
    {
        if (this.channel < 0)
            this.channel = this.GetComponentInParent<gameModel>().channel;
        SetLocalizableString();
        closedPosition = hidePosTransform.transform.localPosition;
        openedPosition = centerPosTransform.transform.localPosition;
        glowAnimator = glowAnimations.GetComponent<Animator>();
        glowDefaultImg = glowAnimations.GetComponent<Image>().sprite;
    }

    private void Update()
    {
        if (isMoving)
        {
            // The step scales with frame time: at 60 frames per second deltaTime is about 1/60, so
            // 100 * (1/60) * 60 gives 100 units per frame, or 6000 units per second.
            var dest = 100 * Time.deltaTime * 60;
            if (isOpened)
            {
                moveTransform.transform.localPosition = Vector2.MoveTowards(moveTransform.transform.localPosition, openedPosition, dest);

                if (Vector2.Distance(moveTransform.transform.localPosition, openedPosition) < 0.001f)
                {
                    isMoving = false;
                    moveTransform.transform.localPosition = openedPosition;
                    startGlowAnimation();

                }
            }
            else
            {
                moveTransform.transform.localPosition = Vector2.MoveTowards(moveTransform.transform.localPosition, closedPosition, dest);

                if (Vector2.Distance(moveTransform.transform.localPosition, closedPosition) < 0.001f)
                {
                    isMoving = false;
                    moveTransform.transform.localPosition = closedPosition;
                    stopTimer();
                    playerPanel.gameObject.SetActive(false);
                    observerPanel.gameObject.SetActive(false);
                    stopGlowAnimation();
                    this.gameObject.SetActive(false);
                }
            }
        }
    }

    public void OnClickInfoIcon()
    {
        Application.OpenURL(Format.ToString(Global.global.websiteConfig["siteUrl"]["game"]["playItSafeInfo"]));
    }

    public void OnClickNoButton()
    {
        if (!isOpened) return;
        // Calling showPlayItSafeIt with no actions stops the countdown and switches to the
        // observer panel before the choice is sent, so the layer stays open showing the waiting
        // message.
        showPlayItSafeIt();
        GamesApiSelection.gamesApiSelection.sendMessage_Selection(this.getId(), "NoPlayItSafe", -1, "");
    }

    public void OnClickRunButton()
    {
        if (!isOpened) return;
        showPlayItSafeIt();
        GamesApiSelection.gamesApiSelection.sendMessage_Selection(this.getId(), "PlayItSafe", playItSafeAmount, "");
    }

    private void openLayer()
    {
        isOpened = true;
        isMoving = true;
    }

    public void closeLayer()
    {
        isOpened = false;
        isMoving = true;
    }

    /// <summary>
    /// Serves both roles: with actions it shows the player panel and the countdown, with null it
    /// shows only the observer panel. The object is activated after openLayer because Update does
    /// not run on an inactive object, and closing leaves it inactive.
    /// </summary>
    public void showPlayItSafeIt(JSONObject actions = null, int timeout = 3)
    {
        openLayer();
        stopTimer();
        this.gameObject.SetActive(true);
        if (actions != null)
        {
            for (int i = 0; i < actions.Count; i++)
            {
                // Only the first action flagged PlayItSafe that carries a chip field is used. If
                // none matches, playItSafeAmount and the run button label keep their earlier
                // values.
                if (Format.ToString(actions[i]["flag"]) == "PlayItSafe" && actions[i].HasField("chip"))
                {
                    playItSafeAmount = Format.ToLong(actions[i]["chip"]);
                    string amount = Format.ToString(Global.global.langGameView["playItSafe"]["take-now"]);
                    amount = amount.Replace("%1", Format.CentLongFlexFormatWithCent(playItSafeAmount, true, -1)).ToUpper();
                    runBtnLabel.GetComponent<TextMeshProUGUI>().SetText(amount);
                    break;
                }
            }
            runTimer(timeout);
            playerPanel.gameObject.SetActive(true);
            observerPanel.gameObject.SetActive(false);
        }
        else
        {
            playerPanel.gameObject.SetActive(false);
            observerPanel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Any running countdown is cancelled first, so repeated calls never stack two updateTimer
    /// invocations. The label shows the full value at once, and updateTimer first runs one second
    /// later.
    /// </summary>
    private void runTimer(int timeout)
    {
        stopTimer();
        this.timeout = timeout;
        timeLabel.GetComponent<TextMeshProUGUI>().SetText(this.timeout.ToString());
        InvokeRepeating("updateTimer", 1, 1);
    }

    /// <summary>
    /// With the default timeout of 3, the label reads 3 and then 2, 1 and 0 at one-second ticks,
    /// and the layer closes on 0. A timeout of 0 stays at 0 on the first tick and closes then.
    /// </summary>
    private void updateTimer()
    {
        if (timeout > 0)
            timeout--;
        timeLabel.GetComponent<TextMeshProUGUI>().SetText(timeout.ToString());
        if (timeout == 0)
        {
            stopTimer();
            closeLayer();
            // When the countdown runs out, the layer closes and a NoPlayItSafe selection is sent.
            GamesApiSelection.gamesApiSelection.sendMessage_Selection(this.getId(), "NoPlayItSafe", -1, "");
        }
    }

    private void stopTimer()
    {
        CancelInvoke("updateTimer");
    }

    public void startGlowAnimation()
    {
        glowAnimator.SetTrigger("Glow_Run");
    }

    public void stopGlowAnimation()
    {
        glowAnimations.GetComponent<Image>().sprite = glowDefaultImg;
    }

    public void SetLocalizableString()
    {
        infoLabel.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langGameView["playItSafe"]["want-to-play-it-safe"]));
        waitingLabel.GetComponent<TextMeshProUGUI>().SetText(Format.replaceNewLine(Format.ToString(Global.global.langGameView["playItSafe"]["waiting-msg"])));
        noBtnLabel.GetComponent<TextMeshProUGUI>().SetText(Format.ToString(Global.global.langGameView["runittwice"]["no"]).ToUpper());
    }
}
