/*
 * Turns game-server failure messages into error logs and popups on the affected game view. The
 * string overload wraps a bare reason and hands it to the JSONObject overload. That overload
 * resolves the channel, extracts a numeric reason key and switches on it. Most cases look up a
 * localized text in Global.global.langCommonMessage and open a one-button CommonUiPopup on
 * Kpoker.kpoker.gView[channel], and some also log through CtrLog.ctr. Cases 624 and 752 also
 * change tournament FTW or auto top-up preference state. Awake publishes the instance as
 * GamesApi.gamesApi.
 */
using System;
using System.Text.RegularExpressions;
using ElRaccoone.Promises;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GamesApi : MonoBehaviour
{

    public static GamesApi gamesApi;    

    private void Awake()
    {
        gamesApi = this;
    }

    //gs -> clnt:0 failure, {"reason":@0, "context":@"error context"}
    public void receiveMessage_callback_failure(String payload, int channel = -1)
    {
        // The context is set to "-1", so a failure that arrives as a plain string can never match
        // the ReadyForNextHand exception in case 100.
        var payload_ = new JSONObject();
        payload_.AddField("reason", payload);
        payload_.AddField("context", "-1");
        this.receiveMessage_callback_failure(payload_, channel);
    }

    public void receiveMessage_callback_failure(JSONObject payload, int channel = -1)
    {
        string key;

        var langCommonMessage = Global.global.langCommonMessage;

        // -1 means the current game channel; if that is also -1, the failure is dropped with no
        // log and no popup.
        if (channel == -1)
        {
            int channelTemp = Kpoker.kpoker.gameChannel;
            if (channelTemp == -1) {
                return;
            }

            channel = channelTemp;
        }

        // The reason field is preferred; without it the whole payload is turned into the key
        // string.
        if (payload.HasField("reason")) {
            key = Format.ToString(payload["reason"]);
        }
        else {
            key = Format.ToString(payload);
        }

        // A key that contains a comma keeps only its first run of digits, so "601,closed" becomes
        // "601". A comma with no digits gives an empty string, because an unsuccessful Match
        // converts to "", and that falls through to default.
        if (key.Contains(",")) {
            key = new Regex("[0-9]+").Match(key).ToString();
        }

        switch (key)
        {
            case "100":
                // A 100 failure whose context is ReadyForNextHand is ignored completely: no log
                // and no popup.
                if (payload.GetType().Name == "JSONObject" && payload.HasField("context") && Format.ToString(payload["context"]) == "ReadyForNextHand") {
                    return;
                }
                CtrLog.ctr.requestErrorLogToServer(channel, int.Parse(key), "");
                // Unlike the other cases, this text is fixed English rather than a
                // langCommonMessage entry.
                var msg = "You have become disconnected. Check your network connection and tap ok to reconnect.";
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 3,
                   () => {
                       
                   });
                break;
            case "200":
                CtrLog.ctr.requestErrorLogToServer(channel, int.Parse(key), "");
                msg = Format.ToString(langCommonMessage["ML-connection-limit"]);
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 9,
                   () => {
                       
                   });
                break;
            // These show the same disconnect text as 100 but pass 9 instead of 3 as the popup's
            // second argument.
            case "201":
            case "202":
            case "214":
                CtrLog.ctr.requestErrorLogToServer(channel, int.Parse(key), "");
                msg = "You have become disconnected. Check your network connection and tap ok to reconnect.";
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 9,
                   () => {
                       
                   });
                break;
            case "400":
            case "401":
            case "402":
            case "403":
            case "404":
                // Buy-in failures 400 to 404 are not logged; blitz satellite tables get the FTW
                // shortfall text and all other tables get the general buy-in failure text.
                if (Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isBlitzSatellite) {
                    msg = Format.ToString(langCommonMessage["WL-not-enough-for-ftw"]);
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 0,
                       () => {
                           
                       });
                } else {
                    msg = Format.ToString(langCommonMessage["GC-buyin-v2-fail"]);
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 0,
                       () => {
                           
                       });
                }
                break;
            // Codes 405 and 432 are ignored without a log or a popup.
            case "405":
                break;
            case "432":
                break;
            case "450":    // Sng rematch Error
                msg = Format.ToString(langCommonMessage["GC-failure-rematch-error"]);
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 0,
                   () => {
                       
                   });
                break;
            // Server errors 500 to 506 are logged before the interrupted popup is shown.
            case "500":
            case "501":
            case "502":
            case "503":
            case "504":
            case "505":
            case "506":   // 서버에러
                CtrLog.ctr.requestErrorLogToServer(channel, int.Parse(key), "");
                msg = Format.ToString(langCommonMessage["WL-interrupted"]);
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 3,
                    () => {
                        
                   });
                break;
            case "600":
            case "601":
            case "602":
            case "603":
            case "604":
            case "605":
            case "606":
            case "607":
            case "608":
            case "609":
                var gView_ = Kpoker.kpoker.gView[channel];
                var gModel_ = gView_.GetComponent<gameModel>();
                // 602 and 604 return before any popup; none of the 600 to 609 codes is logged.
                if (key == "604" || key == "602") {//참가비로 인한 예매 시 토너먼트가 block이 발생하여 예외처리
                    return;
                }
                // Cash and rush tables get the network error text for every code in this range;
                // tournament tables get a code-specific text (608 already registered, 605
                // transaction failed, and the registration period text for the rest).
                if (gModel_.category == "cash" || gModel_.category == "rush") {
                    msg = Format.ToString(langCommonMessage["GC-error-network"]);
                    gView_.GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 3,
                        () => {
                           
                        });
                } else {
                    if (key == "608") {
                        msg = Format.ToString(langCommonMessage["WL-already-registered-tournament"]);
                        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 1,
                            () => {
                            });
                    } else if (key == "605") {
                        msg = Format.ToString(langCommonMessage["WL-transaction-cannot-be-completed"]);
                        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 1,
                            () => {
                            });
                    } else {
                        msg = Format.ToString(langCommonMessage["ML-registration-period-fail"]);
                        Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 1,
                            () => {
                            });
                    }
                }
                break;
            case "610":
            case "611":
            case "612":
            case "613":
            case "614":
            case "615":
            case "616":
                // 613 and 616 show their own texts without logging; 610 to 612, 614 and 615 are
                // logged and show the interrupted text.
                if (key == "613") {    // seat reserved..
                    msg = Format.ToString(langCommonMessage["ML-seat-reserved"]);
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 0,
                        () => {
                           
                        });
                } else if (key == "616") {    // 동일 아이피 buy-in 시도 400 error..
                    msg = Format.ToString(langCommonMessage["GC-same-ip-buyin-error"]);
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 0,
                        () => {
                           
                        });
                } else {
                    CtrLog.ctr.requestErrorLogToServer(channel, int.Parse(key), "");
                    msg = Format.ToString(langCommonMessage["WL-interrupted"]);
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 3,
                        () => {
                       
                        });
                }
                break;
            // 617 is ignored.
            case "617":
                break;
            case "623":    // 레일버드 주스 거래량 이슈
                msg = Format.ToString(langCommonMessage["GC-railbird-high-traffic"]);
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 1,
                    () => {
                       
                    });
                break;
            case "624":    // FTW 옵션 비활성화
                // The flag is set before clickFtwBtn, so the button handler receives true; the pay
                // label background is shown before the popup opens.
                Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isReservedFtw = true;
                Kpoker.kpoker.gView[channel].GetComponent<GameView>().padView.GetComponent<padViewController>().ftwLayer.GetComponent<FtwView>().payLabelBg.gameObject.SetActive(true);
                // 24번케이스 들어왔을때 FTW 비활성 시키기
                CtrUI.ctrUI.clickFtwBtn(channel, Kpoker.kpoker.gView[channel].GetComponent<tournamentModel>().isReservedFtw);
                msg = Format.ToString(langCommonMessage["GC-ftw-not-allowed"]);
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 0,
                    () => {
                       
                    });
                break;
            case "626":    // 토너먼트 바이인 의무사항 획득 실패 에러
                msg = Format.ToString(langCommonMessage["GC-buyin-obligation-fetcherror"]);
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 0,
                    () => {
                       
                    });
                break;
            case "703":
                CtrLog.ctr.requestErrorLogToServer(channel, int.Parse(key), "");
                msg = Format.ToString(langCommonMessage["GC-notice-another"]);
                // mlKey is set on the popup before it opens, so it carries the message key along
                // with the resolved text.
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().mlKey = "GC-notice-another";
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 9,
                    () => {
                       
                    });
                break;
            case "714":
                // The localized text uses <br> markup, which is turned into newlines for the
                // popup.
                msg = Format.ToString(langCommonMessage["WL-714-error"]).Replace("<br>", "\n");
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 0,
                    () => {
                       
                    });
                break;
            case "752":
                // 752 forces buyInTopUp.isAutoTopUp to false, with SetField when the field exists
                // and AddField when it does not, then saves the preference over REST.
                var preference = Global.global.preference;

                if ((object)preference != null && preference.HasField("buyInTopUp"))
                {
                    if (preference["buyInTopUp"].HasField("isAutoTopUp")) {
                        preference["buyInTopUp"].SetField("isAutoTopUp", false);
                    }
                    else {
                        preference["buyInTopUp"].AddField("isAutoTopUp", false);
                    }
                }

                RestConfiguration.restConfiguration.setPreference(preference)
                .Then(() => {
           
                })
                .Catch(rej => {
           
                });

                // The popup appears only when that localized key exists; the preference change
                // above happens either way.
                if (langCommonMessage.HasField("WL-auto-topup-unity-error"))
                {
                    msg = Format.ToString(langCommonMessage["WL-auto-topup-unity-error"]).Replace("<br>","\n");
                    Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 0,
                        () => {
                       
                        });
                }
                break;
            // 901 to 903 and every unlisted key share this path. For example, "999" is logged as
            // 999 and shows the interrupted text.
            case "901":
            case "902":
            case "903":
            default:
                // A non-numeric or empty reason skips the log only; the popup is still shown.
                int logCode;
                if (key != null && key.ToString().Length > 0 && int.TryParse(key, out logCode)) {
                    CtrLog.ctr.requestErrorLogToServer(channel, logCode, "");
                }
                msg = Format.ToString(langCommonMessage["WL-interrupted"]);
                Kpoker.kpoker.gView[channel].GetComponentInChildren<CommonUiPopup>().openPopUpWithOneButton(msg, 3,
                    () => {
                   
                    });
                break;
        }
    }
}
