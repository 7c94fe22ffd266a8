/*
 * Static helpers that turn numbers, durations, colors and dates into display text, plus a few
 * other utilities: an uppercase hex MD5 digest, a referrer query parser, a word trimmer that fits
 * text to a label, a platform name and a scene path for a GameObject. Most are pure functions of
 * their arguments. CookNumString also reads localized unit words, and CutStringForLabel changes
 * the label it measures and then restores it before returning. GetProperNumeralString,
 * GetNumericVerb and GetNumericSentense choose among three word forms, and for non-negative
 * numbers all three make the same choice.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace GameCore.Tools
{
    public class StringTools
    {
        /// <summary>
        /// Picks one of three word forms from the last two digits of the count; from 20 upward only
        /// the last digit counts. So 0, 5–9 and the whole 11–19 range take item_5_20, 1 takes
        /// item_1, and 2–4 take item_2_4. Example: 21 → 21 → 1 → item_1; 112 → 12 → item_5_20; 103
        /// → 3 → item_2_4.
        /// </summary>
        public static string GetProperNumeralString(int count, string item_1, string item_2_4, string item_5_20)
        {
            var m = count % 100;
            if(m >= 20) {m = m % 10;}

            if(m == 0 || m > 4)  {return item_5_20;}
            if(m == 1) {return item_1;}

            return item_2_4;
        }

        /// <summary>
        /// Builds a six-hex-digit string in red, green, blue order and ignores alpha, optionally
        /// wrapped in square brackets. Example: (1, 0.5, 0) gives FF7F00, or [FF7F00] with tags.
        /// </summary>
        public static string GetColorHash(Color c, bool isNeedTags)
        {
            string s = string.Empty;
            if(isNeedTags) {s += "[";}

            s += GetValueHash(c.r);
            s += GetValueHash(c.g);
            s += GetValueHash(c.b);

            if(isNeedTags) {s += "]";}
            return s;
        }
        private static string GetValueHash(float val)
        {
            // Scales a 0–1 channel to 0–255 and truncates, so 0.5 becomes 127 (7F), not 128; the
            // hex is uppercase.
            string s = ((int)(val * 255)).ToString("X");
            // Pads single-digit values 0–15 so each channel stays two characters wide and the
            // three channels line up, e.g. 10 → 0A.
            if(s.Length < 2)
            {
                s = "0" + s;
            }
            return s;
        }

        public static string CalculateMD5Hash(string input)
        {
            // step 1, calculate MD5 hash from input
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Each of the 16 digest bytes becomes two uppercase hex digits, giving a 32-character
            // string.
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Values of a minute or more show hours (only when non-zero) and minutes, and the leftover
        /// seconds are dropped; below a minute only seconds are shown. Example: 3725 → 62 minutes →
        /// 1 hour and 2 minutes, and the remaining 5 seconds are not shown; 59 → 59 with the
        /// seconds suffix.
        /// </summary>
        public static string SecondsToCooldown(int value)
        {
            // Zero and negative values both give the zero-seconds text.
            if(value <= 0)
            {
                return "0сек";
            }

            int minutes = value / 60;
            int hours = minutes / 60;
            minutes -= hours * 60;

            if(hours > 0 || minutes > 0)
            {
                return (hours <= 0 ? string.Empty : string.Format("{0}ч ", hours))
                                + string.Format("{0}м", minutes);
            }
            else
            {
                return string.Format("{0}сек", value);
            }
        }

        /// <summary>
        /// Clock-style HH:MM:SS where hours do not wrap at 24, so 3725 gives 01:02:05 and 90000
        /// gives 25:00:00.
        /// </summary>
        public static string SecondsToCooldownExpanded(int value)
        {
            // Zero or negative input yields a single space, not an empty string.
            if(value <= 0)
            {
                return " ";
            }

            int minutes = value / 60;
            int hours = minutes / 60;
            int seconds = value % 60;
            minutes -= hours * 60;

            return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }

        public static string SecondsToLongCooldown(int value)
        {
            return SecondsToLongCooldown((double)value);
        }

        /// <summary>
        /// Shows a single unit. From one day up it shows whole days, truncated; otherwise it shows
        /// total hours rounded up; below one hour it shows total minutes rounded up. Example:
        /// 129600 s (1.5 days) → 1 day; 5400 s → TotalHours 1.5 → 2 hours; 90 s → 2 minutes; 0 → 0
        /// minutes.
        /// </summary>
        public static string SecondsToLongCooldown(double value)
        {
            System.TimeSpan ts = System.TimeSpan.FromSeconds(value);

            int days    = ts.Days;
            int hours   = ts.Hours;
            int minutes = ts.Minutes;

            // The rounded-up totals are used only when days is 0, so 23.5 hours shows as 24 hours
            // rather than 1 day.
            int hoursCeil = Mathf.CeilToInt((float)ts.TotalHours);
            int minutesCeil = Mathf.CeilToInt((float)ts.TotalMinutes);

            if(days >= 1)
            {
                return string.Format("{0}{1}", days, "д");
            }
            else if(hours >= 1)
            {
                return string.Format("{0}{1}", hoursCeil, "ч");
            }
            else
            {
                return string.Format("{0}{1}", minutesCeil, "м");
            }
        }

        /// <summary>
        /// Below 10 000 the value is printed as is. Below ten million it is divided into thousands,
        /// above that into millions, and printed with format #.00 (culture-dependent separator)
        /// plus a localized unit word. Example: 12345 → 12.35 thousand; 12 345 678 → 12.35 million.
        /// </summary>
        public static string CookNumString(int value)
        {
            if(value < 10000)
            {
                return value.ToString();
            }
            else if(value < 10 * 1000 * 1000)
            {
                return string.Format("{0:#.00} {1}", value / 1000.0, Localization.Get("numeral_thousand"));
            }
            else if(value < 10L * 1000L * 1000L * 1000L)
            {
                return string.Format("{0:#.00} {1}", value / 1000000.0, Localization.Get("numeral_million"));
            }
            else
            {
                return string.Format("{0:#.00} {1}", value / 1000000000.0, Localization.Get("numeral_billion"));
            }
        }

        /// <summary>
        /// Below a million the value is divided by 1000 with integer division, so 15999 → 15 with
        /// the thousands suffix. From a million up it is first truncated to thousands and then
        /// shown with one decimal, so 2 345 678 → 2345 → 2.345 → 2.3 with the millions suffix.
        /// </summary>
        public static string CookNumStringShort(int value)
        {
            if(value < 10000)
            {
                return value.ToString();
            }
            else if(value < 1000000)
            {
                return string.Format("{0}{1}", value / 1000, "К");
            }
            else
            {
                value /= 1000;
                return string.Format("{0:#.0}{1}", (value/1000.0), "М");
            }
        }

        /// <summary>
        /// Turns every [br] marker into a newline; value must not be null, since Replace is called
        /// on it.
        /// </summary>
        public static string ReplaceBR(string value)
        {
            return value.Replace("[br]", "\n");
        }

        /// <summary>
        /// Only the iPhone player reports iOS; every other runtime, including the editor and
        /// desktop builds, reports Android.
        /// </summary>
        public static string GetPlatformName()
        {
            if(Application.platform == RuntimePlatform.Android)
            {
                return "Android";
            }
            else if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return "iOS";
            }

            return "Android";
        }

        /// <summary>
        /// Returns str shortened word by word, with ... appended, until it fits the label's current
        /// width, and leaves the label showing its old text and size. Nothing is cut when the label
        /// already resizes with its text or has zero width.
        /// </summary>
        public static string CutStringForLabel(UILabel label, string str)
        {
            var oldOverflow = label.overflowMethod;
            //если строка перенесена по ресайзу - вырезаем часть
            if(oldOverflow != UILabel.Overflow.ResizeFreely &&
               oldOverflow != UILabel.Overflow.ResizeHeight &&
               label.width > 0)
            {
                string oldText = label.text;
                int w = label.width;
                int h = label.height;
                // ResizeFreely lets the label's width follow the text, and the loop uses that
                // width as its measurement.
                label.overflowMethod = UILabel.Overflow.ResizeFreely;

                label.text = str;

                while (label.width > w && str.Length > 0)
                {
                    if (str.Contains(" "))
                    {
                        // Drops everything from the last space on. After the first pass the
                        // dropped tail includes the previous ..., so each pass removes one more
                        // word: 'aa bb cc' → 'aa bb...' → 'aa...'. If no spaces are left, the loop
                        // stops even when the text is still too wide.
                        str = str.Substring(0, str.LastIndexOf(' ')) + "...";
                        label.text = str;
                    }
                    else {break;}
                }

                label.overflowMethod = oldOverflow;
                label.width = w;
                label.height = h;
                label.text = oldText;
            }
            return str;
        }

        /// <summary>
        /// Splits a referrer query on &amp; and maps known parameters to short keys: a piece
        /// starting with ?google_id goes to google_id, and pieces containing utm_source=,
        /// utm_medium=, utm_content=, utm_term= or utm_campaign= go to source, medium, content,
        /// term or campaign. Values are kept as-is, without URL decoding, and unknown pieces are
        /// ignored.
        /// </summary>
        public static Dictionary<string, string> ParseReferrerString(string url)
        {
            string str = url;
            string[] split = str.Split(new char[] { '&' });
            // If a key is found in two pieces, Dictionary.Add throws ArgumentException.
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            for(int i=0; i<split.Length; i++)
            {
                if(split[i].StartsWith("?google_id"))
                {
                    // The piece is kept only when splitting on = gives exactly two parts, so
                    // google_id=a=b is skipped.
                    string[] s = split[i].Split("="[0]);
                    if(s.Length == 2) dictionary.Add("google_id", s[1]);
                }
                else
                    if(split[i].Contains("utm_source="))
                    {
                        // Splitting on the whole key leaves any text before it in s[0] and the
                        // value in s[1], e.g. utm_source=abc → '', 'abc'. Each piece feeds at most
                        // one key, tested in this order.
                        string[] s = split[i].Split(new string[] { "utm_source=" }, System.StringSplitOptions.None);
                        if(s.Length == 2) dictionary.Add("source", s[1]);
                    }
                    else
                        if(split[i].Contains("utm_medium="))
                        {
                            string[] s = split[i].Split(new string[] { "utm_medium=" }, System.StringSplitOptions.None);
                            if(s.Length == 2) dictionary.Add("medium", s[1]);
                        }
                        else
                            if(split[i].Contains("utm_content="))
                            {
                                string[] s = split[i].Split(new string[] { "utm_content=" }, System.StringSplitOptions.None);
                                if(s.Length == 2) dictionary.Add("content", s[1]);
                            }
                            else
                                if(split[i].Contains("utm_term="))
                                {
                                    string[] s = split[i].Split(new string[] { "utm_term=" }, System.StringSplitOptions.None);
                                    if(s.Length == 2) dictionary.Add("term", s[1]);
                                }
                                else
                                    if(split[i].Contains("utm_campaign="))
                                    {
                                        string[] s = split[i].Split(new string[] { "utm_campaign=" }, System.StringSplitOptions.None);
                                        if(s.Length == 2) dictionary.Add("campaign", s[1]);
                                    }
            }
            return dictionary;
        }
        /// <summary>
        /// Formats as year-month-day hour:minute:second in 24-hour time, padding every part except
        /// the year to two digits.
        /// </summary>
        public static string CookDateTimeString(System.DateTime dt)
        {
            string date = dt.Year.ToString() + "-" + dt.Month.ToString().PadLeft(2, '0') + "-" +
                dt.Day.ToString().PadLeft(2, '0') + " " + dt.Hour.ToString().PadLeft(2, '0') + ":" +
                    dt.Minute.ToString().PadLeft(2, '0') + ":" + dt.Second.ToString().PadLeft(2, '0');
            return date;
        }

        //verd =  же, ше, ок
        public static string GetNumericVerb(int value, string[] verb)
        {
            // With fewer than three forms the method returns an empty string rather than indexing
            // past the array.
            if(verb.Length < 3)
            {
                return string.Empty;
            }

            // The last two digits decide, and from 20 upward only the last one, as in
            // GetProperNumeralString.
            value %= 100;
            if(value >= 20) {value %= 10;}

            // Example: 21 → 1 → verb[0]; 14 stays 14 → verb[2]; 0 → verb[2].
            if(value == 1)
            {
                return verb[0];
            }
            else if(value >= 2 && value <= 4)
            {
                return verb[1];
            }
            else
            {
                return verb[2];
            }
        }

        /// <summary>
        /// Adds one leading zero below 10, e.g. 7 → 07; 10 and above are unchanged.
        /// </summary>
        public static string TwoCharInt(int val)
        {
            if(val < 10)
            {
                return "0" + val.ToString();
            }
            else
            {
                return val.ToString();
            }
        }

        public static string GetNumericSentense(int num, string str_1, string str_2, string str_5)
        {
            // Last two digits 11–19 always take the plural form; otherwise the last digit decides.
            if(num % 100 > 10 && num % 100 < 20)
            {
                return str_5;
            }
            // Example: 111 → 11 → str_5; 22 → 2 → str_2; 10 → 0 → str_5.
            int n = num % 10;

            if(n == 1)
                return str_1;
            if(n == 2 || n == 3 || n == 4)
                return str_2;

            return str_5;
        }

        /// <summary>
        /// Builds a slash-separated path from the scene root down to go by recursing through its
        /// parents, e.g. Root/Panel/Button.
        /// </summary>
        public static string GetObjectHierarhy(GameObject go)
        {
            if(go.transform.parent != null)
            {
                return string.Format("{0}/{1}", GetObjectHierarhy(go.transform.parent.gameObject), go.name);
            }
            else
            {
                return go.name;
            }
        }
    }
}
