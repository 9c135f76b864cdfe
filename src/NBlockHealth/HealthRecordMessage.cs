using System;
using NEventSystem;

namespace NBlockHealth
{

/// <summary>
/// Health record message.
/// </summary>
[Serializable]
public class HealthRecordMessage : EventMessage
{
    /// <summary>
    /// Carries the whole player record, not a diff, so a listener can rebuild from it.
    /// </summary>
    readonly PlayerHealthRecord healthRecord;

    /// <summary>
    /// Fired with the HEALTH_RECORD event type; the false flag is passed to the EventMessage base.
    /// </summary>
    public HealthRecordMessage(PlayerHealthRecord healthRecord) : base(EEventType.HEALTH_RECORD, false)
    {
        this.healthRecord = healthRecord;
    }

    /// <summary>
    /// Gets the health record.
    /// </summary>
    /// <value>The health record.</value>
    public PlayerHealthRecord HealthRecord
    {
        get { return healthRecord; }
    }
}
}
