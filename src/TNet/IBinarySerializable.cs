using System.IO;

namespace TNet
{
    /// <summary>
    /// Interface for binary serializable classes, the most efficient way of sending custom data over the network.
    /// </summary>

    public interface IBinarySerializable
    {
        void Serialize(BinaryWriter writer);
        /// <summary>
        /// This must read fields in the same order and types that Serialize wrote them.
        /// </summary>
        void Deserialize(BinaryReader reader);
    }
}
