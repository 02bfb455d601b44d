// Stand-in for the engine's data-field attributes: Robust.Shared.Serialization.Manager.Attributes.
namespace Robust.Shared.Serialization.Manager.Attributes;

/// <summary>A member read from YAML. Tag defaults to the member name with its first letter lower-cased.</summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class DataFieldAttribute(
    string? tag = null,
    bool readOnly = false,
    int priority = 1,
    bool required = false,
    bool serverOnly = false,
    Type? customTypeSerializer = null) : Attribute
{
    public string? Tag { get; } = tag;
    public bool ReadOnly { get; } = readOnly;
    public int Priority { get; } = priority;
    public bool Required { get; } = required;
    public bool ServerOnly { get; } = serverOnly;
    public Type? CustomTypeSerializer { get; } = customTypeSerializer;
}

/// <summary>The prototype id, read from the "id" key.</summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class IdDataFieldAttribute : Attribute;

/// <summary>The prototype's parents, read from the "parent" key (one id or a list).</summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class ParentDataFieldAttribute(Type? customTypeSerializer = null) : Attribute
{
    public Type? CustomTypeSerializer { get; } = customTypeSerializer;
}

/// <summary>Whether the prototype is abstract, read from the "abstract" key; never inherited.</summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class AbstractDataFieldAttribute : Attribute;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
public sealed class DataDefinitionAttribute : Attribute;

/// <summary>Every class deriving from (or implementing) the marked type is a data definition.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
public sealed class ImplicitDataDefinitionForInheritorsAttribute : Attribute;

/// <summary>A record whose public settable properties are all data fields.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
public sealed class DataRecordAttribute : Attribute;

/// <summary>The member's own data fields are read from the containing mapping.</summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class IncludeDataFieldAttribute : Attribute;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class AlwaysPushInheritanceAttribute : Attribute;

/// <summary>The member's YAML key is not inherited from parent prototypes.</summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class NeverPushInheritanceAttribute : Attribute;

/// <summary>Copies share the instance instead of copying it.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
public sealed class CopyByRefAttribute : Attribute;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public sealed class TypeSerializerAttribute : Attribute;
