/*
 * Static helpers shared across the UI. They turn numbers and "a / b" ratio strings into display
 * text, trim typed decimal input, and build a prize label from a JSON list. Others pick an
 * authorization scheme prefix, choose a canvas reference width from the screen's aspect ratio, and
 * deep-compare two JSON objects. No method keeps state between calls, so they can be called in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Common : MonoBehaviour
{
    
    /// <summary>
    /// Gives zero and negatives "th" (0 -&gt; "0th"). Otherwise the last two digits decide first,
    /// so 11-13, 111 and 212 get "th". Only after that does the last digit pick "st", "nd" or "rd".
    /// </summary>
    public static string getOrdinal(int number)    // 해당 숫자에 서수를 붙이는 함수
    {
        string suffix;

        string ret =  number.ToString();
 
        if (number <= 0)
        {
            return ret + "th";
        }
        else if ((number % 100) >= 11 && (number % 100) <= 13)
            suffix = "th";
        else
        {
            // Examples: 21 -> "21st", 102 -> "102nd", 53 -> "53rd", 14 -> "14th".
            switch (number % 10)
            {
                case 1:
                    suffix = "st";
                    break;
                case 2:
                    suffix = "nd";
                    break;
                case 3:
                    suffix = "rd";
                    break;
                default:
                    suffix = "th";
                    break;
            }
        }
        return ret + suffix;
    }

    /// <summary>
    /// Adds z on the left until the string reaches width, e.g. pad("7", 3) -&gt; "007". A string
    /// already that long comes back unchanged. If PadLeft throws, for instance on a negative width,
    /// the input is returned as is.
    /// </summary>
    public static string pad(string n, int width, char z = '0')    // 해당 숫자(문자열)의 자릿수를 지정하고 빈자리를 z로 채우는 함수
    {
        try
        {
            return n.PadLeft(width, z);
        }
        catch (Exception e)
        {
            return n;
        }
    }

    /// <summary>
    /// Expects "a / b" with a space on each side of the slash, and reads only the first two parts.
    /// "3 / 4" gives 75, shown as "75". "1 / 3" gives 33.333…, shown as "33.33". Text without " / "
    /// returns "". A part that is not a number makes float.Parse throw, and nothing here catches
    /// it.
    /// </summary>
    public static string getRationalToPercentage(string rational)        // 해당 비율을 백분율(%)로 계산하는 함수
    {
        bool isMatch = Regex.Match(rational, " / ").Success;
        string[] array = Regex.Split(rational, " / ");
        if (isMatch && array.Length > 1)
        {
            float firstNum = float.Parse(array[0]);
            float secondNum = float.Parse(array[1]);
            float result = 100 * firstNum / secondNum;
            // A nonzero remainder modulo 1 means the percentage has a fractional part.
            if(result % 1 != 0) {	// integer => no decimals / floating point => two decimals
                return result.ToString("N2");
            }
            return result.ToString("N0");
        }
        else
        {
            return "";
        }
    }

    public static string getRationalToFraction(string rational)        // 해당 비율을 분수로 계산하는 함수
    {
        bool isMatch = Regex.Match(rational, " / ").Success;
        string[] array = Regex.Split(rational, " / ");
        if (isMatch && array.Length > 1)
        {
            int firstNum = int.Parse(array[0]);
            int secondNum = int.Parse(array[1]);
            // Integer arithmetic truncates, so "1 / 3" gives 33 and the result is "33/100". A zero
            // denominator throws DivideByZeroException.
            int result = 100 * firstNum / secondNum;
            return string.Format("{0}/100", result);
        }
        else
        {
            return "";
        }
    }

    public static string getRationalToNumber(string rational)        // 해당 비율을 몫으로 계산하는 함수
    {
        bool isMatch = Regex.Match(rational, " / ").Success;
        string[] array = Regex.Split(rational, " / ");
        if (isMatch && array.Length > 1)
        {
            // Both parts are parsed as int, then widened to float so the division keeps its
            // fraction: "1 / 4" -> "0.25". A zero denominator gives an infinity or NaN value
            // rather than an exception.
            float firstNum = int.Parse(array[0]);
            float secondNum = int.Parse(array[1]);
            return (firstNum / secondNum).ToString();
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Cuts numeric text to at most _decimal digits after the first dot. An empty string is
    /// returned untouched.
    /// </summary>
    public static string validateDecimalPlaces(string value, int _decimal)    // 해당 문자열을 소수점 몇 자릿수에 맞게 제한하는 함수
    {
        if (value == "")
        {
            return value;
        }
        // If a second dot has just been typed at the end, it is dropped: "1.2." -> "1.2".
        if (Regex.Matches(value, @"\.").Count > 1 && value[value.Length - 1] == '.')
        {
            value = value.Remove(value.Length - 1);
        }
        // Example with _decimal = 2: in "3.14159" the dot is at index 1 and the length 7 exceeds
        // 4, so Substring(0, 4) leaves "3.14".
        if (value.IndexOf(".") >= 0 && value.Length > value.IndexOf(".") + _decimal + 1)
        {
            value = value.Substring(0, value.IndexOf(".") + _decimal + 1);
        }
        return value;
    }

    /// <summary>
    /// The local makePrizeStr closes over strPrize, cashTotalAmount and isCashOnly, adding to the
    /// text and updating both flags for each entry. Entries are joined with " + ". A type other
    /// than cash, point or ticket adds no text but still gets a separator. An empty list returns
    /// "".
    /// </summary>
    public static string getPrizes(JSONObject prizeItem, string mode)
    {
        string strPrize = "";
        Int32 cashTotalAmount = 0;
        bool isCashOnly = true;

        for (int i = 0; i < prizeItem.Count; i++)
        {
            makePrizeStr(prizeItem[i]);

            if (i < prizeItem.Count - 1)
            {
                strPrize += " + ";
            }
        }

        // When every entry was cash, the joined text is replaced by one formatted total. For
        // example, cash 100 and 250 become a single amount for 350. A total of 0 keeps the joined
        // text.
        if(isCashOnly && cashTotalAmount > 0) {
			strPrize = Format.CentLongFlexFormatWithCent(cashTotalAmount, (mode == "real"));
        }

        return strPrize;

        void makePrizeStr(JSONObject obj)
        {
            string category = Format.ToString(obj["type"]).ToLower();
            if (category == "cash")
            {
                strPrize += Format.CentLongFlexFormatWithCent(Format.ToInt(obj["value"]), mode == "real");
				cashTotalAmount += Format.ToInt(obj["value"]);
            }
            else if (category == "point")
            {
                strPrize += Format.ToString(obj["value"]) + " pts";
                isCashOnly = false;
            }
            else if (category == "ticket")
            {
                // The ticket name is used only when value.name.text exists. Otherwise the label is
                // plain "Ticket".
                if (obj.HasField("value") && obj["value"].HasField("name") && obj["value"]["name"].HasField("text"))
                {
                    strPrize += "Ticket(" + Format.ToString(obj["value"]["name"]["text"]) + ")";
                }
                else
                {
                    strPrize += "Ticket";
                }
                isCashOnly = false;
            }
        }
    }

    public static string getOauthTokenType(bool isTicket = false)
	{
        // 티켓 요청 시와 티켓충전 시 토큰 형태가 다르므로 티켓 충전 팝업에만 Legacy를 적용시킨다.
        if (isTicket) {
            // The trailing space lets the caller append the token straight after the scheme.
            return "Legacy ";
        }
		return "Bearer ";
	}
    
    /// <summary>
    /// Divides screen height by width and compares the result with two thresholds. These come from
    /// Global.global, or default to 1.5 and 1.75 when it is null. At 1280x720 the ratio is 0.5625,
    /// which is at most 1.5, so the width is 1400. A portrait 720x1280 screen gives about 1.78,
    /// above 1.75, so the width is 800.
    /// </summary>
    public static int getCanvasReferenceWidth()
	{
        float screenHeight = Screen.height; // 720
        float screenWidth = Screen.width; // 1280

        float referenceHeightForBigTablet = Global.global == null ? 1.5f : Global.global.referenceRateForBigTablet;
        float referenceHeightForSmallTablet = Global.global == null ? 1.75f : Global.global.referenceRateForSmallTablet;

        float screenHeightByWidthRate = screenHeight / screenWidth; // 0.5625 (720/1280)

        int referenceWidth;
        if (screenHeightByWidthRate <= referenceHeightForBigTablet) // 16 : 10 면 대형 폰 해상도로 보고 큰 사이즈로 잡아준다.
        {
            referenceWidth = 1400; // 기존 Reference resfolution ( 1280 x 720 )
        }
        else if (screenHeightByWidthRate <= referenceHeightForSmallTablet) // 3 : 4 면 중형 태블릿 해상도로 보고 기본 사이즈로 잡아준다.        
        {
            referenceWidth = 1000; // 기존 Reference resfolution ( 1280 x 960 )
        }
        else
        {
            referenceWidth = 800; // 소형 태블릿 해상도로 보고 small 사이즈로 잡아준다.
        }
        
		return referenceWidth;
	}

    // bb, 쏜다 페이지 각각 canvas에 적용하기에는 지저분할것같습니다, 그래서 지금은 쏜다 page에서만 사용합니다.
    // 인터페이스를 통해 시나리오분기 할수도 있지만 그렇게 구현하기에는 일단 시간이 없어보입니다. 
	public static int getCanvasReferenceWidthForGC() {
        // 후반부로 갈수록 완전히 추측 입니다.
        float screenHeight = Screen.height; // 720
        float screenWidth = Screen.width; // 1280

        // Uses the same thresholds and bands as getCanvasReferenceWidth, but each band returns a
        // larger width: 1750, 1250 or 1000.
        float referenceHeightForBigTablet = Global.global == null ? 1.5f : Global.global.referenceRateForBigTablet;
        float referenceHeightForSmallTablet = Global.global == null ? 1.75f : Global.global.referenceRateForSmallTablet;

        float screenHeightByWidthRate = screenHeight / screenWidth; // 0.5625 (720/1280)

        int referenceWidth;
        if (screenHeightByWidthRate <= referenceHeightForBigTablet) // 16 : 10 면 대형 폰 해상도로 보고 큰 사이즈로 잡아준다.
        {
            referenceWidth = 1750; // 기존 Reference resfolution ( 1280 x 720 )
        }
        else if (screenHeightByWidthRate <= referenceHeightForSmallTablet) // 3 : 4 면 중형 태블릿 해상도로 보고 기본 사이즈로 잡아준다.        
        {
            referenceWidth = 1250; // 기존 Reference resfolution ( 1280 x 960 )
        }
        else
        {
            referenceWidth = 1000; // 소형 태블릿 해상도로 보고 small 사이즈로 잡아준다.
        }
        
		return referenceWidth;
	}

    // CompareJSONObject
    // - duplicate, notification overlap 개선 위하여 service에서 이관
    public static bool CompareJSONObject(JSONObject source, JSONObject target)
    {
        // Two objects are equal when they have the same number of keys and the same key set.
        // Object values are then compared recursively, and all other values by their
        // Format.ToString text. Any exception, such as a null argument or a missing nested value,
        // makes the result false.
        try
        {
            List<string> sourceKeys = source.keys;
            List<string> targetKeys = target.keys;

            if (sourceKeys.Count == targetKeys.Count)
            {
                // Sorting both key lists makes key order irrelevant, so {a, b} matches {b, a}.
                if (sourceKeys.OrderBy(t => t).SequenceEqual(targetKeys.OrderBy(t => t)))
                {
                    for (int i = 0; i < sourceKeys.Count; i++)
                    {
                        // Recursion only happens when the source value is an object. The target
                        // value is looked up under the same key.
                        if (source[sourceKeys[i]].IsObject)
                        {
                            if (CompareJSONObject(source[sourceKeys[i]], target[sourceKeys[i]]))
                            {
                                continue;
                            }
                            else
                            {
                                return false;                                
                            }
                        }
                        else
                        {
                            if (Format.ToString(source[sourceKeys[i]]) != Format.ToString(target[sourceKeys[i]]))
                            {
                                return false;
                            }
                        }

                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    
}
