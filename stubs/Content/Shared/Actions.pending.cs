// Stand-in for the base game's action events: Content.Shared.Actions.
using System.Collections.Immutable;
using Robust.Shared.Map;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;

namespace Content.Shared.Actions;

/// <summary>Raised on the performer when an action is used.</summary>
[ImplicitDataDefinitionForInheritors]
public abstract partial class BaseActionEvent : HandledEntityEventArgs
{
    public EntityUid Performer;
    public EntityUid Action;

    protected BaseActionEvent() { }

    // The members generated serialization code calls on its base; the base has no data fields to copy or read.
    protected BaseActionEvent(ISerializationGeneratedCopy _, BaseActionEvent source, ISerializationManager? serialization, SerializationHookContext hookCtx, ISerializationContext? context) { }
    protected BaseActionEvent(ISerializationGeneratedRead _, MappingDataNode node, ISerializationManager? serialization, SerializationHookContext hookCtx, ISerializationContext? context) { }
    public virtual BaseActionEvent Instantiate() => (BaseActionEvent) Activator.CreateInstance(GetType())!;
    public virtual void Copy(ref BaseActionEvent target, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context = null) { }
    public virtual void Copy(ref object target, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context = null) { }
    public static void Read(ref BaseActionEvent target, MappingDataNode node, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context) { }
    public static void Write(BaseActionEvent obj, MappingDataNode mapping, ISerializationManager serialization, ISerializationContext? context, bool alwaysWrite, ImmutableDictionary<string, object?>? defaultValues) { }
    public static bool AreEqual(BaseActionEvent left, BaseActionEvent right, ISerializationManager serialization, ISerializationContext? context = null) => left.GetType() == right.GetType();
    public static void Validate(Dictionary<string, ValidationNode> nodes, MappingDataNode node, ISerializationManager serialization, ISerializationContext? context = null) { }
    public static void GetFieldDefinitions(BaseActionEvent? instance, List<DataFieldDefinition> fields, string[]? fieldsParsed = null) { }
}

public abstract partial class InstantActionEvent : BaseActionEvent
{
    protected InstantActionEvent() { }
    protected InstantActionEvent(ISerializationGeneratedCopy _, InstantActionEvent source, ISerializationManager? serialization, SerializationHookContext hookCtx, ISerializationContext? context) : base(_, source, serialization, hookCtx, context) { }
    protected InstantActionEvent(ISerializationGeneratedRead _, MappingDataNode node, ISerializationManager? serialization, SerializationHookContext hookCtx, ISerializationContext? context) : base(_, node, serialization, hookCtx, context) { }
    public override InstantActionEvent Instantiate() => (InstantActionEvent) Activator.CreateInstance(GetType())!;
    public virtual void Copy(ref InstantActionEvent target, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context = null) { }
    public static void Read(ref InstantActionEvent target, MappingDataNode node, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context) { }
    public static void Write(InstantActionEvent obj, MappingDataNode mapping, ISerializationManager serialization, ISerializationContext? context, bool alwaysWrite, ImmutableDictionary<string, object?>? defaultValues) { }
    public static bool AreEqual(InstantActionEvent left, InstantActionEvent right, ISerializationManager serialization, ISerializationContext? context = null) => left.GetType() == right.GetType();
    public static void Validate(Dictionary<string, ValidationNode> nodes, MappingDataNode node, ISerializationManager serialization, ISerializationContext? context = null) { }
    public static void GetFieldDefinitions(InstantActionEvent? instance, List<DataFieldDefinition> fields, string[]? fieldsParsed = null) { }
}

public abstract partial class EntityTargetActionEvent : BaseActionEvent
{
    public EntityUid Target;
}

public abstract partial class WorldTargetActionEvent : BaseActionEvent
{
    public EntityCoordinates Target;
    public EntityUid? Entity;
}
