/*
 * Modal popup for the game UI that shows a message with one button, two buttons or a checkbox, a
 * private-table password form, or an error text looked up by code, with a dim behind it. Most open
 * methods store the caller's delegates, reset size and scale, fill the body and a hidden measuring
 * text, and show the needed panels. They then call SetPopupBtn, which turns an integer type into
 * one or two action strings and localized button labels. A button click runs the checkbox
 * delegate, then either the caller's delegate or a built-in action that btnActionHandler picks
 * from those strings, and finally closes the popup. Update grows the panel from half scale,
 * adjustHeightSize resizes the body after a short delay, and an optional per-second countdown
 * closes a two-button popup without calling either delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// The GameObject must also carry CommonUiLoading, because every open and close path calls
/// GetComponent&lt;CommonUiLoading&gt;() for the dim. The built-in actions that use a channel need
/// a gameModel on a parent.
/// </summary>
public class CommonUiPopup : MonoBehaviour, IPointerClickHandler
{

    /// <summary>
    /// Set in Awake to the instance that awoke most recently, so a second instance in a scene
    /// replaces the first.
    /// </summary>
    public static CommonUiPopup popup;
    public RectTransform popupPanel;
    public RectTransform oneButtonPanel;
    public RectTransform twoButtonPanel;
    public RectTransform CheckBoxPannel;
    public RectTransform TextContainer;
    public Text title;
    public RectTransform body;
    public TextMeshProUGUI bodyText;
    /// <summary>
    /// Hidden measuring text. It gets the same message as the body so adjustHeightSize can read its
    /// laid-out height.
    /// </summary>
    public Text bodyTextTrick;
    public Text oneButtonText;
    public Text twoButtonLeftText;
    public Text twoButtonRightText;
    public Text checkBoxText;
    public Toggle checkBox;
    public RectTransform oneBtn;
    public RectTransform twoBtnLeft;
    public RectTransform twoBtnRight;
    public RectTransform checkBtnOn;
    public RectTransform checkBtnOff;
    public RectTransform privatePopup;
    public Text privatePopupTitleText;
    public Text privatePopupBodyText;
    public InputField privatePassword;
    public Text incorrectPasswordText;
    public RectTransform privateContinueBtn;
    public RectTransform privateCancelBtn;
    /// <summary>
    /// Cleared on every closePopUp; nothing else in this class reads it.
    /// </summary>
    public string mlKey = "";
    /// <summary>
    /// Guards UpdateSkinColor so the popup colors are applied at most once per component.
    /// </summary>
    bool isUpdated = false;
    /// <summary>
    /// Action strings produced by GetBtnType and read by the click handlers. Only some have a case
    /// in btnActionHandler; the others do nothing there beyond the close that follows the click.
    /// </summary>
    private const string TYPE_CLOSE = "TYPE_CLOSE";
    private const string TYPE_WINDOWCLOSE = "TYPE_WINDOWCLOSE";
    private const string TYPE_CALLBACK = "TYPE_CALLBACK";
    private const string TYPE_APPQUIT = "TYPE_APPQUIT";
    private const string TYPE_LOGOUT = "TYPE_LOGOUT";
    private const string TYPE_WINDOWCLOSE_LOGOUT = "TYPE_WINDOWCLOSE_LOGOUT";
    private const string TYPE_RELOAD = "TYPE_RELOAD";
    private const string TYPE_LOBBY = "TYPE_LOBBY";
    private const string TYPE_CASH = "TYPE_CASH";
    private const string TYPE_SAVE = "TYPE_SAVE";
    private const string TYPE_WAIT = "TYPE_WAIT";
    private const string TYPE_WAITCANCEL = "TYPE_WAITCANCEL";
    private const string TYPE_SOUNDON = "TYPE_SOUNDON";
    private const string TYPE_SOUNDOFF = "TYPE_SOUNDOFF";
    private const string TYPE_CASHIER_CLOSE = "TYPE_CASHIER_CLOSE";
    private const string TYPE_CLOSE_CALLBACK = "TYPE_CLOSE_CALLBACK";
    private const string NO_CALLBACK = "NO_CALLBACK";
    private const string YES_CALLBACK = "YES_CALLBACK";
    private const string TYPE_PRIVATE_CALLBACK = "TYPE_PRIVATE_CALLBACK";
    private const string TYPE_PRIVATE_CLOSE_CALLBACK = "TYPE_PRIVATE_CLOSE_CALLBACK";
    private const string TYPE_RESTRICTED_CALLBACK = "TYPE_RESTRICTED_CALLBACK";
    /// <summary>
    /// Popup types for callers that name them: the error popup with one OK button (99) and with
    /// two buttons (101), as inc_mode's ONE_BUTTON_DEFAULT and TWO_BUTTON_DEFAULT.
    /// </summary>
    public static class popupViewType { public const int OneButton = 99; public const int TwoButton = 101; }
    /// <summary>
    /// Last type passed to openPopUpWithOneButton; the other open methods leave it unchanged.
    /// </summary>
    int btnType = -1;
    /// <summary>
    /// oneBtnType drives the single button and also the left button, and twoBtnType drives the
    /// right button. twoBtnType is written only for two-entry types, so after a one-button open it
    /// still holds an earlier popup's value.
    /// </summary>
    string oneBtnType = "";
    string twoBtnType = "";

    /// <summary>
    /// Caller delegates. Each open method overwrites only the ones it takes, and closePopUp leaves
    /// all of them in place.
    /// </summary>
    callbackOpenPopUpWithOneButton oneButtonCallback = null;
    callbackOpenPopUpWithTwoButtonLeft twoButtonLeftCallback = null;
    callbackOpenPopUpWithTwoButtonRight twoButtonRightCallback = null;
    callbackPrivatePopUpWithContinueButton privateContinueButtonCallBack = null;
    callbackPrivatePopUpWithCancelButton privateCancelButtonCallBack = null;
    callbackOpenPopUpWithCheckBoxIsChecekedBtn openPopUpWithCheckBoxIsChecekedBtn = null;

    /// <summary>
    /// The checkbox delegate receives checkBox.isOn at click time, and the continue delegate
    /// receives the password field's text.
    /// </summary>
    public delegate void callbackOpenPopUpWithCheckBoxIsChecekedBtn(bool isChecked);
    public delegate void callbackOpenPopUpWithOneButton();
    public delegate void callbackOpenPopUpWithTwoButtonLeft();
    public delegate void callbackOpenPopUpWithTwoButtonRight();
    public delegate void callbackPrivatePopUpWithContinueButton(string password);
    public delegate void callbackPrivatePopUpWithCancelButton();

    /// <summary>
    /// Runs before Start, so popup and defaultTitle are ready before the first frame. defaultTitle
    /// keeps the scene's title so setInitSizeAndScale can undo a countdown title.
    /// </summary>
    void Awake()
    {
        popup = this;
        defaultTitle = title.text;
    }
    // Use this for initialization
    void Start()
    {
        // Maps error codes to keys in Global.global.langCommonMessage, and codes that share a key
        // (such as 462 and 465) show the same text. The map is filled here in Start, so an error
        // requested before Start finds no entry and gets a fallback message.
        errorCodeMap.AddField("520", "WL-connection-interrupted");
        errorCodeMap.AddField("503", "WL-connection-interrupted");
        errorCodeMap.AddField("461", "WL-ip-blocked");
        errorCodeMap.AddField("462", "WL-logging-mobile-new-device");
        errorCodeMap.AddField("463", "WL-loggin-error-on-suspend");
        errorCodeMap.AddField("464", "WL-login429-OTP-error");
        errorCodeMap.AddField("465", "WL-logging-mobile-new-device");
        errorCodeMap.AddField("423", "ML-account-suspended");
        errorCodeMap.AddField("401", "WL-login-incorrect");
        errorCodeMap.AddField("610", "WL-unregister-time-over");
        errorCodeMap.AddField("609", "ML-registration-period-fail");
        errorCodeMap.AddField("614", "WL-buyin-pwd-incorrect");
        errorCodeMap.AddField("703", "GC-notice-another");
        errorCodeMap.AddField("713", "ML-seat-taken");
        errorCodeMap.AddField("608", "WL-already-registered-tournament");
        errorCodeMap.AddField("605", "WL-transaction-cannot-be-completed");
        errorCodeMap.AddField("809", "ML-staking-markup-verified-account-error");
        errorCodeMap.AddField("751", "WL-not-enough-error");
        errorCodeMap.AddField("753", "WL-game-restricted-error");
        errorCodeMap.AddField("-10012", "WL-login-incorrect");
        errorCodeMap.AddField("-10018", "WL-downtime");
        errorCodeMap.AddField("-10019", "WL-connection-interrupted'");
        errorCodeMap.AddField("-10020", "WL-blitz-max-alert");
        errorCodeMap.AddField("-10101", "WL-maxgc-alert");
        errorCodeMap.AddField("-10102", "GC-session-finished'");
        // Non-numeric keys are looked up the same way, so passing "downTime" to
        // onErrorPopupRequest picks the downtime text.
        errorCodeMap.AddField("downTime", "WL-downtime");
        errorCodeMap.AddField("defaultError", "WL-interrupted");

        // Converts any text set on the body in the scene into the same markup the open methods
        // produce.
        bodyText.text = Format.MigrateMsg(bodyText.text);
    }

    /// <summary>
    /// True while the open animation runs; setInitSizeAndScale sets it and Update clears it once
    /// the scale reaches 1.
    /// </summary>
    bool isMoving = false;
    // Update is called once per frame
    void Update()
    {
        if (isMoving)
        {
            // Only x is read because both axes grow together. From the 0.5 set on open it takes
            // about five frames of +0.1. A float just under 1 gets one more step, and any value at
            // or past 1 is clamped to exactly 1, which ends the animation.
            float scaleVal = popupPanel.transform.localScale.x;
            if(scaleVal< 1f)
            {
                popupPanel.transform.localScale = new Vector3(scaleVal + 0.1f, scaleVal + 0.1f, 1);
            }
            else
            {
                popupPanel.transform.localScale = new Vector3(1, 1, 1);
                isMoving = false;
            }
        }
    }

    /// <summary>
    /// Built-in action for an action string when no caller delegate handles the click. TYPE_LOBBY,
    /// TYPE_CASH and TYPE_SAVE do nothing. Strings with no case (TYPE_CLOSE, TYPE_CALLBACK,
    /// NO_CALLBACK, YES_CALLBACK, TYPE_CASHIER_CLOSE, the private types, or "") fall to default,
    /// and the popup still closes because the click handlers close it afterwards.
    /// </summary>
    private void btnActionHandler(string type)
    {
        switch (type)
        {
            case TYPE_WINDOWCLOSE:
            case TYPE_WINDOWCLOSE_LOGOUT:
                lib_path.path.closeWindow(this.GetComponentInParent<gameModel>().channel); 
                break;
            case TYPE_LOGOUT:
                //do the logout
                Global.global.targetIntroView = LobbyMenu.Login;
                Global.global.isFromGC = true;
                // Closes the popup and clears its state before the IntroScene load is requested;
                // the two global fields above are already set by then.
                closePopUp();
                SceneManager.LoadScene("IntroScene");
                break;
            case TYPE_RELOAD:
                SceneManager.LoadScene("GameScene");
                break;
            case TYPE_LOBBY:
                break;
            case TYPE_CASH:
                break;
            case TYPE_SAVE:
                break;
            case TYPE_WAIT:
                // Left button of type 7: asks to join the channel by invite, and the popup then
                // closes.
                GamesApiConnect.gamesApiConnect.sendMessage_TryJoinWithInvite(this.GetComponentInParent<gameModel>().channel);
                break;
            case TYPE_WAITCANCEL:
                // Sends the unjoin before closing the window, both for the same parent channel.
                GamesApiConnect.gamesApiConnect.sendMessage_Unjoin(this.GetComponentInParent<gameModel>().channel);
                lib_path.path.closeWindow(this.GetComponentInParent<gameModel>().channel);
                break;
            case TYPE_SOUNDON:
                lib_sound.sound.playSound(this.GetComponentInParent<gameModel>().channel, inc_mode.SOUND_SILENT);
                break;
            case TYPE_SOUNDOFF:
                PokerModel.kpokerModel.isSoundOn = false;
                break;
            case TYPE_CLOSE_CALLBACK:
                lib_path.path.closeWindow(this.GetComponentInParent<gameModel>().channel);
                break;
            case TYPE_APPQUIT:
                Application.Quit();
                break;
            default:
                break;
        }
    }

    public void closePopUp()
    {
        try
        {
            mlKey = "";
            popupPanel.gameObject.SetActive(false);
            this.GetComponent<CommonUiLoading>().showDim(false);
            isOpened = false;
            bodyText.text = "";
        }
        catch (System.Exception) { }
    }

    /// <summary>
    /// The order is checkbox delegate, then the action, then close. Because closePopUp runs last, a
    /// delegate that opens another popup from here sees that popup hidden straight away.
    /// </summary>
    public void OnClickOneButton()
    {
        if (openPopUpWithCheckBoxIsChecekedBtn != null)
            openPopUpWithCheckBoxIsChecekedBtn(checkBox.isOn);

        // The callback runs only for TYPE_CALLBACK and TYPE_RESTRICTED_CALLBACK. Any other type
        // falls through to the built-in action, even when a callback was given.
        if ((oneBtnType == TYPE_CALLBACK || oneBtnType == TYPE_RESTRICTED_CALLBACK) && oneButtonCallback != null)
            oneButtonCallback();
        else
            btnActionHandler(oneBtnType);
        // Also empties bodyText, so the old message is gone even when the action above leaves the
        // scene loaded.
        closePopUp();
    }

    /// <summary>
    /// The left button is driven by oneBtnType, the first entry from GetBtnType, and its delegate
    /// runs for TYPE_CALLBACK or TYPE_CASH. For example, type 5 ({TYPE_CASH, TYPE_CLOSE}) calls a
    /// given left delegate, while type 7 ignores any delegate and sends the join. For types 20 and
    /// 23 the left string is NO_CALLBACK, so no delegate runs and the click only closes.
    /// </summary>
    public void OnClickTwoButtonLeft()
    {
        if (openPopUpWithCheckBoxIsChecekedBtn != null)
            openPopUpWithCheckBoxIsChecekedBtn(checkBox.isOn);

        if ((oneBtnType == TYPE_CALLBACK || oneBtnType == TYPE_CASH) && twoButtonLeftCallback != null)
            twoButtonLeftCallback();
        else
            btnActionHandler(oneBtnType);

        // Stops the countdown so it cannot retitle or close anything after this click.
        CancelInvoke("setTimeout");
        closePopUp();
    }

    /// <summary>
    /// The right delegate runs only when twoBtnType is TYPE_CALLBACK. For type 17 the right string
    /// is TYPE_CLOSE_CALLBACK, so the window is closed and the delegate is skipped. For types 20
    /// and 23 it is YES_CALLBACK, which has no case, so the click only closes the popup.
    /// </summary>
    public void OnClickTwoButtonRight()
    {
        if (openPopUpWithCheckBoxIsChecekedBtn != null)
            openPopUpWithCheckBoxIsChecekedBtn(checkBox.isOn);

        if (twoBtnType == TYPE_CALLBACK && twoButtonRightCallback != null)
            twoButtonRightCallback();
        else
            btnActionHandler(twoBtnType);

        CancelInvoke("setTimeout");
        closePopUp();
    }

    /// <summary>
    /// With the private type (25) set, passes the typed password to the continue delegate. It
    /// neither clears the field nor closes the form; invalidPrivatePopup or closePrivatePopup does
    /// that.
    /// </summary>
    public void OnClickPrivateContinueBtn()
    {
        if (oneBtnType == TYPE_PRIVATE_CALLBACK && privateContinueButtonCallBack != null)
            privateContinueButtonCallBack(privatePassword.text);
        else
            btnActionHandler(oneBtnType);
    }

    public void OnClickPrivateCancelBtn()
    {
        // The form is closed and the field emptied before the delegate runs, so the delegate sees
        // an empty password field.
        closePrivatePopup();
        privatePassword.text = "";
        if (twoBtnType == TYPE_PRIVATE_CLOSE_CALLBACK && privateCancelButtonCallBack != null) 
            privateCancelButtonCallBack();
        else
            btnActionHandler(twoBtnType);
    }

    /// <summary>
    /// Set by every open method except onErrorPopupRequest, and cleared by closePopUp and
    /// closePrivatePopup.
    /// </summary>
    public bool isOpened = false;

    // type = type of buttons , confirmMsg = message to display in confirm popup
    public void openPopUpWithOneButton(string confirmMsg, int type = 0, callbackOpenPopUpWithOneButton _callback = null)
    {
        // The callback is stored before SetPopupBtn. Whether it is ever called depends on the type
        // mapping to TYPE_CALLBACK or TYPE_RESTRICTED_CALLBACK.
        CancelInvoke("setTimeout");
        isOpened = true;
        oneButtonCallback = _callback;
        // The migrated text is what finally shows: replaceNewLine is applied to it below, and
        // adjustHeightSize writes that result into bodyText after its delay.
        bodyText.text = confirmMsg;
        bodyText.text = Format.MigrateMsg(bodyText.text);

        // Resets body height, scale and title before the panel is shown, so each open restarts the
        // grow animation from half size.
        setInitSizeAndScale();
        GetComponent<CommonUiLoading>().showDim(true);
        UpdateSkinColor();
        popupPanel.gameObject.SetActive(true);
        oneButtonPanel.gameObject.SetActive(true);
        twoButtonPanel.gameObject.SetActive(false);
        CheckBoxPannel.gameObject.SetActive(false);
        // bodyText holds the migrated text until adjustHeightSize replaces it 0.2 s later with
        // this newline-converted copy. The measuring text gets the copy now so its height is ready
        // by then.
        confirmMsg = Format.replaceNewLine(bodyText.text);
        bodyTextTrick.text = confirmMsg;
        StartCoroutine(adjustHeightSize(confirmMsg));

        if (_callback != null)
        {
            if (type == 16 || type == 24)
                oneButtonCallback = _callback;
        }

        btnType = type;
        SetPopupBtn(type);
    }
    

    /// <summary>
    /// With timeout &gt; 0 the title counts down once per second and the popup closes by itself
    /// without calling either delegate. For example, timeout 3 shows 3, 2 and 1 at 0, 1 and 2
    /// seconds and closes at 3 seconds.
    /// </summary>
    public void openPopUpWithTwoButtons(string confirmMsg, int type, callbackOpenPopUpWithTwoButtonLeft _callbackLeft, callbackOpenPopUpWithTwoButtonRight _callbackRight, int timeout = 0)
    {
        // Cancels a countdown left over from a previous popup so two repeating timers never run at
        // once.
        CancelInvoke("setTimeout");
        isOpened = true;
        twoButtonLeftCallback = _callbackLeft;
        twoButtonRightCallback = _callbackRight;
        setInitSizeAndScale();
        bodyText.text = confirmMsg;
        bodyText.text = Format.MigrateMsg(bodyText.text);

        GetComponent<CommonUiLoading>().showDim(true);
        UpdateSkinColor();
        popupPanel.gameObject.SetActive(true);
        oneButtonPanel.gameObject.SetActive(false);
        twoButtonPanel.gameObject.SetActive(true);
        CheckBoxPannel.gameObject.SetActive(false);
        confirmMsg = Format.replaceNewLine(bodyText.text);
        bodyTextTrick.text = confirmMsg;
        StartCoroutine(adjustHeightSize(confirmMsg));

        SetPopupBtn(type);
        if (timeout > 0)
        {
            this.timeout = timeout;
            // The first tick runs immediately (delay 0), then once every second.
            InvokeRepeating("setTimeout", 0f, 1);
        }
    }

    /// <summary>
    /// Seconds left in the two-button countdown; setTimeout decrements it on each tick.
    /// </summary>
    int timeout = 0;
    string defaultTitle = "";
    /// <summary>
    /// Trace for timeout 3: ticks show 3, 2 and 1, leaving the counter at 0. The fourth tick sees
    /// 0, cancels the repeat and closes the popup. It still writes "0 second(s)" and leaves the
    /// counter at -1, and setInitSizeAndScale restores the default title on the next open.
    /// </summary>
    void setTimeout()
    {
        if (timeout <= 0)
        {
            CancelInvoke("setTimeout");
            closePopUp();
        }

        title.text = timeout.ToString() + " second(s)";
        timeout--;
    }

    /// <summary>
    /// Password form for private tables on its own panel; it does not touch popupPanel, the scale
    /// or the body text. Pass type 25 so continue and cancel reach the delegates. SetPopupBtn also
    /// writes that type's labels into the shared two-button texts.
    /// </summary>
    public void showPrivatePopup(int type, callbackPrivatePopUpWithContinueButton _callBackContinue,
        callbackPrivatePopUpWithCancelButton _callBackCancel)
    {
        isOpened = true;
        // Reads Global.global.langGameView here without the null check that SetBtnText makes.
        privatePopupBodyText.text = Format.ToString(Global.global.langGameView["common"]["this-is-private-table"]) + "\r\n" + Format.ToString(Global.global.langGameView["common"]["enter-password"]);
        privatePopupTitleText.text = Format.ToString(Global.global.langGameView["common"]["PrivateTable"]).ToUpper();
        privateContinueButtonCallBack = _callBackContinue;
        privateCancelButtonCallBack = _callBackCancel;

        GetComponent<CommonUiLoading>().showDim(true);
        UpdateSkinColor();
        privatePopup.gameObject.SetActive(true);
        SetPopupBtn(type);
    }

    /// <summary>
    /// Hides the form and its error line and removes the dim. It leaves the password text alone;
    /// OnClickPrivateCancelBtn clears that itself.
    /// </summary>
    public void closePrivatePopup()
    {
        privatePopup.gameObject.SetActive(false);
        incorrectPasswordText.gameObject.SetActive(false);
        GetComponent<CommonUiLoading>().showDim(false);
        isOpened = false;
    }

    /// <summary>
    /// Applies the result of a password check. true shows the error line and keeps the form open
    /// with an empty field, and false hides the form. In both cases the dim is shown with its
    /// configured color and isOpened is not changed.
    /// </summary>
    public void invalidPrivatePopup(bool isInvalid)
    {
        incorrectPasswordText.gameObject.SetActive(isInvalid);
        privatePassword.text = "";

        GetComponent<CommonUiLoading>().showDim(true);
        UpdateDimColor();

        if (!isInvalid)
            privatePopup.gameObject.SetActive(false);
    }

    // type = type of buttons , confirmMsg = message to display in confirm popup
    public void openPopUpWithCheckBoxTwoButton(string confirmMsg, string checkBoxText, int type, callbackOpenPopUpWithCheckBoxIsChecekedBtn _callback, callbackOpenPopUpWithTwoButtonLeft _callbackLeft, callbackOpenPopUpWithTwoButtonRight _callbackRight)
    {
        // Two-button popup with a checkbox. Either button first hands the toggle's state to the
        // checkbox delegate and then runs its own action. The toggle is not reset here, so it
        // shows whatever state it last held.
        isOpened = true;
        openPopUpWithCheckBoxIsChecekedBtn = _callback;
        twoButtonLeftCallback = _callbackLeft;
        twoButtonRightCallback = _callbackRight;
        setInitSizeAndScale();
        // The message is migrated here so span links work.
        bodyText.text = Format.MigrateMsg(confirmMsg);

        GetComponent<CommonUiLoading>().showDim(true);
        UpdateSkinColor();
        popupPanel.gameObject.SetActive(true);
        oneButtonPanel.gameObject.SetActive(false);
        twoButtonPanel.gameObject.SetActive(true);
        CheckBoxPannel.gameObject.SetActive(true);
        confirmMsg = Format.replaceNewLine(bodyText.text);
        bodyTextTrick.text = confirmMsg;
        // this. is needed because the parameter shadows the checkBoxText field.
        this.checkBoxText.text = checkBoxText;
        StartCoroutine(adjustHeightSize(confirmMsg));

        SetPopupBtn(type);
    }

    /// <summary>
    /// One-button variant with a checkbox. The checkbox delegate runs for any type, but the button
    /// delegate runs only when the type maps to TYPE_CALLBACK or TYPE_RESTRICTED_CALLBACK (for
    /// example 26 or 27).
    /// </summary>
    public void openPopUpWithCheckBoxOneButton(string confirmMsg, string checkBoxText, int type, callbackOpenPopUpWithCheckBoxIsChecekedBtn _checkCallback, callbackOpenPopUpWithOneButton _callback = null)
    {
        isOpened = true;
        openPopUpWithCheckBoxIsChecekedBtn = _checkCallback;
        oneButtonCallback = _callback;
        setInitSizeAndScale();
        MigrateMsg();
        GetComponent<CommonUiLoading>().showDim(true);
        UpdateSkinColor();
        popupPanel.gameObject.SetActive(true);
        oneButtonPanel.gameObject.SetActive(true);
        twoButtonPanel.gameObject.SetActive(false);
        CheckBoxPannel.gameObject.SetActive(true);
        // The displayed message is the caller's text with newlines converted; bodyText receives it
        // from adjustHeightSize after the delay.
        confirmMsg = Format.replaceNewLine(confirmMsg);
        bodyTextTrick.text = confirmMsg;
        this.checkBoxText.text = checkBoxText;
        StartCoroutine(adjustHeightSize(confirmMsg));

        SetPopupBtn(type);
    }

    /// <summary>
    /// Created by the field initializer before Awake, and filled in Start.
    /// </summary>
    JSONObject errorCodeMap = new JSONObject();

    /// <summary>
    /// Shows an error as a type-99 one-button popup. A mapped code's text wins. Otherwise a login
    /// error uses the generic login text with %2 set to the code and %1 to the configured support
    /// address, and any other error uses the interrupted text followed by the code in brackets. For
    /// example, "401" shows the login-incorrect text with no code, while "999" shows the
    /// interrupted text and "(999)".
    /// </summary>
    public void onErrorPopupRequest(string errorCode, callbackOpenPopUpWithOneButton _callback = null, bool isLoginError = false)
    {

        // Code 614 shows no popup; it only stops the loading spinner.
        if (errorCode == "614")
        {
            CommonUiLoading.loading.spinOff();
            return;
        }

        // OK runs this delegate when one is given. Otherwise TYPE_CALLBACK has no built-in action,
        // so the click only closes the popup. isOpened is not set by this method.
        oneButtonCallback = _callback;
        setInitSizeAndScale();
        GetComponent<CommonUiLoading>().showDim(true);
        UpdateSkinColor();

        string errorMsg = "";
        if (!isLoginError)
            errorMsg = Format.ToString(Global.global.langCommonMessage["WL-interrupted"]) + "(" + errorCode + ")";
        else
            errorMsg = Format.ToString(Global.global.langCommonMessage["WL-generic-login-error-msg"]).Replace("%2", errorCode).Replace("%1", Format.ToString(Global.global.websiteConfig["supportEmail"]));

        // Both fallback messages above are built even when this lookup replaces them.
        if (errorCodeMap.HasField(errorCode))
        {
            errorMsg = Format.ToString(Global.global.langCommonMessage[Format.ToString(errorCodeMap[errorCode])]);
        }

        errorMsg = Format.replaceNewLine(errorMsg);
        bodyTextTrick.text = errorMsg;

        popupPanel.gameObject.SetActive(true);
        oneButtonPanel.gameObject.SetActive(true);
        twoButtonPanel.gameObject.SetActive(false);
        CheckBoxPannel.gameObject.SetActive(false);
        StartCoroutine(adjustHeightSize(errorMsg));
        SetPopupBtn(99);
    }

    /// <summary>
    /// Waits 0.2 s so the measuring text has been laid out. If its height is over 415 (the body
    /// starts at 410), it stretches the body to that height and sets the body's position y to
    /// -1000. It then writes the message; below the limit the body keeps the 410 height from
    /// setInitSizeAndScale.
    /// </summary>
    public IEnumerator adjustHeightSize(string msg)
    {
        yield return new WaitForSeconds(0.2f);
        if (bodyTextTrick.rectTransform.rect.height > 415)
        {
            bodyText.rectTransform.sizeDelta = new Vector2(bodyText.rectTransform.rect.width, bodyTextTrick.rectTransform.rect.height);
            bodyText.rectTransform.position = new Vector2(bodyText.rectTransform.position.x, -1000);
        }
        bodyText.text = msg;
    }

    /// <summary>
    /// Restores the 410-unit body and container heights, halves the scale to start the grow
    /// animation, and puts back the title saved in Awake, undoing any countdown title.
    /// </summary>
    void setInitSizeAndScale()
    {
        bodyText.rectTransform.sizeDelta = new Vector2(bodyText.rectTransform.rect.width, 410);
        TextContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 410);
        popupPanel.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        title.text = defaultTitle;
        isMoving = true;
    }

    /// <summary>
    /// A one-entry type sets only oneBtnType, and a two-entry type sets both strings. An unknown
    /// type gives {""}, which has no action, so its button only closes the popup. The labels are
    /// then set from the same type.
    /// </summary>
    void SetPopupBtn(int type)
    {
        if (GetBtnType(type).Length == 1)
        {
            oneBtnType = GetBtnType(type)[0];
        }
        else
        {
            oneBtnType = GetBtnType(type)[0];
            twoBtnType = GetBtnType(type)[1];
        }
        SetBtnText(type);
    }

    /// <summary>
    /// Translates a popup type into action strings: one entry for one-button popups, or [left,
    /// right] for two-button ones. Types 2 and 9 both log out, and 16, 24 and 26 are plain
    /// callbacks. A new array is built on every call.
    /// </summary>
    string[] GetBtnType(int type)
    {
        switch (type)
        {
            case 99: return new string[] { TYPE_CALLBACK };
            case 101: return new string[] { TYPE_CALLBACK, TYPE_CALLBACK };
            case 1000: return new string[] { TYPE_CLOSE, TYPE_APPQUIT };
            case 0: return new string[] { TYPE_CLOSE };
            case 1: return new string[] { TYPE_WINDOWCLOSE };
            case 16:
            case 24: return new string[] { TYPE_CALLBACK };
            case 2: return new string[] { TYPE_LOGOUT };
            case 9: return new string[] { TYPE_LOGOUT };
            case 3: return new string[] { TYPE_RELOAD };
            case 4: return new string[] { TYPE_LOBBY };
            case 5: return new string[] { TYPE_CASH, TYPE_CLOSE };  //dualButton,left,right
            case 14: return new string[] { TYPE_CALLBACK, TYPE_CLOSE };
            case 6: return new string[] { TYPE_SAVE, TYPE_CLOSE };  //dualButton,left,right
            case 7: return new string[] { TYPE_WAIT, TYPE_WAITCANCEL }; //dualButton,left,right
            case 8: return new string[] { TYPE_SOUNDON, TYPE_SOUNDOFF }; //dualButton,left,right
            case 10: return new string[] { TYPE_CALLBACK, TYPE_CLOSE };
            case 11: return new string[] { TYPE_WINDOWCLOSE, TYPE_CALLBACK };
            case 12: return new string[] { TYPE_CLOSE, TYPE_CASHIER_CLOSE };
            case 21: return new string[] { TYPE_CASHIER_CLOSE, TYPE_CALLBACK };
            case 13: return new string[] { TYPE_SAVE, TYPE_CLOSE_CALLBACK };
            case 15: return new string[] { TYPE_CLOSE, TYPE_CALLBACK };
            case 17: return new string[] { TYPE_CALLBACK, TYPE_CLOSE_CALLBACK };
            case 18: return new string[] { TYPE_CALLBACK, TYPE_CLOSE };
            case 19: return new string[] { TYPE_CALLBACK, TYPE_CLOSE_CALLBACK };
            case 20: return new string[] { NO_CALLBACK, YES_CALLBACK };
            case 22: return new string[] { TYPE_CALLBACK, TYPE_CLOSE_CALLBACK };
            case 23: return new string[] { NO_CALLBACK, YES_CALLBACK };
            case 25: return new string[] { TYPE_PRIVATE_CALLBACK, TYPE_PRIVATE_CLOSE_CALLBACK };
            case 26: return new string[] { TYPE_CALLBACK };
            case 27: return new string[] { TYPE_RESTRICTED_CALLBACK };
            case 28: return new string[] { TYPE_CALLBACK, TYPE_CALLBACK };
            default: return new string[] { "" };
        }
    }

    /// <summary>
    /// Works in two passes. The first writes English fallbacks for 99 and 101 so error popups have
    /// labels even without language data, and it stops there if langGameView is null. The second
    /// writes localized labels. Types without a case (such as 9, 13, 16, 24, 26 and 27) keep the
    /// labels left by the previous popup.
    /// </summary>
    void SetBtnText(int type)
    {
        JSONObject langGameView = Global.global != null ? Global.global.langGameView : null;
        JSONObject langDesktopWebsiteView2 = Global.global != null ? Global.global.langDesktopWebsiteView2 : null;
        switch (type)
        {
            case 99://show error popup
                oneButtonText.text = "OK";
                break;
            case 101://show error popup with two button
                twoButtonLeftText.text = "NO";
                twoButtonRightText.text = "YES";
                break;
        }
        if (langGameView == null)
            return;
        switch (type)
        {
            case 99:
                oneButtonText.text = Format.ToString(langGameView["common"]["ok-btn"]); break;
            case 101:
                twoButtonLeftText.text = Format.ToString(langGameView["common"]["no-btn"]);
                twoButtonRightText.text = Format.ToString(langGameView["common"]["yes-btn"]);
                break;
            case 0: oneButtonText.text = Format.ToString(langGameView["common"]["ok-btn"]); break;
            case 1:
            case 2:
            case 3:
            case 4:
                oneButtonText.text = Format.ToString(langGameView["common"]["ok-btn"]); break;
            case 5:
            case 6:
            case 7:
                twoButtonLeftText.text = Format.ToString(langGameView["common"]["ok-btn"]);
                twoButtonRightText.text = Format.ToString(langGameView["common"]["cancel-btn"]);
                break;
            case 8: 
            case 10:
            case 15:
            case 17:
                twoButtonLeftText.text = Format.ToString(langGameView["common"]["yes-btn"]);
                twoButtonRightText.text = Format.ToString(langGameView["common"]["no-btn"]);
                break;
            case 11:
            case 22:
                twoButtonLeftText.text = Format.ToString(langGameView["common"]["no-btn"]);
                twoButtonRightText.text = Format.ToString(langGameView["common"]["yes-btn"]);
                break;
            case 14:
                // Reads through Global.global directly. That object is non-null here, because
                // langGameView came from it and passed the null check above.
                twoButtonLeftText.text = Format.ToString(Global.global.langGameView["doubleornothing"]["btn-close"]);
                twoButtonRightText.text = Format.ToString(Global.global.langGameView["doubleornothing"]["btn-back"]);
                break;
            case 12:
                twoButtonLeftText.text = Format.ToString(langGameView["common"]["ok-btn"]);
                twoButtonRightText.text = Format.ToString(langGameView["common"]["cashier-btn"]);
                break;
            case 21:
                twoButtonLeftText.text = Format.ToString(langGameView["common"]["cashier-btn"]);
                twoButtonRightText.text = Format.ToString(langGameView["common"]["close-btn"]);
                break;
            case 18:
                twoButtonLeftText.text = Format.ToString(langGameView["common"]["cashier-btn"]);
                twoButtonRightText.text = Format.ToString(langGameView["common"]["close-btn"]);
                break;
            case 19:
                twoButtonLeftText.text = Format.ToString(langGameView["playerinfo"]["deal-me-in"]);
                twoButtonRightText.text = Format.ToString(langGameView["common"]["leave-table"]);
                break;
            case 20:
                twoButtonLeftText.text = Format.ToString(langGameView["common"]["observe-table"]);
                twoButtonRightText.text = Format.ToString(langGameView["common"]["leave-table"]);
                break;
            case 23:
                twoButtonLeftText.text = Format.ToString(langGameView["common"]["close-table-btn"]);
                twoButtonRightText.text = Format.ToString(langGameView["common"]["keep-watching-btn"]);
                break;
            case 25:
                twoButtonLeftText.text = Format.ToString(langGameView["common"]["continue-btn"]);
                twoButtonRightText.text = Format.ToString(langGameView["common"]["cancel-btn"]);
                break;
            case 28:
                // Type 28 labels come from the website error-popup section instead of the game
                // view.
                twoButtonLeftText.text = Format.ToString(langDesktopWebsiteView2["errorpopup"]["decline"]);
                twoButtonRightText.text = Format.ToString(langDesktopWebsiteView2["errorpopup"]["accept"]);
                break;
        }
    }
    /// <summary>
    /// Opens a TextMeshPro link's URL when a click lands on the body text. The press must be on
    /// bodyText's own object, and the link is found under the mouse with no camera. Its link ID is
    /// used as the URL, and any exception is swallowed.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        try
        {
            if (!gameObject.activeSelf)
                return;

            if (eventData.rawPointerPress != bodyText.gameObject)
                return;

            int linkIndex = TMP_TextUtilities.FindIntersectingLink(bodyText, Input.mousePosition, null);
            if (linkIndex != -1)
            { // was a link clicked?
                TMP_LinkInfo linkInfo = bodyText.textInfo.linkInfo[linkIndex];
                if (linkInfo.GetLinkID().Length > 0)
                {
                    Application.OpenURL(linkInfo.GetLinkID());
                }
            }
        }
        catch (Exception) { }
    }
    private string MigrateMsg()
    {
        string res = bodyText.text.Replace("\"", "");

        string spanTag = @"(<span\s)[a-zA-Z0-9-_\.\/\?=&#\""\s\:]+[>$]";
        string removeStyle = @"(https?:\/\/|www\.)[a-zA-Z0-9-_\.\/\?=&]+";
        RegexOptions options = RegexOptions.Multiline;

        List<string> matches = new List<string>();
        List<string> link = new List<string>();

        foreach (Match m in Regex.Matches(res, spanTag, options))
        {
            matches.Add(m.Value);

            string linkOutput = "<link=\"%1\">";

            foreach (Match l in Regex.Matches(m.Value, removeStyle))
            {
                link.Add(linkOutput.Replace("%1", l.Value));
            }
        }

        for (int i = 0; i < matches.Count; i++)
        {
            if (link.Count > 0)
            {
                res = res.Replace(matches[i], link[i] + "<color=#00B3ED><u>");
                // Replace converts every closing span at once, so the first pass of the loop
                // handles all of them.
                res = res.Replace("</span>", "</u></color></link>");
            }
            else
            {
                res = res.Replace(matches[i], "<color=#00B3ED><u>");
                res = res.Replace("</span>", "</u></color>");
            }
        }
        // Matches a backslash followed by n as two characters, not a newline character.
        res = res.Replace("\\n", "<br>");

        return res;
    }

    /// <summary>
    /// Reapplies the dim color on every call, but the popup colors only on the first call.
    /// isUpdated is set before the config checks, so if Global.global or its colorConfig is null on
    /// that first call, later calls do not apply the colors either. Without a commonUiPopup
    /// section, the defaults below are used.
    /// </summary>
    public void UpdateSkinColor()
    {
        UpdateDimColor();
        if (isUpdated)
            return;
        isUpdated = true;

        if (Global.global != null)
            if (Global.global.colorConfig != null)
            {
                string popUpBg = "#ffffff";
                string popUpText = "#000000";
                string oneBtn = "#ff0000"; //red
                string twoBtnLeft = "#ff0000";//red
                string twoBtnRight = "#ff0000";//red
                string checkBtn = "#000000"; //black
                string privateContinueBtn = "#ff0000"; //red
                string privateCancelBtn = "#ff0000"; //red

                if (Global.global.colorConfig.HasField("commonUiPopup"))
                {
                    // When present, the section replaces all eight defaults together rather than
                    // key by key.
                    JSONObject popupColors = Global.global.colorConfig["commonUiPopup"]["popUp"];
                    popUpBg = Format.ToString(popupColors["popUpBg"]);
                    popUpText = Format.ToString(popupColors["popUpText"]);
                    oneBtn = Format.ToString(popupColors["oneBtn"]);
                    twoBtnLeft = Format.ToString(popupColors["twoBtnLeft"]);
                    twoBtnRight = Format.ToString(popupColors["twoBtnRight"]);
                    checkBtn = Format.ToString(popupColors["checkBtn"]);
                    privateContinueBtn = Format.ToString(popupColors["privateContinueBtn"]);
                    privateCancelBtn = Format.ToString(popupColors["privateCancelBtn"]);
                }

                this.oneBtn.GetComponent<Image>().color = Format.ParseColor32(oneBtn);
                this.twoBtnLeft.GetComponent<Image>().color = Format.ParseColor32(twoBtnLeft);
                this.twoBtnRight.GetComponent<Image>().color = Format.ParseColor32(twoBtnRight);
                // Both checkbox states share the one configured check color.
                checkBtnOn.GetComponent<Image>().color = Format.ParseColor32(checkBtn);
                checkBtnOff.GetComponent<Image>().color = Format.ParseColor32(checkBtn);
                this.privateContinueBtn.GetComponent<Image>().color = Format.ParseColor32(privateContinueBtn);
                this.privateCancelBtn.GetComponent<Image>().color = Format.ParseColor32(privateCancelBtn);
                popupPanel.GetComponent<Image>().color = Format.ParseColor32(popUpBg);
                body.GetComponent<Image>().color = Format.ParseColor32(popUpBg);
                bodyText.color = Format.ParseColor32(popUpText);
                title.color = Format.ParseColor32(popUpText);
                checkBoxText.color = Format.ParseColor32(popUpText);
            }
    }

    /// <summary>
    /// Colors the CommonUiLoading dim panel with popUpDim when the commonUiPopup section exists,
    /// and otherwise with the default below. It does nothing when Global.global or its colorConfig
    /// is null.
    /// </summary>
    public void UpdateDimColor()
    {
        if (Global.global != null)
            if (Global.global.colorConfig != null)
            {
                string popupDim = "#00000099";
                if (Global.global.colorConfig.HasField("commonUiPopup"))
                {
                    popupDim = Format.ToString(Global.global.colorConfig["commonUiPopup"]["popUp"]["popUpDim"]);
                }

                GetComponent<CommonUiLoading>().dimPanel.GetComponent<Image>().color = Format.ParseColor32(popupDim);
            }
    }

    /// <summary>
    /// Looks only at the main panel; the private password form is not considered.
    /// </summary>
    public bool getHidden()
    {
        return !popupPanel.gameObject.activeSelf;
    }

    public void closePopUpIgnoreCallback(string btnType = "")
    {
    }

    /// <summary>
    /// Stops only the countdown. The grow animation in Update and any running adjustHeightSize
    /// coroutine carry on.
    /// </summary>
    public void stopTimersAndAnimations()
    {
        CancelInvoke("setTimeout");
    }
}
