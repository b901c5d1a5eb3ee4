/*
 * Holds poker payload packets first in, first out. popQueue returns the oldest packet and clears
 * switchOn, which the constructor sets to true.
 */
using System.Collections.Generic;
using UnityEngine;

public class DelayPacketQueue : MonoBehaviour
{
    public DelayPacketNode head;
    public DelayPacketNode tail;
    public bool switchOn;
    private DelayPacketNode newNode;

    // Queue(큐) 사용해 보기
    public Queue<JSONObject> pokerPayload = new Queue<JSONObject>();

    public DelayPacketQueue()
    {
        this.switchOn = true;
    }

    public void pushQueue(JSONObject packet)
    {
        this.pokerPayload.Enqueue(packet);
    }

    public JSONObject popQueue()
    {
        // An empty queue returns a new empty JSONObject instead of throwing, and switchOn stays as
        // it was.
        if (0 == this.pokerPayload.Count)
        {
            return new JSONObject();
        }

        JSONObject packet = this.pokerPayload.Dequeue();
        this.switchOn = false;

        return packet;
    }

    public void clearQueue()
    {
        this.pokerPayload.Clear();
    }
}

public class DelayPacketNode : MonoBehaviour
{
    public JSONObject packet;
    public DelayPacketNode prev;
    public DelayPacketNode next;

    public DelayPacketNode(JSONObject _packet)
    {
        this.packet = _packet;
        this.prev = null;
        this.next = null;
    }
}
