/*
 * Carries several exceptions out of one failure: Task.WaitOnChildren gathers child errors, plus
 * the parent's own, into one AggregateException and stores it as the task's Error.
 */
using System;
using System.Runtime.Serialization;

namespace Firefly.Threading
{
    [Serializable]
    public class AggregateException : Exception
    {
        public Exception[] Exceptions
        {
            get;
            protected set;
        }

        public AggregateException(Exception[] exceptions)
            : base("Exception(s) were thrown by children of this Task.")
        {
            Exceptions = exceptions;
        }

        protected AggregateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
