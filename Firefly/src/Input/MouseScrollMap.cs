/*
 * Binds a name to a mouse's scroll wheel and reads every scroll value straight from the device on
 * each access.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Firefly.Input
{
	public class MouseScrollMap : InputMap<MouseDevice>
	{			
		public int CurrentScrollPosition
		{
			get { return Device.CurrentScrollPosition; }	
		}
		
		public int PreviousScrollPosition
		{
			get { return Device.PreviousScrollPosition; }	
		}
		
		public int ScrollDelta
		{
			get { return Device.ScrollDelta; }
		}
		
		public MouseScrollMap (MouseDevice device, string binding) : base (device, MapType.MouseScrollMap)
		{
			// Set here because the base constructor stores only the device and map type.
			Binding = binding;
		}
	}
}
