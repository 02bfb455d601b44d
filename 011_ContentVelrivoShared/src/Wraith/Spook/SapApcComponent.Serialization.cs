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
using System.Linq;
namespace Content.Velrivo.Shared.Wraith.Spook;
[RegisterComponent]
[NetworkedComponent]
public sealed partial class SapAPCComponent : Component, ISerializationGenerated<SapAPCComponent>
{
    /// <summary>
    /// This is the search range for nearby power units. It is read and written under the key
    /// "searchRange".
    /// </summary>
    [DataField]
    public float SearchRange = 10f;

    /// <summary>
    /// This is the amount of charge removed. It is read and written under the key "chargeToRemove".
    /// </summary>
    [DataField]
    public float ChargeToRemove = 30000f;

    public SapAPCComponent()
    {
    }

    #region Interface implementation

    /// <summary>
    /// Static instantiator.
    /// </summary>
    public static SapAPCComponent StaticInstantiate()
    {
        return new SapAPCComponent();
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
    public override SapAPCComponent Instantiate()
    {
        return new SapAPCComponent();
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
        var castTarget = (SapAPCComponent) target;
        Copy(ref castTarget, serialization, hookCtx, context);
        target = castTarget;
    }

    /// <inheritdoc cref="Copy(ref Component, ISerializationManager, SerializationHookContext, ISerializationContext?)"/>
    public override void Copy(ref object target, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context = null)
    {
        var castTarget = (SapAPCComponent) target;
        Copy(ref castTarget, serialization, hookCtx, context);
        target = castTarget;
    }

    /// <inheritdoc cref="Copy(ref Component, ISerializationManager, SerializationHookContext, ISerializationContext?)"/>
    public void Copy(ref SapAPCComponent target, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context = null)
    {
        // If target is null, create a super shallow copy, otherwise, copy without making a new instance.
        if (target == null!)
        {
            // The copy constructor already copies both fields, so returning here avoids copying
            // them twice.
            target = new SapAPCComponent((ISerializationGeneratedCopy) 0, this, serialization, hookCtx, context);
            return;
        }
        // This is a fixed alias for the source, because target is reassigned by ref above.
        var component = this;
        
        // Call copy on all the base types.
        var baseCopy = (Component) target;
        base.Copy(ref baseCopy, serialization, hookCtx, context);
        target = (SapAPCComponent) baseCopy;

        // If the the argument `target` is a subtype of this type we MUST call into CustomTypeSerializer if it exists.
        if (serialization.TryCustomCopy(this, ref target, hookCtx, alwaysCallSerializer: false, context: context)) return;

        // These are reached only when no custom serializer handled the copy. When one does, it
        // alone decides the field values.
        target.SearchRange = component.SearchRange;
        target.ChargeToRemove = component.ChargeToRemove;
    }

    // Private constructor used by the copy code. This is so that
    // an object can be created without it defaulting to property
    // assignments.
    [Obsolete("Used only in serialization source generation internally")]
    private SapAPCComponent(ISerializationGeneratedCopy _, SapAPCComponent source, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context) : base(_, source, serialization, hookCtx, context)
    {
        SearchRange = source.SearchRange;
        ChargeToRemove = source.ChargeToRemove;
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
        ref SapAPCComponent target,
        MappingDataNode mappingDataNode,
        ISerializationManager serialization,
        SerializationHookContext hookCtx,
        ISerializationContext? context)
    {
        // If target is null, make a super shallow copy first.
        if (target == null!)
        {
            target = new SapAPCComponent((ISerializationGeneratedRead) 0, mappingDataNode, serialization, hookCtx, context);
            return;
        }
        
        // if the node type is equal or less than the mappingDataType, call read on all the base types.
        var baseCopy = (Component) target;
        Component.Read(ref baseCopy, mappingDataNode, serialization, hookCtx, context);
        target = (SapAPCComponent) baseCopy;

        // A missing key leaves the target's current value in place rather than resetting it. With
        // SearchRange at 25 and no "searchRange" key, it stays 25.
        if (mappingDataNode.TryGet("searchRange", out var searchRangeDataNode))
        {
            // An explicit null value is rejected, since a float field has no null state.
            if (searchRangeDataNode!.IsNull) throw new NullNotAllowedException();
            target.SearchRange = serialization.Read<float>(searchRangeDataNode!, hookCtx, context);
        }

        if (mappingDataNode.TryGet("chargeToRemove", out var chargeToRemoveDataNode))
        {
            if (chargeToRemoveDataNode!.IsNull) throw new NullNotAllowedException();
            target.ChargeToRemove = serialization.Read<float>(chargeToRemoveDataNode!, hookCtx, context);
        }
    }

    /// <inheritdoc cref="Read(ref SapAPCComponent,MappingDataNode,ISerializationManager,SerializationHookContext,ISerializationContext?)"/>
    public override void ReadComp(ref Component target, MappingDataNode mappingDataNode, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context)
    {
        var castTarget = (SapAPCComponent) target;
        Read(ref castTarget, mappingDataNode, serialization, hookCtx, context);
        target = castTarget;
    }

    // Private constructor used by the deserialization code. This is so that
    // an object can be created without it defaulting to property
    // assignments.
    [Obsolete("Used only in serialization source generation internally")]
    private SapAPCComponent(ISerializationGeneratedRead _, MappingDataNode mappingDataNode,
        ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context) : base(_, mappingDataNode, serialization, hookCtx, context)
    {
        // Field initializers still run for this constructor, so a missing key leaves 10 or 30000.
        // A null value throws, as in Read.
        if (mappingDataNode.TryGet("searchRange", out var searchRangeDataNode))
        {
            if (searchRangeDataNode!.IsNull) throw new NullNotAllowedException();
            SearchRange = serialization.Read<float>(searchRangeDataNode!, hookCtx, context);
        }

        if (mappingDataNode.TryGet("chargeToRemove", out var chargeToRemoveDataNode))
        {
            if (chargeToRemoveDataNode!.IsNull) throw new NullNotAllowedException();
            ChargeToRemove = serialization.Read<float>(chargeToRemoveDataNode!, hookCtx, context);
        }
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
        SapAPCComponent obj,
        MappingDataNode mapping,
        ISerializationManager serialization,
        ISerializationContext context,
        bool alwaysWrite, ImmutableDictionary<string, object> defaultValues)
    {
        // When alwaysWrite is false, a value equal to the default is left out. For example,
        // SearchRange 10 against a default of 10 writes nothing. The defaultValues lookup happens
        // only when alwaysWrite is false. It then needs the key, with a boxed float as its value.
        if (alwaysWrite || !EqualityComparer<float>.Default.Equals(obj.SearchRange, (float) defaultValues["searchRange"]))
        {
            // A key already in the mapping is kept and not overwritten. Fields of this type are
            // added before the base write runs.
            if (!mapping.Has("searchRange"))
            {
                var value = serialization.WriteValue(obj.SearchRange, alwaysWrite, context);
                mapping.Add("searchRange", value);
            }
        }

        if (alwaysWrite || !EqualityComparer<float>.Default.Equals(obj.ChargeToRemove, (float) defaultValues["chargeToRemove"]))
        {
            if (!mapping.Has("chargeToRemove"))
            {
                var value = serialization.WriteValue(obj.ChargeToRemove, alwaysWrite, context);
                mapping.Add("chargeToRemove", value);
            }
        }

        Component.Write(obj, mapping, serialization, context, alwaysWrite, defaultValues);
    }
    #endregion Write

    #region AreEqual

    #region Partial Methods
    /// <summary>
    /// Is the object values equal?
    /// </summary>
    public static bool AreEqual(SapAPCComponent left, SapAPCComponent right, ISerializationManager serialization, ISerializationContext? context = null)
    {
        // do base equals
        if (!Component.AreEqual(left, right, serialization, context))
            return false;

        // Comparing with EqualityComparer<float> treats NaN as equal to NaN, unlike ==. A NaN
        // range therefore still compares equal to itself.
        if (!EqualityComparer<float>.Default.Equals(left.SearchRange, right.SearchRange))
            return false;

        if (!EqualityComparer<float>.Default.Equals(left.ChargeToRemove, right.ChargeToRemove))
            return false;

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

        if (node.TryGetValue("searchRange", out var searchRangeValueNode))
        {
            // Only keys that are present get a validation entry. An absent key is not an error
            // here.
            nodes["searchRange"] = serialization.ValidateNode<float>(searchRangeValueNode, context);
        }

        if (node.TryGetValue("chargeToRemove", out var chargeToRemoveValueNode))
        {
            nodes["chargeToRemove"] = serialization.ValidateNode<float>(chargeToRemoveValueNode, context);
        }

        Component.Validate(nodes, node, serialization, context);
    }
    #endregion Validation
    #region FieldDefinitions

    /// <summary>
    /// Returns field definitions corresponding to this class.
    /// These are unsorted and you need to sort them by <see cref="DataFieldDefinition"/>.Priority after merging.
    /// </summary>
    #pragma warning disable RA0014
    public static void GetFieldDefinitions(SapAPCComponent instance, List<DataFieldDefinition> fields, string[]? fieldsParsed = null)
    #pragma warning restore RA0014
    {
        // Set instance to a default instance, this is to make all the serializer proxy calls static.
        instance = StaticInstantiate();
        // A key already claimed by a more derived type is skipped, so each key is defined once.
        if (fieldsParsed is null || !fieldsParsed.Contains("searchRange"))
        {
            fields.Add(new("searchRange", 1, true, false, instance == null ? default(float?) : instance.SearchRange, InheritanceBehavior.Default, fieldDeclName: "SearchRange", typeof(float)));
        }

        if (fieldsParsed is null || !fieldsParsed.Contains("chargeToRemove"))
        {
            fields.Add(new("chargeToRemove", 1, true, false, instance == null ? default(float?) : instance.ChargeToRemove, InheritanceBehavior.Default, fieldDeclName: "ChargeToRemove", typeof(float)));
        }

        // Both key names are passed so the base skips them.
        Component.GetFieldDefinitions(instance, fields, ["searchRange", "chargeToRemove"]);
    }
    #endregion FieldDefinitions
    #endregion Interface implementation
}
