// Stand-in for the engine's server transform system: Robust.Server.GameObjects.
using Robust.Shared.GameObjects;

namespace Robust.Server.GameObjects;

public sealed class TransformSystem : SharedTransformSystem;
