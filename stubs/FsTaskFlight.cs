// Stand-in for the host program's library WelviTro.FsTaskFlight: tracklogs, turnpoint crossings and flown distance.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WelviTro.FsFsdb;
using WelviTro.FsGeo;
using WelviTro.FsUtil;
using WelviTro.IfSfInterface;

namespace WelviTro.FsTaskFlight
{
	public class TracklogPoint
	{
		public Time Time { get; internal set; }
		public Geopoint Geopoint { get; internal set; }
		public short BaroAltitude { get; internal set; }
		public short GpsAltitude { get; internal set; }
		/// <summary>The altitude the formula scores on: "GPS", else the barometric one.</summary>
		public short GetAltitude(string scoring_altitude)
		{
			return scoring_altitude == "GPS" ? GpsAltitude : BaroAltitude;
		}
	}

	public class Tracklog : ITracklog
	{
		static readonly CultureInfo IC = CultureInfo.InvariantCulture;
		internal List<TracklogPoint> Points { get; } = new List<TracklogPoint>();
		public bool HasBaroAlt { get { return Points.Any(p => p.BaroAltitude != 0); } }
		public bool HasGPSAlt { get { return Points.Any(p => p.GpsAltitude != 0); } }

		static void Add(Tracklog tl, DateTime utc, double lat, double lon, double baro, double gps)
		{
			tl.Points.Add(new TracklogPoint { Time = new Time(utc, TimeSpan.Zero), Geopoint = new Geopoint(lat, lon),
				BaroAltitude = (short)Math.Round(baro), GpsAltitude = (short)Math.Round(gps) });
		}
		static Tracklog Checked(Tracklog tl)
		{
			if (tl.Points.Count == 0)
				throw new FormatException("No track points in the log.");
			return tl;
		}

		/// <summary>IGC: the HFDTE date and the B records; pressure altitudes are set to the QNH (8.3 m per hPa).</summary>
		public static Tracklog ParseIgcLog(string text, float qnh)
		{
			Tracklog tl = new Tracklog();
			Match date = Regex.Match(text, @"^HFDTE(?:DATE:)?(\d{6})", RegexOptions.Multiline);
			if (!date.Success)
				throw new FormatException("No HFDTE date record.");
			DateTime day = DateTime.ParseExact(date.Groups[1].Value, "ddMMyy", IC);
			DateTime last = DateTime.MinValue;
			foreach (Match b in Regex.Matches(text, @"^B(\d{6})(\d{2})(\d{5})([NS])(\d{3})(\d{5})([EW])[AV]([-\d]\d{4})([-\d]\d{4})", RegexOptions.Multiline))
			{
				DateTime t = day + TimeSpan.ParseExact(b.Groups[1].Value, "hhmmss", IC);
				while (t < last)
					t = t.AddDays(1);
				last = t;
				double lat = int.Parse(b.Groups[2].Value) + int.Parse(b.Groups[3].Value) / 60000.0;
				double lon = int.Parse(b.Groups[5].Value) + int.Parse(b.Groups[6].Value) / 60000.0;
				double baro = int.Parse(b.Groups[8].Value, IC);
				if (baro != 0 && qnh > 0)
					baro += (qnh - 1013.25) * 8.3;
				Add(tl, t, b.Groups[4].Value == "S" ? -lat : lat, b.Groups[7].Value == "W" ? -lon : lon, baro, int.Parse(b.Groups[9].Value, IC));
			}
			return Checked(tl);
		}

		/// <summary>KML: the gx:Track's when and gx:coord (lon lat alt) pairs; GPS altitude only.</summary>
		public static Tracklog ParseKmlLog(string text, float qnh)
		{
			Tracklog tl = new Tracklog();
			MatchCollection whens = Regex.Matches(text, @"<when>([^<]+)</when>");
			MatchCollection coords = Regex.Matches(text, @"<gx:coord>\s*([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s*</gx:coord>");
			if (whens.Count != coords.Count)
				throw new FormatException("The gx:Track has " + whens.Count + " times and " + coords.Count + " coordinates.");
			for (int i = 0; i < whens.Count; i++)
			{
				DateTime t = DateTime.Parse(whens[i].Groups[1].Value, IC, DateTimeStyles.AdjustToUniversal);
				Add(tl, t, double.Parse(coords[i].Groups[2].Value, IC), double.Parse(coords[i].Groups[1].Value, IC), 0, double.Parse(coords[i].Groups[3].Value, IC));
			}
			return Checked(tl);
		}
	}

	public class Crossing
	{
		public Time Time { get; internal set; }
		public TracklogPoint CrossingPoint { get; internal set; }
		/// <summary>The first point on the far side of the cylinder's edge.</summary>
		public Geopoint To { get { return CrossingPoint.Geopoint; } }
		internal int PointIndex { get; set; }
	}

	/// <summary>One point of the speed section's time-distance graph: UTC seconds and metres left to the end of speed section.</summary>
	public class TimeDist
	{
		public TimeDist(long time, double distance)
		{
			Time = time;
			Distance = distance;
		}
		public long Time { get; }
		public double Distance { get; }
	}

	public abstract class FlightFactory : IFlightFactory
	{
		protected bool _useTracklogFilter;
		protected bool _ignoreMissingTracklogpointsInsideFirstTurnpoint;
		protected double _jump_the_gun_max;
		protected bool _use_semi_circle_control_zone_for_goal_line;
		protected bool _allow_goal_if_ess_in_stopped_task;

		protected FlightFactory(bool useTracklogFilter, bool ignoreMissingTracklogpointsInsideFirstTurnpoint,
			bool allow_goal_if_ess_in_stopped_task, ScoreFormulaParameter scoreFormulaParameter)
		{
			_useTracklogFilter = useTracklogFilter;
			_ignoreMissingTracklogpointsInsideFirstTurnpoint = ignoreMissingTracklogpointsInsideFirstTurnpoint;
			_allow_goal_if_ess_in_stopped_task = allow_goal_if_ess_in_stopped_task;
			_use_semi_circle_control_zone_for_goal_line = scoreFormulaParameter != null && scoreFormulaParameter.Use_semi_circle_control_zone_for_goal_line;
		}
		public abstract IFlight GetFlight(FsTaskDefinition task_def, FsTaskState task_state, ITracklog tracklog);
	}

	/// <summary>
	/// One pilot's flight over the task: turnpoint crossings, flown distance (metres) and, in a
	/// stopped task, the altitude bonus.
	/// </summary>
	public class Flight : IFlight
	{
		protected FsTaskDefinition _task_definition;
		protected FsTaskState _task_state;
		protected Crossing[] _crossings;
		protected double _distance;
		protected double _bonus_distance;
		readonly List<TracklogPoint> _points;
		readonly bool _do_not_check_first_tp;
		readonly double _jump_the_gun_max;
		readonly double _bonus_gr = 4;
		readonly string _scoring_altitude = "QNH";
		List<TimeDist> _timeDist = new List<TimeDist>();
		int _lastIdx;

		public Flight(FsTaskDefinition task_def, FsTaskState task_state, Tracklog tracklog, bool use_filter, bool do_not_check_first_tp,
			double jump_the_gun_max, bool use_semi_circle_control_zone_for_goal_line, bool use_pwca2019_for_LC = false,
			bool use_distance_squared_for_LC = false, bool allow_goal_if_ess_in_stopped_task = false)
		{
			_task_definition = task_def;
			_task_state = task_state ?? new FsTaskState();
			Tracklog = tracklog;
			_do_not_check_first_tp = do_not_check_first_tp;
			_jump_the_gun_max = jump_the_gun_max;
			var sf = task_def.GetScoreParameters();
			double gr;
			if (sf != null && Util.ParseDouble(sf.GetAttribute("bonus_gr"), out gr))
				_bonus_gr = gr;
			if (sf != null && sf.HasAttribute("scoring_altitude"))
				_scoring_altitude = sf.GetAttribute("scoring_altitude");
			// Point times are given the task's UTC offset.
			TimeSpan off = task_def.Turnpoints.Select(t => t.Open ?? t.Close).Where(t => t != null).Select(t => t.Utc_offset).FirstOrDefault();
			_points = new List<TracklogPoint>();
			foreach (TracklogPoint p in tracklog.Points)
			{
				// The filter drops points reached at more than 100 m/s from the point before.
				TracklogPoint prev = _points.LastOrDefault();
				if (use_filter && prev != null && GeoUtil.Distance(prev.Geopoint, p.Geopoint) > 100 * Math.Max(1, (p.Time.Utc_time - prev.Time.Utc_time).TotalSeconds))
					continue;
				_points.Add(new TracklogPoint { Time = new Time(p.Time.Utc_time + off, off), Geopoint = p.Geopoint, BaroAltitude = p.BaroAltitude, GpsAltitude = p.GpsAltitude });
			}
		}

		public Tracklog Tracklog { get; }
		public double Distance { get { return _distance; } }
		public double BonusDistance { get { return _bonus_distance; } }
		public double BonusDistanceLastTracklogPoint { get { return _bonus_distance; } }
		public double DistanceLastTracklogPoint { get; private set; }
		public double Flown_SS_Distance { get; private set; }
		public Crossing[] ValidCrossings { get { return _crossings; } }
		public bool ReachedGoal { get { return _crossings != null && CountValidCrossings(_crossings) == _crossings.Length; } }
		public Time StartOfSpeedSectionTime { get { return CrossingOf(_task_definition.SsTpNo)?.Time; } }
		public Time EndOfSpeedSectionTime { get { return CrossingOf(_task_definition.EsTpNo)?.Time; } }
		public short EndOfSpeedSectionAltitude { get { Crossing c = CrossingOf(_task_definition.EsTpNo); return c == null ? (short)0 : c.CrossingPoint.GetAltitude(_scoring_altitude); } }
		public short MaxAltitude { get { return _points.Count == 0 ? (short)0 : _points.Max(p => p.GetAltitude(_scoring_altitude)); } }
		/// <summary>The last point before the deadline (the stop time in a stopped task).</summary>
		public TracklogPoint LastTracklogPoint { get { return _lastIdx < 0 ? null : _points[_lastIdx]; } }
		/// <summary>The goal crossing, else the last point before the deadline.</summary>
		public TracklogPoint LastCountingTracklogPoint { get { return ReachedGoal ? _crossings[_crossings.Length - 1].CrossingPoint : LastTracklogPoint; } }
		public TracklogPoint BonusLastCountingTracklogPoint { get { return LastCountingTracklogPoint; } }
		/// <summary>The log ends before the deadline: the stop time, else the close of the last turnpoint.</summary>
		public bool LandedBeforeDeadline
		{
			get
			{
				Time deadline = _task_state.IsStopped ? _task_state.TaskStopTime : _task_definition.Turnpoints.Last().Close;
				return _points.Count > 0 && deadline != null && _points.Last().Time.Utc_time < deadline.Utc_time;
			}
		}

		Crossing CrossingOf(int tpNo)
		{
			return _crossings != null && tpNo >= 1 && tpNo <= _crossings.Length ? _crossings[tpNo - 1] : null;
		}
		protected int CountValidCrossings(Crossing[] crossings)
		{
			int n = 0;
			while (n < crossings.Length && crossings[n] != null)
				n++;
			return n;
		}
		bool Inside(int pointIdx, Turnpoint tp)
		{
			return GeoUtil.Distance(_points[pointIdx].Geopoint, tp.Geopoint) <= tp.Radius;
		}

		/// <summary>
		/// Each turnpoint's crossing in order, inside its open/close times: the first point on the
		/// other side of the edge from where the pilot was at the previous crossing (an exit when
		/// inside, else an entry).
		/// </summary>
		void FindCrossings()
		{
			List<Turnpoint> tps = _task_definition.Turnpoints;
			_crossings = new Crossing[tps.Count];
			Time deadline = _task_state.IsStopped ? _task_state.TaskStopTime : null;
			_lastIdx = deadline == null ? _points.Count - 1 : _points.FindLastIndex(p => p.Time.Utc_time <= deadline.Utc_time);
			int from = 0;
			for (int i = 0; i < tps.Count; i++)
			{
				Turnpoint tp = tps[i];
				int found = -1;
				if (i == 0 && _do_not_check_first_tp && _lastIdx >= 0)
				{
					found = 0;
				}
				else
				{
					bool wasInside = Inside(from, tp);
					for (int j = from + 1; j <= _lastIdx && found < 0; j++)
					{
						DateTime t = _points[j].Time.Utc_time;
						if (tp.Open != null && t < tp.Open.Utc_time.AddSeconds(i == _task_definition.SsTpNo - 1 ? -_jump_the_gun_max : 0))
						{
							wasInside = Inside(j, tp);
							continue;
						}
						if (tp.Close != null && t > tp.Close.Utc_time)
							break;
						if (Inside(j, tp) != wasInside)
							found = j;
					}
				}
				if (found < 0)
					break;
				_crossings[i] = new Crossing { Time = _points[found].Time, CrossingPoint = _points[found], PointIndex = found };
				from = found;
			}
		}

		/// <summary>Finds the crossings, then the flown distance and the speed section's time-distance graph.</summary>
		public List<TimeDist> CalculateFlownDistanceAndTimeDistanceGraph(bool calculateDistance, bool createTimeDistanceGraph, Time firstStartTime)
		{
			_timeDist = new List<TimeDist>();
			FindCrossings();
			CalculateFlownDistanceAndLeading(_crossings, calculateDistance, createTimeDistanceGraph, firstStartTime);
			return _timeDist;
		}

		/// <summary>Metres along the route at a point after crossing turnpoint index last: the crossed legs plus the progress to the next centre.</summary>
		double Progress(int last, Geopoint g)
		{
			double[] td = _task_definition.TaskDistances;
			if (last >= td.Length - 1)
				return td[td.Length - 1];
			double leg = td[last + 1] - td[last];
			return td[last] + Math.Max(0, leg - GeoUtil.Distance(g, _task_definition.Turnpoints[last + 1].Geopoint));
		}

		protected virtual void CalculateDistanceToFirstMissedTP(Geopoint tr_gp, double altitudeBonus)
		{
		}

		protected virtual void CalculateFlownDistanceAndLeading(Crossing[] crossings, bool calculateDistance, bool createTimeDistanceGraph, Time firstStartTime = null)
		{
			int last = CountValidCrossings(crossings) - 1;
			if (last < 0 || !calculateDistance)
				return;
			double[] td = _task_definition.TaskDistances;
			int ss = _task_definition.SsTpNo - 1, es = _task_definition.EsTpNo - 1;
			double goalAlt = _task_definition.GoalAltitude;
			_distance = td[last];
			_bonus_distance = 0;
			int end = last == crossings.Length - 1 ? crossings[last].PointIndex : _lastIdx;
			for (int j = crossings[last].PointIndex; j <= end && last < crossings.Length - 1; j++)
			{
				double progress = Progress(last, _points[j].Geopoint);
				_distance = Math.Max(_distance, progress);
				double bonus = _task_state.IsStopped ? Math.Max(0, _points[j].GetAltitude(_scoring_altitude) - goalAlt) * _bonus_gr : 0;
				CalculateDistanceToFirstMissedTP(_points[j].Geopoint, bonus);
				DistanceLastTracklogPoint = progress;
				if (_task_state.IsStopped)
					_bonus_distance = Math.Min(td[td.Length - 1], progress + bonus);
			}
			if (last == crossings.Length - 1)
				DistanceLastTracklogPoint = _distance;
			Flown_SS_Distance = last >= ss ? Math.Min(_distance, td[es]) - td[ss] : 0;

			if (createTimeDistanceGraph && last >= ss)
			{
				double ssDistance = td[es] - td[ss];
				if (firstStartTime != null)
					_timeDist.Add(new TimeDist(firstStartTime.UtcTotalSeconds, ssDistance));
				int stop = last >= es ? crossings[es].PointIndex : _lastIdx;
				int leg = ss;
				for (int j = crossings[ss].PointIndex; j <= stop; j++)
				{
					while (leg < last && crossings[leg + 1].PointIndex <= j)
						leg++;
					double done = Math.Min(td[es], Progress(leg, _points[j].Geopoint)) - td[ss];
					_timeDist.Add(new TimeDist(_points[j].Time.UtcTotalSeconds, Math.Max(0, ssDistance - done)));
				}
			}
		}
	}
}
