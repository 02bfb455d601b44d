using Content.Shared.Actions;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.Blob.Components;

/// <summary>
/// Event for the blob core that spawns blobbernautm from the core if it has enough points
/// </summary>
public sealed partial class BlobCreateBlobbernautActionEvent : WorldTargetActionEvent;
