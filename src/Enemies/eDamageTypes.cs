namespace Enemies
{
    /// <summary>
    /// EnemyUnit.Damage types: 0 takes health, 1 knocks back to an X (BaddieSpawner cancels it),
    /// 2 slows for a number of ms. Type 3, blinding, is passed as a bare number.
    /// </summary>
    public enum eDamageTypes
    {
        DAMAGE_NORMAL = 0,
        DAMAGE_EXPLOSION = 1,
        DAMAGE_STICKY = 2
    }

    /// <summary>
    /// Enemy animation indices for CharacterManager.SetAnimation.
    /// </summary>
    public static class UnitAnimation
    {
        public const int Walk = 1, Attack = 2;
    }
}

namespace WorldAction
{
    public enum animType
    {
        Walk = 1,
        Attack = 2,
        Death = 3
    }
}

namespace Weapons
{
    /// <summary>
    /// Projectile types; a normal projectile has no modifier.
    /// </summary>
    public enum eWeaponMods
    {
        Mod_Normal = 0
    }
}
