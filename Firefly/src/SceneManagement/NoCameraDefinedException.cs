/*
 * A data-free exception type offering the usual message and inner-exception constructors.
 */
using System;

namespace Firefly.SceneManagement
{
    [Serializable]
    public class NoCameraDefinedException : Exception
    {
        public NoCameraDefinedException() { }
        public NoCameraDefinedException(string message) : base(message) { }
        public NoCameraDefinedException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Lets the runtime rebuild the exception when it is deserialized, as the Serializable
        /// attribute requires.
        /// </summary>
        protected NoCameraDefinedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
