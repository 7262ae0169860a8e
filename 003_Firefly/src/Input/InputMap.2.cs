using Firefly.Content;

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
	}
}
