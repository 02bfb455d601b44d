using System;
using System.Collections.Generic;
using System.Numerics;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.MartialArts.Components;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class MartialArtModifiersComponent : Component
{
    /// <summary>
    /// Sent to clients through the generated component state once the component is dirtied; the
    /// per-type limits below are loaded from data but not networked.
    /// </summary>
    [AutoNetworkedField, ViewVariables(VVAccess.ReadWrite)]
    public List<MartialArtModifierData> Data = [];

    /// <summary>
    /// Networked with Data so clients share the server's schedule for the next modifier update.
    /// </summary>
    [AutoNetworkedField, ViewVariables(VVAccess.ReadWrite)]
    public TimeSpan NextUpdate = TimeSpan.Zero;

    /// <summary>
    /// first value is the minimum multiplier, second is maximum, third is addition for the minimum value of the range
    /// and fourth is the addition for the maximum value of the range.
    /// </summary>
    [DataField]
    public Dictionary<MartialArtModifierType, Vector4> MinMaxModifiersMultipliers = new()
    {
        { MartialArtModifierType.Speed, new Vector4(0.5f, 4f, -4f, 4f) },
        { MartialArtModifierType.Damage, new Vector4(0.5f, 3f, -20f, 20f) },
        { MartialArtModifierType.Armor, new Vector4(0.2f, 1.5f, 0f, 0f) },
        { MartialArtModifierType.Stamina, new Vector4(0f, 10f, 0f, 0f) },
    };
}
