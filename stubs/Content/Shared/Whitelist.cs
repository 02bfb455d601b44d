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

    /// <summary>A missing whitelist neither passes nor fails.</summary>
    public bool IsWhitelistFail(EntityWhitelist? whitelist, EntityUid uid)
        => whitelist != null && !IsValid(whitelist, uid);

    public bool IsValid(EntityWhitelist whitelist, EntityUid uid)
        => IsWhitelistPass(whitelist, uid);

    /// <summary>A missing whitelist passes.</summary>
    public bool IsWhitelistPassOrNull(EntityWhitelist? whitelist, EntityUid uid)
        => whitelist == null || IsWhitelistPass(whitelist, uid);

    public bool IsWhitelistPass(EntityWhitelist? whitelist, EntityUid uid)
    {
        if (whitelist?.Components is not { Length: > 0 } names)
            return false;
        bool Has(string name) => HasComp(uid, _factory.GetRegistration(name).Type);
        return whitelist.RequireAll ? names.All(Has) : names.Any(Has);
    }
}
