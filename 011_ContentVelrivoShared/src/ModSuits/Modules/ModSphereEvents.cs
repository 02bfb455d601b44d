/*
 * Declares a network-serializable event carrying a steering offset and a thrust flag, plus an
 * action event targeted at a world position.
 */
using System.Numerics;
using Content.Shared.Actions;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[Serializable, NetSerializable]
public sealed class ModSphereSteerEvent : EntityEventArgs
{
    public Vector2 Offset;
    public bool Thrusting;
}

public sealed partial class ModSphereMissileActionEvent : WorldTargetActionEvent;
