using System;
using System.Collections.Generic;
using WelviTro.FsUtil;
using System.Xml;

namespace WelviTro.FsSf_TBS
{
  /// <summary>
  /// Class for holding participant information used in determining
  /// task bonus points scoring
  /// </summary>
  internal class TbsTaskBonusParticipant : ParticipantWithTime
  {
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
    public TbsTaskBonusParticipant(int participantId, Dictionary<string, string> dic)
      : base(participantId, dic, "FsResult.TbsBonusResult.totalBonusTime", "FsResult.TbsBonusResult.totalBonusRank")
    {
      
    }

    #endregion // Constructor

    #region Public methods

    /// <summary>
    /// static method that sorts a list of this class and sets the rank value 
    /// of the items based on sorted order
    /// </summary>
    /// <param name="participants">
    /// List of TbsTaskBonusParticipant objects
    /// </param>
    public static void RankByTimeDesc(List<TbsTaskBonusParticipant> participants)
    {
      // Largest bonus time comes first, so rank 1 goes to the biggest bonus.
      participants.Sort(TbsTaskBonusParticipant.SortOnTimeDesc);
      int rank = 1;
      int nmbr = 0;
      // Equal times share a rank and the next distinct time skips past them. Example: times 30,
      // 30, 20 get ranks 1, 1, 3.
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
      XmlElement xe = doc.CreateElement("TbsTaskBonusParticipantResult");
      xe.SetAttribute("id", Id.ToString());
      xe.SetAttribute("rank", Rank.ToString());
      xe.SetAttribute("bonus_time", Time.ToString());
      // The empty prefix means no sign text is placed before the formatted time.
      xe.SetAttribute("bonus_time_show", TbsUtil.FormatTimeDiff(Time, ""));
      parent.AppendChild(xe);
    }

    #endregion // Public methods
  }
}
