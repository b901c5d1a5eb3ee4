/*
 * Connects the Unity client to a socket that runs inside a hidden UniWebView page. C# calls
 * JavaScript functions on that page to connect, send packets and ask for state, and the page
 * answers with messages that all arrive in one OnMessageReceived handler. That handler updates the
 * connection flags, joins fragmented packets back together and routes each parsed packet. In
 * GameScene packets go to the in-game message controller; in the lobby and intro scenes they drive
 * popups, restriction checks and lobby controllers. The page must finish loading first:
 * OnPageFinished marks the view loaded and starts the connection, and most senders use the view
 * without checking it. The static socketManager instance, the scene captured at Start and shared
 * Global state link the pieces, while checkRestrictions merges server restriction lists into
 * Global.global.playerRestrictions.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using ElRaccoone.Promises;
using System;
using System.Globalization;

/// <summary>
/// In lobby scenes this expects to sit on an object that also carries LobbyController and has
/// children named SideNavigation, Settings, CashFilter, TournamentFilter and SngFilter. Several
/// handlers look those up by name or type.
/// </summary>
public class SocketController : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the instance that woke most recently. Other code, and this class's own
    /// message handler, send packets through it.
    /// </summary>
    public static SocketController socketManager;
    /// <summary>
    /// Root of the lobby UI. Its LobbyController receives forwarded lobby packets and some 614
    /// failures.
    /// </summary>
    public RectTransform lobbyCanvas;
    /// <summary>
    /// Created once in OpenWebViewForSocketIO. Every method that uses it without a null check
    /// assumes it already exists.
    /// </summary>
    UniWebView webView;
    /// <summary>
    /// Captured once in Start, so every scene-name check in the callbacks compares against the
    /// scene that was active when this component started.
    /// </summary>
    Scene scene;
    public int gameNumber;
    /// <summary>
    /// Set true by the opened, reopened, joined and welcome callbacks. Set false by the closed and
    /// unjoined callbacks.
    /// </summary>
    public bool isConnected;
    /// <summary>
    /// Becomes true when the page finishes loading. Until then, OnApplicationPause does nothing on
    /// resume.
    /// </summary>
    public bool webViewLoaded;
    /// <summary>
    /// Buffer for fragmented callback_socketMessage packets. It holds the pieces seen so far and is
    /// emptied when the final piece, with index 0, arrives.
    /// </summary>
    private string combinedString = "";
    private Coroutine pollingObj;

    /// <summary>
    /// Awake runs before Start, so socketManager is assigned before the web view opens and before
    /// its handler calls socketManager.sendCorePacket.
    /// </summary>
    private void Awake() {
        socketManager = this;
    }

    // Start is called before the first frame update
    void Start() {
        // The scene must be cached before the view opens, because every later handler branches on
        // scene.name.
        scene = SceneManager.GetActiveScene();
        OpenWebViewForSocketIO();
    }

    /// <summary>
    /// Turns the loader off and shows the "503" error popup. Outside GameScene it uses the shared
    /// popup and loading singletons, and OK returns the lobby to the Login view. In GameScene it
    /// uses the components under the current game channel's view, and OK reloads IntroScene with
    /// Login as the target view.
    /// </summary>
    public void raiseNetworkConnectionPopup()
    {

        if (scene.name != "GameScene")
        {
            CommonUiLoading.loading.spinOff();
            CommonUiPopup.popup.onErrorPopupRequest("503", delegate () {
                GetComponent<LobbyController>().setActiveView(LobbyMenu.Login);
            });
        } else {
			((CommonUiLoading)Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponentInChildren(typeof(CommonUiLoading))).spinOff();
			((CommonUiPopup)Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponentInChildren(typeof(CommonUiPopup))).onErrorPopupRequest("503", delegate () {
                Global.global.targetIntroView = LobbyMenu.Login;
                SceneManager.LoadScene("IntroScene");
			});
		}
	}

    /// <summary>
    /// Clears the web view's cache. The view must already exist.
    /// </summary>
    public void purgeCache() {
        webView.CleanCache();
    }

    /// <summary>
    /// Runs only on resume (pause is false), only after the page has loaded, and never while the
    /// intro scene shows the login view. With a live socket it just refreshes the cash balance.
    /// With a dead socket it refreshes the balance first and then reconnects: lobby scenes close
    /// and restart the page connection, GameScene is reloaded. A balance failure on either path
    /// raises the network popup instead.
    /// </summary>
    public void OnApplicationPause(bool pause) {
        if (scene.name == "IntroScene" && Global.global.currentIntroView == LobbyMenu.Login) return;
        if (!pause && webViewLoaded) {
            // The answer arrives later through callback_isSocketConnected. If the JavaScript call
            // itself fails, the answer is false at once.
            isSocketConnected(delegate (bool isConnected) {
                if (isConnected) {
                    // A successful refresh does nothing here. Only a failure has an effect, and it
                    // raises the network popup.
                    RestCash.restCash.getCashBalance().Then(delegate () {}).Catch(delegate (Exception e ) {
                        raiseNetworkConnectionPopup();
                    });
                } else {
                    RestCash.restCash.getCashBalance().Then(delegate () {
                        if (scene.name != "GameScene") {
                            // The page's existing core server connection is closed before
                            // startGame runs again.
                            closeCoreServer();
                            CommonUiLoading.loading.spinOn();
                            connectSocketIO();
                        } else {
                            SceneManager.LoadScene("GameScene");
                        }
                    }).Catch(delegate (Exception e) {
                        raiseNetworkConnectionPopup();
                    });
                }

            });
        }
    }

    /// <summary>
    /// Starts the page-side connection with window.startGame. It passes "gc" in GameScene and "mc"
    /// elsewhere, then the internal token and the skin's env value, both escaped for a
    /// single-quoted JavaScript string. An empty internal token skips the call, so no connection is
    /// attempted until login has produced one.
    /// </summary>
    void connectSocketIO() {
        if (Global.global.internalToken != "") {
            CommonUiLoading.loading.spinOn();
            string typ = (scene.name == "GameScene") ? "gc" : "mc";
            webView.EvaluateJavaScript("window.startGame('" + typ + "', '" + escapeJs(Global.global.internalToken) + "', '" + escapeJs(Format.ToString(Global.global.skinInfo["env"])) + "');", delegate(UniWebViewNativeResultPayload payload) {});
        }
    }

    /// <summary>
    /// Creates the web view on first use; after that it only reconnects. Event handlers are
    /// attached only on the creation path, so each is registered once per view.
    /// </summary>
    void OpenWebViewForSocketIO() {
        if (webView != null) {
            connectSocketIO();
        } else {
            // Remote debugging of the page is enabled only in debug builds.
            UniWebView.SetWebContentsDebuggingEnabled(Debug.isDebugBuild);
            var webViewGameObject = new GameObject("UniWebView");
            webView = webViewGameObject.AddComponent<UniWebView>();
            // An x of three screen widths to the left keeps the view off screen while Show still
            // lets the page load and run. The view is half the screen wide and half the screen
            // high.
            webView.Frame = new Rect(-Screen.width*3, 0, Screen.width / 2, Screen.height / 2);
            webView.SetBackButtonEnabled(false);

            // The page is loaded from StreamingAssets under local_www.
            string pageUrl = UniWebViewHelper.StreamingAssetURLForPath("local_www/webview.html");
            webView.Load(pageUrl);
            // Messages the page sends through this URL scheme arrive in OnMessageReceived with a
            // Path and Args.
            webView.AddUrlScheme("pelrovio");
            webView.Show();

            // Returning false refuses every close request, so the view stays alive.
            webView.OnShouldClose += (view) => {
                return false;
            };

            // Each time the page finishes loading, it marks the view loaded and starts the
            // connection. On the intro login view it also triggers auto-login, but only when the
            // saved isAutoLogin preference is exactly "True" and keyScriptId is saved.
            webView.OnPageFinished += (view, statusCode, url) => {
                webViewLoaded = true;
                connectSocketIO();
                if (scene.name == "IntroScene" && Global.global.currentIntroView == LobbyMenu.Login && PlayerPrefs.HasKey("isAutoLogin") && PlayerPrefs.GetString("isAutoLogin") == "True" && PlayerPrefs.HasKey("keyScriptId")) {
                     GetComponent<LoginButton>().OnClickLogIn();
                }
            };

            // Dispatches on message.Path. Every recognised path calls window.pushPacket on the
            // page, including split-packet fragments that return early, so that call runs once per
            // handled message. Unknown paths do nothing.
            webView.OnMessageReceived += (view, message) => {
                if (message.Path.Equals("callback_socketOpened")) {
                    webView.EvaluateJavaScript("window.pushPacket();", delegate(UniWebViewNativeResultPayload payload) { });
                    // A newly opened socket, unlike a reopened one, also announces itself with a
                    // LiveConnectivity packet that carries an empty object payload.
                    socketManager.sendCorePacket("LiveConnectivity", new JSONObject(JSONObject.Type.OBJECT));
                    isConnected = true;
                } else if (message.Path.Equals("callback_socketReopened")) {
                    webView.EvaluateJavaScript("window.pushPacket();", delegate(UniWebViewNativeResultPayload payload) { });
                    isConnected = true;
                } else if (message.Path.Equals("callback_socketClosed")) {
                    webView.EvaluateJavaScript("window.pushPacket();", delegate(UniWebViewNativeResultPayload payload) { });
                    isConnected = false;
                    // In lobby scenes a close only clears the flag.
                    if (scene.name != "GameScene") return;
                    // Skips the 503 popup when the game view's popup already holds the
                    // GC-notice-another key, so that notice is not replaced.
                    if (Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponentInChildren<CommonUiPopup>().mlKey == "GC-notice-another") return;
                    // Cleared before the popup appears. callback_unjoined clears the same flag
                    // when it fires in GameScene.
                    PokerModel.kpokerModel.isGetStartFirstTableState = false;
                    Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponentInChildren<CommonUiLoading>().spinOff();
                    Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponentInChildren<CommonUiPopup>().onErrorPopupRequest("503", delegate () {
                        Global.global.targetIntroView = LobbyMenu.Login;
                        // Records in Global that IntroScene was reached through this game-scene
                        // disconnect path.
                        Global.global.isFromGC = true;
                        SceneManager.LoadScene("IntroScene");
                    });
                } else if (message.Path.Equals("callback_socketForceClosed")) {
                    // Force-closed sockets are handled only outside GameScene. After the status
                    // config arrives, an isDownTime of exactly "false" shows the 503 popup; any
                    // other value, or a missing field, shows the downTime popup. Both send the
                    // lobby back to Login.
                    webView.EvaluateJavaScript("window.pushPacket();", delegate(UniWebViewNativeResultPayload payload) { });
                    if (scene.name == "GameScene") return;
                    CommonUiLoading.loading.spinOff();
                    RestConfiguration.restConfiguration.getStatusConfig().Then(delegate (JSONObject resp) {
                        CommonUiLoading.loading.spinOff();
                        if (resp.HasField("isDownTime") && Format.ToString(resp["isDownTime"]) == "false") {
                            CommonUiPopup.popup.onErrorPopupRequest("503", delegate () {
                                GetComponent<LobbyController>().setActiveView(LobbyMenu.Login);
                            });
                        } else {
                            CommonUiPopup.popup.onErrorPopupRequest("downTime", delegate () {
                                GetComponent<LobbyController>().setActiveView(LobbyMenu.Login);
                            });
                        }
                    });
                } else if (message.Path.Equals("callback_joined")) {
                    webView.EvaluateJavaScript("window.pushPacket();", delegate(UniWebViewNativeResultPayload payload) { });
                    isConnected = true;

                    // The joined packet arrives URL-escaped and is unescaped before parsing.
                    string _packet = WWW.UnEscapeURL(message.Args["packet"]);
                    JSONObject jsonPayload = new JSONObject(_packet);

                    // Restrictions
                    try {
                        // Only in IntroScene. The restrictions list is wrapped under an "enabled"
                        // key, so checkRestrictions treats every listed name as enabled, which may
                        // start a play-restriction fetch.
                        if (scene.name == "IntroScene" && jsonPayload.HasField("restrictions")) {
                            JSONObject jsonPayload_ = new JSONObject();
                            jsonPayload_.AddField("enabled", jsonPayload["restrictions"]);

                            checkRestrictions(jsonPayload_).Then(delegate (
                                JSONObject restrictions_
                            ) {
                                // If nothing is stored yet, it stores only a games object holding
                                // the result's temporary and permanent entries. Otherwise it
                                // replaces those two entries in the stored games object.
                                if (Global.global.playerRestrictions == null) {
                                    Global.global.playerRestrictions = new JSONObject(JSONObject.Type.OBJECT);

                                    JSONObject temp = new JSONObject(JSONObject.Type.OBJECT);
                                    temp.AddField("temporary", restrictions_["games"]["temporary"]);
                                    temp.AddField("permanent", restrictions_["games"]["permanent"]);

                                    Global.global.playerRestrictions.AddField("games", temp);
                                } else {
                                    Global.global.playerRestrictions["games"].SetField("temporary", restrictions_["games"]["temporary"]);
                                    Global.global.playerRestrictions["games"].SetField("permanent", restrictions_["games"]["permanent"]);
                                }

                                // The lobby and the side navigation both get the full result,
                                // including Staking, wrapped under "restrictions".
                                JSONObject payloadData = new JSONObject();
                                payloadData.AddField("restrictions", restrictions_);

                                GetComponentInParent<LobbyController>().onPlayerRestrictions(payloadData);
                                transform.Find("SideNavigation").GetComponent<SideNaviController>().onPlayerRestrictions(payloadData);
                            }).Catch(delegate (Exception e) {
                            });
                        }
                    } catch (Exception e) {
                    }

                    // TermsAndConditions
                    try {
                        // The text comes from the desktop website language table. %1 becomes an
                        // opening span tag carrying the server's message, and %2 closes it with a
                        // line break.
                        if (scene.name == "IntroScene" && jsonPayload.HasField("termsAndConditions")) {
                            string msg = Format.ToString(Global.global.langDesktopWebsiteView2["errorpopup"]["terms-and-conditions-unity"]);
                            msg = msg.Replace("%1", string.Format("<span {0}>", jsonPayload["termsAndConditions"]["message"]));
                            msg = msg.Replace("%2", "</span>\n");

                            // The first callback logs out; on success it clears the tokens and
                            // restrictions and returns to Login, and on failure it only hides the
                            // spinner. The second callback posts the token from the packet's
                            // termsAndConditions entry.
                            CommonUiPopup.popup.openPopUpWithTwoButtons(msg, 28, delegate ()  {
                                CommonUiLoading.loading.spinOn();
                                restAccount.raccount.LogOut().Then(delegate () {
                                    Global.global.sessionToken = null;
                                    Global.global.internalToken = null;
                                    Global.global.playerRestrictions = null;
                                    GetComponentInParent<LobbyController>().setActiveView(LobbyMenu.Login);
                                }).Catch(delegate (Exception e) {
                                    CommonUiLoading.loading.spinOff();
                                });
                            }, delegate ()  {
                                restAccount.raccount.postTermsAndConditions(Format.ToString(jsonPayload["termsAndConditions"]["token"]));
                                
                            }, 0);
                        }
                    } catch (Exception e) {
                    }

                } else if (message.Path.Equals("callback_unjoined")) {
                    webView.EvaluateJavaScript("window.pushPacket();", delegate(UniWebViewNativeResultPayload payload) { });
                    // Inside GameScene, losing the join also clears isGetStartFirstTableState.
                    isConnected = false;
                    if (scene.name == "GameScene") PokerModel.kpokerModel.isGetStartFirstTableState = false;
                }
                else if (message.Path.Equals("callback_getHashingAuth")) {
                    webView.EvaluateJavaScript("window.pushPacket();", delegate(UniWebViewNativeResultPayload payload) { });
                    // Only the most recent getHashingAuth caller receives the auth value.
                    string auth = message.Args["auth"];
                    if (callbackGetHashingAuth != null)
                        callbackGetHashingAuth(auth);
                }
                else if (message.Path.Equals("callback_isSocketConnected")) {
                    webView.EvaluateJavaScript("window.pushPacket();", delegate(UniWebViewNativeResultPayload payload) { });
                    // bool.Parse accepts "true" or "false" in any letter case and throws on
                    // anything else.
                    bool conencted = bool.Parse(message.Args["connected"]);
                    if (callbackIsSocketConnected != null)
                        callbackIsSocketConnected(conencted);
                }
                else if (message.Path.Equals("callback_welcome")) {

                    webView.EvaluateJavaScript("window.pushPacket();", delegate(UniWebViewNativeResultPayload payload) { });
                    isConnected = true;

                    // BroadcastMessage calls ConnectedServer on every component of this object and
                    // its children that defines it.
                    gameObject.BroadcastMessage("ConnectedServer");
                    CommonUiLoading.loading.spinOff();
                    if (scene.name == "GameScene") {
                        // The entry index is the first item of Global entryIndexes when that list
                        // has items, otherwise -1. A negative result falls back to Global
                        // entryIndex when that is non-negative. For example, an empty entryIndexes
                        // with entryIndex 2 gives 2, while entryIndexes [5] gives 5 whatever
                        // entryIndex holds.
                        int entryIndex = Global.global.entryIndexes == null || Global.global.entryIndexes.Count == 0
                            ?  -1
                            : Format.ToInt(Global.global.entryIndexes[0]);
                        if (entryIndex < 0 && Global.global.entryIndex >= 0) entryIndex = Global.global.entryIndex;
                        GamesApiDataSet.gamesApiDataSet.sendMessage_DataSetForGames(Global.global.gameNumber, Global.global.tableNumber, entryIndex, Global.global.playType);
                    }
                    else
                        gameObject.BroadcastMessage("initWsPageLoad");
                    
                } else if (message.Path.Equals("callback_socketMessage")) {
                    // The packet text is HTML-decoded. Index tells whether this is a fragment.
                    string _packet = System.Web.HttpUtility.HtmlDecode(message.Args["packet"]);
                    int index = int.Parse(message.Args["index"]);
                    webView.EvaluateJavaScript("window.pushPacket();", delegate(UniWebViewNativeResultPayload payload) { });
                    // Fragments carry an index of 0 or more and are appended in arrival order;
                    // index 0 ends the packet. For example, pieces tagged 2, 1 and then 0 return
                    // early twice, and the third call parses the joined text and empties the
                    // buffer. An index of -1 means the packet came whole and skips the buffer.
                    if (index >= 0) {
                        combinedString += _packet;
                        if (index == 0) {
                            _packet = combinedString;
                            combinedString = "";
                        } else {
                            return;
                        }
                    }
            
                    JSONObject pkt = new JSONObject(_packet);
                    // ToString on the type yields quoted JSON text, so the quotes are removed
                    // before comparing.
                    string type = pkt["header"]["type"].ToString().Replace("\"", "");
                    // Welcome, HeartBeat and LoginResult packets are dropped here.
                    if (type != "Welcome" && type != "HeartBeat" && type != "LoginResult") {
                        // In GameScene every remaining packet goes to MessageController. All
                        // branches below apply only to the lobby and intro scenes.
                        if (scene.name == "GameScene")
                            MessageController.messageManager.callbackMessage(pkt);
                        else {
                            if (type == "Invite") {
                                // The timestamp is echoed back in an InvitationAcknowledgement
                                // packet, as null when the payload has none. The payload is then
                                // flagged isInvite before gameStart.
                                string timestamp = pkt.HasField("payload") && pkt["payload"].HasField("timestamp") 
                                    ?  Format.ToString(pkt["payload"]["timestamp"])
                                    : null;

                                JSONObject payload = new JSONObject();
                                payload.AddField("timestamp", timestamp);
                                socketManager.sendCorePacket("InvitationAcknowledgement", payload);

                                pkt["payload"].AddField("isInvite", true);
                                gameTable.gtable.gameStart(pkt["payload"]);
                            } else if (type == "Error" || type == "ERROR") {
                                CommonUiLoading.loading.spinOff();
                                // A ReadyForNextHand context, or a reason that mentions a lost
                                // connection or the lease timer, shows 503 and returns to Login.
                                // Otherwise the first three characters of the reason act as a
                                // code.
                                if (pkt["payload"].HasField("context") && Format.ToString(pkt["payload"]["context"]) == "ReadyForNextHand") {
                                    CommonUiPopup.popup.onErrorPopupRequest("503", delegate ()  {
                                        GetComponent<LobbyController>().setActiveView(LobbyMenu.Login);
                                    });
                                } else if (pkt["payload"].HasField("reason")) {
                                    // Example: a reason starting with "200" gives "200" and the
                                    // connection-limit message. "202" or "214" give 503. Any other
                                    // prefix becomes the popup key for onErrorPopupRequest.
                                    string failure_ = Format.ToString(pkt["payload"]["reason"]).Substring(0, "NNN".Length);
                                    if (Format.ToString(pkt["payload"]["reason"]).Contains("lost the connection")) {
                                        CommonUiPopup.popup.onErrorPopupRequest("503", delegate ()  {
                                            GetComponent<LobbyController>().setActiveView(LobbyMenu.Login);
                                        });
                                    } else if (Format.ToString(pkt["payload"]["reason"]).Contains("By lease timer")) {
                                        CommonUiPopup.popup.onErrorPopupRequest("503", delegate ()  {
                                            GetComponent<LobbyController>().setActiveView(LobbyMenu.Login);
                                        });
                                    } else if (failure_ == "200") {
                                        string msg = Format.ToString(Global.global.langCommonMessage["ML-connection-limit"]);
                                        CommonUiPopup.popup.openPopUpWithOneButton(msg, 99, delegate (){
                                            if (scene.name == "IntroScene") {
                                                GetComponent<LobbyController>().setActiveView(LobbyMenu.Login);
                                            }
                                        });
                                    } else if (failure_ == "202" || failure_ == "214") {
                                        CommonUiPopup.popup.onErrorPopupRequest("503", delegate ()  {
                                            GetComponent<LobbyController>().setActiveView(LobbyMenu.Login);
                                        });
                                    } else {
                                        CommonUiPopup.popup.onErrorPopupRequest(failure_, delegate ()  {
                                            if (scene.name == "IntroScene") {
                                                GetComponent<LobbyController>().setActiveView(LobbyMenu.Login);
                                            }
                                        });
                                    }
                                } else {
                                    // When there is no reason at all, a fixed disconnection
                                    // message appears, and it returns to Login only from
                                    // IntroScene.
                                    string errMsg = "You have become disconnected. Check your network connection and tap ok to reconnect.";
                                    CommonUiPopup.popup.openPopUpWithOneButton(errMsg, 99, delegate () {
                                        if (scene.name == "IntroScene") {
                                            GetComponent<LobbyController>().setActiveView(LobbyMenu.Login);
                                        }
                                    });
                                }
                            } else if (type == "Redirection") {
                                CommonUiPopup.popup.onErrorPopupRequest("503", delegate ()  {
                                    GetComponent<LobbyController>().setActiveView(LobbyMenu.Login);
                                });
                            } else if (pkt["payload"].HasField("failure") && type != "ReentranceStateResult") {
                                CommonUiLoading.loading.spinOff();
                                // Uses the same three-character rule as Error reasons. Codes are
                                // tested before packet types, so a listed code wins whatever the
                                // type: a JoinResult with 610 shows the 610 popup. A JoinResult
                                // with 814, though, reaches the JoinResult branch first and shows
                                // defaultError. Code 617 shows nothing.
                                string failure = Format.ToString(pkt["payload"]["failure"]).Substring(0, "NNN".Length);
                                if (failure == "610") {
                                    CommonUiPopup.popup.onErrorPopupRequest("610");
                                } else if (failure == "609") {
                                    CommonUiPopup.popup.onErrorPopupRequest("609");
                                } else if (failure == "614") {
                                    // A 614 goes to whichever view is open: the big lobby's
                                    // controller, or the tournament games controller for the
                                    // tournament and sit-and-go views. Any other view gets a plain
                                    // 614 popup.
                                    if (Global.global.currentIntroView == LobbyMenu.BigLobby) {
                                        lobbyCanvas.GetComponent<LobbyController>().onSocketMessage(pkt);
                                    } else if (Global.global.currentIntroView == LobbyMenu.TournamentGames
                                        || Global.global.currentIntroView == LobbyMenu.SngGames) {
                                        GetComponent<LobbyController>().tournamentGamesView.GetComponent<TournamentGamesController>().onSocketMessage(pkt);
                                    } else {
                                        CommonUiPopup.popup.onErrorPopupRequest("614");
                                    }
                                } else if (failure == "617") {

                                } else if (failure == "703") {
                                    CommonUiPopup.popup.onErrorPopupRequest("703");
                                } else if (failure == "713") {
                                    CommonUiPopup.popup.onErrorPopupRequest("713");
                                } else if (failure == "608") {
                                    CommonUiPopup.popup.onErrorPopupRequest("608");
                                } else if (failure == "625") {
                                    // %1 becomes an opening span carrying the forum URL from the
                                    // website config and %2 closes it, then Format.MigrateMsg
                                    // runs. All three type branches show the same popup.
                                    string msg = Format.ToString(Global.global.langCommonMessage["ML-pause-registering"]);
                                    msg = msg.Replace("%1", "<span " + Format.ToString(Global.global.websiteConfig["siteUrl"]["desktopWebsite"]["forum"]) + ">");
                                    msg = msg.Replace("%2", "</span>");
                                    msg = Format.MigrateMsg(msg);
                                    if (type == "SpinToJoinResult") {
                                        CommonUiPopup.popup.openPopUpWithOneButton(msg, 99);
                                    } else if (type == "SpinToStakesResult") {
                                        CommonUiPopup.popup.openPopUpWithOneButton(msg, 99);
                                    } else {
                                        CommonUiPopup.popup.openPopUpWithOneButton(msg, 99);
                                    }
                                } else if (failure == "605") {
                                    if (type == "SpinToJoinResult") {
                                        CommonUiPopup.popup.onErrorPopupRequest("605");
                                    } else if (type == "SpinToStakesResult") {
                                        CommonUiPopup.popup.onErrorPopupRequest("605");
                                    } else {
                                        CommonUiPopup.popup.onErrorPopupRequest("605");
                                    }
                                } else if (failure == "627") {
                                    // Lists the restricted players joined by ", ". The popup
                                    // appears only when the payload has a result object; without
                                    // restrictionPlayers, %1 becomes empty.
                                    string msg = Format.ToString(Global.global.langCommonMessage["WL-two-player-restrictions-error"]);
                                    string restrictionPlayers = "";
                                    if (pkt["payload"].HasField("result")) {
                                        if (pkt["payload"]["result"].HasField("restrictionPlayers") && pkt["payload"]["result"]["restrictionPlayers"].Count > 0) {
                                            restrictionPlayers = string.Join(", ", pkt["payload"]["result"]["restrictionPlayers"]);
                                        }
                                        msg = msg.Replace("%1", restrictionPlayers);
                                        CommonUiPopup.popup.openPopUpWithOneButton(msg, 99);
                                    }
                                } else if (failure == "628") {
                                    // Shows the raw failure text rather than a localised message.
                                    CommonUiPopup.popup.openPopUpWithOneButton(Format.ToString(pkt["payload"]["failure"]), 99);
                                } else if (failure == "629") {
                                    CommonUiPopup.popup.openPopUpWithOneButton(Format.ToString(Global.global.langCommonMessage["WL-restrict-unregistration"]), 0);
                                } else if (failure == "714") {
                                    CommonUiPopup.popup.openPopUpWithOneButton(Format.ToString(Global.global.langCommonMessage["WL-714-error"]), 0);
                                } else if (failure == "809") {
                                    CommonUiPopup.popup.onErrorPopupRequest("809");
                                } else if (type == "JoinResult") {
                                    if (failure == "751") {
                                        CommonUiPopup.popup.onErrorPopupRequest("751");
                                    } else if (failure == "753") {
                                        string msg = Format.ToString(Global.global.langCommonMessage["WL-game-restricted-error"]);
                                        CommonUiPopup.popup.openPopUpWithOneButton(msg, 99);
                                    } else {
                                        CommonUiPopup.popup.onErrorPopupRequest("defaultError");
                                    }
                                } else if (failure == "814" || failure == "815") {
                                    CommonUiPopup.popup.openPopUpWithOneButton(Format.ToString(Global.global.langCommonMessage["WL-814-error"]), 0);
                                } else if (type == "TrySpinToJoin") {
                                    // For codes not matched above, these spin and top-up result
                                    // types show the raw failure text.
                                    CommonUiPopup.popup.openPopUpWithOneButton(Format.ToString(pkt["payload"]["failure"]), 99);
                                } else if (type == "SpinToJoinResult") {
                                    CommonUiPopup.popup.openPopUpWithOneButton(Format.ToString(pkt["payload"]["failure"]), 99);
                                } else if (type == "SpinToStakesResult") {
                                    CommonUiPopup.popup.openPopUpWithOneButton(Format.ToString(pkt["payload"]["failure"]), 99);
                                } else if (type == "SetAutoTopUpResult") {
                                    CommonUiPopup.popup.openPopUpWithOneButton(Format.ToString(pkt["payload"]["failure"]), 99);
                                } else if (type == "WatchFailure") {
                                } else if (type == "AutoRegistrationResult" || type == "ReentranceStateResult" || type == "RegisteredGames") {
                                    // WatchFailure and these bookkeeping results raise no popup
                                    // for unmatched codes.
                                    return;
                                } else if (type == "DataSetResult" || type == "DataSetsResult") {
                                    return;
                                } else if (type == "LiveConnectivity" && Format.ToString(pkt["payload"]["failure"]).Contains("AskTimeoutException")) {
                                    // A LiveConnectivity failure that mentions AskTimeoutException
                                    // is ignored. Any other unmatched code becomes the popup key.
                                    return;
                                } else {
                                    CommonUiPopup.popup.onErrorPopupRequest(failure);
                                }
                            } else if (type == "FetchRailTableTicketsResult") {
                                // Stores in Global what Copy() returns for the ticket list.
                                Global.global.railTableTickets = pkt["payload"]["tickets"].Copy();
                            } else if (type == "KickOut") {
                                // A KickOut whose reason is InvalidreCaptcha is ignored. Any other
                                // KickOut clears the session and shows the admin-out popup.
                                if (pkt.HasField("payload") && pkt["payload"].HasField("reason")
                                    && Format.ToString(pkt["payload"]["reason"]) == "InvalidreCaptcha") {
                                    return;
                                }
                                clearSession();
                                showAdminOutPopup();

                            } else if (type == "NotifyClientMessage") {
                                // Asks the message center to fetch client messages when the server
                                // announces one.
                                GetComponentInParent<LobbyController>().messageCenterView.GetComponent<MessageCenterController>().fetchClientMessage("NotifyClientMessage");

                            } else if (type == "PlayerRestrictions") {
                                try {
                                    // Unlike callback_joined, the payload is passed as it is, so
                                    // its own enabled and disabled keys drive checkRestrictions.
                                    // The merge into Global and the notifications match the joined
                                    // path.
                                    checkRestrictions(pkt["payload"]).Then(delegate (JSONObject restrictions_) {
                                        if (Global.global.playerRestrictions == null) {
                                            Global.global.playerRestrictions = new JSONObject(JSONObject.Type.OBJECT);

                                            JSONObject temp = new JSONObject(JSONObject.Type.OBJECT);
                                            temp.AddField("temporary", restrictions_["games"]["temporary"]);
                                            temp.AddField("permanent", restrictions_["games"]["permanent"]);

                                            Global.global.playerRestrictions.AddField("games", temp);
                                        } else {
                                            Global.global.playerRestrictions["games"].SetField("temporary", restrictions_["games"]["temporary"]);
                                            Global.global.playerRestrictions["games"].SetField("permanent", restrictions_["games"]["permanent"]);
                                        }

                                        JSONObject payload = new JSONObject();
                                        payload.AddField("restrictions", restrictions_);

                                        GetComponentInParent<LobbyController>().onPlayerRestrictions(payload);
                                        transform.Find("SideNavigation").GetComponent<SideNaviController>().onPlayerRestrictions(payload);
                                    }).Catch(delegate (Exception e) {
                                    });
                                } catch (Exception e) {
                                }

                            } else {
                                // Everything else goes to the lobby canvas controller and then to
                                // RegisteredGamesController; exceptions from the latter are caught
                                // and dropped.
                                lobbyCanvas.GetComponent<LobbyController>().onSocketMessage(pkt);
                                try {
                                    RegisteredGamesController.rgames.onSocketMessage(pkt);
                                } catch (Exception e) {
                                }
                            }
                        }
                    }
                }
            };
        }
    }

    /// <summary>
    /// Sends the type and the payload's JSON text, both escaped, through window.kSendCorePacket. A
    /// null payload sends '{}'. The method returns silently when the view has not been created.
    /// </summary>
    public void sendCorePacket(string type, JSONObject payload) {
        if (webView == null) return;

        JSONObject jsonObj = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject header = new JSONObject(JSONObject.Type.OBJECT);
        header.AddField("type", type);
        jsonObj.AddField("header", header);
        if (payload != null) {
            jsonObj.AddField("payload", payload);
            webView.EvaluateJavaScript("window.kSendCorePacket('" + escapeJs(type) + "', '" + escapeJs(payload.ToString()) + "');", delegate(UniWebViewNativeResultPayload res) { });
        } else {
            webView.EvaluateJavaScript("window.kSendCorePacket('" + escapeJs(type) + "', '{}');", delegate(UniWebViewNativeResultPayload res) { });
        }
    }

    /// <summary>
    /// Works like sendCorePacket but calls kSendCorePacketWithChannel, with the channel as a bare
    /// number first. The payload must not be null, because its ToString is called directly.
    /// </summary>
    public void sendCorePacketWithChannel(int channel, string type, JSONObject payload) {
        if (webView == null) return;

		JSONObject jsonObj = new JSONObject(JSONObject.Type.OBJECT);
		JSONObject header = new JSONObject(JSONObject.Type.OBJECT);
        header.AddField("type", type);
		jsonObj.AddField("header", header);
		jsonObj.AddField("payload", payload);
        webView.EvaluateJavaScript("window.kSendCorePacketWithChannel(" + channel.ToString() + ", " + "'" + escapeJs(type) + "', '" + escapeJs(payload.ToString()) + "');", delegate(UniWebViewNativeResultPayload res) { });
    }

    void Update() {
        
    }

    /// <summary>
    /// Strips every double quote and then parses an int, so both 42 and "42" give 42. Non-numeric
    /// text makes Int32.Parse throw.
    /// </summary>
    public int getPayloadParseInt(JSONObject obj) {
        return Int32.Parse(obj.ToString().Replace("\"", ""));
    }

    /// <summary>
    /// Returns the JSON text with every double quote removed, including any inside the string value
    /// itself.
    /// </summary>
    public string getPayloadParseString(JSONObject obj) {
        return obj.ToString().Replace("\"", "");
    }

    /// <summary>
    /// Accepts true or "true", in any letter case, through bool.Parse. Anything else throws.
    /// </summary>
    public bool getPayloadParseBool(JSONObject obj) {
        return bool.Parse(obj.ToString().Replace("\"", ""));
    }

    //INITIAL DATA SET
    public void getDataSetForCashGames(bool _isUseCache) {
        // Requests the cash tables data set. Every fixed request below uses a viewport starting at
        // 0, size 50000 and no buffer, and writes useCache as a bare JSON true or false.
        string isUseCache = _isUseCache ? "true" : "false";
        string jsonMessage = "{\"classes\":[\"tables\",\"cash\"],\"viewport\":{ \"where\":0, \"size\":50000,\"buffer\":0},\"useCache\":"+isUseCache+"}";
        webView.EvaluateJavaScript("window.kSendCorePacket('DataSet', '" + jsonMessage + "');", delegate(UniWebViewNativeResultPayload res) { });
    }

    public void getDataSetsForCashGames(bool _isUseCache) {
        string isUseCache = _isUseCache ? "true" : "false";
        // Batches two requests into one DataSets packet: cash tables and zone-cash games.
        string jsonMessage = "{\"requests\":[{\"classes\":[\"tables\",\"cash\"],\"viewport\":{\"where\":0,\"size\":50000,\"buffer\":0},\"useCache\":"+isUseCache+"},{\"classes\":[\"games\",\"zone-cash\"],\"viewport\":{\"where\":0,\"size\":50000,\"buffer\":0},\"useCache\":"+isUseCache+"}]}";
        webView.EvaluateJavaScript("window.kSendCorePacket('DataSets', '" + jsonMessage + "');", delegate(UniWebViewNativeResultPayload res) { });
    }

    public void getDataSetForBlitzGames() {
        // Requests zone-cash games and always bypasses the cache.
        string jsonMessage = "{\"classes\":[\"games\",\"zone-cash\"],\"viewport\":{ \"where\":0, \"size\":50000,\"buffer\":0},\"useCache\":false}";
        webView.EvaluateJavaScript("window.kSendCorePacket('DataSet', '" + jsonMessage + "');", delegate(UniWebViewNativeResultPayload res) { });
    }

    public void getDataSetJackpots(bool _isUseCache) {
        string isUseCache = _isUseCache ? "true" : "false";
        // Requests the games/tournament/sit-and-go class, using the caller's cache flag.
        string jsonMessage = "{\"classes\":[\"games\",\"tournament\",\"sit-and-go\"],\"viewport\":{ \"where\":0, \"size\":50000,\"buffer\":0},\"useCache\":"+isUseCache+"}";
        webView.EvaluateJavaScript("window.kSendCorePacket('DataSet', '" + jsonMessage + "');", delegate(UniWebViewNativeResultPayload res) { });
    }

    //TOURNAMENT GAMES
    public void getDataSetsForTournamentGames(bool _isUseCache) {
        string isUseCache = _isUseCache ? "true" : "false";
        // Sends three requests in one DataSets packet: tournament sit-and-go games, scheduled
        // tournament games and zone-sit-and-go games.
        string jsonMessage = "{\"requests\":[{\"classes\":[\"games\",\"tournament\",\"sit-and-go\"],\"viewport\":{ \"where\":0,\"size\":50000,\"buffer\":0},\"useCache\":"+isUseCache+"},{\"classes\":[\"games\",\"tournament\",\"scheduled\"],\"viewport\":{ \"where\":0,\"size\":50000,\"buffer\":0},\"useCache\":"+isUseCache+"},{\"classes\":[\"games\",\"zone-sit-and-go\"],\"viewport\":{ \"where\":0,\"size\":50000,\"buffer\":0},\"useCache\":"+isUseCache+"}]}";
        webView.EvaluateJavaScript("window.kSendCorePacket('DataSets', '" + jsonMessage + "');", delegate(UniWebViewNativeResultPayload res) { });
    }

    public void getDataSetTournamentWithGameNumber(string playType, int gameNumber) {
        // A playType of "Scheduled" selects "scheduled"; any other value, null included, selects
        // "sit-and-go". The game number appears both as a class segment and in a where filter on
        // gameNumber, with size 1.
        string typ = playType == "Scheduled" ? "scheduled" : "sit-and-go";
        string jsonMessage = "{\"classes\":[\"games\",\"tournament\",\""+typ+"\", \""+gameNumber+"\"],\"viewport\":{ \"where\":[\"gameNumber\",\""+gameNumber+"\"], \"size\":1,\"buffer\":0},\"useCache\":false}";
        webView.EvaluateJavaScript("window.kSendCorePacket('DataSet', '" + jsonMessage + "');", delegate(UniWebViewNativeResultPayload res) { });
    }

    public void getGameDetailsDataSetTournamentWithGameNumber(string playType, int gameNumber) {
        string typ = playType == "Scheduled" ? "scheduled" : "sit-and-go";
        // Applies the same gameNumber filter and size 1 to the game-details class, uncached.
        string jsonMessage = "{\"classes\":[\"game-details\",\"tournament\",\""+typ+"\"],\"viewport\":{ \"where\":[\"gameNumber\",\""+gameNumber+"\"], \"size\":1,\"buffer\":0},\"useCache\":false}";
        webView.EvaluateJavaScript("window.kSendCorePacket('DataSet', '" + jsonMessage + "');", delegate(UniWebViewNativeResultPayload res) { });
    }

    public void getPrizeStructuresDataSetTournamentWithGameNumber(string playType, int gameNumber) {
        string typ = playType == "Scheduled" ? "scheduled" : "sit-and-go";
        // Applies the same gameNumber filter and size 1 to the prize-structure class, uncached.
        string jsonMessage = "{\"classes\":[\"prize-structure\",\"tournament\",\""+typ+"\"],\"viewport\":{ \"where\":[\"gameNumber\",\""+gameNumber+"\"], \"size\":1,\"buffer\":0},\"useCache\":false}";
        webView.EvaluateJavaScript("window.kSendCorePacket('DataSet', '" + jsonMessage + "');", delegate(UniWebViewNativeResultPayload res) { });
    }

    public void getPrizesDataSetsForTournamentGamesWithGameNumber(string playType, int gameNumber, bool _isUseCache) {
        string typ = playType == "Scheduled" ? "scheduled" : "sit-and-go";
        string isUseCache = _isUseCache ? "true" : "false";
        // Puts the game number in the class path for one tournament's prizes and keeps the full
        // viewport.
        string jsonMessage = "{\"classes\":[\"prizes\",\"tournament\",\""+typ+"\",\""+gameNumber+"\"],\"viewport\":{ \"where\":0,\"size\":50000,\"buffer\":0},\"useCache\":"+isUseCache+"}";
        webView.EvaluateJavaScript("window.kSendCorePacket('DataSet', '" + jsonMessage + "');", delegate(UniWebViewNativeResultPayload res) { });
    }

    public void getTablesDataSetsForTournamentGamesWithGameNumber(string playType, int gameNumber, bool _isUseCache) {
        string typ = playType == "Scheduled" ? "scheduled" : "sit-and-go";
        string isUseCache = _isUseCache ? "true" : "false";
        // Requests one tournament's tables, addressed by game number in the class path.
        string jsonMessage = "{\"classes\":[\"tables\",\"tournament\",\""+typ+"\",\""+gameNumber+"\"],\"viewport\":{ \"where\":0,\"size\":50000,\"buffer\":0},\"useCache\":" + isUseCache + "}";
        webView.EvaluateJavaScript("window.kSendCorePacket('DataSet', '" + jsonMessage + "');", delegate(UniWebViewNativeResultPayload res) { });
    }

    public void getLevelsDataSetForTournamentGamesWithGameNumber(string playType, int gameNumber) {
        string typ = playType == "Scheduled" ? "scheduled" : "sit-and-go";
        // Requests one tournament's levels, always uncached.
        string jsonMessage = "{\"classes\":[\"levels\",\"tournament\",\""+typ+"\",\""+gameNumber+"\"],\"viewport\":{ \"where\":0, \"size\":50000,\"buffer\":0},\"useCache\":false}";
        webView.EvaluateJavaScript("window.kSendCorePacket('DataSet', '" + jsonMessage + "');", delegate(UniWebViewNativeResultPayload res) { });
    }

    public void getBreaksDataSetForTournamentGamesWithGameNumber(string playType, int gameNumber) {
        string typ = playType == "Scheduled" ? "scheduled" : "sit-and-go";
        // Requests one tournament's breaks, always uncached.
        string jsonMessage = "{\"classes\":[\"breaks\",\"tournament\",\""+typ+"\",\""+gameNumber+"\"],\"viewport\":{ \"where\":0, \"size\":50000,\"buffer\":0},\"useCache\":false}";
        webView.EvaluateJavaScript("window.kSendCorePacket('DataSet', '" + jsonMessage + "');", delegate(UniWebViewNativeResultPayload res) { });
    }

    public void getRanksDataSetForTournamentGamesWithGameNumber(string playType, int gameNumber, bool _isUseCache) {
        string typ = playType == "Scheduled" ? "scheduled" : "sit-and-go";
        string isUseCache = _isUseCache ? "true" : "false";
        // Requests one tournament's ranks, using the caller's cache flag.
        string jsonMessage = "{\"classes\":[\"ranks\",\"tournament\",\""+typ+"\",\""+gameNumber+"\"],\"viewport\":{ \"where\":0,\"size\":50000,\"buffer\":0},\"useCache\":"+isUseCache+"}";
        webView.EvaluateJavaScript("window.kSendCorePacket('DataSet', '" + jsonMessage + "');", delegate(UniWebViewNativeResultPayload res) { });
    }

    public void getDataSetWithString(string str) {
        // Sends caller-built DataSet JSON. Only backslashes and single quotes are escaped, so the
        // caller must supply valid JSON.
        webView.EvaluateJavaScript("window.kSendCorePacket('DataSet', '" + escapeJs(str) + "');", delegate(UniWebViewNativeResultPayload res) { });
    }

    public void fetchRegisteredGames() {
        // The payload is null, so '{}' is sent.
        sendCorePacket("RegisteredGames", null);
    }

    public delegate void CallbackGetHashingAuth(string res);
    /// <summary>
    /// Holds only one pending callback. A second getHashingAuth call made before the page answers
    /// replaces the first.
    /// </summary>
    CallbackGetHashingAuth callbackGetHashingAuth;
    /// <summary>
    /// Asks the page to hash the id and password, and the result normally arrives later as
    /// callback_getHashingAuth. If the JavaScript evaluation reports a result code other than "0",
    /// the callback receives "failure" at once.
    /// </summary>
    public void getHashingAuth(string id, string pass, CallbackGetHashingAuth _callback) {
        callbackGetHashingAuth = _callback;
        webView.EvaluateJavaScript("window.getHashingAuth('" + escapeJs(id) + "', '" + escapeJs(pass)  + "');", delegate(UniWebViewNativeResultPayload payload) {
            if (!payload.resultCode.Equals("0")) {
                callbackGetHashingAuth("failure");
            }
        });
    }

    /// <summary>
    /// Escapes text for a single-quoted JavaScript literal. Backslashes are doubled first, so the
    /// backslashes added before quotes are not doubled again: a\b becomes a\\b and it's becomes
    /// it\'s. Null passes through unchanged.
    /// </summary>
    static string escapeJs(string value) {
        return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "\\'");
    }

    public delegate void CallbackIsSocketConnected(bool res);
    /// <summary>
    /// Holds one pending callback; a later isSocketConnected call replaces it.
    /// </summary>
    CallbackIsSocketConnected callbackIsSocketConnected;
    /// <summary>
    /// Follows the same pattern as getHashingAuth: the answer comes through
    /// callback_isSocketConnected, or false at once if the evaluation's result code is not "0".
    /// </summary>
    public void isSocketConnected(CallbackIsSocketConnected _callback) {
        callbackIsSocketConnected = _callback;
        webView.EvaluateJavaScript("window.isSocketConnected();", delegate(UniWebViewNativeResultPayload payload) {
            if (!payload.resultCode.Equals("0")) {
                callbackIsSocketConnected(false);
            }
        });
    }

    public void closeCoreServer() {
        // Tells the page to close its core server connection. No result callback is passed.
        webView.EvaluateJavaScript("window.closeCoreServer()", null);
    }

	/// <summary>
	/// Resolves with an object holding games.temporary, games.permanent and Staking. It starts from
	/// Global playerRestrictions when that is set, otherwise from empty maps with Staking false. A
	/// disabled list that contains Staking sets it false. If the list also names Casino, Poker or
	/// Sports, every listed name is set false in both maps. An enabled list sets Staking true and,
	/// for those three names, fetches play restrictions before resolving.
	/// </summary>
	public Promise<JSONObject> checkRestrictions(JSONObject payload_ = null) {
		return new Promise<JSONObject>((resolve, reject) => {
            JSONObject restrictions_ = new JSONObject();

            if (Global.global.playerRestrictions != null) {
                restrictions_ = Global.global.playerRestrictions;
            }
            else {
                JSONObject games_ = new JSONObject(JSONObject.Type.OBJECT);
                games_.AddField("temporary", new JSONObject(JSONObject.Type.OBJECT));
                games_.AddField("permanent", new JSONObject(JSONObject.Type.OBJECT));

                restrictions_.AddField("games", games_);
                restrictions_.AddField("Staking", false);
            }

            // When this is true, the fetch callbacks resolve the promise instead of the end of
            // this method, so the promise resolves once.
            bool isCheckRestrictions = false;
            if (payload_ != null) {
                for (int i = 0, len = payload_.keys.Count; i < len; i++) {
                    string key = payload_.keys[i];

                    if (key == "disabled") {
                        // A non-negative Format.indexOf result is taken to mean the name is in the
                        // list.
                        if (Format.indexOf(payload_[key], "Staking") >= 0) {
                            restrictions_.SetField("Staking", false);
                        }

                        if ((Format.indexOf(payload_[key], "Casino") >= 0)
                            || (Format.indexOf(payload_[key], "Poker") >= 0)
                            || (Format.indexOf(payload_[key], "Sports") >= 0)) {
                            // Once any of Casino, Poker or Sports appears, every entry of the
                            // disabled list is written, not only those three.
                            foreach (JSONObject app in payload_[key].list) {
                                if (restrictions_.HasField("games")) {
                                    string name = Format.ToString(app);
                                    if (restrictions_["games"].HasField("permanent")) {
                                        restrictions_["games"]["permanent"].SetField(name, false);
                                    }
                                    if (restrictions_["games"].HasField("temporary")) {
                                        restrictions_["games"]["temporary"].SetField(name, false);
                                    }
                                }
                            }
                        }
                    } else if (key == "enabled") {
                        if (Format.indexOf(payload_[key], "Staking") >= 0) {
                            restrictions_.SetField("Staking", true);
                        }

                        if ((Format.indexOf(payload_[key], "Casino") >= 0)
                            || (Format.indexOf(payload_[key], "Poker") >= 0)
                            || (Format.indexOf(payload_[key], "Sports") >= 0)) {
                            isCheckRestrictions = true;
                            RestConfiguration.restConfiguration.getPlayRestriction().Then(delegate (JSONObject restrictionPayload) {
                                if (restrictionPayload.HasField("games")) {

                                    // A duration of "Inf" marks the key permanent. Any other
                                    // duration marks it temporary only while dateTime plus that
                                    // duration lies ahead of now.
                                    foreach (string key2 in restrictionPayload["games"].keys) {
                                        JSONObject access = restrictionPayload["games"][key2];
                                        if (access.HasField("duration")) {
                                            if (Format.ToString(access["duration"]) == "Inf") {
                                                restrictions_["games"]["permanent"].SetField(key2, true );
                                            } else {
                                                JSONObject times = DateFormat.getPTValue(Format.ToString(access["duration"]));

                                                if (access.HasField("dateTime")) {
                                                    // Converts the D, H and M parts to milliseconds. For
                                                    // example, D=1, H=2, M=30 gives (1*1440 + 2*60 +
                                                    // 30)*60*1000 = 95,400,000 ms.
                                                    long ms = (Format.ToLong(times["D"])*24*60 + Format.ToLong(times["H"])*60 + Format.ToLong(times["M"])) *60*1000;

                                                    DateTime dt = DateTime.Parse(Format.ToString(access["dateTime"]));
                                                    DateTime pdt;
                                                    // dt is written out in the fixed pattern and parsed
                                                    // back with AssumeUniversal, so the text is read as
                                                    // UTC.
                                                    DateTime.TryParseExact( dt.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                                                       "yyyy-MM-dd\\THH:mm:ss\\Z",
                                                       CultureInfo.InvariantCulture,
                                                       DateTimeStyles.AssumeUniversal,
                                                       out pdt );

                                                    // Date check
                                                    double subMs = (pdt.AddMilliseconds(ms) - DateTime.Now).TotalMilliseconds;
                                                    // A positive difference means the end of the
                                                    // restriction is still after DateTime.Now.
                                                    if (subMs > 0) {
                                                        restrictions_["games"]["temporary"].SetField(key2, true);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                resolve(restrictions_);
                            }).Catch(delegate (Exception e) {
                                // Get to error popup
                                string failure = e.ToString().Replace("System.Exception: ", "");

                                // The popup key is the exception text with its "System.Exception:
                                // " prefix removed, and it is shown only outside GameScene. The
                                // promise still resolves with whatever was gathered, so this path
                                // never rejects.
                                if (scene.name != "GameScene") {
                                    CommonUiPopup.popup.onErrorPopupRequest(failure, delegate () {});
                                }
                                resolve(restrictions_);
                            });
                        }
                    }
                }
            }

            if (!isCheckRestrictions) {
                // With no fetch started, the promise resolves here with the values set above.
                resolve(restrictions_);
            }
		});
	}

    /// <summary>
    /// Clears the session token, the internal token and the cached restrictions. It is static, so
    /// it can be called without an instance.
    /// </summary>
    internal static void clearSession() {
        Global.global.sessionToken = null;
        Global.global.internalToken = null;
        Global.global.playerRestrictions = null;
    }

    /// <summary>
    /// Shows the admin-out notice. On OK it targets the Login view, closes the side navigation if
    /// open, closes the first open panel among Settings, CashFilter, TournamentFilter and
    /// SngFilter, then switches the lobby to Login. All five children must exist under this
    /// transform, because the Find results are used without null checks.
    /// </summary>
    private void showAdminOutPopup() {
        string _msg = Format.ToString(Global.global.langCommonMessage["GC-notice-adminout"]);
        CommonUiPopup.popup.openPopUpWithOneButton(_msg, 99, delegate () {
            Global.global.targetIntroView = LobbyMenu.Login;

            Transform SideNavigation = this.transform.Find("SideNavigation");
            Transform Settings = this.transform.Find("Settings");
            Transform CashFilter = this.transform.Find("CashFilter");
            Transform TournamentFilter = this.transform.Find("TournamentFilter");
            Transform SngFilter = this.transform.Find("SngFilter");
            if (SideNavigation.gameObject.activeInHierarchy) {
                SideNavigation.GetComponent<SideNaviController>().closeSideNavigation();
            }
            if (Settings.gameObject.activeInHierarchy) {
                Settings.GetComponent<SettingController>().CloseSettings();
            } else if (CashFilter.gameObject.activeInHierarchy) {
                CashFilter.GetComponent<CashFilterController>().closeCashFilter();
            } else if (TournamentFilter.gameObject.activeInHierarchy) {
                TournamentFilter.GetComponent<TournamentFilterController>().closeTournamentFilter();
            } else if (SngFilter.gameObject.activeInHierarchy) {
                SngFilter.GetComponent<SngFilterController>().closeSngFilter();
            }

            GetComponent<LobbyController>().setActiveView(LobbyMenu.Login);
        });
    }
}
