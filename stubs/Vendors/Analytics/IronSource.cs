// Stand-in for the ironSource SDK's impression data (global namespace, as in the SDK): the fields the game reads.
public class IronSourceImpressionData
{
    public string adNetwork;
    public string adUnit;
    public string instanceName;
    public double? revenue;
}
