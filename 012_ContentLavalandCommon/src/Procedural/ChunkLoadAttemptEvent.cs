using Robust.Shared.GameObjects;
using Robust.Shared.Maths;

namespace Content.Lavaland.Common.Procedural;

[ByRefEvent]
public partial record struct ChunkLoadAttemptEvent(Vector2i Chunk, bool Cancelled = false);
