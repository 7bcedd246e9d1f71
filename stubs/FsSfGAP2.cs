// Stand-in for the host program's library WelviTro.FsSfGAP2: the formula base that Sf extends, pilots, results and the leading calculator.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using WelviTro.FsFsdb;
using WelviTro.FsTaskFlight;
using WelviTro.FsUtil;
using WelviTro.IfSfInterface;

namespace WelviTro.FsSfGAP2
{
	public abstract class Gap
	{
		protected static readonly NumberFormatInfo NFI = NumberFormatInfo.InvariantInfo;
		protected bool _useTracklogFilter;
		protected bool _ignoreMissingTracklogpointsInsideFirstTurnpoint;
		protected bool _writeTimeDistanceGraphToFile;
		protected bool _allow_goal_if_ess_in_stopped_task;
		protected ScoreFormulaParameter _scoreFormulaParameter;
		readonly LeadingCalculator _leadingCalculator = new LeadingCalculator();

		protected Gap(bool useTracklogFilter, bool ignoreMissingTracklogpointsInsideFirstTurnpoint, bool writeTimeDistanceGraphToFile,
			ScoreFormulaParameter scoreFormulaParameter)
		{
			_useTracklogFilter = useTracklogFilter;
			_ignoreMissingTracklogpointsInsideFirstTurnpoint = ignoreMissingTracklogpointsInsideFirstTurnpoint;
			_writeTimeDistanceGraphToFile = writeTimeDistanceGraphToFile;
			_scoreFormulaParameter = scoreFormulaParameter;
		}
		public ScoreFormulaParameter GetScoreFormulaParameter()
		{
			return _scoreFormulaParameter;
		}
		protected LeadingCalculator GetLeadingCalculator()
		{
			return _leadingCalculator;
		}
		public abstract IFlightFactory GetFlightFactory();
		public abstract void ChangeFaiSanctioning(XmlElement xe_sf, int fai_sanctioning);
		public abstract bool PreScoreTask(XmlElement xe_t);
		public abstract bool ShowPenaltyForm(int taskId, ref TaskParticipant tp, ref Fsdb fsdb, Control parent);
		public abstract int GetForcedScoreBackTime(bool is_pg_comp, ListBox.ObjectCollection start_gates);
		protected abstract void CalculateBonusDistance(FsTaskDefinition task_definition, XmlElement xe_pfd, Participant p);
	}

	/// <summary>
	/// Leading area: the time integral of the distance left in the speed section, in km times
	/// seconds; its coefficient divides it by 1800 s times the speed section's km squared.
	/// </summary>
	public class LeadingCalculator
	{
		public int CalculateIv(double speedSectionDistance, List<TimeDist> t)
		{
			double area = 0;
			for (int i = 1; i < t.Count; i++)
				area += (t[i].Time - t[i - 1].Time) * t[i - 1].Distance / 1000.0;
			return (int)Math.Round(area);
		}
		public int CalculateMissingIv(double speedSectionDistance, List<TimeDist> t)
		{
			return CalculateIv(speedSectionDistance, t);
		}
		public double CalculateLc(double speedSectionDistance, int iv)
		{
			double km = speedSectionDistance / 1000.0;
			return km > 0 ? iv / (1800.0 * km * km) : 0;
		}
		/// <summary>The graph of a pilot who did not finish: the distance left stays from landing until yss.</summary>
		public List<TimeDist> GetMissingPartOfTimeDist(double flownSsDistance, double speedSectionDistance, Time xss, Time landed, Time yss)
		{
			List<TimeDist> l = new List<TimeDist>();
			if (landed != null && yss != null && landed.UtcTotalSeconds < yss.UtcTotalSeconds)
			{
				double left = Math.Max(0, speedSectionDistance - flownSsDistance);
				l.Add(new TimeDist(Math.Max(landed.UtcTotalSeconds, xss.UtcTotalSeconds), left));
				l.Add(new TimeDist(yss.UtcTotalSeconds, left));
			}
			return l;
		}
		public void WriteTimeDistanceGraphToFile(List<TimeDist> t, string tracklogFile)
		{
			File.WriteAllLines(tracklogFile + ".tdg.txt", t.Select(p => p.Time + " " + p.Distance.ToString("0", CultureInfo.InvariantCulture)));
		}
		public void AppendTimeDistanceGraphToFile(List<TimeDist> t, string tracklogFile)
		{
			File.AppendAllLines(tracklogFile + ".tdg.txt", t.Select(p => p.Time + " " + p.Distance.ToString("0", CultureInfo.InvariantCulture)));
		}
		public void WriteLeadingInfo(long xssUtcSeconds, long timeOfLastInGoal, double speedSectionDistance, string taskFolder)
		{
			File.WriteAllText(Path.Combine(taskFolder, "leading_info.txt"),
				"xss " + xssUtcSeconds + "\nlast_in_goal " + timeOfLastInGoal + "\nss_distance " + speedSectionDistance.ToString("0", CultureInfo.InvariantCulture) + "\n");
		}
	}

	/// <summary>A pilot's task result; every public property is written to FsResult.</summary>
	public class FsResult
	{
		public FsResult(int rank)
		{
			Rank = rank;
		}
		public virtual TimeSpan Scored_SS_Time { get; set; }
		public double Distance { get; set; }
		public double Real_Distance { get; set; }
		public double Last_Distance { get; set; }
		public short Last_altitude_above_goal { get; set; }
		public bool Landed_before_stop { get; set; }
		public Time Started_ss { get; set; }
		public Time Finished_ss { get; set; }
		public TimeSpan Ss_Time { get { return Started_ss != null && Finished_ss != null ? Finished_ss.Utc_time - Started_ss.Utc_time : TimeSpan.Zero; } }
		public int Iv { get; set; }
		public double Lc { get; set; }
		public int Rank { get; set; }
		public int Arrival_points { get; set; }
		public int Points { get { return Arrival_points; } }
		public string Penalty_reason { get; set; }
	}

	public class Participant
	{
		public Participant(int id)
		{
			Id = id.ToString();
			Result = createResult();
		}
		protected virtual FsResult createResult()
		{
			return new FsResult(0);
		}
		public FsResult Result { get; }
		public string Id { get; set; }
		public bool Flew { get; set; }
		public double Distance { get; set; }
		public double RealDistance { get; set; }
		public double LastDistance { get; set; }
		public double FlownSsDistance { get; set; }
		public int Iv0 { get; set; }
		public Time StartedSpeedSectionTime { get; set; }
		public Time FinishedSpeedSectionTime { get; set; }
		public Time FinishedTaskTime { get; set; }
		public double Penalty { get; set; }
		public string PenaltyReason { get; set; }
		public bool Landed_before_stop { get; set; }
		public short Altitude_above_goal_at_stop { get; set; }
		public string TracklogFilename { get; set; }

		/// <summary>The result's start: the latest gate not after the pilot's start, or that start when no gate is; its finish: the end of speed section.</summary>
		public void SetStartedTaskSs(Time[] start_gates)
		{
			Time start, end;
			Fsdb.GetCalculatedSsAndEs(StartedSpeedSectionTime, FinishedSpeedSectionTime, start_gates, 0, out start, out end);
			Result.Started_ss = start;
			Result.Finished_ss = end;
		}
	}
}
