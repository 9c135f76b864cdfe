namespace NBlockHealth {

// base class for block effects that modify how much damage is recieved to a block / section of a block
public class HealthEffect {
    /// <summary>
    /// Ids come from a static counter shared by every effect, so RemoveHealthEffect can remove one
    /// effect by id across all sections.
    /// </summary>
    public static int nextId = 0;

    private int id;
    public int Id {
        get { return id; }
    }

    public HealthEffect() {
        id = nextId++;
    }

    /// <summary>
    /// The base class passes damage through unchanged. Subclasses change one or both kinds.
    /// </summary>
    public virtual float GetPhysicalDamage(float originalPhysicalDamage) {
        return originalPhysicalDamage;
    }
    public virtual float GetMagicalDamage(float originalMagicalDamage) {
        return originalMagicalDamage;
    }
    public float GetTotalDamage(float originalPhysicalDamage, float originalMagicalDamage) {
        return GetPhysicalDamage(originalPhysicalDamage) + GetMagicalDamage(originalMagicalDamage);
    }
}
}
