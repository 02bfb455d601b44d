namespace Content.Velrivo.Shared.Radio;

/// <summary>
/// The system that may change radio job icon overrides; its logic is not in the tree yet.
/// </summary>
public sealed class RadioJobIconSystem : EntitySystem;
