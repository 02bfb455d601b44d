// Stand-in for the engine's serialization errors: Robust.Shared.Serialization.Manager.Exceptions.
namespace Robust.Shared.Serialization.Manager.Exceptions;

/// <summary>YAML that cannot be read into the requested type, or a required field that is missing.</summary>
public sealed class InvalidMappingException(string message, Exception? inner = null) : Exception(message, inner);
