// Stand-in for the base game's emag mark: Content.Shared.Emag.Components.
namespace Content.Shared.Emag.Components;

[RegisterComponent]
public sealed partial class EmaggedComponent : Component;
