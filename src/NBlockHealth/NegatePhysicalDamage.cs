using UnityEngine;

namespace NBlockHealth
{
/// <summary>
/// An effect that says physical damage is always negated when applied to BlockHealth.
/// </summary>
internal class NegatePhysicalDamage : HealthEffect
{

    /// <summary>
    /// Initializes a new instance of the <see cref="NBlockHealth.NegatePhysicalDamage"/> class.
    /// </summary>
    public NegatePhysicalDamage()
    {
    }

    #region implemented abstract members of HealthEffect

    /// <summary>
    /// Gets the physical damage.
    /// </summary>
    /// <returns>The physical damage.</returns>
    /// <param name="originalPhysicalDamage">Original physical damage.</param>
    public override float GetPhysicalDamage(float originalPhysicalDamage)
    {
        // Ignores the incoming amount, so physical damage is always zero while this effect is
        // applied.
        return 0;
    }

    #endregion

    public override string ToString()
    {
        // The display name differs from the class name.
        return "Mystic Shield";
    }
}
}
