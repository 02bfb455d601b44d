// Stand-in for the base game's key functions: Content.Shared.Input.
namespace Content.Shared.Input
{
    using Robust.Shared.Input;

    public static class ContentKeyFunctions
    {
        public static readonly BoundKeyFunction AltActivateItemInWorld = "AltActivateItemInWorld";
    }
}
