// Stand-in for the engine's prototype basics: Robust.Shared.Prototypes (IPrototype, [Prototype], ProtoId, EntProtoId).
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;

namespace Robust.Shared.Prototypes;

public interface IPrototype
{
    string ID { get; }
}

public interface IInheritingPrototype
{
    string[]? Parents { get; }
    bool Abstract { get; }
}

/// <summary>
/// Marks a prototype kind. Without a name the kind is the class name less "Prototype",
/// first letter lower-cased ("PatronTierPrototype" → "patronTier").
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class PrototypeAttribute(string? type = null, int loadPriority = 1) : Attribute
{
    public string? Type { get; } = type;
    public int LoadPriority { get; } = loadPriority;

    public static string KindName(Type type)
    {
        if (type.GetCustomAttributes(typeof(PrototypeAttribute), false).FirstOrDefault() is PrototypeAttribute { Type: { } name })
            return name;
        var baseName = type.Name.EndsWith("Prototype", StringComparison.Ordinal) ? type.Name[..^"Prototype".Length] : type.Name;
        return baseName.Length == 0 ? baseName : char.ToLowerInvariant(baseName[0]) + baseName[1..];
    }
}

/// <summary>The id of a prototype of kind <typeparamref name="T"/>.</summary>
[Serializable, NetSerializable]
public readonly record struct ProtoId<T>(string Id) where T : class, IPrototype
{
    public static implicit operator string(ProtoId<T> id) => id.Id;
    public static implicit operator ProtoId<T>(string id) => new(id);
    public override string ToString() => Id ?? "";
}

/// <summary>The id of an entity prototype.</summary>
[Serializable, NetSerializable]
public readonly record struct EntProtoId(string Id)
{
    public static implicit operator string(EntProtoId id) => id.Id;
    public static implicit operator EntProtoId(string id) => new(id);
    public override string ToString() => Id ?? "";
}

/// <summary>The id of an entity prototype expected to have component <typeparamref name="T"/> (not checked).</summary>
[Serializable, NetSerializable]
public readonly record struct EntProtoId<T>(string Id) where T : IComponent
{
    public static implicit operator EntProtoId<T>(string id) => new(id);
    public static implicit operator EntProtoId(EntProtoId<T> id) => new(id.Id);
    public override string ToString() => Id ?? "";
}

public sealed class UnknownPrototypeException(string id, Type kind)
    : Exception($"Unknown {kind.Name} with id '{id}'.")
{
    public string Id { get; } = id;
    public Type Kind { get; } = kind;
}

/// <summary>What one load changed, by prototype class.</summary>
public sealed record PrototypesReloadedEventArgs(IReadOnlyDictionary<Type, PrototypesReloadedEventArgs.PrototypeChangeSet> ByType)
{
    public bool WasModified<T>() where T : IPrototype => ByType.ContainsKey(typeof(T));

    public sealed record PrototypeChangeSet(IReadOnlyDictionary<string, IPrototype> Modified);
}

/// <summary>Puts every entity prototype with the marked component into the named categories.</summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class EntityCategoryAttribute(params string[] categories) : Attribute
{
    public string[] Categories { get; } = categories;
}
