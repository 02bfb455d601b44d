using Content.Shared.Actions;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Wraith.Events;

public sealed partial class SummonPortalEvent : InstantActionEvent;
