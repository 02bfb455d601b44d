/*
 * Declares a networked component whose generated state carries only two fields: an action entity
 * and a form owner. Most other fields are data-defined tuning values: rolling movement, bouncing,
 * knockdown, colours, sounds and a missile burst. The remaining three fields hold runtime burst
 * state.
 */
using System;
using Content.Velrivo.Shared.ModSuits;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Map;
using Robust.Shared.Maths;
using Robust.Shared.Prototypes;
using Robust.Shared.ViewVariables;
using System.Numerics;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModSphereTransformModuleComponent : Component
{
    /// <summary>
    /// Only these two fields carry AutoNetworkedField, so they alone enter the generated component
    /// state; both are null until assigned.
    /// </summary>
    [DataField, AutoNetworkedField] public EntityUid? MissileActionEntity;
    [DataField, AutoNetworkedField] public EntityUid? FormOwner;

    [DataField] public float Acceleration = 7.2f;
    [DataField] public float MaxSpeed = 7.8f;
    [DataField] public float RollingResistance = 1.6f;
    [DataField] public float BrakeDeceleration = 7f;
    [DataField] public float BrakeRadius = 0.6f;
    [DataField] public float FullThrustDistance = 3f;
    [DataField] public float MinThrust = 0.3f;
    [DataField] public float Restitution = 0.45f;
    [DataField] public float BounceThreshold = 1f;
    [DataField] public float ImpactSoundThreshold = 2.5f;
    [DataField] public float Radius = 0.35f;

    [DataField] public float KnockdownSpeed = 4f;
    [DataField] public TimeSpan KnockdownTime = TimeSpan.FromSeconds(2);
    [DataField] public float KnockdownSpeedMultiplier = 0.8f;
    [DataField] public float KnockdownStaminaDamage = 35f;
    [DataField] public float ExplosionCoefficient = 0.8f;

    [DataField] public Color PrimaryColor = Color.FromHex("#302f33");
    [DataField] public Color DarkColor = Color.FromHex("#181719");
    [DataField] public Color AccentColor = Color.FromHex("#a4fef4");

    /// <summary>
    /// Each sound here is a data field, so a prototype can override it.
    /// </summary>
    [DataField] public SoundSpecifier ActivateSound = new SoundPathSpecifier("/Audio/_Velrivo/Items/Modsuit/ballin.ogg");
    [DataField] public SoundSpecifier DeactivateSound = new SoundPathSpecifier("/Audio/_Velrivo/Items/Modsuit/ballout.ogg");
    /// <summary>
    /// Picks from the "MetalThud" collection, with 0.1 pitch variation and volume lowered by 2 dB
    /// from the defaults.
    /// </summary>
    [DataField] public SoundSpecifier ImpactSound = new SoundCollectionSpecifier("MetalThud", AudioParams.Default.WithVariation(0.1f).WithVolume(-2f));
    [DataField] public SoundSpecifier KnockdownSound = new SoundPathSpecifier("/Audio/Effects/hit_kick.ogg");

    /// <summary>
    /// The object initializer replaces the default audio params with a 6 dB quieter volume.
    /// </summary>
    [DataField] public SoundSpecifier MissileSound = new SoundPathSpecifier("/Audio/Weapons/Guns/Gunshots/rocket_launcher.ogg")
    {
        Params = AudioParams.Default.WithVolume(-6f)
    };
    [DataField] public EntProtoId MissileProjectile = "BulletModMiningMissile";
    [DataField] public float MissileSpeed = 20f;
    [DataField] public float MissilePower = 30f;
    [DataField] public int MissileCount = 3;
    [DataField] public TimeSpan MissileInterval = TimeSpan.FromSeconds(0.2f);
    /// <summary>
    /// These three fields lack DataField and AutoNetworkedField, so prototypes cannot set them and
    /// they stay out of network state; they start at 0, TimeSpan.Zero and default coordinates.
    /// </summary>
    [ViewVariables] public int PendingMissiles;
    [ViewVariables] public TimeSpan NextMissile;
    [ViewVariables] public MapCoordinates MissileTarget;

    [DataField] public float MissileMaxPressure = 50.6625f;
    [DataField] public float MissileHomingRange = 0.75f;

    [DataField] public SoundSpecifier MissileDryFireSound = new SoundPathSpecifier("/Audio/Weapons/Guns/Empty/empty.ogg");

    /// <summary>
    /// Named by prototype ID, unlike MissileActionEntity, which holds an entity reference.
    /// </summary>
    [DataField] public EntProtoId MissileAction = "ActionModSphereMissiles";
}
