/*
 * Declares the contract for localizing a base string, along with a key.
 */
namespace SiegeCastles
{
    public interface ILocalization
    {
        string Localize(string baseString);
        string Key { get; }
    }
}
