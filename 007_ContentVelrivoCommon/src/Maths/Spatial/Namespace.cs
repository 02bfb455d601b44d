// A namespace that 011 imports but that holds nothing it uses.
namespace Content.Velrivo.Maths.Spatial { internal static class NamespaceMarker; }
