/*
 * Identifies the five mouse buttons: left, middle, right and two extra.
 */
using Microsoft.Xna.Framework.Input;

namespace Firefly.Input
{
	public enum MouseButton
	{
		LeftButton,
		MiddleButton,
		RightButton,
		XButton1,
		XButton2,
	}
}
