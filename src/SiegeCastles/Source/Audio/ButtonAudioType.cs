/*
 * Button and fanfare sound IDs. Default aliases ButtonPressClickPool, whose value is 0.
 */
namespace SiegeCastles
{
    public enum ButtonAudioType
    {
        ButtonPressClickPool = 0,
        ButtonPressErrorPool = 100,
        BattleFanfarePool = 200,

        MergeSystemActivated = 501,

        Default = ButtonPressClickPool,
    }
}
