using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The inbox. fetchClientMessage reads the player's client messages (all of them, or on a
/// NotifyClientMessage packet only those newer than the newest one held), keeps them newest first in
/// Global.globalMessageCenterData and shows the unread count on the footer's inbox tab. While the
/// view is open every message is a row; tapping a row marks that message read.
/// </summary>
public class MessageCenterController : MonoBehaviour
{
    public RectTransform contents;
    public RectTransform messageRow;
    List<RectTransform> messageInstanceList = new List<RectTransform>();

    void OnEnable()
    {
        // Opening the inbox shows what is held at once and then asks for the full list again.
        bindMessages();
        fetchClientMessage("MessageCenter");
    }

    void OnDisable()
    {
        for (int i = 0; i < messageInstanceList.Count; i++)
        {
            Destroy(messageInstanceList[i].gameObject);
        }
        messageInstanceList.Clear();
    }

    /// <summary>
    /// from names the caller: "LoginIn" (Login), "NotifyClientMessage" (SocketController) or
    /// "MessageCenter" (the view opening). The login call also lets the server deliver its one-time
    /// mails.
    /// </summary>
    public void fetchClientMessage(string from)
    {
        JSONObject heldMessages = Global.global.globalMessageCenterData;
        string lastMessageNumber = from == "NotifyClientMessage" && heldMessages != null && heldMessages.Count > 0 ? Format.ToString(heldMessages[0]["number"]) : "";

        RestMessageCenter.restMessageCenter.fetchMessage(lastMessageNumber).Then((JSONObject data) =>
        {
            JSONObject messages = data["messages"];
            if (lastMessageNumber != "")
            {
                foreach (JSONObject message in heldMessages.list)
                {
                    messages.Add(message);
                }
            }
            setMessages(messages, Format.ToInt(data["unreadCount"]));
        }).Catch(e =>
        {
        });
    }

    void setMessages(JSONObject messages, int unreadCount)
    {
        Global.global.globalMessageCenterData = messages;
        // An answer that comes after the lobby is gone (a table opened meanwhile) only keeps the messages.
        if (this == null)
        {
            return;
        }
        GetComponentInParent<LobbyController>().footerView.GetComponent<FooterController>().inbox.GetComponent<FooterButtonController>().setNewMsgIcon(unreadCount);
        if (gameObject.activeInHierarchy)
        {
            bindMessages();
        }
    }

    void bindMessages()
    {
        OnDisable();
        if (Global.global.globalMessageCenterData == null)
        {
            return;
        }
        foreach (JSONObject message in Global.global.globalMessageCenterData.list)
        {
            RectTransform instance = Instantiate(messageRow);
            instance.transform.SetParent(contents.transform);
            instance.localScale = new Vector2(contents.localScale.x, contents.localScale.y);
            instance.Find("title").GetComponent<TextMeshProUGUI>().SetText(Format.ToString(message["title"]), true);
            instance.Find("date").GetComponent<TextMeshProUGUI>().SetText(DateFormat.getCommonDateStringForMcAll(Format.ToString(message["dateTime"])), true);
            instance.Find("content").GetComponent<TextMeshProUGUI>().SetText(Format.ToString(message["content"]), true);
            instance.Find("newIcon").gameObject.SetActive(!Format.ToBool(message["isRead"]));
            string number = Format.ToString(message["number"]);
            instance.GetComponent<Button>().onClick.AddListener(() => readMessage(number));
            messageInstanceList.Add(instance);
        }
    }

    /// <summary>
    /// The server answers a read with the whole list and the new unread count.
    /// </summary>
    void readMessage(string number)
    {
        RestMessageCenter.restMessageCenter.readMessage(number).Then((JSONObject data) =>
        {
            setMessages(data["messages"], Format.ToInt(data["unreadCount"]));
        }).Catch(e =>
        {
        });
    }
}
