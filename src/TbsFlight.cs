/*
 * Builds TBS flights through a factory and extends the base flight calculation with distances to
 * the first turnpoint a pilot missed, both plain and with an altitude bonus. TbsFlightFactory
 * passes its stored options to TbsFlight and turns off both leading-coefficient switches.
 * CalculateFlownDistanceAndLeading sets the first-missed index and distance before calling the
 * base calculation. For stopped tasks it then walks forward through turnpoints while the bonus
 * distance reaches past each one. CalculateDistanceToFirstMissedTP updates the same fields from
 * single track points, so both methods share this per-flight state. ParticipantWithTime reads a
 * time and a rank from string dictionaries and supplies time comparators.
 */
using System;
using System.Collections.Generic;
using WelviTro.FsFsdb;
using WelviTro.FsGeo;
using WelviTro.FsTaskFlight;
using WelviTro.FsUtil;

namespace WelviTro.FsSf_TBS
{
    public class TbsFlightFactory : FlightFactory
    {
        public TbsFlightFactory(bool useTracklogFilter, bool ignoreMissingTracklogpointsInsideFirstTurnpoint, bool allow_goal_if_ess_in_stopped_task, ScoreFormulaParameter scoreFormulaParameter = null)
            : base(useTracklogFilter, ignoreMissingTracklogpointsInsideFirstTurnpoint, allow_goal_if_ess_in_stopped_task, scoreFormulaParameter)
        {
        }

        /// <summary>
        /// The tracklog is cast to the concrete Tracklog type, so any other ITracklog
        /// implementation throws InvalidCastException here; the two false arguments disable the
        /// pwca2019 and distance-squared leading options.
        /// </summary>
        public override IfSfInterface.IFlight GetFlight(FsTaskDefinition task_def, FsTaskState task_state, IfSfInterface.ITracklog tracklog)
        {
            return new TbsFlight(task_def, task_state, (Tracklog)tracklog, _useTracklogFilter, _ignoreMissingTracklogpointsInsideFirstTurnpoint, _jump_the_gun_max, _use_semi_circle_control_zone_for_goal_line, false, false, _allow_goal_if_ess_in_stopped_task);
        }
    }

    /// <summary>
    /// Base for entries read from a string dictionary, holding an id, a time and a rank.
    /// </summary>
    abstract class ParticipantWithTime
    {
        public int Id { get; }
        public TimeSpan Time { get; }
        public int Rank { get; set; }

        protected ParticipantWithTime(int id, Dictionary<string, string> dic, string timeKey, string rankKey)
                : this(id, dic, timeKey, rankKey, TimeSpan.Zero)
        { }

        /// <summary>
        /// Time falls back to maxTime (zero through the shorter constructor) when the time key is
        /// missing, empty or unparsable; Rank stays 0 unless the rank value parses through
        /// Util.ParseInt.
        /// </summary>
        protected ParticipantWithTime(int id, Dictionary<string, string> dic, string timeKey, string rankKey, TimeSpan maxTime)
        {
            Id = id;
            Time = maxTime;
            TimeSpan time_val;
            if (dic.ContainsKey(timeKey) && dic[timeKey].Length > 0 && TimeSpan.TryParse(dic[timeKey], out time_val))
            {
                Time = time_val;
            }
            int rank_val;
            if (dic.ContainsKey(rankKey) && dic[rankKey].Length > 0 && Util.ParseInt(dic[rankKey], out rank_val))
            {
                Rank = rank_val;
            }
        }

        /// <summary>
        /// Comparison for sorting with the shortest time first; equal times return 0, so List.Sort
        /// gives them no fixed relative order.
        /// </summary>
        protected static int SortOnTimeAsc(ParticipantWithTime x, ParticipantWithTime y)
        {
            if (x.Time < y.Time)
            {
                return -1;
            }
            if (x.Time > y.Time)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Mirror of SortOnTimeAsc that puts the longest time first.
        /// </summary>
        protected static int SortOnTimeDesc(ParticipantWithTime x, ParticipantWithTime y)
        {
            if (x.Time > y.Time)
            {
                return -1;
            }
            if (x.Time < y.Time)
            {
                return 1;
            }
            return 0;
        }
    }

    public class TbsFlight : Flight
    {
        /// <summary>
        /// True when the altitude-bonus distance reaches or passes the current missed turnpoint; it
        /// drives the claiming loop in CalculateFlownDistanceAndLeading.
        /// </summary>
        bool _bonusDistanceGoesBeyondFirstMissedTp = false;
        /// <summary>
        /// Furthest turnpoint index reached once bonus distance is applied; it is reset to 0 when
        /// the bonus reaches the last turnpoint.
        /// </summary>
        int _indexOfFirstMissedTpWithAltBonus = 0;
        double _distanceToFirstMissedTp;
        double _distanceToFirstMissedTpWithAltBonus;
        /// <summary>
        /// Exit flags mark a cylinder the pilot is inside and must leave rather than enter.
        /// </summary>
        bool _firstMissedTpIsExit;
        bool _firstMissedTpWithAltBonusIsExit;

        public TbsFlight(FsTaskDefinition task_def, FsTaskState task_state, Tracklog tracklog, bool use_filter, bool do_not_check_first_tp, double jump_the_gun_max, bool use_semi_circle_control_zone_for_goal_line, bool use_pwca2019_for_LC = false, bool use_distance_squared_for_LC = false, bool allow_goal_if_ess_in_stopped_task = false)
            : base(task_def, task_state, tracklog, use_filter, do_not_check_first_tp, jump_the_gun_max, use_semi_circle_control_zone_for_goal_line, use_pwca2019_for_LC, use_distance_squared_for_LC, allow_goal_if_ess_in_stopped_task)
        {
        }

        /// <summary>
        /// Set in CalculateFlownDistanceAndLeading when fewer crossings are valid than the flight
        /// has.
        /// </summary>
        internal int IndexOfFirstMissedTp { get; set; }
        internal int IndexOfFirstMissedTpWithAltBonus { get { return _indexOfFirstMissedTpWithAltBonus; } }
        internal double DistanceToFirstMissedTp { get { return _distanceToFirstMissedTp; } }
        internal double DistanceToFirstMissedTpWithAltBonus { get { return _distanceToFirstMissedTpWithAltBonus; } }
        internal bool FirstMissedTpIsExit { get { return _firstMissedTpIsExit; } }
        internal bool FirstMissedTpWithAltBonusIsExit { get { return _firstMissedTpWithAltBonusIsExit; } } 

        /// <summary>
        /// Updates the missed-turnpoint distances from one track point. Outside the cylinder it
        /// counts as an entry and the closest approach is kept; inside it counts as an exit and the
        /// furthest point is kept.
        /// </summary>
        protected override void CalculateDistanceToFirstMissedTP(Geopoint tr_gp, double altitudeBonus)
        {
            Geopoint tp_gp = _task_definition.Turnpoints[IndexOfFirstMissedTp].Geopoint;
            double dist = GeoUtil.Distance(tr_gp, tp_gp);
            int radius = _task_definition.Turnpoints[IndexOfFirstMissedTp].Radius;
            // Entry example: dist 5000, radius 400, bonus 1000 gives 5000-400-1000 = 3600 > 0, so
            // the radius is added back for 4000 to the centre after the bonus. A bonus of 5000
            // gives -400, which counts as reaching the turnpoint.
            if (dist > radius)
            {
                _firstMissedTpIsExit = false;
                _distanceToFirstMissedTp = dist < _distanceToFirstMissedTp ? dist : _distanceToFirstMissedTp;
                _distanceToFirstMissedTpWithAltBonus = dist - radius - altitudeBonus;
                _bonusDistanceGoesBeyondFirstMissedTp = _distanceToFirstMissedTpWithAltBonus <= 0;
                if (!_bonusDistanceGoesBeyondFirstMissedTp)
                {
                    _distanceToFirstMissedTpWithAltBonus += radius;
                }
            }
            else
            {
                // Exit example: dist 300, radius 400, bonus 200 gives 500, which reaches the
                // radius, so the bonus carries the pilot out of the cylinder.
                _firstMissedTpIsExit = true;
                _distanceToFirstMissedTp = dist > _distanceToFirstMissedTp ? dist : _distanceToFirstMissedTp;
                _distanceToFirstMissedTpWithAltBonus = dist + altitudeBonus;
                _bonusDistanceGoesBeyondFirstMissedTp = _distanceToFirstMissedTpWithAltBonus >= radius;
            }
        }

        protected override void CalculateFlownDistanceAndLeading(Crossing[] crossings, bool calculateDistance, bool createTimeDistanceGraph, Time firstStartTime = null)
        {
            // The count of valid crossings minus one is used as the index of the last legal
            // crossing; it is -1 when none count.
            int last_legal_crossing_index = CountValidCrossings(crossings) - 1;

            // Not validated
            if (last_legal_crossing_index < 0)
            {
                return;
            }

            // Fewer valid crossings than flight crossings means a turnpoint was missed. The next
            // index becomes the first missed turnpoint, and its distance is taken from the last
            // legal crossing point. These values are the starting point for the min/max
            // comparisons in CalculateDistanceToFirstMissedTP.
            if (last_legal_crossing_index < _crossings.Length - 1)
            {
                // Retired
                IndexOfFirstMissedTp = last_legal_crossing_index + 1;
                _distanceToFirstMissedTp = GeoUtil.Distance(_crossings[last_legal_crossing_index].To, _task_definition.Turnpoints[IndexOfFirstMissedTp].Geopoint);
                _distanceToFirstMissedTpWithAltBonus = _distanceToFirstMissedTp;
            }

            base.CalculateFlownDistanceAndLeading(crossings, calculateDistance, createTimeDistanceGraph, firstStartTime);

            // The bonus search runs only for stopped tasks where the pilot missed a turnpoint. The
            // bonus distance must also be positive and larger than the flown distance, and the
            // first missed index must lie past SsTpNo - 1.
            _indexOfFirstMissedTpWithAltBonus = IndexOfFirstMissedTp;
            if (_task_state.IsStopped && last_legal_crossing_index < _task_definition.Turnpoints.Count - 1
                && _bonus_distance > 0 && _bonus_distance > _distance && _indexOfFirstMissedTpWithAltBonus > _task_definition.SsTpNo - 1)
            {
                // The loop runs while the previous step showed the bonus reaching past the current
                // turnpoint; the flag starts from CalculateDistanceToFirstMissedTP or its false
                // default.
                while (_bonusDistanceGoesBeyondFirstMissedTp)
                {
                    // Enough bonus distance to claim next turnpoint
                    _firstMissedTpWithAltBonusIsExit = _task_definition.Turnpoints[_indexOfFirstMissedTpWithAltBonus].Geopoint.Deg_lat == _task_definition.Turnpoints[_indexOfFirstMissedTpWithAltBonus - 1].Geopoint.Deg_lat
                        && _task_definition.Turnpoints[_indexOfFirstMissedTpWithAltBonus].Geopoint.Deg_lon == _task_definition.Turnpoints[_indexOfFirstMissedTpWithAltBonus - 1].Geopoint.Deg_lon
                        && _task_definition.Turnpoints[_indexOfFirstMissedTpWithAltBonus].Radius > _task_definition.Turnpoints[_indexOfFirstMissedTpWithAltBonus - 1].Radius;
                    // A turnpoint at the same coordinates as the one before it, with a larger
                    // radius, is treated as an exit cylinder; the check reads index - 1, so the
                    // index must be at least 1.
                    if (_firstMissedTpWithAltBonusIsExit)
                    {
                        // Exit: the bonus must carry past the larger cylinder's edge. For example,
                        // TaskDistances 10000, radius 2000, bonus 11000 gives 1000, which is under
                        // the radius, so the turnpoint is claimed.
                        _distanceToFirstMissedTpWithAltBonus = _task_definition.TaskDistances[_indexOfFirstMissedTpWithAltBonus] + _task_definition.Turnpoints[_indexOfFirstMissedTpWithAltBonus].Radius - _bonus_distance;
                        _bonusDistanceGoesBeyondFirstMissedTp = _distanceToFirstMissedTpWithAltBonus < _task_definition.Turnpoints[_indexOfFirstMissedTpWithAltBonus].Radius;
                    }
                    else
                    {
                        // Entry: TaskDistances 20000 with bonus 21000 gives -1000, so the
                        // turnpoint is claimed; with bonus 19000 the 1000 left gets the radius
                        // added back.
                        _distanceToFirstMissedTpWithAltBonus = _task_definition.TaskDistances[_indexOfFirstMissedTpWithAltBonus] - _bonus_distance;
                        _bonusDistanceGoesBeyondFirstMissedTp = _distanceToFirstMissedTpWithAltBonus <= 0;
                        if (!_bonusDistanceGoesBeyondFirstMissedTp)
                        {
                            _distanceToFirstMissedTpWithAltBonus += _task_definition.Turnpoints[_indexOfFirstMissedTpWithAltBonus].Radius;
                        }
                    }
                    if (_bonusDistanceGoesBeyondFirstMissedTp)
                    {
                        // A bonus that reaches the last turnpoint caps the bonus at the full task
                        // distance, clears the index to 0 and ends the loop; otherwise the search
                        // moves on to the next turnpoint.
                        if (_indexOfFirstMissedTpWithAltBonus == _task_definition.Turnpoints.Count - 1)
                        {
                            _distanceToFirstMissedTpWithAltBonus = 0;
                            _indexOfFirstMissedTpWithAltBonus = 0;
                            _bonus_distance = _task_definition.TaskDistance;
                            _bonusDistanceGoesBeyondFirstMissedTp = false;
                        }
                        else
                        {
                            _indexOfFirstMissedTpWithAltBonus++;
                        }
                    }
                }
            }
        }

    }
}
