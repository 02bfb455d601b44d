using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Emoting;

/// <summary>
/// Subscribe here to add sprite overrides for emote sprite replacement
/// </summary>
[Serializable, NetSerializable]
[ByRefEvent]
public sealed class SpriteOverrideEvent : EntityEventArgs;
