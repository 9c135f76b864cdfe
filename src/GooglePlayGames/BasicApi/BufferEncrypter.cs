using System;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Buffer encrypter.  Used when saving game data if the service is
    /// configured to perform its own encryption.
    /// </summary>
    public delegate byte[] BufferEncrypter(bool encrypt, byte[] data);
}
