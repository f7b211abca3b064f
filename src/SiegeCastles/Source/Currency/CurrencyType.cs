/*
 * Currency kinds plus hard-currency button and substitution types. Each starts at 0, so None,
 * ChestReward and None are the defaults.
 */
namespace SiegeCastles
{
    public enum CurrencyType
    {
        None,
        Hard,
        Soft,
        Scrap,
    }

    public enum HardCurrencyButtonType
    {
        ChestReward,
        TimeSkipBuild,
        TimeSkipTask,
    }

    public enum HardCurrencySubstitutionType
    {
        None,
        BuildTime,
        GoldAmount,
        JobTime,
        UpgradeTime,
    }
}
