/*
 * Runs two repeating background checks, both started on the first frame via InvokeRepeating. Every
 * 5 minutes, while a token exists, it makes a cash-balance request that keeps the server session
 * alive. Every 10 minutes it compares the version bundled with the build against the server's copy
 * and, if the server's is newer, offers an APK download.
 */
using System.IO;
using BestHTTP;
using ElRaccoone.Promises;
using UnityEngine;

/*
 * 클라이언트와 서버의 연결 유지를 체크하는 스크립트
 * 로비 version(ex. 0.0.6)과 설치된 빌드의 version(ex. 0.0.2)을 비교하며 버전이 서버 버전보다 낮을 경우 팝업창을 띄웁니다.
 * 토큰이 유효할 경우 로비 내 화면의 어떤 화면에 있든 5분마다 유저에게 이벤트가 발생하지 않아도 서버의 토큰을 연장합니다.
 */
public class SessionController : MonoBehaviour
{
    public static SessionController sessionController;
    private string url__hardcoded;
    /// <summary>
    /// Marks that the pending call is the single retry. A failure while it is set clears it and
    /// gives up until the next scheduled run.
    /// </summary>
    bool isSecondTry;
    string internalToken = null;
    HTTPRequest request;

    void Start()
    {
        isSecondTry = false;
        internalToken = null;
        InvokeRepeating("extendSessionToken",0.0f, 300.0f); //0초부터 300초마다 (5분)
        InvokeRepeating("getVersion",0.0f, 600.0f); //0초부터 600초마다 (10분)
    }
    
    public void extendSessionToken()
    {
        // Without skin info or a token there is no session to extend, so the call is skipped until
        // the next 5-minute run.
        if (Global.global.skinInfo == null || Global.global.internalToken == "" || Global.global.internalToken == null)
        {
            return;
        }
        url__hardcoded = Format.ToString(Global.global.skinInfo["host"]) + "/frontend/balance";
        internalToken = Global.global.internalToken;
        // The balance request itself acts as the keep-alive, so its success needs no handling.
        RestCash.restCash.getCashBalance()
        .Then(() =>
        {//성공

        }).Catch(e =>
        {//실패 -> 재시도 1번
            if (isSecondTry) {
                isSecondTry = false; //초기화
                return;
            }
            isSecondTry = true;
            // Retries once after 60 s; this Invoke runs alongside the 300 s repeating schedule.
            Invoke("extendSessionToken", 60.0f);
        });
    }
    
    public void getVersion()
    {
        // Reads the version bundled with the build from StreamingAssets.
        string skinFilePath = Path.Combine(Application.streamingAssetsPath + "/local_www/skin-info/mobile-skin.json");
        WWW www = new WWW(skinFilePath);
        // Spins until the WWW load completes, so the calling frame is blocked during the read.
        while (!www.isDone) 
        {}
        // Swaps single quotes for double quotes so the file parses as JSON.
        string jsonString = www.text.Replace("'","\"");
        JSONObject skinInfo = new JSONObject(jsonString);
        string oldVersion = Format.ToString(skinInfo["version"]);
        
        System.DateTime nowDate = System.DateTime.Now;
        // The timestamp query string makes each version request a distinct URL, so caches cannot
        // return an older file.
        string currDate = nowDate.ToString("yyyyMMddHHmmss");

        string newVersion = null;
        HTTPRequest request = new HTTPRequest(new System.Uri(Format.ToString(skinInfo["host"]) + "/updapp/" + "mobile-skin.json?timestamp=" + currDate), HTTPMethods.Get, (req, resp) =>
        {
            if (resp != null && resp.IsSuccess)
            {
                if (resp.StatusCode == 200)
                { 
                    JSONObject data = new JSONObject(resp.DataAsText);
                    if (data.HasField("version"))
                    {
                        newVersion = Format.ToString(data["version"]);

                        // System.Version compares component by component numerically, so "0.0.10"
                        // counts as newer than "0.0.9". A malformed version string throws here.
                        System.Version oldVersionObj = new System.Version(oldVersion);
                        System.Version newVersionObj = new System.Version(newVersion);
                        if (oldVersionObj.CompareTo(newVersionObj) < 0)
                        {   // 빌드 버전 0.0.2 < 클라이언트 버전 0.0.6 일 경우 업데이트 창을 확인버튼 누르기 전까지 지속적으로 띄운다.
                            #region 업데이트 창
                            string msg = "New client version(v" + newVersion + ") is available. " +
                            "Click the OK button to start downloading the new version.";
                            
                            CommonUiPopup.popup.openPopUpWithTwoButtons(
                                msg,
                                101, () => { },
                                () =>
                                {
                                    System.DateTime openDate = System.DateTime.Now;
                                    string openDateStr = openDate.ToString("yyyyMMddHHmmss");
                                    // The OK action opens the installer APK named after skinInfo's
                                    // name, again with a timestamp query.
                                    Application.OpenURL(Format.ToString(skinInfo["host"]) + "/installer/" + Format.ToString(skinInfo["name"]) + ".apk?timestamp=" + openDateStr);
                                }, 0);
                            #endregion 업데이트 창
                        }
                    }
                }
            }
        }
        );
        request.SetHeader("Content-Type", "application/json");
        request.Send();
    }
}
