/*
 * Loads a task definition from its FsTaskDefinition XML element, and can cut the task short to an
 * ad hoc goal or mark sprint goal turnpoints. Changes are written both to the objects and to the
 * XML element kept in fsTaskDefinition_. DefineAdHocGoal picks the goal from the participants'
 * missed-turnpoint data and moves its radius by the scoring tolerance. It then trims the later
 * turnpoints and rewrites the per-turnpoint distances. ClearAdHocGoal removes the stored goal
 * attributes again.
 */
using WelviTro.FsFsdb;
using WelviTro.FsUtil;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace WelviTro.FsSf_TBS
{
    public class TbsTaskDefinition : WelviTro.FsFsdb.FsTaskDefinition
    {
        /// <summary>
        /// Holds the 1-based goal number once DefineAdHocGoal has run, or as read back from
        /// ad_hoc_goal_index. 0 means no ad hoc goal is set.
        /// </summary>
        private int adHocGoalTpIndex_;
        public int AdHocGoalTpNumber
        {
            get { return adHocGoalTpIndex_; }
        }

        private XmlElement fsTaskDefinition_;

        private double adHocGoalRadius_;
        public double AdHocGoalRadius
        {
            get { return adHocGoalRadius_; }
        }

        private bool adHocGoalIsExit_;
        public bool AdHocGoalIsExit
        {
            get { return adHocGoalIsExit_; }
        }

        public TbsTaskDefinition(XmlElement xe_FsTaskDefinition, XmlElement xe_FsScoreFormula)
            : base(xe_FsTaskDefinition, xe_FsScoreFormula, false)
        {
            this.tbsTurnpoints_ = new List<TbsTurnpoint>();

            this.fsTaskDefinition_ = xe_FsTaskDefinition;

            int val;
            // A missing or unparsable attribute leaves the field at its default of 0. The radius
            // is read as an integer; DefineAdHocGoal writes it back already rounded to a whole
            // number.
            if (Util.ParseInt(this.fsTaskDefinition_.GetAttribute("ad_hoc_goal_index"), out val))
            {
                this.adHocGoalTpIndex_ = val;
            }
            if (Util.ParseInt(this.fsTaskDefinition_.GetAttribute("ad_hoc_goal_radius"), out val))
            {
                this.adHocGoalRadius_ = val;
            }

            XmlNodeList xnl_FsTurnpoint = xe_FsTaskDefinition.SelectNodes("FsTurnpoint");
            for (int i = 0; i < xnl_FsTurnpoint.Count; ++i)
            {
                XmlElement xe_turnpoint = (XmlElement)xnl_FsTurnpoint[i];
                // A turnpoint that fails to parse is reported in _parse_errors and left out of
                // tbsTurnpoints_, and the loop goes on with the next element.
                try
                {
                    this.tbsTurnpoints_.Add(new TbsTurnpoint(xe_turnpoint.OuterXml));
                }
                catch
                {
                    this._parse_errors.Add(
                        String.Format("Failed parsing turnpoint: '{0}'",
                        xe_turnpoint.OuterXml
                        ));
                }
            }

        }

        internal void DefineAdHocGoal(List<TbsParticipant> participants,
            bool isStopped, Time taskStopTime)
        {
            this.adHocGoalTpIndex_ = 0;
            this.adHocGoalRadius_ = 0;
            this.adHocGoalIsExit_ = false;

            // Picks the furthest first-missed turnpoint over all participants. The first
            // participant with a new highest index sets the index, the exit flag and the radius.
            // On ties, an exit goal keeps the largest distance and any other goal the smallest.
            // Example: indexes 2, 3, 3 with distances 800 and 500 at index 3 give radius 500 for
            // an entry goal and 800 for an exit.
            foreach (TbsParticipant p in participants)
            {
                if (isStopped)
                {
                    if (p.IndexOfFirstMissedTpWithAltBonus > this.adHocGoalTpIndex_)
                    {
                        this.adHocGoalTpIndex_ = p.IndexOfFirstMissedTpWithAltBonus;
                        this.adHocGoalIsExit_ = p.FirstMissedTpWithAltBonusIsExit;
                        this.adHocGoalRadius_ = p.DistanceToFirstMissedTpCenterWithAltBonus;
                        continue;
                    }
                    else if (p.IndexOfFirstMissedTpWithAltBonus == this.adHocGoalTpIndex_)
                    {
                        if (this.adHocGoalIsExit_)
                        {
                            this.adHocGoalRadius_ = this.adHocGoalRadius_ < p.DistanceToFirstMissedTpCenterWithAltBonus ? p.DistanceToFirstMissedTpCenterWithAltBonus : this.adHocGoalRadius_;
                        }
                        else
                        {
                            this.adHocGoalRadius_ = this.adHocGoalRadius_ > p.DistanceToFirstMissedTpCenterWithAltBonus ? p.DistanceToFirstMissedTpCenterWithAltBonus : this.adHocGoalRadius_;
                        }
                    }
                }
                else
                {
                    if (p.IndexOfFirstMissedTp > this.adHocGoalTpIndex_)
                    {
                        this.adHocGoalTpIndex_ = p.IndexOfFirstMissedTp;
                        this.adHocGoalIsExit_ = p.FirstMissedTpIsExit;
                        this.adHocGoalRadius_ = p.DistanceToFirstMissedTpCenter;
                        continue;
                    }
                    else if (p.IndexOfFirstMissedTp == this.adHocGoalTpIndex_)
                    {
                        if (this.adHocGoalIsExit_)
                        {
                            this.adHocGoalRadius_ = this.adHocGoalRadius_ < p.DistanceToFirstMissedTpCenter ? p.DistanceToFirstMissedTpCenter : this.adHocGoalRadius_;
                        }
                        else
                        {
                            this.adHocGoalRadius_ = this.adHocGoalRadius_ > p.DistanceToFirstMissedTpCenter ? p.DistanceToFirstMissedTpCenter : this.adHocGoalRadius_;
                        }
                    }
                }
            }

            // The radius is moved by the turnpoint tolerance, but never by less than the minimum
            // absolute tolerance, then shifted by 1 and rounded. Example with tolerance 0.005 and
            // minimum 5: entry radius 500 gives outside = max(5, 2.49) = 5 and a new radius of
            // 504. Exit radius 800 gives beyond = max(5, 4.02) = 5 and 796.
            TbsScoringFormulaParameter sfp_e =
                new TbsScoringFormulaParameter(
                    this.GetScoreParameters(), 0, true);
            double tolerance = (double)sfp_e.Turnpoint_radius_tolerance;
            double minimumTolerance = (double)sfp_e.Turnpoint_radius_minimum_absolute_tolerance;
            if (adHocGoalIsExit_)
            {
                double beyond = Math.Max(minimumTolerance,((this.adHocGoalRadius_ / (1.0 - tolerance))
                        - this.adHocGoalRadius_));
                this.adHocGoalRadius_ = Math.Round(
                    this.adHocGoalRadius_ - beyond+1,0,MidpointRounding.AwayFromZero);
            }
            else
            {
                double outside = Math.Max(minimumTolerance,this.adHocGoalRadius_ -
                (this.adHocGoalRadius_ / (1.0 + tolerance)));
                this.adHocGoalRadius_ = Math.Round(
                    this.adHocGoalRadius_ + outside - 1, 0, MidpointRounding.AwayFromZero);
            }

            // Order matters: the goal altitude is taken from the last turnpoint before RemoveRange
            // drops every turnpoint after the goal. With 6 turnpoints and goal index 3, turnpoints
            // 4 and 5 are removed and 4 remain. With an empty participant list the index stays 0,
            // so only the first turnpoint is kept.
            this.Turnpoints[this.adHocGoalTpIndex_].Radius = (int)this.adHocGoalRadius_;
            this.fsTaskDefinition_.SetAttribute("goal_altitude", this.Turnpoints[this.Turnpoints.Count - 1].Altitude.ToString());
            this._goal_altitude = this.Turnpoints[this.Turnpoints.Count - 1].Altitude;
            this.Turnpoints.RemoveRange(this.adHocGoalTpIndex_ + 1, this.Turnpoints.Count - this.adHocGoalTpIndex_ - 1);
            // Converts the 0-based index to the 1-based number stored in EsTpNo and in the es and
            // ad_hoc_goal_index attributes, e.g. index 3 becomes 4.
            this.adHocGoalTpIndex_++;
            this.EsTpNo = this.adHocGoalTpIndex_;
            this.fsTaskDefinition_.SetAttribute("ad_hoc_goal_index", this.adHocGoalTpIndex_.ToString());
            this.fsTaskDefinition_.SetAttribute("es", this.adHocGoalTpIndex_.ToString());
            this.fsTaskDefinition_.SetAttribute("ad_hoc_goal_radius", this.adHocGoalRadius_.ToString());
            if (isStopped)
            {
                this.fsTaskDefinition_.SetAttribute("ad_hoc_goal_close", taskStopTime.ToString());
            }
            this._goal_line = null;

            // Distances are recalculated for the shortened turnpoint list before they are written
            // to the XML below.
            this.CalcShortestRouteAndTaskdistances();

            // Any previous FsTaskDistToTp entries are removed, and one is written per task
            // distance. Entries are numbered from 1, and each distance is divided by 1000 and
            // given three decimals in invariant culture. For example, 12345 becomes "12.345"
            // regardless of the machine's decimal separator.
            XmlElement xe_FsTaskScoreParams = (XmlElement)this.fsTaskDefinition_.ParentNode.SelectSingleNode("FsTaskScoreParams");
            if (xe_FsTaskScoreParams != null)
            {
                foreach (XmlNode xn in xe_FsTaskScoreParams.SelectNodes("FsTaskDistToTp"))
                {
                    xe_FsTaskScoreParams.RemoveChild(xn);
                }

                NumberFormatInfo invariant_nfi = NumberFormatInfo.InvariantInfo;
                for ( int i=0; i<this.TaskDistances.Length; ++i) {
                    XmlElement xe_FsTaskDistToTp = xe_FsTaskScoreParams.OwnerDocument.CreateElement("FsTaskDistToTp");
                    xe_FsTaskDistToTp.SetAttribute("tp_no",             (  i+1).ToString(invariant_nfi));
                    xe_FsTaskDistToTp.SetAttribute("distance",          ((this.TaskDistances[i])/1000.0).ToString("#0.000", invariant_nfi));
                    xe_FsTaskScoreParams.AppendChild(xe_FsTaskDistToTp);
	            }
            }
        }


        /// <summary>
        /// Resets the stored goal attributes and fields. The trimmed Turnpoints list and the es and
        /// ad_hoc_goal_close attributes set by DefineAdHocGoal are left unchanged.
        /// </summary>
        public void ClearAdHocGoal()
        {
            this.fsTaskDefinition_.RemoveAttribute("ad_hoc_goal_index");
            this.fsTaskDefinition_.RemoveAttribute("ad_hoc_goal_radius");
            this.fsTaskDefinition_.RemoveAttribute("goal_altitude");
            this.adHocGoalTpIndex_ = 0;
            this.adHocGoalRadius_ = 0;
            this._goal_altitude = short.MinValue;
        }

        private List<TbsTurnpoint> tbsTurnpoints_;

        internal List<TbsTurnpoint> TbsTurnpoints
        {
            get { return tbsTurnpoints_; }
        }

        /// <summary>
        /// Builds a new list of the sprint goal turnpoints on each access, keyed by their 1-based
        /// position. For example, sprint goals at list positions 0 and 2 get keys 1 and 3.
        /// </summary>
        internal List<KeyValuePair<int, TbsTurnpoint>> SprintTurnpoints
        {
            get
            {
                List<KeyValuePair<int, TbsTurnpoint>> sprint_gates = new List<KeyValuePair<int, TbsTurnpoint>>();
                int turnpoint_index = 1;
                foreach (TbsTurnpoint t in this.TbsTurnpoints)
                {
                    if (t.IsSprintGoal)
                    {
                        sprint_gates.Add(new KeyValuePair<int, TbsTurnpoint>(turnpoint_index, t));
                    }
                    ++turnpoint_index;
                }
                return sprint_gates;
            }
        }

        /// <summary>
        /// index is 0-based and addresses both tbsTurnpoints_ and the FsTurnpoint elements, so the
        /// object and the stored sprint_goal_index attribute change together. RemoveSprintGoal
        /// undoes both in the same way.
        /// </summary>
        internal void SetSprintGoal(int index, int sprintIndex)
        {
            this.tbsTurnpoints_[index].SetSprintGoal(sprintIndex);

            XmlNodeList xnl_FsTurnpoint = this.fsTaskDefinition_.SelectNodes("FsTurnpoint");
            ((XmlElement)xnl_FsTurnpoint[index]).SetAttribute("sprint_goal_index", sprintIndex.ToString());
        }

        internal void RemoveSprintGoal(int index)
        {
            this.tbsTurnpoints_[index].RemoveSprintGoal();

            XmlNodeList xnl_FsTurnpoint = this.fsTaskDefinition_.SelectNodes("FsTurnpoint");
            ((XmlElement)xnl_FsTurnpoint[index]).RemoveAttribute("sprint_goal_index");
        }
    }
}
