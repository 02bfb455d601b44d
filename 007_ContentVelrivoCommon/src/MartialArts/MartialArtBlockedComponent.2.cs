/*
 * Registered component holding a martial arts form and a boolean flag, both settable from data
 * definitions.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Common.MartialArts;

[RegisterComponent]
public sealed partial class MartialArtBlockedComponent : Component
{
    [DataField]
    public MartialArtsForms Form;

    /// <summary>
    /// Defaults to false when the data omits it.
    /// </summary>
    [DataField]
    public bool StaminaDmgBlock = false;
}
