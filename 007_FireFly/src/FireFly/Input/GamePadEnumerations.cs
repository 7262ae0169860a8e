/*
 * Names gamepad inputs by kind: face, shoulder, stick and menu buttons, the four D-pad directions,
 * and left or right thumbsticks and triggers.
 */
using Microsoft.Xna.Framework.Input;

namespace Firefly.Input
{
        public enum GamePadButton
	{
		A,
		B,
		X, 
		Y,
		LeftShoulder,
		RightShoulder,
		LeftStick,
		RightStick,
		Start,
		Back,
		BigButton,
	}
	
	public enum GamePadDPadButton
	{
		Up,
		Down,
		Left,
		Right,
	}
	
	public enum GamePadThumbStick
	{
		Left,
		Right,
	}
	
	public enum GamePadTrigger
	{
		Left,
		Right,
	}
}
