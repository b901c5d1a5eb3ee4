/*
 * Animates a switch-style Toggle. When on, the handle moves to the mirror of its starting position
 * and the track takes the active color; when off, both return to their starting values.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchToggle : MonoBehaviour
{
    public RectTransform handle;
    private Toggle nlPl;
    private Vector2 handlePosition;
    public Color backGroundActiveColor;
    private Image backgroundImage;
    private Color backgroundDefaultColor;
    private bool isUpdated;

    // Start is called before the first frame update
    private void Start()
    {
    }

    private void Awake()
    {
        // Runs first, so the skin's active color is set before the initial OnSwitch call.
        UpdateSkinColor();

        nlPl = GetComponent<Toggle>();
        // The starting position is the off position; for example, (-20, 0) when off becomes (20,
        // 0) when on.
        handlePosition = handle.anchoredPosition;

        backgroundImage = handle.transform.parent.GetComponent<Image>();
        backgroundDefaultColor = backgroundImage.color;

        nlPl.onValueChanged.AddListener(OnSwitch);
        // The off state already matches the starting layout, so only a toggle that starts on needs
        // updating.
        if (nlPl.isOn) OnSwitch(true);
    }

    private void OnSwitch(bool on)
    {
        handle.anchoredPosition = on ? handlePosition * -1 : handlePosition;
        backgroundImage.color = on ? backGroundActiveColor : backgroundDefaultColor;
    }

    public void UpdateSkinColor()
    {
        if (isUpdated)
            return;

        isUpdated = true;
        if (Global.global.colorConfig != null)
        {
            var switchColor = "#ff0000";

            if (Global.global.colorConfig.HasField("common"))
                switchColor = Format.ToString(Global.global.colorConfig["common"]["buttonBg"]);

            backGroundActiveColor = Format.ParseColor32(switchColor);
        }
    }
}
