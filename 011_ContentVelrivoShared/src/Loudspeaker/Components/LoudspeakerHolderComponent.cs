using System.Collections.Generic;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Loudspeaker.Components;

/// <summary>
/// Holds onto a bunch of loudspeakers for easy access.
/// </summary>
[RegisterComponent]
public sealed partial class LoudspeakerHolderComponent : Component
{
    /// <summary>
    /// Starts empty, and the DataField saves and loads its entries.
    /// </summary>
    [DataField]
    public List<EntityUid> Loudspeakers = [];
}
