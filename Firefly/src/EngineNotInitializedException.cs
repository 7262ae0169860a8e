/*
 * Signals that engine functionality was used before initialization; the four constructors follow
 * the standard exception pattern, including the serialization constructor that [Serializable]
 * relies on.
 */
using System;
using System.Runtime.Serialization;

namespace Firefly
{
    [Serializable]
    public class EngineNotInitializedException : Exception
    {
        public EngineNotInitializedException(){}
        public EngineNotInitializedException(string message) : base(message){}
        public EngineNotInitializedException(string message, Exception inner) : base(message, inner){}
        protected EngineNotInitializedException(SerializationInfo info, StreamingContext context) : base(info, context){}
    }
}
