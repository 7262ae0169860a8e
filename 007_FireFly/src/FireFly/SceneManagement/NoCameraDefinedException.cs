/*
 * Exception for a missing camera, with the common exception constructor set; the protected one
 * rebuilds the exception from serialized data so the Serializable type can be deserialized.
 */
using System;

namespace Firefly.SceneManagement
{
	[Serializable]
	public class NoCameraDefinedException : Exception
	{
		#region Constructors
		public NoCameraDefinedException() { }
		public NoCameraDefinedException(string message) : base(message) { }
		public NoCameraDefinedException(string message, Exception inner) : base(message, inner) { }
		protected NoCameraDefinedException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		#endregion
	}
}
