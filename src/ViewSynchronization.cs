/// <summary>
/// Setting which is used to control network synchronization. Applies to any PhotonView.
/// </summary>
/// \ingroup publicApi
public enum ViewSynchronization
{
    /// <summary>
    /// No Updates are sent for the PhotonView.
    /// </summary>
    Off,

    /// <summary>
    /// All changes are compressed. This still gives more exact synchronization than reliable updates would.
    /// </summary>
    ReliableDeltaCompressed,

    /// <summary>
    /// UnreliableUnsequenced updates are fast and compressed. This does not ensure updates but brings more overview.
    /// </summary>
    Unreliable,

    /// <summary>
    /// Unreliable updates that are only sent when the observed data changes.
    /// </summary>
    UnreliableOnChange
}
