using System.Net;

namespace TNet
{
    /// <summary>
    /// Small datagram structure consisting of a buffer (still in use) and a connection endpoint.
    /// Used for storing data in a queue when it can't be sent immediately.
    /// </summary>

    public struct Datagram
    {
        public Buffer buffer;
        /// <summary>
        /// IPEndPoint is a class, so a default Datagram leaves this null.
        /// </summary>
        public IPEndPoint ip;
    }
}
