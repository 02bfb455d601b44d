/*
 * Registered component that stores a martial arts form and a stamina damage flag, both settable
 * from data fields.
 */
using Content.Velrivo.Common.MartialArts;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Common.MartialArts;
[RegisterComponent]
public sealed partial class MartialArtBlockedComponent : Component
{
    [DataField]
    public MartialArtsForms Form;
    [DataField]
    public bool StaminaDmgBlock;
}
