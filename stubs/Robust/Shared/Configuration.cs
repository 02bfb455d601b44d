// Stand-in for the engine's config vars: Robust.Shared.Configuration.
using System.Globalization;
using System.Reflection;

namespace Robust.Shared.Configuration;

[Flags]
public enum CVar
{
    NONE = 0,
    ARCHIVE = 1,
    REPLICATED = 2,
    SERVER = 4,
    CLIENT = 8,
    CONFIDENTIAL = 16,
    SERVERONLY = 32,
    CLIENTONLY = 64,
    CHEAT = 128,
    NOT_CONNECTED = 256,
}

/// <summary>Marks a static class whose static <see cref="CVarDef{T}"/> fields are registered at start.</summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class CVarDefsAttribute : Attribute;

public abstract class CVarDef(string name, object defaultValue, CVar flags, string? desc)
{
    public string Name { get; } = name;
    public object DefaultValue { get; } = defaultValue;
    public CVar Flags { get; } = flags;
    public string? Desc { get; } = desc;

    public static CVarDef<T> Create<T>(string name, T defaultValue, CVar flag = CVar.NONE, string? desc = null) where T : notnull
        => new(name, defaultValue, flag, desc);
}

public sealed class CVarDef<T>(string name, T defaultValue, CVar flags, string? desc)
    : CVarDef(name, defaultValue, flags, desc) where T : notnull
{
    public new T DefaultValue => (T) base.DefaultValue;
}

public interface IConfigurationManager
{
    void RegisterCVar<T>(string name, T defaultValue, CVar flags = CVar.NONE, Action<T>? onValueChanged = null) where T : notnull;
    T GetCVar<T>(string name);
    T GetCVar<T>(CVarDef<T> def) where T : notnull;
    void SetCVar(string name, object value);
    void SetCVar<T>(CVarDef<T> def, T value) where T : notnull;
    void OnValueChanged<T>(CVarDef<T> def, Action<T> onValueChanged, bool invokeImmediately = false) where T : notnull;
    void OnValueChanged<T>(string name, Action<T> onValueChanged, bool invokeImmediately = false) where T : notnull;
    void UnsubValueChanged<T>(CVarDef<T> def, Action<T> onValueChanged) where T : notnull;
}

public sealed class ConfigurationManager : IConfigurationManager
{
    private sealed class Entry(Type type, object value)
    {
        public readonly Type Type = type;
        public object Value = value;
        public readonly List<Delegate> Handlers = new();
    }

    private readonly Dictionary<string, Entry> _cvars = new();

    /// <summary>Values given before their cvar is registered, e.g. from the command line.</summary>
    private readonly Dictionary<string, string> _overrides = new();

    /// <summary>Registers every cvar of the [CVarDefs] classes in the assembly.</summary>
    public void LoadCVarsFromAssembly(Assembly assembly)
    {
        foreach (var type in assembly.GetTypes().Where(t => t.IsDefined(typeof(CVarDefsAttribute))))
        {
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.GetValue(null) is not CVarDef def || _cvars.ContainsKey(def.Name))
                    continue;
                Register(def.Name, def.DefaultValue.GetType(), def.DefaultValue);
            }
        }
    }

    /// <summary>Sets a value by name from text; applied on registration when the cvar is not known yet.</summary>
    public void OverrideDefault(string name, string value)
    {
        if (_cvars.TryGetValue(name, out var entry))
            Set(name, entry, Parse(entry.Type, value));
        else
            _overrides[name] = value;
    }

    private void Register(string name, Type type, object value)
    {
        var entry = new Entry(type, value);
        _cvars[name] = entry;
        if (_overrides.Remove(name, out var text))
            entry.Value = Parse(type, text);
    }

    private static object Parse(Type type, string text)
    {
        if (type.IsEnum)
            return Enum.Parse(type, text, true);
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The flags are ignored here, as they are for fields loaded by LoadCVarsFromAssembly, so no
    /// cvar is saved to a config file, replicated to clients or hidden; the engine does act on
    /// flags such as ARCHIVE, REPLICATED and CONFIDENTIAL.
    /// </summary>
    public void RegisterCVar<T>(string name, T defaultValue, CVar flags = CVar.NONE, Action<T>? onValueChanged = null) where T : notnull
    {
        if (!_cvars.ContainsKey(name))
            Register(name, typeof(T), defaultValue);
        if (onValueChanged != null)
            _cvars[name].Handlers.Add(onValueChanged);
    }

    private Entry Get(string name)
    {
        return _cvars.TryGetValue(name, out var entry) ? entry : throw new InvalidConfigurationException($"Unknown cvar {name}");
    }

    public T GetCVar<T>(string name) => (T) Get(name).Value;

    public T GetCVar<T>(CVarDef<T> def) where T : notnull => GetCVar<T>(def.Name);

    public void SetCVar(string name, object value)
    {
        var entry = Get(name);
        Set(name, entry, value is string s && entry.Type != typeof(string) ? Parse(entry.Type, s) : value);
    }

    private static void Set(string name, Entry entry, object value)
    {
        if (Equals(entry.Value, value))
            return;
        entry.Value = value;
        foreach (var handler in entry.Handlers.ToArray())
            handler.DynamicInvoke(value);
    }

    public void SetCVar<T>(CVarDef<T> def, T value) where T : notnull => SetCVar(def.Name, value);

    public void OnValueChanged<T>(CVarDef<T> def, Action<T> onValueChanged, bool invokeImmediately = false) where T : notnull
        => OnValueChanged(def.Name, onValueChanged, invokeImmediately);

    public void OnValueChanged<T>(string name, Action<T> onValueChanged, bool invokeImmediately = false) where T : notnull
    {
        var entry = Get(name);
        entry.Handlers.Add(onValueChanged);
        if (invokeImmediately)
            onValueChanged((T) entry.Value);
    }

    public void UnsubValueChanged<T>(CVarDef<T> def, Action<T> onValueChanged) where T : notnull
        => Get(def.Name).Handlers.Remove(onValueChanged);
}

public sealed class InvalidConfigurationException(string message) : Exception(message);
