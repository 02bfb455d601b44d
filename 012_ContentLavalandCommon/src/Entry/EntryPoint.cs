/*
 * Shared module entry point; subclasses GameShared without adding any behavior.
 */
using Robust.Shared.ContentPack;

namespace Content.Lavaland.Common.Entry;

public sealed class EntryPoint : GameShared
{

}
