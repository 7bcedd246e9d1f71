/*
 * Builds a throwaway competition file with four pilots and one or more tasks on a fixed course,
 * writes generated IGC tracklogs for chosen pilots, and drives the scoring formula as the host
 * would. CheckAll feeds each pilot with a log file through CheckTracklog, and Score then runs
 * ScoreTask on the task XML and fails the test if it returns false. Dialogs lets a test run a call
 * that opens modal forms and answers them from a WinForms timer, in a given order. Parallel tests
 * are turned off for the assembly, and Application.OpenForms is shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using WelviTro.FsFsdb;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelviTro.FsSf_TBS.Tests
{
	/// <summary>A competition file in a temporary folder, its tasks on the course below, and generated tracklogs.</summary>
	class Comp
	{
		/// <summary>
		/// L sits at LAUNCH and START in Course, N at NORTH, E at EAST and G at GOAL. At 46° north,
		/// 0.1° of latitude is about 11.1 km and 0.15° of longitude about 11.6 km.
		/// </summary>
		public static readonly (double lat, double lon) L = (46.0, 8.0), N = (46.1, 8.0), E = (46.1, 8.15), G = (46.0, 8.15);
		/// <summary>The course's turnpoints as points of a flight, with the altitude there.</summary>
		public static readonly (double, double, int) North = (N.lat, N.lon, 1900), East = (E.lat, E.lon, 1500), Goal = (G.lat, G.lon, 500);
		/// <summary>
		/// "@" is replaced by each task's date prefix and "SPRINT" by the constructor's sprint
		/// argument, so a test can add an attribute to NORTH or leave nothing there.
		/// </summary>
		const string Course = "<FsTurnpoint id='LAUNCH' lat='46.0' lon='8.0' radius='400' altitude='1500' open='@11:00:00+02:00' close='@13:00:00+02:00'/>"
			+ "<FsTurnpoint id='START' lat='46.0' lon='8.0' radius='3000' altitude='1500' open='@12:00:00+02:00' close='@14:00:00+02:00'/>"
			+ "<FsTurnpoint id='NORTH' lat='46.1' lon='8.0' radius='1000' altitude='600' open='@12:00:00+02:00' close='@18:00:00+02:00' SPRINT/>"
			+ "<FsTurnpoint id='EAST' lat='46.1' lon='8.15' radius='1000' altitude='600' open='@12:00:00+02:00' close='@18:00:00+02:00'/>"
			+ "<FsTurnpoint id='GOAL' lat='46.0' lon='8.15' radius='400' altitude='400' open='@12:00:00+02:00' close='@18:00:00+02:00'/>";
		/// <summary>
		/// Each Comp gets its own folder named with a new GUID, and nothing here deletes it.
		/// </summary>
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "tbs" + Guid.NewGuid().ToString("N"));
		public readonly Fsdb Fsdb;

		/// <summary>Four pilots (SUI, ITA, SUI, FRA; club A, B, B, A) in every task; tasks on 1, 2 ... July.</summary>
		public Comp(int tasks = 1, string formula = "", string state = "REGULAR", string course = Course, string sprint = "")
		{
			Directory.CreateDirectory(Dir);
			// The formula text is pasted in as raw attributes, both on the competition and on
			// every task.
			string f = "<FsScoreFormula id='TBS' " + formula + "/>";
			// The day is appended to "2026-07-0", so tasks must be 1 to 9 for a valid date.
			var sb = new StringBuilder("<Fs><FsCompetition id='1' name='T' from='2026-07-01' to='2026-07-0" + tasks + "'>" + f + "<FsParticipants>");
			string[] nat = { "SUI", "ITA", "SUI", "FRA" }, club = { "A", "B", "B", "A" };
			for (int i = 1; i <= 4; i++)
				sb.Append("<FsParticipant id='" + i + "' name='P" + i + "' nat_code_3166_a3='" + nat[i - 1]
					+ "'><FsCustomAttributes><FsCustomAttribute name='club' value='" + club[i - 1] + "'/></FsCustomAttributes></FsParticipant>");
			sb.Append("</FsParticipants><FsTasks>");
			for (int t = 1; t <= tasks; t++)
			{
				Directory.CreateDirectory(Path.Combine(Dir, "t" + t));
				string d = "2026-07-0" + t + "T";
				// ss='2' makes START the start of speed, and es is the turnpoint count, so speed
				// ends at the course's last point. For the default course that is 5, GOAL.
				sb.Append("<FsTask id='" + t + "' tracklog_folder='t" + t + "'>" + f + "<FsTaskDefinition ss='2' es='" + TurnpointCount(course) + "' qnh_setting='1013.25' type='ELAPSED_TIME'>"
					+ course.Replace("@", d).Replace("SPRINT", sprint) + "<FsStartGate open='" + d + "12:00:00+02:00'/></FsTaskDefinition>"
					+ "<FsTaskState task_state='" + state + "' stop_time='" + d + "13:30:00+02:00'/><FsParticipants>"
					+ "<FsParticipant id='1'/><FsParticipant id='2'/><FsParticipant id='3'/><FsParticipant id='4'/></FsParticipants><FsTaskScoreParams/></FsTask>");
			}
			File.WriteAllText(Path.Combine(Dir, "c.fsdb"), sb.Append("</FsTasks></FsCompetition></Fs>").ToString());
			Fsdb = new Fsdb(Path.Combine(Dir, "c.fsdb"));
		}
		static int TurnpointCount(string course)
		{
			// Counts occurrences of "<FsTurnpoint", for example 5 for Course.
			return System.Text.RegularExpressions.Regex.Matches(course, "<FsTurnpoint").Count;
		}

		public XmlElement Task(int t = 1) { return Fsdb.XE_FsTask(t); }
		/// <summary>
		/// A new Sf is built on each call from that task's own FsScoreFormula element.
		/// </summary>
		public Sf Sf(int t = 1) { return new Sf(false, false, false, (XmlElement)Task(t).SelectSingleNode("FsScoreFormula")); }
		public XmlElement Pilot(int id, int t = 1) { return Fsdb.XE_FsParticipant(t, id, false); }
		/// <summary>
		/// Gives null when path selects nothing, and an empty string when the element lacks the
		/// attribute.
		/// </summary>
		public string Att(int id, string path, string att, int t = 1) { return ((XmlElement)Pilot(id, t).SelectSingleNode(path))?.GetAttribute(att); }

		/// <summary>Writes a log of the pilot for the task: climbs near launch until after the start opens, then flies the points at kmh.</summary>
		public void Fly(int id, double kmh, params (double lat, double lon, int alt)[] points)
		{
			Fly(1, id, kmh, points);
		}
		public void Fly(int t, int id, double kmh, params (double lat, double lon, int alt)[] points)
		{
			// The log goes to t<task>/<id>.igc and starts at 09:30, read as UTC in IGC (11:30 at
			// +02:00). The climb legs take about 39 minutes, so the pilot leaves around 12:09
			// local, after the 12:00 start gate.
			File.WriteAllText(Path.Combine(Dir, "t" + t, id + ".igc"), Igc(new DateTime(2026, 7, t, 9, 30, 0), kmh, points, Stay));
		}
		/// <summary>Minutes the next logs stay at their last point.</summary>
		public int Stay = 2;
		/// <summary>Checks every pilot who has a log, as the host does.</summary>
		public void CheckAll(int t = 1)
		{
			XmlElement task = Task(t);
			var td = new FsTaskDefinition((XmlElement)task.SelectSingleNode("FsTaskDefinition"), (XmlElement)task.SelectSingleNode("FsScoreFormula"), false);
			var ts = new FsTaskState((XmlElement)task.SelectSingleNode("FsTaskState"));
			Sf sf = Sf(t);
			for (int id = 1; id <= 4; id++)
				if (WelviTro.FsUtil.Util.FindTracklogFilePath(Fsdb.GetTaskPath(t), id) != null)
					sf.CheckTracklog(t, Fsdb, td, ts, id, "");
		}
		public bool Score(int t = 1)
		{
			bool ok = Sf(t).ScoreTask(Fsdb, Task(t), out string msg);
			Assert.True(ok, msg);
			return ok;
		}

		/// <summary>IGC text: B records every 30 s along the legs, ending with a few minutes on the ground at the last point.</summary>
		public static string Igc(DateTime start, double kmh, (double lat, double lon, int alt)[] points, int stay = 2)
		{
			// The fixed opening legs climb from launch to 2500 m, and the speed on each entry is
			// the speed used to reach that point.
			var legs = new List<(double lat, double lon, int alt, double kmh)> { (L.lat, L.lon, 1500, 0), (46.01, 8.0, 2000, 20), (46.012, 8.015, 2400, 4), (46.015, 8.0, 2500, 4) };
			legs.AddRange(points.Select(p => (p.lat, p.lon, p.alt, kmh)));
			var last = legs.Last();
			// The final leg moves 0.0003° east (about 23 m) at a speed that takes Stay minutes.
			// With stay 2 that is 0.69 km/h, or 120 s.
			legs.Add((last.lat, last.lon + 0.0003, last.alt, 0.023 * 60 / stay));
			var sb = new StringBuilder("AXXX stand-in\r\nHFDTE" + start.ToString("ddMMyy") + "\r\n");
			DateTime t = start;
			// B record: UTC time, then degrees and thousandths of minutes. For example 46.015
			// gives 46 and 900, so "4600900N". Pressure altitude is alt, and GNSS altitude is alt
			// + 20.
			Action<double, double, double> b = (la, lo, alt) => sb.AppendFormat(CultureInfo.InvariantCulture,
				"B{0:HHmmss}{1:00}{2:00000}N{3:000}{4:00000}EA{5:00000}{6:00000}\r\n", t, (int)la, (la - (int)la) * 60000, (int)lo, (lo - (int)lo) * 60000, alt, alt + 20);
			b(legs[0].lat, legs[0].lon, legs[0].alt);
			for (int i = 1; i < legs.Count; i++)
			{
				var a = legs[i - 1];
				var z = legs[i];
				// Metres divided by metres per second. The first entry's zero speed is never a
				// divisor because the loop starts at 1.
				double secs = Dist(a.lat, a.lon, z.lat, z.lon) / (z.kmh / 3.6);
				// At least one fix per leg, and one per 30 s or more. A 200 s leg gives n = 6,
				// with a fix about every 33 s, the last exactly at the leg's end.
				int n = Math.Max(1, (int)(secs / 30));
				DateTime t0 = t;
				for (int k = 1; k <= n; k++)
				{
					double f = (double)k / n;
					t = t0.AddSeconds(secs * f);
					b(a.lat + (z.lat - a.lat) * f, a.lon + (z.lon - a.lon) * f, a.alt + (z.alt - a.alt) * f);
				}
			}
			return sb.ToString();
		}
		static double Dist(double la1, double lo1, double la2, double lo2)
		{
			return WelviTro.FsGeo.GeoUtil.Distance(new WelviTro.FsGeo.Geopoint(la1, lo1), new WelviTro.FsGeo.Geopoint(la2, lo2));
		}
	}

	/// <summary>Answers the modal dialogs a call opens, in order, from a timer; a step left waiting fails the test instead of hanging it.</summary>
	static class Dialogs
	{
		public static void Answer(Action call, params (Func<Form, bool> match, Action<Form> act)[] steps)
		{
			var queue = new Queue<(Func<Form, bool> match, Action<Form> act)>(steps);
			// A Forms timer ticks only while the UI thread pumps messages, which a modal
			// ShowDialog loop inside call does.
			var timer = new Timer { Interval = 100 };
			DateTime deadline = DateTime.Now.AddSeconds(20);
			timer.Tick += (s, e) =>
			{
				// Only the newest visible form matching the head of the queue is acted on, so
				// steps must follow the order the forms appear. The Count check keeps Peek off an
				// empty queue.
				Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && queue.Count > 0 && queue.Peek().match(x));
				if (f != null)
					queue.Dequeue().act(f);
				else if (DateTime.Now > deadline)
					foreach (Form x in Application.OpenForms.Cast<Form>().Where(x => x.Modal).ToList())
						x.Close();
				if (queue.Count == 0)
					timer.Stop();
			};
			timer.Start();
			call();
			// Also stops the timer when call returns before every step ran.
			timer.Stop();
			Assert.Empty(queue);
		}
		public static Func<Form, bool> Named(string name) { return f => f.Name == name; }
		public static Func<Form, bool> MessageBox = f => f.GetType().Name == "MessageBoxForm";
		/// <summary>
		/// Reads the private field msgbox_text by reflection. MessageBox matches only by the type
		/// name MessageBoxForm.
		/// </summary>
		public static string Text(Form box) { return (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box); }
		/// <summary>
		/// Searches child controls at any depth, and throws if no control has that name.
		/// </summary>
		public static T Get<T>(Form f, string name) where T : Control { return (T)f.Controls.Find(name, true)[0]; }
		public static void Ok(Form f) { Get<Button>(f, "ctr_ok").PerformClick(); }
	}
}
