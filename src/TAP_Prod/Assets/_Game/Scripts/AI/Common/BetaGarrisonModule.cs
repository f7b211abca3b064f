/*
 * Decides when to send troops out of one of the agent's garrisons. HandleGarrisons accumulates
 * match time, limits decisions to one per minimum interval, and lets the profile's RandomDecision
 * skip an interval before SendTroops runs. SendTroops looks only at the first garrison, in
 * descending usage order, that can send troops. It compares that garrison's usage, scaled against
 * 200, with three signals: how close the nearest enemy attacker is to our throne, the summed
 * threat of living enemy weapons, and how long the match has run. At most one garrison ability is
 * used per decision.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility.AI.Beta;
using System.Linq;
using UnityUtilities;

namespace SiegeCastles
{
    public class BetaGarrisonModule : BetaModuleBase
    {
        private class TrackedGarrison
        {
            public Garrison Garrison;
            /// <summary>
            /// Taken from the room's usage data, or 25 when the room has none; SendTroops reads it
            /// as a weight out of 200.
            /// </summary>
            public float Usage;
        }

        private List<TrackedGarrison> _garrisons;

        /// <summary>
        /// Counts time since the last decision rather than a timestamp, and is reset to 0 whenever
        /// a decision runs.
        /// </summary>
        private float _lastSentTroopTime;

        private float _garrisonDeployMinimumInterval { get { return StateManager.Instance.ConfigurationPreset.CommonAIConfiguration.GarrisonDeployMinimumInterval; } }
        private float _matchTimer = 0.0f;
        private float _garrisonDeployMatchTimerForceVeryAggressive { get { return StateManager.Instance.ConfigurationPreset.CommonAIConfiguration.GarrisonDeployMatchTimerForceVeryAggressive; } }
        private float _garrisonDeployMatchTimerForceVeryDefensive { get { return StateManager.Instance.ConfigurationPreset.CommonAIConfiguration.GarrisonDeployMatchTimerForceVeryDefensive; } }

        public BetaGarrisonModule(AIPlayerAgentBeta agent)
        {
            _agent = agent;

            // Sorted descending, so the highest-usage garrison able to send troops is the one
            // evaluated.
            _garrisons = _agent.Castle.Interiors.Where(interior => interior.IsGarrison).Select(interior => new TrackedGarrison { Garrison = (Garrison)interior, Usage = interior.CastleRoom.RoomData.InteriorUsageData != null ? interior.CastleRoom.RoomData.InteriorUsageData.InteriorUsage : 25.0f }).OrderByDescending(trackedGarrison => trackedGarrison.Usage).ToList();
        }

        public void HandleGarrisons(float dt)
        {
            // Match time advances on every call, including throttled ones.
            _matchTimer += dt;

            // With an interval of 3 and dt 1, the timer goes 1, 2, 3 over three calls; the fourth
            // call passes, resets the timer to 0 and decides.
            if (_lastSentTroopTime < _garrisonDeployMinimumInterval)
            {
                _lastSentTroopTime += dt;
                return;
            }
            _lastSentTroopTime = 0.0f;

            // The interval is already consumed here, so a skipped decision waits a full interval.
            if (_agent.AgentProfile.RandomDecision)
            {
                return;
            }

            SendTroops();
        }

        private void SendTroops()
        {
            float closestPossibleTroopDistanceFromOurThroneRoom = Vector3.Distance(_agent.Castle.ThroneRoom.transform.position, _agent.EnemyCastle.ThroneRoom.transform.position);
            // The nearest attacker is measured along x only; with no attackers this equals the
            // full throne-to-throne distance, which makes the indicator 0.
            float closestAttackerFromOurThroneRoom = _agent.EnemyCastle.AttackingTrooper.Count > 0 ? _agent.EnemyCastle.AttackingTrooper.Min(footman => Mathf.Abs(footman.transform.position.x - _agent.Castle.ThroneRoom.transform.position.x)) : closestPossibleTroopDistanceFromOurThroneRoom;
            // Grows as an attacker nears our throne. For example, a distance of 20 with the
            // nearest attacker 5 away gives |20-5|/20 = 0.75.
            float shouldSendIndicator = Mathf.Abs(closestPossibleTroopDistanceFromOurThroneRoom - closestAttackerFromOurThroneRoom) / closestPossibleTroopDistanceFromOurThroneRoom;

            float threat = GetOffenceThreatRatio();

            float maxUsage = 200.0f;

            foreach (TrackedGarrison trackedGarrison in _garrisons)
            {
                if (trackedGarrison.Garrison.CanSendTroops())
                {
                    float garrisonUsage = trackedGarrison.Usage;
                    // Any usage strictly between 10 and 100 is treated as 50, so 25 and 75 behave
                    // the same.
                    if (garrisonUsage > 10.0f && garrisonUsage < 100.0f)
                    {
                        garrisonUsage = 50.0f;
                    }

                    // Usage 50 gives |200-50|/200 = 0.75; usage 200 gives 0, the most eager to
                    // send.
                    float garrisonUsageDifference = Mathf.Abs(maxUsage - garrisonUsage) / maxUsage;

                    // With a difference of 0.75 and an indicator of 0.75, tooEarly is true. Any
                    // attacker already in SiegeFight forces it true as well.
                    bool tooEarly = garrisonUsageDifference <= shouldSendIndicator;
                    if (_agent.EnemyCastle.AttackingTrooper.Exists(o => o.UnitState == UnitState.SiegeFight))
                    {
                        tooEarly = true;
                    }

                    // Usage 50 gives 0.25, so any threat of 0.25 or less sets tooLate; having no
                    // weapons left also forces it.
                    bool tooLate = garrisonUsage / maxUsage >= threat;

                    bool infiniteChillMode = _matchTimer > _garrisonDeployMatchTimerForceVeryAggressive;
                    // This desire ramps linearly between the two timers. With timers of 60 and 120
                    // and a match time of 90, it is 0.5, so garrisons with a difference of 0.5 or
                    // less, meaning usage of at least 100, are ordered out.
                    float infiniteChillModeDesire = Mathf.Clamp01((_matchTimer - _garrisonDeployMatchTimerForceVeryAggressive) / (_garrisonDeployMatchTimerForceVeryDefensive - _garrisonDeployMatchTimerForceVeryAggressive));

                    bool garrisonOrders = infiniteChillMode && infiniteChillModeDesire >= garrisonUsageDifference;

                    if (_agent.Castle.RemainingWeapons == 0)
                    {
                        tooLate = true;
                    }

                    // Debug rays point left for tooEarly, up for garrison orders and right for
                    // tooLate.
                    if (DebugDraw && tooEarly)
                    {
                        Debug.DrawRay(trackedGarrison.Garrison.transform.position, Vector3.left * 2.0f, Color.magenta, 0.5f);
                    }

                    if (DebugDraw && garrisonOrders)
                    {
                        Debug.DrawRay(trackedGarrison.Garrison.transform.position, Vector3.up * 2.0f, Color.magenta, 0.5f);
                    }

                    if (DebugDraw && tooLate)
                    {
                        Debug.DrawRay(trackedGarrison.Garrison.transform.position, Vector3.right * 2.0f, Color.magenta, 0.5f);
                    }

                    if (tooEarly || tooLate || garrisonOrders)
                    {
                        _agent.UseInteriorAbility(trackedGarrison.Garrison);
                        return;
                    }

                    // If the first ready garrison triggers nothing, lower-usage garrisons are not
                    // tried this interval.
                    break;
                }
            }
        }

        /// <summary>
        /// Adds each living enemy weapon's profile threat level divided by 100, then clamps the sum
        /// to [0,1]. Two catapults at 30 and a ballista at 50 give 1.1, which clamps to 1; weapon
        /// types not listed add nothing.
        /// </summary>
        private float GetOffenceThreatRatio()
        {
            float threat = 0.0f;
            foreach (var enemyTower in _agent.EnemyCastle.Weapons)
            {
                if (enemyTower == null || !enemyTower.IsAlive)
                {
                    continue;
                }

                float threatModifier = 0.0f;
                switch (enemyTower.WeaponType)
                {
                    case TowerTopArmStatus.Ballista:
                        threatModifier = _agent.AgentProfile.BallistaGarrisonThreatLevel;
                        break;
                    case TowerTopArmStatus.Catapult:
                        threatModifier = _agent.AgentProfile.CatapultGarrisonThreatLevel;
                        break;
                    case TowerTopArmStatus.Cannon:
                        threatModifier = _agent.AgentProfile.CannonGarrisonThreatLevel;
                        break;
                    case TowerTopArmStatus.Trebutchet:
                        threatModifier = _agent.AgentProfile.TrebuchetGarrisonThreatLevel;
                        break;
                    default:
                        break;
                }

                threat += threatModifier / 100.0f;
            }

            threat = Mathf.Clamp01(threat);

            return threat;
        }
    }
}
