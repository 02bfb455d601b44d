using Content.Shared.Actions;

namespace Content.Velrivo.Shared.Blob.Components;

/// <summary>
/// An event that causes the blob core to become a large blob tile
/// when using this action
/// </summary>
public sealed partial class BlobSplitCoreActionEvent : WorldTargetActionEvent;
