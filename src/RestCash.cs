/*
 * Fetches the player's balances from the skin host's /frontend/balance endpoint, authorised with
 * Global's internalToken. It copies the real, tournament-dollar and play values into Global and
 * resolves the promise with the parsed response. It needs Global to have loaded skinInfo and to
 * hold a token, and callers receive the result only through the returned promise.
 */
using BestHTTP;
using ElRaccoone.Promises;
using System;
using UnityEngine;

public class RestCash : MonoBehaviour
{
    /// <summary>
    /// Set by the most recent Awake; unlike Global there is no duplicate check.
    /// </summary>
    public static RestCash restCash;

    void Awake()
    {
        restCash = this;
    }

    public Promise<JSONObject> getCashBalance()
    {
        return new Promise<JSONObject>((resolve, reject) => {

            var internalToken = Global.global.internalToken;
            // An empty or null token rejects the promise before any request is built.
            if (internalToken == "" || internalToken == null)
            {
                reject(new Exception("invalid internalToken"));
                return;
            }

            var url = Format.ToString(Global.global.skinInfo["host"]) + "/frontend/balance";

            HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, res) =>
            {
                // When there is no response at all, the promise is rejected with the message
                // "503". A response that is not successful with status 200 is rejected with the
                // response's text.
                if (res != null)
                {
                    if (res.IsSuccess && res.StatusCode == 200)
                    {
                        var jsonRes = new JSONObject(res.DataAsText);
                        try
                        {
                            // Each balance is written only when its field is present and its value
                            // lookup converts to true; otherwise the previous value stays in
                            // Global.
                            if(jsonRes.HasField("real"))
                            {
                                if (jsonRes["real"]["value"])
                                {
                                    Global.global.cashAmount = Format.ToLong(jsonRes["real"]["value"]);
                                }
                                
                            }

                            if (jsonRes.HasField("tournamentDollars"))
                            {
                                if (jsonRes["tournamentDollars"]["value"])
                                {
                                    Global.global.tournamentDollars = Format.ToLong(jsonRes["tournamentDollars"]["value"]);
                                }

                            }

                            if (jsonRes.HasField("play"))
                            {
                                if (jsonRes["play"]["value"])
                                {
                                    Global.global.playMoney = Format.ToLong(jsonRes["play"]["value"]);
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            throw e;
                        }
                        finally
                        {
                            // resolve sits in finally, so the caller gets the whole parsed
                            // response whichever balance fields were present.
                            resolve(jsonRes);
                        }
                    }
                    else reject(new Exception(res.ToString()));
                }
                else reject(new Exception("503"));
            });
            request.SetHeader("Content-Type", "application/json");
            request.SetHeader("Authorization", "Bearer " + internalToken);
            // With caching disabled each call reaches the server, and the connection attempt is
            // allowed 30 seconds.
            request.DisableCache = true;
            request.ConnectTimeout = TimeSpan.FromMilliseconds(30000);
            request.Send();

        });
    }
}
