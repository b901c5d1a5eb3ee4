/*
 * Buffers client error reports in a FIFO queue and posts them one at a time to the server's
 * client-report endpoint, driven by a single self-rescheduling coroutine timer.
 * requestErrorLogToServer builds and enqueues an entry, and it starts the send loop when the queue
 * goes from empty to one. After that, every HTTP callback and every idle check schedules the next
 * pop through popAfterTime, so once started the loop keeps polling. An entry leaves the queue
 * either on a 200 response or after its retry count passes 2.
 */
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using ElRaccoone.Promises;
using UnityEngine;

/*
 * 클라이언트에서 발생하는 Log를 Kafka Topic으로 전송하기 위해 서버의 Endpoint API로 전달하는 스크립트
 * - log를 배열자료형에 적재할 뿐, 실제 내부에서 kafka topic을 호출하지는 않습니다.
 */
public class LogController : MonoBehaviour
{
    /// <summary>
    /// The head of the queue is the entry in flight. It is removed only on success or when dropped
    /// for retries, so entries are sent strictly in order.
    /// </summary>
    private Queue<JSONObject> logQueue = new Queue<JSONObject>();
    public static LogController logCtr;
    /// <summary>
    /// The one pending delayed pop. popAfterTime stops it before starting a new one, so no two
    /// timers run at once.
    /// </summary>
    private Coroutine logQueueTimer = null;
    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        // Singleton: a second instance destroys its own GameObject and returns before claiming
        // logCtr, while the first survives scene loads.
        if (logCtr)
        {
            Destroy(transform.gameObject);
            return;
        }
        DontDestroyOnLoad(this.transform.gameObject);
        logCtr = this;
    }
    
    void Start()
    {
    }

    void Update()
    {

    }


    public void requestErrorLogToServer(string date, string playType, int gameNumber, int tableNumber, int handNumber, int errorCode, string description)
    {
        JSONObject data = new JSONObject();
        data.AddField("date", date);
        // Global.global.profile is dereferenced here, ahead of the login check in
        // httpRequestErrorLogToServer, so it must be non-null when this is called.
        data.AddField("playerId", Global.global.profile["id"]);
        data.AddField("clientVersion", Format.ToString(Global.global.skinInfo["version"]));

        if (Application.platform == RuntimePlatform.Android) 
        {
            data.AddField("platform", "mobileapp:android");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            data.AddField("platform", "mobileapp:ios");
        } 
        else 
        {
            data.AddField("platform", "mobileapp");
        }

        data.AddField("playType", playType);

        data.AddField("gameNumber", gameNumber);

        // Table and hand numbers are optional; a value of 0 or less omits them, which later
        // shortens uniqueId.
        if (tableNumber > 0)
        {
            data.AddField("tableNumber", tableNumber);
        }
        if (handNumber > 0)
        {
            data.AddField("handNumber", handNumber);
        }
        data.AddField("errorCode", errorCode);
        data.AddField("description", description);
        // retryCnt counts failed sends. popAndRequestErrorLogToServer drops the entry once the
        // count exceeds 2, so each entry gets at most three attempts.
        data.AddField("retryCnt", 0);

        logQueue.Enqueue(data);

        // A count of 1 means the queue was empty and the loop was only waiting on an idle poll, so
        // the pending timer is cancelled and a send starts now. With more entries, a send or retry
        // is already scheduled and will reach this one.
        if (logQueue.Count == 1)
        {
            if (logQueueTimer != null)
            {
                StopCoroutine(logQueueTimer);
            }
            popAndRequestErrorLogToServer();
        }
    }
    
    public IEnumerator runPopAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        popAndRequestErrorLogToServer();
    }
    
    private void popAfterTime(float time)
    {
        if (logQueueTimer != null)
        {
            StopCoroutine(logQueueTimer);
        }
        logQueueTimer = StartCoroutine(runPopAfterTime(time));
    }

    private void popAndRequestErrorLogToServer()
    {
        // Only the head is checked, and at most one entry is dropped per call.
        if (logQueue.Count > 0 && Format.ToInt(logQueue.Peek()["retryCnt"]) > 2)
        {
            logQueue.Dequeue();
        }
        if (logQueue.Count == 0)
        {
            popAfterTime(10.0f); // 전송할 항목이 존재하지 않는 경우, 10초 후에 다시 pop
            return;
        }
        httpRequestErrorLogToServer();
    }

    private void httpRequestErrorLogToServer()
    {
        // When not logged in (no profile or token), entries stay queued and the check repeats in
        // 30 s.
        if (logQueue.Count == 0 || Global.global.profile == null || Global.global.internalToken == "" || Global.global.internalToken == null)
        {
            popAfterTime(30.0f); // 에러 리포트를 보내지 않는 상황(비로그인 상태, 우측 상단 window가 필드동안 사라지는 상황)인 경우, 30초 후에 다시 pop
            return;
        }

        string url = Format.ToString(Global.global.skinInfo["host"]) + "/frontend/client-report";
        JSONObject param = new JSONObject();
        JSONObject oldestData = logQueue.Peek();
        param.AddField("dateTime", oldestData["date"]);
        param.AddField("playerId", oldestData["playerId"]);
        param.AddField("clientVersion", oldestData["clientVersion"]);
        param.AddField("platform", oldestData["platform"]);
        param.AddField("errorCode", Format.ToInt(oldestData["errorCode"]));
        param.AddField("playType", oldestData["playType"]);

        // uniqueId joins gameNumber with the optional table and hand parts: game 12, table 3, hand
        // 45 gives "12:T3:H45".
        string uniqueId = Format.ToString(oldestData["gameNumber"]);
        if (oldestData.HasField("tableNumber"))
        {
            uniqueId += ":T" + Format.ToString(oldestData["tableNumber"]);
        }
        if (oldestData.HasField("handNumber"))
        {
            uniqueId += ":H" + Format.ToString(oldestData["handNumber"]);
        }
        
        param.AddField("uniqueId", uniqueId);

        if (oldestData.HasField("description") && Format.ToString(oldestData["description"]).Length > 0)
        {
            param.AddField("description", oldestData["description"]);
        }
        
        HTTPRequest request = new HTTPRequest(new System.Uri(url), HTTPMethods.Post, (req, res) =>
        {
            if (res == null)
            {
                // A null response means no reply arrived, so it counts as a failed attempt.
                oldestData.SetField("retryCnt", Format.ToInt(oldestData["retryCnt"]) + 1);
                popAfterTime(15.0f); //timeout -> 실패, 15초 후에 다시 pop
                return;
            }
            
            if (res.IsSuccess && res.StatusCode == 200)
            {
                // Removes oldestData, which is still the head because new entries only join at the
                // tail.
                logQueue.Dequeue(); //전송 완료, 맨 앞에 있던 목록 없앤 후
                popAfterTime(0.3f); //0.3초 후 다시 pop
            }
            else
            {
                oldestData.SetField("retryCnt", Format.ToInt(oldestData["retryCnt"]) + 1);
                popAfterTime(15.0f); //실패, 15초 후에 다시 pop
            }
        });

        request.SetHeader("Cache-Control", "no-cache");
        request.SetHeader("Accept", "application/json");
        request.SetHeader("Content-Type", "application/json");
        request.SetHeader("Authorization", "Bearer " + Global.global.internalToken);
        request.DisableCache = true;

        // set raw data
        request.RawData = System.Text.Encoding.UTF8.GetBytes(param.ToString());

        // increase timeout from 10 seconds to 60 seconds, 
        // because the client is mostly being used in harsh (about loading speed) conditions    
        request.ConnectTimeout = System.TimeSpan.FromMilliseconds(60000);

        request.Send();
    }
}
