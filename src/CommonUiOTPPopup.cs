/*
 * Drives a six-digit one-time-code dialog for login: bindDataForPost stores the login identifiers,
 * showOTPPopup dims the screen and focuses a hidden input field, and onInputValueChanged mirrors
 * that field's text into one box per digit. When six characters are entered, onInputsFulfilled
 * posts them and either hands the returned session token to the login flow or shows the wrong-code
 * notice. closeOTPPopup clears the boxes and the bound identifiers, so bindDataForPost must run
 * again before the next show. Coroutines run the verifying spinner and hide the resend notice
 * after a delay.
 */
using System.Collections;
using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using ElRaccoone.Promises;
using BestHTTP;

public class CommonUiOTPPopup : MonoBehaviour
{
    /// <summary>
    /// Set in Start to the latest instance so other code can reach the popup without a reference.
    /// </summary>
    public static CommonUiOTPPopup popup;

    public GameObject OTPPopupObj;

    public RectTransform bg;
    public RectTransform closeBtn;

    public RectTransform mainBody;
    public RectTransform resendRequested;
    public RectTransform wrongCode;
    public RectTransform verifyingContainer;
    public RectTransform inputValueContainer;

    public Image verifyingFrameImage;

    public Text title;
    public Text inputContainerLabel;
    public TMP_Text resendCodeText;

    /// <summary>
    /// Holds the hidden field's text as of the last change.
    /// </summary>
    private string prevOTPInput = "";

    public TMPro.TMP_InputField[] inputFields;
    public Sprite[] verifyingFrames;

    /// <summary>
    /// Besides allowing a stop, a non-null value keeps the frame animation going; clearing it ends
    /// the chain at its next step.
    /// </summary>
    private Coroutine verifyingFrameAniCoroutine = null;
    private Coroutine requestedNewCodeCoroutine = null;
    void Start()
    {
        popup = this;
        UpdateSkinColor();
        SetLocalizableString();
    }

    private bool isUpdated = false;
    private void OnDisable()
    {
        if (verifyingFrameAniCoroutine != null)
        {
            StopCoroutine(verifyingFrameAniCoroutine);
            verifyingFrameAniCoroutine = null;
        }
    }
    /// <summary>
    /// Filled by bindDataForPost and sent with the verification request; emptied by closeOTPPopup.
    /// </summary>
    string idForOTP, ivForOTP, auth, id;
    public void bindDataForPost(string _idForOTP, string _ivForOTP, string _auth, string _id)
    {
        idForOTP = _idForOTP;
        ivForOTP = _ivForOTP;
        auth = _auth;
        id = _id;
    }

    public void showOTPPopup()
    {
        SetLocalizableString();
        GetComponent<CommonUiLoading>().showDim(true, "#000000C8");
        OTPPopupObj.SetActive(true);
        focusOnInputValueContainer(0);
    }

    public void closeOTPPopup()
    {
        foreach (TMPro.TMP_InputField field in inputFields)
        {
            field.text = "";
        }
        GetComponent<CommonUiLoading>().showDim(false);
        GetComponent<CommonUiLoading>().spinOff();
        // Clearing the handle lets the running animation step see null and stop scheduling further
        // frames.
        verifyingFrameAniCoroutine = null;
        idForOTP = ivForOTP = auth = id = "";
        wrongCode.gameObject.SetActive(false);
        OTPPopupObj.SetActive(false);
    }

    /// <summary>
    /// The request always takes the field texts joined in array order, and the boxes are emptied
    /// before the reply arrives.
    /// </summary>
    public void onInputsFulfilled()
    {
        JSONObject dataForPost = new JSONObject();
        dataForPost.AddField("idForOTP", idForOTP);
        dataForPost.AddField("ivForOTP", ivForOTP);
        dataForPost.AddField("idFromLogin", id);
        dataForPost.AddField("auth", auth);
        toggleValidating(true);
        string otpInputs = "";

        foreach (TMPro.TMP_InputField field in inputFields)
        {
            otpInputs += field.text;
            field.text = "";
        }

        restAccount.raccount.postVerifyOTP(otpInputs, dataForPost).Then(res =>
        {
            // A reply without isValid is treated as a success, so only an explicit false keeps the
            // popup open.
            if (res.HasField("isValid"))
            {
                if (!Format.ToBool(res["isValid"]))
                {
                    toggleValidating(false);
                    wrongCode.gameObject.SetActive(true);
                    // The dim is requested again so the wrong-code state keeps the dark backdrop.
                    GetComponent<CommonUiLoading>().showDim(true, "#000000C8");
                    return;
                }
            }
            toggleValidating(false);
            closeOTPPopup();
            Global.global.sessionToken = Format.ToString(res["sessionToken"]);
            Login.login.runAuthorizeAndLoginToFrontend(Format.ToString(res["sessionToken"]), id);
        }).Catch(err =>
        {
            wrongCode.gameObject.SetActive(true);
            toggleValidating(false);
            GetComponent<CommonUiLoading>().showDim(true, "#000000C8");
            // The error text is compared after removing its exception prefix, so a failure whose
            // message is 465 closes the popup and shows the localized notice.
            if (err.ToString().Replace("System.Exception: ", "") == "465")
            {
                closeOTPPopup();
                string text = Format.ToString(Global.global.langCommonMessage["WL-login465-OTP-error"]);
                CommonUiPopup.popup.openPopUpWithOneButton(text, 99, null);

            }
        });
    }

    /// <summary>
    /// Expects six boxes; the hidden field's text is spread one character per box. For example,
    /// text 123 with caret 3 fills boxes 0 to 2 with 1, 2 and 3, empties the rest, and outlines box
    /// 3 in blue with the wider 4,-4 offset.
    /// </summary>
    public void onInputValueChanged()
    {
        TMPro.TMP_InputField inputContainer = inputValueContainer.GetComponent<TMPro.TMP_InputField>();
        void handleOutline(bool _isFocus, TMPro.TMP_InputField _inputField)
        {
            Color output = _isFocus ? Format.ParseColor32("#0e90ff") : Format.ParseColor32("#000000");
            Vector2 effectDistance = _isFocus ? new Vector2(4, -4) : new Vector2(2, -2);
            _inputField.GetComponentInParent<Outline>().effectColor = output;
            _inputField.GetComponentInParent<Outline>().effectDistance = effectDistance;
        }
        int i = 0;
        foreach (TMPro.TMP_InputField field in inputFields)
        {
            string str = inputContainer.text;
            if (str.Length > i)
            {
                inputFields[i].text = str.Substring(i, 1);
            }
            else
            {
                inputFields[i].text = "";
            }
            handleOutline(false, field);
            i++;
        }
        // A caret at 6 means every box is filled, so none gets the focus outline.
        if (inputContainer.caretPosition < 6)
        {
            handleOutline(true, inputFields[inputContainer.caretPosition]);
        }
        prevOTPInput = inputContainer.text;
        // Reaching six characters submits at once, with no separate confirm button.
        if (inputContainer.text.Length == 6)
        {
            onInputsFulfilled();
        }
    }


    public void onResendCodeClicked()
    {
        // A successful re-login request is what makes the server send a new code.
        restAccount.raccount.LoginForAgentServer(auth, id).Then(res =>
        {
            resendRequested.gameObject.SetActive(true);
            wrongCode.gameObject.SetActive(false);
            // Any running hide timer is stopped first, so the notice always stays up a full five
            // seconds after the latest resend.
            if (requestedNewCodeCoroutine != null)
            {
                StopCoroutine(requestedNewCodeCoroutine);
                requestedNewCodeCoroutine = null;
                requestedNewCodeCoroutine = StartCoroutine(requestedNewCode());
            }
            else
            {
                requestedNewCodeCoroutine = StartCoroutine(requestedNewCode());
            }
        }).Catch(err =>
        {
            // An error message of 464 closes the popup and shows a one-button notice.
            if (err.ToString().Replace("System.Exception: ", "") == "464")
            {
                closeOTPPopup();
                string text = Format.ToString(Global.global.langCommonMessage["WL-login429-OTP-error"]);
                CommonUiPopup.popup.openPopUpWithOneButton(text, 2, null);
            }
        });
    }
    private IEnumerator requestedNewCode()
    {
        yield return new WaitForSeconds(5.0f);
        resendRequested.gameObject.SetActive(false);
        requestedNewCodeCoroutine = null;
    }
    public void focusOnInputValueContainer(int index)
    {
        TMPro.TMP_InputField container = inputValueContainer.GetComponent<TMPro.TMP_InputField>();
        container.Select();
        container.ActivateInputField();
        // The caret is put one place after the given index.
        container.caretPosition = index + 1;
    }

    /// <summary>
    /// Swaps the digit boxes for the spinner while a request is pending; turning it off also clears
    /// the hidden field and refocuses it for a fresh code.
    /// </summary>
    private void toggleValidating(bool isVerifying = true)
    {
        mainBody.gameObject.SetActive(!isVerifying);
        verifyingContainer.gameObject.SetActive(isVerifying);
        if (isVerifying)
        {
            verifyingFrameAniCoroutine = StartCoroutine(verifyingFrameAni());
        }
        else
        {

            if (verifyingFrameAniCoroutine != null)
            {
                StopCoroutine(verifyingFrameAniCoroutine);
                verifyingFrameAniCoroutine = null;
            }
            inputValueContainer.GetComponent<TMPro.TMP_InputField>().text = "";
            focusOnInputValueContainer(0);
        }
    }
    /// <summary>
    /// Each step waits 0.08 seconds, shows one sprite and starts the next step; the index runs 0 to
    /// 11 and then wraps, so twelve frames loop, e.g. frame 11 is followed by 0.
    /// </summary>
    private IEnumerator verifyingFrameAni(int _frameIdx = 0)
    {
        yield return new WaitForSeconds(0.08f);
        verifyingFrameImage.sprite = verifyingFrames[_frameIdx];
        if (verifyingFrameAniCoroutine != null)
        {
            StartCoroutine(verifyingFrameAni(_frameIdx == 11 ? 0 : ++_frameIdx));
        }
    }
    public void UpdateSkinColor()
    {
        // The flag is set before the null checks, so this body runs at most once, even if the
        // global config is not ready on that call.
        if (isUpdated) return;
        isUpdated = true;
        if (Global.global != null && Global.global.colorConfig != null)
        {
            // White background and black close button are used when the color config has no entry
            // for this popup.
            string colorBg = "#ffffff";
            string colorClose = "#000000";

            if (Global.global.colorConfig.HasField("commonUiOTPPopup"))
            {
                JSONObject color = Global.global.colorConfig["commonUiOTPPopup"];
                colorBg = Format.ToString(color["bg"]);
                colorClose = Format.ToString(color["btnClose"]);
            }

            bg.GetComponent<Image>().color = Format.ParseColor32(colorBg);
            closeBtn.GetComponent<Image>().color = Format.ParseColor32(colorClose);
        }
    }
    public void SetLocalizableString()
    {
        // Skips all labels when language data is not loaded; showOTPPopup calls this again so
        // late-loaded text still appears.
        if (Global.global?.langDesktopWebsiteView2 == null) return;
        var commonLanguageData = Global.global.langDesktopWebsiteView2["global-common"];
        var authLanguageData = Global.global.langDesktopWebsiteView2["login"];

        title.text = Format.ToString(authLanguageData["otp-box-title"]).ToUpper();
        inputContainerLabel.text = Format.ToString(authLanguageData["enter-otp-code"]);
        resendCodeText.text = Format.ToString(authLanguageData["otp-resend-code"]);
        wrongCode.GetComponent<TMP_Text>().text = Format.ToString(authLanguageData["otp-failed"]);
        resendRequested.GetComponent<TMP_Text>().text = Format.ToString(authLanguageData["otp-new-code-requested"]);
    }
}
