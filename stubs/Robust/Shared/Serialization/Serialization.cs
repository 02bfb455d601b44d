// Stand-in for the engine's serialization basics: Robust.Shared.Serialization.
namespace Robust.Shared.Serialization;

/// <summary>Marks a type as sent over the network. Nothing is sent here; it only marks.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
public sealed class NetSerializableAttribute : Attribute;

/// <summary>Implemented by data definitions that need work done after being read.</summary>
public interface ISerializationHooks
{
    void AfterDeserialization() { }
}
