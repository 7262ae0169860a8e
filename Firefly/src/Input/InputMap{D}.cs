namespace Firefly.Input
{
	/// <summary>
	/// Base for bindings of one input device type; the concrete map sets Binding.
	/// </summary>
	public abstract class InputMap<D> : IInputMap
	{
		protected D Device { get; set; }
		
		public InputMap (D device, MapType mapType)
		{
			Device = device;
			this.MapType = mapType;
		}
		
		public MapType MapType { get; protected set; }
			
		public string Binding { get; protected set; }

		/// <summary>
		/// The binding under the name that IInputMap gives it.
		/// </summary>
		public string Action { get { return Binding; } set { Binding = value; } }
	}
}
