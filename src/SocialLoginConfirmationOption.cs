namespace SiegeCastles
{
    public enum SocialLoginConfirmationOption
    {
        UseLocal,
        UseExistingAccount,
        Decline,
    }
}
