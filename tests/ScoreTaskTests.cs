/*
 * Scores tasks end to end. Each test builds a competition through Comp, flies pilots over the
 * course, runs CheckAll so flight data exists, then calls Score and reads attributes back from
 * each pilot's FsResult and the task's FsTaskScoreParams. The order matters: scoring without
 * checked tracklogs is refused, and penalties are added between the check and the score so scoring
 * sees them. The last tests answer the pre-scoring message box and sprint dialog through
 * Dialogs.Answer, pairing the call that opens a form with a handler for that form.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using static WelviTro.FsSf_TBS.Tests.Comp;

namespace WelviTro.FsSf_TBS.Tests
{
	/// <summary>Defining sprints and scoring a task.</summary>
	public class ScoreTaskTests
	{

		/// <summary>
		/// Reads one attribute of a pilot's FsResult as text; T turns the "hh:mm:ss" strings into
		/// TimeSpan values so times can be compared.
		/// </summary>
		static string Res(Comp c, int id, string att) { return c.Att(id, "FsResult", att); }
		static TimeSpan T(string s) { return TimeSpan.Parse(s); }

		[Fact]
		public void GoalPilotsAndALanderAreRankedByTaskTimeAndEverySprintArrivalGetsItsBonus()
		{
			// The bonus assertions below show that the turnpoint flagged with sprint_goal_index 1
			// is NORTH, at turnpoint index 2.
			var c = new Comp(sprint: "sprint_goal_index='1'");
			c.Fly(1, 36, North, East, Goal);
			c.Fly(2, 30, North, East, Goal);
			// Pilot 3 stops at a point after NORTH instead of reaching goal, so it is the only one
			// with a positive missing distance.
			c.Fly(3, 32, North, (46.1, 8.10, 700));
			c.Fly(4, 28, North, East, Goal);
			c.CheckAll();
			c.Score();
			// Goal pilots 1, 2 and 4 take ranks 1 to 3 in task-time order, and the lander ranks
			// last behind all of them.
			Assert.Equal(new[] { "1", "2", "3", "4" }, new[] { 1, 2, 4, 3 }.Select(id => Res(c, id, "rank")));
			Assert.True(T(Res(c, 1, "tasktime")) < T(Res(c, 2, "tasktime")) && T(Res(c, 4, "tasktime")) < T(Res(c, 3, "tasktime")));
			Assert.True(double.Parse(Res(c, 3, "missingdistance"), System.Globalization.CultureInfo.InvariantCulture) > 0);
			// Arrivals at NORTH, the sprint turnpoint (index 2): 1, 3, 2, 4 get 60, 55, 50 and 45 s.
			Assert.Equal(new[] { "00:01:00", "00:00:55", "00:00:50", "00:00:45" },
				new[] { 1, 3, 2, 4 }.Select(id => c.Att(id, "FsResult/TbsBonusResult", "bonusTime_2")));
			// The bonus ranking follows arrival order at the sprint turnpoint, so pilot 3 ranks
			// second even though it never reached goal.
			Assert.Equal(new[] { "1", "2", "3", "4" }, new[] { 1, 3, 2, 4 }.Select(id => c.Att(id, "FsResult/TbsBonusResult", "totalBonusRank")));
			Assert.Equal("1", c.Task().SelectSingleNode("FsTaskScoreParams/@numberofsprintturnpoints").Value);
		}

		[Fact]
		public void PilotsWhoReachTheSprintTurnpointInTheSameSecondShareItsRankAndBonus()
		{
			// Unlike the first test, pilots 2 and 3 share the same second argument, and the sprint
			// results show they reach NORTH in the same second.
			var c = new Comp(sprint: "sprint_goal_index='1'");
			c.Fly(1, 36, North, East, Goal);
			c.Fly(2, 32, North, East, Goal);
			c.Fly(3, 32, North, (46.1, 8.10, 700));
			c.Fly(4, 28, North, East, Goal);
			c.CheckAll();
			c.Score();
			// Tied pilots share rank 2 and its 55 s bonus, and the next pilot takes rank 4 and 45
			// s, so the tie uses up a place.
			Assert.Equal(new[] { "1", "2", "2", "4" }, new[] { 1, 2, 3, 4 }.Select(id => c.Att(id, "FsResult/TbsBonusResult", "rank_2")));
			Assert.Equal(new[] { "00:01:00", "00:00:55", "00:00:55", "00:00:45" },
				new[] { 1, 2, 3, 4 }.Select(id => c.Att(id, "FsResult/TbsBonusResult", "bonusTime_2")));
		}

		[Fact]
		public void RaceTaskIsScoredFromTheStartGate()
		{
			var c = new Comp();
			((XmlElement)c.Task().SelectSingleNode("FsTaskDefinition")).SetAttribute("type", "RACE");
			c.Fly(1, 36, North, East, Goal);
			c.Fly(2, 30, North, East, Goal);
			c.Fly(3, 32, North, (46.1, 8.10, 700));
			c.CheckAll();
			c.Score();
			// In a RACE task every pilot starts at the gate, so started_ss equals the gate time
			// and the speed-section time exceeds an hour.
			Assert.Equal("2026-07-01T12:00:00+02:00", Res(c, 1, "started_ss"));
			Assert.Equal(new[] { "1", "2", "3" }, new[] { 1, 2, 3 }.Select(id => Res(c, id, "rank")));
			Assert.True(T(Res(c, 1, "ss_time")) > T("01:00:00"));
		}

		[Fact]
		public void WithNobodyInGoalTheFurthestMissedTurnpointBecomesAnAdHocGoal()
		{
			var c = new Comp();
			// Pilot 1 passes NORTH and lands further along the course, while pilot 2 never reaches
			// NORTH.
			c.Fly(1, 32, North, (46.1, 8.12, 700));
			c.Fly(2, 32, (46.05, 8.0, 700));
			c.CheckAll();
			c.Score();
			XmlElement td = (XmlElement)c.Task().SelectSingleNode("FsTaskDefinition");
			// Turnpoint 4 becomes both the ad hoc goal and ES, and only four distances to
			// turnpoints remain, so pilot 1 counts as finished with zero missing distance.
			Assert.Equal("4", td.GetAttribute("ad_hoc_goal_index"));
			Assert.Equal("4", td.GetAttribute("es"));
			Assert.Equal(4, c.Task().SelectNodes("FsTaskScoreParams/FsTaskDistToTp").Count);
			Assert.Equal("1", Res(c, 1, "rank"));
			Assert.NotEmpty(Res(c, 1, "finished_ss"));
			Assert.Equal("0", Res(c, 1, "missingdistance"));
			Assert.Equal("2", Res(c, 2, "rank"));
		}

		[Fact]
		public void InAStoppedTaskTheAltitudeBonusGivesDistanceAndAVirtualGoalTimeToPilotsStillFlying()
		{
			var c = new Comp(formula: "bonus_gr='4'", state: "STOPPED");
			c.Fly(1, 36, North, East, Goal);
			c.Fly(3, 32, North, (46.1, 8.10, 700));
			c.Stay = 60;
			// 2 km north of goal at 1200 m when the task stops at 13:30: 800 m above goal times 4 reaches it.
			c.Fly(2, 30, North, East, (46.018, 8.15, 1200));
			c.CheckAll();
			c.Score();
			// The scored distance is the course length the altitude bonus reaches, while
			// real_distance stays below 32 km.
			Assert.Equal("33.803", Res(c, 2, "distance"));
			Assert.True(double.Parse(Res(c, 2, "real_distance"), System.Globalization.CultureInfo.InvariantCulture) < 32);
			// Pilot 2 gets a virtual finish time that falls within five minutes after the stop.
			DateTimeOffset finish = DateTimeOffset.Parse(Res(c, 2, "finished_ss"));
			Assert.InRange(finish, DateTimeOffset.Parse("2026-07-01T13:30:00+02:00"), DateTimeOffset.Parse("2026-07-01T13:35:00+02:00"));
			// Pilot 2 was still airborne at the stop and pilot 3 was not, which is what decides
			// who gets the altitude bonus.
			Assert.Equal("False", Res(c, 2, "landed_before_stop"));
			Assert.Equal("True", Res(c, 3, "landed_before_stop"));
		}

		[Fact]
		public void ProgressBonusGoesInFullToTheSmallestLeadingCoefficientAndLessToTheOthers()
		{
			var c = new Comp(formula: "use_progress_bonus='True' progress_bonus_size='6'");
			c.Fly(1, 36, North, East, Goal);
			c.Fly(2, 30, North, East, Goal);
			c.Fly(3, 32, North, (46.1, 8.10, 700));
			c.CheckAll();
			c.Score();
			// 33.803 km of speed section at 6 s per km.
			Assert.Equal("00:03:23", c.Task().SelectSingleNode("FsTaskScoreParams/@maxprogressbonus").Value);
			// The 202.818 s product is stored as 203 s, and the leading pilot gets all of it.
			Assert.Equal("00:03:23", Res(c, 1, "progressbonus"));
			// A slower goal pilot gets a share strictly between zero and the maximum.
			Assert.InRange(T(Res(c, 2, "progressbonus")), TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(202));
			Assert.Equal("00:00:00", Res(c, 3, "progressbonus"));
			// Pilot 3 gets no progress bonus and ends with a larger iv than the leader.
			Assert.True(int.Parse(Res(c, 3, "iv")) > int.Parse(Res(c, 1, "iv")));
			// The task time is the speed-section time minus the progress bonus.
			Assert.Equal(T(Res(c, 2, "scored_ss_time")) - T(Res(c, 2, "progressbonus")), T(Res(c, 2, "tasktime")));
		}

		[Fact]
		public void RelativeAndAbsolutePenaltiesAreAddedToTheTaskTime()
		{
			var c = new Comp();
			c.Fly(1, 36, North, East, Goal);
			c.Fly(2, 30, North, East, Goal);
			c.Fly(3, 32, North, East, Goal);
			c.CheckAll();
			// Both penalties are appended after CheckAll and before Score, so scoring reads them
			// from the pilot elements.
			c.Pilot(2).InnerXml += "<FsResultPenalty penalty_relative='0.1' penalty_absolute='00:00:00' penalty_reason='r'/>";
			c.Pilot(3).InnerXml += "<FsResultPenalty penalty_relative='0' penalty_absolute='00:01:00' penalty_reason='a'/>";
			c.Score();
			TimeSpan max = T(c.Task().SelectSingleNode("FsTaskScoreParams/@maxtime").Value);
			TimeSpan pen = T(Res(c, 2, "penaltytime")), time = T(Res(c, 2, "tasktime"));
			// 10 % of the gap between the unpenalised time and the maximum time.
			Assert.Equal(Math.Round((max - (time - pen)).TotalSeconds * 0.1, MidpointRounding.AwayFromZero), pen.TotalSeconds);
			Assert.True(pen > TimeSpan.Zero);
			// An absolute penalty is copied into penaltytime unchanged.
			Assert.Equal("00:01:00", Res(c, 3, "penaltytime"));
			Assert.Equal("r", Res(c, 2, "penalty_reason"));
			Assert.Equal("00:00:00", Res(c, 1, "penaltytime"));
		}

		[Fact]
		public void CancelledTaskLeavesEveryRankZero()
		{
			var c = new Comp(state: "CANCELLED");
			c.Fly(1, 36, North, East, Goal);
			c.Fly(2, 30, North, East, Goal);
			c.CheckAll();
			c.Score();
			// When the task is cancelled, every pilot keeps rank 0 even after flying to goal.
			Assert.Equal("0", Res(c, 1, "rank"));
			Assert.Equal("0", Res(c, 2, "rank"));
		}

		[Fact]
		public void WithoutFlightDataScoringAsksForTheTracklogsToBeChecked()
		{
			var c = new Comp();
			// No CheckAll ran, so there is no flight data and ScoreTask returns false with an
			// explanatory message.
			Assert.False(c.Sf().ScoreTask(c.Fsdb, c.Task(), out string msg));
			Assert.Contains("You must re-check all tracklogs before you can score the task.", msg);
		}

		[Fact]
		public void ProgressBonusWithoutIv0InTheFlightDataIsRefusedWithAMessage()
		{
			var c = new Comp(formula: "use_progress_bonus='True'");
			// The flight data has a distance but no iv0 attribute, which the progress bonus needs.
			c.Pilot(1).InnerXml = "<FsFlightData distance='10.000'/>";
			string text = null;
			bool ok = true;
			// The message box text is saved and the box is closed so PreScoreTask can return.
			Dialogs.Answer(() => ok = c.Sf().PreScoreTask(c.Task()), (Dialogs.MessageBox, f => { text = Dialogs.Text(f); f.Close(); }));
			Assert.False(ok);
			Assert.Contains("re-check all the tracks", text);
		}

		[Fact]
		public void SprintsDialogNumbersTheTickedTurnpointsOnOkAndWritesNothingOnCancel()
		{
			var c = new Comp();
			Func<string[]> sprints = () => c.Task().SelectNodes("FsTaskDefinition/FsTurnpoint").Cast<XmlElement>().Select(t => t.GetAttribute("sprint_goal_index")).ToArray();
			using (var main = new Form())
			{
				main.Show();
				bool ok = true;
				// The first pass ticks a turnpoint and then cancels, so PreScoreTask returns false
				// and no sprint index is written.
				Dialogs.Answer(() => ok = c.Sf().PreScoreTask(c.Task()), (Dialogs.Named("FrmTbsSprints"), f =>
				{
					Dialogs.Get<CheckedListBox>(f, "ctr_TurnPointsList").SetItemChecked(2, true);
					Dialogs.Get<Button>(f, "ctr_cancel").PerformClick();
				}));
				Assert.False(ok);
				Assert.Equal(new[] { "", "", "", "", "" }, sprints());
				CheckedListBox list = null;
				bool[] afterAll = null;
				Dialogs.Answer(() => ok = c.Sf().PreScoreTask(c.Task()), (Dialogs.Named("FrmTbsSprints"), f =>
				{
					list = Dialogs.Get<CheckedListBox>(f, "ctr_TurnPointsList");
					// The buttons are found by their captions, including the & mnemonic.
					f.Controls.OfType<Button>().First(b => b.Text == "&All").PerformClick();
					afterAll = Enumerable.Range(0, 5).Select(i => list.GetItemCheckState(i) == CheckState.Checked).ToArray();
					f.Controls.OfType<Button>().First(b => b.Text == "C&lear").PerformClick();
					// Ticking items 2 and 3 numbers them 1 and 2 in list order.
					list.SetItemChecked(2, true);
					list.SetItemChecked(3, true);
					Dialogs.Ok(f);
				}));
				Assert.True(ok);
				// All ticks the turnpoints after SS up to ES; SS and those before stay out.
				Assert.Equal(new[] { false, false, true, true, true }, afterAll);
			}
			Assert.Equal(new[] { "", "", "1", "2", "" }, sprints());
		}
	}
}
