using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Markdown;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Manager.Exceptions;
using Robust.Shared.Serialization.TypeSerializers.Implementations;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom.Prototype;
using Robust.Shared.Serialization.TypeSerializers.Interfaces;
using System.Collections.Immutable;
using Robust.Shared.IoC;
using Robust.Shared.IoC.Exceptions;
using Robust.Shared.Utility;
namespace Content.Velrivo.Shared.Wraith.Spook;
[RegisterComponent]
[NetworkedComponent]
public sealed partial class RandomSpookComponent : Component, ISerializationGenerated<RandomSpookComponent>
{
    /// <summary>
    /// StaticInstantiate and Instantiate both need this parameterless constructor.
    /// </summary>
    public RandomSpookComponent()
    {
    }

    #region Interface implementation

    /// <summary>
    /// Static instantiator.
    /// </summary>
    public static RandomSpookComponent StaticInstantiate()
    {
        return new RandomSpookComponent();
    }

    /// <summary>
    /// Static instantiator for deserialization.
    /// </summary>
    public static object StaticInstantiateObject()
    {
        return StaticInstantiate();
    }

    #region VersionControl

    #region Component Instantiator
    /// <inheritdoc/>
    [Obsolete("Use ISerializationManager.CreateCopy instead")]
    public override RandomSpookComponent Instantiate()
    {
        // This returns a default instance, not a copy of this one.
        return new RandomSpookComponent();
    }
    #endregion Component Instantiator
    #endregion VersionControl

    #region CopyTo

    /// <summary>
    /// Copies all data from the source instance to the target.
    /// </summary>
    /// <param name="target">The target instance to modify.</param>
    /// <param name="serialization">The serialization manager instance.</param>
    /// <param name="hookCtx">
    /// Optional <see cref="SerializationHookContext"/> that allows you to override the behavior of subtypes during serialization hooks.
    /// </param>
    /// <param name="context">The optional serialization context to use, can contain extra info for serialization.</param>
    public override void Copy(ref Component target, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context = null)
    {
        // The cast throws InvalidCastException when target is some other component type. A null
        // target passes the cast and comes back as the new instance.
        var castTarget = (RandomSpookComponent) target;
        Copy(ref castTarget, serialization, hookCtx, context);
        target = castTarget;
    }

    /// <inheritdoc cref="Copy(ref Component, ISerializationManager, SerializationHookContext, ISerializationContext?)"/>
    public override void Copy(ref object target, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context = null)
    {
        var castTarget = (RandomSpookComponent) target;
        Copy(ref castTarget, serialization, hookCtx, context);
        target = castTarget;
    }

    /// <inheritdoc cref="Copy(ref Component, ISerializationManager, SerializationHookContext, ISerializationContext?)"/>
    public void Copy(ref RandomSpookComponent target, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context = null)
    {
        // If target is null, create a super shallow copy, otherwise, copy without making a new instance.
        if (target == null!)
        {
            // A null target gets a new instance from the private copy constructor, which copies
            // the base data. Returning here keeps the base copy below from running a second time
            // on that instance.
            target = new RandomSpookComponent((ISerializationGeneratedCopy) 0, this, serialization, hookCtx, context);
            return;
        }
        
        // Call copy on all the base types.
        var baseCopy = (Component) target;
        // base.Copy takes a ref Component, so the target goes through a Component local. The cast
        // back assumes the base copy leaves a RandomSpookComponent in place.
        base.Copy(ref baseCopy, serialization, hookCtx, context);
        target = (RandomSpookComponent) baseCopy;


        // If the the argument `target` is a subtype of this type we MUST call into CustomTypeSerializer if it exists.
        serialization.TryCustomCopy(this, ref target, hookCtx,
            alwaysCallSerializer: false,
            context: context);
    }

    // Empty private constructor used by the copy code. This is so that
    // an object can be created without it defaulting to property
    // assignments.
    [Obsolete("Used only in serialization source generation internally")]
    private RandomSpookComponent(ISerializationGeneratedCopy _, RandomSpookComponent source, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context) : base(_, source, serialization, hookCtx, context)
    {
    }

    #endregion CopyTo

    #region Read
    /// <summary>
    /// Reads data from the mapping and copies it to the target instance.
    /// </summary>
    /// <param name="target">The target instance to read into.</param>
    /// <param name="mappingDataNode">The mapping to read from.</param>
    /// <param name="serialization">The serialization manager instance.</param>
    /// <param name="hookCtx">
    /// Optional <see cref="SerializationHookContext"/> that allows you to override the behavior of subtypes during serialization hooks.
    /// </param>
    /// <param name="context">The optional serialization context to use, can contain extra info for serialization.</param>
    public static void Read(
        ref RandomSpookComponent target,
        MappingDataNode mappingDataNode,
        ISerializationManager serialization,
        SerializationHookContext hookCtx,
        ISerializationContext? context)
    {
        // If target is null, make a super shallow copy first.
        if (target == null!)
        {
            // A null target is built straight from the mapping. The base constructor reads the
            // base fields, so the base Read below must not run on it again.
            target = new RandomSpookComponent((ISerializationGeneratedRead) 0, mappingDataNode, serialization, hookCtx, context);
            return;
        }
        
        // if the node type is equal or less than the mappingDataType, call read on all the base types.
        var baseCopy = (Component) target;
        // This type declares no data fields, so the base read is the whole read.
        Component.Read(ref baseCopy, mappingDataNode, serialization, hookCtx, context);
        target = (RandomSpookComponent) baseCopy;
    }

    /// <inheritdoc cref="Read(ref RandomSpookComponent,MappingDataNode,ISerializationManager,SerializationHookContext,ISerializationContext?)"/>
    public override void ReadComp(ref Component target, MappingDataNode mappingDataNode, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context)
    {
        var castTarget = (RandomSpookComponent) target;
        Read(ref castTarget, mappingDataNode, serialization, hookCtx, context);
        target = castTarget;
    }

    // Empty private constructor used by the deserialization code. This is so that
    // an object can be created without it defaulting to property
    // assignments.
    [Obsolete("Used only in serialization source generation internally")]
    private RandomSpookComponent(ISerializationGeneratedRead _, MappingDataNode mappingDataNode,
        ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context) : base(_, mappingDataNode, serialization, hookCtx, context)
    {
    }
    #endregion Read

    #region Write
    /// <summary>
    /// Writes the object data into a mapping.
    /// </summary>
    /// <param name="obj">The object to write.</param>
    /// <param name="mapping">The mapping to write to.</param>
    /// <param name="serialization">The serialization manager instance.</param>
    /// <param name="context">The optional serialization context to use, can contain extra info for serialization.</param>
    /// <param name="alwaysWrite">Whether to always write values, used for save files.</param>
    /// <param name="defaultValues">The default values of the object to use as reference to write the least possible amount of data, usually taken from the prototype.</param>
    public static void Write(
        RandomSpookComponent obj,
        MappingDataNode mapping,
        ISerializationManager serialization,
        ISerializationContext context,
        bool alwaysWrite, ImmutableDictionary<string, object> defaultValues)
    {
        // No fields of its own are written. Only base data can reach the mapping.
        Component.Write(obj, mapping, serialization, context, alwaysWrite, defaultValues);
    }
    #endregion Write

    #region AreEqual

    #region Partial Methods

    /// <summary>
    /// Is the object values equal?
    /// </summary>
    public static bool AreEqual(RandomSpookComponent left, RandomSpookComponent right, ISerializationManager serialization, ISerializationContext? context = null)
    {
        // do base equals
        if (!Component.AreEqual(left, right, serialization, context))
            return false;

        // With no fields of its own, two instances are equal exactly when their base data is
        // equal.
        return true;
    }
    #endregion Partial Methods

    #endregion AreEqual
    #region Validation

    /// <summary>
    /// Validates the containing values to make sure all the default values satisfy the requirements for their types.
    /// </summary>
    /// <param name="nodes">The values to validate.</param>
    /// <param name="node">The mapping node used to serialize the objects, for errors.</param>
    /// <param name="serialization">The serialization manager instance.</param>
    /// <param name="context">The optional serialization context to use, can contain extra info for serialization.</param>
    public static void Validate(
        Dictionary<string, ValidationNode> nodes,
        MappingDataNode node,
        ISerializationManager serialization,
        ISerializationContext? context = null
        )
    {

        // Nothing of its own is checked. Any key in the node is left to the base validation.
        Component.Validate(nodes, node, serialization, context);
    }
    #endregion Validation
    #region FieldDefinitions

    /// <summary>
    /// Returns field definitions corresponding to this class.
    /// These are unsorted and you need to sort them by <see cref="DataFieldDefinition"/>.Priority after merging.
    /// </summary>
    #pragma warning disable RA0014
    public static void GetFieldDefinitions(RandomSpookComponent instance, List<DataFieldDefinition> fields, string[]? fieldsParsed = null)
    #pragma warning restore RA0014
    {
        // Set instance to a default instance, this is to make all the serializer proxy calls static.
        instance = StaticInstantiate();
        // The empty array tells the base that no keys were claimed here. The fieldsParsed passed
        // in is not forwarded.
        Component.GetFieldDefinitions(instance, fields, []);
    }
    #endregion FieldDefinitions
    #endregion Interface implementation
}
