/*
 * Holds per-task totals such as distances, pilot counts, best and goal times and adjustment
 * speeds. The scoring code fills these in and reads them back through the properties. Most
 * properties are plain stored values. LaunchRatio, Day_Quality, AdjustmentSpeed,
 * AdjustmentBaseTime and MaxTime are computed on each read from the stored ones, so they change as
 * soon as their inputs are set.
 */
using System;
using WelviTro.FsFsdb;
using WelviTro.FsUtil;


namespace WelviTro.FsSf_TBS
{
	public class TbsTaskScoreParams
	{
		#region Public properties

		/// <summary>
		/// Minimal number of minutes of the best finish time to receive
		/// 100% on the Day Quality factor.
		/// </summary>
		private static readonly double MinTaskDurationInMinutesForFullWprsValidity = 90;

		private double task_distance_;
		private double speed_section_distance_;
		private int no_of_pilots_present_;
		private int no_of_pilots_flying_;
		private int no_of_pilots_LO_;
		private int no_of_pilots_landed_before_stop_;
		private double best_dist_;
		private double best_real_dist_;
	    /// <summary>
	    /// Both best times start at 24 hours rather than zero; read before being set, Day_Quality
	    /// gives min(1, 1440 / 90) = 1.
	    /// </summary>
	    private TimeSpan best_time_ = TimeSpan.FromHours(24);
        private TimeSpan best_finish_time_ = TimeSpan.FromHours(24);
		private WelviTro.FsUtil.Time last_start_time_;
		private double launch_validity_ = 1.0;
		private int no_of_pilots_reaching_ES_;
		private int no_of_pilots_reaching_goal_;
		private TimeSpan timeOfLastPilotInGoal_ = TimeSpan.Zero;
		private TimeSpan maxTimeForGoal_ = TimeSpan.Zero;
		private int numberOfSprintTurnpoints_;
		private short maxLastTp_;
		
		public double TaskDistance
		{
			get
			{
				return task_distance_;
			}
			set
			{
				task_distance_ = value;
			}
		}

		public double SpeedSectionDistance
		{
			get
			{
				return speed_section_distance_;
			}
			set
			{
				speed_section_distance_ = value;
			}
		}

		public int NumberOfPilotsPresent
		{
			get
			{
				return no_of_pilots_present_;
			}
			set
			{
				no_of_pilots_present_ = value;
			}
		}

		public int NumberOfPilotsFlying
		{
			get
			{
				return no_of_pilots_flying_;
			}
			set
			{
				no_of_pilots_flying_ = value;
			}
		}

		public int NumberOfPilotsLandingOut
		{
			get
			{
				return no_of_pilots_LO_;
			}
			set
			{
				no_of_pilots_LO_ = value;
			}
		}

		public int NumberOfPilotsLandedBeforeStop
		{
			get
			{
				return no_of_pilots_landed_before_stop_;
			}
			set
			{
				no_of_pilots_landed_before_stop_ = value;
			}
		}

		public double Best_dist
		{
			get
			{
				return best_dist_;
			}
			set
			{
				best_dist_ = value;
			}
		}
		
		public double Best_real_dist
		{
			get
			{
				return best_real_dist_;
			}
			set
			{
				best_real_dist_ = value;
			}
		}

		public TimeSpan BestTime
		{
			get
			{
				return best_time_;
			}
			set
			{
				// The four time setters all normalise with the same RoundSeconds call, so
				// BestTime, Best_finish_time and the goal times compare at one precision.
				best_time_ = Util.RoundSeconds(value, 0);
			}
		}

		/// <summary>
		/// A publicly set property with speed of a task result calculated in most recent scoring.
		/// </summary>
		public double BestSpeed { get; set; }

		public double WinnerAdjustmentSpeed { get; internal set; }
		public double GoalRatio { get; set; }
		/// <summary>
		/// Internal setters mean only code in this assembly can change the two adjustment speeds.
		/// </summary>
		public double GoalRatioAdjustmentSpeed { get; internal set; }

		/// <summary>
		/// Sum of both parts; for example 20 + 10 gives 30, which MaxTime divides TaskDistance by.
		/// </summary>
		public double AdjustmentSpeed
		{
			get
			{
				return WinnerAdjustmentSpeed + GoalRatioAdjustmentSpeed;
			}
		}
		
		public WelviTro.FsUtil.Time Last_start_time
		{
			get
			{
				return last_start_time_;
			}
			set
			{
				last_start_time_ = value;
			}
		}
		
		public TimeSpan Best_finish_time
		{
			get
			{
				return best_finish_time_;
			}
			set
			{
				best_finish_time_ = Util.RoundSeconds(value, 0);
			}
		}

		public TimeSpan MaxProgressBonus { get; set; } = TimeSpan.Zero;

		public int NumberOfPilotsReachingESS
		{
			get
			{
				return no_of_pilots_reaching_ES_;
			}
			set
			{
				no_of_pilots_reaching_ES_ = value;
			}
		}

		public int NumberOfPilotsReachingGoal
		{
			get
			{
				return no_of_pilots_reaching_goal_;
			}
			set
			{
				no_of_pilots_reaching_goal_ = value;
			}
		}

		/// <summary>
		/// Double division: 45 flying out of 50 present gives 0.9. With no pilots present it yields
		/// NaN or infinity instead of throwing.
		/// </summary>
		public double LaunchRatio
		{
			get { return (double) NumberOfPilotsFlying / NumberOfPilotsPresent; }
		} 
		
		public double LaunchValidity
		{
		    get { return launch_validity_; }
		    set { launch_validity_ = value; }
		}

		public double SmallestLeadingCoefficient { get; set; }

		/// <summary>
		/// A best finish of 45 minutes gives 0.5; 90 minutes or more is capped at 1.
		/// </summary>
		public double Day_Quality
		{
			get { return System.Math.Min(1.0, Best_finish_time.TotalMinutes / MinTaskDurationInMinutesForFullWprsValidity); }
		}
		
		public TimeSpan TimeOfLastPilotInGoal
		{
			get
			{
				return timeOfLastPilotInGoal_;
			}
			set
			{
				timeOfLastPilotInGoal_ = Util.RoundSeconds(value, 0);
			}
		}

		public TimeSpan MaxTimeForGoal
		{
			get
			{
				return maxTimeForGoal_;
			}
			set
			{
				maxTimeForGoal_ = Util.RoundSeconds(value, 0);
			}
		}
    
		/// <summary>
		/// Adds the time to fly TaskDistance at AdjustmentSpeed to AdjustmentBaseTime, then scales
		/// by LaunchValidity. With distance 60, speed 30 and a base of 1 hour: 1 + 2 = 3 hours,
		/// times 0.9 gives 9720 seconds. A zero AdjustmentSpeed makes the hours infinite or NaN,
		/// and TimeSpan.FromHours throws.
		/// </summary>
		public virtual TimeSpan MaxTime
    {
      get
      {
        TimeSpan bestTimeDistance = AdjustmentBaseTime + TimeSpan.FromHours(TaskDistance / AdjustmentSpeed);
        TimeSpan result = TimeSpan.FromSeconds((LaunchValidity * bestTimeDistance.TotalSeconds));

        return Util.RoundSeconds(result, 0);
      }
      // Assignments are discarded; the value is always computed unless a subclass overrides the
      // property.
      set
      {
      }
    }

    /// <summary>
    /// The earlier of the goal deadline and the last goal arrival. Both default to zero, so the
    /// base is zero until they are set. For 2 hours and 1.5 hours it is 1.5 hours.
    /// </summary>
    public TimeSpan AdjustmentBaseTime
	  {
	    get { return TimeSpan.FromHours(Math.Min(MaxTimeForGoal.TotalHours, TimeOfLastPilotInGoal.TotalHours)); }
	  }

		public int NumberOfSprintTurnpoints
		{
			get
			{
				return numberOfSprintTurnpoints_;
			}
			set
			{
				numberOfSprintTurnpoints_ = value;
			}
		}

		public short MaxLastTp
		{
			get
			{
				return maxLastTp_;
			}
			set
			{
				maxLastTp_ = value;
			}
		}

		#endregion // Public properties
    }
}
