namespace TNet
{
    /// <summary>
    /// Interface for chaining serialization functions together.
    /// </summary>

    public interface IDataNodeSerializable
    {
        void Serialize(DataNode node);
        /// <summary>
        /// This should read back the same node structure that Serialize produced.
        /// </summary>
        void Deserialize(DataNode node);
    }
}
