using System;
using System.Collections.Generic;
using WelviTro.FsUtil;
using System.Xml;

namespace WelviTro.FsSf_TBS
{
  /// <summary>
  /// Class for holding participant information used in determining
  /// tp bonus points scoring
  /// </summary>
  internal class TbsTurnpointBonusParticipant : ParticipantWithTime
  {
    #region Private members
    /// <summary>
    /// Raw crossing time for this turnpoint, written out unchanged.
    /// </summary>
    string _arrival;
    #endregion Private members;

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="participantId">
    /// Participant id
    /// </param>
    /// <param name="dic">
    /// Dictionary containing relevant attributes and values
    /// </param>
    public TbsTurnpointBonusParticipant(int participantId, Dictionary<string, string> dic, int tpIndex)
      : base(participantId, dic, "FsResult.TbsBonusResult.bonusTime_" + tpIndex.ToString(), "FsResult.TbsBonusResult.rank_" + tpIndex.ToString())
    {
      // A crossing that is not in the flight data, such as a virtual one in a stopped task,
      // leaves the arrival time empty.
      _arrival = dic.TryGetValue("FsFlightData.FsTurnpointCrossings.TP" + tpIndex.ToString() + ".time", out string arrival) ? arrival : "";
    }

    #endregion // Constructor

    #region Public methods

    /// <summary>
    /// Sorts by bonus time, largest first, and ranks with ties sharing a rank. Example: 30, 30, 20
    /// gives ranks 1, 1, 3.
    /// </summary>
    public static void RankByTimeDesc(List<TbsTurnpointBonusParticipant> participants)
    {
      participants.Sort(ParticipantWithTime.SortOnTimeDesc);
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
          rank += nmbr;
          nmbr = 0;
          participants[i].Rank = rank++;
        }
      }
    }

    /// <summary>
    /// Writes participant time bonus result xml to some parent element.
    /// </summary>
    /// <param name="parent">
    /// Parent XML element
    /// </param>
    public void AppendResultXml(XmlElement parent)
    {
      XmlDocument doc = parent.OwnerDocument;
      XmlElement xe = doc.CreateElement("TbsTurnpointBonusParticipantResult");
      xe.SetAttribute("id", Id.ToString());
      xe.SetAttribute("rank", Rank.ToString());
      xe.SetAttribute("arrival_time", _arrival);
      xe.SetAttribute("bonus_time", Time.ToString());
      xe.SetAttribute("bonus_time_show", TbsUtil.FormatTimeDiff(Time, ""));
      parent.AppendChild(xe);
    }

    #endregion // Public methods
  }
}
