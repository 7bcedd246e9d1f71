/*
 * Collects one participant's task scores, derives cached totals from them, orders participants and
 * writes their results as XML. Scores enter through AddTaskScore, which clears the three cache
 * flags. Each Total method then rebuilds its sum on its first call and reuses the stored seconds
 * on later calls. The two static comparers have the shape of Comparison delegates, break time ties
 * by id, and read those totals. CompXml and SprintXml append one participant element with one
 * child per task score, reading the same totals.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace WelviTro.FsSf_TBS
{
    public class InternalCompParticipant
    {
        /// <summary>
        /// Written to XML and ToString, and used as the tie-breaker in both comparers, so
        /// participants with equal times still get a fixed order.
        /// </summary>
        private int id_;

        /// <summary>
        /// Cached sums in seconds; each is valid only while its matching IsCurrent flag below is
        /// true.
        /// </summary>
        private double totalTaskTimeSeconds_ = 0;

        private double totalBonusTimeSeconds_ = 0;
        private double totalCompTimeSeconds_ = 0;
        /// <summary>
        /// Flags start false so the first Total call computes; AddTaskScore and ResetScores set
        /// them back to false.
        /// </summary>
        private bool taskTimeIsCurrent_ = false;
        private bool bonusTimeIsCurrent_ = false;
        private bool compTimeIsCurrent_ = false;

        public int Id
        {
            get { return id_; }
            set { id_ = value; }
        }

        public TimeSpan TotalTaskTime()
        {
            // returns the sum of all tasktimes contained in this object;
            // discarded tasks count with their counting task time.

            if (!taskTimeIsCurrent_)
            {
                // Restart from zero, since the field still holds the previous, now stale, total.
                totalTaskTimeSeconds_ = 0;
                foreach (TaskScore ts in taskScores_)
                {
                    // A discarded task adds its CountingTaskTime, which TaskScore.Discard sets to
                    // that task's best time, instead of its own time.
                    if (ts.IsDiscarded)
                        totalTaskTimeSeconds_ += ts.CountingTaskTime.TotalSeconds;
                    else
                        totalTaskTimeSeconds_ += ts.TaskTime.TotalSeconds;
                }
                taskTimeIsCurrent_ = true;
            }

            return TimeSpan.FromSeconds(totalTaskTimeSeconds_);
        }

        public TimeSpan TotalBonusTime()
        {
            // returns the sum of all bonustimes of the tasks that are not discarded
            // (bonustimes.Seconds < 0 meens penalty)

            if (!bonusTimeIsCurrent_)
            {
                totalBonusTimeSeconds_ = 0;
                foreach (TaskScore ts in taskScores_)
                {
                    // Discarded tasks add no bonus at all, matching the way TotalCompetitionTime
                    // treats them.
                    if (!ts.IsDiscarded)
                        totalBonusTimeSeconds_ += ts.BonusTime.TotalSeconds;
                }
                bonusTimeIsCurrent_ = true;
            }
            return TimeSpan.FromSeconds(totalBonusTimeSeconds_);
        }

        public TimeSpan TotalCompetitionTime()
        {
            // returns the difference between TotalTaskTime and TotalBonustime

            if (!compTimeIsCurrent_)
            {
                totalCompTimeSeconds_ = 0;
                foreach (TaskScore ts in taskScores_)
                {
                    // Equals TotalTaskTime minus TotalBonusTime task by task, because a discarded
                    // task subtracts no bonus. Example: task A at 1:00:00 with bonus 0:02:00, plus
                    // discarded task B counting 0:50:00, gives 0:58:00 + 0:50:00 = 1:48:00.
                    if (ts.IsDiscarded)
                        totalCompTimeSeconds_ += ts.CountingTaskTime.TotalSeconds;
                    else
                        totalCompTimeSeconds_ += (ts.TaskTime.TotalSeconds - ts.BonusTime.TotalSeconds);
                }
                compTimeIsCurrent_ = true;
            }

            return TimeSpan.FromSeconds(totalCompTimeSeconds_);
        }

        public void AddTaskScore(TaskScore ts)
        {
            taskScores_.Add(ts);
            // Must follow the Add so the next Total call includes the new task instead of
            // returning the old cached sum.
            ResetScores();
        }

        /// <summary>
        /// Orders by ascending total competition time, then ascending id. Example: 1:48:00 with id
        /// 7, then 1:48:00 with id 9, then 1:50:00 with id 2.
        /// </summary>
        public static int SortAscOnTotalCompetitionTime(InternalCompParticipant x, InternalCompParticipant y)
        {
            if(x.TotalCompetitionTime() > y.TotalCompetitionTime())
                return 1;
            if(x.TotalCompetitionTime() < y.TotalCompetitionTime())
                return -1;
            if (x.id_ > y.id_)
                return 1;
            if (x.id_ < y.id_)
                return -1;

            return 0;
        }
        
        /// <summary>
        /// Larger total bonus sorts first; ties go to the lower id, as in the other comparer.
        /// </summary>
        public static int SortDescOnTotalBonusTime(InternalCompParticipant x, InternalCompParticipant y)
        {
            if (x.TotalBonusTime() > y.TotalBonusTime())
                return -1;
            if (x.TotalBonusTime() < y.TotalBonusTime())
                return 1;
            if (x.id_ > y.id_)
                return 1;
            if (x.id_ < y.id_)
                return -1;

            return 0;
        }

        /// <summary>
        /// Appends an FsParticipant element under the given element, using its owner document;
        /// rank, points and bestTime are written as the caller passes them.
        /// </summary>
        public void CompXml(XmlElement xe_FsCompetitionResults, int rank, int points, TimeSpan bestTime)
        {
            //creates xml structure for cross platform output

            XmlElement xe_participant = xe_FsCompetitionResults.OwnerDocument.CreateElement("FsParticipant");
            xe_FsCompetitionResults.AppendChild(xe_participant);

            xe_participant.SetAttribute("id", id_.ToString());
            xe_participant.SetAttribute("totaltasktime", TbsUtil.FormatTimeDiff(TotalTaskTime(),""));
            xe_participant.SetAttribute("totalcompetitiontime", TbsUtil.FormatTimeDiff(TotalCompetitionTime(), ""));
            xe_participant.SetAttribute("totalbonustime", TbsUtil.FormatTimeDiff(TotalBonusTime(), ""));
            // Difference to bestTime, with "+" passed to FormatTimeDiff as its second argument;
            // for the participant holding bestTime this is zero.
            xe_participant.SetAttribute("totalcompetitiontimediff", TbsUtil.FormatTimeDiff(TotalCompetitionTime() - bestTime, "+"));
            xe_participant.SetAttribute("rank", rank.ToString());
            xe_participant.SetAttribute("points", points.ToString());


            // One FsTask child per task score, in list order, including discarded tasks.
            for (int i = 0; i < taskScores_.Count; i++)
            {
                XmlElement xe_tasks = xe_participant.OwnerDocument.CreateElement("FsTask");
                xe_participant.AppendChild (xe_tasks);

                xe_tasks.SetAttribute("id", taskScores_[i].TaskId.ToString());
                xe_tasks.SetAttribute("tasktime", TbsUtil.FormatTimeDiff(taskScores_[i].TaskTime, ""));
                xe_tasks.SetAttribute("countingtasktime", TbsUtil.FormatTimeDiff(taskScores_[i].CountingTaskTime, ""));
                xe_tasks.SetAttribute("bonustime", TbsUtil.FormatTimeDiff(taskScores_[i].BonusTime, ""));
                xe_tasks.SetAttribute("timegap", TbsUtil.FormatTimeDiff(taskScores_[i].Gap, "+"));
                xe_tasks.SetAttribute("is_discarded", taskScores_[i].IsDiscarded?"1":"0");
                xe_tasks.SetAttribute("is_abs", taskScores_[i].IsABS ? "1" : "0");
                xe_tasks.SetAttribute("is_dnf", taskScores_[i].IsDNF ? "1" : "0");

            }

        }

        /// <summary>
        /// Sprint variant: only id, total bonus time and rank on the participant, and only id and
        /// bonus time on each task.
        /// </summary>
        public void SprintXml(XmlElement xe_FsCompetitionSprintResults, int rank)
        {
            //creates xml structure for cross platform output
            XmlElement xe_participant = xe_FsCompetitionSprintResults.OwnerDocument.CreateElement("TbsCompSprintParticipantResult");
            xe_FsCompetitionSprintResults.AppendChild(xe_participant);

            xe_participant.SetAttribute("id", id_.ToString());
            xe_participant.SetAttribute("totalbonustime", TbsUtil.FormatTimeDiff(TotalBonusTime(), ""));
            xe_participant.SetAttribute("rank", rank.ToString());


            for (int i = 0; i < taskScores_.Count; i++)
            {
                XmlElement xe_tasks = xe_participant.OwnerDocument.CreateElement("FsTask");
                xe_participant.AppendChild(xe_tasks);

                xe_tasks.SetAttribute("id", taskScores_[i].TaskId.ToString());
                xe_tasks.SetAttribute("bonustime", TbsUtil.FormatTimeDiff(taskScores_[i].BonusTime, ""));
                // Written as "0" for every task, whatever the task's IsDiscarded value.
                xe_tasks.SetAttribute("is_discarded", "0");

            }

        }
    
        public override string ToString()
        {
            return String.Format("Id: {0} Time: {1}", id_, TotalCompetitionTime());
        }

        /// <summary>
        /// Returns the live list; adding to it or changing its TaskScore objects does not clear the
        /// cache flags, so ResetScores must be called afterwards for the totals to change.
        /// </summary>
        public List<TaskScore> TaskScores
        {
            get { return taskScores_; }
        }

        /// <summary>
        /// Marks all three totals stale; each is rebuilt only when next requested.
        /// </summary>
        public void ResetScores()
        {
            taskTimeIsCurrent_ = false;
            bonusTimeIsCurrent_ = false;
            compTimeIsCurrent_ = false;
        }

        private List<TaskScore> taskScores_ = new List<TaskScore>();
    }
}
