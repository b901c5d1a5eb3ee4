/*
 * Drives a login screen: it restores the remember-password and auto-login toggles and saved
 * credentials from PlayerPrefs, themes and lays out the view, and on a login click hashes the
 * credentials over the socket, then sends them to the agent server through a promise. A successful
 * server reply either opens an OTP popup or hands the session token on to the frontend login. A
 * failure shows an error or downtime popup and turns auto-login off. PlayerPrefs holds the toggle
 * states as the strings "True"/"False", and every handler here reads and writes those same keys.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ElRaccoone.Promises;
using TMPro;

/// <summary>
/// Runs on the login panel object; the public fields are scene references assigned in the
/// inspector.
/// </summary>
public class LoginButton : MonoBehaviour
{
    public Transform loginPanel;
    public InputField inputId;

    public InputField inputPassword;

    public Toggle isAutoLogin;

    public Toggle isRememberPassword;

    public Transform signUpLinkText;

    public RectTransform loginButton;

    public Text loginIdPlaceHolder;

    public Text forgotPassword;

    /// <summary>
    /// Makes UpdateSkinColor take effect at most once per instance.
    /// </summary>
    private bool isUpdated = false;
    /// <summary>
    /// Whether the password field currently shows plain text; OnClickShowPassword flips it.
    /// </summary>
    private bool showPassword = false;
    public Image hidePasswordImage;
    public Image showPasswordImage;

    /// <summary>
    /// Pool of backgrounds; one is picked at random each time Start runs.
    /// </summary>
    public Sprite[] sprites;
    public Image backGroundImage;
    public RectTransform middleLoginInput;

    // Start is called before the first frame update
    void Start()
    {
        UpdateViewWithReferenceResolution();
        // The listeners are added before the saved states are loaded below, so setting isOn from
        // PlayerPrefs fires them when the value changes. Loading auto-login as on therefore also
        // forces remember-password on and locks it.
        isAutoLogin.onValueChanged.AddListener((bool a )  => { isAutoLoginChanged(isAutoLogin);});
        isRememberPassword.onValueChanged.AddListener((bool a ) => { isRememberPasswordChanged(isRememberPassword);});
        if (PlayerPrefs.HasKey("isRememberPassword"))
        {
            // Convert.ToBoolean accepts only "True"/"False" (any case), which is what
            // bool.ToString writes elsewhere in this class.
            isRememberPassword.isOn = Convert.ToBoolean(PlayerPrefs.GetString("isRememberPassword"));

            // Saved credentials are filled in only when the stored flag is exactly "True" and an
            // id was saved.
            if(PlayerPrefs.GetString("isRememberPassword") == "True" && PlayerPrefs.HasKey("keyScriptId"))
            {
                this.GetComponent<LoginButton>().inputId.text = PlayerPrefs.GetString("keyScriptId");
                this.GetComponent<LoginButton>().inputPassword.text = PlayerPrefs.GetString("keyScriptPw");
            }

        }
        else
        {
            PlayerPrefs.SetString("isRememberPassword", "False");
        }

        if (PlayerPrefs.HasKey("isAutoLogin"))
        {
            isAutoLogin.isOn = System.Convert.ToBoolean(PlayerPrefs.GetString("isAutoLogin"));

        }
        else
        {
            PlayerPrefs.SetString("isAutoLogin", "False");
        }

        UpdateSkinColor();
        //set background image load random
        this.loadRandomBackGroundImages();
        this.setLangLoginPopup();
    }
    private void UpdateViewWithReferenceResolution()
    {
        float current_resolution = Screen.height;
        float real_resolution = Screen.width;

        float current_ratio = current_resolution / real_resolution;

        // Ratio is height over width, so only tall portrait screens match: 1920x1080 gives 1.78
        // and is scaled to 85%, while 2340x1080 gives 2.17 and landscape gives under 1, and both
        // stay unscaled.
        if (current_ratio <= 1.8f && current_ratio > 1.5f)
        {
            middleLoginInput.transform.localScale = new Vector3(0.85f, 0.85f, 1f);
        }
    }

    private void isAutoLoginChanged(Toggle change)
    {
        // Auto-login needs the stored credentials, so turning it on also turns remember-password
        // on and disables that toggle, greying its label. Turning auto-login off only unlocks it
        // and leaves its value unchanged.
        if (isAutoLogin.isOn)
        {
            PlayerPrefs.SetString("isAutoLogin", "True");

            //auto login check
            isRememberPassword.isOn = true;
            PlayerPrefs.SetString("isRememberPassword", "True");

            //아이디 저장 비활성화
            isRememberPassword.enabled = false;

            isRememberPassword.GetComponentInChildren<Text>().color = Color.gray;
        }
        else
        {
            PlayerPrefs.SetString("isAutoLogin", "False");
            //아이디 저장 활성화
            isRememberPassword.GetComponentInChildren<Text>().color = Color.black;
            isRememberPassword.enabled = true;
        }


    }

    private void isRememberPasswordChanged(Toggle change)
    {
        if (isRememberPassword.isOn)
        {
            PlayerPrefs.SetString("isRememberPassword", "True");
        }
        else
        {
            PlayerPrefs.SetString("isRememberPassword", "False");
        }
    }

    public void OnClickLogIn()
    {
        string id = this.inputId.text;
        string pass = this.inputPassword.text;

        // The hashing callback gets a string; "failure" ends the attempt here with no further
        // action, and any other value is treated as the auth token.
        SocketController.socketManager.getHashingAuth(id, pass, new SocketController.CallbackGetHashingAuth((string res) =>
        {
            if (res != "failure")
            {
                // Preferences are saved from the toggles only once hashing succeeds, and the
                // remember flag is read back at once to decide whether to keep or delete the
                // credentials.
                PlayerPrefs.SetString("isRememberPassword", this.isRememberPassword.isOn.ToString());

                //아이디 저장을 체크했을 경우에만 저장한다
                if (PlayerPrefs.GetString("isRememberPassword") == "True")
                {
                    PlayerPrefs.SetString("keyScriptId", id);
                    //로그인 비밀번호 저장
                    PlayerPrefs.SetString("keyScriptPw", pass);
                }
                else
                {
                    PlayerPrefs.DeleteKey("keyScriptId");
                    PlayerPrefs.DeleteKey("keyScriptPw");
                }

                PlayerPrefs.SetString("isAutoLogin", this.isAutoLogin.isOn.ToString());

                this.login(res, id);
            }
        }));
    }

    

    public void OnClickShowPassword()
    {
        showPassword = !showPassword;
        showPasswordImage.gameObject.SetActive(!showPassword);
        hidePasswordImage.gameObject.SetActive(showPassword);

        if (showPassword)
            this.inputPassword.contentType = InputField.ContentType.Standard;
        else
            this.inputPassword.contentType = InputField.ContentType.Password;


        // Changing contentType does not redraw the existing text by itself, so the label is
        // refreshed to show or mask it.
        this.inputPassword.ForceLabelUpdate();
    }

    
    private void login(string auth, string id)
    {
        CommonUiLoading.loading.spinOn();

        restAccount.raccount.LoginForAgentServer(auth, id).Then(res =>
        {
            // A reply carrying both id and iv means a second factor is required: the spinner stops
            // and the OTP popup takes over with the same auth and id, and no session token is
            // read.
            if (res.HasField("id") && res.HasField("iv"))
            {
                CommonUiLoading.loading.spinOff();
                CommonUiOTPPopup.popup.bindDataForPost(Format.ToString(res["id"]), Format.ToString(res["iv"]), auth, id);
                CommonUiOTPPopup.popup.showOTPPopup();
                return;
            }

            Global.global.sessionToken = Format.ToString(res["sessionToken"]);
            Login.login.runAuthorizeAndLoginToFrontend(Format.ToString(res["sessionToken"]), id);

        }).Catch(exception =>
        {
            // The promise rejects with a plain Exception, so dropping its type prefix leaves the
            // message as the error code, e.g. "System.Exception: 401" gives "401".
            string errorCode = exception.ToString().Replace("System.Exception: ", "");

            CommonUiLoading.loading.spinOff();
           


            RestConfiguration.restConfiguration.getStatusConfig().Then(resp =>
            {
                // The error code is shown only when the status config explicitly says isDownTime
                // is "false"; a missing field or any other value is shown as downtime.
                if (resp.HasField("isDownTime") && Format.ToString(resp["isDownTime"]) == "false")
                {
                    CommonUiPopup.popup.onErrorPopupRequest(errorCode, new CommonUiPopup.callbackOpenPopUpWithOneButton(() => { }), true);
                }
                else
                {
                    //downtime 일 경우
                    CommonUiPopup.popup.onErrorPopupRequest("downTime", new CommonUiPopup.callbackOpenPopUpWithOneButton(() => { }), false);
                }


                //자동로그인 체크를 해제
                if (this.isAutoLogin.isOn)
                {
                    // Any failed login clears auto-login, so the next start does not retry it
                    // automatically.
                    this.isAutoLogin.isOn = false;
                    PlayerPrefs.SetString("isAutoLogin", "False");
                }

            });


        }).Finally(() =>
        {

        });

    }

    public void onSocketMessage(JSONObject payload)
    {

    }

    public void UpdateSkinColor()
    {
        // isUpdated is set even when no color config exists yet, so later calls change nothing.
        if (isUpdated) return;

        isUpdated = true;

        if (Global.global != null && Global.global.colorConfig != null)
        {

            // Fallback colors, used when colorConfig has no loginView section; the forgot-password
            // link shares the sign-up color.
            string loginButtonTxt = "#ffffff";
            string signUpTxt = "#9e7dff";

            if (Global.global.colorConfig.HasField("loginView"))
            {
                var loginView = Global.global.colorConfig["loginView"];

                loginButtonTxt = Format.ToString(loginView["loginButtonTxt"]);
                signUpTxt = Format.ToString(loginView["signUp"]);

            }

            loginButton.GetComponentInChildren<Text>().color = Format.ParseColor32(loginButtonTxt);
            signUpLinkText.GetComponentInChildren<TextMeshProUGUI>().color = Format.ParseColor32(signUpTxt);
            forgotPassword.GetComponent<Text>().color = Format.ParseColor32(signUpTxt);

            string mainBackGroundColor = "#102544";

            if (Global.global.colorConfig.HasField("common"))
            {
                mainBackGroundColor = Format.ToString(Global.global.colorConfig["common"]["mainBg"]);
            }
            
            loginPanel.GetComponent<Image>().color = Format.ParseColor32(mainBackGroundColor);

        }
    }

    private void loadRandomBackGroundImages()
    {
        // The int overload of Random.Range excludes its upper bound, so the index always falls
        // within the array.
        int value = UnityEngine.Random.Range(0, sprites.Length);

        backGroundImage.sprite = sprites[value];
    }

    private void setLangLoginPopup()
    {
        // emailLogin이 false일때만 
        if (Global.global != null && Global.global.websiteConfig != null)
        {
            // The username placeholder appears only when isEmailLogin is the string "false"; a
            // missing config or any other value falls through to the email prompt.
            if (Format.ToString(Global.global.websiteConfig["isEmailLogin"]) == "false")
            {
                this.loginIdPlaceHolder.text = "Your username";
                return;
            }
        }


        this.loginIdPlaceHolder.text = "Your email";


    }


}
