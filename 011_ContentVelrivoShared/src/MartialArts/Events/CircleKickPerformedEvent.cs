using System.Diagnostics.CodeAnalysis;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.MartialArts.Events;

/// <summary>
/// Raised when a person does a circle kick
/// </summary>
[SuppressMessage("ReSharper", "RedundantRecordClass")]
[SuppressMessage("ReSharper", "SuggestBaseTypeForParameterInConstructor")]
[DataDefinition]
public sealed partial class CircleKickPerformedEvent : BaseCapoeiraEvent
{
    /// <summary>
    /// Slowdown status effect applied on knocking down.
    /// </summary>
    [DataField]
    public TimeSpan SlowDownTime = TimeSpan.FromSeconds(2);
}
