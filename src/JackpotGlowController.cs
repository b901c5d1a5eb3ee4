/*
 * Pulses the sprite's alpha from 0 up to 1 and back down three times after
 * startJackpotGlowAnimation, then stops by itself. The work happens in Update, which does nothing
 * while the animation flag is off. stopTimersAndAnimations ends the effect early and sets the
 * sprite to opaque black.
 */
using UnityEngine;

public class JackpotGlowController : MonoBehaviour
{
    private bool isJackpotGlowAnimationOn;
    private bool isJackpotGlowing; // When it's true, increases alpha value. false, decreases alpha value
    private int jackpotGlowCount;
    private SpriteRenderer jackpotTableSpriteRenderer;
    private Color jackpotTableColor;

    // Start is called before the first frame update
    void Start() {
        isJackpotGlowAnimationOn = false;
        isJackpotGlowing = false;
        jackpotGlowCount = 0;

        jackpotTableSpriteRenderer = GetComponent<SpriteRenderer>();
        // Keeps the sprite's starting RGB; the animation changes only the alpha of this copy and
        // writes it back each frame.
        jackpotTableColor = GetComponent<SpriteRenderer>().color;
    }

    // Update is called once per frame
    void Update() {

        if (isJackpotGlowAnimationOn) {  // Glow Animation
            // count for how many times alpha go 0.0 to 1.0, 1.0 to 0.0

            if (jackpotGlowCount == 0) {
                // The first animated frame only sets up three cycles and zero alpha. The color is
                // applied from the next frame on.
                jackpotGlowCount = 3;
                isJackpotGlowing = true;
                jackpotTableColor.a = 0.0f;
            } else {

                if (isJackpotGlowing) { // Increase
                    // At 2.0 per second, each half-cycle takes about 0.5 seconds, so three full
                    // pulses take about 3 seconds. Alpha can overshoot 1 or 0 by one frame's step
                    // before the direction flips.
                    jackpotTableColor.a += Time.deltaTime * 2.0f;

                    if (jackpotTableColor.a >= 1.0f) {
                        isJackpotGlowing = false;
                    }

                } else { // Decrease
                    jackpotTableColor.a -= Time.deltaTime * 2.0f;

                    if (jackpotTableColor.a <= 0) {
                        jackpotGlowCount--;

                        if (jackpotGlowCount == 0) {
                            isJackpotGlowAnimationOn = false;
                        } else {
                            isJackpotGlowing = true;
                        }
                    }

                }

                jackpotTableSpriteRenderer.color = jackpotTableColor;
            }
        }
    }

    public void startJackpotGlowAnimation() {
        isJackpotGlowAnimationOn = true;
    }

    public void stopTimersAndAnimations() {
        initializeAnimationVariables();

        void initializeAnimationVariables() {
            isJackpotGlowAnimationOn = false;
            jackpotTableSpriteRenderer.color = new Color(0.0f, 0.0f, 0.0f);
        }
    }
}
