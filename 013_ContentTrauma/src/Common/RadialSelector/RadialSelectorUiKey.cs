/*
 * Single key that names the radial selector UI, serializable across the network.
 */
using Robust.Shared.Serialization;

namespace Content.Trauma.Common.RadialSelector;

[Serializable, NetSerializable]
public enum RadialSelectorUiKey : byte
{
    Key,
}
