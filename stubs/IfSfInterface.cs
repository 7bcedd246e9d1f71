// Stand-in for the host program's library WelviTro.IfSfInterface: what the host calls on a scoring formula.
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using WelviTro.FsFsdb;

namespace WelviTro.IfSfInterface
{
	public interface ISf
	{
		bool EditScoreFormula(XmlElement xe_sf_clone, int fai_sanctioning, bool is_pg_comp);
		void ChangeFaiSanctioning(XmlElement xe_sf, int fai_sanctioning);
		bool CheckTracklog(int task_id, Fsdb fsdb, FsTaskDefinition td, FsTaskState ts, int participantId, string participantNote);
		bool PreScoreTask(XmlElement xe_t);
		bool ScoreTask(Fsdb fsdb, XmlElement xe_t, out string msg);
		bool ShowPenaltyForm(int taskId, ref TaskParticipant tp, ref Fsdb fsdb, Control parent);
		void CreateTaskResults(Fsdb fsdb, int task_id, List<int> filter, string resultId, string title);
		void CreateCompetitionResults(Fsdb fsdb, int[] task_ids, string taskList, List<int> filter, string resultId, string title, int top, bool normalize_1000, decimal discard_factor);
		void CreateTeamResults(Fsdb fsdb, int[] task_ids, string taskList, int first_to_count, int team_score_size, string resultId, string title);
		int GetForcedScoreBackTime(bool is_pg_comp, ListBox.ObjectCollection start_gates);
		IFlightFactory GetFlightFactory();
	}

	public interface IFlightFactory
	{
		IFlight GetFlight(FsTaskDefinition task_def, FsTaskState task_state, ITracklog tracklog);
	}

	public interface IFlight
	{
	}

	public interface ITracklog
	{
	}
}
