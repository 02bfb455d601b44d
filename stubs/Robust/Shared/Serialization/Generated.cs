// Stand-in for the engine's serialization-generator surface: Robust.Shared.Serialization and Manager.Definition; the stand-in serializer reads by reflection, so these only carry what generated code names.
namespace Robust.Shared.Serialization
{
    /// <summary>Marks a type whose copy and read members are written out for it.</summary>
    public interface ISerializationGenerated<T>;
}
