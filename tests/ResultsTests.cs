/*
 * TwoScoredTasks flies, checks and scores two tasks and writes a task result R for each one. The
 * tests then read task, competition and team results from the competition file. For each task the
 * steps must go check, score, then create results, and the last test shows that results made
 * before scoring are refused. Every result is asked for all four pilots, so the DNF, ABS and
 * unlisted cases can be seen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Xunit;
using static WelviTro.FsSf_TBS.Tests.Comp;

namespace WelviTro.FsSf_TBS.Tests
{
	/// <summary>Task, competition and team results of two scored tasks.</summary>
	public class ResultsTests
	{
		static readonly List<int> All = new List<int> { 1, 2, 3, 4 };

		/// <summary>
		/// Sprint at NORTH. Task 1: 1 fastest, 2, 3 lands out, 4 did not fly. Task 2 (last day): 2
		/// fastest, 1, 3 lands out early, 4 absent.
		/// </summary>
		static Comp TwoScoredTasks(string formula = "")
		{
			// Here Fly takes the task first and the pilot second, while Pilot(4, 1) is pilot 4 in
			// task 1, as the summary above bears out.
			var c = new Comp(tasks: 2, formula: formula, sprint: "sprint_goal_index='1'");
			c.Fly(1, 1, 36, North, East, Goal);
			c.Fly(1, 2, 30, North, East, Goal);
			c.Fly(1, 3, 32, North, (46.1, 8.10, 700));
			// An empty FsFlightData makes pilot 4 a participant of task 1 who did not fly, so it
			// is DNF. In task 2 it has no element at all, so it is ABS.
			c.Pilot(4, 1).InnerXml = "<FsFlightData/>";
			c.Fly(2, 1, 30, North, East, Goal);
			c.Fly(2, 2, 36, North, East, Goal);
			c.Fly(2, 3, 32, (46.05, 8.0, 700));
			for (int t = 1; t <= 2; t++)
			{
				c.CheckAll(t);
				c.Score(t);
				// CreateTaskResults comes only after Score for the same task, because results of
				// an unscored task are refused.
				c.Sf(t).CreateTaskResults(c.Fsdb, t, All, "R", "Task " + t);
			}
			return c;
		}
		/// <summary>
		/// Formats a span as whole hours, then minutes and seconds, with no day part. For 26 h 5
		/// min 3 s, (int)TotalHours gives 26 and the format gives :05:03, so the result is
		/// 26:05:03; hours are not padded.
		/// </summary>
		static string H(TimeSpan t) { return (int)t.TotalHours + t.ToString(@"\:mm\:ss"); }
		/// <summary>
		/// Returns the child at the path whose id attribute equals id, or null.
		/// </summary>
		static XmlElement Result(XmlElement parent, string path, int id) { return (XmlElement)parent.SelectSingleNode(path + "[@id='" + id + "']"); }

		[Fact]
		public void TaskResultRanksByTaskTimeMarksDnfAndAbsAndRanksSprintBonuses()
		{
			var c = TwoScoredTasks();
			XmlElement r1 = (XmlElement)c.Task(1).SelectSingleNode("FsTaskResults/FsTaskResult[@id='R']");
			Assert.Equal(new[] { "1", "2", "3", "4" }, r1.SelectNodes("FsTaskResultParticipants/FsTaskParticipantResult/@id").Cast<XmlNode>().Select(a => a.Value));
			Assert.Equal(new[] { "1", "2", "3", "DNF" }, r1.SelectNodes("FsTaskResultParticipants/FsTaskParticipantResult/@rank").Cast<XmlNode>().Select(a => a.Value));
			// Only the winner has no tasktimediff; everyone else gets a gap prefixed with a plus
			// sign.
			Assert.False(Result(r1, "FsTaskResultParticipants/FsTaskParticipantResult", 1).HasAttribute("tasktimediff"));
			Assert.StartsWith("+", Result(r1, "FsTaskResultParticipants/FsTaskParticipantResult", 2).GetAttribute("tasktimediff"));
			Assert.NotNull(r1.SelectSingleNode("FsTaskScoreParams"));
			Assert.NotNull(r1.SelectSingleNode("FsTaskDefinition"));
			XmlElement sprint = (XmlElement)r1.SelectSingleNode("TbsBonusResults/TbsTurnpointBonusResult");
			Assert.Equal("3", sprint.GetAttribute("turnpoint"));
			Assert.Equal("NORTH", sprint.GetAttribute("name"));
			// The sprint at NORTH has its own order, in which pilot 3 comes ahead of pilot 2.
			Assert.Equal(new[] { "1", "3", "2" }, sprint.SelectNodes("*/@id").Cast<XmlNode>().Select(a => a.Value));
			Assert.Equal(new[] { "1", "2", "3" }, r1.SelectNodes("TbsBonusResults/TbsTaskBonusResult/*/@rank").Cast<XmlNode>().Select(a => a.Value));
			XmlElement r2 = (XmlElement)c.Task(2).SelectSingleNode("FsTaskResults/FsTaskResult[@id='R']");
			Assert.Equal("ABS", Result(r2, "FsTaskResultParticipants/FsTaskParticipantResult", 4).GetAttribute("rank"));
			Assert.Equal("1", Result(r2, "FsTaskResultParticipants/FsTaskParticipantResult", 2).GetAttribute("rank"));
			// A comma-decimal culture reads the stored missing distances all the same.
			CultureInfo culture = CultureInfo.CurrentCulture;
			// The fr-FR culture uses a comma as its decimal separator. Result F is made under it
			// and must rank the same as R, and finally puts the old culture back so that other
			// tests are not affected.
			CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
			try { c.Sf(1).CreateTaskResults(c.Fsdb, 1, All, "F", "Task 1"); }
			finally { CultureInfo.CurrentCulture = culture; }
			Assert.Equal(new[] { "1", "2", "3", "DNF" }, c.Task(1).SelectNodes("FsTaskResults/FsTaskResult[@id='F']/FsTaskResultParticipants/FsTaskParticipantResult/@rank").Cast<XmlNode>().Select(a => a.Value));
		}

		[Fact]
		public void CompetitionResultTotalsTaskTimesLessBonusesAndRanksTheSprints()
		{
			var c = TwoScoredTasks();
			c.Sf().CreateCompetitionResults(c.Fsdb, new[] { 1, 2 }, "1,2", All, "R", "Overall", 0, false, 0);
			XmlElement r = (XmlElement)c.Fsdb.XE_FsCompetition().SelectSingleNode("FsCompetitionResults/FsCompetitionResult[@id='R']");
			// Pilot 4 neither flew nor was present: not listed.
			Assert.Equal(3, r.SelectNodes("FsParticipant").Count);
			XmlElement p1 = Result(r, "FsParticipant", 1);
			TimeSpan t1 = TimeSpan.Parse(c.Att(1, "FsResult", "tasktime", 1)), t2 = TimeSpan.Parse(c.Att(1, "FsResult", "tasktime", 2));
			TimeSpan bonus = TimeSpan.Parse(c.Att(1, "FsResult/TbsBonusResult", "totalBonusTime", 1)) + TimeSpan.Parse(c.Att(1, "FsResult/TbsBonusResult", "totalBonusTime", 2));
			// totaltasktime is the sum of both task times. totalcompetitiontime also takes off the
			// sum of both totalBonusTime values, and both are written in H's whole-hours form.
			Assert.Equal(H(t1 + t2), p1.GetAttribute("totaltasktime"));
			Assert.Equal(H(t1 + t2 - bonus), p1.GetAttribute("totalcompetitiontime"));
			Assert.Equal(new[] { "1", "2", "3" }, r.SelectNodes("FsParticipant/@rank").Cast<XmlNode>().Select(a => a.Value));
			Assert.Equal(new[] { "2000", "1999", "1998" }, r.SelectNodes("FsParticipant/@points").Cast<XmlNode>().Select(a => a.Value));
			Assert.Equal(new[] { "1", "2", "3" }, r.SelectNodes("FsCompetitionSprintResult/TbsCompSprintParticipantResult/@id").Cast<XmlNode>().Select(a => a.Value));
		}

		[Fact]
		public void DiscardTakesTheWorstTaskUnlessItIsOnTheLastDayAndThatIsNotAllowed()
		{
			// Pilot 3's worst task is task 2, on the competition's last day.
			foreach (bool noDiscardOnLastDay in new[] { false, true })
			{
				// The bool is written into the attribute as False or True, the same form the
				// dialog stores.
				var c = TwoScoredTasks("no_discard_on_last_day='" + noDiscardOnLastDay + "'");
				c.Sf().CreateCompetitionResults(c.Fsdb, new[] { 1, 2 }, "1,2", All, "R", "Overall", 0, false, 0.5m);
				XmlElement p3 = (XmlElement)c.Fsdb.XE_FsCompetition().SelectSingleNode("FsCompetitionResults/FsCompetitionResult/FsParticipant[@id='3']");
				// The FsTask nodes come in task order. With the rule on, task 1 is discarded in
				// place of the worse task 2.
				Assert.Equal(noDiscardOnLastDay ? new[] { "1", "0" } : new[] { "0", "1" },
					p3.SelectNodes("FsTask/@is_discarded").Cast<XmlNode>().Select(a => a.Value));
			}
		}

		[Fact]
		public void TeamResultSumsCountingMembersAndPadsShortTeamsWithTheMaximumTime()
		{
			var c = TwoScoredTasks();
			c.Sf().CreateTeamResults(c.Fsdb, new[] { 1, 2 }, "1,2", 1, 2, "nat_code_3166_a3", "Nations");
			XmlElement r = (XmlElement)c.Fsdb.XE_FsCompetition().SelectSingleNode("FsTeamResults/FsTeamResult[@id='nat_code_3166_a3']");
			Assert.Equal(new[] { "SUI", "ITA", "FRA" }, r.SelectNodes("FsTeam/@name").Cast<XmlNode>().Select(a => a.Value));
			XmlElement ita = (XmlElement)r.SelectSingleNode("FsTeam[@name='ITA']");
			Assert.Equal(2, ita.SelectNodes("FsParticipant").Count);
			// ITA is one member short, so it is padded with a participant whose id is the team
			// name. That participant's task time is the task's maxtime from FsTaskScoreParams, in
			// H's format.
			Assert.NotNull(ita.SelectSingleNode("FsParticipant[@id='ITA']"));
			string max1 = c.Task(1).SelectSingleNode("FsTaskScoreParams/@maxtime").Value;
			Assert.Equal(H(TimeSpan.Parse(max1)), ita.SelectSingleNode("FsParticipant[@id='ITA']/FsTask[@id='1']/@tasktotaltime").Value);
			// Grouping by the club attribute gives the teams B and A instead.
			c.Sf().CreateTeamResults(c.Fsdb, new[] { 1, 2 }, "1,2", 1, 2, "club", "Clubs");
			Assert.Equal(new[] { "B", "A" }, c.Fsdb.XE_FsCompetition().SelectNodes("FsTeamResults/FsTeamResult[@id='club']/FsTeam/@name").Cast<XmlNode>().Select(a => a.Value));
		}

		[Fact]
		public void TaskResultListsASprintBonusFromAVirtualCrossingInAStoppedTask()
		{
			var c = new Comp(formula: "bonus_gr='4'", state: "STOPPED");
			((XmlElement)c.Task().SelectSingleNode("FsTaskDefinition/FsTurnpoint[@id='GOAL']")).SetAttribute("sprint_goal_index", "1");
			c.Fly(1, 36, North, East, Goal);
			c.Stay = 60;
			// 2 km north of goal at 1200 m at the stop: the altitude bonus carries pilot 2 to goal.
			c.Fly(2, 30, North, East, (46.018, 8.15, 1200));
			c.CheckAll();
			c.Score();
			c.Sf().CreateTaskResults(c.Fsdb, 1, All, "R", "T");
			XmlElement p2 = (XmlElement)c.Task().SelectSingleNode("FsTaskResults/FsTaskResult/TbsBonusResults/TbsTurnpointBonusResult[@name='GOAL']/*[@id='2']");
			Assert.Equal("2", p2.GetAttribute("rank"));
			// Pilot 2 is ranked at GOAL from the crossing the altitude bonus gives it, but with no
			// real arrival its arrival_time is empty.
			Assert.Equal("", p2.GetAttribute("arrival_time"));
		}

		[Fact]
		public void ResultsOfAnUnscoredTaskAreRefused()
		{
			var c = new Comp();
			c.Fly(1, 36, North, East, Goal);
			c.CheckAll();
			var x = Assert.Throws<ApplicationException>(() => c.Sf().CreateTaskResults(c.Fsdb, 1, All, "R", "T"));
			// The message names the task that has no score yet.
			Assert.Equal("Task 1 must be scored first.", x.Message);
		}
	}
}
