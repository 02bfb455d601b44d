// Stand-in for base-game data types 011 only names in its own data: silicon laws, radio channels, emotes, decals, status icons, step triggers, atmos gases, alerts, spells, triggers, throwing, cuffs, fire, crayons.
using Robust.Shared.Maths;
using Robust.Shared.Prototypes;

namespace Content.Shared.Silicons.Laws
{
    [DataDefinition, Serializable]
    public sealed partial class SiliconLaw
    {
        [DataField(required: true)] public string LawString = "";
        [DataField] public int Order;
    }
}

namespace Content.Shared.Radio
{
    [Prototype]
    public sealed class RadioChannelPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }
}

namespace Content.Shared.Chat.Prototypes
{
    [Prototype]
    public sealed class EmotePrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }
}

namespace Content.Shared.Decals
{
    [DataDefinition, Serializable]
    public sealed partial class Decal
    {
        [DataField] public string Id = "";
        [DataField] public Color? Color;
    }
}

namespace Content.Shared.StatusIcon
{
    [Prototype]
    public sealed class FactionIconPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }

    [Prototype]
    public sealed class JobIconPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }
}

namespace Content.Shared.StepTrigger.Prototypes
{
    [Prototype]
    public sealed class StepTriggerTypePrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }

    [DataDefinition, Serializable]
    public sealed partial class StepTriggerGroup
    {
        [DataField] public List<ProtoId<StepTriggerTypePrototype>>? Types;
    }
}

namespace Content.Shared.Atmos
{
    public enum Gas : sbyte
    {
        Oxygen,
        Nitrogen,
        CarbonDioxide,
        Plasma,
        Tritium,
        WaterVapor,
        Ammonia,
        NitrousOxide,
        Frezon,
    }
}

namespace Content.Shared.Atmos.Components
{
    [RegisterComponent]
    public sealed partial class FlammableComponent : Component
    {
        [DataField] public bool OnFire;
    }
}

namespace Content.Shared.Cuffs.Components
{
    [RegisterComponent]
    public sealed partial class CuffableComponent : Component
    {
        public int CuffedHandCount;
    }
}

namespace Content.Shared.Crayon
{
    [RegisterComponent]
    public sealed partial class CrayonComponent : Component
    {
        [DataField] public Color Color = Color.White;
        [DataField] public bool SelectableColor;
    }
}

namespace Content.Shared.Alert
{
    [ImplicitDataDefinitionForInheritors]
    public abstract partial class BaseAlertEvent : HandledEntityEventArgs
    {
        public EntityUid User;
    }
}

namespace Content.Shared.Magic.Events
{
    public abstract partial class ProjectileSpellEvent : Content.Shared.Actions.WorldTargetActionEvent
    {
        [DataField] public EntProtoId Prototype;
    }
}

namespace Content.Shared.Trigger.Components.Effects
{
    /// <summary>Does something to an entity when its trigger fires.</summary>
    public abstract partial class BaseXOnTriggerComponent : Component
    {
        [DataField] public bool TargetUser;
    }
}

namespace Content.Shared.Throwing
{
    public enum ThrowingUnanchorStrength : byte
    {
        None,
        Unanchorable,
        All,
    }
}

namespace Content.Shared.Item { internal static class NamespaceMarker; }
namespace Content.Shared.Tag { internal static class NamespaceMarker; }
namespace Content.Shared.Doors.Systems { internal static class NamespaceMarker; }
namespace Content.Shared.Destructible { internal static class NamespaceMarker; }
namespace Content.Shared.IdentityManagement { internal static class NamespaceMarker; }
