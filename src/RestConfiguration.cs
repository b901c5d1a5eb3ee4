/*
 * Wraps BestHTTP requests to the skin host's REST endpoints in promises that resolve with the
 * parsed JSON body. Each public method calls a private sender. The sender builds the URL, usually
 * from Global.global.skinInfo["host"], sets a JSON content type and, for most endpoints, a bearer
 * token from Global.global.internalToken. It then passes the raw HTTPResponse back through a
 * delegate. Most public methods treat a null response as a "503" rejection, a successful 200 as a
 * resolved JSONObject, and any other status as a rejection carrying that status code. Some also
 * update shared state or UI: stored preferences, the downtime flag, the loading spinner and error
 * popups.
 */
using System;
using ElRaccoone.Promises;
using UnityEngine;
using UnityEngine.Networking;
using BestHTTP;

public class RestConfiguration : MonoBehaviour
{
    /// <summary>
    /// Static handle assigned in Awake so other scripts can reach this component directly; it holds
    /// whichever instance woke last and is null before any Awake has run.
    /// </summary>
    public static RestConfiguration restConfiguration;
    void Awake()
    {
        restConfiguration = this;
    }

    /// <summary>
    /// Resolves with the full preference object from GET /frontend/preference and also caches it
    /// globally.
    /// </summary>
    public Promise<JSONObject> getPreferenceAll()
    {
        return new Promise<JSONObject>((resolve, reject) => {

            _getPreferenceAll((_response) =>
            {
                // A null response means no HTTP reply reached the callback; it is rejected with
                // the text "503" so callers get the same exception shape as for an HTTP error
                // status.
                if (_response == null)
                {
                    reject(new Exception("503"));

                    return;
                }
                // Both IsSuccess and an exact 200 are required, so a 204 reply, for example, is
                // rejected with the message "204" even though it counts as a success.
                if (_response.IsSuccess && _response.StatusCode == 200)
                {
                    //  request succeeded
                    JSONObject data = new JSONObject(_response.DataAsText);
                    // Stored before resolve so any continuation attached to the promise already
                    // sees the new preferences in Global.global.preference.
                    Global.global.preference = data;
                    resolve(data);
                }
                else
                {
                    reject(new Exception(_response.StatusCode.ToString()));
                }
            });
        });
    }
    private delegate void callbackGetPreferenceAll(HTTPResponse _response);
    /// <summary>
    /// Sends the GET; BestHTTP invokes the lambda when the request finishes, and the lambda
    /// forwards the response, possibly null, to the promise logic above.
    /// </summary>
    void _getPreferenceAll(callbackGetPreferenceAll _callGetPreferenceDele)
    {
        HTTPRequest _request = new HTTPRequest(new Uri($@"{Format.ToString(Global.global.skinInfo["host"])}/frontend/preference"), HTTPMethods.Get, (req, resp) => {

            _callGetPreferenceDele(resp);
        });
        _request.SetHeader("Content-Type", "application/json");
        _request.SetHeader("Authorization", $"Bearer {Global.global.internalToken}");
        _request.Send();
    }

    /// <summary>
    /// PUTs the given preferences and resolves with the server's reply body.
    /// </summary>
    public Promise<JSONObject> setPreference(JSONObject preferences)
    {
        return new Promise<JSONObject>((resolve, reject) => {

            _setPreference(preferences,
            (_response) =>
            {
                if (_response == null)
                {
                    reject(new Exception("503"));

                    return;
                }
                if (_response.IsSuccess && _response.StatusCode == 200)
                {
                    //  request succeeded
                    JSONObject data = new JSONObject(_response.DataAsText);
                    // The sound component is notified with the preferences that were sent, not
                    // with the response body, and only after a 200.
                    lib_sound.sound.onPreferenceSet(preferences);
                    resolve(data);
                }
                else
                {
                    reject(new Exception(_response.StatusCode.ToString()));
                }
            });
        });
    }
    private delegate void callBackSetPreference(HTTPResponse _response);
    void _setPreference(JSONObject preferences, callBackSetPreference _callSetPreferenceDele)
    {
        HTTPRequest _request = new HTTPRequest(new Uri($@"{Format.ToString(Global.global.skinInfo["host"])}/frontend/preference"), HTTPMethods.Put, (req, resp) => {

            _callSetPreferenceDele(resp);
        });
        _request.SetHeader("Content-Type", "application/json");
        // The body is the preferences object serialized to JSON text and encoded as UTF-8.
        _request.RawData = System.Text.Encoding.UTF8.GetBytes(preferences.ToString());
        _request.SetHeader("Authorization", $"Bearer {Global.global.internalToken}");
        _request.Send();
    }

    public Promise<JSONObject> getStatusConfig()
    {
        return new Promise<JSONObject>((resolve, reject) => {

            _getStatusConfig((_response) =>
            {
                if (_response == null)
                {
                    JSONObject isdownTime = new JSONObject();
                    isdownTime.AddField("isDownTime", "false");
                    resolve(isdownTime);

                    return;
                }
                if (_response.IsSuccess && _response.StatusCode == 200)
                {
                    //  request succeeded
                    JSONObject data = new JSONObject(_response.DataAsText);
                    // Only the string "true" sets the flag; a missing field or any other value,
                    // such as "TRUE" or "yes", clears it.
                    if (data.HasField("isDownTime") && Format.ToString(data["isDownTime"]) == "true")
                    {
                        Global.global.isDownTime = true;
                    }
                    else
                    {
                        Global.global.isDownTime = false;
                    }
                    resolve(data);
                }
                else
                {
                    JSONObject isdownTime = new JSONObject();
                    isdownTime.AddField("isDownTime", "false");
                    resolve(isdownTime);
                }
            });
        });

    }
    private delegate void callBackGetStatusConfig(HTTPResponse _response);
    private void _getStatusConfig(callBackGetStatusConfig _callBackGetStatusConfig)
    {
        DateTime now = DateTime.UtcNow;
        // The current UTC time is formatted into the data query value so that the request URL
        // changes as time passes.
        string dateTime = now.ToString("yyyy-MM-ddThh:mm:s.000Z");
        HTTPRequest _request = new HTTPRequest(new Uri($@"{Format.ToString(Global.global.skinInfo["host"])}/status-config/status-config.json?data={dateTime}"), HTTPMethods.Get, (req, resp) => {

           _callBackGetStatusConfig(resp);
        });
        _request.SetHeader("Content-Type", "application/json");
        // This request carries no Authorization header, unlike the /frontend endpoints.
        _request.Send();
    }


    /// <summary>
    /// agentNumber is inserted into the URL path as given, with no encoding or validation.
    /// </summary>
    public Promise<JSONObject> getAgentAttributes(string agentNumber)
    {
        return new Promise<JSONObject>((resolve, reject) => {

            _getAgentAttributes(agentNumber,
            (_response) =>
            {
                if (_response == null)
                {
                    reject(new Exception("503"));

                    return;
                }
                if (_response.IsSuccess && _response.StatusCode == 200)
                {
                    //  request succeeded
                    JSONObject data = new JSONObject(_response.DataAsText);
                    resolve(data);
                }
                else
                {
                    reject(new Exception(_response.StatusCode.ToString()));
                }
            });
        });
    }
    delegate void callGetAgentAttributes(HTTPResponse _response);
    void _getAgentAttributes(string agentNumber, callGetAgentAttributes _callGetAgentAttributes)
    {
        HTTPRequest _request = new HTTPRequest(new Uri($@"{Format.ToString(Global.global.skinInfo["host"])}/frontend/attributes/{agentNumber}"), HTTPMethods.Get, (req, resp) => {

            _callGetAgentAttributes(resp);
        });
        _request.SetHeader("Content-Type", "application/json");
        _request.SetHeader("Authorization", $"Bearer {Global.global.internalToken}");
        _request.Send();
    }

    /// <summary>
    /// POSTs to the configured page URL with the session token and resolves with the reply; on an
    /// HTTP error it also shows UI feedback.
    /// </summary>
    public Promise<JSONObject> getWpnPageUrl(string page)
    {
        return new Promise<JSONObject>((resolve, reject) => {

            _postWpnPageUrl(page,
            (_response) =>
            {
                // The spinner is turned off before any branch, so it stops for a null response, a
                // success and an error alike.
                CommonUiLoading.loading.spinOff();
                if (_response == null)
                {
                    reject(new Exception("503"));

                    return;
                }
                if (_response.IsSuccess && _response.StatusCode == 200)
                {
                    //  request succeeded
                    JSONObject data = new JSONObject(_response.DataAsText);
                    resolve(data);
                }
                else
                {
                    // Only the HTTP-error path re-enables the side navigation icon and shows the
                    // default error popup. LobbyController must sit on this same GameObject. A
                    // null response skips both steps and is rejected directly.
                    GetComponent<LobbyController>().headerView.GetComponent<HeaderController>().setActiveSideNaviIcon(true);
                    CommonUiPopup.popup.onErrorPopupRequest("defaultError", null, false);
                    reject(new Exception(_response.StatusCode.ToString()));
                }
            });
        });
    }
    delegate void callPostWpnPageUrl(HTTPResponse _response);
    void _postWpnPageUrl(string page, callPostWpnPageUrl _postWpnPageUrl)
    {
        // The URL comes from websiteConfig siteUrl.desktopWebsite.wpnPage rather than the skin
        // host, and no bearer header is set; the session token travels in the JSON body instead.
        HTTPRequest _request = new HTTPRequest(new Uri(Format.ToString(Global.global.websiteConfig["siteUrl"]["desktopWebsite"]["wpnPage"])), HTTPMethods.Post, (req, resp) => {

             _postWpnPageUrl(resp);
        });
        JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
        // Falls back to "ACR" when the website config has no wpnSiteKey field.
        string wpnSKey = (Global.global.websiteConfig.HasField("wpnSiteKey")) ? Format.ToString(Global.global.websiteConfig["wpnSiteKey"]) : "ACR";
        data.AddField("SkinAcronym", wpnSKey);
        data.AddField("SectionAcronym", page);
        data.AddField("SessionToken", Global.global.sessionToken);
        _request.RawData = System.Text.Encoding.UTF8.GetBytes(data.ToString());
        _request.SetHeader("Content-Type", "application/json");

        _request.Send();
    }

    /// <summary>
    /// Issues a GET for the login config JSON, using the optional id and version as query
    /// parameters, and resolves with the parsed reply.
    /// </summary>
    public Promise<JSONObject> pushLoginInfo(string id, string version)
    {
        return new Promise<JSONObject>((resolve, reject) => {

            _pushLoginInfo(id, version,
            (_response) =>
            {
                if (_response == null)
                {
                    reject(new Exception("503"));

                    return;
                }
                if (_response.IsSuccess && _response.StatusCode == 200)
                {
                    //  request succeeded
                    JSONObject data = new JSONObject(_response.DataAsText);
                    resolve(data);
                }
                else
                {
                    reject(new Exception(_response.StatusCode.ToString()));
                }
            });
        });
    }
    delegate void callPushLoginInfo(HTTPResponse _response);
    void _pushLoginInfo(string _id, string _version, callPushLoginInfo _pushLoginInfo)
    {
        // Uses local time, not UTC, formatted as a 14-digit stamp for the date query value.
        DateTime now = DateTime.Now;
        string dateTime = now.ToString("yyyyMMddHHmmss");

        // With id "u1" and version "2.3", the final URL is
        // {host}/config/login-config.json?date=<stamp>&platform=app:android&id=u1&version=2.3.
        string url = $@"{Format.ToString(Global.global.skinInfo["host"])}/config/login-config.json?date={dateTime}";
        url += "&platform=app:android" ;
        // Null or empty id and version are left out of the query string entirely rather than sent
        // as empty values.
        if (_id != null && _id != "")
        {
            url += $"&id={_id}";
        }
        if (_version != null && _version != "")
        {
            url += $"&version={_version}";
        }
        HTTPRequest _request = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, resp) => {

            _pushLoginInfo(resp);
        });

        _request.SetHeader("Content-Type", "application/json");
        _request.Send();
    }

    /// <summary>
    /// Resolves with the current play restriction settings from GET /frontend/play-restriction.
    /// </summary>
    public Promise<JSONObject> getPlayRestriction()
    {
        return new Promise<JSONObject>((resolve, reject) => {

            _getPlayRestriction(
            (_response) =>
            {
                if (_response == null)
                {
                    reject(new Exception("503"));

                    return;
                }
                if (_response.IsSuccess && _response.StatusCode == 200)
                {
                    //  request succeeded
                    JSONObject data = new JSONObject(_response.DataAsText);
                    resolve(data);
                }
                else
                {
                    reject(new Exception(_response.StatusCode.ToString()));
                }
            });
        });
    }
    /// <summary>
    /// Shared callback type used by the GET, PUT and DELETE play-restriction senders.
    /// </summary>
    private delegate void callResonpse(HTTPResponse _response);
    void _getPlayRestriction(callResonpse _callGetPlayRestriction)
    {
        HTTPRequest _request = new HTTPRequest(new Uri($@"{Format.ToString(Global.global.skinInfo["host"])}/frontend/play-restriction"), HTTPMethods.Get, (req, resp) => {

            _callGetPlayRestriction(resp);
        });
        _request.SetHeader("Content-Type", "application/json");
        _request.SetHeader("Authorization", $"Bearer {Global.global.internalToken}");
        _request.Send();
    }

    /// <summary>
    /// PUTs the given restriction object as the JSON body and resolves with the server's reply.
    /// </summary>
    public Promise<JSONObject> putPlayRestriction(JSONObject restriction_)
    {
        return new Promise<JSONObject>((resolve, reject) => {

            _putPlayRestriction(restriction_,
            (_response) =>
            {
                if (_response == null)
                {
                    reject(new Exception("503"));

                    return;
                }
                if (_response.IsSuccess && _response.StatusCode == 200)
                {
                    //  request succeeded
                    JSONObject data = new JSONObject(_response.DataAsText);
                    resolve(data);
                }
                else
                {
                    reject(new Exception(_response.StatusCode.ToString()));
                }
            });
        });
    }
    void _putPlayRestriction(JSONObject restriction_, callResonpse _callPutPlayRestrictionDele)
    {
        HTTPRequest _request = new HTTPRequest(new Uri($@"{Format.ToString(Global.global.skinInfo["host"])}/frontend/play-restriction"), HTTPMethods.Put, (req, resp) => {

            _callPutPlayRestrictionDele(resp);
        });
        _request.SetHeader("Content-Type", "application/json");
        _request.RawData = System.Text.Encoding.UTF8.GetBytes(restriction_.ToString());
        _request.SetHeader("Authorization", $"Bearer {Global.global.internalToken}");
        _request.Send();
    }

    /// <summary>
    /// Sends a DELETE to /frontend/play-restriction/account with the reason object as a JSON body,
    /// and resolves with the reply.
    /// </summary>
    public Promise<JSONObject> deletePlayRestrictionAccount(JSONObject reason_)
    {
        return new Promise<JSONObject>((resolve, reject) => {

            _deletePlayRestrictionAccount(reason_,
            (_response) =>
            {
                if (_response == null)
                {
                    reject(new Exception("503"));

                    return;
                }
                if (_response.IsSuccess && _response.StatusCode == 200)
                {
                    //  request succeeded
                    JSONObject data = new JSONObject(_response.DataAsText);
                    resolve(data);
                }
                else
                {
                    reject(new Exception(_response.StatusCode.ToString()));
                }
            });
        });
    }
    void _deletePlayRestrictionAccount(JSONObject reason_, callResonpse _callDeletePlayRestrictionAccountDele)
    {
        HTTPRequest _request = new HTTPRequest(new Uri($@"{Format.ToString(Global.global.skinInfo["host"])}/frontend/play-restriction/account"), HTTPMethods.Delete, (req, resp) => {

            _callDeletePlayRestrictionAccountDele(resp);
        });
        _request.SetHeader("Content-Type", "application/json");
        _request.RawData = System.Text.Encoding.UTF8.GetBytes(reason_.ToString());
        _request.SetHeader("Authorization", $"Bearer {Global.global.internalToken}");
        _request.Send();
    }
}
