// Stand-in for the host program's library WelviTro.FsFsdb: the competition file (fsdb) and its task parts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using WelviTro.FsGeo;
using WelviTro.FsUtil;

namespace WelviTro.FsFsdb
{
	public class Fsdb
	{
		static readonly CultureInfo IC = CultureInfo.InvariantCulture;
		readonly string _path;

		public Fsdb(string path)
		{
			_path = Path.GetFullPath(path);
			Xdoc = new XmlDocument();
			Xdoc.Load(_path);
			Xdoc_saved = true;
		}
		public XmlDocument Xdoc { get; }
		public bool Xdoc_saved { get; set; }

		public void Save()
		{
			Xdoc.Save(_path);
			Xdoc_saved = true;
		}
		public XmlElement XE_FsCompetition()
		{
			return (XmlElement)Xdoc.SelectSingleNode("Fs/FsCompetition");
		}
		public XmlElement XE_FsTask(int task_id)
		{
			return (XmlElement)Xdoc.SelectSingleNode("Fs/FsCompetition/FsTasks/FsTask[@id='" + task_id + "']");
		}
		/// <summary>The folder of the task's tracklogs, relative to the fsdb file.</summary>
		public string GetTaskPath(int task_id)
		{
			return Path.Combine(Path.GetDirectoryName(_path), XE_FsTask(task_id).GetAttribute("tracklog_folder"));
		}
		/// <summary>The task's FsParticipant of that id; made when missing and create is set.</summary>
		public XmlElement XE_FsParticipant(int task_id, int participant_id, bool create)
		{
			XmlElement xe_t = XE_FsTask(task_id);
			XmlElement xe_p = (XmlElement)xe_t.SelectSingleNode("FsParticipants/FsParticipant[@id='" + participant_id + "']");
			if (xe_p == null && create)
			{
				XmlElement xe_ps = (XmlElement)xe_t.SelectSingleNode("FsParticipants") ?? (XmlElement)xe_t.AppendChild(Xdoc.CreateElement("FsParticipants"));
				xe_p = (XmlElement)xe_ps.AppendChild(Xdoc.CreateElement("FsParticipant"));
				xe_p.SetAttribute("id", participant_id.ToString());
			}
			return xe_p;
		}

		static string Km(double metres)
		{
			return (metres / 1000.0).ToString("0.000", IC);
		}

		/// <summary>Writes the checked flight of one pilot, distances in km.</summary>
		public XmlElement Task_Participant_FlightData_Set_DF2(int task_id, int participant_id, double distance, double bonus_distance,
			double flown_ss_distance, Time started_ss, Time finished_ss, short finished_ss_altitude, Time finished_task,
			string tracklog_filename, int iv0, string note, short max_altitude, short last_counting_altitude,
			short bonus_last_counting_altitude, double last_tracklog_point_distance, double bonus_last_tracklog_point_distance,
			Time last_tracklog_point_time, short last_tracklog_point_alt, bool landed_before_deadline, bool reached_goal)
		{
			XmlElement xe_p = XE_FsParticipant(task_id, participant_id, true);
			XmlElement fd = (XmlElement)xe_p.SelectSingleNode("FsFlightData") ?? (XmlElement)xe_p.AppendChild(Xdoc.CreateElement("FsFlightData"));
			var values = new Dictionary<string, object>
			{
				{ "distance", Km(distance) }, { "bonus_distance", Km(bonus_distance) }, { "flown_ss_distance", Km(flown_ss_distance) },
				{ "started_ss", started_ss }, { "finished_ss", finished_ss }, { "finished_ss_altitude", finished_ss_altitude },
				{ "finished_task", finished_task }, { "tracklog_filename", tracklog_filename }, { "iv0", iv0 },
				{ "max_altitude", max_altitude }, { "last_counting_altitude", last_counting_altitude },
				{ "bonus_last_counting_altitude", bonus_last_counting_altitude },
				{ "last_tracklog_point_distance", Km(last_tracklog_point_distance) },
				{ "bonus_last_tracklog_point_distance", Km(bonus_last_tracklog_point_distance) },
				{ "last_tracklog_point_time", last_tracklog_point_time }, { "last_tracklog_point_alt", last_tracklog_point_alt },
				{ "landed_before_deadline", landed_before_deadline ? "1" : "0" }, { "reached_goal", reached_goal ? "1" : "0" },
			};
			foreach (var kv in values)
			{
				if (kv.Value == null)
					fd.RemoveAttribute(kv.Key);
				else
					fd.SetAttribute(kv.Key, Convert.ToString(kv.Value, IC));
			}
			if (!string.IsNullOrEmpty(note))
			{
				XmlElement xe_n = (XmlElement)xe_p.SelectSingleNode("FsFlightDataNote") ?? (XmlElement)xe_p.AppendChild(Xdoc.CreateElement("FsFlightDataNote"));
				xe_n.SetAttribute("note", note);
			}
			Xdoc_saved = false;
			return fd;
		}
		public void Task_Participant_FlightData_Set_Warning(int task_id, int participant_id, string warning)
		{
			XmlElement fd = (XmlElement)XE_FsParticipant(task_id, participant_id, true).SelectSingleNode("FsFlightData");
			if (fd == null)
				return;
			if (string.IsNullOrEmpty(warning))
				fd.RemoveAttribute("warning");
			else
				fd.SetAttribute("warning", warning);
		}
		public void RemoveAllFsResultFromTask(int task_id)
		{
			foreach (XmlNode r in XE_FsTask(task_id).SelectNodes("FsParticipants/FsParticipant/FsResult"))
				r.ParentNode.RemoveChild(r);
			Xdoc_saved = false;
		}

		/// <summary>The task's FsParticipant flattened: "FsFlightData" for an element, "FsFlightData.distance" for an attribute.</summary>
		public Dictionary<string, string> GetTaskParticipantAttributes(int task_id, int participant_id)
		{
			XmlElement xe_p = XE_FsParticipant(task_id, participant_id, false);
			if (xe_p == null)
				return null;
			var d = new Dictionary<string, string>();
			Flatten(xe_p, "", d);
			return d;
		}
		static void Flatten(XmlElement xe, string prefix, Dictionary<string, string> d)
		{
			foreach (XmlNode n in xe.ChildNodes)
			{
				XmlElement c = n as XmlElement;
				if (c == null)
					continue;
				string key = prefix + c.Name;
				d[key] = "";
				foreach (XmlAttribute a in c.Attributes)
					d[key + "." + a.Name] = a.Value;
				Flatten(c, key + ".", d);
			}
		}
		/// <summary>The attributes of the pilot's FsTaskParticipantResult in the task's FsTaskResult of that id, or null.</summary>
		public Dictionary<string, string> GetTaskParticipantResultAttributes(int task_id, string resultId, int participant_id)
		{
			XmlElement xe = (XmlElement)XE_FsTask(task_id).SelectSingleNode("FsTaskResults/FsTaskResult[@id=" + Util.GetXPathString(resultId)
				+ "]/FsTaskResultParticipants/FsTaskParticipantResult[@id='" + participant_id + "']");
			return xe == null ? null : xe.Attributes.Cast<XmlAttribute>().ToDictionary(a => a.Name, a => a.Value);
		}

		XmlNodeList CompParticipants(string pattern)
		{
			return Xdoc.SelectNodes("Fs/FsCompetition/FsParticipants/FsParticipant" + pattern);
		}
		public string[] Competition_Participants_Get_ids(string pattern = "")
		{
			return CompParticipants(pattern).Cast<XmlElement>().Select(e => e.GetAttribute("id")).ToArray();
		}
		public string[] Competition_Participants_Get_nat_code_3166_a3_values()
		{
			return CompParticipants("").Cast<XmlElement>().Select(e => e.GetAttribute("nat_code_3166_a3")).Distinct().ToArray();
		}
		public string[] Competition_Participants_Get_CustomAttribute_values(string name)
		{
			return CompParticipants("/FsCustomAttributes/FsCustomAttribute[@name=" + Util.GetXPathString(name) + "]")
				.Cast<XmlElement>().Select(e => e.GetAttribute("value")).Distinct().ToArray();
		}

		/// <summary>
		/// Start of the speed section: the latest gate not after the crossing (a crossing up to
		/// gate_tolerance_seconds before a gate takes that gate), or the crossing itself when there are no gates.
		/// </summary>
		public static void GetCalculatedSsAndEs(Time ss_crossing, Time es_crossing, Time[] start_gates, int gate_tolerance_seconds,
			out Time start, out Time end)
		{
			start = ss_crossing;
			end = es_crossing;
			if (ss_crossing == null || start_gates == null || start_gates.Length == 0)
				return;
			Time gate = start_gates.Where(g => g.Utc_time <= ss_crossing.Utc_time.AddSeconds(gate_tolerance_seconds))
				.OrderBy(g => g.Utc_time).LastOrDefault();
			if (gate != null)
				start = gate;
		}
	}

	public class Turnpoint
	{
		public Turnpoint(string xml)
		{
			XmlDocument d = new XmlDocument();
			d.LoadXml(xml);
			XmlElement xe = d.DocumentElement;
			Name = xe.GetAttribute("id");
			Geopoint = new Geopoint(double.Parse(xe.GetAttribute("lat"), CultureInfo.InvariantCulture),
				double.Parse(xe.GetAttribute("lon"), CultureInfo.InvariantCulture));
			Radius = int.Parse(xe.GetAttribute("radius"), CultureInfo.InvariantCulture);
			int alt;
			Util.ParseInt(xe.GetAttribute("altitude"), out alt);
			Altitude = alt;
			Time t;
			Time.ParseTime(xe.GetAttribute("open"), true, out t);
			Open = t;
			Time.ParseTime(xe.GetAttribute("close"), true, out t);
			Close = t;
		}
		public string Name { get; }
		public Geopoint Geopoint { get; }
		public int Radius { get; set; }
		public int Altitude { get; }
		public Time Open { get; }
		public Time Close { get; }
	}

	public class FsTaskDefinition
	{
		protected List<string> _parse_errors = new List<string>();
		protected int _goal_altitude = short.MinValue;
		/// <summary>The goal line's ends; null where goal is a cylinder.</summary>
		protected Geopoint[] _goal_line;
		readonly XmlElement _xe_sf;

		/// <summary>Reads the task definition.</summary>
		/// <param name="apply_ad_hoc_goal">Not used by the stand-in: the route is read as stored.</param>
		public FsTaskDefinition(XmlElement xe_FsTaskDefinition, XmlElement xe_FsScoreFormula, bool apply_ad_hoc_goal)
		{
			_xe_sf = xe_FsScoreFormula;
			XmlElement td = xe_FsTaskDefinition;
			foreach (XmlElement xe in td.SelectNodes("FsTurnpoint"))
				Turnpoints.Add(new Turnpoint(xe.OuterXml));
			int i;
			SsTpNo = Util.ParseInt(td.GetAttribute("ss"), out i) ? i : 1;
			EsTpNo = Util.ParseInt(td.GetAttribute("es"), out i) ? i : Turnpoints.Count;
			if (Util.ParseInt(td.GetAttribute("goal_altitude"), out i))
				_goal_altitude = i;
			double d;
			QnhSetting = Util.ParseDouble(td.GetAttribute("qnh_setting"), out d) ? d : 1013.25;
			foreach (XmlElement xe in td.SelectNodes("FsStartGate"))
			{
				Time t;
				if (Time.ParseTime(xe.GetAttribute("open"), false, out t))
					StartGates.Add(t);
			}
			Max_time_en_route_from_tp_no = Util.ParseInt(td.GetAttribute("max_time_en_route_from_tp_no"), out i) ? i : 0;
			TimeSpan ts;
			Max_time_en_route = TimeSpan.TryParse(td.GetAttribute("max_time_en_route"), out ts) ? ts : TimeSpan.Zero;
			CalcShortestRouteAndTaskdistances();
		}

		public List<Turnpoint> Turnpoints { get; } = new List<Turnpoint>();
		public int SsTpNo { get; set; }
		public int EsTpNo { get; set; }
		public double QnhSetting { get; }
		public List<Time> StartGates { get; } = new List<Time>();
		public int Max_time_en_route_from_tp_no { get; }
		public TimeSpan Max_time_en_route { get; }
		/// <summary>Cumulative distance in whole metres from the first turnpoint's centre to each turnpoint's centre.</summary>
		public double[] TaskDistances { get; private set; }
		public double TaskDistance { get { return TaskDistances.Length > 0 ? TaskDistances[TaskDistances.Length - 1] : 0; } }
		public double SpeedSectionDistance { get { return TaskDistances[EsTpNo - 1] - TaskDistances[SsTpNo - 1]; } }
		public int GoalAltitude { get { return _goal_altitude != short.MinValue ? _goal_altitude : Turnpoints[Turnpoints.Count - 1].Altitude; } }

		public XmlElement GetScoreParameters()
		{
			return _xe_sf;
		}
		public void CalcShortestRouteAndTaskdistances()
		{
			TaskDistances = new double[Turnpoints.Count];
			for (int i = 1; i < Turnpoints.Count; i++)
				TaskDistances[i] = Math.Round(TaskDistances[i - 1] + GeoUtil.Distance(Turnpoints[i - 1].Geopoint, Turnpoints[i].Geopoint));
		}
	}

	public class FsTaskState
	{
		public FsTaskState()
		{
		}
		public FsTaskState(XmlElement xe_FsTaskState)
		{
			string s = xe_FsTaskState.GetAttribute("task_state");
			IsStopped = s == "STOPPED";
			IsCancelled = s == "CANCELLED";
			Time t;
			Time.ParseTime(xe_FsTaskState.GetAttribute("stop_time"), true, out t);
			TaskStopTime = t;
		}
		public bool IsStopped { get; }
		public bool IsCancelled { get; }
		public Time TaskStopTime { get; }
	}

	public class CompParticipant
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}

	public class TaskParticipant
	{
		/// <summary>Ordered so that a pilot with flight data ranks before one who did not fly, then one absent.</summary>
		public enum TaskStatus { ABS, DNF, HAS_DATA }

		public TaskParticipant(CompParticipant cp)
		{
			CompParticipant = cp;
		}
		public CompParticipant CompParticipant { get; }
		public double Penalty { get; set; }
		public double Penalty_points { get; set; }
		public string PenaltyReason { get; set; }
	}

	/// <summary>The settings of a scoring formula, read from and stored to its FsScoreFormula element.</summary>
	public abstract class ScoreFormulaParameter
	{
		protected XmlElement _xe_FsScoreFormulas;
		protected XmlElement _xe_sf_clone;
		protected string _id;
		protected bool _is_pg_comp;
		protected string _scoring_altitude;

		protected ScoreFormulaParameter(XmlElement xe, int fai_sanctioning, bool is_pg_comp)
		{
			_xe_FsScoreFormulas = xe;
			_xe_sf_clone = xe;
			_id = xe != null ? xe.GetAttribute("id") : "";
			_is_pg_comp = is_pg_comp;
			InitDefaults();
			Init();
		}
		protected abstract void InitDefaults();
		protected abstract void Init();
		public abstract void Store();

		public string GetScoreFormulaAttribute(XmlElement xe, string name)
		{
			return xe.HasAttribute(name) ? xe.GetAttribute(name) : null;
		}

		public int Bonus_GR { get; set; }
		public double Min_dist { get; set; }
		public decimal Nom_launch { get; set; }
		public decimal Nom_goal { get; set; }
		public decimal Turnpoint_radius_tolerance { get; set; }
		public decimal Turnpoint_radius_minimum_absolute_tolerance { get; set; }
		public short Score_back_time { get; set; }
		public bool Use_leading_points { get; set; }
		public bool Use_PWCA2019_for_LC { get; set; }
		public bool Use_semi_circle_control_zone_for_goal_line { get; set; }
		public bool Use_distance_squared_for_LC { get; set; }
		public bool Use_first_pilot_start_time_for_LC { get; set; }
		public bool Bonus_for_whole_track { get; set; }
		public int Number_of_decimals_task_results { get; set; }
		public string Scoring_altitude { get { return _scoring_altitude; } set { _scoring_altitude = value; } }
		public bool Use_GPS_alt { get { return _scoring_altitude == "GPS"; } }
		public bool Use_QNH_alt { get { return _scoring_altitude == "QNH"; } }
	}
}
