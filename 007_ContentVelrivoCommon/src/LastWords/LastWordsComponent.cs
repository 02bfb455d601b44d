/*
 * Component holding an entity's last-words text; null means none is set.
 */
using System.Numerics;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Common.LastWords;

[RegisterComponent]
public sealed partial class LastWordsComponent : Component
{
    [DataField]
    public string? LastWords;
}
