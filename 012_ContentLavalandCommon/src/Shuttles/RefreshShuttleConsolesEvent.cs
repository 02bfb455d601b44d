using Robust.Shared.GameObjects;

namespace Content.Lavaland.Common.Shuttles;

[ByRefEvent]
public partial record struct RefreshShuttleConsolesEvent(EntityUid Grid);
