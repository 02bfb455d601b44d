using Content.Shared.Actions;
using Robust.Shared.Audio;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Shadowling;

/// <summary>
/// Action for annihilate, thrall you're targeting will be deleted
/// </summary>
[Serializable, NetSerializable]
public sealed partial class AnnihilateEvent : EntityTargetActionEvent
{
}
