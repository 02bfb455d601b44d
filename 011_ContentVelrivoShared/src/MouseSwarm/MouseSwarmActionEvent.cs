using Content.Shared.Actions;
using Content.Shared.Whitelist;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.MouseSwarm;

[Serializable, NetSerializable]
public sealed partial class MouseSwarmActionEvent : EntityTargetActionEvent;
