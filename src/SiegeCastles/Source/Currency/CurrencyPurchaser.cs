/*
 * Reasons a currency purchase can fail; Failure is 0, the default.
 */
namespace SiegeCastles
{
    public enum CurrencyPurchaseFailReason
    {
        Failure,
        UserCancelled,
    }
}
