// Stand-in for the base game's whitelists: Content.Shared.Whitelist. A whitelist names components by their registered names.
namespace Content.Shared.Whitelist;

[DataDefinition, Serializable]
public sealed partial class EntityWhitelist
{
    [DataField] public string[]? Components;

    /// <summary>All the components are needed, not any one.</summary>
    [DataField] public bool RequireAll;
}

public sealed class EntityWhitelistSystem : EntitySystem
{
    [Dependency] private readonly IComponentFactory _factory = default!;

    public bool IsWhitelistPass(EntityWhitelist? whitelist, EntityUid uid)
    {
        if (whitelist?.Components is not { Length: > 0 } names)
            return false;
        bool Has(string name) => HasComp(uid, _factory.GetRegistration(name).Type);
        return whitelist.RequireAll ? names.All(Has) : names.Any(Has);
    }
}
