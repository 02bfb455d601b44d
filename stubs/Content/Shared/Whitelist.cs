// Stand-in for the base game's entity whitelists: Content.Shared.Whitelist.
namespace Content.Shared.Whitelist;

[DataDefinition]
public sealed partial class EntityWhitelist;
