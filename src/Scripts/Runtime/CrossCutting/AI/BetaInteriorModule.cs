/*
 * Groups the garrison and arcane shield AI modules behind one per-frame call, gives both the same
 * agent, and passes the time step to garrisons first, then to shields.
 */
namespace SiegeCastles
{
    public class BetaInteriorModule : BetaModuleBase
    {

        private BetaArcaneShieldModule _arcaneShieldModule;
        private BetaGarrisonModule _garrisonModule;

        public BetaInteriorModule(AIPlayerAgentBeta agent)
        {
            _agent = agent;
            _arcaneShieldModule = new BetaArcaneShieldModule(agent);
            _garrisonModule = new BetaGarrisonModule(agent);
        }

        public void HandleInteriors(float dt)
        {
            _garrisonModule.HandleGarrisons(dt);
            _arcaneShieldModule.HandleArcaneShields(dt);
        }
    }
}
