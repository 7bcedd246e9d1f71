/*
 * Wraps one participant's result dictionary for task ranking and result output. The constructor
 * sorts the participant into DNF, ABS or having flight data. It also parses the start-to-finish
 * time and the missing distance, which later break ties. RankByTimeAsc sorts a list with the
 * chained comparers below and assigns ranks. AppendResultXml then writes those ranks together with
 * values read back from the same dictionary. Ranks must be assigned before AppendResultXml is
 * called, since it writes Rank as it stands.
 */
using System;
using System.Collections.Generic;
using WelviTro.FsUtil;
using WelviTro.FsFsdb;
using System.Xml;
using System.Globalization;

namespace WelviTro.FsSf_TBS
{
  /// <summary>
  /// Class for holding participant information used in determining
  /// task bonus points
  /// </summary>
  internal class TbsTaskParticipant : ParticipantWithTime
  {
    #region Private members
    /// <summary>
    /// Kept so AppendResultXml can read the raw values again after construction.
    /// </summary>
    protected Dictionary<string, string> _dictionary;
    protected TaskParticipant.TaskStatus _status;
    protected TimeSpan _ss_time = TimeSpan.Zero;
    /// <summary>
    /// Defaults to double.MaxValue so that, in SortOnMissingDistanceAsc, a participant with no
    /// stored missing distance sorts after every participant that has one.
    /// </summary>
    protected double _missing_distance = double.MaxValue;
    /// <summary>
    /// Invariant culture, so decimal separators in parsed and written numbers do not depend on the
    /// machine's locale.
    /// </summary>
    private static readonly NumberFormatInfo NFI = NumberFormatInfo.InvariantInfo;
    #endregion Private members;

    #region Constructor

    public TbsTaskParticipant(int participantId, Dictionary<string, string> dic, TimeSpan maxTime)
      : base(participantId, dic, "FsResult.tasktime", "FsResult.rank", maxTime)
    {
      _dictionary = dic;
      // The three cases match the DNF, ABS and numeric-rank branches in AppendResultXml: a
      // flight-data entry without a distance is DNF, no flight-data entry at all is ABS, and
      // anything else has data.
      if (_dictionary.ContainsKey("FsFlightData") && !_dictionary.ContainsKey("FsFlightData.distance"))
      {
        _status = TaskParticipant.TaskStatus.DNF;
      }
      else if (!_dictionary.ContainsKey("FsFlightData"))
      {
        _status = TaskParticipant.TaskStatus.ABS;
      }
      else
      {
        _status = TaskParticipant.TaskStatus.HAS_DATA;
      }

      if (_dictionary.ContainsKey("FsResult.ss_time"))
      {
        _ss_time = TimeSpan.Parse(_dictionary["FsResult.ss_time"]);
      }
      if (_dictionary.ContainsKey("FsResult.missingdistance"))
      {
        // Parsed with the invariant culture it is stored in.
        _missing_distance = Double.Parse(_dictionary["FsResult.missingdistance"], NFI);
      }
    }

    #endregion // Constructor

    #region Public methods

    /// <summary>
    /// Sorts in place, then gives competition ranks: tied participants share the first rank and the
    /// next distinct time skips past the tie. For times 10, 10, 12 the loop gives 1, 1, then rank
    /// becomes 2 + 1 = 3. Only Time decides a tie here, so the further tie-breakers in
    /// SortOnTimeAscAndStatus change the order within a tied group but not its rank.
    /// </summary>
    public static void RankByTimeAsc(List<TbsTaskParticipant> participants)
    {
      participants.Sort(TbsTaskParticipant.SortOnTimeAscAndStatus);
      int rank = 1;
      int nmbr = 0;
      for (int i = 0; i < participants.Count; i++)
      {
        if (i > 0 && participants[i].Time == participants[i-1].Time)
        {
          participants[i].Rank = participants[i-1].Rank;
          nmbr++;
        }
        else
        {
          // Moves past the places taken by the preceding tied participants.
          rank += nmbr;
          nmbr = 0;
          participants[i].Rank = rank++;
        }
      }
    }

        /// <summary>
        /// Writes participant task result xml to some parent element.
        /// </summary>
        /// <param name="xe_FsTaskResult">
        /// Parent XML element
        /// </param>
        /// <param name="maxTime"></param>
        /// <param name="bestTime"></param>
        /// <param name="taskDistance"></param>
        public void AppendResultXml(XmlElement xe_FsTaskResult, TimeSpan maxTime, TimeSpan bestTime, double taskDistance)
        {
            XmlDocument doc = xe_FsTaskResult.OwnerDocument;
            XmlElement xe = doc.CreateElement("FsTaskParticipantResult");
            xe.SetAttribute("id", Id.ToString());

            // If a task result has been calculated for this participant, add some attributes
            if (_dictionary.ContainsKey("FsResult") && _dictionary.ContainsKey("FsResult.scored_ss_time"))
            {
                xe.SetAttribute("real_distance", _dictionary["FsResult.real_distance"]);
                xe.SetAttribute("started_ss", _dictionary.ContainsKey("FsResult.started_ss") ? _dictionary["FsResult.started_ss"] : "");
                xe.SetAttribute("finished_ss", _dictionary.ContainsKey("FsResult.finished_ss") ? _dictionary["FsResult.finished_ss"] : "");
                xe.SetAttribute("ss_time", TbsUtil.FormatTime(_dictionary["FsResult.ss_time"]));
                xe.SetAttribute("progressbonus", TbsUtil.FormatTime(_dictionary["FsResult.progressbonus"]));
                xe.SetAttribute("landed_before_stop", _dictionary["FsResult.landed_before_stop"]);
                xe.SetAttribute("last_altitude_above_goal", _dictionary["FsResult.last_altitude_above_goal"]);
                xe.SetAttribute("distance", _dictionary["FsResult.distance"]);
                xe.SetAttribute("missingdistance", _dictionary["FsResult.missingdistance"]);
                xe.SetAttribute("scored_ss_time", TbsUtil.FormatTime(_dictionary["FsResult.scored_ss_time"]));
                xe.SetAttribute("missingdistancepenalty", TbsUtil.FormatTime(_dictionary["FsResult.missingdistancepenalty"]));
                xe.SetAttribute("penaltytime", TbsUtil.FormatTime(_dictionary["FsResult.penaltytime"]));
            }


            //########### Bonus summary
            if (_dictionary.ContainsKey("FsResult.TbsBonusResult"))
            {
                xe.SetAttribute("totalBonusTime_show", TbsUtil.FormatTime(_dictionary["FsResult.TbsBonusResult.totalBonusTime"]));
                xe.SetAttribute("totalBonusTime", _dictionary["FsResult.TbsBonusResult.totalBonusTime"]);
            }

            // A special note if participant was included on pilot list, but didn't perform a flight
            if (_dictionary.ContainsKey("FsFlightData") && !_dictionary.ContainsKey("FsFlightData.distance"))
            {
                xe.SetAttribute("rank", "DNF");
                // The whole task distance is reported as missing, divided by 1000 and written with
                // three decimals, so a taskDistance of 85300 becomes "85.300".
                xe.SetAttribute("missingdistance", (taskDistance / 1000.0).ToString("#0.000", NFI));
                xe.SetAttribute("scored_ss_time", TbsUtil.FormatTimeDiff(Time, ""));
            }
            else if (!_dictionary.ContainsKey("FsFlightData"))
            {
                xe.SetAttribute("rank", "ABS");
                xe.SetAttribute("missingdistance", (taskDistance / 1000.0).ToString("#0.000", NFI));
                xe.SetAttribute("scored_ss_time", TbsUtil.FormatTimeDiff(Time, ""));
            }
            else
            {
                xe.SetAttribute("rank", Rank.ToString());
            }
            xe.SetAttribute("tasktime_show", TbsUtil.FormatTimeDiff(Time, ""));
            xe.SetAttribute("tasktime", Time.ToString());
            // Only participants slower than bestTime get a difference; the leader and anyone tied
            // with it get no tasktimediff attribute.
            if (Time > bestTime)
            {
                xe.SetAttribute("tasktimediff", TbsUtil.FormatTimeDiff(Time - bestTime, "+"));
            }

            if (_dictionary.ContainsKey("FsFlightDataNote.note"))
            {
                xe.SetAttribute("has_note", "1");
            }
            // Either a relative or an absolute penalty entry flags the row.
            if (_dictionary.ContainsKey("FsResultPenalty.penalty_relative") || _dictionary.ContainsKey("FsResultPenalty.penalty_absolute"))
            {
                xe.SetAttribute("has_penalty", "1");
            }
            xe_FsTaskResult.AppendChild(xe);
        }

    #endregion // Public methods

    #region Protected methods

    /// <summary>
    /// Ties on Time fall through, in order, to start-to-finish time, missing distance, status and
    /// finally Id. Participants with distinct Ids therefore always get a total, reproducible order
    /// even though List.Sort is not stable.
    /// </summary>
    protected static int SortOnTimeAscAndStatus(TbsTaskParticipant x, TbsTaskParticipant y)
    {
      int result = ParticipantWithTime.SortOnTimeAsc(x, y);
      if (result == 0)
      {
        result = SortOnSsTimeAsc(x, y);
      }
      if (result == 0)
      {
        result = SortOnMissingDistanceAsc(x, y);
      }
      if (result == 0)
      {
        result = SortOnStatus(x, y);
      }
      if (result == 0)
      {
        result = TbsTaskParticipant.SortOnIdAsc(x, y);
      }
      return result;
    }

    protected static int SortOnSsTimeAsc(TbsTaskParticipant x, TbsTaskParticipant y)
    {
      if (x._ss_time < y._ss_time)
      {
        return -1;
      }
      else if (x._ss_time > y._ss_time)
      {
        return 1;
      }
      return 0;
    }

    protected static int SortOnMissingDistanceAsc(TbsTaskParticipant x, TbsTaskParticipant y)
    {
      if (x._missing_distance < y._missing_distance)
      {
        return -1;
      }
      else if (x._missing_distance > y._missing_distance)
      {
        return 1;
      }
      return 0;
    }

    /// <summary>
    /// Runs the opposite way from the other comparers: the greater status value sorts first.
    /// </summary>
    protected static int SortOnStatus(TbsTaskParticipant x, TbsTaskParticipant y)
    {
      if (x._status > y._status)
      {
        return -1;
      }
      else if (x._status < y._status)
      {
        return 1;
      }
      return 0;
    }

    protected static int SortOnIdAsc(TbsTaskParticipant x, TbsTaskParticipant y)
    {
      if (x.Id < y.Id)
      {
        return -1;
      }
      else if (x.Id > y.Id)
      {
        return 1;
      }
      return 0;
    }

    #endregion // Protected methods
  }
}
