/*
 * Holds the settings for a swarm of mice drawn around an entity: its sprite, damage per member,
 * member cap and spread. Only the member list is synced to clients through the generated component
 * state; the other fields come from prototype data.
 */
using System.Numerics;
using Content.Velrivo.Maths.FixedPoint;
using Content.Shared.Damage;
using Robust.Shared.GameStates;
using Robust.Shared.Utility;

namespace Content.Velrivo.Shared.MouseSwarm;

/// <summary>
/// A swarm of mice follows close to the entity.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState(true)]
public sealed partial class MouseSwarmComponent : Component
{
    [DataField]
    public ResPath Sprite = new ResPath("/Textures/Mobs/Animals/mouse.rsi");

    [DataField]
    public string State = "mouse-0";

    [DataField]
    public DamageSpecifier DamagePerMember = new DamageSpecifier
    {
        DamageDict = new Dictionary<string, FixedPoint2>
        {
            { "Slash", 1}
        }
    };

    [DataField]
    public int MaxMembers = 25;

    [DataField, AutoNetworkedField]
    public List<MouseSwarmMember> Members = new List<MouseSwarmMember>();

    [DataField]
    public float MaxOffset = 0.6f; // maximum offset from the center
}
