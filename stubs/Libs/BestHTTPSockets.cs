// Stand-in for BestHTTP.SocketIO and BestHTTP.WebSocket: only the types GameStartButton.cs names; nothing connects.
namespace BestHTTP.SocketIO
{
    public class Packet
    {
    }

    public class Socket
    {
        public Socket Emit(string eventName, params object[] args)
        {
            return this;
        }
    }
}

namespace BestHTTP.WebSocket
{
    public class WebSocket
    {
    }
}
