// Stand-in for the engine's serialization errors: Robust.Shared.Serialization.Manager.Exceptions.
namespace Robust.Shared.Serialization.Manager.Exceptions;

/// <summary>YAML that cannot be read into the requested type, or a required field that is missing.</summary>
public sealed class InvalidMappingException(string message, Exception? inner = null) : Exception(message, inner);

public sealed class NullNotAllowedException() : Exception("A null value was given for a field that does not allow null.");

public sealed class RequiredFieldNotMappedException(Type fieldType, string field, Type dataDefinition) : Exception($"Required field {field} ({fieldType.Name}) of {dataDefinition} is not mapped.");
