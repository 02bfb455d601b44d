/*
 * Field-less, network-serializable bound user interface message whose type alone is the signal.
 */
using Robust.Shared.Serialization;

namespace Content.Omu.Shared.Arcade;

[Serializable, NetSerializable]
public sealed class PolybiusArcadePlayMessage : BoundUserInterfaceMessage;
