/*
 * Extends the base participant with task-time, turnpoint, sprint-bonus and missed-turnpoint data
 * for one pilot, and adds four comparers that rank participants. The comparers read TResult,
 * TurnpointTimes and BonusResult, so those must be filled before a list is sorted with them. The
 * missed-turnpoint values have internal setters and are read by TbsTaskDefinition.DefineAdHocGoal.
 * It uses the plain set for a running task and the WithAltBonus set for a stopped one. BonusResult
 * stays null until InitBonusResult is called.
 */
using WelviTro.FsSfGAP2;
using System;
using System.Collections.Generic;

namespace WelviTro.FsSf_TBS
{
    /// <summary>
    /// Summary description for Participant.
    /// </summary>
    public class TbsParticipant : FsSfGAP2.Participant
    {
        /// <summary>
        /// Sorts by ascending TResult.TaskTime with null participants first. Unlike
        /// TaskTimesComparator, a zero task time sorts ahead of every positive time, and equal
        /// times are not tie-broken.
        /// </summary>
        public class TotalTimesComparator : System.Collections.Generic.IComparer<TbsParticipant>
        {
            #region IComparer<TbsParticipant> Members

            int IComparer<TbsParticipant>.Compare(TbsParticipant x, TbsParticipant y)
            {
                if (y == null && x == null)
                {
                    return 0;
                }
                if (x == null)
                {
                    return -1;
                }
                if (y == null)
                {
                    return 1;
                }

                TimeSpan xTime = x.TResult.TaskTime;
                TimeSpan yTime = y.TResult.TaskTime;
                return Comparer<TimeSpan>.Default.Compare(xTime, yTime);
            }

            #endregion
        }

        /// <summary>
        /// Ranks by task time with nulls last and a zero task time after any nonzero one, so pilots
        /// without a time fall to the bottom. Example: times 1:10, 0:00 and 1:05 sort as 1:05,
        /// 1:10, 0:00.
        /// </summary>
        internal class TaskTimesComparator : System.Collections.Generic.IComparer<TbsParticipant>
        {
            #region IComparer<TbsParticipant> Members

            int IComparer<TbsParticipant>.Compare(TbsParticipant x, TbsParticipant y)
            {

                int xVal, yVal;

                if (y == null && x == null)
                {
                    return 0;
                }
                if (y == null)
                {
                    return -1;
                }
                if (x == null)
                {
                    return 1;
                }
                // Equal times, including two zero times, are tie-broken by greater
                // TResult.Distance first, then by the smaller numeric Id. Only identical distance
                // and Id give 0.
                if (x.TResult.TaskTime == y.TResult.TaskTime)
                {
                    if (x.TResult.Distance > y.TResult.Distance)
                    {
                        return -1;
                    }
                    else
                    {
                        if (x.TResult.Distance < y.TResult.Distance)
                        {
                            return 1;
                        }
                    }
                    // Ids are compared as parsed integers rather than as strings, so Id "9" sorts
                    // before Id "10".
                    WelviTro.FsUtil.Util.ParseInt(x.Id, out xVal);
                    WelviTro.FsUtil.Util.ParseInt(y.Id, out yVal);
                    if (xVal < yVal)
                    {
                        return -1;
                    }
                    else
                    {
                        if (xVal > yVal)
                        {
                            return 1;
                        }
                    }
                    return 0;
                }
                // Reached only when the times differ, so at most one of them is zero here; the
                // zero one sorts last.
                if (x.TResult.TaskTime == System.TimeSpan.Zero)
                {
                    return 1;
                }
                else
                {
                    if (y.TResult.TaskTime == System.TimeSpan.Zero)
                    {
                        return -1;
                    }
                }
                // Both times are nonzero and different here, so plain ascending order remains.
                if (x.TResult.TaskTime > y.TResult.TaskTime)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }

            #endregion
        }

        /// <summary>
        /// Orders participants by arrival time at one turnpoint, earliest first. Participants with
        /// no TurnpointTimes array, or with no time at that turnpoint, sort after those who
        /// arrived.
        /// </summary>
        internal class TurnpointArrivalTimesComparator : System.Collections.Generic.IComparer<TbsParticipant>
        {
            private int turnpointIndex_;

            /// <summary>
            /// Takes a 1-based turnpoint number and keeps the 0-based array index, e.g. turnpoint 3
            /// reads TurnpointTimes[2]. Each compared array must be longer than that index, or the
            /// lookup throws IndexOutOfRangeException.
            /// </summary>
            public TurnpointArrivalTimesComparator(int turnpointNumber)
            {
                turnpointIndex_ = turnpointNumber - 1;
            }

            #region IComparer<TbsParticipant> Members

            int IComparer<TbsParticipant>.Compare(TbsParticipant x, TbsParticipant y)
            {
                // A null participant and a null TurnpointTimes array are treated alike, and two
                // such participants compare equal.
                if ((y == null || y.TurnpointTimes == null) &&
                    (x == null || x.TurnpointTimes == null))
                {
                    return 0;
                }
                if (y == null || y.TurnpointTimes == null)
                {
                    return -1;
                }
                if (x == null || x.TurnpointTimes == null)
                {
                    return 1;
                }
                if (x.TurnpointTimes[turnpointIndex_] == null && y.TurnpointTimes[turnpointIndex_] == null)
                {
                    return 0;
                }
                if (x.TurnpointTimes[turnpointIndex_] == null)
                {
                    return 1; // not reached => sort last
                }
                if (y.TurnpointTimes[turnpointIndex_] == null)
                {
                    return -1; // reached => sort earlier than not reached
                }
                // Equal times, even when held in separate Time objects, compare as equal.
                if (x.TurnpointTimes[turnpointIndex_].Utc_time == y.TurnpointTimes[turnpointIndex_].Utc_time)
                {
                    return 0;
                }
                if (x.TurnpointTimes[turnpointIndex_].Utc_time > y.TurnpointTimes[turnpointIndex_].Utc_time)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            #endregion
        }

        /// <summary>
        /// Orders participants by descending total bonus time, so the largest bonus ranks first;
        /// those without a bonus result sort last.
        /// </summary>
        internal class SprintBonusComparator : System.Collections.Generic.IComparer<TbsParticipant>
        {
            #region IComparer<TbsParticipant> Members

            int IComparer<TbsParticipant>.Compare(TbsParticipant x, TbsParticipant y)
            {
                if ((y == null || y.BonusResult == null) &&
                    (x == null || x.BonusResult == null))
                {
                    return 0;
                }
                if (y == null || y.BonusResult == null)
                {
                    return -1;
                }
                if (x == null || x.BonusResult == null)
                {
                    return 1;
                }
                // Equal bonuses compare as 0 with no further tie-break, so their relative order is
                // left to the sort.
                if (x.BonusResult.TotalBonusTime == y.BonusResult.TotalBonusTime)
                {
                    return 0;
                }
                if (x.BonusResult.TotalBonusTime > y.BonusResult.TotalBonusTime)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }

            #endregion
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TbsParticipant()
            : base(0)
        { }

        private System.TimeSpan absoluteBonusOrPenalty;
        public System.TimeSpan AbsoluteBonusOrPenalty
        {
            get { return absoluteBonusOrPenalty; }
            set { absoluteBonusOrPenalty = value; }
        }

        /// <summary>
        /// Arrival times for all turnpoints in task
        /// </summary>
        private WelviTro.FsUtil.Time[] turnpointTimes_;

        public WelviTro.FsUtil.Time[] TurnpointTimes
        {
            get { return turnpointTimes_; }
            set { turnpointTimes_ = value; }
        }

        private short[] turnpointAltitudes_;
        public short[] TurnpointAltitudes
        {
            get { return turnpointAltitudes_; }
            set { turnpointAltitudes_ = value; }
        }

        protected override FsSfGAP2.FsResult createResult()
        {
            return new FsResult();
        }

        /// <summary>
        /// The cast throws InvalidCastException if Result holds anything other than FsResult, so
        /// createResult above must keep returning that type.
        /// </summary>
        public FsResult TResult
        {
            get { return (FsResult)Result; }
        }

        private TbsBonusResult bonusResult_;
        public TbsBonusResult BonusResult
        {
            get { return bonusResult_; }
        }

        /// <summary>
        /// Creates the bonus result only on the first call. Later calls keep the existing object
        /// even if numberOfSprintBonusSlots differs, so the slot count must be known at the first
        /// call. Until then BonusResult is null, and SprintBonusComparator sorts the participant
        /// last.
        /// </summary>
        public void InitBonusResult(int numberOfSprintBonusSlots)
        {
            if (bonusResult_ == null)
            {
                bonusResult_ = new TbsBonusResult(numberOfSprintBonusSlots);
            }
        }

        /// <summary>
        /// Together with DistanceToFirstMissedTpCenter and FirstMissedTpIsExit, read by
        /// DefineAdHocGoal when the task is not stopped. The largest index among all participants
        /// becomes the ad hoc goal.
        /// </summary>
        private int indexOfFirstMissedTp_;
        public int IndexOfFirstMissedTp
        {
            get { return indexOfFirstMissedTp_; }
            internal set { indexOfFirstMissedTp_ = value; }
        }
        private double distanceToFirstMissedTpCenter_;
        public double DistanceToFirstMissedTpCenter
        {
            get { return distanceToFirstMissedTpCenter_; }
            internal set { distanceToFirstMissedTpCenter_ = value; }
        }
        private bool firstMissedTpIsExit_;
        public bool FirstMissedTpIsExit
        {
            get { return firstMissedTpIsExit_; }
            internal set { firstMissedTpIsExit_ = value; }
        }

        /// <summary>
        /// The same three values as above, used by DefineAdHocGoal instead when the task is
        /// stopped.
        /// </summary>
        private int indexOfFirstMissedTpWithAltBonus_;
        public int IndexOfFirstMissedTpWithAltBonus
        {
            get { return indexOfFirstMissedTpWithAltBonus_; }
            internal set { indexOfFirstMissedTpWithAltBonus_ = value; }
        }
        private double distanceToFirstMissedTpCenterWithAltBonus_;
        public double DistanceToFirstMissedTpCenterWithAltBonus
        {
            get { return distanceToFirstMissedTpCenterWithAltBonus_; }
            internal set { distanceToFirstMissedTpCenterWithAltBonus_ = value; }
        }
        private bool firstMissedTpWithAltBonusIsExit_;
        public bool FirstMissedTpWithAltBonusIsExit
        {
            get { return firstMissedTpWithAltBonusIsExit_; }
            internal set { firstMissedTpWithAltBonusIsExit_ = value; }
        }

        public string ParticipantNote { get; set; }
    }
}
