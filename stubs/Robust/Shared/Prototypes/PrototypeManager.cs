// Stand-in for the engine's prototype manager: Robust.Shared.Prototypes.
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Exceptions;
using YamlDotNet.Core;
using YamlDotNet.RepresentationModel;

namespace Robust.Shared.Prototypes;

public interface IPrototypeManager
{
    /// <summary>Registers every [Prototype] class of the assemblies, and always the engine's own (entity).</summary>
    void Initialize(IEnumerable<Assembly> assemblies);

    /// <summary>Loads every *.yml file under <paramref name="path"/>, then resolves what was loaded.</summary>
    void LoadDirectory(string path);

    void LoadString(string yaml);

    /// <summary>Resolves inheritance and reads the prototypes loaded since the last call, then raises <see cref="PrototypesReloaded"/>.</summary>
    void ResolveResults();

    event Action<PrototypesReloadedEventArgs>? PrototypesReloaded;

    T Index<T>(string id) where T : class, IPrototype;
    T Index<T>(ProtoId<T> id) where T : class, IPrototype;
    EntityPrototype Index(EntProtoId id);

    bool TryIndex<T>(string id, [NotNullWhen(true)] out T? prototype) where T : class, IPrototype;
    bool TryIndex<T>(ProtoId<T> id, [NotNullWhen(true)] out T? prototype) where T : class, IPrototype;
    bool TryIndex<T>([NotNullWhen(true)] ProtoId<T>? id, [NotNullWhen(true)] out T? prototype) where T : class, IPrototype;
    bool TryIndex(EntProtoId id, [NotNullWhen(true)] out EntityPrototype? prototype);
    bool TryIndex([NotNullWhen(true)] EntProtoId? id, [NotNullWhen(true)] out EntityPrototype? prototype);

    /// <summary>TryIndex for an id that may be unset.</summary>
    bool Resolve<T>(ProtoId<T>? id, [NotNullWhen(true)] out T? prototype) where T : class, IPrototype;
    bool Resolve<T>(ProtoId<T> id, [NotNullWhen(true)] out T? prototype) where T : class, IPrototype;

    bool HasIndex<T>(string id) where T : class, IPrototype;
    bool HasIndex<T>(ProtoId<T> id) where T : class, IPrototype;
    bool HasIndex(EntProtoId id);

    IEnumerable<T> EnumeratePrototypes<T>() where T : class, IPrototype;
    IEnumerable<IPrototype> EnumeratePrototypes(Type kind);

    /// <summary>Parents of <paramref name="id"/>, theirs, and so on, breadth first, each once; abstract ones included.</summary>
    IEnumerable<(string id, T prototype)> EnumerateAllParents<T>(string id, bool includeSelf = false)
        where T : class, IPrototype, IInheritingPrototype;

    IEnumerable<string> GetPrototypeKinds();
    Type GetKindType(string kind);
    bool TryGetKindFrom(Type type, [NotNullWhen(true)] out string? kind);

    /// <summary>Number of indexable (non-abstract) prototypes of kind <typeparamref name="T"/>.</summary>
    int Count<T>() where T : class, IPrototype;
}

public sealed class PrototypeManager : IPrototypeManager
{
    private readonly ISerializationManager _serialization;
    private readonly Dictionary<string, Kind> _kinds = new();
    private readonly Dictionary<Type, Kind> _byType = new();
    private readonly List<(Kind kind, string id)> _pending = new();
    private int _stringCount;

    public event Action<PrototypesReloadedEventArgs>? PrototypesReloaded;

    public PrototypeManager() : this(new SerializationManager())
    {
    }

    public PrototypeManager(ISerializationManager serialization)
    {
        _serialization = serialization;
    }

    private sealed class Kind(string name, Type type)
    {
        public readonly string Name = name;
        public readonly Type Type = type;
        public readonly bool Inheriting = typeof(IInheritingPrototype).IsAssignableFrom(type);
        public readonly Dictionary<string, (YamlMappingNode Node, string File)> Raw = new();
        public readonly Dictionary<string, YamlMappingNode> Merged = new();
        public readonly Dictionary<string, IPrototype> Instances = new();
    }

    #region Loading

    public void Initialize(IEnumerable<Assembly> assemblies)
    {
        foreach (var assembly in assemblies.Append(typeof(EntityPrototype).Assembly).Distinct())
        {
            foreach (var type in assembly.GetTypes())
            {
                if (type.IsAbstract || !type.IsDefined(typeof(PrototypeAttribute), false) || _byType.ContainsKey(type))
                    continue;
                if (!typeof(IPrototype).IsAssignableFrom(type))
                    throw new InvalidOperationException($"{type} has [Prototype] but does not implement IPrototype.");
                var name = PrototypeAttribute.KindName(type);
                if (_kinds.TryGetValue(name, out var existing))
                    throw new InvalidOperationException($"Prototype kind '{name}' is declared by both {existing.Type} and {type}.");
                _kinds[name] = _byType[type] = new Kind(name, type);
            }
        }
    }

    public void LoadDirectory(string path)
    {
        var files = Directory.EnumerateFiles(path, "*.yml", SearchOption.AllDirectories).Order(StringComparer.Ordinal);
        foreach (var file in files)
            LoadText(File.ReadAllText(file), file);
        // Resolves as soon as the files are read; the engine's LoadDirectory only loads, and its
        // caller runs ResolveResults afterwards.
        ResolveResults();
    }

    public void LoadString(string yaml)
    {
        LoadText(yaml, $"(string {++_stringCount})");
        // Like LoadDirectory, this resolves at once, where the engine's LoadString leaves
        // ResolveResults to the caller; a later ResolveResults here finds nothing pending and
        // raises no event.
        ResolveResults();
    }

    private void LoadText(string yaml, string file)
    {
        var stream = new YamlStream();
        try
        {
            stream.Load(new StringReader(yaml));
        }
        catch (YamlException e)
        {
            throw new InvalidMappingException($"{file}: {e.Message}", e);
        }

        foreach (var document in stream.Documents)
        {
            if (document.RootNode is YamlScalarNode { Value: null or "" })
                continue;
            if (document.RootNode is not YamlSequenceNode root)
                throw new InvalidMappingException($"{file}, line {document.RootNode.Start.Line}: expected a sequence of prototypes.");

            foreach (var node in root.Children)
            {
                if (node is not YamlMappingNode mapping)
                    throw new InvalidMappingException($"{file}, line {node.Start.Line}: expected a prototype mapping.");
                var kindName = Scalar(mapping, "type")
                               ?? throw new InvalidMappingException($"{file}, line {node.Start.Line}: prototype has no 'type'.");
                if (!_kinds.TryGetValue(kindName, out var kind))
                    throw new InvalidMappingException($"{file}, line {node.Start.Line}: unknown prototype kind '{kindName}'.");

                var id = Scalar(mapping, "id")
                         ?? throw new InvalidMappingException($"{file}, line {node.Start.Line}: {kindName} prototype has no 'id'.");
                if (kind.Raw.TryGetValue(id, out var other))
                    throw new InvalidMappingException($"{kindName} prototype '{id}' is defined twice: in {other.File} and in {file} (line {node.Start.Line}).");
                kind.Raw[id] = (mapping, file);
                _pending.Add((kind, id));
            }
        }
    }

    public void ResolveResults()
    {
        var changes = new Dictionary<Type, Dictionary<string, IPrototype>>();
        var pending = _pending.ToList();
        _pending.Clear();
        foreach (var (kind, id) in pending)
        {
            var prototype = ReadPrototype(kind, id);
            kind.Instances[id] = prototype;
            if (!changes.TryGetValue(kind.Type, out var set))
                changes[kind.Type] = set = new Dictionary<string, IPrototype>();
            set[id] = prototype;
        }

        if (changes.Count == 0)
            return;
        var byType = changes.ToDictionary(
            c => c.Key,
            c => new PrototypesReloadedEventArgs.PrototypeChangeSet(c.Value));
        PrototypesReloaded?.Invoke(new PrototypesReloadedEventArgs(byType));
    }

    private IPrototype ReadPrototype(Kind kind, string id)
    {
        var (raw, file) = kind.Raw[id];
        try
        {
            var mapping = Merged(kind, id, new HashSet<string>());
            var abstractNode = Child(mapping, "abstract") as YamlScalarNode;
            var isAbstract = kind.Inheriting && bool.TryParse(abstractNode?.Value, out var a) && a;
            var body = new YamlMappingNode();
            foreach (var (key, value) in mapping.Children)
            {
                if (key is not YamlScalarNode { Value: "type" })
                    body.Add(key, value);
            }

            // Abstract prototypes are only parents: they may lack required fields, so they are filled in without checks.
            if (!isAbstract)
                return (IPrototype) _serialization.Read(kind.Type, body)!;
            var instance = (IPrototype) Activator.CreateInstance(kind.Type, true)!;
            _serialization.Populate(instance, body);
            return instance;
        }
        catch (Exception e) when (e is InvalidMappingException or UnknownPrototypeException)
        {
            throw new InvalidMappingException($"{file}: {kind.Name} prototype '{id}' (line {raw.Start.Line}): {e.Message}", e);
        }
    }

    #endregion

    #region Inheritance

    /// <summary>The prototype's mapping over its parents' merged mappings: first parent lowest, the prototype itself highest.</summary>
    private YamlMappingNode Merged(Kind kind, string id, HashSet<string> visiting)
    {
        if (kind.Merged.TryGetValue(id, out var done))
            return done;
        if (!kind.Raw.TryGetValue(id, out var raw))
            throw new UnknownPrototypeException(id, kind.Type);
        if (!kind.Inheriting)
            return kind.Merged[id] = raw.Node;
        if (!visiting.Add(id))
            throw new InvalidMappingException($"{kind.Name} prototype '{id}' inherits from itself.");

        var notInherited = SerializationManager.GetDataFields(kind.Type)
            .Where(f => f.NeverPush || f.Kind is SerializationManager.FieldKind.Abstract or SerializationManager.FieldKind.Id or SerializationManager.FieldKind.Parent)
            .Select(f => f.Tag)
            .Concat(["id", "parent", "abstract", "type"])
            .ToHashSet();

        YamlMappingNode? result = null;
        foreach (var parent in ParentIds(raw.Node))
        {
            var parentMapping = Merged(kind, parent, visiting);
            var inherited = new YamlMappingNode();
            foreach (var (key, value) in parentMapping.Children)
            {
                if (key is not YamlScalarNode { Value: { } name } || !notInherited.Contains(name))
                    inherited.Add(key, value);
            }

            result = result == null ? inherited : Merge(result, inherited);
        }

        visiting.Remove(id);
        return kind.Merged[id] = result == null ? raw.Node : Merge(result, raw.Node);
    }

    private static IEnumerable<string> ParentIds(YamlMappingNode mapping)
    {
        return Child(mapping, "parent") switch
        {
            YamlScalarNode { Value: { Length: > 0 } one } => [one],
            YamlSequenceNode many => many.Children.OfType<YamlScalarNode>().Select(s => s.Value!).Where(s => s != null),
            _ => [],
        };
    }

    /// <summary>Child keys override parent keys; nested mappings merge; "components" lists merge by component type.</summary>
    private static YamlMappingNode Merge(YamlMappingNode parent, YamlMappingNode child)
    {
        var entries = new List<KeyValuePair<YamlNode, YamlNode>>();
        var index = new Dictionary<string, int>();
        foreach (var pair in parent.Children.Concat(child.Children))
        {
            var key = (pair.Key as YamlScalarNode)?.Value ?? pair.Key.ToString();
            if (!index.TryGetValue(key, out var i))
            {
                index[key] = entries.Count;
                entries.Add(pair);
                continue;
            }

            var old = entries[i].Value;
            var merged = (old, pair.Value) switch
            {
                (YamlMappingNode a, YamlMappingNode b) => Merge(a, b),
                (YamlSequenceNode a, YamlSequenceNode b) when key == "components" => MergeComponents(a, b),
                _ => pair.Value,
            };
            entries[i] = new KeyValuePair<YamlNode, YamlNode>(entries[i].Key, merged);
        }

        return new YamlMappingNode(entries);
    }

    private static YamlSequenceNode MergeComponents(YamlSequenceNode parent, YamlSequenceNode child)
    {
        var items = parent.Children.ToList();
        foreach (var item in child.Children)
        {
            var name = item is YamlMappingNode m ? Scalar(m, "type") : null;
            var i = name == null ? -1 : items.FindIndex(p => p is YamlMappingNode pm && Scalar(pm, "type") == name);
            if (i < 0)
                items.Add(item);
            else
                items[i] = Merge((YamlMappingNode) items[i], (YamlMappingNode) item);
        }

        return new YamlSequenceNode(items);
    }

    private static YamlNode? Child(YamlMappingNode mapping, string key)
    {
        foreach (var (k, v) in mapping.Children)
        {
            if (k is YamlScalarNode s && s.Value == key)
                return v;
        }

        return null;
    }

    private static string? Scalar(YamlMappingNode mapping, string key) => (Child(mapping, key) as YamlScalarNode)?.Value;

    #endregion

    #region Lookup

    private Kind KindOf(Type type)
    {
        return _byType.TryGetValue(type, out var kind)
            ? kind
            : throw new InvalidOperationException($"{type} is not a registered prototype kind; was Initialize given its assembly?");
    }

    private static bool Indexable(IPrototype prototype) => prototype is not IInheritingPrototype { Abstract: true };

    public bool Resolve<T>(ProtoId<T>? id, [NotNullWhen(true)] out T? prototype) where T : class, IPrototype
        => TryIndex(id, out prototype);

    public bool Resolve<T>(ProtoId<T> id, [NotNullWhen(true)] out T? prototype) where T : class, IPrototype
        => TryIndex(id, out prototype);

    public bool TryIndex<T>(string id, [NotNullWhen(true)] out T? prototype) where T : class, IPrototype
    {
        prototype = KindOf(typeof(T)).Instances.TryGetValue(id, out var found) && Indexable(found) ? (T) found : null;
        return prototype != null;
    }

    public bool TryIndex<T>(ProtoId<T> id, [NotNullWhen(true)] out T? prototype) where T : class, IPrototype
        => TryIndex(id.Id, out prototype);

    public bool TryIndex<T>([NotNullWhen(true)] ProtoId<T>? id, [NotNullWhen(true)] out T? prototype) where T : class, IPrototype
    {
        prototype = null;
        return id != null && TryIndex(id.Value.Id, out prototype);
    }

    public bool TryIndex(EntProtoId id, [NotNullWhen(true)] out EntityPrototype? prototype)
        => TryIndex<EntityPrototype>(id.Id, out prototype);

    public bool TryIndex([NotNullWhen(true)] EntProtoId? id, [NotNullWhen(true)] out EntityPrototype? prototype)
    {
        prototype = null;
        return id != null && TryIndex<EntityPrototype>(id.Value.Id, out prototype);
    }

    public T Index<T>(string id) where T : class, IPrototype
        => TryIndex<T>(id, out var prototype) ? prototype : throw new UnknownPrototypeException(id, typeof(T));

    public T Index<T>(ProtoId<T> id) where T : class, IPrototype => Index<T>(id.Id);

    public EntityPrototype Index(EntProtoId id) => Index<EntityPrototype>(id.Id);

    public bool HasIndex<T>(string id) where T : class, IPrototype => TryIndex<T>(id, out _);

    public bool HasIndex<T>(ProtoId<T> id) where T : class, IPrototype => TryIndex<T>(id.Id, out _);

    public bool HasIndex(EntProtoId id) => TryIndex<EntityPrototype>(id.Id, out _);

    public IEnumerable<T> EnumeratePrototypes<T>() where T : class, IPrototype
        => EnumeratePrototypes(typeof(T)).Cast<T>();

    public IEnumerable<IPrototype> EnumeratePrototypes(Type kind)
        => KindOf(kind).Instances.Values.Where(Indexable).ToList();

    public IEnumerable<(string id, T prototype)> EnumerateAllParents<T>(string id, bool includeSelf = false)
        where T : class, IPrototype, IInheritingPrototype
    {
        var kind = KindOf(typeof(T));
        if (!kind.Instances.TryGetValue(id, out var start))
            throw new UnknownPrototypeException(id, typeof(T));

        var seen = new HashSet<string> { id };
        var queue = new Queue<T>();
        queue.Enqueue((T) start);
        if (includeSelf)
            yield return (id, (T) start);
        while (queue.TryDequeue(out var current))
        {
            foreach (var parent in current.Parents ?? [])
            {
                if (!seen.Add(parent))
                    continue;
                if (!kind.Instances.TryGetValue(parent, out var found))
                    throw new UnknownPrototypeException(parent, typeof(T));
                queue.Enqueue((T) found);
                yield return (parent, (T) found);
            }
        }
    }

    public IEnumerable<string> GetPrototypeKinds() => _kinds.Keys.ToList();

    public Type GetKindType(string kind) => _kinds[kind].Type;

    public bool TryGetKindFrom(Type type, [NotNullWhen(true)] out string? kind)
    {
        kind = _byType.TryGetValue(type, out var found) ? found.Name : null;
        return kind != null;
    }

    public int Count<T>() where T : class, IPrototype => KindOf(typeof(T)).Instances.Values.Count(Indexable);

    #endregion
}
