namespace Firefly.Input
{
    using System;
    using System.Collections.Generic;
    using Firefly.Components;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Manage input devices, triggers and actions.
    /// </summary>
    public class InputManager : IFireflyComponent
    {
        #region Fields

        /// <summary>
        /// Each processor has one InputBinding, keyed by the processor's own equality. Later maps
        /// for the same processor are added to its existing binding.
        /// </summary>
        private Dictionary<IInputProcessor, InputBinding> _inputProcessors;

        Game _game;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the keyboard device.
        /// </summary>
        /// <value>The keyboard device.</value>
        public KeyboardDevice Keyboard { get; set; }

        /// <summary>
        /// Gets or sets the mouse device.
        /// </summary>
        /// <value>The mouse device.</value>
        public MouseDevice Mouse { get; set; }

        /// <summary>
        /// Gets or sets the game pad device.
        /// </summary>
        /// <value>The game pad one.</value>
        public GamePadDevice GamePadOne { get; set; }

        /// <summary>
        /// Gets or sets the game pad two device.
        /// </summary>
        /// <value>The game pad two.</value>
        public GamePadDevice GamePadTwo { get; set; }

        /// <summary>
        /// Gets or sets the game pad three device.
        /// </summary>
        /// <value>The game pad three.</value>
        public GamePadDevice GamePadThree { get; set; }

        /// <summary>
        /// Gets or sets the game pad four device
        /// </summary>
        /// <value>The game pad four.</value>
        public GamePadDevice GamePadFour { get; set; }

        /// <summary>
        /// If true, the mouse cursor will not be visible and will 
        /// lock movement in the center of the gameWindow.
        /// </summary>
        public bool IsMouseLocked
        {
            get { return Mouse.IsLocked; }
            set { Mouse.IsLocked = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InputManager"/> class.
        /// </summary>
        /// <param name="game">The game.</param>
        public InputManager(Game game)
        {
            // Game is assigned first because every device below is built from it. A null game
            // throws here before any device exists.
            Game = game;
            // This is set before any handler can subscribe, so no EnabledChanged event is raised.
            Enabled = true;
            _inputProcessors = new Dictionary<IInputProcessor, InputBinding>();
            Keyboard = new KeyboardDevice(Game);
            Mouse = new MouseDevice(Game);
            // All four pads are created up front, and Update polls each of them every frame.
            GamePadOne = new GamePadDevice(Game, PlayerIndex.One);
            GamePadTwo = new GamePadDevice(Game, PlayerIndex.Two);
            GamePadThree = new GamePadDevice(Game, PlayerIndex.Three);
            GamePadFour = new GamePadDevice(Game, PlayerIndex.Four);
        }

        #endregion

        #region Public Members

        #region Key Mapping

        /// <summary>
        /// Assigns a keyboard input map.
        /// </summary>
        /// <param name="processor">The Input Processor object which needs to map to the given input map.</param>
        /// <param name="key">The Key assigned for the given input map configuration.</param>
        /// <param name="binding">The string representation (configuration) of the given input map.</param>
        public void MapKey(IInputProcessor processor, Keys key, string binding)
        {
            // The device properties have public setters and may hold null. In that case a new
            // keyboard is created and stored before the map is made.
            if (Keyboard == null)
                Keyboard = new KeyboardDevice(Game);

            RegisterMap(processor, Keyboard.MapKey(key, binding));
        }

        #endregion

        #region Mouse Mapping

        /// <summary>
        /// Assigns a mouse axis input map.
        /// </summary>
        /// <param name="processor">The Input Processor object which needs to map to the given input map.</param>
        /// <param name="binding">The string representation (configuration) of the given input map.</param>
        public void MapMouseAxis(IInputProcessor processor, string binding)
        {
            // As with the keyboard, a null Mouse is replaced and stored before the axis is mapped.
            if (Mouse == null)
                Mouse = new MouseDevice(Game);

            RegisterMap(processor, Mouse.MapAxis(binding));
        }

        /// <summary>
        /// Assigns a mouse button input map.
        /// </summary>
        /// <param name="processor">The Input Processor object which needs to map to the given input map.</param>
        /// <param name="button">The <see cref="MouseButton" /> used to trigger the given input map.</param>
        /// <param name="binding">The string representation (configuration) of the given input map.</param>
        public void MapMouseButton(IInputProcessor processor, MouseButton button, string binding)
        {
            // A null Mouse is replaced and stored before the button is mapped.
            if (Mouse == null)
                Mouse = new MouseDevice(Game);

            RegisterMap(processor, Mouse.MapButton(button, binding));
        }

        /// <summary>
        /// Assigns a mouse scroll wheel input map.
        /// </summary>
        /// <param name="processor">The Input Processor object which needs to map to the given input map.</param>
        /// <param name="binding">The string representation (configuration) of the given input map.</param>
        public void MapMouseScrollWheel(IInputProcessor processor, string binding)
        {
            // A null Mouse is replaced and stored before the scroll wheel is mapped.
            if (Mouse == null)
                Mouse = new MouseDevice(Game);

            RegisterMap(processor, Mouse.MapScrollWheel(binding));
        }

        #endregion

        #region GamePad Mapping

        /// <summary>
        /// Assigns a gamepad thumb stick input map.
        /// </summary>
        /// <param name="processor">The Input Processor object which needs to map to the given input map.</param>
        /// <param name="playerIndex">The player index of the game pad.</param>
        /// <param name="thumbStick">The <see cref="GamePadThumbStick" /> used to trigger the given input map.</param>
        /// <param name="binding">The string representation (configuration) of the given input map.</param>
        public void MapGamePadThumbStick(IInputProcessor processor, PlayerIndex playerIndex, GamePadThumbStick thumbStick, string binding)
        {
            // Values outside the four PlayerIndex members resolve to null. A device is then built
            // from playerIndex before the map is made.
            var device = ResolveGamePadDevice(playerIndex);

            if (device == null)
                device = new GamePadDevice(Game, playerIndex);
            
            RegisterMap(processor, device.MapThumbStick(thumbStick, binding));
        }

        /// <summary>
        /// Assigns a gamepad button input map.
        /// </summary>
        /// <param name="processor">The Input Processor object which needs to map to the given input map.</param>
        /// <param name="playerIndex">The player index of the game pad.</param>
        /// <param name="button">The <see cref="GamePadButton" /> used to trigger the given input map.</param>
        /// <param name="binding">The string representation (configuration) of the given input map.</param>
        public void MapGamePadButton(IInputProcessor processor, PlayerIndex playerIndex, GamePadButton button, string binding)
        {
            var device = ResolveGamePadDevice(playerIndex);

            if (device == null)
                device = new GamePadDevice(Game, playerIndex);
            
            RegisterMap(processor, device.MapButton(button, binding));
        }

        /// <summary>
        /// Assigns a gamepad d-pad input map.
        /// </summary>
        /// <param name="processor">The Input Processor object which needs to map to the given input map.</param>
        /// <param name="playerIndex">The player index of the game pad.</param>
        /// <param name="button">The <see cref="GamePadDPadButton" /> used to trigger the given input map.</param>
        /// <param name="binding">The string representation (configuration) of the given input map.</param>
        public void MapGamePadDPad(IInputProcessor processor, PlayerIndex playerIndex, GamePadDPadButton button, string binding)
        {
            var device = ResolveGamePadDevice(playerIndex);

            if (device == null)
                device = new GamePadDevice(Game, playerIndex);
            
            RegisterMap(processor, device.MapDPad(button, binding));
        }

        /// <summary>
        /// Assigns a gamepad trigger input map.
        /// </summary>
        /// <param name="processor">The Input Processor object which needs to map to the given input map.</param>
        /// <param name="playerIndex">The player index of the game pad.</param>
        /// <param name="trigger">The <see cref="GamePadTrigger" /> used to trigger the given input map.</param>
        /// <param name="binding">The string representation (configuration) of the given input map.</param>
        public void MapGamePadTrigger(IInputProcessor processor, PlayerIndex playerIndex, GamePadTrigger trigger, string binding)
        {
            var device = ResolveGamePadDevice(playerIndex);

            if (device == null)
                device = new GamePadDevice(Game, playerIndex);
            
            RegisterMap(processor, device.MapTrigger(trigger, binding));
        }

        #endregion

        #endregion

        #region Private Members

        /// <summary>
        /// Resolves the game pad device.
        /// </summary>
        /// <param name="playerIndex">The player index.</param>
        /// <returns></returns>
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

                // Reached only for values cast from outside the four enum members.
                default:
                    return null;
            }
        }

        private void RegisterMap(IInputProcessor processor, IInputMap map)
        {
            // A processor seen before keeps its single binding and gains this map. A new processor
            // gets a binding with this map as its first.
            if (_inputProcessors.ContainsKey(processor))
                _inputProcessors[processor].RegisterInputMap(map);
            else
            {
                var inputBinding = new InputBinding(processor);

                inputBinding.RegisterInputMap(map);

                _inputProcessors.Add(processor, inputBinding);
            }
        }

        #endregion

        #region IFireflyComponent Members

        /// <summary>
        /// Gets or sets the main game object reference.
        /// </summary>
        public Game Game
        {
            get { return _game; }
            set
            {
                if(value == null)
                    throw new ArgumentNullException(
                        "value", 
                        "The reference to the main Game object cannot be null.");

                // The null check runs before assignment, so a failed set leaves the previous game
                // in place.
                _game = value;
            }
        }

        /// <summary>
        /// The initialize method is intended to be overridden in sub classes. The develope can put any 
        /// start up in this method.
        /// </summary>
        public void Initialize() {}

        /// <summary>
        /// The update order changed event is raised after the value of the update order
        /// property is changed on this updatable component.
        /// </summary>
        public event FireflyEvent<IFireflyUpdateable, UpdateOrderChangedEventArgs> UpdateOrderChanged;

        /// <summary>
        /// The update complete event is raised after the completion of the update method
        /// on this updatable component.
        /// </summary>
        public event FireflyEventWithTime<IFireflyUpdateable> UpdateComplete;

        /// <summary>
        /// The enabled changed event is raised after the value of the enabled property
        /// is changed on this updatable component.
        /// </summary>
        public event FireflyEvent<IFireflyUpdateable, EnabledChangedEventArgs> EnabledChanged;

        private bool _enabled;

        /// <summary>
        /// Gets or sets the enabled status for this updatable component.
        /// </summary>
        public virtual bool Enabled
        {
            get { return _enabled; }
            set 
            {
                _enabled = value;

                // notify observers that the enabled status has changed
                if (EnabledChanged != null)
                    EnabledChanged(this, new EnabledChangedEventArgs(_enabled));
            }
        }

        private int _updateOrder;

        /// <summary>
        /// Gets or sets the update order for this updatable component.
        /// </summary>
        public virtual int UpdateOrder
        {
            get { return _updateOrder; }
            set
            {
                _updateOrder = value;

                //notify observers that the update order has changed
                if (UpdateOrderChanged != null)
                    UpdateOrderChanged(this, new UpdateOrderChangedEventArgs(_updateOrder));
            }
        }

        /// <summary>
        /// The update method is called after the variables are updated 
        /// (ie TargetElapsedTime, TotalGameTime, etc) but before the draw method is called.
        /// </summary>
        /// <param name="gameTime">The current game time.</param>
        public void Update(GameTime gameTime)
        {
            // While disabled, devices are not polled, bindings are not updated, and UpdateComplete
            // is not raised.
            if (Enabled)
            {
                // All devices update before any binding, so each binding is evaluated after every
                // device has been updated for this frame.
                Keyboard.Update(gameTime);
                Mouse.Update(gameTime);
                GamePadOne.Update(gameTime);
                GamePadTwo.Update(gameTime);
                GamePadThree.Update(gameTime);
                GamePadFour.Update(gameTime);

                foreach (var inputBinding in _inputProcessors.Values)
                {
                    inputBinding.Update(gameTime);
                }

                if (UpdateComplete != null)
                    UpdateComplete(this, gameTime);
            }
        }

        /// <summary>
        /// Determines whether this instance is disposed.
        /// </summary>
        /// <returns>A <see cref="System.Boolean"/> indiciating disposal status.</returns>
        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// Disposes this <see cref="InputManager"/> instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // SuppressFinalize keeps the finalizer from running Dispose(false) after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="InputManager"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        private void Dispose(bool disposing)
        {
            // Bindings and devices are disposed only on the explicit path, never from the
            // finalizer. The bindings go first, then the devices.
            if (disposing)
            {
                // dispose all input processor input maps - more or less a cleanup step
                foreach (var input in _inputProcessors.Values)
                {
                    input.Dispose();
                }

                Keyboard.Dispose();
                Mouse.Dispose();
                GamePadOne.Dispose();
                GamePadTwo.Dispose();
                GamePadThree.Dispose();
                GamePadFour.Dispose();
            }

            // Set on both the explicit and the finalizer path.
            IsDisposed = true;
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="InputManager"/> is reclaimed by garbage collection.
        /// </summary>
        ~InputManager()
        {
            Dispose(false);
        }

        #endregion
    }
}
