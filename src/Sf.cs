/*
 * Scores a single task with a time-based formula and builds the result elements that task, team
 * and competition listings read. Tracklogs are parsed into flights, and each flight's distances,
 * speed section times, leading integral and turnpoint crossings are stored as flight data in the
 * task XML. ScoreTask then loads that data into participants, derives task-wide parameters, sprint
 * bonuses, progress bonuses and penalties, and writes each pilot's result back. The fields
 * _taskDefinition, _taskState, _participants and _taskScoreParams are shared by these steps, so
 * LoadTask must run before LoadAllParticipants, and both must run before the calculations, whose
 * order ScoreTask fixes. The best time is the smallest task time, and team and competition totals
 * are ranked lowest first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.XPath;


using WelviTro.FsFsdb;
using WelviTro.FsUtil;
using WelviTro.FsSfGAP2;
using WelviTro.IfSfInterface;
using WelviTro.FsTaskFlight;
using WelviTro.FsUiElements;
using System.Xml.Schema;

namespace WelviTro.FsSf_TBS
{
	/// <summary>
	/// Builds on Gap for the flight-check flags and score formula parameter, and implements ISf for
	/// checking tracklogs, scoring tasks and building results. Scoring state lives in the fields
	/// below and is rebuilt from the task XML on each ScoreTask or CreateTaskResults call.
	/// </summary>
	public class Sf : Gap, ISf
	{
		#region Fields based on result taken from FSDB
		/// <summary>
		/// Built by LoadTask from the FsTaskDefinition and FsScoreFormula elements. ScoreTask
		/// clears its ad-hoc goal and may define a new one, and the sprint, virtual-time and
		/// turnpoint-array code reads the result.
		/// </summary>
		protected TbsTaskDefinition		_taskDefinition = null;
		/// <summary>
		/// Read from FsTaskState when that element is present; otherwise a default FsTaskState is
		/// used. Its stopped and cancelled flags decide bonus distance, virtual turnpoint times,
		/// progress bonus and ranking.
		/// </summary>
		protected FsTaskState			_taskState = null;
		/// <summary>
		/// Replaced as a whole by LoadAllParticipants. Sprint scoring, main ranking and
		/// WriteScoringToXml each sort it in place, so the order is only meaningful right after the
		/// last sort.
		/// </summary>
		protected List<TbsParticipant>	_participants = null;
		/// <summary>
		/// A fresh object is created on every CalculateScoringParameter call. Before the first call
		/// it is null, which CalculateVirtualTpTimes checks before using it.
		/// </summary>
		protected TbsTaskScoreParams	_taskScoreParams = null;
		#endregion

		#region Fields based on state
		/// <summary>
		/// Parsed from the task element's id attribute in LoadAllParticipants. RecheckTracklogs and
		/// CompleteLeadingCalculation use it to find the task and its tracklog folder.
		/// </summary>
		private int						_taskId;
		/// <summary>
		/// Parsed in the constructor and null when no formula element was given. The scoring code
		/// dereferences it without a check, so scoring needs a formula element at construction.
		/// </summary>
		private TbsScoringFormulaParameter _tbsParameter		= null;
		#endregion

		#region Constructor
		/// <summary>
		/// Hands the base class its own TbsScoringFormulaParameter and parses a second instance
		/// from the same element for _tbsParameter. Goal-if-ESS is then switched off for stopped
		/// tasks, and GetFlightFactory passes that flag on to every flight.
		/// </summary>
		public Sf(
			bool useTracklogFilter,
			bool ignoreMissingTracklogpointsInsideFirstTurnpoint,
			bool writeTimeDistanceGraphToFile,
			XmlElement xe_SfScoringFormula) :
			base(
				useTracklogFilter,
				ignoreMissingTracklogpointsInsideFirstTurnpoint,
				writeTimeDistanceGraphToFile,
				xe_SfScoringFormula != null ? new TbsScoringFormulaParameter(xe_SfScoringFormula, 0, true) : null
				)
		{
			_tbsParameter = xe_SfScoringFormula != null ? new TbsScoringFormulaParameter(xe_SfScoringFormula, 0, true) : null;
			_allow_goal_if_ess_in_stopped_task = false;
		}
		#endregion

		#region ISf Members
		/// <summary>
		/// Opens the formula dialog on the element it is given and disposes of the form through the
		/// using block. Returns true only when the dialog closes with OK, so any other close
		/// reports no change.
		/// </summary>
		public virtual bool EditScoreFormula(XmlElement xe_sf_clone, int fai_sanctioning, bool is_pg_comp)
		{
			using (FrmTbsScoringFormula f = new FrmTbsScoringFormula(xe_sf_clone, fai_sanctioning, is_pg_comp))
			{
				if (f.ShowDialog() != DialogResult.OK)
				{
					return false;
				}
				return true;
			}
		}
		public override void ChangeFaiSanctioning(XmlElement xe_sf, int fai_sanctioning)
		{
			// Ignore changes in fai_sanctioning here
		}
		/// <summary>
		/// Entry point for a first check. It passes isRecheck false, which is what lets the
		/// first-start standard for leading points apply.
		/// </summary>
		public bool CheckTracklog(int task_id, Fsdb fsdb, FsTaskDefinition td, FsTaskState ts, int participantId, string participantNote)
		{
			return CheckTracklog(task_id, fsdb, td, ts, participantId, participantNote, false);
		}
		/// <summary>
		/// Finds the participant's tracklog, parses it by extension, builds a flight through the
		/// factory, computes the time-distance graph and iv0, and stores everything through fsdb
		/// together with the turnpoint crossings and an altitude warning. Returns true only when a
		/// flight was built and stored. It returns false when there is no file, when parsing failed
		/// (a message box is shown) or when storing failed.
		/// </summary>
		private bool CheckTracklog(int task_id, Fsdb fsdb, FsTaskDefinition td, FsTaskState ts, int participantId, string participantNote, bool isRecheck)
		{
			bool ok = false;
			TbsScoringFormulaParameter sp = _tbsParameter;
			string taskPath = fsdb.GetTaskPath(task_id);

			// Upper bound for the stored distance, taken in the same unit as flight.Distance,
			// against which it is compared.
			double task_flown_distance = td.TaskDistance;

			TbsFlight flight = null;

			Time fs_speed_section_times_start = null,
				fs_speed_section_times_end = null,
				finished_task = null;

			short fs_speed_section_altitudes_end = 0;
			string tracklogFileName = "";
			// Stays 0 when the graph is empty. LoadParticipant reads it back, and
			// CompleteLeadingCalculation only extends values above 0.
			int iv0 = 0;

			// A null path means no tracklog was found. The flight then stays null and nothing is
			// written for this pilot.
			string tracklogFilePath = Util.FindTracklogFilePath(taskPath, participantId);
			if (tracklogFilePath != null)
			{
				tracklogFileName = Path.GetFileName(tracklogFilePath);

				try
				{
					Tracklog tl = null;
					// The extension test is done on the lower-cased path, so ".IGC" and ".KML"
					// also match. Any other extension throws, and the catch below reports it.
					if (tracklogFilePath.ToLower().EndsWith(".kml"))
					{
						tl = Tracklog.ParseKmlLog(File.ReadAllText(tracklogFilePath), (float)td.QnhSetting);
					}
					else if (tracklogFilePath.ToLower().EndsWith(".igc"))
					{
						tl = Tracklog.ParseIgcLog(File.ReadAllText(tracklogFilePath), (float)td.QnhSetting);
					}
					else
					{
						throw new ApplicationException("Unknown file extension. Only know of .kml (GpsDump kml) and .igc.");
					}
					// The cast needs the factory to return TbsFlight. An InvalidCastException
					// would land in the general catch below like any parse error.
					flight = (TbsFlight)GetFlightFactory().GetFlight(td, ts, tl);
				}
				catch (System.Threading.ThreadAbortException)
				{
					throw;
				}
				catch (Exception x)
				{
					// The error is shown but not rethrown. flight stays null, so the method goes
					// on to return false.
					MessageBox.Show("Could not process '" + tracklogFilePath + "'\r\n" + x.ToString());
				}
			}
			if (flight != null)
			{				
				// The first-start standard is used only when leading points are on, the formula
				// does not ask for the first pilot's start time, and this is a first check.
				// Rechecks after an ad-hoc goal always pass false.
				bool use_first_start_standard = sp.Use_leading_points && !sp.Use_first_pilot_start_time_for_LC && !isRecheck;
				List<TimeDist> t = flight.CalculateFlownDistanceAndTimeDistanceGraph(true, use_first_start_standard, null);

				if (t.Count > 0)
				{
					if (_writeTimeDistanceGraphToFile)
					{
						GetLeadingCalculator().WriteTimeDistanceGraphToFile(t, tracklogFilePath);
					}
					// The leading calculator derives iv0 from the speed section distance and the
					// graph. It is stored as the iv0 attribute, and PreScoreTask treats the
					// presence of that attribute as the sign that the tracks were checked with
					// leading support.
					iv0 = GetLeadingCalculator().CalculateIv(td.SpeedSectionDistance, t);
				}

				double distance = flight.Distance;
				// The distance is capped at the task distance, and speed section times are
				// recorded, in race and elapsed-time tasks alike.
				if (distance > task_flown_distance)
				{
					// For example, with a task distance of 80000 and a flown distance of 82000,
					// the stored distance is 80000.
					distance = task_flown_distance;
				}
				fs_speed_section_times_start = flight.StartOfSpeedSectionTime;
				fs_speed_section_times_end   = flight.EndOfSpeedSectionTime;
				fs_speed_section_altitudes_end = flight.EndOfSpeedSectionAltitude;
				// With no last counting point, finished_task stays null and is stored that way.
				if (flight.LastCountingTracklogPoint != null)
				{
					finished_task = flight.LastCountingTracklogPoint.Time;
				}
				try
				{
					// Stores the whole flight data set and returns its element. Missing last-point
					// altitudes are passed as short.MinValue, a missing last point gives a null
					// time and altitude 0, and altitudes follow the formula's Scoring_altitude
					// choice.
					System.Xml.XmlElement xe_flight_data = fsdb.Task_Participant_FlightData_Set_DF2(task_id,
						participantId, distance, flight.BonusDistance, flight.Flown_SS_Distance, fs_speed_section_times_start, fs_speed_section_times_end,
						fs_speed_section_altitudes_end, finished_task, tracklogFileName, iv0, participantNote,
						flight.MaxAltitude,
						flight.LastCountingTracklogPoint == null ? 
							short.MinValue : 
							flight.LastCountingTracklogPoint.GetAltitude(sp.Scoring_altitude),
						flight.BonusLastCountingTracklogPoint == null ? 
							short.MinValue : 
							flight.BonusLastCountingTracklogPoint.GetAltitude(sp.Scoring_altitude),
						flight.DistanceLastTracklogPoint,
						flight.BonusDistanceLastTracklogPoint,
						flight.LastTracklogPoint == null ?
							null : flight.LastTracklogPoint.Time,
						flight.LastTracklogPoint == null ?
							(short)0 : flight.LastTracklogPoint.GetAltitude(sp.Scoring_altitude),
						flight.LandedBeforeDeadline, flight.ReachedGoal);
					// The crossings go under the returned flight data element, where
					// LoadParticipant later reads them back as FsTurnpointCrossings.
					SetTurnpointCrossings(xe_flight_data, flight);
				}
				catch (Exception x)
				{
					MessageBox.Show("Could not set FlightData for '" + tracklogFilePath + "'\r\n" + x.ToString());
					// When storing fails, no warning is written and the check counts as failed.
					return false;
				}
				string warning = "";
				// GPS altitude takes precedence. When Use_GPS_alt is set, the baro check is
				// skipped even if Use_QNH_alt is also set. When neither is set, the warning stays
				// empty.
				if (sp.Use_GPS_alt)
				{
					if (!flight.Tracklog.HasGPSAlt)
					{
						warning = "No GPS altitude!";
					}
				}
				else
				{
					if (sp.Use_QNH_alt)
					{
						if (!flight.Tracklog.HasBaroAlt)
						{
							warning = "No baro altitude!";
						}
					}
				}
				fsdb.Task_Participant_FlightData_Set_Warning(task_id, participantId, warning);
				ok = true;
			}
			return ok;
		}
		/// <summary>
		/// Runs the check again for every loaded participant with isRecheck true, against the
		/// current _taskDefinition, which may now carry an ad-hoc goal. It then reloads
		/// _participants from the task element that fsdb holds, so later steps see the new flight
		/// data.
		/// </summary>
		protected void RecheckTracklogs(Fsdb fsdb)
		{
			foreach (TbsParticipant p in _participants)
			{
				// Int32.Parse throws on a non-numeric id, and the exception propagates to
				// ScoreTask's catch.
				CheckTracklog(_taskId, fsdb, _taskDefinition, _taskState, Int32.Parse(p.Id), p.ParticipantNote, true);
			}
			LoadAllParticipants(fsdb.XE_FsTask(_taskId));
		}
		/// <summary>
		/// Replaces any earlier FsTurnpointCrossings child with a fresh one. It writes summary
		/// attributes for the first missed turnpoint, with and without altitude bonus, and one TP
		/// child for each crossing that has a time. Distances are rounded to whole numbers with
		/// midpoints away from zero, so 1234.5 becomes "1235".
		/// </summary>
		protected virtual void SetTurnpointCrossings(XmlElement flightData, TbsFlight flight)
		{
			Crossing[] crossings = flight.ValidCrossings;
			if (flightData == null)
			{
				return;
			}
			// Removing the old element first keeps a recheck from leaving two crossing sets that
			// LoadParticipant would have to choose between.
			XmlElement old = flightData.SelectSingleNode("FsTurnpointCrossings") as XmlElement;
			if (old != null)
			{
				old.ParentNode.RemoveChild(old);
			}
			XmlElement flightResult = flightData.AppendChild(
					flightData.OwnerDocument.CreateElement("FsTurnpointCrossings")) as XmlElement;
			flightResult.SetAttribute("indexOfFirstMissedTp", flight.IndexOfFirstMissedTp.ToString());		
			flightResult.SetAttribute("distanceToFirstMissedTpCenter", 
				Math.Round(flight.DistanceToFirstMissedTp, 0, MidpointRounding.AwayFromZero).ToString("0", NFI));
			flightResult.SetAttribute("firstMissedTpIsExit", flight.FirstMissedTpIsExit.ToString());
			flightResult.SetAttribute("indexOfFirstMissedTpWithAltBonus", flight.IndexOfFirstMissedTpWithAltBonus.ToString());
			flightResult.SetAttribute("distanceToFirstMissedTpCenterWithAltBonus", 
				Math.Round(flight.DistanceToFirstMissedTpWithAltBonus, 0, MidpointRounding.AwayFromZero).ToString("0", NFI));
			flightResult.SetAttribute("firstMissedTpWithAltBonusIsExit", 
				flight.FirstMissedTpWithAltBonusIsExit.ToString());
			// TP names use the 0-based crossing index, which matches LoadTurnpointTimes reading
			// TP0 up to the turnpoint count. Crossings without a time leave a gap that is read
			// back as null.
			for (int i = 0; i < crossings.Length; i++)
			{
				if (crossings[i] != null && crossings[i].Time != null)
				{
					XmlElement crossing = flightResult.AppendChild(
						flightData.OwnerDocument.CreateElement("TP" + i)) as XmlElement;
					crossing.SetAttribute("time", crossings[i].Time.ToString());
					// A negative baro altitude is written as "0", a baro altitude of exactly 0
					// falls back to the GPS altitude, and any other value is written as is. For
					// example, baro -15 gives "0", while baro 0 with GPS 812 gives "812".
					string altitude = crossings[i].CrossingPoint.BaroAltitude.ToString();
					if (crossings[i].CrossingPoint.BaroAltitude < 0)
					{
						altitude = "0";
					}
					else if (crossings[i].CrossingPoint.BaroAltitude == 0)
					{
						altitude = crossings[i].CrossingPoint.GpsAltitude.ToString();
					}
					crossing.SetAttribute("altitude", altitude);
				}
			}
		}
		/// <summary>
		/// Runs before scoring. It throws when the formula element is missing, and returns false
		/// when the progress bonus is on but no flight data carries iv0. The sprint dialog is shown
		/// only for a task that was never scored. Returns false when the user cancels that dialog.
		/// </summary>
		public override bool PreScoreTask(XmlElement xe_t)
		{
			string xPath = "FsScoreFormula";
			XmlElement xe_SfScoringFormula = (XmlElement)xe_t.SelectSingleNode(xPath);
			if (xe_SfScoringFormula == null)
				throw new ApplicationException("PreScoreTask: '" + xPath + "' not found");
			TbsScoringFormulaParameter sp = new TbsScoringFormulaParameter(xe_SfScoringFormula, 0, true);
			xPath = "FsParticipants/FsParticipant/FsFlightData";
			XmlNodeList nl = xe_t.SelectNodes(xPath);
			// A single participant with an iv0 attribute is enough to pass the check.
			bool exists_iv0 = false;
			foreach (XmlElement el in nl)
			{
				if (el.HasAttribute("iv0"))
				{
					exists_iv0 = true;
					break;
				}
			}
			if (sp.UseProgressBonus && !exists_iv0)
			{
				MessageBox.Show("Task was created with old TBS version." + "\r\n" + "\r\n" +
					"Set it to NYP, then re-check all the tracks before scoring.");  
				return false;
			}
			// The resultId attribute marks a task as scored before. Rescoring such a task keeps
			// the sprint definitions it already has.
			bool scored_before = xe_t.HasAttribute("resultId");
			bool ok = true;
			if (!scored_before)
			{
				ok = DefineSprints(xe_t);
			}
			return ok;
		}
		/// <summary>
		/// Loads the task and participants, then computes the parameters. If nobody reached goal,
		/// it defines an ad-hoc goal, rechecks all tracklogs and recomputes the parameters with
		/// pilotsInGoal false. Validity, sprint scoring, main scoring and writing follow in that
		/// order. Any exception is turned into msg, with the message of each inner exception on its
		/// own line, and false is returned.
		/// </summary>
		public bool ScoreTask(Fsdb fsdb, XmlElement xe_t, out string msg)
		{
			if (xe_t == null)
				throw new ApplicationException("'xe_task_clone' parameter was null");
			msg = "";
			try
			{
				LoadTask(xe_t);
				LoadAllParticipants(xe_t);
				// The ad-hoc goal is cleared before the first parameter pass. It is only defined
				// again below when that pass finds no pilot in goal.
				_taskDefinition.ClearAdHocGoal();
				if (_taskState.IsStopped)
				{
					// Virtual turnpoint times fill TurnpointTimes and can set
					// FinishedSpeedSectionTime for pilots still flying at the stop.
					// CalculateScoringParameter counts both, so this call must come first.
					CalculateVirtualTpTimes();
				}
				CalculateScoringParameter(true);
				if (_taskScoreParams.NumberOfPilotsReachingGoal == 0)
				{
					_taskDefinition.DefineAdHocGoal(_participants, _taskState.IsStopped, 
						_taskState.TaskStopTime);
					RecheckTracklogs(fsdb);
					if (_taskState.IsStopped)
					{
						CalculateVirtualTpTimes();
					}
					// With false, GoalRatioAdjustmentSpeed is set to the maximum adjustment speed
					// instead of being derived from the goal ratio.
					CalculateScoringParameter(false);
				}
				CalculateValidity();
				// Sprint scoring fills the BonusResult objects that WriteScoringToXml writes. Main
				// scoring fills TResult and ranks.
				CalculateSprintScoring();
				CalculateMainScoring(fsdb);
				WriteScoringToXml(xe_t);
				return true;
			}
			catch (Exception x)
			{
				msg = "ScoreTask:\r\n" + x.Message;
				// For example, an outer "A" wrapping "B" gives "ScoreTask:", then "A", then "B",
				// each on its own line.
				while (x.InnerException != null)
				{
					x = x.InnerException;
					msg = msg + "\r\n" + x.Message;
				}
				return false;
			}
		}
		/// <summary>
		/// Needs both the FsScoreFormula and FsTaskDefinition children. It shows the sprint dialog,
		/// owned by the first open form, on a TbsTaskDefinition built from them, so at least one
		/// form must be open. Returns true only on OK.
		/// </summary>
		protected virtual bool DefineSprints(XmlElement xe_t)
		{
			string xPath = "FsScoreFormula";
			XmlElement xe_SfScoringFormula = (XmlElement)xe_t.SelectSingleNode(xPath);
			if (xe_SfScoringFormula == null)
				throw new ApplicationException("DefineSprints: '" + xPath + "' not found");
			xPath = "FsTaskDefinition";
			XmlElement xe_TaskDefinition = (XmlElement)xe_t.SelectSingleNode("FsTaskDefinition");
			if (xe_TaskDefinition == null)
				throw new ApplicationException("DefineSprints: '" + xPath + "' not found");

			FrmTbsSprints f = new FrmTbsSprints(
				new TbsTaskDefinition(xe_TaskDefinition, xe_SfScoringFormula));
			return (f.ShowDialog(Application.OpenForms[0]) == DialogResult.OK);
		}
		/// <summary>
		/// Sorts participants by total times, then rewrites the FsTaskScoreParams attributes from
		/// _taskScoreParams. For each participant it replaces FsResult and any TbsBonusResult with
		/// a new FsResult built from TResult, and nests the bonus result inside it only when the
		/// total bonus is positive. The FsTaskScoreParams element and an FsParticipant for every
		/// loaded id must exist.
		/// </summary>
		protected virtual void WriteScoringToXml(XmlElement xe_t)
		{
			_participants.Sort(new TbsParticipant.TotalTimesComparator());
			XmlDocument xdoc = xe_t.OwnerDocument;
			XmlDocumentFragment xfrag = xdoc.CreateDocumentFragment();
			string xPath = "FsTaskScoreParams";
			XmlElement taskScoreParams = (XmlElement)xe_t.SelectSingleNode(xPath);
			// Clearing all attributes first means that none from an earlier scoring survive when
			// the new serialization lacks them.
			taskScoreParams.RemoveAllAttributes();
			// The score parameters are serialized to text, parsed into a fragment, and only the
			// attributes of its first child are copied. Any child elements in that text are not
			// carried over.
			xfrag.InnerXml = Util.XmlElement(_taskScoreParams);
			foreach (XmlAttribute attribute in xfrag.FirstChild.Attributes)
			{
				taskScoreParams.SetAttribute(attribute.Name, attribute.Value);
			}
			foreach (TbsParticipant p in _participants)
			{
				XmlElement xe_fr = (XmlElement)xe_t.SelectSingleNode(
					"FsParticipants/FsParticipant[@id='" + p.Id + "']");
				#region Result
				if (xe_fr.SelectSingleNode("FsResult") != null)
				{
					xe_fr.RemoveChild(xe_fr.SelectSingleNode("FsResult"));
				}
				// A TbsBonusResult directly under the participant is removed as well. New bonus
				// XML is placed inside FsResult instead.
				if (xe_fr.SelectSingleNode("TbsBonusResult") != null)
				{
					xe_fr.RemoveChild(xe_fr.SelectSingleNode("TbsBonusResult"));
				}
				xfrag = xdoc.CreateDocumentFragment();
				// The lookup just below expects the root of this fragment to be named FsResult.
				xfrag.InnerXml = Util.XmlElement(p.TResult);
				xe_fr.AppendChild(xfrag);
				XmlElement xe_result = 
					(XmlElement)xe_fr.SelectSingleNode("FsResult");
				xfrag = xdoc.CreateDocumentFragment();
				// An empty string gives an empty fragment, so pilots without a sprint bonus get no
				// bonus element.
				xfrag.InnerXml = (p.BonusResult != null && p.BonusResult.TotalBonusTime > TimeSpan.Zero) ? p.BonusResult.GetXml() : "";
				xe_result.AppendChild(xfrag);
				#endregion
			}			
		}
		/// <summary>
		/// Sets _taskId, then builds one participant for each FsFlightData found under an
		/// FsParticipant. Participants without flight data are not loaded at all, and the method
		/// throws when no participant has any. LoadTask must have run first, because
		/// LoadParticipant reads _taskDefinition and _taskState.
		/// </summary>
		protected void LoadAllParticipants(XmlElement xe_t)
		{
			Util.ParseInt(xe_t.GetAttribute("id"), out this._taskId);
			string xPath = "FsParticipants/FsParticipant/FsFlightData";
			XmlNodeList nl = xe_t.SelectNodes(xPath);
			if (nl.Count == 0)
				throw new ApplicationException("You must re-check all tracklogs before you can score the task.");
			_participants = new List<TbsParticipant>();
			foreach (XmlElement flightData in nl)
			{
				_participants.Add(LoadParticipant(
					(XmlElement)flightData.ParentNode));
			}
		}
		/// <summary>
		/// Both FsScoreFormula and FsTaskDefinition are required and throw when missing. A missing
		/// FsTaskState gives a default state.
		/// </summary>
		private void LoadTask(XmlElement xe_t)
		{
			string xPath = "FsScoreFormula";
			XmlElement xe_SfScoringFormula = (XmlElement)xe_t.SelectSingleNode(xPath);
			if (xe_SfScoringFormula == null)
				throw new ApplicationException("LoadData: '" + xPath + "' not found");
			xPath = "FsTaskDefinition";
			XmlElement xe_TaskDefinition = (XmlElement)xe_t.SelectSingleNode(xPath);
			if (xe_TaskDefinition == null)
				throw new ApplicationException("LoadData: '" + xPath + "' not found");
			_taskDefinition = new TbsTaskDefinition(xe_TaskDefinition, xe_SfScoringFormula);
			xPath = "FsTaskState";
			XmlElement xe_TaskState = (XmlElement)xe_t.SelectSingleNode(xPath);
			if (xe_TaskState != null)
			{
				_taskState = new FsTaskState(xe_TaskState);
			}
			else
			{
				_taskState = new FsTaskState();
			}
		}
		/// <summary>
		/// A pilot counts as flown only when the flight data has a distance attribute. Distance and
		/// RealDistance start equal, and in a stopped task CalculateBonusDistance may raise
		/// Distance. Penalties, notes and start gates are loaded for every pilot, whether flown or
		/// not.
		/// </summary>
		protected virtual TbsParticipant LoadParticipant(XmlElement xe_participant)
		{
			TbsParticipant p = new TbsParticipant();
			XmlElement flightData = (XmlElement)xe_participant.SelectSingleNode("FsFlightData");
			p.Id = xe_participant.GetAttribute("id");

			if (flightData != null && flightData.HasAttribute("distance"))
			{
				p.Flew = true;
				double helpResult;
				Util.ParseDouble(flightData.GetAttribute("distance"), out helpResult);
				p.Distance = helpResult;
				p.RealDistance = helpResult;
				Util.ParseDouble(flightData.GetAttribute("last_tracklog_point_distance"), 
					out helpResult);
				p.LastDistance = helpResult;
				Util.ParseDouble(flightData.GetAttribute("flown_ss_distance"), 
					out helpResult);
				p.FlownSsDistance = helpResult;
				if (_taskState != null && _taskState.IsStopped)
				{
					// Only stopped tasks get bonus distance and an altitude above goal at the
					// stop.
					this.CalculateBonusDistance(_taskDefinition, flightData, p);
				}
				int intHelpResult;
				Util.ParseInt(flightData.GetAttribute("iv0"), out intHelpResult);
				p.Iv0 = intHelpResult;

				Time helpTime;
				Time.ParseTime(flightData.GetAttribute("started_ss"), true, out helpTime);
				p.StartedSpeedSectionTime = helpTime;
				Time.ParseTime(flightData.GetAttribute("finished_ss"), true, out helpTime);
				p.FinishedSpeedSectionTime = helpTime;
				Time.ParseTime(flightData.GetAttribute("finished_task"), true, out helpTime);
				p.FinishedTaskTime = helpTime;

				//Store tp crossing validities
				XmlElement turnpointCrossings = flightData.SelectSingleNode("FsTurnpointCrossings") as XmlElement;
				if (turnpointCrossings != null)
				{
					LoadFirstMissedTpInformation(p, turnpointCrossings);
				}

				// A missing crossings element still gives arrays sized to the turnpoint count, all
				// null or 0. So every pilot who flew has a non-null TurnpointTimes.
				p.TurnpointTimes = LoadTurnpointTimes(turnpointCrossings);
				p.TurnpointAltitudes = LoadTurnpointAltitudes(turnpointCrossings);
			}
			LoadPenaltyAndBonus(xe_participant, p);
			LoadNotes(xe_participant.SelectSingleNode("FsFlightDataNote") as XmlElement, p);
			if (_taskDefinition != null)
			{
				// The start gates are applied after the speed section times are parsed, so the
				// started time can depend on them.
				p.SetStartedTaskSs(_taskDefinition.StartGates.ToArray());
			}
			return p;
		}
		/// <summary>
		/// The note is read from an FsFlightDataNote child of the participant. Without that element
		/// or its note attribute, ParticipantNote keeps its default.
		/// </summary>
		private void LoadNotes(XmlElement xe_Note, TbsParticipant participant)
		{
			if (xe_Note != null)
			{
				if (xe_Note.HasAttribute("note"))
				{
					participant.ParticipantNote = xe_Note.GetAttribute("note");
				}
			}
		}
		/// <summary>
		/// Reads back the six summary attributes that SetTurnpointCrossings writes: index, distance
		/// to centre and exit flag, for the plain case and for the case with altitude bonus.
		/// </summary>
		private void LoadFirstMissedTpInformation(TbsParticipant participant, XmlElement xn_turnpoint_crossings)
		{
			int intValue = 0;
			Util.ParseInt(xn_turnpoint_crossings.GetAttribute("indexOfFirstMissedTp"), out intValue);
			participant.IndexOfFirstMissedTp = intValue;
			double doubleValue = 0.0;
			Util.ParseDouble(xn_turnpoint_crossings.GetAttribute("distanceToFirstMissedTpCenter"), 
				out doubleValue);
			participant.DistanceToFirstMissedTpCenter = doubleValue;
			bool boolValue = false;
			Util.ParseBool(xn_turnpoint_crossings.GetAttribute("firstMissedTpIsExit"), out boolValue);
			participant.FirstMissedTpIsExit = boolValue;
			intValue = 0;
			Util.ParseInt(
				xn_turnpoint_crossings.GetAttribute("indexOfFirstMissedTpWithAltBonus"), 
				out intValue);
			participant.IndexOfFirstMissedTpWithAltBonus = intValue;
			doubleValue = 0.0;
			Util.ParseDouble(
				xn_turnpoint_crossings.GetAttribute("distanceToFirstMissedTpCenterWithAltBonus"), 
				out doubleValue);
			participant.DistanceToFirstMissedTpCenterWithAltBonus = doubleValue;
			boolValue = false;
			Util.ParseBool(
				xn_turnpoint_crossings.GetAttribute("firstMissedTpWithAltBonusIsExit"), 
				out boolValue);
			participant.FirstMissedTpWithAltBonusIsExit = boolValue;
		}
		/// <summary>
		/// Prefers an FsResultPenalty child and otherwise migrates the older penalty attributes
		/// from FsFlightData. An unparsable relative penalty counts as 0. An empty absolute value
		/// counts as zero time, while malformed text makes TimeSpan.Parse throw. With no penalty
		/// element even after migration, the participant's penalty fields are left untouched.
		/// </summary>
		protected void LoadPenaltyAndBonus(XmlElement xe_participant, TbsParticipant participant)
		{
			XmlElement pen = xe_participant.SelectSingleNode("FsResultPenalty") as XmlElement;
			if (pen == null)
			{
				pen = MigratePenaltyAndBonus(xe_participant);
			}
			if (pen != null)
			{
				string pen_string = pen.GetAttribute("penalty_relative");
				double pen_helper = 0.0;
				participant.Penalty = 0.0;
				if (Util.ParseDouble(pen_string, out pen_helper))
				{
					participant.Penalty = pen_helper;
				}
				pen_string = pen.GetAttribute("penalty_absolute");
				TimeSpan ts = TimeSpan.Zero;
				if (pen_string != null && !pen_string.Equals(""))
				{
					ts = TimeSpan.Parse(pen_string);
				}
				participant.AbsoluteBonusOrPenalty = ts;
				participant.PenaltyReason = pen.GetAttribute("penalty_reason");
			}
		}
		/// <summary>
		/// Runs only when FsFlightData carries either old penalty attribute. Unparsable values
		/// become 0 or zero time. Because StorePenalty writes an element only for a nonzero value,
		/// an all-zero old record returns null. The old attributes stay on FsFlightData.
		/// </summary>
		private XmlElement MigratePenaltyAndBonus(XmlElement xe_participant)
		{
			XmlElement flightData = xe_participant.SelectSingleNode("FsFlightData") as XmlElement;
			if (flightData != null)
			{
				if (flightData.HasAttribute("penalty_relative") 
					|| flightData.HasAttribute("penalty_absolute"))
				{
					string pen = flightData.GetAttribute("penalty_relative");
					double rel_pen = 0.0;
					double dh = 0.0;
					if (Util.ParseDouble(pen, out dh))
					{
						rel_pen = dh;
					}
					pen = flightData.GetAttribute("penalty_absolute");
					TimeSpan abs_pen = TimeSpan.Zero;
					TimeSpan ts;
					if (pen != null && !pen.Equals("") && TimeSpan.TryParse(pen, out ts))
					{
						abs_pen = ts;
					}
					string reason = flightData.GetAttribute("penalty_reason");
					StorePenalty(xe_participant, rel_pen, abs_pen, reason);
				}
			}
			return xe_participant.SelectSingleNode("FsResultPenalty") as XmlElement;
		}
		/// <summary>
		/// Loads the pilot's current penalty into the dialog. On OK it copies the values to tp,
		/// stores them on the participant element from fsdb and removes every FsResult of the task,
		/// so the task has to be scored again. Returns true only on OK.
		/// </summary>
		public override bool ShowPenaltyForm(int taskId, ref TaskParticipant tp, ref Fsdb fsdb, Control parent)
		{
			bool ok = false;
			FrmTbsPenalty fPen = new FrmTbsPenalty();
			TbsParticipant p = new TbsParticipant();
			XmlElement xe_fp_clone = fsdb.XE_FsParticipant(taskId, tp.CompParticipant.Id, true); 
			LoadPenaltyAndBonus(xe_fp_clone, p);
			fPen.Text += tp.CompParticipant.Id.ToString() + " " + tp.CompParticipant.Name;
			fPen.RelativePenalty = p.Penalty;
			fPen.AbsolutePenalty = p.AbsoluteBonusOrPenalty;
			fPen.PenaltyReason = p.PenaltyReason;
			if (fPen.ShowDialog(parent) == DialogResult.OK)
			{
				tp.Penalty = fPen.RelativePenalty;
				// The absolute part is kept as seconds, so 00:02:30 becomes 150.
				tp.Penalty_points = fPen.AbsolutePenalty.TotalSeconds;
				tp.PenaltyReason = fPen.PenaltyReason;
				StorePenalty(xe_fp_clone, fPen.RelativePenalty, fPen.AbsolutePenalty, fPen.PenaltyReason);
				fsdb.RemoveAllFsResultFromTask(taskId);
				ok = true;
			}
			return ok;
		}
		/// <summary>
		/// A nonzero relative or absolute value creates or updates FsResultPenalty. When both are
		/// zero, the element is removed, so a cleared penalty leaves nothing behind.
		/// </summary>
		private void StorePenalty(XmlElement xe_participant, double penalty, TimeSpan absolutePenalty, string reason)
		{
			XmlElement pen = xe_participant.SelectSingleNode("FsResultPenalty") as XmlElement;
			if (penalty != 0 || absolutePenalty != TimeSpan.Zero)
			{
				if (pen == null)
				{
					pen = xe_participant.AppendChild(
						xe_participant.OwnerDocument.CreateElement("FsResultPenalty")) as XmlElement;
				}
				// The comma becomes a dot so the number reads back the same in any culture. For
				// example, "0,25" is written as "0.25".
				pen.SetAttribute("penalty_relative", penalty.ToString().Replace(",", "."));
				// Written in TimeSpan text form, for example "-00:05:00". In CalculateMainScoring
				// a negative value lowers the task time.
				pen.SetAttribute("penalty_absolute", absolutePenalty.ToString());
				pen.SetAttribute("penalty_reason", reason);
			}
			else
			{
				if (pen != null)
				{
					xe_participant.RemoveChild(pen);
				}
			}
		}
		/// <summary>
		/// Returns one slot per task turnpoint. Slot idx takes the time of element TP{idx}, and
		/// slots without such an element stay null. TP elements beyond the turnpoint count are
		/// ignored.
		/// </summary>
		protected virtual Time[] LoadTurnpointTimes(XmlElement xn_turnpoint_times)
		{
			int num_tps = _taskDefinition.Turnpoints.Count;
			Time[] ts = new Time[num_tps];
			if (xn_turnpoint_times != null)
			{
				for (int idx = 0; idx < num_tps; idx++)
				{
					XmlElement xn_tp = xn_turnpoint_times.SelectSingleNode("TP" + idx) as XmlElement;
					if (xn_tp != null)
					{
						Time.ParseTime(xn_tp.GetAttribute("time"), false, out ts[idx]);
					}
				}
			}
			return ts;
		}
		/// <summary>
		/// Same indexing as LoadTurnpointTimes, but missing or empty altitudes stay 0. Int16.Parse
		/// throws on text that is not an integer between -32768 and 32767.
		/// </summary>
		private short[] LoadTurnpointAltitudes(XmlElement xn_turnpoint_times)
		{
			int num_tps = _taskDefinition.Turnpoints.Count;
			short[] alts = new short[num_tps];
			if (xn_turnpoint_times != null)
			{
				for (int idx = 0; idx < num_tps; idx++)
				{
					XmlElement xn_tp = xn_turnpoint_times.SelectSingleNode("TP" + idx) as XmlElement;
					if (xn_tp != null)
					{
						string alt = xn_tp.GetAttribute("altitude");
						if (alt != null && !alt.Equals(""))
						{
							alts[idx] = Int16.Parse(alt);
						}
					}
				}
			}
			return alts;
		}
		/// <summary>
		/// A pilot whose landed_before_deadline attribute is anything other than "1" (a missing
		/// attribute included) gets the bonus distance from the last tracklog point, but only when
		/// it exceeds RealDistance. When that distance parses, the altitude above goal is set as
		/// last altitude minus goal altitude. For example, 1450 minus 900 gives 550. Pilots marked
		/// "1" keep their distance and are flagged as landed.
		/// </summary>
		protected override void CalculateBonusDistance(FsTaskDefinition task_definition, 
			XmlElement xe_pfd, Participant p)
		{
			p.Landed_before_stop = false;
			if (xe_pfd.GetAttribute("landed_before_deadline") != "1")
			{
				double d;
				if (Util.ParseDouble(xe_pfd.GetAttribute("bonus_last_tracklog_point_distance"), out d))
				{
					if (d > p.RealDistance)
					{
						p.Distance = d;
					}
					short s;
					if (Util.ParseShort(xe_pfd.GetAttribute("last_tracklog_point_alt"), out s))
					{
						p.Altitude_above_goal_at_stop = (short)(s -  task_definition.GoalAltitude);
					}
				}
			}
			else
			{
				p.Landed_before_stop = true;
			}
		}
		/// <summary>
		/// Scores every sprint turnpoint that comes before the ad-hoc goal, or every sprint
		/// turnpoint when none is set (AdHocGoalTpNumber 0), and then ranks the totals. For
		/// example, with an ad-hoc goal at 4, sprint turnpoints 2 and 3 count while 4 and 5 do not.
		/// </summary>
		protected virtual void CalculateSprintScoring()
		{
			foreach (KeyValuePair<int, TbsTurnpoint> entry in _taskDefinition.SprintTurnpoints)
			{
				if (_taskDefinition.AdHocGoalTpNumber == 0 || entry.Key < _taskDefinition.AdHocGoalTpNumber)
				{
					CalculateSprintScoringForTurnpoint(entry.Key);
				}
			}
			RankByTotalSprintBonus();
		}
		/// <summary>
		/// Sorts by arrival at this 1-based turnpoint and gives each pilot a shared rank: tied
		/// times share the earlier pilot's rank, and the next distinct time skips by the number of
		/// ties. For example, arrivals at 10:00, 10:00 and 10:05 get ranks 1, 1 and 3. The loop
		/// stops at the first pilot without a time or with no bonus left.
		/// </summary>
		private void CalculateSprintScoringForTurnpoint(int turnpointNumber)
		{
			TimeSpan bonusTime = TimeSpan.Zero;
			int actRank = 1;
			int stackedShares = 0;
			int actShare = 0;

			if (_participants.Count > 0)
			{
				_participants.Sort(new TbsParticipant.TurnpointArrivalTimesComparator(turnpointNumber));
				for (int i = 0; i < _participants.Count; i++)
				{
					TbsParticipant participant = _participants[i];
					// Called before the null check, so every pilot the loop reaches has a
					// BonusResult before the break can happen.
					participant.InitBonusResult(_taskDefinition.TbsTurnpoints.Count);
					// The comparator puts pilots without a crossing (or without any times, who did
					// not fly) after those with one, so the first null ends the ranking for this
					// turnpoint.
					if (participant.TurnpointTimes == null || participant.TurnpointTimes[turnpointNumber - 1] == null)
					{
						break;
					}
					if (i > 0 && participant.TurnpointTimes[turnpointNumber - 1].Utc_time ==
						_participants[i - 1].TurnpointTimes[turnpointNumber - 1].Utc_time)
					{
						// The shared rank is read back from the previous pilot's bonus result for
						// this turnpoint. That value is set, because the loop would have stopped
						// at a pilot with no bonus.
						actShare = _participants[i - 1].BonusResult.TurnpointRank(turnpointNumber - 1);
						stackedShares++;
					}
					else
					{
						actRank += stackedShares;
						stackedShares = 0;
						actShare = actRank++;
					}
					bonusTime = CalculateSprintBonusTime(participant, actShare);
					// Bonus only falls as rank grows along the sorted list, so once it reaches
					// zero no later pilot can earn one.
					if (bonusTime <= TimeSpan.Zero)
					{
						break;
					}
					participant.BonusResult.SetTurnpointBonus(turnpointNumber - 1, actShare, bonusTime);
				}
			}
		}
		/// <summary>
		/// Sorts by SprintBonusComparator and gives pilots with a positive total bonus shared
		/// competition ranks. For example, totals of 90, 90 and 60 s become ranks 1, 1 and 3.
		/// Pilots without a bonus result or with a zero total get no rank.
		/// </summary>
		private void RankByTotalSprintBonus()
		{
			if (_participants.Count > 0)
			{
				_participants.Sort(new TbsParticipant.SprintBonusComparator());
				int rank = 1;
				int stackedRanks = 0;
				for (int i = 0; i < _participants.Count; i++)
				{
					TbsParticipant participant = _participants[i];
					if (participant.BonusResult != null)
					{
						if (participant.BonusResult.TotalBonusTime > TimeSpan.Zero)
						{
							if (i > 0 && participant.BonusResult.TotalBonusTime ==
								_participants[i - 1].BonusResult.TotalBonusTime)
							{
								participant.BonusResult.TotalBonusRank = _participants[i - 1].BonusResult.TotalBonusRank;
								stackedRanks++;
							}
							else
							{
								rank += stackedRanks;
								stackedRanks = 0;
								participant.BonusResult.TotalBonusRank = rank++;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// The bonus is max(0, winner bonus − (rank − 1) × gap) in seconds. For example, a winner
		/// bonus of 60 and a gap of 10 give 40 s at rank 3 and 0 s from rank 7 on.
		/// </summary>
		private TimeSpan CalculateSprintBonusTime(TbsParticipant participant, int rank)
		{
			return TimeSpan.FromSeconds(
				Math.Max(0, _tbsParameter.SprintWinnerBonus - (rank - 1) * _tbsParameter.SprintBonusGap));
		}
		/// <summary>
		/// Runs the leading calculation when the progress bonus is on. Each pilot then gets a
		/// scored speed section time, which is reduced by the progress bonus, scaled by launch
		/// validity and rounded, and the smallest result becomes the best time. A second pass sets
		/// the gap to that best time and applies penalties, after which ranks are assigned.
		/// </summary>
		protected virtual void CalculateMainScoring(Fsdb fsdb)
		{
			if (_tbsParameter.UseProgressBonus)
			{
				CompleteLeadingCalculation(fsdb);
			}
			//set scored_ss_time
			foreach (TbsParticipant p in _participants)
			{
				if (p.Flew)
				{
					// The distance is clamped between Min_dist and the task distance / 1000, while
					// real and last distance are only capped. For example, with a task distance of
					// 75000 the cap is 75, and a distance of 3 with Min_dist 5 scores 5.
					p.Result.Distance = Math.Min(_taskDefinition.TaskDistance / 1000, 
						Math.Max(p.Distance, _tbsParameter.Min_dist));
					p.Result.Real_Distance = Math.Min(_taskDefinition.TaskDistance / 1000, p.RealDistance);
					p.Result.Last_Distance = Math.Min(_taskDefinition.TaskDistance / 1000, p.LastDistance);
					p.Result.Last_altitude_above_goal = p.Altitude_above_goal_at_stop;
					p.Result.Landed_before_stop = p.Landed_before_stop;
					// Pilots short of the task distance are scored by missing distance: base time
					// plus the time needed to fly the gap at the adjustment speed.
					if (p.Result.Distance < _taskScoreParams.TaskDistance)
					{
						p.TResult.MissingDistance =	
							_taskScoreParams.TaskDistance - p.Result.Distance;
						p.TResult.MissingDistancePenalty =
							TimeSpan.FromHours(p.TResult.MissingDistance / _taskScoreParams.AdjustmentSpeed);
						p.TResult.Scored_SS_Time = _taskScoreParams.AdjustmentBaseTime + p.TResult.MissingDistancePenalty;
						// Pilots outside goal get a progress bonus only in a stopped task without
						// an ad-hoc goal, and only if they were still flying at the stop.
						if (_tbsParameter.UseProgressBonus 
							&& _taskState.IsStopped 
							&& _taskDefinition.AdHocGoalTpNumber == 0 
							&& !p.Landed_before_stop)
						{
							CalculateProgressBonus(p);
						}
					}
					else
					{
						// Goal pilots score their speed section time capped at MaxTimeForGoal. For
						// example, 2:10:00 with a cap of 1:52:30 scores 1:52:30.
						p.TResult.Scored_SS_Time = TimeSpan.FromSeconds(
							Math.Min(_taskScoreParams.MaxTimeForGoal.TotalSeconds,
								p.TResult.Ss_Time.TotalSeconds));
						if (_tbsParameter.UseProgressBonus && _taskDefinition.AdHocGoalTpNumber == 0)
						{
							CalculateProgressBonus(p);
						}
					}
					// When no progress bonus was computed, ProgressBonus keeps the value TResult
					// already holds.
					p.TResult.TaskTime = p.TResult.Scored_SS_Time - p.TResult.ProgressBonus;
				}
				else
				{
					// A pilot who did not fly is charged the full task distance as missing
					// distance.
					p.TResult.MissingDistance =	
						_taskScoreParams.TaskDistance;
					p.TResult.MissingDistancePenalty =
						TimeSpan.FromHours(p.TResult.MissingDistance / _taskScoreParams.AdjustmentSpeed);
					p.TResult.Scored_SS_Time = _taskScoreParams.AdjustmentBaseTime + p.TResult.MissingDistancePenalty;
					p.TResult.TaskTime = _taskScoreParams.AdjustmentBaseTime + p.TResult.MissingDistancePenalty;
				}
				// Validity scaling comes after the bonus and before penalties, rounded to whole
				// seconds with midpoints away from zero. For example, 7200 s × 0.9 gives 6480 s.
				p.TResult.TaskTime = TimeSpan.FromSeconds(Math.Round(
					p.TResult.TaskTime.TotalSeconds * _taskScoreParams.LaunchValidity, 
					MidpointRounding.AwayFromZero));
				// BestTime starts from whatever the new TbsTaskScoreParams holds and keeps the
				// smallest validity-scaled time.
				_taskScoreParams.BestTime = p.TResult.TaskTime < _taskScoreParams.BestTime ? p.TResult.TaskTime : _taskScoreParams.BestTime;
			}
			foreach (TbsParticipant p in _participants)
			{
				p.TResult.TaskTimeDiff = p.TResult.TaskTime - _taskScoreParams.BestTime;
				if (p.Penalty != 0 || p.AbsoluteBonusOrPenalty != TimeSpan.Zero)
				{
					p.TResult.RelativePenalty = p.Penalty;
					p.TResult.AbsoluteBonusOrPenalty = p.AbsoluteBonusOrPenalty;
					p.TResult.Penalty_reason = p.PenaltyReason;
					// A positive relative penalty is taken from the gap between MaxTime and the
					// pilot's own time. A negative one is taken from the pilot's gap to the best
					// time. For example, MaxTime 3:00:00, task time 2:00:00 and penalty 0.1 give
					// 360 s, and an absolute 00:01:00 brings this to 420 s. With a best time of
					// 1:40:00 and penalty -0.5, the result is -600 s.
					TimeSpan base_for_penalty = p.Penalty >= 0 ?
						_taskScoreParams.MaxTime - p.TResult.TaskTime :
						p.TResult.TaskTime - _taskScoreParams.BestTime;
					TimeSpan ts = TimeSpan.FromSeconds(base_for_penalty.TotalSeconds * p.Penalty);
					ts =  ts + p.AbsoluteBonusOrPenalty;
					// The sum is rounded to whole seconds only after the absolute part is added.
					ts = TimeSpan.FromSeconds(Math.Round(ts.TotalSeconds, 0, MidpointRounding.AwayFromZero));
					p.TResult.PenaltyTime = ts;
					p.TResult.TaskTime += ts;
				}
				else
				{
					p.TResult.RelativePenalty = 0;
					p.TResult.AbsoluteBonusOrPenalty = TimeSpan.Zero;
					p.TResult.Penalty_reason = "";
					p.TResult.PenaltyTime = TimeSpan.Zero;
				}
			}
			AssignMainRanking();
		}
		/// <summary>
		/// Sets the leading window from the speed section open time to either that time plus the
		/// longest goal speed section time, or the ES close time. For pilots who did not reach ES,
		/// iv0 is extended over the rest of the window. Each pilot's Lc is computed, the smallest
		/// positive Lc is stored, and the maximum progress bonus is set from the speed section
		/// distance.
		/// </summary>
		private void CompleteLeadingCalculation(Fsdb fsdb)
		{
			// Reset first so that the value stays 0 when no pilot ends up with a positive Lc.
			_taskScoreParams.SmallestLeadingCoefficient = 0;
			double smallestLeadingCoefficient = double.MaxValue;
			List<TimeDist> missingPartOfTimeDist = null;
			Time Xss = _taskDefinition.Turnpoints[_taskDefinition.SsTpNo - 1].Open;
			Time Yss;
			// TimeOfLastPilotInGoal is the longest speed section time among goal pilots, so Yss
			// falls at the speed section open time plus that duration.
			if (_taskScoreParams.TimeOfLastPilotInGoal != TimeSpan.Zero)
			{
				Yss = new Time(Xss.Local_time + _taskScoreParams.TimeOfLastPilotInGoal, Xss.Utc_offset);
			}
			else
			{
				Yss = _taskDefinition.Turnpoints[_taskDefinition.EsTpNo - 1].Close;
			}
			foreach (TbsParticipant participant in _participants)
			{
				// Used only to append the missing graph part when graph writing is on.
				string tracklogFile = fsdb.GetTaskPath(_taskId) + "//" + participant.TracklogFilename;
				int iv0 = participant.Iv0;
				if (iv0 > 0 && _taskDefinition.SpeedSectionDistance > 0 
					&& participant.FinishedSpeedSectionTime == null)
				{
					// FlownSsDistance is multiplied by 1000 to match SpeedSectionDistance, which
					// elsewhere is divided by 1000 for display units.
					missingPartOfTimeDist = GetLeadingCalculator().GetMissingPartOfTimeDist(
						participant.FlownSsDistance * 1000, 
						_taskDefinition.SpeedSectionDistance, 
						Xss, 
						participant.FinishedTaskTime, 
						Yss);

					if (_writeTimeDistanceGraphToFile)
					{
						GetLeadingCalculator().AppendTimeDistanceGraphToFile(missingPartOfTimeDist , tracklogFile);
					}

					iv0 += GetLeadingCalculator().CalculateMissingIv(_taskDefinition.SpeedSectionDistance, missingPartOfTimeDist);
				}
				participant.Result.Iv = iv0;
				participant.Result.Lc = GetLeadingCalculator().CalculateLc(_taskDefinition.SpeedSectionDistance, iv0);
				// Only positive Lc values compete for the smallest, so pilots with Lc 0 never set
				// the reference.
				if (participant.Result.Lc > 0 && participant.Result.Lc < smallestLeadingCoefficient)
				{
					smallestLeadingCoefficient = participant.Result.Lc;
				}
			}
			if (smallestLeadingCoefficient < double.MaxValue)
			{
				_taskScoreParams.SmallestLeadingCoefficient = smallestLeadingCoefficient;
			}
			if (_writeTimeDistanceGraphToFile)
			{
				GetLeadingCalculator().WriteLeadingInfo(
					Xss.UtcTotalSeconds, Convert.ToInt64(_taskScoreParams.TimeOfLastPilotInGoal.TotalSeconds),
					_taskDefinition.SpeedSectionDistance, fsdb.GetTaskPath(_taskId));
			}
			// Speed section distance / 1000 is rounded to three decimals, multiplied by
			// ProgressBonusSize and rounded to whole seconds. For example, 45678.9 gives 45.679,
			// and with a size of 20 this gives 913.58, so 914 s.
			_taskScoreParams.MaxProgressBonus = TimeSpan.FromSeconds(
				Math.Round(
					Math.Round(_taskDefinition.SpeedSectionDistance / 1000, 3, MidpointRounding.AwayFromZero)
					* _tbsParameter.ProgressBonusSize, 0, MidpointRounding.AwayFromZero));
		}
		/// <summary>
		/// For a positive Lc, the gap to the smallest Lc (rounded to five decimals) is divided by
		/// the square root of the smallest Lc. The share is 1 minus that quotient, floored at 0,
		/// times the maximum bonus. For example, smallest 4 and Lc 5 give a gap of 1, Lm 2 and LN
		/// 0.5, so 457 s of a 914 s maximum. The leading pilot gets the full bonus.
		/// </summary>
		private void CalculateProgressBonus(TbsParticipant participant)
		{
			if (participant.Result.Lc > 0)
			{
				double leadingCoefficientGap = Math.Round(
					participant.Result.Lc - _taskScoreParams.SmallestLeadingCoefficient,
					5, MidpointRounding.AwayFromZero);

				double Lm = Math.Pow(_taskScoreParams.SmallestLeadingCoefficient, 0.5);
				double LD = leadingCoefficientGap / Lm;
				double LN = 1 - LD;
				if (LN < 0)
				{
					LN = 0;
				}
				// A zero maximum bonus leaves ProgressBonus unset.
				if (_taskScoreParams.MaxProgressBonus > TimeSpan.Zero)
				{
					participant.TResult.ProgressBonus =	
						TimeSpan.FromSeconds(
							Math.Round(
								Math.Min(_taskScoreParams.MaxProgressBonus.TotalSeconds,
								_taskScoreParams.MaxProgressBonus.TotalSeconds * LN),
								0,
								MidpointRounding.AwayFromZero));
				}
			}
		}
		/// <summary>
		/// Sorts by TaskTimesComparator. Equal task times share a rank, and the next different time
		/// jumps by the number of ties, while arrival points fall by one per position whether tied
		/// or not. For example, times of 2:00, 2:00 and 2:10 give ranks 1, 1 and 3 and points 1000,
		/// 999 and 998. In a cancelled task, only Result.Rank is set, to 0.
		/// </summary>
		private void AssignMainRanking()
		{
			if (_participants.Count > 0)
			{
				_participants.Sort(new TbsParticipant.TaskTimesComparator());
				int ranking = 1;
				int arrivalPoints = 1000;
				int samePointsParticipants = 0;
				TbsParticipant prevPart = _participants[0];
				foreach (TbsParticipant part in _participants)
				{
					if (!_taskState.IsCancelled)
					{
						if (part.TResult.TaskTime == prevPart.TResult.TaskTime)
						{
							samePointsParticipants++;
						}
						else
						{
							ranking += samePointsParticipants;
							samePointsParticipants = 1;
						}
						part.TResult.Rank = ranking;
						part.TResult.Arrival_points = arrivalPoints--;
						prevPart = part;
					}
					else
					{
						part.Result.Rank = 0;
					}
				}
			}
		}
		/// <summary>
		/// For each pilot who flew, fills in turnpoint times that are missing or later than the
		/// stop, but only for turnpoints that lie beyond the real distance and within the bonus
		/// distance. The synthetic time is the earlier of the stop time and the pilot's start plus
		/// the maximum time en route, plus the extra distance at the best speed, or at MaxTaskSpeed
		/// when that is 0. Reaching ES this way also sets the speed section finish.
		/// </summary>
		private void CalculateVirtualTpTimes()
		{
			foreach (TbsParticipant p in _participants)
			{
				if (p.Flew)
				{
					// With an ad-hoc goal, only the turnpoints up to that goal get virtual times.
					int n_tps = _taskDefinition.AdHocGoalTpNumber > 0 ? _taskDefinition.AdHocGoalTpNumber : _taskDefinition.Turnpoints.Count;
					for (short idx = 0; idx < n_tps; idx++)
					{
						if (p.TurnpointTimes[idx] == null ||
							p.TurnpointTimes[idx].Seconds > _taskState.TaskStopTime.Seconds)
						{
							// For example, with a real distance of 38.2 and a turnpoint at 40
							// reached only through bonus distance, 1.8 at 36 per hour adds 3
							// minutes after the stop.
							if (p.RealDistance < _taskDefinition.TaskDistances[idx] / 1000 &&
								_taskDefinition.TaskDistances[idx] / 1000 <= p.Distance)
							{
								double additionalDist = _taskDefinition.TaskDistances[idx] / 1000 - p.RealDistance;
								
								double speed = (_taskScoreParams != null && _taskScoreParams.BestSpeed > 0) ?
									_taskScoreParams.BestSpeed : 
									_tbsParameter.MaxTaskSpeed;
								
								DateTime lastStartTime = DateTime.MaxValue;
								// Max_time_en_route_from_tp_no is 1-based, and 0 turns the limit
								// off. Without a time at that turnpoint, lastStartTime stays at
								// MaxValue, so the stop time below wins.
								if (_taskDefinition.Max_time_en_route_from_tp_no > 0 &&
									p.TurnpointTimes[_taskDefinition.Max_time_en_route_from_tp_no - 1] != null)
								{
									Time start, end;
									Fsdb.GetCalculatedSsAndEs(p.TurnpointTimes[
										_taskDefinition.Max_time_en_route_from_tp_no - 1],
										null,
										_taskDefinition.StartGates.ToArray(), 0, out start, out end);
									lastStartTime = start.Local_time + _taskDefinition.Max_time_en_route;
								}
								lastStartTime = lastStartTime > _taskState.TaskStopTime.Local_time 
									? _taskState.TaskStopTime.Local_time : lastStartTime;
								DateTime timeFlownAtStop = lastStartTime + 
									Util.RoundSeconds(
										TimeSpan.FromHours(
										additionalDist / speed), 0);
								p.TurnpointTimes[idx] = 
									new Time(timeFlownAtStop, _taskState.TaskStopTime.Utc_offset);
								if (_taskScoreParams != null)
								{
									_taskScoreParams.MaxLastTp = idx > _taskScoreParams.MaxLastTp ? idx : _taskScoreParams.MaxLastTp;
								}

								// EsTpNo is 1-based, so the slot that matches it is the end of the
								// speed section. Reaching it also updates the longest goal speed
								// section time.
								if (idx == _taskDefinition.EsTpNo - 1)
								{
									p.FinishedSpeedSectionTime = p.TurnpointTimes[idx];
									p.TResult.Finished_ss = p.TurnpointTimes[idx];
									if (_taskScoreParams != null)
									{
										_taskScoreParams.TimeOfLastPilotInGoal = p.TResult.Ss_Time >
											_taskScoreParams.TimeOfLastPilotInGoal ?
											p.TResult.Ss_Time : _taskScoreParams.TimeOfLastPilotInGoal;
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Creates new score parameters and converts both distances by dividing by 1000. In one
		/// pass over all pilots it counts presence, flying, landing out, ESS and goal, and tracks
		/// the latest start, the best distances, the goal times and the most turnpoints reached. It
		/// then derives the goal ratio, best speed, adjustment speeds and goal time cap.
		/// pilotsInGoal false forces the maximum goal-ratio adjustment speed.
		/// </summary>
		protected virtual void CalculateScoringParameter(bool pilotsInGoal)
		{
			_taskScoreParams = new TbsTaskScoreParams();
			double taskDistance = _taskDefinition.TaskDistance / 1000;
			double ssDistance = _taskDefinition.SpeedSectionDistance / 1000;
			_taskScoreParams.TaskDistance = taskDistance;
			_taskScoreParams.SpeedSectionDistance = ssDistance;
			foreach (TbsParticipant p in _participants)
			{
				bool FlewTaskDist = false;
				_taskScoreParams.NumberOfPilotsPresent++;
				if (p.Flew)
				{
					_taskScoreParams.NumberOfPilotsFlying++;
				}
				if (p.Landed_before_stop)
				{
					_taskScoreParams.NumberOfPilotsLandedBeforeStop++;
				}
				if (p.Flew)
				{
					// Landing out is judged on real distance, and a task distance of 0 counts
					// every pilot who flew.
					if (p.RealDistance < taskDistance || taskDistance == 0)
					{
						_taskScoreParams.NumberOfPilotsLandingOut++;
					}
				}
				if (p.Flew && p.FinishedSpeedSectionTime != null)
				{
					_taskScoreParams.NumberOfPilotsReachingESS++;
				}

				if (p.Flew && p.Result.Started_ss != null)
				{
					if (_taskScoreParams.Last_start_time == null ||
						p.Result.Started_ss.Utc_time >
						_taskScoreParams.Last_start_time.Utc_time)
					{
						_taskScoreParams.Last_start_time = p.Result.Started_ss;
					}
				}
				// Goal is judged on Distance, which can include bonus distance. So in a stopped
				// task a pilot with real 78, bonus 80 and task 80 counts as both in goal and
				// landed out.
				if (p.Flew && p.Distance >= taskDistance && taskDistance > 0)
				{
					FlewTaskDist = true;
					_taskScoreParams.NumberOfPilotsReachingGoal++;
				}
				
				// Best distances are capped at the task distance. For example, 82 against a task
				// of 80 records 80.
				if (p.Distance > _taskScoreParams.Best_dist)
				{
					if (taskDistance > 0 && p.Distance > taskDistance)
					{
						_taskScoreParams.Best_dist = taskDistance;
					}
					else
					{
						_taskScoreParams.Best_dist = p.Distance;
					}
				}

				if (p.RealDistance > _taskScoreParams.Best_real_dist)
				{
					if (taskDistance > 0 && p.RealDistance > taskDistance)
					{
						_taskScoreParams.Best_real_dist = taskDistance;
					}
					else
					{
						_taskScoreParams.Best_real_dist = p.RealDistance;
					}
				}
				// Only goal pilots with a positive speed section time feed the time of the last
				// pilot in goal and the best finish time.
				if (p.TResult.Ss_Time > TimeSpan.Zero & FlewTaskDist)
				{
					if (_taskScoreParams.TimeOfLastPilotInGoal < p.TResult.Ss_Time)
					{
						_taskScoreParams.TimeOfLastPilotInGoal = p.TResult.Ss_Time;
					}
					if (_taskScoreParams.Best_finish_time > p.Result.Ss_Time)
					{
						_taskScoreParams.Best_finish_time = p.Result.Ss_Time;
					}
				}
				// Counts the turnpoint times that are set rather than the highest index. For
				// example, times at TP1, TP2 and TP4 count as 3.
				short lastTurnpoint = 0;
				if (p.TurnpointTimes != null)
				{
					foreach (Time t in p.TurnpointTimes)
					{
						if (t != null)
						{
							lastTurnpoint++;
						}
					}
				}
				if (lastTurnpoint > _taskScoreParams.MaxLastTp)
				{
					_taskScoreParams.MaxLastTp = lastTurnpoint;
				}
			}
			double bestFinishHours = _taskScoreParams.Best_finish_time.TotalHours;
			// For example, 12 of 40 flying pilots in goal gives 0.3.
			_taskScoreParams.GoalRatio = 
				(double)_taskScoreParams.NumberOfPilotsReachingGoal/_taskScoreParams.NumberOfPilotsFlying;
			// The adjustment speed bounds are MaxTaskSpeed times each factor, rounded to two
			// decimals. For example, 40 with factors 0.8 and 0.4 gives 32 and 16.
			double maxAdjSpeed = Math.Round(_tbsParameter.MaxTaskSpeed * _tbsParameter.MaxAdjSpeedFactor, 2, MidpointRounding.AwayFromZero);
			double minAdjSpeed = Math.Round(_tbsParameter.MaxTaskSpeed * _tbsParameter.MinAdjSpeedFactor, 2, MidpointRounding.AwayFromZero);
			// Speed section distance over best finish hours, at two decimals, and 0 without goal
			// pilots. For example, 45.68 in 1.5 h gives 30.45.
			_taskScoreParams.BestSpeed = _taskScoreParams.NumberOfPilotsReachingGoal > 0 ? 
				Math.Round(_taskScoreParams.SpeedSectionDistance / bestFinishHours, 2, MidpointRounding.AwayFromZero) : 0;

			// max + min − best speed, clamped to [min, max]. For example, with 32, 16 and 30.45
			// this gives 17.55. A best speed of 10 would give 38 and be capped at 32.
			_taskScoreParams.WinnerAdjustmentSpeed = Math.Round(
				Math.Max(
				Math.Min(maxAdjSpeed, maxAdjSpeed + minAdjSpeed - _taskScoreParams.BestSpeed),
				minAdjSpeed),
				2, MidpointRounding.AwayFromZero);

			if (pilotsInGoal)
			{
				// The maximum minus goal ratio × (max − min) / Nom_goal, floored at the minimum.
				// For example, ratio 0.3 and Nom_goal 0.5 give 32 − 9.6 = 22.4.
				_taskScoreParams.GoalRatioAdjustmentSpeed =
					Math.Round(Math.Max(maxAdjSpeed - _taskScoreParams.GoalRatio 
					* (maxAdjSpeed - minAdjSpeed)/ (double)_tbsParameter.Nom_goal, minAdjSpeed), 2, MidpointRounding.AwayFromZero);
			}
			else
			{
				_taskScoreParams.GoalRatioAdjustmentSpeed = maxAdjSpeed;
			}
			// The goal time cap is a multiple of the best finish time in hours, and the multiple
			// shrinks as that time grows. For example, with a bottom factor of 1.2, a top factor
			// of 2 and bestFinishHours = 1.5 h, the cap is max(1.2, 2 - 0.75) * 1.5 = 1.875 h.
			_taskScoreParams.MaxTimeForGoal = TimeSpan.FromHours(
				Math.Max(_tbsParameter.MaxGoalTimeBottomFactor, _tbsParameter.MaxGoalTimeTopFactor - bestFinishHours / 2) * bestFinishHours);
			_taskScoreParams.NumberOfSprintTurnpoints = _taskDefinition.SprintTurnpoints.Count;
		}
		/// <summary>
		/// Only launch validity is computed, and it scales every task time in CalculateMainScoring.
		/// </summary>
		private void CalculateValidity()
		{
			_taskScoreParams.LaunchValidity = CalculateLaunchValidity();
		}

		/// <summary>
		/// With minLaunch = 1 − Nom_launch, validity is the flying fraction / (Nom_launch −
		/// minLaunch) − minLaunch / Nom_launch, clamped to [0, 1]. For example, Nom_launch 0.96
		/// with 90 % flying gives 0.9/0.92 − 0.04/0.96, which is about 0.937.
		/// </summary>
		private double CalculateLaunchValidity()
		{
			double minLaunch = 1 - (double)_tbsParameter.Nom_launch;
			double launch = (double)_taskScoreParams.NumberOfPilotsFlying / (double)_taskScoreParams.NumberOfPilotsPresent;
			return Math.Min(1, 
				Math.Max(0, launch / ((double)_tbsParameter.Nom_launch - minLaunch) - minLaunch/(double)_tbsParameter.Nom_launch));
		}

		#endregion

		#region ISf Members
		/// <summary>
		/// Returns a new factory on each call, carrying the filter flags, the goal-if-ESS flag that
		/// the constructor turns off, and the base formula parameter. CheckTracklog casts its
		/// flights to TbsFlight.
		/// </summary>
		public override IFlightFactory GetFlightFactory()
		{
			return new TbsFlightFactory(
						_useTracklogFilter,
						_ignoreMissingTracklogpointsInsideFirstTurnpoint,
						_allow_goal_if_ess_in_stopped_task,
						this._scoreFormulaParameter);
		}
		/// <summary>
		/// Ignores both arguments and returns the formula's fixed score-back time.
		/// </summary>
		public override int GetForcedScoreBackTime(bool is_pg_comp, ListBox.ObjectCollection start_gates)
		{
			return _tbsParameter.Score_back_time;
		}
		#endregion

		#region Results
		/// <summary>
		/// Forms teams from the distinct nation code values or the values of a custom attribute.
		/// Each member's time per task is task time minus total bonus, or the task's max time when
		/// the member has no result or no task time. Teams short of team_score_size are padded with
		/// max-time placeholders. Per task, the team_score_size best members from position
		/// first_to_count on are counted. Teams are ranked ascending, and the result is written as
		/// a fresh FsTeamResult.
		/// </summary>
		public virtual void CreateTeamResults(Fsdb fsdb, int[] task_ids, string taskList, int first_to_count, int team_score_size, string resultId, string title)
		{
			string[] names;
			if (resultId == "nat_code_3166_a3")
			{
				names = fsdb.Competition_Participants_Get_nat_code_3166_a3_values();
			}
			else
			{
				names = fsdb.Competition_Participants_Get_CustomAttribute_values(resultId);
			}

			// Fetched once for all tasks. It throws when a task has no FsTaskScoreParams.
			Dictionary<int, TimeSpan> maxTaskTimes = GetTaskMaxTimes(fsdb, task_ids);

			List<Team> teams = new List<Team>();
			for (int i = 0; i < names.Length; i++)
			{
				// Null or empty values form no team.
				if (names[i] != null && names[i] != "")
				{
					Team t = new Team();
					t.team_members = new List<Team.TeamMember>();
					t.name = names[i];

					// Matches participants whose custom attribute of this name has this value.
					// Nation codes are matched on a participant attribute instead. Both values are
					// quoted through Util.GetXPathString.
					string pattern = "[FsCustomAttributes/FsCustomAttribute/@name=" + Util.GetXPathString(resultId) + 
						" and FsCustomAttributes/FsCustomAttribute/@value=" + Util.GetXPathString(t.name) + "]";
					if (resultId == "nat_code_3166_a3")
					{
						pattern = "[@nat_code_3166_a3=" + Util.GetXPathString(t.name) + "]";
					}

					string[] ids = fsdb.Competition_Participants_Get_ids(pattern);
					for (int j = 0; j < ids.Length; j++)
					{
						Team.TeamMember tm = new Team.TeamMember();
						tm.task_times = new TimeSpan[task_ids.Length];
						tm.task_ids = task_ids;
						tm.task_score_counts = new bool[task_ids.Length];
						tm.id = ids[j];

						for (int k = 0; k < task_ids.Length; k++)
						{
							Dictionary<string, string> atts = fsdb.GetTaskParticipantAttributes(task_ids[k], Int32.Parse(tm.id));
							// A scored pilot without a task time is charged the task's max time,
							// like a pilot with no result.
							if (atts != null && atts.ContainsKey("FsResult.points"))
							{
								TimeSpan timeOfTask = TimeSpan.Zero;
								TimeSpan bonusTime = TimeSpan.Zero;
								if (atts != null && atts.ContainsKey("FsResult.tasktime"))
								{
									timeOfTask = TimeSpan.Parse(atts["FsResult.tasktime"]);
								}
								else
								{
									timeOfTask = maxTaskTimes[task_ids[k]];
								}
								if (atts != null && atts.ContainsKey("FsResult.TbsBonusResult.totalBonusTime"))
								{
									bonusTime = TimeSpan.Parse(atts["FsResult.TbsBonusResult.totalBonusTime"]);
								}
								tm.task_times[k] = timeOfTask - bonusTime;
								tm.sum_all_times += tm.task_times[k];
							}
							else
							{
								tm.task_times[k] = maxTaskTimes[task_ids[k]];
								tm.sum_all_times += tm.task_times[k];
							}
						}
						t.team_members.Add(tm);
					}

					// Placeholders carry the team name as id and max times, so a small team is not
					// favoured. For example, a team size of 3 with 2 members adds one placeholder,
					// and larger teams add none.
					for (int j = ids.Length; j < team_score_size; j++)
					{
						Team.TeamMember tm = new Team.TeamMember();
						tm.id = names[i];
						tm.task_times = new TimeSpan[task_ids.Length];
						tm.task_ids = task_ids;
						tm.task_score_counts = new bool[task_ids.Length];
						for (int k = 0; k < task_ids.Length; k++)
						{
							tm.task_times[k] = maxTaskTimes[task_ids[k]];
							tm.sum_all_times += tm.task_times[k];
						}
						t.team_members.Add(tm);
					}

					for (int k = 0; k < task_ids.Length; k++)
					{
						// The comparison reads this static field, so it must be set to the task
						// position before each sort.
						Team.TeamMemberComparison.task_id = k;
						t.team_members.Sort(new Comparison<Team.TeamMember>(
							Team.TeamMemberComparison.SortAscOnTaskTimes));
						// For example, first_to_count 1 with team_score_size 3 counts positions 0
						// to 2, the three fastest on this task, while first_to_count 2 skips the
						// fastest. Each task picks its own counting members.
						for (int j = first_to_count - 1; j < first_to_count - 1 + team_score_size && j < t.team_members.Count; j++)
						{
							Team.TeamMember tm = t.team_members[j];
							tm.task_score_counts[k] = true;
							tm.sum_counting_results += tm.task_times[k];
							t.team_members[j] = tm;
							t.totalTime += tm.task_times[k];
						}
					}

					teams.Add(t);
				}
			}
			XmlElement xe_FsCompetition = fsdb.XE_FsCompetition();
			XmlElement result = CreateTeamResultElement(xe_FsCompetition, taskList, resultId, title);
			// Rank changes only when a team's total is strictly above the largest so far, so equal
			// totals share a rank. For example, 5 h, 5 h and 6 h give 1, 1 and 3. A team with a
			// zero total keeps rank 0.
			teams.Sort(new Comparison<Team>(Team.SortAscOnTimes));
			TimeSpan maxTimeSoFar = TimeSpan.Zero;
			int rank = 0;
			for (int i = 0; i < teams.Count; i++)
			{
				Team t = teams[i];
				if (t.totalTime > maxTimeSoFar)
				{
					rank = i + 1;
					maxTimeSoFar = t.totalTime;
				}
				t.rank = rank;
				t.Xml(result);
			}

		}
		/// <summary>
		/// Reads maxtime for each task with TimeSpan.Parse, which throws on malformed text. A
		/// duplicate task id makes Dictionary.Add throw.
		/// </summary>
		protected static Dictionary<int, TimeSpan> GetTaskMaxTimes(Fsdb fsdb, int[] task_ids)
		{
			Dictionary<int, TimeSpan> d = new Dictionary<int, TimeSpan>();
			foreach (int task_id in task_ids)
			{
				XmlElement xe_FsTask = fsdb.XE_FsTask(task_id);
				string xPath = "FsTaskScoreParams";
				XmlElement xe_FsTaskScoreParams = (XmlElement)xe_FsTask.SelectSingleNode(xPath);
				if (xe_FsTaskScoreParams == null)
					throw new ApplicationException("GetTaskMaxTimes: '" + xPath + "' not found");
				d.Add(task_id, TimeSpan.Parse(xe_FsTaskScoreParams.GetAttribute("maxtime")));
			}
			return d;
		}
		/// <summary>
		/// Creates the FsTeamResults container when it is missing, and removes an earlier result
		/// with the same id and task list so that it is replaced, not duplicated. The new element
		/// is stamped with the current local time.
		/// </summary>
		protected XmlElement CreateTeamResultElement(XmlElement xe_comp, string taskList, string resultId, string title)
		{
			XmlElement xe_FsTeamResults = xe_comp.SelectSingleNode("FsTeamResults") as XmlElement;
			if (xe_FsTeamResults == null)
			{
				xe_FsTeamResults = xe_comp.OwnerDocument.CreateElement("FsTeamResults");
				xe_comp.AppendChild(xe_FsTeamResults);
			}
			XmlElement result = xe_FsTeamResults.SelectSingleNode(
				"FsTeamResult[@id='" + resultId + "' and @tasks='" + taskList + "']") as XmlElement;
			if (result != null)
			{
				xe_FsTeamResults.RemoveChild(result);
			}
			result = xe_FsTeamResults.OwnerDocument.CreateElement("FsTeamResult");
			result.SetAttribute("id", resultId);
			result.SetAttribute("title", title);
			result.SetAttribute("tasks", taskList);
			result.SetAttribute("ts", Time.TimeFormatedWithUtcOffset(DateTime.Now));
			xe_FsTeamResults.AppendChild(result);
			return result;
		}

		/// <summary>
		/// Holds one team's members and its total, which is the sum of the counting task times.
		/// </summary>
		private class Team
		{
			internal int rank;
			internal string name;
			internal List<TeamMember> team_members;
			internal TimeSpan totalTime;

			/// <summary>
			/// Orders by total time ascending, so the lowest total comes first.
			/// </summary>
			internal static int SortAscOnTimes(Team x, Team y)
			{
				if (x.totalTime < y.totalTime)
				{
					return -1;
				}
				else if (x.totalTime > y.totalTime)
				{
					return 1;
				}
				return 0;
			}
			/// <summary>
			/// Writes the team, then its members sorted by the sum of all their task times, not
			/// only the counting ones.
			/// </summary>
			internal void Xml(XmlElement xe_FsTeamResults)
			{
				XmlElement xe_FsTeam = xe_FsTeamResults.OwnerDocument.CreateElement("FsTeam");
				xe_FsTeamResults.AppendChild(xe_FsTeam);
				xe_FsTeam.SetAttribute("rank", this.rank.ToString());
				xe_FsTeam.SetAttribute("name", this.name);
				xe_FsTeam.SetAttribute("totaltime", TbsUtil.FormatTimeDiff(totalTime, ""));
				team_members.Sort(new Comparison<TeamMember>(TeamMemberComparison.SortAscOnTotalTime));
				foreach (TeamMember m in team_members)
				{
					m.Xml(xe_FsTeam);
				}
			}
			/// <summary>
			/// Hours include whole days, so 1 day, 2 h, 5 min and 3 s prints as 26:05:03.
			/// </summary>
			public override string ToString()
			{
				return string.Format("Rank: {0} Totaltime: {2:#0} Team: {1}", rank, 
					name,
					string.Format("{0}:{1:#00}:{2:#00}", 
						totalTime.Days * 24 + totalTime.Hours,
						totalTime.Minutes, 
						totalTime.Seconds)
					);
			}
			/// <summary>
			/// Comparisons used to sort team members. task_id holds a position in task_times, not a
			/// task id.
			/// </summary>
			internal class TeamMemberComparison
			{
				internal static int task_id;
				internal static int SortAscOnTaskTimes(TeamMember x, TeamMember y)
				{
					if (x.task_times[task_id] < y.task_times[task_id])
					{
						return -1;
					}
					else if (x.task_times[task_id] > y.task_times[task_id])
					{
						return 1;
					}
					return 0;
				}

				internal static int SortAscOnTotalTime(TeamMember x, TeamMember y)
				{
					if (x.sum_all_times < y.sum_all_times)
					{
						return -1;
					}
					else if (x.sum_all_times > y.sum_all_times)
					{
						return 1;
					}
					return 0;
				}
			}
			/// <summary>
			/// Parallel arrays indexed by task position: ids, times and whether that time counted
			/// for the team. sum_all_times covers every task, while sum_counting_results covers
			/// only the counting ones.
			/// </summary>
			internal class TeamMember
			{
				internal string id;
				internal int[] task_ids;
				internal TimeSpan[] task_times;
				internal bool[] task_score_counts;
				internal TimeSpan sum_counting_results;
				internal TimeSpan sum_all_times;

				/// <summary>
				/// Writes one FsTask per task position with the formatted time, the task id and
				/// counts as "1" or "0".
				/// </summary>
				internal void Xml(XmlElement xe_FsTeam)
				{
					XmlElement xe_FsParticipant = xe_FsTeam.OwnerDocument.CreateElement("FsParticipant");
					xe_FsTeam.AppendChild(xe_FsParticipant);
					xe_FsParticipant.SetAttribute("id", this.id);
					for (int i = 0; i < task_times.Length; i++)
					{
						XmlElement xe_FsTask = xe_FsParticipant.OwnerDocument.CreateElement("FsTask");
						xe_FsParticipant.AppendChild(xe_FsTask);
						xe_FsTask.SetAttribute("tasktotaltime", TbsUtil.FormatTimeDiff(task_times[i], ""));
						xe_FsTask.SetAttribute("id", task_ids[i].ToString());
						xe_FsTask.SetAttribute("counts", task_score_counts[i] ? "1" : "0");
					}
				}
				public override string ToString()
				{
					return string.Format("Id: {0} Sum counting results: {1:#0}", id, sum_counting_results);
				}
			}
		}

		/// <summary>
		/// For each filtered participant, reads every task's published result with this resultId.
		/// Each task becomes a TaskScore with the pilot's time, or the max time, the best time, the
		/// validity, the date and the ABS/DNF flags. Pilots with no valid task are left out,
		/// discards are applied, and overall and sprint results are written into a new competition
		/// result.
		/// </summary>
		public virtual void CreateCompetitionResults(Fsdb fsdb, int[] task_ids, string taskList, List<int> filter, 
			string resultId, string title, int top, bool normalize_1000, decimal discard_factor)
		{
			List<InternalCompParticipant> cps = new List<InternalCompParticipant>();
			XmlElement xe_comp = fsdb.XE_FsCompetition();
			// The competition end date is compared with task dates for the no-discard-on-last-day
			// rule.
			DateTime comp_end = DateTime.Parse(xe_comp.GetAttribute("to"));

			string xPath = "FsScoreFormula";
			XmlElement xe_compSfScoringFormula = (XmlElement)xe_comp.SelectSingleNode(xPath);
			if (xe_compSfScoringFormula == null)
				throw new ApplicationException("CreateCompetitionResults: '" + xPath + "' (comp) not found");

			// Local competition participant id:s
			foreach (string participantIdString in fsdb.Competition_Participants_Get_ids())
			{
				int participantId = Int32.Parse(participantIdString);
				if (filter.Contains(participantId))
				{
					InternalCompParticipant cp = new InternalCompParticipant();
					cp.Id = participantId;
					bool any_task_valid_for_participant = false;
					for (int i = 0; i < task_ids.Length; i++)
					{
						XmlElement xe_FsTask = fsdb.XE_FsTask(task_ids[i]);
						xPath = "FsTaskResults/FsTaskResult[@id='" + resultId + "']";
						// Every task must already have an FsTaskResult with this id, such as one
						// that CreateTaskResults makes. Otherwise the lookup on the next line
						// fails.
						XmlElement xe_FsTaskResult = (XmlElement)xe_FsTask.SelectSingleNode(xPath);						
						xPath = "FsTaskScoreParams";
						XmlElement xe_FsTaskScoreParams = (XmlElement)xe_FsTaskResult.SelectSingleNode(xPath);
						if (xe_FsTaskScoreParams == null)
							throw new ApplicationException("CreateCompetitionResults: '" + xPath + "' not found");
						xPath = "FsTaskDefinition/FsTurnpoint";
						XmlElement xe_FsTaskDefinition = (XmlElement)xe_FsTaskResult.SelectSingleNode(xPath);
						if (xe_FsTaskDefinition == null)
							throw new ApplicationException("CreateCompetitionResults: '" + xPath + "' (task) not found");

						TimeSpan maxtime = TimeSpan.Parse(xe_FsTaskScoreParams.GetAttribute("maxtime"));
						TimeSpan besttime = TimeSpan.Parse(xe_FsTaskScoreParams.GetAttribute("besttime"));
						double validity;
						Util.ParseDouble(xe_FsTaskScoreParams.GetAttribute("launchvalidity"), out validity);
						// The date is the first ten characters of the first turnpoint's open time,
						// which is the date part only.
						DateTime task_date =
							DateTime.Parse(xe_FsTaskDefinition.GetAttribute("open").Substring(0, 10));
						bool toHigh = false;
						bool toLow = false;
						TaskScore ts = new TaskScore();
						ts.TaskId = task_ids[i];
						// If no time, participant has no FsResult, is DNF, 
						// or competition result doesn't contain FsResult: 
						// Time = maxtime, unless deviant rank (ABS/DNF)
						TimeSpan timeOfTask = TimeSpan.Zero;
						Dictionary<string, string> atts = fsdb.GetTaskParticipantResultAttributes(task_ids[i], resultId, cp.Id);
						// A missing task time means max time and the ABS flag. A rank attribute
						// then overrides both flags, so a numeric rank clears ABS, while "ABS" or
						// "DNF" sets the matching flag.
						if (atts != null && atts.ContainsKey("tasktime"))
						{
							timeOfTask = TimeSpan.Parse(atts["tasktime"]);
						}
						else
						{
							timeOfTask = maxtime;
							toLow = true;
						}
						if (atts != null && atts.ContainsKey("rank"))
						{
							toLow = atts["rank"].Equals("ABS");
							toHigh = atts["rank"].Equals("DNF");
						}
						// One task that is neither ABS nor DNF is enough to keep the pilot in the
						// results.
						any_task_valid_for_participant = any_task_valid_for_participant || (!toLow && !toHigh);

						ts.TaskTime = timeOfTask;
						ts.BestTime = besttime;
						ts.Validity = validity;
						ts.Date = task_date;
						ts.IsABS = toLow;
						ts.IsDNF = toHigh;

						if (atts != null && atts.ContainsKey("totalBonusTime"))
						{
							ts.BonusTime = TimeSpan.Parse(atts["totalBonusTime"]);
						}
						cp.AddTaskScore(ts);
					}
					if (any_task_valid_for_participant)
					{
						if (discard_factor > 0)
						{
							// The number of tasks times the factor, truncated to int. For example,
							// 7 tasks at 0.25 give 1.75, so 1 discard, and 8 tasks give 2.
							int discardedTasks = (int)Math.Round(task_ids.Length / (1 / discard_factor), 2);
							if (discardedTasks > 0)
							{
								CalculateDiscards(cp, discardedTasks, comp_end, _tbsParameter.NoDiscardOnLastDay);
							}
						}
						cps.Add(cp);
					}
				}
			}
			{
				// The sprint result element is nested inside the overall result element just
				// created.
				XmlElement xe_competitionResult = CreateCompetitionResultXml(task_ids, taskList, cps, xe_comp, title, top, resultId);
				AppendOverallResultsXml(xe_competitionResult, task_ids, cps);

				XmlElement xe_competitionSprintResult = 
					CreateCompetitionSprintResultXml(task_ids, taskList, cps, xe_competitionResult, title, top, resultId);
				AppendSprintResultsXml(xe_competitionSprintResult, task_ids, cps);
			}
		}
		/// <summary>
		/// Orders the scores by SortDescOnDifferenceToBestTime and discards the first n. When the
		/// last-day rule applies and a score falls on lastTaskDate, the next score is discarded in
		/// its place and the count grows by one. For example, with n = 1 and the last day first,
		/// the second score is discarded. Scores are then reset and put back in task id order.
		/// </summary>
		private void CalculateDiscards(InternalCompParticipant participant, int numberOfDiscardedTasks, DateTime lastTaskDate, 
			bool noDiscardOnLastDay)
		{
			List<TaskScore> l = participant.TaskScores;
			l.Sort(new Comparison<TaskScore>(TaskScore.SortDescOnDifferenceToBestTime));
			for (int i = 0; i < numberOfDiscardedTasks; i++)
			{
				TaskScore t = l[i];
				if (noDiscardOnLastDay && t.Date == lastTaskDate)
				{
					t = l[++i];
					numberOfDiscardedTasks++;
				}
				t.Discard();
			}
			participant.ResetScores();
			l.Sort(new Comparison<TaskScore>(TaskScore.SortAscOnTaskId));
		}
		/// <summary>
		/// Creates the FsCompetitionResults container if needed and replaces an earlier result with
		/// the same id, top and task list. A top of 0 or below is written as "all".
		/// </summary>
		protected virtual XmlElement CreateCompetitionResultXml(int[] task_ids, string taskList, List<InternalCompParticipant> cps, 
			XmlElement xe_comp, string title, int top, string resultId)
		{
			XmlElement xe_competitionResult = xe_comp.SelectSingleNode("FsCompetitionResults") as XmlElement;
			if (xe_competitionResult == null)
			{
				xe_competitionResult = xe_comp.OwnerDocument.CreateElement("FsCompetitionResults");
				xe_comp.AppendChild(xe_competitionResult);
			}
			string topString = top > 0 ? top.ToString() : "all";
			XmlNode oldNode = xe_competitionResult.SelectSingleNode(
				"FsCompetitionResult[@id='" + resultId + "'and @top='" + topString + "' and @tasks='" + taskList + "']");
			if (oldNode != null)
			{
				xe_competitionResult.RemoveChild(oldNode);
			}
			XmlElement result = xe_competitionResult.OwnerDocument.CreateElement("FsCompetitionResult");
			result.SetAttribute("id", resultId);
			result.SetAttribute("title", title);
			result.SetAttribute("top", topString);
			result.SetAttribute("tasks", taskList);
			result.SetAttribute("ts", Time.TimeFormatedWithUtcOffset(DateTime.Now));
			xe_competitionResult.AppendChild(result);
			return result;
		}
		/// <summary>
		/// The parent passed in is always the competition result that CreateCompetitionResults has
		/// just created, so a new sprint element is appended each time.
		/// </summary>
		protected virtual XmlElement CreateCompetitionSprintResultXml(int[] task_ids, string taskList, List<InternalCompParticipant> cps, 
			XmlElement xe_compResults, string title, int top, string resultId)
		{
			XmlElement xe_competitionResult = xe_compResults.SelectSingleNode("FsCompetitionSprintResult") as XmlElement;
			if (xe_competitionResult == null)
			{
				xe_competitionResult = xe_compResults.OwnerDocument.CreateElement("FsCompetitionSprintResult");
				xe_compResults.AppendChild(xe_competitionResult);
			}
			return xe_competitionResult;
		}
		/// <summary>
		/// Sorts by total competition time ascending and assigns shared ranks. Points start at 1000
		/// per task and drop by one at each new distinct time, not by position. For example, with 3
		/// tasks, totals of 5 h, 5 h and 6 h give ranks 1, 1 and 3 with 3000, 3000 and 2999 points.
		/// The list must not be empty, since cps[0] is read.
		/// </summary>
		protected virtual void AppendOverallResultsXml(XmlElement xe_competitionResult, 
			int[] task_ids, List<InternalCompParticipant> cps)
		{
			cps.Sort(new Comparison<InternalCompParticipant>(InternalCompParticipant.SortAscOnTotalCompetitionTime));
			InternalCompParticipant prevCp = cps[0];
			int rank = 1;
			int r = 1;
			int points = 1000 * task_ids.Length;
			foreach (InternalCompParticipant p in cps)
			{
				if (p.TotalCompetitionTime() != prevCp.TotalCompetitionTime())
				{
					rank = r;
					points -= 1;
				}
				++r;
				p.CompXml(xe_competitionResult, rank, points, cps[0].TotalCompetitionTime());
				prevCp = p;
			}
		}
		/// <summary>
		/// Sorts by total bonus, descending, and ranks only pilots with a positive bonus, sharing
		/// ranks on ties. For example, 120, 120 and 90 s give 1, 1 and 3. Pilots with zero bonus
		/// are not written.
		/// </summary>
		protected virtual void AppendSprintResultsXml(XmlElement xe_competitionSprintResult, 
			int[] task_ids, List<InternalCompParticipant> cps)
		{
			cps.Sort(new Comparison<InternalCompParticipant>(InternalCompParticipant.SortDescOnTotalBonusTime));
			InternalCompParticipant prevCp = cps[0];
			int rank = 1;
			int r = 1;
			foreach (InternalCompParticipant p in cps)
			{
				if (p.TotalBonusTime() > TimeSpan.Zero)
				{
					if (p.TotalBonusTime() != prevCp.TotalBonusTime())
					{
						rank = r;
					}
					++r;
					p.SprintXml(xe_competitionSprintResult, rank);
				}
				prevCp = p;
			}
		}
		/// <summary>
		/// Reads maxtime, which defaults to one day when it is missing or unparsable, and reloads
		/// the task and participants into the shared fields. It builds task, sprint and total bonus
		/// participants from each pilot's attributes and keeps only filtered ids. After ranking
		/// them, it writes a new FsTaskResult with copies of the score parameters and task
		/// definition. The task must have FsTaskScoreParams and be scored and checked.
		/// </summary>
		public virtual void CreateTaskResults(Fsdb fsdb, int task_id, List<int> filter, string resultId, string title)
		{
			XmlElement xe_task = fsdb.XE_FsTask(task_id);
			XmlElement xe_FsTaskScoreParams = (XmlElement)xe_task.SelectSingleNode("FsTaskScoreParams");

			TimeSpan maxtime = TimeSpan.FromDays(1);
			string maxtimestring = xe_FsTaskScoreParams.GetAttribute("maxtime");
			TimeSpan tsTmp;
			if (maxtimestring != null && maxtimestring.Length > 0 && 
				TimeSpan.TryParse(maxtimestring,out tsTmp))
			{
				maxtime = tsTmp;
			}
			// Starts at one day and takes the smallest time among the filtered participants. Each
			// participant's result is then written relative to it.
			TimeSpan bestarrivaltime = TimeSpan.FromDays(1);
			
			LoadTask(xe_task);
			LoadAllParticipants(xe_task);

			List<TbsTaskParticipant> taskParticipants = new List<TbsTaskParticipant>();
			List<TbsTaskBonusParticipant> taskBonusParticipants = new List<TbsTaskBonusParticipant>();
			Dictionary<int, List<TbsTurnpointBonusParticipant>> turnpointBonusParticipants = 
				new Dictionary<int,List<TbsTurnpointBonusParticipant>>();

			foreach (KeyValuePair<int, TbsTurnpoint> sprintKp in _taskDefinition.SprintTurnpoints)
			{
				turnpointBonusParticipants.Add(sprintKp.Key, new List<TbsTurnpointBonusParticipant>());
			}

			string xPath = "Fs/FsCompetition/FsTasks/FsTask[@id='" + task_id + "']/FsParticipants/FsParticipant";

			XmlNodeList nl = fsdb.Xdoc.SelectNodes(xPath);
			xPath = "Fs/FsCompetition/FsTasks/FsTask[@id='" + task_id + "']/FsParticipants/FsParticipant/FsFlightData";
			XmlNodeList nlFsFlightData = fsdb.Xdoc.SelectNodes(xPath);
			xPath = "Fs/FsCompetition/FsTasks/FsTask[@id='" + task_id + "']/FsParticipants/FsParticipant/FsResult";
			XmlNodeList nlFsResult = fsdb.Xdoc.SelectNodes(xPath);

			if (nlFsResult.Count == 0)
			{
				throw new ApplicationException(String.Format("Task {0} must be scored first.", task_id.ToString()));
			}
			if (nlFsFlightData.Count == 0)
			{
				throw new ApplicationException(String.Format("Tracks for task {0} must be checked first.", task_id.ToString()));
			}
			// The totals are compared over the whole task, not per participant.
			if (nlFsResult.Count != nlFsFlightData.Count)
			{
				throw new ApplicationException("This should not happen. The fsdb file must've been edited outside FS. Number of FsResult elements under FsTask is different from no of FsFlightData elements.");
			}
			foreach (XmlElement xe_participant in nl)
			{
				int id = Int32.Parse(xe_participant.GetAttribute("id"));
				Dictionary<string, string> atts = fsdb.GetTaskParticipantAttributes(task_id, id);
				TbsTaskParticipant p = new TbsTaskParticipant(id, atts, maxtime);
				TbsTaskBonusParticipant tp = null;
				Dictionary<int, TbsTurnpointBonusParticipant> tpsTmp = new Dictionary<int, TbsTurnpointBonusParticipant>();

				// Create turnpoint bonus participants only 
				// if (participant has) TbsBonusResult elements
				if (atts.ContainsKey("FsResult.TbsBonusResult"))
				{
					// Bonus attributes use the 0-based index, so sprint turnpoint 3 is read from
					// "FsResult.TbsBonusResult.bonusTime_2".
					foreach (KeyValuePair<int, TbsTurnpoint> kp in _taskDefinition.SprintTurnpoints)
					{
						string attTSTmp = "FsResult.TbsBonusResult.bonusTime_" + (kp.Key - 1);
						if (atts.ContainsKey(attTSTmp))
						{
							tpsTmp.Add(kp.Key, new TbsTurnpointBonusParticipant(id, atts, kp.Key - 1));
						}
					}
					tp = new TbsTaskBonusParticipant(id, atts);
				}
				// Participants outside the filter are built but dropped here, so they affect
				// neither the best time nor the rankings.
				if (filter.Contains(p.Id))
				{
					taskParticipants.Add(p);
					if (p.Time < bestarrivaltime)
					{
						bestarrivaltime = p.Time;
					}
					foreach (int key in tpsTmp.Keys)
					{
						turnpointBonusParticipants[key].Add(tpsTmp[key]);
					}
					if (tp != null)
					{
						taskBonusParticipants.Add(tp);
					}
				}
			}
			TbsTaskParticipant.RankByTimeAsc(taskParticipants);
			foreach (KeyValuePair<int, TbsTurnpoint> kp in _taskDefinition.SprintTurnpoints)
			{
				TbsTurnpointBonusParticipant.RankByTimeDesc(turnpointBonusParticipants[kp.Key]);
			}
			TbsTaskBonusParticipant.RankByTimeDesc(taskBonusParticipants);

			XmlElement xe_FsTaskResult = CreateTaskResultElement(xe_task, resultId, title);
			// Deep copies, so the stored result keeps these values when the task's own elements
			// change later.
			XmlElement xe_FsTaskScoreParams2 = (XmlElement)xe_FsTaskScoreParams.CloneNode(true);
			XmlElement xe_FsTaskDefinition = (XmlElement)xe_task.SelectSingleNode("FsTaskDefinition").CloneNode(true);
			
			xe_FsTaskResult.AppendChild(xe_FsTaskScoreParams2);
			xe_FsTaskResult.AppendChild(xe_FsTaskDefinition);
			XmlElement xe_FsTaskResultParticipants = xe_task.OwnerDocument.CreateElement("FsTaskResultParticipants");
			xe_FsTaskResult.AppendChild(xe_FsTaskResultParticipants);
			foreach (TbsTaskParticipant p in taskParticipants)
			{
				p.AppendResultXml(xe_FsTaskResultParticipants, maxtime, bestarrivaltime, _taskDefinition.TaskDistance);
			}
			CreateBonusResultXml(xe_FsTaskResult, turnpointBonusParticipants, taskBonusParticipants);

			// Set to false after this method has changed the document.
			fsdb.Xdoc_saved = false;
		}
		/// <summary>
		/// Creates the FsTaskResults container when needed and replaces an earlier result with the
		/// same id. The new element records the title, the current local time and the result
		/// pattern for the formula's number of decimals.
		/// </summary>
		protected XmlElement CreateTaskResultElement(XmlElement xe_FsTask, string resultId, string title)
		{
			XmlElement xe_FsTaskResults = xe_FsTask.SelectSingleNode("FsTaskResults") as XmlElement;
			if (xe_FsTaskResults == null)
			{
				xe_FsTaskResults = xe_FsTask.OwnerDocument.CreateElement("FsTaskResults");
				xe_FsTask.AppendChild(xe_FsTaskResults);
			}
			XmlElement oldChild = xe_FsTaskResults.SelectSingleNode("FsTaskResult[@id='" + resultId + "']") as XmlElement;
			if (oldChild != null)
			{
				xe_FsTaskResults.RemoveChild(oldChild);
			}
			XmlElement xe_FsTaskResult = xe_FsTask.OwnerDocument.CreateElement("FsTaskResult");
			xe_FsTaskResults.AppendChild(xe_FsTaskResult);
			xe_FsTaskResult.SetAttribute("id", resultId);
			xe_FsTaskResult.SetAttribute("title", title);
			xe_FsTaskResult.SetAttribute("ts",
				Time.TimeFormatedWithUtcOffset(DateTime.Now));
			xe_FsTaskResult.SetAttribute("result_pattern",
				Util.GetResultPattern(GetScoreFormulaParameter().Number_of_decimals_task_results));

			return xe_FsTaskResult;
		}
		/// <summary>
		/// Writes one TbsTurnpointBonusResult per sprint turnpoint with its number, name and
		/// radius, even when no pilot earned a bonus there. Each lists its ranked pilots, and a
		/// single TbsTaskBonusResult with the ranked totals follows.
		/// </summary>
		private void CreateBonusResultXml(XmlElement xe_FsTaskResults, Dictionary<int, List<TbsTurnpointBonusParticipant>> turnpointBonusParticipants, 
			List<TbsTaskBonusParticipant> taskBonusParticipants)
		{
			XmlElement xe_TbsBonusResults = xe_FsTaskResults.OwnerDocument.CreateElement("TbsBonusResults");
			xe_FsTaskResults.AppendChild(xe_TbsBonusResults);

			//Sprint results
			foreach (KeyValuePair<int, TbsTurnpoint> kp in _taskDefinition.SprintTurnpoints)
			{
				XmlElement xe_TbsTurnpointBonusResult = xe_FsTaskResults.OwnerDocument.CreateElement("TbsTurnpointBonusResult");
				xe_TbsTurnpointBonusResult.SetAttribute("turnpoint", kp.Key.ToString());
				xe_TbsTurnpointBonusResult.SetAttribute("name", kp.Value.Name);
				xe_TbsTurnpointBonusResult.SetAttribute("radius", kp.Value.Radius.ToString());
				xe_TbsBonusResults.AppendChild(xe_TbsTurnpointBonusResult);
				foreach (TbsTurnpointBonusParticipant p in turnpointBonusParticipants[kp.Key])
				{
					p.AppendResultXml(xe_TbsTurnpointBonusResult);
				}
			}

			//Task bonus results
			XmlElement xe_TbsTaskBonusResult = xe_FsTaskResults.OwnerDocument.CreateElement("TbsTaskBonusResult");
			xe_TbsBonusResults.AppendChild(xe_TbsTaskBonusResult);
			foreach (TbsTaskBonusParticipant p in taskBonusParticipants)
			{
				p.AppendResultXml(xe_TbsTaskBonusResult);
			}
		}
		#endregion
	}
}
