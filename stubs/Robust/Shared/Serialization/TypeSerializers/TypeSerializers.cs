// Stand-in for the engine's custom type serializers: Robust.Shared.Serialization.TypeSerializers.
using System.Globalization;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Exceptions;
using Robust.Shared.Serialization.TypeSerializers.Interfaces;
using YamlDotNet.RepresentationModel;

namespace Robust.Shared.Serialization.TypeSerializers.Interfaces
{
    /// <summary>
    /// A custom serializer, named by <c>[DataField(customTypeSerializer: typeof(...))]</c>:
    /// reads a <typeparamref name="TType"/> from a node that must be a <typeparamref name="TNode"/>.
    /// </summary>
    public interface ITypeReader<TType, TNode> where TNode : YamlNode
    {
        TType Read(ISerializationManager serializationManager, TNode node);
    }
}

namespace Robust.Shared.Serialization.TypeSerializers.Implementations.Custom
{
    /// <summary>A time offset: a number of seconds, or "1.5s", "2m", "100ms", "1h", "hh:mm:ss".</summary>
    public sealed class TimeOffsetSerializer : ITypeReader<TimeSpan, YamlScalarNode>
    {
        public TimeSpan Read(ISerializationManager serializationManager, YamlScalarNode node)
        {
            if (TryParse(node.Value ?? "", out var time))
                return time;
            throw new InvalidMappingException($"Line {node.Start.Line}: '{node.Value}' is not a time span.");
        }

        public static bool TryParse(string text, out TimeSpan time)
        {
            text = text.Trim();
            var inv = CultureInfo.InvariantCulture;
            if (text.Contains(':'))
                return TimeSpan.TryParse(text, inv, out time);

            (string suffix, double scale)[] units = [("ms", 0.001), ("s", 1), ("m", 60), ("h", 3600), ("d", 86400), ("", 1)];
            foreach (var (suffix, scale) in units)
            {
                if (!text.EndsWith(suffix, StringComparison.Ordinal))
                    continue;
                if (double.TryParse(text[..^suffix.Length], NumberStyles.Float, inv, out var number))
                {
                    time = TimeSpan.FromSeconds(number * scale);
                    return true;
                }
            }

            time = default;
            return false;
        }
    }
}

namespace Robust.Shared.Serialization.TypeSerializers.Implementations.Custom.Prototype
{
    /// <summary>A prototype id held as a plain string. The id is not checked against loaded prototypes.</summary>
    public sealed class PrototypeIdSerializer<T> : ITypeReader<string, YamlScalarNode> where T : class, IPrototype
    {
        public string Read(ISerializationManager serializationManager, YamlScalarNode node) => node.Value ?? "";
    }
}
