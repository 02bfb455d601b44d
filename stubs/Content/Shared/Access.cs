// Stand-in for the base game's access and ID cards: Content.Shared.Access.Components.
namespace Content.Shared.Access.Components;

/// <summary>Holds the access an entity grants.</summary>
[RegisterComponent]
public sealed partial class AccessComponent : Component;

[RegisterComponent]
public sealed partial class IdCardComponent : Component;
