// Stand-in for the base game's damage amounts: Content.Shared.Damage.
using Content.Velrivo.Maths.FixedPoint;

namespace Content.Shared.Damage
{
    /// <summary>Damage by damage type.</summary>
    [DataDefinition, Serializable]
    public sealed partial class DamageSpecifier
    {
        [DataField("types")] public Dictionary<string, FixedPoint2> DamageDict = new();
    }
}

namespace Content.Shared.Damage.ForceSay
{
    internal static class NamespaceMarker;
}
