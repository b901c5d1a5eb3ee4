/*
 * Promise wrappers for the client-message endpoint. fetchMessage sends a GET, optionally asking
 * only for messages after a given number. readMessage sends a PUT with the message numbers to mark
 * as read. Both map results the same way: a null response rejects with "503", a successful 200
 * resolves with the parsed body, and any other status rejects with the status code.
 */
using System;
using ElRaccoone.Promises;
using UnityEngine;
using UnityEngine.Networking;
using BestHTTP;

public class RestMessageCenter : MonoBehaviour
{
    public static RestMessageCenter restMessageCenter;
    void Awake()
    {
        restMessageCenter = this;
    }

    public Promise<JSONObject> fetchMessage(string lastMessageNumber_ = "")
    {
        return new Promise<JSONObject>((resolve, reject) => {

            _fetchMessage(lastMessageNumber_, (_response) =>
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
    private delegate void CallbackFetchMessgae(HTTPResponse _response);
    void _fetchMessage(string lastMessageNumber_, CallbackFetchMessgae _callbackFetchMessage)
    {
        string meg_msg_url = $@"{Format.ToString(Global.global.skinInfo["host"])}/frontend/client-message";
        // An empty argument, the default, requests the list with no query string; "42" adds
        // ?last_message_number=42.
        if (lastMessageNumber_ != "")
        {
            meg_msg_url += $"?last_message_number={lastMessageNumber_}";
        }
        HTTPRequest _request = new HTTPRequest(new Uri(meg_msg_url), HTTPMethods.Get, (req, resp) => {

            _callbackFetchMessage(resp);
        });
        _request.SetHeader("Content-Type", "application/json");
        _request.SetHeader("Authorization", $"Bearer {Global.global.internalToken}");
        _request.Send();
    }

    public Promise<JSONObject> readMessage(string readMessageNumbers = "")
    {
        return new Promise<JSONObject>((resolve, reject) => {

            _readMessage(readMessageNumbers, (_response) =>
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
    void _readMessage(string readMessageNumbers_, CallbackFetchMessgae _callbackFetchMessage = null)
    {
        // The doubled braces make the interpolated string contain the literal text
        // {READ_MSG_NUMBERS}, which is replaced by the argument when it is non-empty. For example,
        // "3,5" gives read_numbers=3,5; an empty argument leaves the placeholder text in the URL.
        string meg_msg_url = $@"{Format.ToString(Global.global.skinInfo["host"])}/frontend/client-message?read_numbers={{READ_MSG_NUMBERS}}";
        if (readMessageNumbers_ != "")
        {
            meg_msg_url = meg_msg_url.Replace("{READ_MSG_NUMBERS}", readMessageNumbers_);
        }
        HTTPRequest _request = new HTTPRequest(new Uri(meg_msg_url), HTTPMethods.Put, (req, resp) => {

            _callbackFetchMessage(resp);
        });
        _request.SetHeader("Content-Type", "application/json");
        _request.SetHeader("Authorization", $"Bearer {Global.global.internalToken}");
        _request.Send();
    }
}
