// Stand-in for websocket-sharp's WebSocketSharp.Net.HttpUtility: hands on to System.Web.HttpUtility.
namespace WebSocketSharp.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string s)
        {
            return System.Web.HttpUtility.UrlEncode(s);
        }
    }
}
