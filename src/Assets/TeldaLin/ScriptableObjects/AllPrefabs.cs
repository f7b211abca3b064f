namespace SiegeCastles
{
    // The value is the index into PrefabList.Prefabs.
    public enum AllPrefabs
    {
        Castle = 0,
        Cloud = 1,
        CannonProjectile = 2,
        CatapultProjectile = 3,
        BallistaProjectile = 4,
        TrebuchetProjectile = 5,
        ThroneroomGate = 6,
        ThroneroomGateCrystalT1 = 7,
        ThroneroomGateCrystalT2 = 8,
        ThroneroomGateCrystalT3 = 9,
        ThroneroomGateIronT3 = 10,
        ThroneroomGateStoneT3 = 11,
        ThroneroomGateWoodT3 = 12,
        ThroneroomGateIronT4 = 13,
        ThroneroomGateStoneT4 = 14,
        ThroneroomGateWoodT4 = 15,
    }
}
