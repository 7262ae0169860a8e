using System;

namespace Firefly.Input
{
    /// <summary>
    /// This is the concept of a input map, think input mapping. This is the fundamental axiom of all
    /// input mapping, for example mouse movement as a single dimension can use this (servers as a base class)
    /// </summary>
    public interface IInputMap : IDisposable
    {
        IMappingState State { get; set; }
        string Binding { get; set; }
        /// <summary>
        /// Must agree with MappingType, as the constructors above set both together.
        /// </summary>
        HIDType DeviceType { get; }
        MapType MappingType { get; }
    }
}
