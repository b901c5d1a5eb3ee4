/// <summary>
/// Scale factor and suffix pair used by Format's compact number formatters.
/// </summary>
public class SI
{
    public double value { get; set; }
    public string symbol { get; set; }
}
