/*
 * Stores rank and bonus time per turnpoint in a fixed-size array where a null slot means no bonus
 * at that turnpoint. SetTurnpointBonus fills slots, and the query methods, TotalBonusTime and
 * GetXml read them, treating empty slots as rank 0 or zero time. TotalBonusRank is kept as the
 * caller sets it and is not derived from the slots.
 */
using System;
using System.Xml;

namespace WelviTro.FsSf_TBS
{
    public class TbsBonusResult
    {
        #region Facade

        public TbsBonusResult(int numberOfTpsWithBonus)
        {
            // The length fixes the valid turnpoint indices at 0 to numberOfTpsWithBonus - 1; any
            // other index throws IndexOutOfRangeException in every method taking one, and a
            // negative count throws at construction.
            _bonusList = new TbsBonus[numberOfTpsWithBonus];
        }

        public bool HasBonusResult(int turnpointIndex)
        {
            return _bonusList[turnpointIndex] != null;
        }

        /// <summary>
        /// Returns 0 for a turnpoint without a bonus entry.
        /// </summary>
        public int TurnpointRank(int turnpointIndex)
        {
            int result = 0;
            if (_bonusList[turnpointIndex] != null)
            {
                result = _bonusList[turnpointIndex].Rank;
            }

            return result;
        }

        public TimeSpan TurnpointBonusTime(int turnpointIndex)
        {
            TimeSpan result = TimeSpan.Zero;

            if (_bonusList != null && _bonusList[turnpointIndex] != null)
            {
                result = _bonusList[turnpointIndex].BonusTime;
            }

            return result;
        }

        /// <summary>
        /// Sums filled slots only; e.g. slots 0:00:30, empty, 0:01:00 give 0:01:30.
        /// </summary>
        public TimeSpan TotalBonusTime
        {
            get
            {
                TimeSpan result = TimeSpan.Zero;
                if (_bonusList != null)
                {
                    for (int i = 0; i < _bonusList.Length; i++)
                    {
                        if (_bonusList[i] != null)
                        {
                            result += _bonusList[i].BonusTime;
                        }
                    }
                }

                return result;
            }
        }

        public int TotalBonusRank { get; set; }

        public void SetTurnpointBonus(int turnpointIndex, int rank, TimeSpan bonusTime)
        {
            // Replaces any earlier entry for the same turnpoint.
            _bonusList[turnpointIndex] = new TbsBonus(rank, bonusTime);
        }

        /// <summary>
        /// Builds a standalone element in a new XmlDocument and returns only its markup. rank_i and
        /// bonusTime_i attributes appear only for filled slots, so missing indices show turnpoints
        /// without bonus. TimeSpans use TimeSpan.ToString, e.g. "00:01:30".
        /// </summary>
        public string GetXml()
        {
            XmlDocument xmlDocument = new XmlDocument();

            XmlElement node = xmlDocument.CreateElement("TbsBonusResult");

            TimeSpan calcTotalAttribute = TimeSpan.Zero;

            for (int i = 0; i < _bonusList.Length; i++)
            {
                if (_bonusList[i] != null)
                {
                    node.SetAttribute("rank_" + i.ToString(), _bonusList[i].Rank.ToString());
                    node.SetAttribute("bonusTime_" + i.ToString(), _bonusList[i].BonusTime.ToString());

                    // Accumulates the same sum as TotalBonusTime, through seconds as double.
                    calcTotalAttribute = TimeSpan.FromSeconds(_bonusList[i].BonusTime.TotalSeconds + calcTotalAttribute.TotalSeconds);
                }
            }

            node.SetAttribute("totalBonusTime", calcTotalAttribute.ToString());
            node.SetAttribute("totalBonusRank", TotalBonusRank.ToString());

            return node.OuterXml;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Immutable pair of rank and bonus time; each SetTurnpointBonus call creates a new one.
        /// </summary>
        private class TbsBonus
        {
            private int rank_;
            private TimeSpan bonusTime_;

            public TbsBonus(int rank, TimeSpan bonusTime)
            {
                rank_ = rank;
                bonusTime_ = bonusTime;
            }

            public int Rank
            {
                get { return rank_; }
            }

            public TimeSpan BonusTime
            {
                get { return bonusTime_; }
            }
        }

        private TbsBonus[] _bonusList;

        #endregion

    }
}
