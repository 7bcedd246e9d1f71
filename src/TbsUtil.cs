/*
 * Formats time spans as h:mm:ss or m:ss text.
 */
using System;
namespace WelviTro.FsSf_TBS
{
    class TbsUtil
    {
        /// <summary>
        /// Returns empty for zero. The sign is dropped from every part, so callers pass it as
        /// prefix. Minutes get two digits only when hours exist: 1h 5m 3s gives "1:05:03" and 4m 7s
        /// gives "4:07".
        /// </summary>
        public static string FormatTimeDiff(TimeSpan diff, string prefix = "")
        {
            if (diff == TimeSpan.Zero)
            {
                return "";
            }

            string result = prefix;
            string formater = "D1";

            int h = Math.Abs(diff.Days * 24 + diff.Hours);

            if (h > 0)
            {
                result = result + (h).ToString() + ":";
                formater = "D2";
            }
            result = result
                + Math.Abs(diff.Minutes).ToString(formater) + ":" + Math.Abs(diff.Seconds).ToString("D2");
            return result;
        }

        /// <summary>
        /// Parses with TimeSpan.Parse and adds "-" for negative values, so "-00:04:07" gives
        /// "-4:07".
        /// </summary>
        public static string FormatTime(string timeString)
        {
            System.TimeSpan diff = TimeSpan.Parse(timeString);
            string prefix = diff < TimeSpan.Zero ? "-" : "";
            return TbsUtil.FormatTimeDiff(diff, prefix);
        }
        public TbsUtil()
        {
        }
    }

}
