/*
 * Event message of type DAMAGE_BLOCK whose projectile is assigned after construction through
 * DamageByProjectile and stays null until then.
 */
using System;
using NEventSystem;
using NProjectile;

namespace NPlayScreen
{
    [Serializable]
    public class DamageMessage : EventMessage
    {
        private Projectile damageByProjectile;

        public DamageMessage() : base(EEventType.DAMAGE_BLOCK, false)
        {
        }

        public Projectile DamageByProjectile
        {
            get { return damageByProjectile; }
            set { damageByProjectile = value; }
        }
    }
}
