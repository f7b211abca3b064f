using UnityEngine;

namespace SiegeCastles
{
    /// <summary>
    /// Each asset is one bot personality. Range only limits the Inspector sliders, so values set in
    /// code or in the asset file are not clamped. Fields marked HideInInspector are still
    /// serialized but cannot be edited there. On a new asset they stay at 0 even where the Range
    /// starts at 1.
    /// </summary>
    [CreateAssetMenu]
    public class AiAgentProfile : ScriptableObject
    {
        /// <summary>
        /// Header attaches to the next field, so the heading moves with BotName if fields are
        /// reordered.
        /// </summary>
        [Header("Alpha Agent Properties")]

        public string BotName;

        /// <summary>
        /// Indicates how sensitive bot is to react threats. 0 means ultra defensive, 100 ultra offensive
        /// </summary>
        [Range(0, 100), Tooltip("This indicates how sensitive bot is to react threats. 0 means ultra defensive, 100 ultra offensive"), HideInInspector]
        public int DefenceAttackRatio;

        /// <summary>
        /// Rolls again on every read, so two reads in the same decision can disagree; read it once
        /// and keep the result if both places must match. The float roll is inclusive of 0 and 100.
        /// At DecisionRandomness 0 it is never true, and at 100 it is false only on an exact roll
        /// of 100. For example, 25 gives about a one in four chance per read.
        /// </summary>
        public bool RandomDecision { get => Random.Range(0f, 100f) < DecisionRandomness; }

        /// <summary>
        /// Indicates how deterministicly bot behavess
        /// </summary>
        [Range(0, 100), Tooltip("This indicates how deterministicly bot behavess")]
        public int DecisionRandomness;

        /// <summary>
        /// Indicates bots time to process things [seconds]
        /// </summary>
        [Range(0.1f, 5f), Tooltip("Indicates bots time to process things [seconds]")]
        public float ProcessingTime;

        /// <summary>
        /// Computes how long to wait before firing another weapon
        /// </summary>
        [Range(0.1f, 2.0f), Tooltip("How long to wait before firing another weapon [seconds]")]
        public float GlobalWeaponCooldown;

        /// <summary>
        /// Processing time variance [seconds]
        /// </summary>
        [Range(0f, 0.2f), Tooltip("Processing time variance [seconds]")]
        public float ProcessingTimeVariance;

        /// <summary>
        /// This decides how seriously bot takes this threat type [percentage]
        /// </summary>
        [Range(1, 100), Tooltip("This decides how seriously bot takes this threat type [percentage]")]
        public int CatapultThreatLevel;

        /// <summary>
        /// This decides how seriously bot takes this threat type [percentage]
        /// </summary>
        [Range(1, 100), Tooltip("This decides how seriously bot takes this threat type [percentage]")]
        public int BallistaThreatLevel;

        /// <summary>
        /// This decides how seriously bot takes this threat type [percentage]
        /// </summary>
        [Range(1, 100), Tooltip("This decides how seriously bot takes this threat type [percentage]")]
        public int TrebuchetThreatLevel;

        /// <summary>
        /// This decides how seriously bot takes this threat type [percentage]
        /// </summary>
        [Range(1, 100), Tooltip("This decides how seriously bot takes this threat type [percentage]")]
        public int CannonThreatLevel;

        /// <summary>
        /// This decides how seriously bot takes this threat type [percentage]
        /// </summary>
        [Range(1, 100), Tooltip("This decides how seriously bot takes this threat type [percentage]"), HideInInspector]
        public int FootmanThreatLevel;





        /// <summary>
        /// This decides how seriously bot takes this threat type [percentage]
        /// </summary>
        [Range(1, 100), Tooltip("This decides how seriously bot takes this threat type [percentage]")]
        public int CatapultProjectileThreatLevel;

        /// <summary>
        /// This decides how seriously bot takes this threat type [percentage]
        /// </summary>
        [Range(1, 100), Tooltip("This decides how seriously bot takes this threat type [percentage]")]
        public int BallistaProjectileThreatLevel;

        /// <summary>
        /// This decides how seriously bot takes this threat type [percentage]
        /// </summary>
        [Range(1, 100), Tooltip("This decides how seriously bot takes this threat type [percentage]")]
        public int TrebuchetProjectileThreatLevel;

        /// <summary>
        /// This decides how seriously bot takes this threat type [percentage]
        /// </summary>
        [Range(1, 100), Tooltip("This decides how seriously bot takes this threat type [percentage]")]
        public int CannonProjectileThreatLevel;






        /// <summary>
        /// This decides how seriously bot takes this threat type [percentage]
        /// </summary>
        [Range(1, 100), Tooltip("This decides how seriously bot takes this threat type [percentage]")]
        public int CatapultGarrisonThreatLevel;

        /// <summary>
        /// This decides how seriously bot takes this threat type [percentage]
        /// </summary>
        [Range(1, 100), Tooltip("This decides how seriously bot takes this threat type [percentage]")]
        public int BallistaGarrisonThreatLevel;

        /// <summary>
        /// This decides how seriously bot takes this threat type [percentage]
        /// </summary>
        [Range(1, 100), Tooltip("This decides how seriously bot takes this threat type [percentage]")]
        public int TrebuchetGarrisonThreatLevel;

        /// <summary>
        /// This decides how seriously bot takes this threat type [percentage]
        /// </summary>
        [Range(1, 100), Tooltip("This decides how seriously bot takes this threat type [percentage]")]
        public int CannonGarrisonThreatLevel;

        /// <summary>
        /// This decides how seriously bot takes this threat type [percentage]
        /// </summary>
        [Range(1, 100), Tooltip("This decides how seriously bot takes this threat type [percentage]"), HideInInspector]
        public int CastleRoomThreatLevel;

        /// <summary>
        /// This decides bots accuracy with siegeweapons & likeness to prefer siege weapons as attack and defence method [percentage]
        /// </summary>
        [Range(1, 100), Tooltip("This decides bots accuracy with siegeweapons & likeness to prefer siege weapons as attack and defence method [percentage]")]
        public int SiegeCrewCompetence;

        /// <summary>
        /// Decides if bot can include wind in trajectory calculations
        /// </summary>
        [Tooltip("Decides if bot can include wind in trajectory calculations")]
        public bool CalculateWind;

        /// <summary>
        /// Decides if bot can try block incoming projectiles with its own weapons
        /// </summary>
        [Tooltip("Decides if bot can try block incoming projectiles with its own weapons")]
        public bool BlockingShots;

        /// <summary>
        /// This decides how bot counts Ballista as anti-infantryDefence
        /// </summary>
        [Range(1, 100), Tooltip("This decides how bot counts Ballista as anti-infantryDefence"), HideInInspector]
        public int BallistaAsAntiInfantry;

        /// <summary>
        /// This decides how much score bot adds to use infantry as attack method per killed enemy infantry
        /// </summary>
        [Range(1, 100), Tooltip("This decides how much score bot adds to use infantry as attack method per killed enemy infantry"), HideInInspector]
        public int ScoreAddPerKilledEnemyTroopUnit;

        /// <summary>
        /// This decides how like bot is to use arcane shiel as projectile deflection method
        /// </summary>
        [Range(1, 100), Tooltip("This decides how like bot is to use arcane shiel as projectile deflection method"), HideInInspector]
        public int ArcaneShieldUsage;
    }
}
