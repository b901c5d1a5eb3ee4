/*
 * Drives the bet-amount slider. The ScrollRect's vertical position maps linearly between minValue
 * and maxValue. The preset buttons (min, quarter, half, three-quarter and full pot, all-in, cap)
 * jump to stored amounts, and a keypad popup takes a typed amount. Every change ends in
 * UpdateValue, which may round to hundreds, writes the amount into the keypad label and the
 * floating slider box, and passes it with btnType to padViewController. SetRange should come
 * before setPotInfo, because setPotInfo replaces negative preset amounts with minValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static lib_pokerrule;
using TMPro;

public class sliderController : MonoBehaviour
{
    public string btnType = "";
    public RectTransform padView;
    public RectTransform slider_min;
    public RectTransform slider_oneQuartersPot;
    public RectTransform slider_half;
    public RectTransform slider_threeQuartersPot;
    public RectTransform slider_pot;
    public RectTransform slider_allin;
    public RectTransform slider_cap;
    /// <summary>
    /// Built in Start, so PotBtnClicked does nothing if it is called before Start has run.
    /// </summary>
    Dictionary<string, Transform> potBtnsDic;

    public Text keyPad;
    public Button keyPadBtn;
    public RectTransform slider_box;
    /// <summary>
    /// Seconds the slider box stays visible after a drag ends.
    /// </summary>
    private float delayTimeForScrollBox = 0.5f;

    /// <summary>
    /// Preset amounts from setPotInfo. They share the units of _value, which the keypad fills with
    /// the typed amount times 100.
    /// </summary>
    public long valueOfHalfPot;
    public long valueOfPot;
    public long valueOfThreeQuartersPot;
    public long valueOfOneQuartersPot;
    public long valueOfMin;

    public long minValue;
    public long maxValue;

    private long _maxRangeValue;
    /// <summary>
    /// The current bet amount that every path writes and UpdateValue shows.
    /// </summary>
    private long _value;

    public ScrollRect scrollRect;
    private int channel = -1;
    IEnumerator coroutine;
    /// <summary>
    /// Scroll events change the amount only while this is true. Without it, UpdateScroll moving the
    /// scroll position from code would feed back into _value.
    /// </summary>
    private bool isSliderDrag;

    private void Start()
    {
        if (channel < 0)
        {
            channel = GetComponentInParent<gameModel>().channel;
        }

        scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
        keyPadBtn.onClick.AddListener(OnKeyPadBtnClicked);

        potBtnsDic = new Dictionary<string, Transform>();
        potBtnsDic.Add("min", slider_min);
        potBtnsDic.Add("oneQuartersPot", slider_oneQuartersPot);
        potBtnsDic.Add("halfpot", slider_half);
        potBtnsDic.Add("threeQuartersPot", slider_threeQuartersPot);
        potBtnsDic.Add("pot", slider_pot);
        potBtnsDic.Add("allin", slider_allin);
        potBtnsDic.Add("cap", slider_cap);
    }

    void OnEnable()
    {
        setPotButtonsToRevertColor();
    }
    
    public void setPotButtonsToRevertColor()
    {
        slider_min.GetComponent<PotButton>().SetRevertColor();
        slider_oneQuartersPot.GetComponent<PotButton>().SetRevertColor();
        slider_half.GetComponent<PotButton>().SetRevertColor();
        slider_threeQuartersPot.GetComponent<PotButton>().SetRevertColor();
        slider_pot.GetComponent<PotButton>().SetRevertColor();
        slider_allin.GetComponent<PotButton>().SetRevertColor();
        slider_cap.GetComponent<PotButton>().SetRevertColor();
    }

    /// <summary>
    /// Closes the channel's keypad popup if it is still open when the slider goes away.
    /// </summary>
    void OnDisable()
    {
        if (Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiKeyPad>().keyPadPanel.gameObject.activeSelf == true)
        {
            Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiKeyPad>().CloseKeyPadPopup();
        }
    }

    /// <summary>
    /// Cancels any pending hide from an earlier drag, so the box stays visible for the new drag.
    /// </summary>
    public void OnBeginDragEventTriggerForSlider()
    {
        isSliderDrag = true;
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        slider_box.gameObject.SetActive(true);
    }

    public void OnEndDdragEventTriggerForSlider()
    {
        coroutine = WaitAndHide(delayTimeForScrollBox);
        StartCoroutine(coroutine);
        isSliderDrag = false;
    }

    /// <summary>
    /// Hides the box after the delay and clears the stored coroutine, so the next drag does not
    /// stop a coroutine that has finished.
    /// </summary>
    public IEnumerator WaitAndHide(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        slider_box.gameObject.SetActive(false);
        StopCoroutine(coroutine);
        coroutine = null;
    }

    public int getId()
    {
        if (channel < 0)
        {
            return GetComponentInParent<gameModel>().channel;
        }
        else
        {
            return channel;
        }
    }

    public void setSlider(string btnType)
    {
        this.btnType = btnType;
        slider_box.gameObject.SetActive(false);
    }

    /// <summary>
    /// Every new range resets the amount to its minimum and refreshes the display.
    /// </summary>
    public void SetRange(long min, long maxRange, long max)
    {
        minValue = min;
        _maxRangeValue = maxRange;
        maxValue = max;
        _value = min;

        UpdateValue();
    }

    /// <summary>
    /// A negative amount falls back to minValue, and an unknown type is ignored.
    /// </summary>
    public void setPotInfo(string type, long value)
    {
        switch(type)
        {
            case "pot":
                valueOfPot = (value >= 0) ? value : minValue;
                break;
            case "halfpot":
                valueOfHalfPot = (value >= 0) ? value : minValue;
                break;
            case "threeQuartersPot":
                valueOfThreeQuartersPot = (value >= 0) ? value : minValue;
                break;
            case "oneQuartersPot":
                valueOfOneQuartersPot = (value >= 0) ? value : minValue;
                break;
            case "min":
                valueOfMin = (value >= 0) ? value : minValue;
                break;
        }
    }

    // slider 값 계산
    public void SetPotAmount(string type)
    {
		// An unknown type leaves 0, which the lower clamp then lifts to valueOfMin.
		long value = 0;
        switch (type)
        {
            case "pot":
                value = valueOfPot;
                break;
            case "halfpot":
                value = valueOfHalfPot;
                break;
            case "threeQuartersPot":
                value = valueOfThreeQuartersPot;
                break;
            case "oneQuartersPot":
                value = valueOfOneQuartersPot;
                break;
            case "min":
                value = valueOfMin;
                break;
            case "allin":
                value = maxValue;
                break;
            case "cap":
                // The cap amount is read through the cached channel field rather than getId.
                value = Kpoker.kpoker.gView[channel].GetComponent<gameModel>().capAmount;
                break;
        }

        // range를 벗어났면 최소값, 최대값에 밤상
        if (value < valueOfMin)
        {
            // The lower bound here is the min preset, not minValue. For example, a pot of 5000
            // with a maxValue of 3000 becomes 3000.
            value = valueOfMin;
        }
        else if (value > maxValue)
        {
            value = maxValue;
        }

        _value = value;
        UpdateValue();
        UpdateScroll();
    }

    /// <summary>
    /// Puts every other visible, enabled preset button back to its default colour. The clicked one
    /// is left as it is.
    /// </summary>
    public void PotBtnClicked(string type)
    {
        if (potBtnsDic == null)
        {
            return;
        }
        foreach (KeyValuePair<string, Transform> kvp in potBtnsDic)
        {
            if (kvp.Key != type && kvp.Value != null && kvp.Value.gameObject.activeSelf == true &&
                kvp.Value.GetComponent<PotButton>().getEnabled() == true)
            {
                kvp.Value.GetComponent<PotButton>().SetDefaultColor();
            }
        }
    }

    private void UpdateScroll()
    {
        // Gives the amount's fraction of the range, rounded to nine decimals. With min 200, max
        // 1200 and value 700, (700-200)/1000 = 0.5.
        double v = Math.Round((double)(decimal)((ValidateValue(_value) - minValue) / (maxValue - minValue)) * 1000000000);
        v = v / 1000000000;

        scrollRect.verticalNormalizedPosition = (float)v;
    }

    /// <summary>
    /// Clamps to the range, and rounds only values strictly inside it.
    /// </summary>
    private double ValidateValue(double scrollValue)
    {
        double result;
        if (scrollValue > maxValue)
        {
            result = maxValue;
        }
        else if (scrollValue <= minValue)
        {
            result = minValue;
        }
        else
        {
            result = Math.Round(scrollValue);
        }
        return result;
    }

    private void UpdateValue()
    {
        // cage 표기가 아닌 경우 소숫점 버림
        if ((pokerrule.isCashCategory(Kpoker.kpoker.gView[getId()].GetComponent<gameModel>().category) == false
        && pokerrule.isCageAndAllowedDigit(getId()) == false)
        || pokerrule.isBlitzSatellite(getId()) == true)
        {
            // Rounds to the nearest 100 using Math.Round's round-half-to-even rule. For example,
            // 1250 gives 12.5, which rounds to 12 and so to 1200, while 1350 gives 1400.
            _value = (long)(Math.Round((double)(_value / 100.0f)) * 100);
        }

        keyPad.text = Format.CentFixFormat(_value, false);
        slider_box.GetComponentInChildren<TextMeshProUGUI>().SetText(Format.CentFixFormat(_value, false));

        // The pad controller gets the amount after rounding.
        padView.GetComponent<padViewController>().setPotAmount(_value, btnType);
    }

    public void SetLocalizableString()
    {
        slider_min.GetComponent<Button>().gameObject.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langGameView["padbutton_new"]["min"]["text"]);
        slider_oneQuartersPot.GetComponent<Button>().gameObject.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langGameView["padbutton_new"]["one-quarters-pot"]["text"]);
        slider_half.GetComponent<Button>().gameObject.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langGameView["padbutton_new"]["half-pot"]["text"]);
        slider_threeQuartersPot.GetComponent<Button>().gameObject.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langGameView["padbutton_new"]["three-quarters-pot"]["text"]);
        slider_pot.GetComponent<Button>().gameObject.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langGameView["padbutton_new"]["pot"]["text"]);
        slider_allin.GetComponent<Button>().gameObject.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langGameView["padbutton_new"]["slider_allin"]["text"]);
        slider_cap.GetComponent<Button>().gameObject.GetComponentInChildren<Text>().text = Format.ToString(Global.global.langGameView["padbutton_new"]["cap"]["text"]);
    }

    /// <summary>
    /// Maps the drag position to an amount. Values of y above 1.5 give maxValue and negative values
    /// give minValue. Otherwise the amount is minValue plus the range times y, rounded to three
    /// decimals, then clamped and rounded. With min 200, max 1200 and y 0.25 the amount is 450.
    /// </summary>
    private void OnScrollValueChanged(Vector2 wheelPos)
    {
        if (isSliderDrag == false)
        {
            return;
        }

        decimal scrollValue = (decimal)wheelPos.y;
        double v;

        // 예외 체크
        if ((float)scrollValue > 1.5f)
        {
            v = maxValue;
        }
        else if (scrollValue < 0)
        {
            v = minValue;
        }
        else
        {
            decimal n = (maxValue - minValue) * scrollValue;
            n = n * 1000;
            v = minValue + Math.Round((double)n) / 1000;
        }

        v = ValidateValue(v);

        v = Math.Round(v);

        // The amount goes through an Int32 parse, so it must fit in int.
        _value = Int32.Parse(v.ToString());

        UpdateValue();
    }

    /// <summary>
    /// The keypad gets the range, the game category and mode, and the channel. Its result is
    /// multiplied by 100 into _value. The scroll position is not moved to match the typed amount.
    /// </summary>
    void OnKeyPadBtnClicked()
    {
        JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
        data.AddField("min", minValue);
        data.AddField("max", maxValue);
        data.AddField("category", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().category);
        data.AddField("mode", Kpoker.kpoker.gView[channel].GetComponent<gameModel>().mode);
        data.AddField("channel", getId());

        Kpoker.kpoker.gView[getId()].GetComponentInChildren<CommonUiKeyPad>().OpenKeyPadPopup(Format.CentFixFormat(_value, false), data, (keyPadValue) =>
        {
            _value = (int)(keyPadValue * 100);

            padView.GetComponent<padViewController>().setPotAmount(_value, btnType);


            // UpdateValue calls setPotAmount again with the amount after any rounding, so the pad
            // controller ends with that value.
            UpdateValue();
        });
    }

    public void stopTimersAndAnimations()
    {

    }

    public bool isActive()
    {
        return transform.gameObject.activeSelf;
    }
}
