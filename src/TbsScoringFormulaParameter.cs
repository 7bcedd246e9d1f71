using System;
using System.Xml;
using System.Globalization;
using WelviTro.FsUtil;
using WelviTro.FsFsdb;


namespace WelviTro.FsSf_TBS
{
  /// <summary>
  /// Parameter class for the TBS scoring formula.
  /// </summary>
  public class TbsScoringFormulaParameter : ScoreFormulaParameter
  {
    /// <summary>
    /// Backing field for AltitudeDifferenceLaunchLanding; write it only through the property so
    /// Min_dist stays in step.
    /// </summary>
    private int _altitudeDifferenceLaunchLanding;
    #region Constructor

    /// <summary>
    /// Sets default parameter values, refreshed from an optional XML element. If not set, default settings are used.
    /// </summary>
    /// <param name="xe_t">
    /// FsScoreFormula XML element.  If null, default settings are used.
    /// </param>
    /// <param name="fai_sanctioning">
    /// FAI class (category) of event. 
    /// Used when scoring formula needs to tell the server to use a different rule set.
    /// </param>
    public TbsScoringFormulaParameter(XmlElement xe_t, int fai_sanctioning = 0, bool is_pg_comp = true)
      : base(xe_t, fai_sanctioning, is_pg_comp)
    {
    }
    #endregion  // Constructor

    #region Public methods

    /// <summary>
    /// Initializes default settings.
    /// </summary>
    protected override void InitDefaults()
    {
      this.Version = "2.5.1";
      
        // Paragliding and hang gliding get different speed caps and bonus glide ratios. Both must
        // be set before AltitudeDifferenceLaunchLanding, whose setter uses Bonus_GR.
        if (_is_pg_comp)
        {
          MaxTaskSpeed = 40;
          Bonus_GR = 4;
        }
        else
        {
          MaxTaskSpeed = 60;
          Bonus_GR = 5;
        }
      
      AltitudeDifferenceLaunchLanding = 800;
      this.UseProgressBonus = false;
     
      this.ProgressBonusSize = 6;

      Nom_launch = 0.95m;
      Nom_goal = 0.3m;
      MaxAdjSpeedFactor = 1.0;
      MinAdjSpeedFactor = 0.3;
      MaxGoalTimeBottomFactor = 1.5;
      MaxGoalTimeTopFactor = 2.5;
      Turnpoint_radius_tolerance = 0.002m;
      Score_back_time = 5;
      SprintWinnerBonus = 60;
      SprintBonusGap = 5;
      _scoring_altitude = "QNH";
      NoDiscardOnLastDay = false;
      Use_PWCA2019_for_LC = false;
      Use_semi_circle_control_zone_for_goal_line = true;
      Turnpoint_radius_minimum_absolute_tolerance = 5m;
      Use_distance_squared_for_LC = false;
      Use_first_pilot_start_time_for_LC = false;
      Bonus_for_whole_track = false;
    }

    /// <summary>
    /// Initializes members, using score formula xml element.
    /// </summary>
    protected override void Init()
    {
      // With no XML element, the values set by InitDefaults stay in place.
      if (_xe_FsScoreFormulas == null)
        return;

      double dbl;
      int i;
      bool b;

      // A missing or empty tbs_version falls back to the current Version. This decides which
      // altitude attribute is read below.
      string s = GetScoreFormulaAttribute(_xe_FsScoreFormulas, "tbs_version");
      string version = (s != null && s.Length > 0) ? s : Version;

      // bonus_gr is read before the altitude values because both the 2.0 conversion and the
      // AltitudeDifferenceLaunchLanding setter use it.
      if (Util.ParseInt(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "bonus_gr"), out i))
        this.Bonus_GR = i;

      // Files at version 2.0 store a distance rather than an altitude, so it is converted back.
      // Example: dist 10, offset 2, GR 4 gives 12000 / 8 = 1500. The setter then gives Min_dist =
      // ceil(1500 * 8 / 1000) = 12.
      if (version.Equals("2.0"))
      {
        int min_dist_offset = 2;
        if (Util.ParseInt(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "min_dist_offset"), out i))
        {
          min_dist_offset = i;
        }
        if (Util.ParseInt(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "dist_launch_landing"), out i))
        {
          AltitudeDifferenceLaunchLanding = (int)(((i + min_dist_offset) * 1000) / (2.0 * this.Bonus_GR));
        }
      }
      else
      {
        if (Util.ParseInt(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "altitude_difference_launch_landing"), out i))
        {
          AltitudeDifferenceLaunchLanding = i;
        }
      }

      if (Util.ParseInt(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "max_task_speed"), out i))
      {
        MaxTaskSpeed = i;
      }

      if (Util.ParseDouble(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "nom_launch"), out dbl))
      {
        // Values above 1.0 are treated as percentages, so 95 becomes 0.95. A stored 1 stays 1.0,
        // not 1%.
        Nom_launch = (dbl > 1.0) ? (Decimal)dbl / 100m : (Decimal)dbl;  // Value stored in file can be 0-1 or 0%-100%.
      }

      if (Util.ParseDouble(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "nom_goal"), out dbl))
      {
        Nom_goal = (dbl > 1.0) ? (Decimal)dbl / 100m : (Decimal)dbl;  // Value stored in file can be 0-1 or 0%-100%.
      }

      if (Util.ParseDouble(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "max_adj_speed_factor"), out dbl))
      {
        MaxAdjSpeedFactor = dbl;
      }

      if (Util.ParseDouble(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "min_adj_speed_factor"), out dbl))
      {
        MinAdjSpeedFactor = dbl;
      }

      if (Util.ParseDouble(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "max_goal_time_bottom_factor"), out dbl))
      {
        MaxGoalTimeBottomFactor = dbl;
      }

      if (Util.ParseDouble(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "max_goal_time_top_factor"), out dbl))
      {
        MaxGoalTimeTopFactor = dbl;
      }

      if (Util.ParseDouble(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "turnpoint_radius_tolerance"), out dbl))
      {
        Turnpoint_radius_tolerance = (Decimal)dbl;
      }

      short sh;
      if (Util.ParseShort(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "score_back_time"), out sh))
      {
        Score_back_time = sh;
      }

      if (Util.ParseInt(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "sprint_winner_bonus"), out i))
      {
        SprintWinnerBonus = i;
      }

      if (Util.ParseInt(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "sprint_bonus_gap"), out i))
      {
        SprintBonusGap = i;
      }

      if (Util.ParseBool(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "no_discard_on_last_day"), out b))
      {
        NoDiscardOnLastDay = b;
      }

      s = GetScoreFormulaAttribute(_xe_FsScoreFormulas, "scoring_altitude");
      // A missing or empty attribute resets the altitude to QNH, even if something else was set
      // before.
      if (s == null || s.Length == 0)
      {
        _scoring_altitude = "QNH";
      }
      else
      {
        _scoring_altitude = s;
      }

      if (Util.ParseBool(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "use_progress_bonus"), out b))
      {
        this.UseProgressBonus = b;
      }

      if (Util.ParseInt(GetScoreFormulaAttribute(_xe_FsScoreFormulas, "progress_bonus_size"), out i))
      {
        this.ProgressBonusSize = i;
      }
    }

    /// <summary>
    /// Stores parameters in XML element.
    /// </summary>
    public override void Store()
    {
      // The invariant culture keeps decimal separators the same whatever the machine locale, so
      // Init can read the values back.
      NumberFormatInfo nfi = NumberFormatInfo.InvariantInfo;

      // All attributes are cleared first, so any attribute not written below is dropped from the
      // stored element.
      _xe_sf_clone.RemoveAllAttributes();

      _xe_sf_clone.SetAttribute("id", _id);
      // The current Version is always written, so a later load takes the
      // altitude_difference_launch_landing branch, never the 2.0 conversion.
      _xe_sf_clone.SetAttribute("tbs_version", Version);
      _xe_sf_clone.SetAttribute("altitude_difference_launch_landing", AltitudeDifferenceLaunchLanding.ToString(nfi));
      _xe_sf_clone.SetAttribute("max_task_speed", MaxTaskSpeed.ToString(nfi));
      _xe_sf_clone.SetAttribute("nom_launch", this.Nom_launch.ToString(nfi));
      _xe_sf_clone.SetAttribute("min_dist", this.Min_dist.ToString(nfi));
      _xe_sf_clone.SetAttribute("nom_goal", this.Nom_goal.ToString(nfi));
      _xe_sf_clone.SetAttribute("max_adj_speed_factor", this.MaxAdjSpeedFactor.ToString(nfi));
      _xe_sf_clone.SetAttribute("min_adj_speed_factor", this.MinAdjSpeedFactor.ToString(nfi));
      _xe_sf_clone.SetAttribute("max_goal_time_bottom_factor", this.MaxGoalTimeBottomFactor.ToString(nfi));
      _xe_sf_clone.SetAttribute("max_goal_time_top_factor", this.MaxGoalTimeTopFactor.ToString(nfi));
      _xe_sf_clone.SetAttribute("turnpoint_radius_tolerance", this.Turnpoint_radius_tolerance.ToString(nfi));
      _xe_sf_clone.SetAttribute("score_back_time", this.Score_back_time.ToString(nfi));
      _xe_sf_clone.SetAttribute("bonus_gr", this.Bonus_GR.ToString(nfi));
      _xe_sf_clone.SetAttribute("sprint_winner_bonus", this.SprintWinnerBonus.ToString());
      _xe_sf_clone.SetAttribute("sprint_bonus_gap", this.SprintBonusGap.ToString());
      _xe_sf_clone.SetAttribute("no_discard_on_last_day", this.NoDiscardOnLastDay.ToString());
      _xe_sf_clone.SetAttribute("use_progress_bonus", this.UseProgressBonus.ToString());
      // use_leading_points is written as 1 or 0 alongside use_progress_bonus, because
      // UseProgressBonus is backed by Use_leading_points.
      if (this.UseProgressBonus)
      {
        _xe_sf_clone.SetAttribute("use_leading_points", "1");
      }
      else
      {
        _xe_sf_clone.SetAttribute("use_leading_points", "0");
      }
      _xe_sf_clone.SetAttribute("progress_bonus_size", this.ProgressBonusSize.ToString(nfi));
      if (_scoring_altitude != null)
      {
        _xe_sf_clone.SetAttribute("scoring_altitude", _scoring_altitude);
      }
    }


    #endregion // Public methods

    #region Properties
    
    /// <summary>
    /// TBS formula version
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// Altitude difference of pilots between launch and landing 
    /// </summary>
    public int AltitudeDifferenceLaunchLanding
    {
      get 
      {
        return _altitudeDifferenceLaunchLanding; 
      }
      set 
      {
        _altitudeDifferenceLaunchLanding = value;
        // Min_dist is recomputed on every set and reads Bonus_GR at that moment, so Bonus_GR must
        // be set first. Example: 800 * 2.0 * 4 / 1000 = 6.4, which rounds up to 7.
        Min_dist = (int) Math.Ceiling(_altitudeDifferenceLaunchLanding * 2.0 * Bonus_GR / 1000.0);
      }
    }

    /// <summary>
    /// Maximum speed (km/h) which can be part of task time calculation.
    /// </summary>
    public int MaxTaskSpeed { get; set; }

    /// <summary>
    /// The task adjustmentspeed (GoalRatioAdjustment+Winner) can never be bigger then
    /// the best time distance * MaxAdjSpeedFactor
    /// </summary>
    public double MaxAdjSpeedFactor { get; set; }


    /// <summary>
    /// The task adjustmentspeed (GoalRatioAdjustment+Winner) can never be smaller then
    /// the best time distance * MinAdjSpeedFactor
    /// </summary>
    public double MinAdjSpeedFactor { get; set; }


    public double MaxGoalTimeBottomFactor { get; set; }
    public double MaxGoalTimeTopFactor { get; set; }
    public int SprintWinnerBonus { get; set; }
    public int SprintBonusGap { get; set; }
    public bool NoDiscardOnLastDay { get; internal set; }

    /// <summary>
    /// if true then FsParticipants that have speed points (progress points) get a progress bonus in task result calculation
    /// The size of this bonus is configured in the ProgressBonusSize property
    /// </summary>
    public bool UseProgressBonus
    {
      get
      {
        return this.Use_leading_points;
      }
      set
      {
        this.Use_leading_points = value;
      }
    }

    public int ProgressBonusSize { get; set; }

    #endregion // Properties
  }
}
