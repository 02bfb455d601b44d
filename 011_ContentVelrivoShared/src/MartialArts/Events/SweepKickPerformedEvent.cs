using System.Diagnostics.CodeAnalysis;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.MartialArts.Events;

/// <summary>
/// Raised when a person does a sweep kick
/// </summary>
[SuppressMessage("ReSharper", "RedundantRecordClass")]
[SuppressMessage("ReSharper", "SuggestBaseTypeForParameterInConstructor")]
[DataDefinition, Serializable, NetSerializable]
public sealed partial class SweepKickPerformedEvent : BaseCapoeiraEvent;
