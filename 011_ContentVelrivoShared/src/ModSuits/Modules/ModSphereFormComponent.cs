/*
 * Networked state for a sphere form: a thrust flag, a steering offset, three colours, links to
 * module and drill entities, recorded hits, and the time, strength and direction of the latest
 * impact. Each field except the pre-solve velocity is a data field synced to clients through the
 * generated component state.
 */
using System.Numerics;
using Robust.Shared.GameStates;
using Robust.Shared.Maths;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState,]
public sealed partial class ModSphereFormComponent : Component
{
    [DataField, AutoNetworkedField]
    public bool Thrusting;

    [DataField, AutoNetworkedField]
    public Vector2 SteerOffset;

    [DataField, AutoNetworkedField]
    public Color PrimaryColor;

    /// <summary>
    /// Nullable, so null means no module entity is set.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? Module;

    /// <summary>
    /// Starts as an empty list, so a fresh component never holds null here.
    /// </summary>
    [DataField, AutoNetworkedField]
    public List<EntityUid> Hits = [];

    [DataField, AutoNetworkedField]
    public EntityUid? Drill;

    [DataField, AutoNetworkedField]
    public TimeSpan LastImpact = TimeSpan.Zero;

    [DataField, AutoNetworkedField]
    public float ImpactStrength;

    [DataField, AutoNetworkedField]
    public Vector2 ImpactDirection = Vector2.Zero;

    /// <summary>
    /// Velocity of the entity before the physics solve.
    /// </summary>
    [ViewVariables]
    public Vector2 PreSolveVelocity = Vector2.Zero;

    [DataField, AutoNetworkedField]
    public Color DarkColor;

    [DataField, AutoNetworkedField]
    public Color AccentColor;
}
