using System;
using System.Runtime.Serialization;

namespace Firefly.Threading
{
    /// <summary>
    /// Exception cause by not initializing the TaskManager runtime before making
    /// some other call from a non-main thread.
    /// </summary>
    [Serializable]
    public class RunTimeNotInitializedException : Exception
    {
        /// <summary>
        /// Creates a RunTimeNotInitialzedException with a generic error message
        /// </summary>
        public RunTimeNotInitializedException()
            : base("TaskManager has not been initialized. Please first call TaskManager.Initialize()")
        {

        }

        /// <summary>
        /// Creates a RunTimeNotInitializedException from serialized data.
        /// </summary>
        /// <param name="info">The serialized object data about the exception being thrown.</param>
        /// <param name="context">Contextual information about the source or destination.</param>
        protected RunTimeNotInitializedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
