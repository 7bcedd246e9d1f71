// The host's part, in one short program: loads an fsdb file, builds Sf from the task's or the
// competition's FsScoreFormula, calls one ISf entry point, saves the file and prints what was written.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using WelviTro.FsFsdb;
using WelviTro.FsSf_TBS;
using WelviTro.IfSfInterface;

/// <summary>
/// Reads the fsdb path and a command word from the command line, runs that one command, and prints
/// the XML it wrote. Exit code 2 means a usage error, 1 means a failure, and 0 means success.
/// </summary>
static class Program
{
	/// <summary>
	/// Passed to the result builders and used again in the XPath that prints their output. The
	/// score command also stamps it on the task as resultId.
	/// </summary>
	const string ResultId = "official";

	/// <summary>
	/// Windows Forms expects a single-threaded apartment on the UI thread, and the formula and
	/// penalty commands open dialogs on it.
	/// </summary>
	[STAThread]
	static int Main(string[] args)
	{
		// Every command needs the fsdb path and a command word. Run reads any further arguments
		// for each command.
		if (args.Length < 2)
		{
			Console.WriteLine("usage: FsSfExample FSDB (formula | check TASK | score TASK | penalty TASK PILOT | taskresult TASK"
				+ " | compresult [DISCARD_FACTOR] | teamresult ATTRIBUTE | scorebacktime)");
			return 2;
		}
		// The host's main window: dialogs open over it.
		Form main = new Form { Text = "Competition host" };
		// The window is shown before Run, which passes it to ShowPenaltyForm as the owner.
		main.Show();
		try
		{
			// An exception from building the Fsdb or from any command is printed and becomes exit
			// code 1. The finally block closes the window on every path.
			return Run(new Fsdb(args[0]), args[1], args.Skip(2).ToArray(), main);
		}
		catch (Exception x)
		{
			Console.WriteLine(x.Message);
			return 1;
		}
		finally
		{
			main.Close();
		}
	}

	/// <summary>
	/// Reads the shared context once, then dispatches on the command. Branches that break out of
	/// the switch save the file; early returns (cancel, refusal, error, scorebacktime) leave it
	/// unsaved.
	/// </summary>
	static int Run(Fsdb fsdb, string command, string[] a, Form main)
	{
		XmlElement comp = fsdb.XE_FsCompetition();
		XmlElement compSf = (XmlElement)comp.SelectSingleNode("FsScoreFormula");
		// Ids of all tasks in document order. A task id that is not numeric makes int.Parse throw.
		int[] taskIds = comp.SelectNodes("FsTasks/FsTask").Cast<XmlElement>().Select(t => int.Parse(t.GetAttribute("id"))).ToArray();
		List<int> pilots = fsdb.Competition_Participants_Get_ids().Select(int.Parse).ToList();
		// The first extra argument counts as a task id only if it parses as an int. For example,
		// "score 3" gives 3, while "compresult 0.5" fails to parse and gives 0 and no task.
		int taskId = a.Length > 0 && int.TryParse(a[0], out int n) ? n : 0;
		XmlElement task = taskId > 0 ? fsdb.XE_FsTask(taskId) : null;
		// Sf is built from the task's formula when a task was named, and from the competition's
		// otherwise.
		XmlElement sfElement = task != null ? (XmlElement)task.SelectSingleNode("FsScoreFormula") : compSf;
		ISf sf = new Sf(false, false, false, sfElement);
		// For example, tasks 1, 2 and 4 give "1,2,4".
		string taskList = string.Join(",", taskIds);
		switch (command)
		{
			case "formula":
				// The editor works on a deep copy, so a cancelled dialog leaves the competition's
				// element untouched. Only on OK does the copy replace it.
				XmlElement clone = (XmlElement)compSf.CloneNode(true);
				if (!sf.EditScoreFormula(clone, 0, true))
				{
					Console.WriteLine("Cancelled: nothing written.");
					return 0;
				}
				comp.ReplaceChild(clone, compSf);
				Print(clone);
				break;
			case "check":
				var td = new FsTaskDefinition((XmlElement)task.SelectSingleNode("FsTaskDefinition"), sfElement, false);
				XmlElement st = (XmlElement)task.SelectSingleNode("FsTaskState");
				// A task without FsTaskState gets a default state.
				var ts = st != null ? new FsTaskState(st) : new FsTaskState();
				foreach (int id in pilots)
				{
					// Only pilots with a tracklog file in the task's folder are checked. Flight
					// data is printed only where CheckTracklog returns true.
					if (WelviTro.FsUtil.Util.FindTracklogFilePath(fsdb.GetTaskPath(taskId), id) != null
						&& sf.CheckTracklog(taskId, fsdb, td, ts, id, ""))
						Print(fsdb.XE_FsParticipant(taskId, id, false).SelectSingleNode("FsFlightData"));
				}
				break;
			case "score":
				// PreScoreTask must accept the task before ScoreTask runs. Either failing returns
				// 1 before anything is saved.
				if (!sf.PreScoreTask(task))
				{
					Console.WriteLine("PreScoreTask refused: task not scored.");
					return 1;
				}
				if (!sf.ScoreTask(fsdb, task, out string msg))
				{
					Console.WriteLine(msg);
					return 1;
				}
				task.SetAttribute("resultId", ResultId);
				Print(task.SelectSingleNode("FsTaskScoreParams"));
				foreach (XmlNode r in task.SelectNodes("FsParticipants/FsParticipant/FsResult"))
					Print(r.ParentNode);
				break;
			case "penalty":
				int pilot = int.Parse(a[1]);
				// The name comes from the competition's participant list, not the task's.
				var tp = new TaskParticipant(new CompParticipant { Id = pilot,
					Name = ((XmlElement)comp.SelectSingleNode("FsParticipants/FsParticipant[@id='" + pilot + "']")).GetAttribute("name") });
				// tp and fsdb are passed by ref, so the form may replace either. The print reads
				// the fsdb as it is after the call.
				if (!sf.ShowPenaltyForm(taskId, ref tp, ref fsdb, main))
				{
					Console.WriteLine("Cancelled: nothing written.");
					return 0;
				}
				Print(fsdb.XE_FsParticipant(taskId, pilot, false));
				break;
			case "taskresult":
				sf.CreateTaskResults(fsdb, taskId, pilots, ResultId, "Task " + taskId);
				Print(task.SelectSingleNode("FsTaskResults/FsTaskResult[@id='" + ResultId + "']"));
				break;
			case "compresult":
				// Invariant culture makes "0.25" parse the same on any locale. With no argument
				// the discard factor is 0.
				decimal discard = a.Length > 0 ? decimal.Parse(a[0], System.Globalization.CultureInfo.InvariantCulture) : 0;
				sf.CreateCompetitionResults(fsdb, taskIds, taskList, pilots, ResultId, "Overall", 0, false, discard);
				Print(comp.SelectSingleNode("FsCompetitionResults/FsCompetitionResult[@id='" + ResultId + "']"));
				break;
			case "teamresult":
				sf.CreateTeamResults(fsdb, taskIds, taskList, 1, 2, a[0], "Teams by " + a[0]);
				// The new result is looked up with the attribute name as its id, quoted for XPath.
				Print(comp.SelectSingleNode("FsTeamResults/FsTeamResult[@id=" + WelviTro.FsUtil.Util.GetXPathString(a[0]) + "]"));
				break;
			case "scorebacktime":
				// This command only reads from Sf, so it returns without saving.
				Console.WriteLine("score-back time: " + sf.GetForcedScoreBackTime(true, null) + " min; flight factory: " + sf.GetFlightFactory().GetType().Name);
				return 0;
			default:
				Console.WriteLine("unknown command: " + command);
				return 2;
		}
		fsdb.Save();
		return 0;
	}

	/// <summary>
	/// Writes the node as indented XML without a declaration, then ends the line. CloseOutput is
	/// false by default, so disposing the writer flushes it but leaves Console.Out open for later
	/// prints.
	/// </summary>
	static void Print(XmlNode xn)
	{
		var settings = new XmlWriterSettings { Indent = true, IndentChars = "  ", OmitXmlDeclaration = true };
		using (var w = XmlWriter.Create(Console.Out, settings))
			xn.WriteTo(w);
		Console.WriteLine();
	}
}
