/// <summary>
/// A plain holder for a key, a game number and a long buy-in.
/// </summary>
internal class JackpotKeyItem {
    public string key {
        get;
        set;
    }
    public string gameNumber {
        get;
        set;
    }
    public long buyIn {
        get;
        set;
    }
}
