using Content.Shared.DoAfter;
using Content.Shared.Destructible;
using Content.Shared.EntityEffects;
using Content.Shared.Humanoid;
using Content.Shared.IdentityManagement;
using Robust.Shared.Audio.Systems;
using Robust.Shared.Enums;
using Robust.Shared.GameStates;
using Robust.Shared.Network;
using Robust.Shared.Serialization;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.TapeRecorder;

[NetSerializable, Serializable]
public sealed partial class TapeCassetteRepairDoAfterEvent : SimpleDoAfterEvent
{
}
