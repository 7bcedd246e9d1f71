using System;
using WelviTro.FsSfGAP2;
using WelviTro.FsUtil;

namespace WelviTro.FsSf_TBS
{
  /// <summary>
  /// Data class for task result for a single participant
  /// </summary>
  public class FsResult : WelviTro.FsSfGAP2.FsResult
  {
    #region Constructor

    /// <summary>
    /// Passes 0 to the base constructor.
    /// </summary>
    public FsResult() : base(0)
    {
    }
    #endregion // Constructor

    #region properties

    /// <summary>
    /// Task time, including bonuses, penalties and marginal landing bonus in seconds (integer)
    /// </summary>
    /// <remarks>
    /// Store task_time in seconds!
    /// </remarks>
	public TimeSpan TaskTime { get; set; } = TimeSpan.Zero;

    /// <summary>
    /// Task time difference - shown in the frontend result viewer
    /// </summary>
	public TimeSpan TaskTimeDiff { get; set; } = TimeSpan.Zero;

	/// <summary>
	/// Absolute bonus or penalty time
	/// </summary>
	public TimeSpan AbsoluteBonusOrPenalty { get; set; } = TimeSpan.Zero;

	/// <summary>
	/// Penalty time, in seconds (integer)
	/// </summary>
	public TimeSpan PenaltyTime { get; set; } = TimeSpan.Zero;

    private TimeSpan _scored_ss_time;

    /// <summary>
    /// Score used for determination of ranking, in seconds (integer)
    /// </summary>
    /// <remarks>
    /// Store scored_ss_time in seconds!
    /// </remarks>
    public override TimeSpan Scored_SS_Time
    {
      get
      {
        return _scored_ss_time;
      }
      set
      {
        _scored_ss_time = value;
      }
    }

    /// <summary>
    /// The progress bonus, in seconds (integer)
    /// </summary>
	public TimeSpan ProgressBonus { get; set; } = TimeSpan.Zero;

    private TimeSpan missingDistancePenalty_ = TimeSpan.Zero;

    /// <summary>
    /// The missing distance penalty
    /// </summary>
    /// <remarks>
    /// Store missing distance penalty in seconds (integer)!
    /// </remarks>
	public TimeSpan MissingDistancePenalty
    {
      get
      {
        return missingDistancePenalty_;
      }
      set
      {
        // Rounded on set, so the stored penalty is always a whole number of seconds.
        missingDistancePenalty_ = Util.RoundSeconds(value, 0);
      }
    }

    public double MissingDistance { get; set; }

    public double RelativePenalty { get; set; }

    #endregion // properties
  }
}
