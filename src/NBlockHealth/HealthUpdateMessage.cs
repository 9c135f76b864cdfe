using NEventSystem;

namespace NBlockHealth
{
/// <summary>
/// Health update message.
/// </summary>
public class HealthUpdateMessage : EventMessage
{

    /// <summary>
    /// Set once in the constructor and only read afterwards.
    /// </summary>
    float health;

    /// <summary>
    /// Initializes a new instance of the <see cref="NBlockHealth.HealthUpdateMessage"/> class.
    /// </summary>
    /// <param name="health">Health.</param>
    public HealthUpdateMessage(float health) : base(EEventType.UPDATE_HEALTH, false)
    {
        // The value is passed through as given, with no clamping.
        this.health = health;
    }

    /// <summary>
    /// Gets the health.
    /// </summary>
    /// <value>The health.</value>
    public float Health
    {
        get { return health; }
    }
}
}
