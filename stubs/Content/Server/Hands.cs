// Stand-in for the base game's server hands: Content.Server.Hands.Systems.
using Content.Shared.Hands.EntitySystems;

namespace Content.Server.Hands.Systems;

public sealed class HandsSystem : SharedHandsSystem;
