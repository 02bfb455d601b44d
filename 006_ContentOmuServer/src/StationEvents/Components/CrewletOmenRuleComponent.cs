using Content.Omu.Server.StationEvents.Events;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Omu.Server.StationEvents.Components;

/// <summary>
/// Marks a station event as one run by <see cref="CrewletOmenRule"/>.
/// </summary>
[RegisterComponent]
[Access(typeof(CrewletOmenRule))]
public sealed partial class CrewletOmenRuleComponent : Component;
