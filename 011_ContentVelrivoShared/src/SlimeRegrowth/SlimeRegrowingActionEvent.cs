using Content.Shared.Actions;
using Content.Shared.DoAfter;
using Content.Shared.Damage.ForceSay;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.SlimeRegrowth;

public sealed partial class SlimeRegrowLimbActionEvent : InstantActionEvent
{

}

[Serializable, NetSerializable]
public sealed partial class SlimeRegrowLimbDoAfterEvent : SimpleDoAfterEvent
{
    
}
