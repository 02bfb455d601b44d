// Stand-in for the engine's serialization manager: Robust.Shared.Serialization.Manager. Reads YamlDotNet nodes into objects by reflection.
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Numerics;
using System.Reflection;
using System.Runtime.CompilerServices;
using Robust.Shared.Audio;
using Robust.Shared.Maths;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.Manager.Exceptions;
using Robust.Shared.Serialization.Markdown;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.Serialization.Markdown.Value;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;
using Robust.Shared.Serialization.TypeSerializers.Interfaces;
using Robust.Shared.Utility;
using YamlDotNet.RepresentationModel;

namespace Robust.Shared.Serialization.Manager;

public interface ISerializationManager
{
    /// <summary>Reads a value of <paramref name="type"/>; a null scalar gives null for nullable and reference types.</summary>
    object? Read(Type type, YamlNode node);

    T Read<T>(YamlNode node);

    /// <summary>Sets each data field whose key is in <paramref name="node"/> on <paramref name="target"/>; other keys are ignored.</summary>
    void Populate(object target, YamlMappingNode node);

    /// <summary>Deep copy of data definitions, arrays and collections; other objects are shared.</summary>
    T CreateCopy<T>(T source);

    /// <summary>Copies through a registered custom copier; none is registered, so generated code copies field by field.</summary>
    bool TryCustomCopy<T>(T source, ref T target, SerializationHookContext hookCtx, bool alwaysCallSerializer = false, ISerializationContext? context = null);

    T Read<T>(DataNode node, SerializationHookContext hookCtx = default, ISerializationContext? context = null);

    DataNode WriteValue<T>(T value, bool alwaysWrite = false, ISerializationContext? context = null);

    ValidationNode ValidateNode<T>(DataNode node, ISerializationContext? context = null);
}

public sealed class SerializationManager : ISerializationManager
{
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    private static readonly ConcurrentDictionary<Type, DataField[]> FieldCache = new();
    private static readonly ConcurrentDictionary<Type, bool> DefinitionCache = new();
    private static readonly ConcurrentDictionary<(Type, string), Type> TagTypeCache = new();
    private static readonly ConcurrentDictionary<Type, object> Serializers = new();

    public object? Read(Type type, YamlNode node)
    {
        var underlying = Nullable.GetUnderlyingType(type);
        if (IsNull(node) && (underlying != null || !type.IsValueType))
            return null;
        type = underlying ?? type;

        if (typeof(YamlNode).IsAssignableFrom(type))
            return type.IsInstanceOfType(node) ? node : throw Fail(node, $"expected a {type.Name}, got a {node.NodeType} node");

        if (typeof(SpriteSpecifier).IsAssignableFrom(type))
            return Check(type, ReadSprite(node), node);
        if (typeof(SoundSpecifier).IsAssignableFrom(type))
            return Check(type, ReadSound(node), node);
        if (type == typeof(ComponentRegistry))
            return ReadComponents(node);
        if (type.IsEnum)
            return ReadEnum(type, node);
        if (type == typeof(Enum))
            return ReadAnyEnum(node);

        if (node is YamlScalarNode scalar && GetTypeTag(node) == null)
            return ReadScalar(type, scalar);

        if (TryReadCollection(type, node, out var collection))
            return collection;

        return ReadDataDefinition(type, node);
    }

    public T Read<T>(YamlNode node) => (T) Read(typeof(T), node)!;

    public void Populate(object target, YamlMappingNode node) => PopulateCore(target, node, false);

    public T CreateCopy<T>(T source) => (T) Copy(source)!;

    public bool TryCustomCopy<T>(T source, ref T target, SerializationHookContext hookCtx, bool alwaysCallSerializer = false, ISerializationContext? context = null) => false;

    /// <summary>
    /// hookCtx and context are never read: the node's YAML goes straight to Read, so no
    /// serialization context reaches a custom serializer, as it would in the engine.
    /// </summary>
    public T Read<T>(DataNode node, SerializationHookContext hookCtx = default, ISerializationContext? context = null) => Read<T>(node.Yaml);

    /// <summary>
    /// Always gives a single scalar from ToString, even for data definitions and collections, which
    /// the engine writes as mappings and sequences; alwaysWrite and context are not read.
    /// </summary>
    public DataNode WriteValue<T>(T value, bool alwaysWrite = false, ISerializationContext? context = null)
        => new ValueDataNode(value is IFormattable f ? f.ToString(null, Inv) : value?.ToString());

    /// <summary>
    /// Validity here means a full Read succeeds, and the result is a pass or one message; the
    /// engine checks the node against the type without building the value. Failures other than the
    /// three caught kinds escape as exceptions.
    /// </summary>
    public ValidationNode ValidateNode<T>(DataNode node, ISerializationContext? context = null)
    {
        try
        {
            Read<T>(node.Yaml);
            return new ValidationNode(true);
        }
        catch (Exception e) when (e is InvalidMappingException or FormatException or InvalidCastException)
        {
            return new ValidationNode(false, e.Message);
        }
    }

    #region Scalars

    private static bool IsNull(YamlNode node)
    {
        return node is YamlScalarNode { Tag.IsEmpty: true } s
               && s.Style is YamlDotNet.Core.ScalarStyle.Plain or YamlDotNet.Core.ScalarStyle.Any
               && s.Value is null or "" or "~" or "null" or "Null" or "NULL";
    }

    private static object ReadScalar(Type type, YamlScalarNode node)
    {
        var text = node.Value ?? "";
        if (type == typeof(string))
            return text;
        if (type == typeof(TimeSpan))
            return TimeOffsetSerializer.TryParse(text, out var time) ? time : throw Fail(node, $"'{text}' is not a time span");
        if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4))
        {
            var f = ParseFloats(node, type == typeof(Vector2) ? 2 : type == typeof(Vector3) ? 3 : 4);
            return f.Length switch
            {
                2 => new Vector2(f[0], f[1]),
                3 => new Vector3(f[0], f[1], f[2]),
                _ => new Vector4(f[0], f[1], f[2], f[3]),
            };
        }

        if (type == typeof(Vector2i))
        {
            var f = ParseFloats(node, 2);
            if (f[0] != MathF.Floor(f[0]) || f[1] != MathF.Floor(f[1]))
                throw Fail(node, $"'{text}' is not a pair of integers");
            return new Vector2i((int) f[0], (int) f[1]);
        }

        if (type == typeof(Color))
            return ReadColor(node, text);

        return ParseByConversion(type, node, text);
    }

    private static float[] ParseFloats(YamlScalarNode node, int count)
    {
        var parts = (node.Value ?? "").Split(',', StringSplitOptions.TrimEntries);
        var result = new float[count];
        if (parts.Length != count)
            throw Fail(node, $"'{node.Value}' must have {count} comma-separated numbers");
        for (var i = 0; i < count; i++)
        {
            if (!float.TryParse(parts[i], NumberStyles.Float, Inv, out result[i]))
                throw Fail(node, $"'{parts[i]}' in '{node.Value}' is not a number");
        }

        return result;
    }

    private static Color ReadColor(YamlScalarNode node, string text)
    {
        if (!text.StartsWith('#'))
        {
            var named = typeof(Color).GetField(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (named?.FieldType == typeof(Color))
                return (Color) named.GetValue(null)!;
        }

        try
        {
            return Color.FromHex(text);
        }
        catch (FormatException)
        {
            throw Fail(node, $"'{text}' is not a colour (#RRGGBB, #RRGGBBAA or a name)");
        }
    }

    /// <summary>
    /// Any other type from a scalar: its static Parse (invariant culture first), else an implicit or explicit
    /// operator from string, double, float, decimal, long or int.
    /// </summary>
    private static object ParseByConversion(Type type, YamlScalarNode node, string text)
    {
        try
        {
            var parseInv = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, [typeof(string), typeof(IFormatProvider)]);
            if (parseInv != null && parseInv.ReturnType == type)
                return Invoke(parseInv, null, text, Inv)!;
            var parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, [typeof(string)]);
            if (parse != null && parse.ReturnType == type)
                return Invoke(parse, null, text)!;
        }
        catch (Exception e) when (e is FormatException or OverflowException or ArgumentException)
        {
            throw Fail(node, $"'{text}' is not a valid {type.Name}: {e.Message.TrimEnd('.')}");
        }

        var operators = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
            .Where(m => m.Name is "op_Implicit" or "op_Explicit" && m.ReturnType == type && m.GetParameters().Length == 1)
            .ToList();
        Type[] sources = [typeof(string), typeof(double), typeof(float), typeof(decimal), typeof(long), typeof(int)];
        foreach (var source in sources)
        {
            var op = operators.FirstOrDefault(m => m.GetParameters()[0].ParameterType == source);
            if (op == null)
                continue;
            object? arg = source == typeof(string) ? text : null;
            if (arg == null)
            {
                var sourceParse = source.GetMethod("TryParse", [typeof(string), typeof(NumberStyles), typeof(IFormatProvider), source.MakeByRefType()])!;
                var args = new object?[] { text, source == typeof(long) || source == typeof(int) ? NumberStyles.Integer : NumberStyles.Float, Inv, null };
                if (!(bool) sourceParse.Invoke(null, args)!)
                    continue;
                arg = args[3];
            }

            return Invoke(op, null, arg)!;
        }

        if (operators.Count > 0 || type.IsPrimitive)
            throw Fail(node, $"'{text}' is not a valid {type.Name}");
        throw Fail(node, $"cannot read {type.Name} from a scalar ('{text}')");
    }

    private static object ReadEnum(Type type, YamlNode node)
    {
        try
        {
            switch (node)
            {
                case YamlScalarNode scalar:
                    return Enum.Parse(type, scalar.Value ?? "", true);
                case YamlSequenceNode seq when type.IsDefined(typeof(FlagsAttribute), false):
                    ulong bits = 0;
                    foreach (var item in seq.Children)
                    {
                        if (item is not YamlScalarNode s)
                            throw Fail(item, $"expected a {type.Name} name");
                        bits |= Convert.ToUInt64(Enum.Parse(type, s.Value ?? "", true), Inv);
                    }

                    return Enum.ToObject(type, bits);
            }
        }
        catch (ArgumentException)
        {
            throw Fail(node, $"'{(node as YamlScalarNode)?.Value ?? node.ToString()}' is not a {type.Name}");
        }

        throw Fail(node, $"expected a {type.Name} name, got a {node.NodeType} node");
    }

    /// <summary>A value of any enum, named with its type: <c>enum.TypeName.Member</c>.</summary>
    private static object ReadAnyEnum(YamlNode node)
    {
        if (node is not YamlScalarNode { Value: { } text } || text.Split('.') is not ["enum", var typeName, var member])
            throw Fail(node, "expected an enum value as enum.TypeName.Member");
        var types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
            .Where(t => t.IsEnum && t.Name == typeName).Distinct().ToList();
        if (types.Count != 1)
            throw Fail(node, $"{types.Count} enum types are named '{typeName}'");
        return ReadEnum(types[0], new YamlScalarNode(member));
    }

    #endregion

    #region Collections

    private static readonly Type[] ListInterfaces =
        [typeof(IEnumerable<>), typeof(IReadOnlyList<>), typeof(IReadOnlyCollection<>), typeof(IList<>), typeof(ICollection<>)];

    private bool TryReadCollection(Type type, YamlNode node, out object? result)
    {
        result = null;
        if (type.IsArray)
        {
            var elem = type.GetElementType()!;
            var seq = AsSequence(node, type);
            var array = Array.CreateInstance(elem, seq.Children.Count);
            for (var i = 0; i < seq.Children.Count; i++)
                array.SetValue(Read(elem, seq.Children[i]), i);
            result = array;
            return true;
        }

        var concrete = type;
        if (type.IsInterface && type.IsGenericType)
        {
            var def = type.GetGenericTypeDefinition();
            var args = type.GetGenericArguments();
            if (def == typeof(IDictionary<,>) || def == typeof(IReadOnlyDictionary<,>))
                concrete = typeof(Dictionary<,>).MakeGenericType(args);
            else if (def == typeof(ISet<>) || def == typeof(IReadOnlySet<>))
                concrete = typeof(HashSet<>).MakeGenericType(args);
            else if (ListInterfaces.Contains(def))
                concrete = typeof(List<>).MakeGenericType(args);
        }

        if (concrete.IsInterface || concrete.IsAbstract || concrete.GetConstructor(Type.EmptyTypes) == null)
            return false;

        if (FindGenericInterface(concrete, typeof(IDictionary<,>)) is { } dictType)
        {
            if (node is not YamlMappingNode mapping)
                throw Fail(node, $"expected a mapping for {Describe(type)}, got a {node.NodeType} node");
            var (keyType, valueType) = (dictType.GetGenericArguments()[0], dictType.GetGenericArguments()[1]);
            var dict = Activator.CreateInstance(concrete)!;
            var indexer = dictType.GetProperty("Item")!;
            foreach (var (key, value) in mapping.Children)
                indexer.SetValue(dict, Read(valueType, value), [Read(keyType, key)]);
            result = dict;
            return true;
        }

        if (FindGenericInterface(concrete, typeof(ICollection<>)) is { } collType)
        {
            var seq = AsSequence(node, type);
            var elem = collType.GetGenericArguments()[0];
            var coll = Activator.CreateInstance(concrete)!;
            var add = collType.GetMethod("Add")!;
            foreach (var item in seq.Children)
                Invoke(add, coll, Read(elem, item));
            result = coll;
            return true;
        }

        return false;
    }

    private static YamlSequenceNode AsSequence(YamlNode node, Type type)
    {
        return node as YamlSequenceNode ?? throw Fail(node, $"expected a sequence for {Describe(type)}, got a {node.NodeType} node");
    }

    private static Type? FindGenericInterface(Type type, Type definition)
    {
        if (type.IsGenericType && type.GetGenericTypeDefinition() == definition)
            return type;
        return type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == definition);
    }

    #endregion

    #region Data definitions

    private object ReadDataDefinition(Type declared, YamlNode node)
    {
        var type = declared;
        var tag = GetTypeTag(node);
        if (tag != null)
            type = ResolveTagType(declared, tag, node);
        if (type.IsAbstract || type.IsInterface)
            throw Fail(node, $"{Describe(declared)} is abstract: give the concrete type with a !type:Name tag");
        if (!IsDataDefinition(type))
            throw Fail(node, $"cannot read {Describe(type)} from a {node.NodeType} node");

        var mapping = node switch
        {
            YamlMappingNode m => m,
            YamlScalarNode { Value: null or "" } when tag != null => new YamlMappingNode(),
            _ => throw Fail(node, $"expected a mapping for {Describe(type)}, got a {node.NodeType} node"),
        };

        var obj = CreateInstance(type);
        PopulateCore(obj, mapping, true);
        return obj;
    }

    private void PopulateCore(object target, YamlMappingNode node, bool checkRequired)
    {
        var type = target.GetType();
        var values = new Dictionary<string, YamlNode>();
        foreach (var (key, value) in node.Children)
        {
            if (key is YamlScalarNode { Value: { } k })
                values[k] = value;
        }

        foreach (var field in GetDataFields(type))
        {
            if (field.Kind == FieldKind.Include)
            {
                var inner = field.Get(target) ?? CreateInstance(field.Type);
                PopulateCore(inner, node, checkRequired);
                field.Set(target, inner);
                continue;
            }

            if (!values.TryGetValue(field.Tag, out var valueNode))
            {
                if (checkRequired && field.Required)
                    throw Fail(node, $"{type.Name} is missing required data field '{field.Tag}' ({field.Member.Name})");
                continue;
            }

            field.Set(target, ReadField(field, valueNode));
        }

        (target as ISerializationHooks)?.AfterDeserialization();
    }

    private object? ReadField(DataField field, YamlNode node)
    {
        if (field.Serializer != null)
        {
            if (IsNull(node) && (!field.Type.IsValueType || Nullable.GetUnderlyingType(field.Type) != null))
                return null;
            return ReadWithSerializer(field.Serializer, field.Type, node);
        }

        // "parent: X" is short for "parent: [X]".
        if (field.Kind == FieldKind.Parent && field.Type != typeof(string) && node is YamlScalarNode scalar && !IsNull(node))
            return Read(field.Type, new YamlSequenceNode(scalar));

        return Read(field.Type, node);
    }

    private object? ReadWithSerializer(Type serializerType, Type target, YamlNode node)
    {
        target = Nullable.GetUnderlyingType(target) ?? target;
        var readers = serializerType.GetInterfaces()
            .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ITypeReader<,>))
            .ToList();
        var reader = readers.FirstOrDefault(i => i.GetGenericArguments()[0] == target)
                     ?? readers.FirstOrDefault(i => target.IsAssignableFrom(i.GetGenericArguments()[0]))
                     ?? throw new InvalidOperationException($"{serializerType.Name} does not implement ITypeReader<{target.Name}, ...>.");

        var nodeType = reader.GetGenericArguments()[1];
        if (!nodeType.IsInstanceOfType(node))
            throw Fail(node, $"{serializerType.Name} expects a {nodeType.Name}, got a {node.NodeType} node");

        var serializer = Serializers.GetOrAdd(serializerType, t => Activator.CreateInstance(t, true)!);
        return Invoke(reader.GetMethod("Read")!, serializer, this, node);
    }

    private static string? GetTypeTag(YamlNode node)
    {
        if (node.Tag.IsEmpty)
            return null;
        var tag = node.Tag.Value;
        return tag.StartsWith("!type:", StringComparison.Ordinal) ? tag["!type:".Length..] : null;
    }

    private static Type ResolveTagType(Type declared, string name, YamlNode node)
    {
        if (TagTypeCache.TryGetValue((declared, name), out var cached))
            return cached;

        var matches = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(LoadableTypes)
            .Where(t => t.Name == name && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && declared.IsAssignableFrom(t))
            .Distinct()
            .ToList();
        if (matches.Count == 0)
            throw Fail(node, $"no type named '{name}' that is a {Describe(declared)}");
        if (matches.Count > 1)
            throw Fail(node, $"'{name}' is ambiguous for {Describe(declared)}: {string.Join(", ", matches.Select(t => t.FullName))}");
        return TagTypeCache[(declared, name)] = matches[0];
    }

    private static IEnumerable<Type> LoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.Where(t => t != null)!;
        }
    }

    /// <summary>
    /// Marked [DataDefinition] or [DataRecord], a prototype, a component, deriving from or implementing
    /// a type marked [ImplicitDataDefinitionForInheritors], or simply having data fields.
    /// </summary>
    internal static bool IsDataDefinition(Type type) => DefinitionCache.GetOrAdd(type, t =>
    {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            return false;
        if (t.IsDefined(typeof(DataDefinitionAttribute), false) || t.IsDefined(typeof(DataRecordAttribute), false))
            return true;
        if (typeof(IPrototype).IsAssignableFrom(t) || typeof(Robust.Shared.GameObjects.IComponent).IsAssignableFrom(t))
            return true;
        for (var b = t; b != null; b = b.BaseType)
        {
            if (b.IsDefined(typeof(ImplicitDataDefinitionForInheritorsAttribute), false))
                return true;
        }

        return t.GetInterfaces().Any(i => i.IsDefined(typeof(ImplicitDataDefinitionForInheritorsAttribute), false))
               || GetDataFields(t).Length > 0;
    });

    private static object CreateInstance(Type type)
    {
        if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null)
            return Activator.CreateInstance(type, true)!;
        return RuntimeHelpers.GetUninitializedObject(type);
    }

    #endregion

    #region Data fields

    internal enum FieldKind
    {
        Data,
        Id,
        Parent,
        Abstract,
        Include,
    }

    internal sealed class DataField(MemberInfo member, Type type, string tag, FieldKind kind, bool required, Type? serializer)
    {
        public MemberInfo Member { get; } = member;
        public Type Type { get; } = type;
        public string Tag { get; } = tag;
        public FieldKind Kind { get; } = kind;
        public bool Required { get; } = required;
        public Type? Serializer { get; } = serializer;
        public bool NeverPush { get; } = member.IsDefined(typeof(NeverPushInheritanceAttribute));

        public object? Get(object target) => Member switch
        {
            FieldInfo f => f.GetValue(target),
            PropertyInfo p => p.GetValue(target),
            _ => null,
        };

        public void Set(object target, object? value)
        {
            switch (Member)
            {
                case FieldInfo f:
                    f.SetValue(target, value);
                    return;
                case PropertyInfo p when p.GetSetMethod(true) is { } setter:
                    Invoke(setter, target, value);
                    return;
                case PropertyInfo p:
                    var backing = p.DeclaringType!.GetField($"<{p.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)
                                  ?? throw new InvalidOperationException($"{p.DeclaringType.Name}.{p.Name} has no setter to read '{Tag}' into.");
                    backing.SetValue(target, value);
                    return;
            }
        }
    }

    /// <summary>The data fields of a type, its own first, then its bases'; a tag taken by a derived type hides the base's.</summary>
    internal static DataField[] GetDataFields(Type type) => FieldCache.GetOrAdd(type, static type =>
    {
        var result = new List<DataField>();
        var tags = new HashSet<string>();
        var isRecord = type.IsDefined(typeof(DataRecordAttribute), false);
        for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
        {
            foreach (var member in t.GetMembers(Members))
            {
                Type memberType;
                if (member is FieldInfo field)
                    memberType = field.FieldType;
                else if (member is PropertyInfo prop && prop.GetIndexParameters().Length == 0)
                    memberType = prop.PropertyType;
                else
                    continue;

                var data = member.GetCustomAttribute<DataFieldAttribute>();
                DataField? entry = null;
                if (member.IsDefined(typeof(IdDataFieldAttribute)))
                    entry = new DataField(member, memberType, "id", FieldKind.Id, false, null);
                else if (member.GetCustomAttribute<ParentDataFieldAttribute>() is { } parent)
                    entry = new DataField(member, memberType, "parent", FieldKind.Parent, false, parent.CustomTypeSerializer);
                else if (member.IsDefined(typeof(AbstractDataFieldAttribute)))
                    entry = new DataField(member, memberType, "abstract", FieldKind.Abstract, false, null);
                else if (member.IsDefined(typeof(IncludeDataFieldAttribute)))
                    entry = new DataField(member, memberType, "", FieldKind.Include, false, null);
                else if (data != null)
                    entry = new DataField(member, memberType, data.Tag ?? LowerFirst(member.Name), FieldKind.Data, data.Required, data.CustomTypeSerializer);
                else if (isRecord && t == type && member is PropertyInfo { GetMethod.IsPublic: true } recordProp && recordProp.GetSetMethod(true) != null)
                    entry = new DataField(member, memberType, LowerFirst(member.Name), FieldKind.Data, false, null);

                if (entry != null && (entry.Kind == FieldKind.Include || tags.Add(entry.Tag)))
                    result.Add(entry);
            }
        }

        return result.ToArray();
    });

    internal static string LowerFirst(string name) => name.Length == 0 ? name : char.ToLowerInvariant(name[0]) + name[1..];

    #endregion

    #region Specifiers

    private SpriteSpecifier ReadSprite(YamlNode node)
    {
        switch (node)
        {
            case YamlScalarNode scalar:
                return new SpriteSpecifier.Texture(scalar.Value ?? "");
            case YamlMappingNode mapping:
                var sprite = ScalarValue(mapping, "sprite");
                var state = ScalarValue(mapping, "state");
                if (sprite != null && state != null)
                    return new SpriteSpecifier.Rsi(sprite, state);
                throw Fail(node, "a sprite mapping needs both 'sprite' and 'state'");
            default:
                throw Fail(node, $"expected a texture path or {{sprite, state}} mapping, got a {node.NodeType} node");
        }
    }

    private SoundSpecifier ReadSound(YamlNode node)
    {
        switch (node)
        {
            case YamlScalarNode scalar:
                return new SoundPathSpecifier(scalar.Value ?? "");
            case YamlMappingNode mapping:
                AudioParams? audio = Child(mapping, "params") is { } p ? Read<AudioParams>(p) : null;
                if (ScalarValue(mapping, "path") is { } path)
                    return new SoundPathSpecifier(path, audio);
                if (ScalarValue(mapping, "collection") is { } coll)
                    return new SoundCollectionSpecifier(coll, audio);
                throw Fail(node, "a sound mapping needs 'path' or 'collection'");
            default:
                throw Fail(node, $"expected a sound path or mapping, got a {node.NodeType} node");
        }
    }

    private static ComponentRegistry ReadComponents(YamlNode node)
    {
        var registry = new ComponentRegistry();
        foreach (var item in AsSequence(node, typeof(ComponentRegistry)).Children)
        {
            if (item is not YamlMappingNode mapping || ScalarValue(mapping, "type") is not { } name)
                throw Fail(item, "each component must be a mapping with 'type: Name'");
            if (!registry.TryAdd(name, new EntityPrototype.ComponentRegistryEntry(mapping)))
                throw Fail(item, $"component '{name}' is listed twice");
        }

        return registry;
    }

    private static string? ScalarValue(YamlMappingNode mapping, string key) => (Child(mapping, key) as YamlScalarNode)?.Value;

    private static YamlNode? Child(YamlMappingNode mapping, string key)
    {
        foreach (var (k, v) in mapping.Children)
        {
            if (k is YamlScalarNode s && s.Value == key)
                return v;
        }

        return null;
    }

    #endregion

    #region Copy

    private static object? Copy(object? source)
    {
        if (source == null)
            return null;
        var type = source.GetType();
        if (type.IsPrimitive || type.IsEnum || source is string or decimal or YamlNode or Type || type.IsDefined(typeof(CopyByRefAttribute), true))
            return source;

        if (source is Array array)
        {
            var copy = Array.CreateInstance(type.GetElementType()!, array.Length);
            for (var i = 0; i < array.Length; i++)
                copy.SetValue(Copy(array.GetValue(i)), i);
            return copy;
        }

        if (IsDataDefinition(type))
        {
            var copy = CreateInstance(type);
            foreach (var field in GetDataFields(type))
                field.Set(copy, Copy(field.Get(source)));
            return copy;
        }

        if (type.GetConstructor(Type.EmptyTypes) == null)
            return source;

        if (source is IDictionary dict)
        {
            var copy = (IDictionary) Activator.CreateInstance(type)!;
            foreach (DictionaryEntry entry in dict)
                copy[Copy(entry.Key)!] = Copy(entry.Value);
            return copy;
        }

        if (FindGenericInterface(type, typeof(ICollection<>)) is { } collType)
        {
            var copy = Activator.CreateInstance(type)!;
            var add = collType.GetMethod("Add")!;
            foreach (var item in (IEnumerable) source)
                Invoke(add, copy, Copy(item));
            return copy;
        }

        return source;
    }

    #endregion

    private static object? Invoke(MethodInfo method, object? target, params object?[] args)
    {
        return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    private static object Check(Type type, object value, YamlNode node)
    {
        return type.IsInstanceOfType(value) ? value : throw Fail(node, $"expected a {type.Name}, got a {value.GetType().Name}");
    }

    private static string Describe(Type type)
    {
        if (!type.IsGenericType)
            return type.Name;
        return $"{type.Name[..type.Name.IndexOf('`')]}<{string.Join(", ", type.GetGenericArguments().Select(Describe))}>";
    }

    private static InvalidMappingException Fail(YamlNode node, string message)
    {
        return new InvalidMappingException($"Line {node.Start.Line}, column {node.Start.Column}: {message}.");
    }
}
