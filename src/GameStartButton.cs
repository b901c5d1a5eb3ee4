using System;
using BestHTTP;
using BestHTTP.SocketIO;
using BestHTTP.WebSocket;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Any mouse or touch press loads GameScene.
/// </summary>
public class GameStartButton : MonoBehaviour {
    private Socket nsp;

    /// <summary>
    /// Stays below zero until a channel is assigned, so packets go out without a channel field.
    /// </summary>
    private int coreChannel = -1;

    private void goScene() {
        SceneManager.LoadScene("GameScene");
    }

    private void OnWebSocketOpen(WebSocket webSocket) {
    }

    private void OnMessageReceived(WebSocket webSocket, string message) {
    }

    private void OnBinaryMessageReceived(WebSocket webSocket, byte[] message) {
    }

    private void OnWebSocketClosed(WebSocket webSocket, UInt16 code, string message) {
    }

    private void OnError(WebSocket ws, string error) {
    }

    // Use this for initialization
    private void Start() {
    }

    // event handler for connect event.Called when socket connected
    private void OnConnect(Socket socket, Packet packet, params object[] args) {
    }

    // event handler for 'message' event from the server side.
    private void OnMessage(Socket socket, Packet packet, params object[] args) {
    }

    // event handler for 'frame'.Called in every time a frame is sent from the server, so best to not put much complex logic in here!
    private void OnFrame(Socket socket, Packet packet, params object[] args) {
    }

    /// <summary>
    /// Builds {header:{channel?,type}, payload} and emits it as a "message" string. The channel is
    /// left out when none is set or isIgnoreChannel is true. A non-short-circuit | is used, so both
    /// operands are always evaluated.
    /// </summary>
    private void sendCorePacket(string type, JSONObject payload, bool isIgnoreChannel) {
        JSONObject result = new JSONObject(JSONObject.Type.OBJECT);
        if (this.coreChannel < 0 | isIgnoreChannel) {
            JSONObject header = new JSONObject(JSONObject.Type.OBJECT);
            header.AddField("type", type);
            result.AddField("header", header);
        } else {
            JSONObject header = new JSONObject(JSONObject.Type.OBJECT);
            header.AddField("channel", this.coreChannel);
            header.AddField("type", type);
            result.AddField("header", header);
        }

        result.AddField("payload", payload);

        this.nsp.Emit("message", result.ToString());
    }

    // Update is called once per frame
    private void Update() {
        // Fires on the first frame the button goes down, not on release.
        if (Input.GetMouseButtonDown(0)) {
            this.goScene();
        }
    }
}
