// Stand-in for the engine's sprite references: Robust.Shared.Utility.SpriteSpecifier.
using Robust.Shared.Serialization;

namespace Robust.Shared.Utility;

/// <summary>
/// Points at a sprite. YAML: a plain path gives a <see cref="Texture"/>;
/// a mapping <c>{sprite: path.rsi, state: name}</c> gives an <see cref="Rsi"/>.
/// </summary>
[Serializable, NetSerializable]
public abstract record SpriteSpecifier
{
    public static readonly SpriteSpecifier Invalid = new Texture("/Textures/error.rsi/error.png");

    [Serializable, NetSerializable]
    public sealed record Texture(string Path) : SpriteSpecifier
    {
        public Texture(ResPath path) : this(path.CanonPath) { }
    }

    [Serializable, NetSerializable]
    public sealed record Rsi(string RsiPath, string State) : SpriteSpecifier;
}
