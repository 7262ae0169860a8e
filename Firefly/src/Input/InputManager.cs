/*
 * Owns one keyboard, one mouse and four gamepad devices, all created in the constructor, and
 * routes input maps to them. Each Map overload builds a map object that pairs a device and its
 * inputs with a processor and an action name, which is empty when omitted. RegisterMap then hands
 * the map to the device matching its MapType. ParseBinding builds scroll wheel maps from an
 * InputBindings XML element through the same path. Update polls every device in a fixed order, but
 * only while Enabled is true.
 */
using System;

using Firefly.Framework;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using System.Xml.Linq;

namespace Firefly.Input
{
    /// <summary>
    /// Provides a central binding and input processing system for all input devices.
    /// </summary>
    public class InputManager : Firefly.Framework.IUpdateable
    {
        #region properties {Framework}

        /// <summary>
        /// Indicates whether the input manager should update each frame.
        /// </summary>
        public virtual bool Enabled { get; set; }

        /// <summary>
        /// Indicates where in the update sequence queue the input manager 
        /// should execute.
        /// </summary>
        public virtual int UpdateOrder { get; set; }

        #endregion

        #region properties {Device Accessors}

        /// <summary>
        /// These devices are the ones Update polls and RegisterMap fills, so a map only takes
        /// effect through one of them.
        /// </summary>
        public KeyboardDevice Keyboard { get; private set; }
        public MouseDevice Mouse { get; private set; }
        public GamePadDevice GamePadOne { get; private set; }
        public GamePadDevice GamePadTwo { get; private set; }
        public GamePadDevice GamePadThree { get; private set; }
        public GamePadDevice GamePadFour { get; private set; }

        #endregion

        #region properties {Mouse modifiers}

        /// <summary>
        /// Passes straight through to the Mouse device, so Mouse must already exist; the
        /// constructor guarantees this.
        /// </summary>
        public bool ResetMouseAfterUpdate
        {
            get
            {
                return Mouse.ResetAfterUpdate;
            }
            set
            {
                Mouse.ResetAfterUpdate = value;
            }
        }

        #endregion

        #region constructor

        /// <summary>
        /// Constructs a new instance of the <b>InputManager</b> class.
        /// </summary>
        public InputManager()
        {
            // Enabled starts true so Update polls the devices without further setup; UpdateOrder
            // stays at its default of 0.
            Enabled = true;

            Keyboard = new KeyboardDevice();
            Mouse = new MouseDevice();
            GamePadOne = new GamePadDevice(PlayerIndex.One);
            GamePadTwo = new GamePadDevice(PlayerIndex.Two);
            GamePadThree = new GamePadDevice(PlayerIndex.Three);
            GamePadFour = new GamePadDevice(PlayerIndex.Four);
        }

        #endregion

        #region public methods {Map Registration}

        public void MapKey(Keys[] mappedKeys, IKeyMapProcessor processor)
        {
            // Each shorter overload forwards with string.Empty as the action. For example,
            // MapKey(new[] { Keys.Space }, p) becomes MapKey(..., p, "") and builds a KeyMap that
            // RegisterMap sends to Keyboard.
            MapKey(mappedKeys, processor, string.Empty);
        }

        public void MapKey(Keys[] mappedKeys, IKeyMapProcessor processor, string action)
        {
            if (Keyboard == null)
            {
                Keyboard = new KeyboardDevice();
            }

            // The KeyMap is built on the manager's own Keyboard, and RegisterMap sends KeyMap
            // types to that same device.
            RegisterMap(new KeyMap(Keyboard, mappedKeys, processor, action));
        }

        public void MapMouseAxis(IMouseAxisMapProcessor processor)
        {
            MapMouseAxis(processor, string.Empty);
        }

        public void MapMouseAxis(IMouseAxisMapProcessor processor, string action)
        {
            if (Mouse == null)
            {
                Mouse = new MouseDevice();
            }

            // Axis, button and scroll wheel maps all end up registered on the single shared Mouse
            // device.
            RegisterMap(new MouseAxisMap(Mouse, processor, action));
        }

        public void MapMouseButton(MouseButton[] mappedButtons, IMouseButtonMapProcessor processor)
        {
            MapMouseButton(mappedButtons, processor, string.Empty);
        }

        public void MapMouseButton(MouseButton[] mappedButtons, IMouseButtonMapProcessor processor, string action)
        {
            if (Mouse == null)
            {
                Mouse = new MouseDevice();
            }

            RegisterMap(new MouseButtonMap(Mouse, mappedButtons, processor, action));
        }

        public void MapMouseScrollWheel(IMouseScrollWheelMapProcessor processor)
        {
            MapMouseScrollWheel(processor, string.Empty);
        }

        public void MapMouseScrollWheel(IMouseScrollWheelMapProcessor processor, string action)
        {
            if (Mouse == null)
            {
                Mouse = new MouseDevice();
            }

            RegisterMap(new MouseScrollWheelMap(Mouse, processor, action));
        }

        public void MapGamePadThumbStick(PlayerIndex playerIndex, GamePadThumbStick thumbStick, IGamePadThumbStickMapProcessor processor)
        {
            MapGamePadThumbStick(playerIndex, thumbStick, processor, string.Empty);
        }

        public void MapGamePadThumbStick(PlayerIndex playerIndex, GamePadThumbStick thumbStick, IGamePadThumbStickMapProcessor processor, string action)
        {
            // For PlayerIndex One to Four this returns the pad created in the constructor.
            GamePadDevice device = ResolveGamePadDevice(playerIndex);
            if (device == null)
            {
                device = new GamePadDevice(playerIndex);
            }

            // RegisterMap looks the pad up again from the map's Device.PlayerIndex, and the map is
            // registered on the pad that lookup returns.
            RegisterMap(new GamePadThumbStickMap(device, thumbStick, processor, action));
        }

        public void MapGamePadButton(PlayerIndex playerIndex, GamePadButton[] mappedButtons, IGamePadButtonMapProcessor processor)
        {
            MapGamePadButton(playerIndex, mappedButtons, processor, string.Empty);
        }

        public void MapGamePadButton(PlayerIndex playerIndex, GamePadButton[] mappedButtons, IGamePadButtonMapProcessor processor, string action)
        {
            GamePadDevice device = ResolveGamePadDevice(playerIndex);
            if (device == null)
            {
                device = new GamePadDevice(playerIndex);
            }

            // The map is registered on the pad found for the map's player index, through the same
            // lookup as the other gamepad maps.
            RegisterMap(new GamePadButtonMap(device, mappedButtons, processor, action));
        }

        public void MapGamePadDPad(PlayerIndex playerIndex, GamePadDPadButton[] mappedButtons, IGamePadDPadMapProcessor processor)
        {
            MapGamePadDPad(playerIndex, mappedButtons, processor, string.Empty);
        }

        public void MapGamePadDPad(PlayerIndex playerIndex, GamePadDPadButton[] mappedButtons, IGamePadDPadMapProcessor processor, string action)
        {
            GamePadDevice device = ResolveGamePadDevice(playerIndex);
            if (device == null)
            {
                device = new GamePadDevice(playerIndex);
            }

            RegisterMap(new GamePadDPadMap(device, mappedButtons, processor, action));
        }

        public void MapGamePadTrigger(PlayerIndex playerIndex, GamePadTrigger trigger, IGamePadTriggerMapProcessor processor)
        {
            MapGamePadTrigger(playerIndex, trigger, processor, string.Empty);
        }

        public void MapGamePadTrigger(PlayerIndex playerIndex, GamePadTrigger trigger, IGamePadTriggerMapProcessor processor, string action)
        {
            GamePadDevice device = ResolveGamePadDevice(playerIndex);
            if (device == null)
            {
                device = new GamePadDevice(playerIndex);
            }

            RegisterMap(new GamePadTriggerMap(device, trigger, processor, action));
        }

        /// <summary>
        /// Use this method to create input bindings from an Xml element.
        /// </summary>
        /// <param name="element">The Xml element to parse.</param>
        /// <param name="processor">The processor associated with the element.</param>
        public void ParseBinding(XElement element, object processor)
        {
            // Check the processor is an IInputProcessor
            if (!(processor is IInputProcessor))
            {
                // If the processor is not an IInputProcessor, the whole element is ignored and
                // nothing is registered.
                return;
            }

            // Only an element named exactly InputBindings is read; a null element or any other
            // name returns without change.
            if (element == null || element.Name.ToString() != "InputBindings")
            {
                return;
            }

            // Only direct child elements named Binding are visited, in document order, and each
            // recognised one registers its own map.
            foreach (XElement binding in element.Elements("Binding"))
            {
                // If a Binding has no Type attribute, Attribute returns null and reading Value
                // throws. The loop stops there, but bindings already processed stay registered.
                string type = binding.Attribute("Type").Value;

                // Action is optional and defaults to the empty string, which matches the shorter
                // Map overloads.
                string action = string.Empty;
                if (binding.Attribute("Action") != null)
                {
                    action = binding.Attribute("Action").Value;
                }

                // Only "MouseScrollWheelMap" is recognised; bindings of any other type are
                // skipped, as is a processor that does not implement the scroll wheel interface.
                switch (type)
                {
                    case "MouseScrollWheelMap":
                        if (processor is IMouseScrollWheelMapProcessor)
                            MapMouseScrollWheel(processor as IMouseScrollWheelMapProcessor, action);
                        break;
                }
            }
        }

        #endregion

        #region private methods {Helpers}

        /// <summary>
        /// Maps the four PlayerIndex values to the four pad properties; any other value yields
        /// null.
        /// </summary>
        private GamePadDevice ResolveGamePadDevice(PlayerIndex playerIndex)
        {
            switch (playerIndex)
            {
                case PlayerIndex.One:
                    return GamePadOne;

                case PlayerIndex.Two:
                    return GamePadTwo;

                case PlayerIndex.Three:
                    return GamePadThree;

                case PlayerIndex.Four:
                    return GamePadFour;
            }

            return null;
        }

        private void RegisterMap(IInputMap map)
        {
            // The map is dispatched by its MapType, and a MapType with no case here is dropped
            // without being registered.
            switch (map.MapType)
            {
                case MapType.KeyMap:
                    Keyboard.RegisterMap(map);
                    break;

                case MapType.MouseAxisMap:
                case MapType.MouseButtonMap:
                case MapType.MouseScrollMap:
                    Mouse.RegisterMap(map);
                    break;

                case MapType.GamePadButtonMap:
                    // The as cast depends on MapType matching the concrete class. A mismatch gives
                    // null, and reading buttonMap.Device then throws.
                    GamePadButtonMap buttonMap = map as GamePadButtonMap;
                    ResolveGamePadDevice(buttonMap.Device.PlayerIndex).RegisterMap(map);
                    break;

                case MapType.GamePadDPadMap:
                    GamePadDPadMap dpadMap = map as GamePadDPadMap;
                    ResolveGamePadDevice(dpadMap.Device.PlayerIndex).RegisterMap(map);
                    break;

                case MapType.GamePadThumbStickMap:
                    GamePadThumbStickMap thumbStickMap = map as GamePadThumbStickMap;
                    ResolveGamePadDevice(thumbStickMap.Device.PlayerIndex).RegisterMap(map);
                    break;

                case MapType.GamePadTriggerMap:
                    GamePadTriggerMap triggerMap = map as GamePadTriggerMap;
                    ResolveGamePadDevice(triggerMap.Device.PlayerIndex).RegisterMap(map);
                    break;
            }
        }

        #endregion

        #region public methods {Framework}

        public void Update(GameTime gameTime)
        {
            // While Enabled is false, no device updates, so each device keeps the state from its
            // last update.
            if (Enabled)
            {
                // The order is fixed: keyboard, mouse, then pads one to four, with each device
                // updated once per call.
                Keyboard.Update(gameTime);
                Mouse.Update(gameTime);
                GamePadOne.Update(gameTime);
                GamePadTwo.Update(gameTime);
                GamePadThree.Update(gameTime);
                GamePadFour.Update(gameTime);
            }
        }

        #endregion
    }
}
