/*
 * Adds a sprint-goal index to a base turnpoint, read from the same XML, where a positive index
 * marks a sprint goal and zero clears it.
 */
using System.Xml;
using WelviTro.FsFsdb;
using WelviTro.FsUtil;

namespace WelviTro.FsSf_TBS
{
  internal class TbsTurnpoint : WelviTro.FsFsdb.Turnpoint
  {
    private int _sprintGoalIndex;

    /// <summary>
    /// Reads the turnpoint and its sprint_goal_index from the FsTurnpoint XML.
    /// </summary>
    public TbsTurnpoint(string xml)
      : base(xml)
    {
      XmlDocument doc = new XmlDocument();
      doc.LoadXml(xml);
      Util.ParseInt(doc.DocumentElement.GetAttribute("sprint_goal_index"), out _sprintGoalIndex);
    }

    /// <summary>
    /// Only positive values count, so a negative index also reads as not a sprint goal.
    /// </summary>
    public bool IsSprintGoal { get { return this._sprintGoalIndex > 0; } }
    /// <summary>
    /// Any index is stored unchecked; passing 0 has the same effect as RemoveSprintGoal.
    /// </summary>
    public void SetSprintGoal(int index)
    {
      this._sprintGoalIndex = index;
    }

    public void RemoveSprintGoal()
    {
      this._sprintGoalIndex = 0;
    }
  }
}
