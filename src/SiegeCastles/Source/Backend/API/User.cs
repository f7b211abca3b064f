/*
 * Avatar slot, avatar look and backend account-type enumerations.
 */
namespace SiegeCastles
{
    public enum Avatar
    {
        /// <summary>
        /// The explicit -1 keeps "no character" away from zero, so an unassigned Avatar field reads
        /// as Character1.
        /// </summary>
        NoCharacterSelected = -1,
        Character1 = 0,
        Character2 = 1,
        Advisor = 2,
        Bianca = 3,
        PlayerAvatar = 4
    }

    public enum AvatarType
    {
        King,
        Queen,
        Halloween1,
        Halloween2,
        ReleasePioneer,
        HoodedQueen1,
        YoungKing1,
        Viking1
    }

    public enum BackendUserType
    {
        NormalUser,
        DeveloperUser,
    }
}
