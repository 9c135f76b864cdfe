using System;

namespace ExitGames.Client.Photon
{
    /// <summary>Affects which players get sent messages in Rooms (see: OpRaiseEvent().</summary>
    public enum ReceiverGroup : byte
    {
        /// <summary>Default value (not sent). Messages get sent to "Others" (all but local client).</summary>
        Others=default(byte),

        /// <summary>Messages get sent to all clients in the same room, including the local client (sender).</summary>
        All,

        /// <summary>Messages get sent to the master client of the room only.</summary>
        MasterClient,
    }

    /// <summary>
    /// Affects how events are cached on the server to be send to clients joining later on.
    /// </summary>
    public enum EventCaching : byte
    {
        /// <summary>Do not cache. Do not affect cache of others.</summary>
        DoNotCache = (byte)0,

        /// <summary>Obsolete. Cache of this client's events. Adds to events in cache that are sent to newly joining players.</summary>
        [Obsolete]
        MergeCache = (byte)1,

        /// <summary>Obsolete. Cache of this client's events. Replaces existing events that are of the same type and belong to this player (like Update events).</summary>
        [Obsolete]
        ReplaceCache = (byte)2,

        /// <summary>Obsolete. Cache of this client's events. Removes events of this client.</summary>
        [Obsolete]
        RemoveCache = (byte)3,

        /// <summary>The default behaviour. Adds the event to the room's cache of events to send to players that join later.</summary>
        AddToRoomCache = (byte)4,

        /// <summary>Adds the event to the room's cache and sets the actorNumber of the cache to 0, to cache the event as a "global" event. Sent to players who join later. Also: Removes event from the room's cache if one is fitting to the filter.</summary>
        AddToRoomCacheGlobal = (byte)5,

        /// <summary>Removes events that are cached due to being raised from this actorNumber. Needs option event.CleanupCacheOnLeave to be false or it's ignored..</summary>
        RemoveFromRoomCache = (byte)6,

        /// <summary>Removes cached events that are from a player with actorNr equal to the sent event's actorNr. Needs option event.CleanupCacheOnLeave to be false or it's ignored.</summary>
        RemoveFromRoomCacheForActorsLeft = (byte)7,

        // INTERNAL: SLICE PURGING
        SliceIncreaseIndex = (byte)10,
        /// <summary>
        /// Slice values 10 to 13 are marked internal; 8 and 9 are unused.
        /// </summary>
        SliceSetIndex = (byte)11,
        SlicePurgeIndex = (byte)12,
        SlicePurgeUpToIndex = (byte)13,
    }

    /// <summary>
    /// Bit flags; GameAndActor combines both bits (0x03).
    /// </summary>
    [Flags]
    public enum PropertyTypeFlag : byte
    {
        None = 0x00,

        Game = 0x01,

        Actor = 0x02,

        GameAndActor = Game | Actor
    }
}
