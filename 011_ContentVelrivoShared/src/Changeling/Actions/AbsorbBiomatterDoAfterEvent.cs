using System;
using Content.Shared.DoAfter;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Changeling.Actions;
[Serializable, NetSerializable]
public sealed partial class AbsorbBiomatterDoAfterEvent : SimpleDoAfterEvent
{
}
