using WelviTro.FsFsdb;
using WelviTro.FsSf;
using WelviTro.FsSf.GAP2;
using WelviTro.FsSf.Interface;

namespace WelviTro.FsSf_TBS
{
  internal class TbsTurnpoint : WelviTro.FsFsdb.Turnpoint
  {
    /// <summary>
    /// Only a positive index marks a sprint goal; zero or negative indexes read as not a sprint
    /// goal.
    /// </summary>
    public bool IsSprintGoal { get { return this._sprintGoalIndex > 0; } }
    public void SetSprintGoal(int index)
    {
      this._sprintGoalIndex = index;
    }

    /// <summary>
    /// Resets the index to zero, which IsSprintGoal reports as false.
    /// </summary>
    public void RemoveSprintGoal()
    {
      this._sprintGoalIndex = 0;
    }
  }
}
