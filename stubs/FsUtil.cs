// Stand-in for the host program's library WelviTro.FsUtil: the helpers the plug-in calls.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace WelviTro.FsUtil
{
	public static class Util
	{
		static readonly CultureInfo IC = CultureInfo.InvariantCulture;

		public static bool ParseInt(string s, out int v)
		{
			return int.TryParse(s, NumberStyles.Integer, IC, out v);
		}
		public static bool ParseShort(string s, out short v)
		{
			return short.TryParse(s, NumberStyles.Integer, IC, out v);
		}
		public static bool ParseDouble(string s, out double v)
		{
			return double.TryParse(s, NumberStyles.Float, IC, out v);
		}
		public static bool ParseBool(string s, out bool v)
		{
			v = s == "1" || "true".Equals(s, StringComparison.OrdinalIgnoreCase);
			return v || s == "0" || "false".Equals(s, StringComparison.OrdinalIgnoreCase);
		}
		public static TimeSpan RoundSeconds(TimeSpan t, int decimals)
		{
			return TimeSpan.FromTicks((long)Math.Round(Math.Round(t.TotalSeconds, decimals, MidpointRounding.AwayFromZero) * TimeSpan.TicksPerSecond));
		}
		/// <summary>The tracklog of a pilot: a file in the folder named "id.*" or "id_*".</summary>
		public static string FindTracklogFilePath(string folder, int participantId)
		{
			if (folder == null || !Directory.Exists(folder))
				return null;
			foreach (string f in Directory.GetFiles(folder))
			{
				string n = Path.GetFileName(f);
				if (n.StartsWith(participantId + ".") || n.StartsWith(participantId + "_"))
					return f;
			}
			return null;
		}
		/// <summary>An element named after the object's class, one attribute per public readable property of simple type.</summary>
		public static string XmlElement(object o)
		{
			StringBuilder sb = new StringBuilder("<" + o.GetType().Name);
			foreach (PropertyInfo p in o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!p.CanRead || p.GetIndexParameters().Length > 0 || p.GetGetMethod() == null)
					continue;
				Type t = p.PropertyType;
				if (!(t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(TimeSpan) || t == typeof(Time)))
					continue;
				object v = p.GetValue(o, null);
				if (v == null)
					continue;
				string s = v is IFormattable ? ((IFormattable)v).ToString(null, IC) : v.ToString();
				sb.Append(" " + p.Name.ToLowerInvariant() + "=\"" + System.Security.SecurityElement.Escape(s) + "\"");
			}
			return sb.Append("/>").ToString();
		}
		/// <summary>An XPath string literal for any text, quotes included.</summary>
		public static string GetXPathString(string s)
		{
			if (!s.Contains("'"))
				return "'" + s + "'";
			if (!s.Contains("\""))
				return "\"" + s + "\"";
			return "concat('" + s.Replace("'", "', \"'\", '") + "')";
		}
		public static string GetResultPattern(int decimals)
		{
			return decimals > 0 ? "#0." + new string('0', decimals) : "#0";
		}
	}

	/// <summary>A moment in local time with its UTC offset.</summary>
	public class Time
	{
		public Time(DateTime local_time, TimeSpan utc_offset)
		{
			Local_time = DateTime.SpecifyKind(local_time, DateTimeKind.Unspecified);
			Utc_offset = utc_offset;
		}
		public DateTime Local_time { get; }
		public TimeSpan Utc_offset { get; }
		public DateTime Utc_time { get { return Local_time - Utc_offset; } }
		/// <summary>Seconds of the local time, for comparing times of one offset.</summary>
		public long Seconds { get { return Local_time.Ticks / TimeSpan.TicksPerSecond; } }
		public long UtcTotalSeconds { get { return (long)(Utc_time - new DateTime(1970, 1, 1)).TotalSeconds; } }

		/// <summary>Parses yyyy-MM-ddTHH:mm:ss+hh:mm; empty text gives null, and true only when empty_is_ok.</summary>
		public static bool ParseTime(string s, bool empty_is_ok, out Time t)
		{
			t = null;
			if (string.IsNullOrEmpty(s))
				return empty_is_ok;
			DateTimeOffset d;
			if (!DateTimeOffset.TryParseExact(s, "yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
				return false;
			t = new Time(d.DateTime, d.Offset);
			return true;
		}
		public static string TimeFormatedWithUtcOffset(DateTime local)
		{
			return new Time(local, TimeZoneInfo.Local.GetUtcOffset(local)).ToString();
		}
		public override string ToString()
		{
			return new DateTimeOffset(Local_time, Utc_offset).ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
		}
	}
}
