/*
 * Builds and sends account requests for the poker client: one-time cash top-ups over a game socket
 * channel, the UpdatePreference packet, and auto top-up settings taken from the cached preference
 * JSON in Global.global.preference. requestGetPreference fetches the profile, stores the avatar,
 * then calls requestPreference whether or not the profile call succeeds. setUpdatePreferenceToGs,
 * getAutoTopUpPayload and setDisableAutoTopUp read the game view picked by
 * Kpoker.kpoker.gameChannel or a given channel. They do nothing, or return null, when that seat is
 * only observed or isNextPahseAccount is false. Awake publishes the instance as
 * AccountApi.accountApi.
 */
using ElRaccoone.Promises;
using System;
using UnityEngine;

public class AccountApi : MonoBehaviour
{

    /// <summary>
    /// Set in Awake to the instance that last awoke; it is null until one has.
    /// </summary>
    public static AccountApi accountApi;

    private void Awake()
    {
        accountApi = this;
    }

    // request
    public void SetOneTimeTopup(int channel, int value)
    {
        // A zero or negative amount sends nothing. For example, value 500 sends
        // {"currency":{"type":"Cash","value":500}} as OneTimeTopUp.
        if (value > 0) {
            JSONObject sendObj = new JSONObject(JSONObject.Type.OBJECT);
            JSONObject currency = new JSONObject(JSONObject.Type.OBJECT);
            currency.AddField("type", "Cash");
            currency.AddField("value", value);
            sendObj.AddField("currency", currency);

            // The caller's channel is first mapped through getConnectChannel, so the socket
            // channel can differ from the game channel index.
            SocketController.socketManager.sendCorePacketWithChannel(GamesApiConnect.gamesApiConnect.getConnectChannel(channel), "OneTimeTopUp", sendObj);
        }
    }

    public void requestGetPreference()
    {
        // requestPreference runs from both Then and Catch, so a failed profile fetch still goes on
        // to load preferences and only the avatar update is skipped.
        restAccount.raccount.getProfile()
        .Then(resp => {
            if (resp.HasField("avatar")) {
                Global.global.avatar = Format.ToString(resp["avatar"]);
            }

            requestPreference();
        })
        .Catch(rej => {
            requestPreference();
        });
    }

    public void requestPreference()
    {
        RestConfiguration.restConfiguration.getPreferenceAll()
        .Then(resp => {
            
        })
        .Catch(rej => {
            
        });
    }    

    public void setUpdatePreferenceToGs()
    {
        // Observers send no preference update; gameChannel is used directly as an index into
        // gView, so it must point at a live view.
        if (Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<gameModel>().isObserved == true) {
            return;
        }

        JSONObject sendObj = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject preference = new JSONObject(JSONObject.Type.OBJECT);
        JSONObject showCards = new JSONObject(JSONObject.Type.OBJECT);
        sendObj.AddField("preference", preference);
        preference.AddField("showCards", showCards);

        // The cast to object makes this a plain reference null test that bypasses any == overload
        // on JSONObject; selectionTimeout is copied only when general.game-options exists.
        if ((object)Global.global.preference != null && Global.global.preference.HasField("general") && Global.global.preference["general"].HasField("game-options"))
        {
            showCards.AddField("selectionTimeout", Global.global.preference["general"]["game-options"]["show-cards-seconds"]);
        }

        // getAutoTopUpPayload runs twice here and builds a new object each time; the second result
        // is the one that is sent.
        if (Global.global.isNextPahseAccount() && (object)getAutoTopUpPayload() != null)
        {
            preference.AddField("autoTopUp", getAutoTopUpPayload());
        }

        SocketController.socketManager.sendCorePacket("UpdatePreference", sendObj);
    }

    public JSONObject getAutoTopUpPayload()
    {
        // Returns null for an account that is not next-phase, for an observed seat, or when the
        // preference has no buyInTopUp; otherwise the result always has an enable flag.
        if (false == Global.global.isNextPahseAccount()) {
            return null;
        }

        if (Kpoker.kpoker.gView[Kpoker.kpoker.gameChannel].GetComponent<gameModel>().isObserved == true) {
            return null;
        }

        if ((object)Global.global.preference != null && Global.global.preference.HasField("buyInTopUp"))
        {
            var buyInTopUp = Global.global.preference["buyInTopUp"];
            var autoTopUp = new JSONObject(JSONObject.Type.OBJECT);
            autoTopUp.AddField("enable", Format.ToBool(buyInTopUp["isAutoTopUp"]));

            // The NLPL and fixed-limit blocks are independent, so when both flags are true the
            // payload carries both otherLimit and fixedLimit.
            if (true == Format.ToBool(buyInTopUp["isAutoTopUp"]) && true == Format.ToBool(buyInTopUp["topUp"]["isNLPL"]))
            {
                autoTopUp.AddField("otherLimit", new JSONObject());

                // Any NLPLType other than Min, Max or BigBlinds leaves otherLimit as an empty
                // object.
                switch(Format.ToString(buyInTopUp["topUp"]["NLPLType"])) {
                    case "Min":
                        autoTopUp["otherLimit"].AddField("onMinimum", true);
                        break;
                    case "Max":
                        autoTopUp["otherLimit"].AddField("onMaximum", true);
                        break;
                    case "BigBlinds":
                        // The multiplier falls back to 20 when NLPLBlinds parses to NaN or reads
                        // as the string "NaN"; for example, 40 gives onMultiplier 40 and "NaN"
                        // gives 20.
                        autoTopUp["otherLimit"].AddField("onMultiplier", (!float.IsNaN(Format.ToFloat(buyInTopUp["topUp"]["NLPLBlinds"])) && Format.ToString(buyInTopUp["topUp"]["NLPLBlinds"])!="NaN") ? Format.ToInt(buyInTopUp["topUp"]["NLPLBlinds"]) : 20);
                        break;
                }
            }

            if (true == Format.ToBool(buyInTopUp["isAutoTopUp"]) && true == Format.ToBool(buyInTopUp["topUp"]["isFixedLimit"]))
            {
                autoTopUp.AddField("fixedLimit", new JSONObject());
                // Same fallback rule as above with a default of 5: FixedLimitBets 3 gives 3, and
                // NaN gives 5.
                autoTopUp["fixedLimit"].AddField("onMultiplier", (float.IsNaN(Format.ToFloat(buyInTopUp["topUp"]["FixedLimitBets"])) || Format.ToString(buyInTopUp["topUp"]["FixedLimitBets"]) == "NaN") ? 5 : Format.ToInt(buyInTopUp["topUp"]["FixedLimitBets"]));
            }

            return autoTopUp;
        }

        return null;
    }

    public void setDisableAutoTopUp(int channel = -1)
    {
        if (false == Global.global.isNextPahseAccount()) {
            return;
        }

        // -1 means the current game channel.
        channel = (channel==-1) ? Kpoker.kpoker.gameChannel : channel;

        var autoType = "";
        // "no" and "pot" limits map to the isNLPL flag and "fixed" maps to isFixedLimit; any other
        // limitType leaves autoType empty, so nothing is changed or saved.
        if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType == "no" || Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType == "pot") {
            autoType = "isNLPL";
        } else if (Kpoker.kpoker.gView[channel].GetComponent<gameModel>().limitType == "fixed") {
            autoType = "isFixedLimit";
        }

        if ((object)Global.global.preference != null && Global.global.preference.HasField("buyInTopUp"))
        {
            var buyInTopUp = Global.global.preference["buyInTopUp"];

            if (autoType != "" && buyInTopUp["topUp"].HasField(autoType))
            {
                // Only the flag for the table's limit type is cleared, in the cached preference
                // itself, and then the whole preference object is saved over REST.
                buyInTopUp["topUp"].SetField(autoType, false);

                RestConfiguration.restConfiguration.setPreference(Global.global.preference)
                .Then(() => {
            
                })
                .Catch(rej => {
               
                });
            }
        }
    }

}
