// Stand-in for the base game's identities: Content.Shared.IdentityManagement. Nobody is disguised: the identity is the entity's name.
namespace Content.Shared.IdentityManagement;

public static class Identity
{
    public static string Name(EntityUid uid, IEntityManager ent, EntityUid? viewer = null)
        => ent.GetComponent<MetaDataComponent>(uid).EntityName;

    /// <summary>The entity that stands for the uid's identity: itself, since nobody is disguised.</summary>
    public static EntityUid Entity(EntityUid uid, IEntityManager ent, EntityUid? viewer = null) => uid;
}
