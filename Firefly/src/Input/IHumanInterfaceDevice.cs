/*
 * Describes an input device that is generic over its state type, keeping its current and previous
 * state and the input maps registered on it.
 */
using System.Collections.Generic;
using Firefly.Framework;

namespace Firefly.Input
{
    public interface IHumanInterfaceDevice<S> : IUpdateable
    {
        HIDType DeviceType { get; }
        S CurrentState { get; }
        S PreviousState { get; }

        List<IInputMap> InputMaps { get; }
        void RegisterMap(IInputMap map);
    }
}
