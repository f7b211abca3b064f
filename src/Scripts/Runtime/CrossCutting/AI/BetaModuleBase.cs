/*
 * Base for agent modules; subclasses must assign _agent before DebugDraw is read.
 */
namespace SiegeCastles
{
    public abstract class BetaModuleBase
    {
        protected AIPlayerAgentBeta _agent;

        public bool DebugDraw => _agent.DebugDraw;
    }
}
