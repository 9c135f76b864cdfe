namespace TNet
{
    /// <summary>
    /// Type of target for the RFC to affect.
    /// </summary>

    public enum Target
    {
        /// <summary>
        /// The RFC will be invoked on all players in the channel including the local player.
        /// </summary>

        All,

        /// <summary>
        /// The RFC will be saved on the server and invoked on all players in the channel including the local player.
        /// Players that join later will automatically execute all saved RFCs. Use this to send level setup information, etc.
        /// Example usage: grouping them together in a function named LoadLevel() will ensure that new players joining will
        /// be taken through the same methods as the old players, and in the same order, just as if they joined this channel
        /// as the first player in a clean instance.
        /// </summary>

        AllSaved,

        /// <summary>
        /// The RFC will be invoked on all players in the channel, but not the local player.
        /// </summary>

        Others,

        /// <summary>
        /// The RFC will be saved on the server and invoked on all players in the channel, but not the local player.
        /// Players that join later will automatically execute all saved RFCs. Use this to send level setup information, etc.
        /// Example usage: grouping them together in a function named LoadLevel() will ensure that new players joining will
        /// be taken through the same methods as the old players, and in the same order, just as if they joined this channel
        /// as the first player in a clean instance.
        /// </summary>

        OthersSaved,

        /// <summary>
        /// The RFC will be invoked on host (player with id of 1). If that player is not present, nothing will happen.
        /// </summary>

        Host,

        /// <summary>
        /// The RFC will be sent "out of band" and will be executed even if the target server resides in an offline channel.
        /// Use this as an administrative function only. 'id' parameter of the RFC is target channel ID, 'string' is target server's password.
        /// </summary>

        Broadcast,
    }
}
