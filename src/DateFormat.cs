/*
 * Converts between server timestamp strings in the "yyyy-MM-ddTHH:mm:ssZ" form, DateTime values
 * and display text. The parsing methods read such a string as UTC and compare it with the local
 * clock to get signed gaps in seconds or milliseconds. The breakdown methods split a millisecond
 * gap into days, hours, minutes and seconds as JSONObject fields, and the string builders turn
 * those parts into localized labels looked up in the Global.global language tables. A separate
 * pair handles ISO-8601 duration strings: getPTValue parses one into D/H/M (or T) fields, and
 * getCountDownByPTValue formats that result. Every method is static, and the only state they share
 * is the two name tables.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;

public class DateFormat : MonoBehaviour
{
    /// <summary>
    /// Keyed 1 to 12, so DateTime.Month indexes it directly.
    /// </summary>
    static public Dictionary<int, string> month_names_short
        = new Dictionary<int, string>()
    {
        { 1, "Jan" },
        { 2, "Feb" },
        { 3, "Mar" },
        { 4, "Apr" },
        { 5, "May" },
        { 6, "Jun" },
        { 7, "Jul" },
        { 8, "Aug" },
        { 9, "Sep" },
        { 10, "Oct" },
        { 11, "Nov" },
        { 12, "Dec" },
    };

    /// <summary>
    /// Covers all seven DayOfWeek values, so any parsed DateTime finds its label.
    /// </summary>
    static public Dictionary<DayOfWeek, string> day_local
    = new Dictionary<DayOfWeek, string>()
    {
        { DayOfWeek.Sunday, "Sun" },
        { DayOfWeek.Monday, "Mon" },
        { DayOfWeek.Tuesday, "Tue" },
        { DayOfWeek.Wednesday, "Wed" },
        { DayOfWeek.Thursday, "Thu" },
        { DayOfWeek.Friday, "Fri" },
        { DayOfWeek.Saturday, "Sat" }
    };

    // manual 2-digit converting
    public static string addZero(int num)
    {
        // Pads a single digit with a leading zero: 7 gives "07", while 12 is returned as "12".
        return (num > 9 ? "" : "0") + num;
    }

    public static string getCommonDateStringForMcAll(string date)
    {
        DateTime dateValue;
        // The pattern escapes T and Z as literals, so the string carries no offset of its own;
        // AssumeUniversal treats it as UTC and returns it converted to local time, so the fields
        // read below are local. The bool result is ignored, so on a parse failure dateValue keeps
        // default(DateTime).
        DateTime.TryParseExact(
            date,
            "yyyy-MM-dd\\THH:mm:ss\\Z",
            System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.AssumeUniversal, // 이게 있어야 ISO-8601 'Z' timezone string을 UTC 시간으로 해석한다
            out dateValue);
        
        string day = addZero(dateValue.Day);
        string hour = addZero(dateValue.Hour);
        string min = addZero(dateValue.Minute);
        // The result has the shape "ddd dd MMM, HH:mm": day abbreviation, two-digit day, month
        // abbreviation, a comma, then the 24-hour time.
        return day_local[dateValue.DayOfWeek] + " " + day + " " + month_names_short[dateValue.Month] + ", " + hour + ":" + min;
    }

    //두 시간 차이를 초로 계산하여 리턴
    public static int getDiffSec(string srcIsoString1, string srcIsoString2)
    {
        DateTime dateValue1;
        DateTime.TryParseExact(
            srcIsoString1,
            "yyyy-MM-dd\\THH:mm:ss\\Z",
            System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.AssumeUniversal, // 이게 있어야 ISO-8601 'Z' timezone string을 UTC 시간으로 해석한다
            out dateValue1);

        DateTime dateValue2;
        DateTime.TryParseExact(
            srcIsoString2,
            "yyyy-MM-dd\\THH:mm:ss\\Z",
            System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.AssumeUniversal, // 이게 있어야 ISO-8601 'Z' timezone string을 UTC 시간으로 해석한다
            out dateValue2);

        // The result is positive when the second timestamp is later: 10:00:00Z to 10:01:30Z gives
        // 90. Both values go through the same local conversion, so it cancels out.
        TimeSpan TimeDiff = dateValue2 - dateValue1;
        // The cast to int truncates fractional seconds toward zero.
        return (int)TimeDiff.TotalSeconds;
    }

    // API 로 timestamp 를 받아올때 int 형으로 받을 경우 오버플로우가 발생하여 남은시간 체크가 안되는 현상을 해결하기 위함
    public static long getSecForLong(string srcIsoString)
    {
        DateTime dateValue1;
        DateTime.TryParseExact(
            srcIsoString,
            "yyyy-MM-dd\\THH:mm:ss\\Z",
            System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.AssumeUniversal, // 이게 있어야 ISO-8601 'Z' timezone string을 UTC 시간으로 해석한다
            out dateValue1);

        // Returns Ticks, the count of 100-nanosecond intervals from the start of DateTime's range
        // to the local-converted value, not seconds. Dividing the difference of two results by
        // TimeSpan.TicksPerSecond (10,000,000) gives seconds.
        return dateValue1.Ticks;
    }

    //ISO-8601 format문자열을 기준 시점으로 현재 시간 기준으로 경과 시간을 ms 단위로 리턴
    public static int getDiffSecToNow(string srcIsoString)
    {
        DateTime dateValue;
        DateTime.TryParseExact(
            srcIsoString,
            "yyyy-MM-dd\\THH:mm:ss\\Z",
            System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.AssumeUniversal, // 이게 있어야 ISO-8601 'Z' timezone string을 UTC 시간으로 해석한다
            out dateValue);

        // DateTime.Now is local, the same kind as the value the parse returns, so the difference
        // is real elapsed time. It is positive once the timestamp is in the past.
        DateTime nowTime = System.DateTime.Now;
        TimeSpan diffInSec = nowTime - dateValue;
        // Keeps the millisecond fraction; an int holds at most int.MaxValue ms, about 24.8 days.
        return (int)diffInSec.TotalMilliseconds;
    }  

    public static long getLongDiffSecToNow(string srcIsoString)
    {
        DateTime dateValue;
        // Unlike getDiffSecToNow, a string that fails to parse returns 0 here instead of a gap
        // measured from default(DateTime).
        if (!DateTime.TryParseExact(
            srcIsoString,
            "yyyy-MM-dd\\THH:mm:ss\\Z",
            System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.AssumeUniversal, // 이게 있어야 ISO-8601 'Z' timezone string을 UTC 시간으로 해석한다
            out dateValue))
        {
            return 0L;
        }

        DateTime nowTime  = System.DateTime.Now;
        TimeSpan diffInSec = nowTime  - dateValue;
        // Rebuilds the span from its whole Days, Hours, Minutes and Seconds parts, so the result
        // is whole seconds times 1000 with milliseconds dropped: 1 d 2 h 3 m 4.5 s gives (86400 +
        // 7200 + 180 + 4) × 1000 = 93,784,000. A future timestamp gives a negative value, because
        // every part carries the span's sign.
        return ((
            ((long)diffInSec.Days * 24 * 60 * 60) + 
            ((long)diffInSec.Hours * 60 * 60) + 
            ((long)diffInSec.Minutes * 60) + 
            ((long)diffInSec.Seconds)) * 1000);
    }
    
    public static long getLongDiffSecFromNow(string srcIsoString)
    {
        DateTime dateValue;
        if (!DateTime.TryParseExact(
            srcIsoString,
            "yyyy-MM-dd\\THH:mm:ss\\Z",
            System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.AssumeUniversal, // 이게 있어야 ISO-8601 'Z' timezone string을 UTC 시간으로 해석한다
            out dateValue))
        {
            return 0L;
        }

        DateTime nowTime  = System.DateTime.Now;
        // The subtraction is reversed from getLongDiffSecToNow, so the value is positive while the
        // timestamp is still ahead (a countdown) and negative once it has passed.
        TimeSpan diffInSec = dateValue  - nowTime;
        return ((
            ((long)diffInSec.Days * 24 * 60 * 60) + 
            ((long)diffInSec.Hours * 60 * 60) + 
            ((long)diffInSec.Minutes * 60) + 
            ((long)diffInSec.Seconds)) * 1000);
    }
    
    public static long getDiffSecFromNow(string srcIsoString)
    {
        // Same as getLongDiffSecFromNow, except that a parse failure is not checked. The gap is
        // then taken from default(DateTime) and comes out as a large negative number.
        DateTime dateValue;
        DateTime.TryParseExact(
            srcIsoString,
            "yyyy-MM-dd\\THH:mm:ss\\Z",
            System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.AssumeUniversal, // 이게 있어야 ISO-8601 'Z' timezone string을 UTC 시간으로 해석한다
            out dateValue);

        DateTime nowTime  = System.DateTime.Now;
        TimeSpan diffInSec = dateValue  - nowTime;
        // get diffInTime(milliseconds)
        return ((
            ((long)diffInSec.Days * 24 * 60 * 60) + 
            ((long)diffInSec.Hours * 60 * 60) + 
            ((long)diffInSec.Minutes * 60) + 
            ((long)diffInSec.Seconds)) * 1000);
    }

    public static string getDiffTime(long _diffTime, bool _startsIn = false)
    {
        // Divides as a long before converting, so the sub-second remainder is discarded, and Abs
        // removes the sign so past and future gaps format alike. 1440 × 60 is 86,400 seconds per
        // day.
        float diffTimeToSec = Mathf.Abs(_diffTime / 1000);

        int days = Mathf.FloorToInt(diffTimeToSec/1440/60);
        float subDay = diffTimeToSec - (days*1440*60);

        // Example: 93,784,000 ms gives 93,784 s, so days is 1, subDay is 7,384, hours is 2 and
        // mins is 3.
        int hours = (Mathf.FloorToInt(subDay/60/60))%24;
        int mins = (Mathf.FloorToInt((subDay-(hours*60*60))/60)) % 60;

        string diffTimeAttr = "";
        
        // Labels come from the global-common language table; the day labels and the full-word hour
        // and minute labels are lower-cased.
        if (days > 1)
        {
            diffTimeAttr += days.ToString() + " " + Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Days"]).ToLower() + " ";
        }
        else if (days == 1)
        {
            diffTimeAttr += days.ToString() + " " + Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Day"]).ToLower() + " ";
        }
        
        // _startsIn selects the short labels "hrs", "hr", "Mins" and "Min"; the hour labels keep
        // their original case.
        if (_startsIn)
        {
            if (hours > 1)
            {
                diffTimeAttr += hours.ToString() + " " + Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["hrs"]) + " " ;
            }
            else if (hours == 1)
            {
                diffTimeAttr += hours.ToString() + " " + Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["hr"]) + " ";
            }
            
            // Minutes are appended only when days is 0, so a gap of a day or more shows only days
            // and hours: the example above becomes "1 <day> 2 <hours> " with a trailing space.
            if (days == 0 && hours >= 0 && mins > 1)
            {
                diffTimeAttr += mins.ToString() + " " + Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Mins"]).ToLower();
            }
            else if (days == 0 && hours >= 0 && mins == 1)
            {
                diffTimeAttr += mins.ToString() + " " + Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Min"]).ToLower();
            }
            else if (days == 0 && hours == 0 && mins <= 0)
            {
                // Under a minute, with no days or hours, the whole text is replaced by the
                // tournament table's less-than-a-minute label; 59,000 ms gives mins 0 and lands
                // here. An exact number of hours (hours > 0, mins 0) matches none of these
                // branches and keeps only the hour text.
                diffTimeAttr = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["less-than-a-minute"]);
            }
        }
        else
        {
            if (hours > 1)
            {
                diffTimeAttr += hours.ToString() + " " + Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Hours"]).ToLower() + " ";
            }
            else if (hours == 1)
            {
                diffTimeAttr += hours.ToString() + " " + Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Hour"]).ToLower() + " ";
            }
            if (days == 0 && hours >= 0 && mins > 1)
            {
                diffTimeAttr += mins.ToString() + " " + Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Minutes"]).ToLower();
            }
            else if (days == 0 && hours >= 0 && mins == 1)
            {
                diffTimeAttr += mins.ToString() + " " + Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Minute"]).ToLower();
            }
            else if (days == 0 && hours == 0 && mins <= 0)
            {
                diffTimeAttr = Format.ToString(Global.global.langDesktopWebsiteView2["tournament"]["less-than-a-minute"]);
            }
        }

        return diffTimeAttr;
    }

    //밀리 세컨드 단위의 시간을 받아서 JSONObject 형식의 일, 시간들에 대한 각각의 값을 리턴 (시간표시 위해)
    public static JSONObject getDiffEachTime(long _diffTime)
    {
        float diffTimeToSec = Mathf.Abs(_diffTime / 1000);
        int days = Mathf.FloorToInt(diffTimeToSec / 1440 / 60);
        float subDay = diffTimeToSec - (days * 1440 * 60);

        int hours = (Mathf.FloorToInt(subDay / 60 / 60)) % 24;
        int mins = (Mathf.FloorToInt((subDay - (hours * 60 * 60)) / 60)) % 60;

        // Raises anything under a minute to 1 minute so the display never shows all zeros: 30,000
        // ms, or even 0, gives days 0, hours 0, minutes 1.
        if (days == 0 && hours == 0 && mins < 1)
        {
            mins = 1;
        }

        JSONObject diffEachTime = new JSONObject();
        diffEachTime.AddField("days", days);
        diffEachTime.AddField("hours", hours);
        diffEachTime.AddField("minutes", mins);

        return diffEachTime;
    }

    
    //milli second 단위의 시간을 받아서 JSONObject 형식의 일, 시간들에 대한 각각의 값을 리턴 (시간표시 위해)
    public static JSONObject getDiffEachTimeAndSec(long _diffTime)
    {
        float diffTimeToSec = Mathf.Abs(_diffTime / 1000);
        int days = Mathf.FloorToInt(diffTimeToSec / 1440 / 60);
        float subDay = diffTimeToSec - (days * 1440 * 60);

        int hours = (Mathf.FloorToInt(subDay / 60 / 60)) % 24;
        float subHour = subDay - (hours * 60 * 60);

        int mins  = (Mathf.FloorToInt(subHour / 60)) % 60;

        // Seconds are the remainder left after whole minutes within the last hour: 93,784,000 ms
        // gives days 1, hours 2, minutes 3, sec 4. Unlike getDiffEachTime there is no one-minute
        // floor, so 0 gives all zeros.
        int secs  = Mathf.FloorToInt(subHour - (mins * 60));

        JSONObject diffEachTime = new JSONObject();
        diffEachTime.AddField("days", days);
        diffEachTime.AddField("hours", hours);
        diffEachTime.AddField("minutes", mins);
        diffEachTime.AddField("sec", secs);

        return diffEachTime;
    }

    //milli second 단위의 시간을 받아서 JSONObject 형식의 일, 시간들에 대한 각각의 값을 리턴 (시간표시 위해)
    public static JSONObject getDiffEachMinAndSec(long _diffTime)
    {
        float diffTimeToSec = Mathf.Abs(_diffTime / 1000);

        // Minutes are not wrapped at 60 or split into hours: 3,725,000 ms gives 62 minutes and 5
        // sec.
        int mins  = Mathf.FloorToInt(diffTimeToSec / 60);

        int secs  = Mathf.FloorToInt(diffTimeToSec - (mins * 60));

        JSONObject diffEachTime = new JSONObject();
        diffEachTime.AddField("minutes", mins);
        diffEachTime.AddField("sec", secs);

        return diffEachTime;
    }
    //현재 시간 milli second 단위로 returns
    public static double newDateGetTime()
    {
        // Milliseconds since the Unix epoch in UTC, the same quantity as JavaScript's
        // Date.getTime(). It is returned as a double, so the fractional millisecond is kept.
        TimeSpan span = (DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        return span.TotalMilliseconds;
    }

    public static JSONObject convertSSToMMSS(int secs)
    {
        // Integer division already floors non-negative input: 3,725 s gives hour 1, val 125, min
        // 2, sec 5. The key names hour, min and sec are the ones the two timeToStringWithoutSec
        // methods read.
        int hour = Mathf.FloorToInt(secs/3600);
        int val = secs%3600; 
        int min = Mathf.FloorToInt(val/60);
        int sec = Mathf.CeilToInt((val%60));

        JSONObject diffEachTime = new JSONObject();
        diffEachTime.AddField("hour", hour);
        diffEachTime.AddField("min", min);
        diffEachTime.AddField("sec", sec);

        return diffEachTime;
    }

    // xx hour xx min
    public static string timeToStringWithoutSec(JSONObject obj)
    {
        string timeText = "";
        // Expects the hour/min/sec object from convertSSToMMSS. The hour part appears only when
        // non-zero and is followed by a space.
        if (Format.ToInt(obj["hour"]) > 0) {
            timeText = timeText + Format.ToInt(obj["hour"]) + Format.ToString(Global.global.langGameView["common"]["hour"]) + " ";
        }
        // Any leftover seconds round the minute count up, and the number and label are joined
        // without a space: 1 h 2 m 5 s gives "1<hour> 3<min>". With min 59 and seconds left, this
        // prints 60 minutes.
        if (Format.ToInt(obj["sec"]) == 0) {
            timeText = timeText + Format.ToInt(obj["min"]) + Format.ToString(Global.global.langGameView["common"]["min"]);
            
        } else {
            timeText = timeText + (Format.ToInt(obj["min"]) + 1) + Format.ToString(Global.global.langGameView["common"]["min"]);
        }
        return timeText;
    }
    
    // xx hour xx min
    public static string timeToStringWithoutSecForRailTable(JSONObject obj)
    {
        string timeText = "";
        // With an hour or more, the value rounds up to whole hours unless min and sec are both 0:
        // 1:02:05 shows "2 <hour>", while 2:00:00 shows "2 <hour>" unchanged.
        if (Format.ToInt(obj["hour"]) > 0) {
            if (Format.ToInt(obj["min"]) == 0 && Format.ToInt(obj["sec"]) == 0) {
                timeText = timeText + Format.ToInt(obj["hour"]) + " " + Format.ToString(Global.global.langGameView["common"]["hour"]);
            } else {
                timeText = timeText + (Format.ToInt(obj["hour"]) + 1) + " " + Format.ToString(Global.global.langGameView["common"]["hour"]);    
            }
            
        }
        else if (Format.ToInt(obj["min"]) == 59 && Format.ToInt(obj["sec"]) != 0)
        {
            // Zero hours and 59 minutes plus some seconds would round up to 60 minutes, so it is
            // shown as 1 hour instead.
            timeText = timeText + (Format.ToInt(obj["hour"]) + 1) + " "+ Format.ToString(Global.global.langGameView["common"]["hour"]);
        }
        else if (Format.ToInt(obj["sec"]) == 0) {
            // Below an hour, minutes round up when any seconds remain, with a space before the
            // label: 0:02:05 gives "3 <min>".
            timeText = timeText + Format.ToInt(obj["min"]) + " " + Format.ToString(Global.global.langGameView["common"]["min"]);
            
        } else {
            timeText = timeText + (Format.ToInt(obj["min"]) + 1) + " " + Format.ToString(Global.global.langGameView["common"]["min"]);
        }
        return timeText;
    }
    
    //api 형태에 따라 나누었던 dday time 값을 리턴
    public static JSONObject getPTValue(string val)
    {

        string tmpStr = val;

        // Fills D, H and M fields (and T for seconds in two branches). Regex.Match with plain
        // letters is only a substring test, so branch order decides the result: day-and-time forms
        // are tried first, then PT forms, then single-unit forms. Input that matches no branch
        // returns an empty object, and a non-numeric part makes int.Parse throw FormatException.
        JSONObject rtVal = new JSONObject();

        // A zero duration in any single unit short-circuits to all-zero fields.
        if(tmpStr == "PT0S" || tmpStr == "PT0M" || tmpStr == "PT0H" || tmpStr == "PT0D")
        {
            rtVal.AddField("D",0);
            rtVal.AddField("H",0);
            rtVal.AddField("M",0);
        }
        else if (Regex.Match(tmpStr, "DT").Success && Regex.Match(tmpStr, "H").Success && Regex.Match(tmpStr, "M").Success)
        {
            // Example "P1DT2H30M": Split("P")[1] is "1DT2H30M"; the part before "DT" gives 1, the
            // part before "H" gives 2, and "30M" split at "M" gives 30.
            rtVal.AddField("D", int.Parse(tmpStr.Split("P")[1].Split("DT")[0]));
            rtVal.AddField("H", int.Parse(tmpStr.Split("P")[1].Split("DT")[1].Split("H")[0]));
            rtVal.AddField("M", int.Parse(tmpStr.Split("P")[1].Split("DT")[1].Split("H")[1].Split("M")[0]));
        }
        else if (Regex.Match(tmpStr, "DT").Success && Regex.Match(tmpStr, "H").Success)
        {
            rtVal.AddField("D",int.Parse(tmpStr.Split("P")[1].Split("DT")[0]));
            rtVal.AddField("H",int.Parse(tmpStr.Split("P")[1].Split("DT")[1].Split("H")[0]));
            rtVal.AddField("M",0);
        }
        else if (Regex.Match(tmpStr, "DT").Success && Regex.Match(tmpStr, "M").Success)
        {
            rtVal.AddField("D",int.Parse(tmpStr.Split("P")[1].Split("DT")[0]));
            rtVal.AddField("H",0);
            rtVal.AddField("M",int.Parse(tmpStr.Split("P")[1].Split("DT")[1].Split("M")[0]));
        }
        else if(Regex.Match(tmpStr, "PT").Success && Regex.Match(tmpStr, "H").Success && Regex.Match(tmpStr, "M").Success)
        {
            rtVal.AddField("D",0);
            rtVal.AddField("H",int.Parse(tmpStr.Split("PT")[1].Split("H")[0]));
            rtVal.AddField("M",int.Parse(tmpStr.Split("PT")[1].Split("H")[1].Split("M")[0]));
        }
        else if(Regex.Match(tmpStr, "PT").Success && Regex.Match(tmpStr, "H").Success && !Regex.Match(tmpStr, "M").Success && Regex.Match(tmpStr, "S").Success)
        {
            // Hours plus seconds with no minutes, such as "PT5H30S", gives H 5, M 0 and the
            // seconds under T.
            rtVal.AddField("D",0);
            rtVal.AddField("H",int.Parse(tmpStr.Split("PT")[1].Split("H")[0]));
            rtVal.AddField("M",0);
            rtVal.AddField("T",int.Parse(tmpStr.Split("PT")[1].Split("H")[1].Split("S")[0]));
        }
        else if(Regex.Match(tmpStr, "PT").Success && !Regex.Match(tmpStr, "H").Success && Regex.Match(tmpStr, "M").Success)
        {
            // "PT45M" lands here with M 45. "PT2H" has no M, so it falls through to the
            // single-unit H branch below.
            rtVal.AddField("D",0);
            rtVal.AddField("H",0);
            rtVal.AddField("M",int.Parse(tmpStr.Split("PT")[1].Split("M")[0]));
        }
        else if(Regex.Match(tmpStr, "D").Success)
        {
            // For a days-only value like "P3D", D is removed first. "PT" is removed before "P" so
            // no stray "T" is left, and the remaining "3" becomes D.
            tmpStr = tmpStr.Replace("D", "");
            tmpStr = tmpStr.Replace("PT","");
            tmpStr = tmpStr.Replace("P","");

            rtVal.AddField("D",int.Parse(tmpStr));
            rtVal.AddField("H",0);
            rtVal.AddField("M",0);
        }
        else if(Regex.Match(tmpStr, "H").Success)
        {
            tmpStr = tmpStr.Replace("H", "");
            tmpStr = tmpStr.Replace("PT","");

            // Hours-only values are split into days and hours: "PT49H" gives D 2 (49 / 24 floored)
            // and H 1 (49 mod 24).
            decimal dayData = System.Math.Floor(decimal.Parse(tmpStr)/24); 
                                                
            rtVal.AddField("D",(int)dayData);
            rtVal.AddField("H",(int)(decimal.Parse(tmpStr)%24));
            rtVal.AddField("M",0);
        }
        else if(Regex.Match(tmpStr, "M").Success)
        {
            // Reached only for strings with M and none of the earlier markers; the number left
            // after stripping M and PT is stored under D.
            tmpStr = tmpStr.Replace("M", "");
            tmpStr = tmpStr.Replace("PT","");

            rtVal.AddField("D",int.Parse(tmpStr));
            rtVal.AddField("H",0);
            rtVal.AddField("M",0);
        }
        else if(Regex.Match(tmpStr, "S").Success)
        {
            // A seconds-only value such as "PT30S" sets only T, with no D, H or M fields.
            tmpStr = tmpStr.Replace("S", "");
            tmpStr = tmpStr.Replace("PT","");

            rtVal.AddField("T",int.Parse(tmpStr));
        }

        return rtVal;
    }

    //리턴 받은 PT 값을 가공해서 리턴
    public static string getCountDownByPTValue(JSONObject val)
    {
        string rtVal = string.Empty;;

        // An object without D, such as the seconds-only result of getPTValue, yields an empty
        // string.
        if(val.HasField("D"))
        {
            if(Format.ToInt(val["D"]) > 0)
            {
                string days = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["Days"]); 

                // Any positive day count shows only the days with the Days label, ignoring H and
                // M.
                rtVal = string.Format("{0} {1}",Format.ToString(val["D"]), days);
            }
            else if(Format.ToInt(val["D"]) == 0)
            {
                string hrs = Format.ToString(Global.global.langDesktopWebsiteView2["global-common"]["hrs"]); 

                // Zero days shows zero-padded hours and minutes plus the hrs label: H 3 and M 5
                // give "03:05 <hrs>". H and M must be present here.
                rtVal = string.Format("{0}:{1} {2}",Format.ToString(val["H"]).PadLeft(2, '0'),Format.ToString(val["M"]).PadLeft(2, '0'), hrs);
            }
        }

        return rtVal;
    }

    public static string getUTCDateISO8601String()
    {
        DateTime thatDay = DateTime.UtcNow;
        // Uses UtcNow and the same pattern the parsers accept, so the literal Z matches real UTC
        // and the string round-trips through them.
        return thatDay.ToString("yyyy-MM-dd\\THH:mm:ss\\Z");
    }
    
}
