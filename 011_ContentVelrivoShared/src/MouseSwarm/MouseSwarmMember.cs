/*
 * Holds one mouse swarm member as data that can be serialized and sent over the network: a sprite
 * path and state to draw, a position offset, and an optional entity prototype.
 */
using System.Numerics;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Prototypes;
using Robust.Shared.Utility;

namespace Content.Velrivo.Shared.MouseSwarm;

[DataDefinition, NetSerializable, Serializable]
public partial record struct MouseSwarmMember
{
    [DataField] public ResPath Sprite;
    [DataField] public string State;
    [DataField] public Vector2 Offset;
    [DataField] public EntProtoId? Prototype;

    public MouseSwarmMember(ResPath sprite, string state, Vector2 offset, EntProtoId? prototype)
    {
        Sprite = sprite;
        State = state;
        Offset = offset;
        Prototype = prototype;
    }

    /// <summary>
    /// Leaves every field at its default, so State and Prototype stay null until set.
    /// </summary>
    public MouseSwarmMember()
    {
    }
}
