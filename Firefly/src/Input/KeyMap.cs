/*
 * Binds a group of keyboard keys to one processor and treats the group as a chord. The chord
 * counts as down only when every key is down, and as up as soon as any key is up. The pressed,
 * released and held tests combine the device's WasKeyUp answers with the current IsMapDown or
 * IsMapUp result.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Firefly.Input
{
    public class KeyMap : InputMap<KeyboardDevice, IKeyMapProcessor>
    {
        //
        // Properties
        //

        #region Public Properties

        public List<Keys> MappedKeys { get; private set; }

        /// <summary>
        /// True as soon as any mapped key is up; an empty key list gives false.
        /// </summary>
        public bool IsMapUp
        {
            get
            {
                bool result = false;
                foreach (Keys key in this.MappedKeys)
                {
                    if (Device.IsKeyUp(key))
                    {
                        result = true;
                        continue;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// True only when no mapped key is up; an empty key list gives true.
        /// </summary>
        public bool IsMapDown
        {
            get
            {
                bool result = true;
                foreach (Keys key in this.MappedKeys)
                {
                    if (Device.IsKeyUp(key))
                    {
                        result = false;
                        continue;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Needs at least one key reported by WasKeyUp and the whole chord down now. For Ctrl+S,
        /// with only S reported by WasKeyUp and both keys now down, the result is true. An empty
        /// list gives false.
        /// </summary>
        public bool WasMapPressed
        {
            get
            {
                bool result = false;
                foreach (Keys key in this.MappedKeys)
                {
                    if (Device.WasKeyUp(key))
                    {
                        result = true;
                        continue;
                    }
                }
                if (!result || !this.IsMapDown)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Needs no key reported by WasKeyUp and at least one key up now; an empty list gives false
        /// because IsMapUp is false for it.
        /// </summary>
        public bool WasMapReleased
        {
            get
            {
                bool result = true;
                foreach (Keys key in this.MappedKeys)
                {
                    if (Device.WasKeyUp(key))
                    {
                        result = false;
                        continue;
                    }
                }
                if (!result || !this.IsMapUp)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Needs no key reported by WasKeyUp and every key down now; an empty list gives true.
        /// </summary>
        public bool WasMapHeld
        {
            get
            {
                bool result = true;
                foreach (Keys key in this.MappedKeys)
                {
                    if (Device.WasKeyUp(key))
                    {
                        result= false;
                        continue;
                    }
                }
                if (!result || !this.IsMapDown)
                {
                    return false;
                }

                return true;
            }
        }

        #endregion
        
        #region Constructors

        public KeyMap(KeyboardDevice device, Keys[] mappedKeys, IKeyMapProcessor processor)
            : this(device, mappedKeys, processor, string.Empty) { }

        public KeyMap(KeyboardDevice device, Keys[] mappedKeys, IKeyMapProcessor processor, string action)
            : base(device, MapType.KeyMap, processor, action)
        {
            // Copies the array into a new list, so later changes to the passed array do not alter
            // the map; a null array throws when its Length is read.
            MappedKeys = new List<Keys>();
            for (int i = 0; i < mappedKeys.Length; i++)
            {
                MappedKeys.Add(mappedKeys[i]);
            }
        }

        #endregion
    }
}
