/*
 * Networked component giving an entity an expiry time, ExpiresAt, which the generated pause
 * handling moves forward while the entity is paused.
 */
using System;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;

namespace Content.Velrivo.Shared.Sandevistan;

[RegisterComponent]
[NetworkedComponent]
[AutoGenerateComponentPause]
public sealed partial class SandevistanGlitchComponent : Component
{
    /// <summary>
    /// TimeOffsetSerializer saves this relative to the current game time, so the remaining duration
    /// survives saving and loading.
    /// </summary>
    [AutoPausedField]
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer))] public TimeSpan ExpiresAt;
}
