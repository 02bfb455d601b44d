using Content.Shared.Roles.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.Blob.Roles;

[RegisterComponent]
public sealed partial class BlobRoleComponent : BaseMindRoleComponent;
