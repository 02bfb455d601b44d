/*
 * Networked component holding prototype-configurable damage and an eject flag.
 */
using Robust.Shared.GameStates;
using Content.Shared.Damage;
using Content.Velrivo.Maths.FixedPoint;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.SlaughterDemon.Other;

[RegisterComponent]
[NetworkedComponent]
public sealed partial class DemonsKissComponent : Component
{

    /// <summary>
    /// Defaults to 25 Blunt plus 25 Slash, 50 total, unless prototype data replaces it.
    /// </summary>
    [DataField]
    public DamageSpecifier Damage = new()
    {
        DamageDict =
        {
            {"Blunt", 25f },
            {"Slash", 25f },
        }
    };

    /// <summary>
    /// Defaults to true when prototype data omits it.
    /// </summary>
    [DataField]
    public bool Eject = true;

}
