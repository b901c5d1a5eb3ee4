/*
 * Turns amounts kept as integer cents into display text and reads typed values out of JSONObject
 * nodes. The currency formatters divide by 100 and print fixed two decimals, flexible decimals,
 * comma-grouped keypad text or compact unit suffixes. Those that take a channel read that table's
 * gameModel and drop the "$" when its currencyType is "TOURN". The JSON readers strip every double
 * quote from a node's text before parsing, so quoted and bare numbers read alike. The other
 * members are static text helpers for newline escapes, durations, capitalization, colors and
 * message markup, and none of them keeps state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;


public class Format : MonoBehaviour
{

    // 通貨表記フォーマット(セント表記を正しくする対応)
    public static string CentFixFormatWithCent(int amount, bool isCurrency = true, int channel = -1)
    {
        // A channel of zero or more reads that table's gameModel, and a "TOURN" table drops the
        // "$". Cents become a decimal, so large amounts keep exact cents. 123456 gives
        // "$1,234.56" with current-culture separators; -150 gives "$-1.50".
        if (channel >= 0 && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currencyType == "TOURN")
        {
            isCurrency = false;
        }
        decimal amountFloatValue = amount / 100m;
        return (isCurrency ? "$" : "") + amountFloatValue.ToString("N2");
    }

    // 通貨表記フォーマット(セント表記を正しくする対応)long
    public static string CentFixFormatWithCent(long amount, bool isCurrency = true, int channel = -1)
    {
        // Same as the int overload.
        if (channel >= 0 && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currencyType == "TOURN")
        {
            isCurrency = false;
        }
        decimal amountFloatValue = amount / 100m;
        return (isCurrency ? "$" : "") + amountFloatValue.ToString("N2");
    }

    // 通貨表記フォーマット(セント表記を正しくする対応)可変
    public static string CentFlexFormatWithCent(int amount, bool isCurrency = true, int channel = -1)
    {
        if (channel >= 0 && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currencyType == "TOURN")
        {
            isCurrency = false;
        }
        decimal amountFloatValue = amount / 100m;
        // Whole-dollar amounts lose their decimals: 150000 gives "$1,500", while 150050 gives
        // "$1,500.50", because any cent part keeps both digits.
        var s = amountFloatValue % 1 == 0 ? amountFloatValue.ToString("N0") : amountFloatValue.ToString("N2");
        return (isCurrency ? "$" : "") + s;
    }

    // 通貨表記フォーマット(セント表記を正しくする対応)long
    public static string CentLongFixFormatWithCent(long amount, bool isCurrency = true, int channel = -1)
    {
        // Gives the same output as the long overload of CentFixFormatWithCent.
        if (channel >= 0 && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currencyType == "TOURN")
        {
            isCurrency = false;
        }
        decimal amountFloatValue = amount / 100m;
        return (isCurrency ? "$" : "") + amountFloatValue.ToString("N2");
    }

    //整形したトーナメントドルを可変で表示する
    public static string CentToTournamentDollorCurrencyFlexed(long amount, int channel = -1)
    {
        // Passes false for isCurrency, so the text never starts with "$": 250000 gives "2,500TB"
        // and 250050 gives "2,500.50TB".
        return CentLongFlexFormatWithCent(amount, false, channel) + "TB";
    }
    /// <summary>
    /// Long counterpart of CentFlexFormatWithCent, with the same whole-dollar rule.
    /// </summary>
    public static string CentLongFlexFormatWithCent(long amount, bool isCurrency = true, int channel = -1)
    {
        if (channel >= 0 && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currencyType == "TOURN")
        {
            isCurrency = false;
        }
        decimal amountFloatValue = amount / 100m;
        var s = amountFloatValue % 1 == 0 ? amountFloatValue.ToString("N0") : amountFloatValue.ToString("N2");
        return (isCurrency ? "$" : "") + s;
    }

    public static string RemoveDollarHead(string amount)
    {
        // Only a "$" in the first position is removed, and only one: "$$5" becomes "$5", and "-$5"
        // is returned unchanged.
        if (amount.IndexOf("$") == 0)
        {
            return amount.Substring(1);
        }
        else
        {
            return amount;
        }
    }

    public static int dollarToCent(int value)
    {
        // Zero and negative values pass through without being multiplied, so -5 stays -5. Positive
        // values above 21,474,836 overflow int.
        if (value > 0)
        {
            value = value * 100;
        }
        return value;
    }

    public static int centToDollar(int value)
    {
        // Integer division truncates, so 199 gives 1. Zero and negative values are returned
        // unchanged, so -250 stays -250.
        if (value > 0)
        {
            value = value / 100;
        }
        return value;
    }

    public static string appendComma(int value)
    {
        // Values below 1000, negatives included, use plain ToString. Larger values get en-US
        // grouping, so 1234567 gives "1,234,567".
        if (value < 1000)
        {
            return value.ToString();
        }
        else
        {
            return toLocaleStringForENUS(value);
        }

    }
    /// <summary>
    /// Compact formatter for cents. Each call compares whole dollars (amount / 100, truncated) with
    /// 1000 raised to recursiveCount. When the amount is not below that, it recurses with the next
    /// count, whose unit is K, M, G, T or P. Digits are cut, not rounded. Trace for 123456789:
    /// 1,234,567 dollars fails counts 1 and 2 and passes count 3, giving "$1.2M".
    /// </summary>
    public static string ToDollarFormat(long amount, int recursiveCount = 1, bool isCurrency = true)
    {
        // Ends the recursion after the P level.
        if (recursiveCount > 6)
        {
            return "error";
        }

        string str = amount.ToString();
        if (amount / 100 < Math.Pow(1000, recursiveCount))
        {
            // Any amount under 100, every negative one included, is printed as a float in dollars:
            // 5 gives "$0.05", 50 gives "$0.5" and -1234 gives "$-12.34". The decimal separator
            // follows the current culture.
            if (amount < 100)
            {
                return (isCurrency ? "$" : "") + string.Format("{0}", (float)(amount / 100f));
            }

            // Below 1,000 dollars the result is the dollars, a point and only the first cent
            // digit, so 12345 gives "$123.4".
            if (recursiveCount == 1)
            {
                return (isCurrency ? "$" : "") + str.Substring(0, str.Length - 2) + "." + str.Substring(str.Length - 2, 1);
            }

            string symbol = "";
            switch (recursiveCount)
            {
                case 6:
                    symbol = "P";
                    break;
                case 5:
                    symbol = "T";
                    break;
                case 4:
                    symbol = "G";
                    break;
                case 3:
                    symbol = "M";
                    break;
                case 2:
                    symbol = "K";
                    break;


            }

            // Keeps the digits in front of the unit by cutting the two cent digits plus three more
            // per level above the first. At the M level, "123456789" loses eight digits and leaves
            // "1".
            string left = (str.Substring(0, str.Length - (((recursiveCount - 1) * 3) + 2))) ?? "";
            // Exactly one digit follows the point: the first digit that was cut off. Later digits
            // are dropped.
            string right = str.Substring(left.Length, 1);

            return (isCurrency ? "$" : "") + left + "." + right + symbol;
        }
        else
        {
            return ToDollarFormat(amount, recursiveCount += 1, isCurrency);
        }
    }

    public static string ToDollarFormatForInt(int amount, int recursiveCount = 1)
    {
        if (recursiveCount > 4)
        {
            return "error";
        }

        string str = amount.ToString();
        if (amount / 100 < Math.Pow(1000, recursiveCount))
        {
            if (amount < 100)
            {
                return string.Format("${0}", (float)(amount / 100f));
            }

            if (recursiveCount == 1)
            {
                return "$" + str.Substring(0, str.Length - 2) + "." + str.Substring(str.Length - 2, 1);
            }

            string symbol = "";
            switch (recursiveCount)
            {
                case 4:
                    symbol = "G";
                    break;
                case 3:
                    symbol = "M";
                    break;
                case 2:
                    symbol = "K";
                    break;

            }

            string left = (str.Substring(0, str.Length - (((recursiveCount - 1) * 3) + 2))) ?? "";
            string right = str.Substring(left.Length, 1);

            return "$" + left + "." + right + symbol;
        }
        else
        {
            return ToDollarFormatForInt(amount, recursiveCount += 1);
        }

    }

    public static int ToInt(JSONObject obj)
    {
        // Quotes are stripped, so a string node "42" and a number node 42 both give 42. int.Parse
        // uses the current culture and throws on non-numeric or out-of-range text.
        return int.Parse(obj.ToString().Replace("\"", ""));
    }

    public static decimal ToDecimal(JSONObject obj)
    {
        // NumberStyles.Any also accepts currency symbols, group separators and exponents of the
        // invariant culture.
        return decimal.Parse(obj.ToString().Replace("\"", ""), NumberStyles.Any, CultureInfo.InvariantCulture);
    }

    public static long ToLong(JSONObject obj)
    {
        // Same quote stripping as ToInt, parsed as long.
        return long.Parse(obj.ToString().Replace("\"", ""));
    }

    public static float ToFloat(JSONObject obj)
    {
        // float.Parse follows the invariant culture's decimal separator.
        return float.Parse(obj.ToString().Replace("\"", ""), CultureInfo.InvariantCulture);
    }

    public static string ToString(JSONObject obj)
    {
        // Every double quote is removed, including any inside the value, not just the enclosing
        // pair.
        return obj.ToString().Replace("\"", "");
    }

    public static JSONObject ToJSONObject(string str)
    {
        // Unwraps a JSON string that holds escaped JSON: all quotes are removed, then each
        // backslash becomes a quote. The quoted text "{\"a\":1}" first becomes {\a\:1} and then
        // {"a":1}. Any other backslash in the input also turns into a quote.
        return new JSONObject(str.Replace("\"", "").Replace("\\", "\""));
    }

    public static bool ToBool(JSONObject obj)
    {
        // bool.Parse accepts "true" or "false" in any letter case and throws on anything else.
        return bool.Parse(obj.ToString().Replace("\"", ""));
    }

    public static int getListLength(JSONObject obj)
    {
        int number = 0;

        // Counts by walking obj.list, so a null list throws.
        foreach (JSONObject txt in obj.list)
        {
            number = number + 1;
        }

        return number;
    }

    public static int indexOf(JSONObject obj, string txt)
    {
        // Returns the index of the first element whose quote-stripped text equals txt, or -1 when
        // none does.
        int number = -1;
        int id = 0;
        foreach (JSONObject jsonObj in obj.list)
        {
            if (ToString(jsonObj) == txt)
            {
                number = id;
                break;
            }
            id = id + 1;
        }

        return number;
    }

    public static int indexOf(JSONObject obj, int number)
    {
        int matchedNumber = -1;
        int id = 0;
        foreach (JSONObject jsonObj in obj.list)
        {
            // Each element before the match is parsed with ToInt, so a non-numeric element ahead
            // of the match throws instead of being skipped.
            if (ToInt(jsonObj) == number)
            {
                matchedNumber = id;
                break;
            }
            id = id + 1;
        }

        return matchedNumber;
    }

    //321234 -> $321,234
    public static string KeyPadCommmaFormat(string value, bool isCurrency = true, int channel = -1)
    {
        if (channel >= 0 && Kpoker.kpoker.gView[channel].GetComponent<gameModel>().currencyType == "TOURN")
        {
            isCurrency = false;
        }
        string str = value;
        // Each pass puts a comma before the last three digits of the leading digit run. The loop
        // repeats until fewer than four digits come before the first comma: "1234567" becomes
        // "1234,567", then "1,234,567". The ^ anchor leaves text after a decimal point alone, so
        // "1234.5678" gives "1,234.5678".
        System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex(@"(^[+-]?\d+)(\d{3})");
        while (rgx.IsMatch(str))
        {

            str = rgx.Replace(str, "$1,$2");

        }

        if (isCurrency)
        {
            str = "$" + str;
        }

        return str;
    }

    public static string playMoneyCurrencyFlex(int value)
    {
        // Cents are truncated to whole dollars before grouping, so 123456 gives "1,234".
        value = centToDollar(value);
        return appendComma(value);
    }

    public static string toFlexed(decimal value, int point)
    {

        string result = "";
        // Splits the decimal's text at '.', which depends on the current culture writing a point.
        string[] array = value.ToString().Split('.');
        if (array.Length > 1)
        {
            string head = array[0];
            string tail = array[1];

            // A tail shorter than point gets point - 1 zeros appended, so 1.5 with point 2 gives
            // "1.50". A longer tail is cut, not rounded, so 1.239 gives "1.23". Text without a
            // point is returned as it is.
            if (tail.Length > 0 && tail.Length < point)
            {
                result = head + "." + tail;
                for (int i = 0; i < point - 1; i++)
                {
                    result += "0";
                }
            }
            else
            {
                result = head + "." + tail.Substring(0, point);
            }

        }
        else
        {
            result = value.ToString();
        }

        return result;
    }

    public static string CentFixFormat(int value, bool isCurrency = false)
    {
        // Divides as double, then converts to decimal: 12345 gives "123.45" and 12350 gives
        // "123.50". Unlike the other cent formatters, "$" is off by default and no grouping is
        // added.
        string ret = toFlexed((decimal)((value) / Math.Pow(10, 2)), 2);

        if (isCurrency)
        {
            ret = "$" + ret;
        }

        return ret;
    }

    public static string CentFixFormat(long value, bool isCurrency = false)
    {
        string ret = toFlexed((decimal)((value) / Math.Pow(10, 2)), 2);

        if (isCurrency)
        {
            ret = "$" + ret;
        }

        return ret;
    }

    public static string replaceNewLine(string msg)
    {
        if (msg == null)
        {
            return msg;
        }
        // Only the first matching case runs, so a message containing "<br>" keeps any literal \n
        // escapes. The patterns are two-character escape texts, not control characters. The \r\n
        // forms are checked before \n so that they are not left with a stray \r.
        switch (msg)
        {
            case var value when value.Contains("<br>"):
                msg = msg.Replace("<br>", "\n");
                break;
            case var value when value.Contains("\\r\\n"):
                msg = msg.Replace(@"\r\n", "\n");
                break;
            case var value when value.Contains(@"\n\r"):
                msg = msg.Replace(@"\n\r", "\n");
                break;
            case var value when value.Contains(@"\n"):
                msg = msg.Replace(@"\n", "\n");
                break;
            case var value when value.Contains(@"\t"):
                msg = msg.Replace(@"\t", "\t");
                break;

        }
        return msg;

    }

    /// <summary>
    /// 数値をアメリカ人のエレガントな作法のカンマ区切りの文字列に変換です
    /// </summary>
    /// <param name="i">数値</param>
    /// <returns>書式設定されたカンマ区切りの文字列</returns>
    public static string toLocaleStringForENUS(int i)
    {
        CultureInfo ci = new CultureInfo("en-US");

        string a = i.ToString("n", ci);

        return a.Substring(0, a.Length - 3);//小数点以下２桁までの表示を、小数点以下表記無しに変更
    }

    // 秒数を時・分・秒に分けて返す関数
    public static JSONObject ConvertSSToMMSS(float secs)
    {
        var block = new JSONObject();
        // Hours and minutes are floored and seconds are rounded up: 3725.4 gives 1, 2 and 6, while
        // 59.5 gives 0, 0 and 60.
        var hour = Mathf.FloorToInt(secs / 3600);
        var minuit = Mathf.FloorToInt((secs / 60) % 60);
        var sec = Mathf.CeilToInt(secs % 60);

        block.AddField("hour", hour);
        block.AddField("min", minuit);
        block.AddField("sec", sec);
        return block;
    }
    /// <summary>
    /// 一応Jsonをもらってstringを返します
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static string TimeToString(JSONObject obj = null)
    {
        // A null node returns an empty string. Each unit appears only when its value is positive,
        // so all-zero fields also give an empty string. Unit labels come from the common section
        // of Global.global.langGameView.
        if (obj == null)
        {
            return "";
        }

        var str = "";
        if (obj.HasField("hour") && Format.ToInt(obj["hour"]) > 0)
        {
            str += Format.ToInt(obj["hour"]) + " " + Format.ToString(Global.global.langGameView["common"]["hour"]);
        }
        if (obj.HasField("min") && Format.ToInt(obj["min"]) > 0)
        {
            if (str != "")
            {
                str += " ";
            }
            str += Format.ToInt(obj["min"]) + " " + Format.ToString(Global.global.langGameView["common"]["min"]);
        }
        if (obj.HasField("sec") && Format.ToInt(obj["sec"]) > 0)
        {
            str += " " + Format.ToInt(obj["sec"]) + " " + Format.ToString(Global.global.langGameView["common"]["sec"]);
        }

        return str;
    }
    /// <summary>
    /// 一単語の文字列のケースを調節します (最初の文字を大文字、後の文字を小文字に)
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string CapitalizeString(string str)
    {
        // The rest of the word is lowered, so "hELLO" gives "Hello". A single character is just
        // upper-cased.
        if (str == "")
        {
            return "";
        }
        else if (str.Length > 1)
        {
            string head = str[0].ToString().ToUpper();
            string tail = str.Substring(1, str.Length - 1).ToLower();
            return head + tail;
        }
        else
        {
            return str.ToUpper();
        }
    }

    public static Color ParseColor(string hexColor)
    {
        Color color;
        // Accepts what ColorUtility.TryParseHtmlString accepts, such as "#RRGGBB", "#RRGGBBAA" or
        // a named color.
        ColorUtility.TryParseHtmlString(hexColor, out color);
        return color;
    }

    public static Color32 ParseColor32(string hexColor)
    {
        Color color;
        ColorUtility.TryParseHtmlString(hexColor, out color);
        // The Color is converted to Color32, which maps each channel from the 0 to 1 range to a
        // byte.
        return new Color(color.r, color.g, color.b, color.a);
    }
    /// <summary>
    /// 文字列が数値の場合に、指数表記かを調べます
    /// </summary>
    /// <param name="str"></param>
    /// <returns>数値でない場合はfalseで返します</returns>
    public static bool IsExponentialFormat(string str)
    {
        // 数値かどうか
        double d;
        // double.TryParse uses the current culture: "1E5" gives true, while "1000" and "abc" give
        // false.
        if (double.TryParse(str, out d) == false)
        {
            return false;
        }

        return (str.Contains("E")) || (str.Contains("e"));
    }

    /// <summary>
    /// Compact formatter for cents. Below 100 cents it returns "ERROR". Otherwise it divides to
    /// dollars and, from 10,000 dollars up, scales by the largest unit not above the value, writing
    /// "Mil" for millions. Under 10,000 dollars no unit is used, so 500000 with digits 2 gives
    /// "5,000".
    /// </summary>
    public static string nFormmtter(double num, int digits = 0)
    {

        // ここ注意
        if (num >= 100.0)
        {
            num /= 100.0;
        }
        else
        {
            return "ERROR";
        }

        var si = new List<SI> {
                new SI { value = 1,            symbol = "" },
                new SI { value = 1E3,          symbol = "K" },
                new SI { value = 1E6,          symbol = "Mil" },
                new SI { value = 1E9,          symbol = "G" },
                new SI { value = 1E12,         symbol = "T" },
                new SI { value = 1E15,         symbol = "P" }

            };

        string regex = @"\.0+$|(\.[0-9]*[1-9])0+$";
        int i;

        if (num >= 10000)
        {

            // Scans from P downward and stops at the first unit the value reaches. 2,500,000
            // dollars stops at 1E6 and prints "2.5Mil".
            for (i =
                si.Count - 1; i > 0; i--)
            {
                if (num >= si[i].value)
                {
                    break;
                }
            }
        }
        else
        {
            i = 0;
        }

        if (digits == 0)//整数まで
        {
            Console.WriteLine((num / si[i].value).ToString());
            // With digits 0, only the leading digits of the scaled value are kept, so 15,500
            // dollars gives "15K".
            var matches = System.Text.RegularExpressions.Regex.Match((num / si[i].value).ToString(),
                  @"^\d+(?:\.\d{-1,0})?",
                  System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            if (matches.Success)
            {
                Console.WriteLine("'{0}' found in the source code at position {1}.", matches.Value, matches.Index);
                return matches.Value.Replace(regex, "$1") + si[i].symbol;
            }
        }
        else
        {
            // N2 rounds to two decimals, then a ".00" ending is removed and a ".50" one trimmed to
            // ".5": 1000000 cents gives "10K", 1550000 gives "15.5K".
            var matches = System.Text.RegularExpressions.Regex.Match((num / si[i].value).ToString("N2"),
                  regex,
                  System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            if (matches.Success)
            {
                return (num / si[i].value).ToString("N2").Replace(matches.Value, matches.Groups[1].Value) + si[i].symbol;
            }
            else
            {
                return (num / si[i].value).ToString("N2") + si[i].symbol;
            }
        }

        return "";
    }

    /// <summary>
    /// Same as nFormmtter, except that units start at 1,000 dollars and millions use "M". 150000
    /// cents with digits 2 gives "1.5K".
    /// </summary>
    public static string nFormmtterV2(double num, int digits)
    {

        if (num >= 100.0)
        {
            num /= 100.0;
        }
        else
        {
            return "ERROR";
        }

        var si = new List<SI> {
                new SI { value = 1,            symbol = "" },
                new SI { value = 1E3,          symbol = "K" },
                new SI { value = 1E6,          symbol = "M" },
                new SI { value = 1E9,          symbol = "G" },
                new SI { value = 1E12,         symbol = "T" },
                new SI { value = 1E15,         symbol = "P" }

            };

        string regex = @"\.0+$|(\.[0-9]*[1-9])0+$";
        int i;

        if (num >= 1000)
        {

            for (i = si.Count - 1; i > 0; i--)
            {
                if (num >= si[i].value)
                {
                    break;
                }
            }
        }
        else
        {
            i = 0;
        }

        if (digits == 0)//整数まで
        {
            Console.WriteLine((num / si[i].value).ToString());
            var matches = System.Text.RegularExpressions.Regex.Match((num / si[i].value).ToString(),
                  @"^\d+(?:\.\d{-1,0})?",
                  System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            if (matches.Success)
            {
                Console.WriteLine("'{0}' found in the source code at position {1}.", matches.Value, matches.Index);
                return matches.Value.Replace(regex, "$1") + si[i].symbol;
            }
        }
        else
        {
            var matches = System.Text.RegularExpressions.Regex.Match((num / si[i].value).ToString("N2"),
                  regex,
                  System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            if (matches.Success)
            {
                return (num / si[i].value).ToString("N2").Replace(matches.Value, matches.Groups[1].Value) + si[i].symbol;
            }
            else
            {
                return (num / si[i].value).ToString("N2") + si[i].symbol;
            }
        }

        return "";
    }

    public static string ParsingData(string type, string data)
    {
        // type goes into the pattern unescaped and without a boundary, so "uid=3" also matches
        // type "id". When there are several matches the last one wins, so "id=7 id=9" gives "9".
        // No match gives an empty string.
        var pattern = type + @"=(\S+)";
        var matches = new System.Text.RegularExpressions.Regex(pattern).Matches(data);

        string result = "";

        foreach (System.Text.RegularExpressions.Match item in matches)
        {
            result = item.Groups[1].Value;
        }

        return result;
    }

    /// <summary>
    /// メッセージセンターの追加フォーマットを解釈して移行（仮
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    public static string MigrateMsg(string msg)
    {
        // Quotes are removed first, so the span pattern sees attribute values without quotes.
        msg = msg.Replace("\"", "");
        var spanRegex = @"(<span\s)[a-zA-Z0-9-_\.\/\?=&#\""\s\:]+[>$]";
        var urlRegex = @"(https?:\/\/|www\.)[a-zA-Z0-9-_\.\/\?=&]+";
        var options = System.Text.RegularExpressions.RegexOptions.Multiline;

        List<string> srcList = new List<string>();
        List<string> dstList = new List<string>();

        foreach (System.Text.RegularExpressions.Match item in System.Text.RegularExpressions.Regex.Matches(msg, spanRegex, options))
        {
            srcList.Add(item.Value);
            var baseStr = "<link=\"%1\">";
            foreach (System.Text.RegularExpressions.Match urlItem in System.Text.RegularExpressions.Regex.Matches(item.Value, urlRegex))
            {
                dstList.Add(baseStr.Replace("%1", urlItem.Value));
            }
            if (dstList.Count < srcList.Count)
            {
                dstList.Add("");
            }
        }

        for (var i = 0; i < srcList.Count; i++)
        {
            // A span with an address becomes a link tag plus the color #00B3ED and underline. A
            // span without one gets only color and underline. "</span>" closings are rewritten to
            // match.
            if (dstList[i] != "")
            {
                msg = msg.Replace(srcList[i], dstList[i] + "<color=#00B3ED><u>");
                msg = msg.Replace("</span>", "</u></color></link>");
            }
            else
            {
                msg = msg.Replace(srcList[i], "<color=#00B3ED><u>");
                msg = msg.Replace("</span>", "</u></color>");
            }
        }

        // \nの正規化
        msg = msg.Replace(@"\n", "<br>");

        return msg;
    }

}
