using UnityEngine;

namespace NBlockHealth
{
/// <summary>
/// An effect that when applied to block health nulls out magical damage.
/// </summary>
internal class NegateMagicalDamage : HealthEffect
{

    /// <summary>
    /// Initializes a new instance of the <see cref="NBlockHealth.NegateMagicalDamage"/> class.
    /// </summary>
    public NegateMagicalDamage()
    {
    }

    #region implemented abstract members of HealthEffect

    /// <summary>
    /// Gets the magical damage.
    /// </summary>
    /// <returns>The magical damage.</returns>
    /// <param name="originalMagicalDamage">Original magical damage.</param>
    public override float GetMagicalDamage(float originalMagicalDamage)
    {
        // Ignores the incoming amount, so any magical damage becomes zero while this effect is
        // applied.
        return 0;
    }

    #endregion

    public override string ToString()
    {
        // The display name differs from the class name.
        return "Null Magic";
    }
}
}
