/*
 * Base class for AI-driven player agents: it holds an Active switch, the enemy castle and a
 * behaviour profile, and assigning a castle also marks that castle as auto-controlled.
 */
using UnityEngine;

namespace SiegeCastles
{
	public abstract class AIPlayerAgentBase : PlayerAgentBase
	{
		public bool Active;

		[HideInInspector]
		public Castle EnemyCastle;

		[HideInInspector]
		public AiAgentProfile AgentProfile;

		public abstract void Initialize();

		public virtual void AssignProfile(AiAgentProfile profile)
		{
			AgentProfile = profile;
		}

		public override void AssignCastle(Castle castle, Castle enemyCastle)
		{
			Castle = castle;
			castle.AutoCastle = true;
			EnemyCastle = enemyCastle;
		}
	}
}
