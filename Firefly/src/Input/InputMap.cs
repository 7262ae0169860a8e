/*
 * Stores what every input binding shares: the device it reads, the processor that handles it, its
 * map type and an action name. The shorter constructor chains to the longer one with an empty
 * action. Only Action can be changed from outside after construction.
 */
using System;

namespace Firefly.Input
{
    // A generic inputmap for mapping arbitrary objects to processor objects.
    // D - Device
    // I - Interface
    public abstract class InputMap<D, I> : IInputMap
        where I : IInputProcessor
    {
        #region Properties

        public D Device { get; protected set; }
        public I Processor { get; protected set; }

        #endregion

        #region IInputMap Members

        public MapType MapType { get; protected set; }
        public String Action { get; set; }

        #endregion

        #region Constructors

        public InputMap(D device, MapType mapType, I processor)
            : this(device, mapType, processor, String.Empty) { }

        public InputMap(D device, MapType mapType, I processor, string action)
        {
            Device = device;
            MapType = mapType;
            Processor = processor;
            Action = action;
        }

        #endregion
    }
}
