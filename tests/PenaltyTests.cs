/*
 * Show opens the penalty dialog for one pilot of task 1 and hands the form to a callback that
 * fills it in and closes it. It returns whether the dialog was confirmed, together with the
 * participant as the dialog left it. The tests then read the pilot's FsResultPenalty element.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using WelviTro.FsFsdb;
using Xunit;

namespace WelviTro.FsSf_TBS.Tests
{
	/// <summary>A penalty or bonus given through the dialog.</summary>
	public class PenaltyTests
	{
		/// <summary>
		/// t and fsdb are locals because ShowPenaltyForm takes them by ref. t is copied to tp after
		/// the call, so the test sees whatever participant the dialog handed back.
		/// </summary>
		static bool Show(Comp c, int id, Action<Form> answer, out TaskParticipant tp)
		{
			var t = new TaskParticipant(new CompParticipant { Id = id, Name = "P" + id });
			Fsdb fsdb = c.Fsdb;
			bool ok = false;
			Dialogs.Answer(() => ok = c.Sf().ShowPenaltyForm(1, ref t, ref fsdb, null), (Dialogs.Named("FrmTbsPenalty"), answer));
			tp = t;
			return ok;
		}

		[Fact]
		public void BonusAndReasonAreStoredAndTheTaskResultsRemoved()
		{
			var c = new Comp();
			// Both pilots get an FsResult, so the count below shows that the results of the whole
			// task are removed, not just those of the pilot given the bonus.
			c.Pilot(1).InnerXml = "<FsFlightData distance='10.000'/><FsResult tasktime='01:00:00'/>";
			c.Pilot(2).InnerXml = "<FsFlightData distance='10.000'/><FsResult tasktime='01:00:00'/>";
			string title = null;
			Assert.True(Show(c, 1, f =>
			{
				title = f.Text;
				Dialogs.Get<NumericUpDown>(f, "ctr_bonus_penalty_minutes").Value = 2;
				Dialogs.Get<NumericUpDown>(f, "ctr_bonus_penalty_seconds").Value = 30;
				Dialogs.Get<RadioButton>(f, "rb_bonus").Checked = true;
				Dialogs.Get<TextBox>(f, "ctr_PenaltyReason").Text = "helped a pilot";
				Dialogs.Ok(f);
			}, out TaskParticipant tp));
			Assert.Equal("Bonus / Penalty: 1 P1", title);
			XmlElement pen = (XmlElement)c.Pilot(1).SelectSingleNode("FsResultPenalty");
			Assert.Equal("0", pen.GetAttribute("penalty_relative"));
			// A bonus of 2 min 30 s is stored as a negative absolute time. The participant gets
			// the same 2 * 60 + 30 = 150 seconds with a minus sign.
			Assert.Equal("-00:02:30", pen.GetAttribute("penalty_absolute"));
			Assert.Equal("helped a pilot", pen.GetAttribute("penalty_reason"));
			Assert.Equal(0, c.Task().SelectNodes("FsParticipants/FsParticipant/FsResult").Count);
			Assert.Equal(-150, tp.Penalty_points);
			Assert.Equal("helped a pilot", tp.PenaltyReason);
		}

		[Fact]
		public void ZeroPenaltyRemovesTheElement()
		{
			var c = new Comp();
			c.Pilot(1).InnerXml = "<FsResultPenalty penalty_relative='0.1' penalty_absolute='00:01:00' penalty_reason='x'/>";
			Assert.True(Show(c, 1, f =>
			{
				// The stored relative value 0.1 is shown as 10, so the form works in percent.
				Assert.Equal(10, Dialogs.Get<NumericUpDown>(f, "ctr_RelativePenalty").Value);
				// With both relative and absolute set to zero, the element is removed rather than
				// kept holding zeros.
				Dialogs.Get<NumericUpDown>(f, "ctr_RelativePenalty").Value = 0;
				Dialogs.Get<NumericUpDown>(f, "ctr_bonus_penalty_minutes").Value = 0;
				Dialogs.Ok(f);
			}, out TaskParticipant tp));
			Assert.Null(c.Pilot(1).SelectSingleNode("FsResultPenalty"));
		}

		[Fact]
		public void OldPenaltyOnTheFlightDataIsMigratedAndShown()
		{
			var c = new Comp();
			c.Pilot(1).InnerXml = "<FsFlightData distance='10.000' penalty_relative='0.2' penalty_absolute='00:01:00' penalty_reason='old'/>";
			decimal shown = 0;
			Assert.False(Show(c, 1, f =>
			{
				shown = Dialogs.Get<NumericUpDown>(f, "ctr_RelativePenalty").Value;
				Dialogs.Get<Button>(f, "ctr_cancel").PerformClick();
			}, out TaskParticipant tp));
			// The penalty still kept on FsFlightData is moved to FsResultPenalty when the dialog
			// opens. The form shows 0.2 as 20, and the moved values stay even though the dialog
			// was cancelled.
			Assert.Equal(20, shown);
			XmlElement pen = (XmlElement)c.Pilot(1).SelectSingleNode("FsResultPenalty");
			Assert.Equal("0.2", pen.GetAttribute("penalty_relative"));
			Assert.Equal("00:01:00", pen.GetAttribute("penalty_absolute"));
			Assert.Equal("old", pen.GetAttribute("penalty_reason"));
		}
	}
}
