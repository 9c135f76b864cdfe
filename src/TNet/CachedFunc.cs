using System.Reflection;

namespace TNet
{
    /// <summary>
    /// Cached function information.
    /// </summary>

    public struct CachedFunc
    {
        /// <summary>
        /// RFC's given 1-byte identifier.
        /// </summary>

        public byte id;

        /// <summary>
        /// Object instance containing the function.
        /// </summary>

        public object obj;

        /// <summary>
        /// Cached reflection information.
        /// </summary>

        public MethodInfo func;

        /// <summary>
        /// Cached parameter array for quick allocation-free parameter retrieval.
        /// </summary>

        public ParameterInfo[] parameters;
    }
}
