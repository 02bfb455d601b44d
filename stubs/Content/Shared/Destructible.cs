// Stand-in for the base game's destruction: Content.Shared.Destructible.
namespace Content.Shared.Destructible;

/// <summary>Raised on an entity as damage destroys it.</summary>
public sealed class DestructionEventArgs : EntityEventArgs;
