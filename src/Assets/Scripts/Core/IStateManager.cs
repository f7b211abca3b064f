namespace SiegeCastles
{
    /// <summary>
    /// A scene's state machine driven by StateManager's current state: BeginState on entering the scene's
    /// state, RunState while in it, ExitState when the next state asks to leave it.
    /// </summary>
    public interface IStateManager
    {
        void BeginState();
        void RunState();
        void ExitState();
    }
}
