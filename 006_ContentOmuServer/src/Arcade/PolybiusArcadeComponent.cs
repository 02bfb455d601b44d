/*
 * Holds per-arcade settings: a status effect prototype and how long it lasts, two localized popup
 * keys, and a spiral length whose end time is kept in SpiralEndTime; the members are
 * access-restricted to PolybiusSystem.
 */
using Content.Shared.StatusEffect;
using Robust.Shared.Prototypes;
using Robust.Shared.Audio;
using Robust.Shared.Prototypes;
using Robust.Shared.GameObjects;
using Robust.Shared.Analyzers;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.Localization;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Prototypes;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using System;
using System.Numerics;

namespace Content.Omu.Server.Arcade;

[RegisterComponent, Access(typeof(PolybiusSystem)), AutoGenerateComponentPause]
public sealed partial class PolybiusArcadeComponent : Component
{
	[DataField]
	public EntProtoId StatusEffect = "StatusEffectPolybius";

	[DataField]
	public TimeSpan Duration = TimeSpan.FromMinutes(20);

	[DataField]
	public LocId PlayPopup = "polybius-arcade-play-popup";

	[DataField]
	public LocId RespawnPopup = "polybius-arcade-respawn-popup";

	[DataField]
	public TimeSpan SpiralDuration = TimeSpan.FromSeconds(4);

	/// <summary>
	/// Null means no spiral is pending; TimeOffsetSerializer saves it relative to the current game
	/// time, and AutoPausedField shifts it forward while the entity is paused.
	/// </summary>
	[DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField]
	public TimeSpan? SpiralEndTime;
}
