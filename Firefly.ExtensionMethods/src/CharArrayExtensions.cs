namespace Firefly.ExtensionMethods
{
	/// <summary>
	/// Instance method extensions for Char arrays.
	/// </summary>
	public static class CharArrayExtensions
	{
		/// <summary>
		/// One byte per char. A char above 255 makes Convert.ToByte throw OverflowException.
		/// </summary>
		public static byte[] ToByteArray(this char[] obj)
		{
			var bytes = new byte[obj.Length];
			for (var i = 0; i < obj.Length; i++)
				bytes[i] = System.Convert.ToByte(obj[i]);

			return bytes;
		}
	}
}
