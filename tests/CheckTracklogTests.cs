/*
 * Each test builds its own Comp, puts tracklogs in the task folder either with Fly or by writing
 * files by hand, runs CheckAll, and then reads back the FsFlightData each pilot got. The test
 * reads attributes with Att and the crossing elements under Pilot. The last two tests also show
 * how KML logs, unreadable files and unknown extensions are handled.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using static WelviTro.FsSf_TBS.Tests.Comp;

namespace WelviTro.FsSf_TBS.Tests
{
	/// <summary>Checking a pilot's tracklog writes FsFlightData with the crossings.</summary>
	public class CheckTracklogTests
	{
		[Fact]
		public void GoalPilotGetsFullDistanceSpeedSectionTimesAndEveryCrossing()
		{
			var c = new Comp();
			c.Fly(1, 36, North, East, Goal);
			c.CheckAll();
			Assert.Equal("33.803", c.Att(1, "FsFlightData", "distance"));
			Assert.Equal("1", c.Att(1, "FsFlightData", "reached_goal"));
			Assert.Equal("2026-07-01T12:11:39+02:00", c.Att(1, "FsFlightData", "started_ss"));
			Assert.NotEmpty(c.Att(1, "FsFlightData", "finished_ss"));
			Assert.NotNull(c.Att(1, "FsFlightData", "iv0"));
			// Only crossings that carry a time attribute are counted, so this checks that each
			// crossing was given a time, not merely that an element was written.
			Assert.Equal(5, c.Pilot(1).SelectNodes("FsFlightData/FsTurnpointCrossings/*[@time]").Count);
			Assert.Equal("", c.Att(1, "FsFlightData", "warning"));
		}

		[Fact]
		public void PilotLandingShortOfATurnpointGetsItAsFirstMissedWithTheClosestDistanceToItsCentre()
		{
			var c = new Comp();
			// The last fix is a raw (lat, lon, altitude) tuple instead of a named point, so the
			// flight ends there, short of the next turnpoint.
			c.Fly(1, 32, North, (46.1, 8.10, 700));
			c.CheckAll();
			XmlElement x = (XmlElement)c.Pilot(1).SelectSingleNode("FsFlightData/FsTurnpointCrossings");
			Assert.Equal("3", x.GetAttribute("indexOfFirstMissedTp"));
			// The landing, 0.05 degrees of longitude west of EAST, is 3.86 km from its centre.
			Assert.InRange(int.Parse(x.GetAttribute("distanceToFirstMissedTpCenter")), 3830, 3880);
			Assert.Equal(3, x.SelectNodes("*").Count);
			Assert.Equal("0", c.Att(1, "FsFlightData", "reached_goal"));
			// The inline pattern treats a missing finished_ss and an empty one alike as null, so
			// either counts as no finish.
			Assert.Null(c.Att(1, "FsFlightData", "finished_ss") is string s && s.Length > 0 ? s : null);
		}

		[Fact]
		public void InAStoppedTaskTheAltitudeBonusCarriesAPilotOutOfTheExitCylinderAfterTheStart()
		{
			// START (2.5 km) and EXIT (5 km) share a centre; the pilot is 3 km out at about 2200 m when
			// the task stops: 1800 m above goal times 4 is 7.2 km, enough to leave EXIT, not to reach GOAL.
			string course = "<FsTurnpoint id='LAUNCH' lat='46.0' lon='8.0' radius='400' altitude='1500' open='@11:00:00+02:00' close='@13:00:00+02:00'/>"
				+ "<FsTurnpoint id='START' lat='46.0' lon='8.0' radius='2500' altitude='1500' open='@12:00:00+02:00' close='@14:00:00+02:00'/>"
				+ "<FsTurnpoint id='EXIT' lat='46.0' lon='8.0' radius='5000' altitude='1500' open='@12:00:00+02:00' close='@18:00:00+02:00'/>"
				+ "<FsTurnpoint id='GOAL' lat='46.1' lon='8.0' radius='400' altitude='400' open='@12:00:00+02:00' close='@18:00:00+02:00'/>";
			var c = new Comp(formula: "bonus_gr='4'", state: "STOPPED", course: course);
			// A single fix 0.0315 degrees of latitude north of the shared centre is about 3.5 km
			// out, between START's 2.5 km radius and EXIT's 5 km radius.
			c.Fly(1, 1, (46.0315, 8.0, 2000));
			c.CheckAll();
			XmlElement x = (XmlElement)c.Pilot(1).SelectSingleNode("FsFlightData/FsTurnpointCrossings");
			// Counting from 0 at LAUNCH, index 2 is EXIT and index 3 is GOAL. Without the bonus
			// the pilot is still inside EXIT. With the bonus, EXIT counts as left and GOAL becomes
			// the first missed turnpoint.
			Assert.Equal("2", x.GetAttribute("indexOfFirstMissedTp"));
			Assert.Equal("True", x.GetAttribute("firstMissedTpIsExit"));
			Assert.Equal("3", x.GetAttribute("indexOfFirstMissedTpWithAltBonus"));
			Assert.Equal("False", x.GetAttribute("firstMissedTpWithAltBonusIsExit"));
			// The pilot is still in the air when the task stops, so it did not land before the
			// deadline.
			Assert.Equal("0", c.Att(1, "FsFlightData", "landed_before_deadline"));
		}

		[Fact]
		public void KmlLogIsCheckedAndWarnedOfMissingBaroAltitude()
		{
			var c = new Comp();
			string igc = Igc(new System.DateTime(2026, 7, 1, 9, 30, 0), 36, new[] { North, East, Goal });
			// Each IGC B record is cut by fixed columns into time, latitude, longitude and the
			// GNSS altitude, and the pressure altitude is dropped. Degrees and thousandths of
			// minutes become decimal degrees, so the minutes field 03000 gives 3000 / 60000 =
			// 0.05. Longitude is written first, as KML expects. The hemisphere letters are
			// ignored.
			var fixes = igc.Split('\n').Where(l => l.StartsWith("B")).Select(l => string.Format(System.Globalization.CultureInfo.InvariantCulture,
				"<when>2026-07-01T{0}:{1}:{2}Z</when><gx:coord>{3} {4} {5}</gx:coord>", l.Substring(1, 2), l.Substring(3, 2), l.Substring(5, 2),
				int.Parse(l.Substring(15, 3)) + int.Parse(l.Substring(18, 5)) / 60000.0, int.Parse(l.Substring(7, 2)) + int.Parse(l.Substring(9, 5)) / 60000.0, l.Substring(30, 5)));
			File.WriteAllText(Path.Combine(c.Dir, "t1", "2_pilot.kml"), "<kml xmlns:gx='x'><gx:Track>" + string.Concat(fixes) + "</gx:Track></kml>");
			c.CheckAll();
			// The file named 2_pilot.kml ends up as pilot 2's tracklog.
			Assert.Equal("2_pilot.kml", c.Att(2, "FsFlightData", "tracklog_filename"));
			Assert.Equal("33.803", c.Att(2, "FsFlightData", "distance"));
			// With only GNSS altitudes in the KML, the check warns instead of refusing the log.
			Assert.Equal("No baro altitude!", c.Att(2, "FsFlightData", "warning"));
		}

		[Fact]
		public void UnreadableLogGivesAMessageAndNoFlightDataWhileTheOthersAreChecked()
		{
			var c = new Comp();
			// The first file has the igc extension but no tracklog in it. The second has an
			// extension that is not read.
			File.WriteAllText(Path.Combine(c.Dir, "t1", "1.igc"), "not a tracklog");
			File.WriteAllText(Path.Combine(c.Dir, "t1", "2.txt"), "B...");
			c.Fly(3, 36, (N.lat, N.lon, 1900));
			string text = "";
			// Dialogs.Answer runs CheckAll and answers the two message boxes in the order given.
			// It gathers their text and closes each box so that checking can go on.
			Dialogs.Answer(() => c.CheckAll(),
				(Dialogs.MessageBox, f => { text += Dialogs.Text(f); f.Close(); }),
				(Dialogs.MessageBox, f => { text += Dialogs.Text(f); f.Close(); }));
			Assert.Contains("Could not process", text);
			Assert.Contains("Unknown file extension", text);
			Assert.Null(c.Pilot(1).SelectSingleNode("FsFlightData"));
			Assert.Null(c.Pilot(2).SelectSingleNode("FsFlightData"));
			Assert.NotNull(c.Pilot(3).SelectSingleNode("FsFlightData"));
		}
	}
}
