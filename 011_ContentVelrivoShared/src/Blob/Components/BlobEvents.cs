using Content.Shared.Actions;

namespace Content.Velrivo.Shared.Blob.Components;

public sealed partial class BlobSwapCoreActionEvent : WorldTargetActionEvent;

public sealed partial class BlobToCoreActionEvent : InstantActionEvent;

public sealed partial class BlobSwapChemActionEvent : InstantActionEvent;
