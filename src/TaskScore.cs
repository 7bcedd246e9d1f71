/*
 * Holds one pilot's result on one task: own time, the task's best time, bonus and discard state,
 * plus comparers to sort scores by gap or by task id.
 */
using System;
using System.Collections.Generic;

namespace WelviTro.FsSf_TBS
{
    public class TaskScore
    {
        internal static int SortDescOnDifferenceToBestTime(TaskScore x, TaskScore y)
        {
            // Arguments are swapped (y before x), so the largest gap sorts first.
            return Comparer<TimeSpan>.Default.Compare(y.Gap, x.Gap);
        }

        internal static int SortAscOnTaskId(TaskScore x, TaskScore y)
        {
            return Comparer<int>.Default.Compare(x.TaskId, y.TaskId);
        }

        internal int TaskId { get; set; }

        internal double Validity { get; set; }

        internal bool IsDiscarded { get; set; }

        internal TimeSpan CountingTaskTime { get; set; }

        internal TimeSpan BonusTime { get; set; }

        internal TimeSpan TaskTime { get; set; }

        public TimeSpan BestTime { get; internal set; }

        public DateTime Date{ get; internal set; }

        public bool IsABS { get; set; }

        public bool IsDNF { get; set; }

        /// <summary>
        /// Example: TaskTime 1:05:00 and BestTime 1:00:00 give a Gap of 0:05:00.
        /// </summary>
        public TimeSpan Gap
        {
            //returns gap to winner of this task
            //should always be > 0
            get { return TaskTime - BestTime; }
        }

        /// <summary>
        /// After this, InternalCompParticipant totals count the task at BestTime and drop its
        /// bonus, while TaskTime and Gap stay unchanged.
        /// </summary>
        internal void Discard()
        {
            CountingTaskTime = BestTime;
            IsDiscarded = true;
        }
    }
}
