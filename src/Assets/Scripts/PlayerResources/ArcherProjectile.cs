/*
 * Projectile whose ammo physics values all come from ArcherData, so ArcherData must be assigned
 * before any of these properties are read. Start marks it as already launched and clears its
 * elemental modifier. It shows no elemental display.
 */
namespace SiegeCastles
{
    public class ArcherProjectile : Projectile
    {
        public ArcherData ArcherData;

        public override float AmmoGravity => ArcherData.AmmoGravity;

        public override float AmmoMass => ArcherData.AmmoMass;

        public override float AmmoImpactDamageMultiplier => ArcherData.AmmoImpactDamageMultiplier;

        public override float AmmoLinearDrag => ArcherData.AmmoLinearDrag;

        public override float AmmoAngularDrag => ArcherData.AmmoAngularDrag;

        protected override void Start()
        {
            base.Start();
            Launched = true;
            ElementalModifier = ElementalModifier.Empty;
        }

        protected override void UpdateElementalDisplay()
        {
        }
    }
}
