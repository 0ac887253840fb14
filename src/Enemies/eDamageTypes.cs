namespace Enemies
{
    /// <summary>
    /// The damage types EnemyUnit.Damage takes: health, knock-back, slow (ms) and blind (ms).
    /// </summary>
    public enum eDamageTypes
    {
        DAMAGE_NORMAL = 0,
        DAMAGE_EXPLOSION = 1,
        DAMAGE_STICKY = 2,
        DAMAGE_BLIND = 3
    }

    /// <summary>
    /// Enemy animation indices for CharacterManager.SetAnimation.
    /// </summary>
    public static class UnitAnimation
    {
        public const int Walk = 1, Attack = 2, Death = 3;
    }
}

namespace WorldAction
{
    public enum animType
    {
        Idle = 0,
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
