/*
 * These tests cover the settings of the scoring formula with id TBS. They drive its two dialogs
 * through Dialogs and convert a version 2.0 element to the current attributes. They also check the
 * defaults for hang gliding and paragliding, and the answers the formula gives to host queries.
 * Each formula element is built from an attribute string, so a test states exactly which settings
 * are stored.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using WelviTro.FsFsdb;
using WelviTro.FsTaskFlight;
using Xunit;

namespace WelviTro.FsSf_TBS.Tests
{
	/// <summary>The formula's settings and the host's queries.</summary>
	public class FormulaTests
	{
		/// <summary>
		/// The FsScoreFormula is wrapped in an FsCompetition so that the element has a parent and
		/// an owner document, and only the element is returned.
		/// </summary>
		static XmlElement Formula(string atts)
		{
			var d = new XmlDocument();
			d.LoadXml("<FsCompetition><FsScoreFormula id='TBS' " + atts + "/></FsCompetition>");
			return (XmlElement)d.DocumentElement.FirstChild;
		}

		[Fact]
		public void DialogsShowTheStoredValuesAndStoreTheEditedOnesOnOk()
		{
			XmlElement sf = Formula("tbs_version='2.5.1' max_task_speed='38' score_back_time='5'");
			decimal shownSpeed = 0, shownBackTime = 0;
			bool ok = false;
			// The windows are handled in order. The main form is read and changed, and its
			// advanced button is clicked through BeginInvoke, which queues the click to run after
			// this handler returns. Next the advanced form is changed and confirmed, and last the
			// main form is confirmed.
			Dialogs.Answer(() => ok = new Sf(false, false, false, sf).EditScoreFormula(sf, 0, true),
				(Dialogs.Named("FrmTbsScoringFormula"), f =>
				{
					shownSpeed = Dialogs.Get<NumericUpDown>(f, "ctr_maxTaskSpeed").Value;
					Dialogs.Get<NumericUpDown>(f, "ctr_maxTaskSpeed").Value = 45;
					f.BeginInvoke((Action)(() => Dialogs.Get<Button>(f, "ctr_advanced").PerformClick()));
				}),
				(Dialogs.Named("FrmTbsAdvancedSettings"), f =>
				{
					shownBackTime = Dialogs.Get<NumericUpDown>(f, "ctr_scoreBackTime").Value;
					Dialogs.Get<NumericUpDown>(f, "ctr_scoreBackTime").Value = 7;
					Dialogs.Get<CheckBox>(f, "ctr_noDiscardOnLastDay").Checked = true;
					Dialogs.Get<ComboBox>(f, "ctr_scoringAltitude").SelectedItem = "GPS";
					Dialogs.Ok(f);
				}),
				(Dialogs.Named("FrmTbsScoringFormula"), Dialogs.Ok));
			Assert.True(ok);
			Assert.Equal(38, shownSpeed);
			Assert.Equal(5, shownBackTime);
			Assert.Equal("45", sf.GetAttribute("max_task_speed"));
			Assert.Equal("7", sf.GetAttribute("score_back_time"));
			Assert.Equal("True", sf.GetAttribute("no_discard_on_last_day"));
			Assert.Equal("GPS", sf.GetAttribute("scoring_altitude"));
			// An Sf built afresh from the same element reports the edited score back time of 7,
			// not the former 5.
			Assert.Equal(7, new Sf(false, false, false, sf).GetForcedScoreBackTime(true, null));
		}

		[Fact]
		public void CancelLeavesTheFormulaAsItWas()
		{
			XmlElement sf = Formula("max_task_speed='38'");
			bool ok = true;
			Dialogs.Answer(() => ok = new Sf(false, false, false, sf).EditScoreFormula(sf, 0, true),
				(Dialogs.Named("FrmTbsScoringFormula"), f =>
				{
					Dialogs.Get<NumericUpDown>(f, "ctr_maxTaskSpeed").Value = 45;
					// The OuterXml compare below shows that cancelling after an edit adds and
					// changes nothing, not even an attribute.
					Dialogs.Get<Button>(f, "ctr_cancel").PerformClick();
				}));
			Assert.False(ok);
			Assert.Equal("<FsScoreFormula id=\"TBS\" max_task_speed=\"38\" />", sf.OuterXml);
		}

		[Fact]
		public void Version20DistanceIsConvertedToAnAltitudeAndStoredAtTheCurrentVersion()
		{
			XmlElement sf = Formula("tbs_version='2.0' dist_launch_landing='10' min_dist_offset='2' bonus_gr='4'");
			var p = new TbsScoringFormulaParameter(sf);
			// (10 + 2) km * 1000 / (2 * 4) = 1500 m, so Min_dist = ceil(1500 * 2 * 4 / 1000) = 12 km.
			Assert.Equal(1500, p.AltitudeDifferenceLaunchLanding);
			Assert.Equal(12, p.Min_dist);
			p.Store();
			// Store writes the current version and the converted altitude, and it drops the old
			// distance attribute.
			Assert.Equal("2.5.1", sf.GetAttribute("tbs_version"));
			Assert.Equal("1500", sf.GetAttribute("altitude_difference_launch_landing"));
			Assert.False(sf.HasAttribute("dist_launch_landing"));
		}

		[Fact]
		public void HangGlidingAndParaglidingGetTheirOwnDefaults()
		{
			// Both formulas are empty, so every value comes from the defaults; the last argument
			// true gives the paragliding ones. Min_dist is a double, so it is cast to compare it
			// with the other values.
			var hg = new TbsScoringFormulaParameter(Formula(""), 0, false);
			var pg = new TbsScoringFormulaParameter(Formula(""), 0, true);
			Assert.Equal(new[] { 60, 5, 8 }, new[] { hg.MaxTaskSpeed, hg.Bonus_GR, (int)hg.Min_dist });
			Assert.Equal(new[] { 40, 4, 7 }, new[] { pg.MaxTaskSpeed, pg.Bonus_GR, (int)pg.Min_dist });
		}

		[Fact]
		public void HostQueriesAreAnsweredFromTheFormula()
		{
			var c = new Comp(formula: "score_back_time='9'");
			XmlElement sfe = (XmlElement)c.Task().SelectSingleNode("FsScoreFormula");
			Sf sf = c.Sf();
			Assert.Equal(9, sf.GetForcedScoreBackTime(false, null));
			string before = sfe.OuterXml;
			// Changing the FAI sanctioning must leave this formula element exactly as it was.
			sf.ChangeFaiSanctioning(sfe, 2);
			Assert.Equal(before, sfe.OuterXml);
			var td = new FsTaskDefinition((XmlElement)c.Task().SelectSingleNode("FsTaskDefinition"), sfe, false);
			// A one-fix tracklog, read with the standard pressure of 1013.25 hPa, and a default
			// task state are enough for the factory to return a TbsFlight.
			Tracklog tl = Tracklog.ParseIgcLog(Comp.Igc(new DateTime(2026, 7, 1, 9, 30, 0), 30, new[] { (Comp.N.lat, Comp.N.lon, 1500) }), 1013.25f);
			Assert.IsType<TbsFlight>(sf.GetFlightFactory().GetFlight(td, new FsTaskState(), tl));
		}
	}
}
