// Stand-in for the engine's YAML node wrappers: Robust.Shared.Serialization.Markdown.*; each wraps a YamlDotNet node.
using YamlDotNet.RepresentationModel;

namespace Robust.Shared.Serialization.Markdown
{
    public abstract class DataNode(YamlNode yaml)
    {
        public YamlNode Yaml { get; } = yaml;
        public bool IsNull => Yaml is YamlScalarNode { Value: null or "null" or "~" };

        public static DataNode Wrap(YamlNode yaml) => yaml switch
        {
            YamlMappingNode m => new Mapping.MappingDataNode(m),
            YamlSequenceNode s => new Sequence.SequenceDataNode(s),
            _ => new Value.ValueDataNode((YamlScalarNode) yaml),
        };
    }
}

namespace Robust.Shared.Serialization.Markdown.Mapping
{
    public sealed class MappingDataNode(YamlMappingNode yaml) : DataNode(yaml)
    {
        public MappingDataNode() : this(new YamlMappingNode()) { }

        public new YamlMappingNode Yaml => (YamlMappingNode) base.Yaml;

        public bool TryGet(string key, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out DataNode? node)
        {
            node = Yaml.Children.TryGetValue(new YamlScalarNode(key), out var child) ? Wrap(child) : null;
            return node != null;
        }

        public bool TryGetValue(string key, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out DataNode? node) => TryGet(key, out node);
        public bool Has(string key) => Yaml.Children.ContainsKey(new YamlScalarNode(key));
        public void Add(string key, DataNode node) => Yaml.Add(key, node.Yaml);
    }
}

namespace Robust.Shared.Serialization.Markdown.Sequence
{
    public sealed class SequenceDataNode(YamlSequenceNode yaml) : DataNode(yaml);
}

namespace Robust.Shared.Serialization.Markdown.Value
{
    public sealed class ValueDataNode(YamlScalarNode yaml) : DataNode(yaml)
    {
        public ValueDataNode(string? value) : this(new YamlScalarNode(value)) { }
        public string Value => ((YamlScalarNode) Yaml).Value ?? "";
    }
}

namespace Robust.Shared.Serialization.Markdown.Validation
{
    /// <summary>Whether a node reads as its type, and why not.</summary>
    public sealed class ValidationNode(bool valid, string? error = null)
    {
        /// <summary>
        /// In this stub, validity is a flag given at construction, whereas the engine uses separate
        /// validated and error node types.
        /// </summary>
        public bool Valid { get; } = valid;
        public string? Error { get; } = error;
    }
}
