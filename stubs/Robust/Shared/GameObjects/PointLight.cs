// Stand-in for the engine's point lights and occluders: Robust.Shared.GameObjects. A light is its settings; nothing is drawn.
using System.Diagnostics.CodeAnalysis;
using Robust.Shared.Maths;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Robust.Shared.GameObjects;

[RegisterComponent]
public partial class PointLightComponent : Component
{
    [DataField] public bool Enabled = true;
    [DataField] public Color Color = Color.White;
    [DataField] public float Radius = 5f;
    [DataField] public float Energy = 1f;
}

public class SharedPointLightSystem : EntitySystem
{
    public bool TryGetLight(EntityUid uid, [NotNullWhen(true)] out PointLightComponent? light) => TryComp(uid, out light);

    public PointLightComponent EnsureLight(EntityUid uid) => EnsureComp<PointLightComponent>(uid);

    public void SetEnabled(EntityUid uid, bool enabled, PointLightComponent? light = null)
    {
        if (Resolve(uid, ref light, false))
            Set(uid, light, () => light.Enabled = enabled);
    }

    public void SetColor(EntityUid uid, Color color, PointLightComponent? light = null)
    {
        if (Resolve(uid, ref light, false))
            Set(uid, light, () => light.Color = color);
    }

    public void SetRadius(EntityUid uid, float radius, PointLightComponent? light = null)
    {
        if (Resolve(uid, ref light, false))
            Set(uid, light, () => light.Radius = radius);
    }

    public void SetEnergy(EntityUid uid, float energy, PointLightComponent? light = null)
    {
        if (Resolve(uid, ref light, false))
            Set(uid, light, () => light.Energy = energy);
    }

    private void Set(EntityUid uid, PointLightComponent light, Action set)
    {
        set();
        // This dirties the light even when the value didn't change; the engine's setters return
        // early on an unchanged value.
        Dirty(uid, light);
    }
}

/// <summary>Blocks sight through the tile the entity stands on.</summary>
[RegisterComponent]
public sealed partial class OccluderComponent : Component
{
    [DataField]
    public bool Enabled = true;
}
