using System;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Paint;

/// <summary>
/// Asks for the image behind a <see cref="PaintLogToken"/> found in a chat message.
/// </summary>
[Serializable, NetSerializable]
public sealed class PaintLogImageRequestEvent(int round, string token) : EntityEventArgs
{
    /// <summary>Round the token belongs to.</summary>
    public readonly int Round = round;

    /// <summary>The full <c>pnt</c> token to look up.</summary>
    public readonly string Token = token;
}

/// <summary>
/// Response to <see cref="PaintLogImageRequestEvent"/>.
/// </summary>
[Serializable, NetSerializable]
public sealed class PaintLogImageResponseEvent(string token, PaintImage image) : EntityEventArgs
{
    /// <summary>The <c>pnt</c> token this responds to.</summary>
    public readonly string Token = token;

    /// <summary>The decoded image.</summary>
    public readonly PaintImage Image = image;
}

/// <summary>
/// Primitives for embedding an image token in a chat message.
///
/// <para>The token is <c><see cref="Prefix"/> + HexLength lowercase hex</c>.</para>
/// </summary>
public static class PaintLogToken
{
    /// <summary>Namespaces tokens to this paint subsystem.</summary>
    public const string Prefix = "pnt";

    /// <summary>Lowercase hex digits following <see cref="Prefix"/> in a minted token.</summary>
    public const int HexLength = 12;

    /// <summary>
    /// Mint a fresh token derived from a new GUID.
    /// </summary>
    public static string New()
        => Prefix + Guid.NewGuid().ToString("N")[..HexLength];

    /// <summary>
    /// Finds the first <see cref="Prefix"/> followed by <see cref="HexLength"/> hex digits
    /// in the message and returns it as the token.
    /// </summary>
    public static bool TryFind(string message, out string token)
    {
        // Left empty when no token is found.
        token = string.Empty;
        int from = 0;
        int start;
        while ((start = message.IndexOf(Prefix, from, StringComparison.Ordinal)) >= 0)
        {
            int hex = start + Prefix.Length;

            // Checking the bounds first keeps IsHex from reading past the end. A longer hex run
            // still matches, and only its first 12 digits are taken.
            if (hex + HexLength <= message.Length && IsHex(message, hex, HexLength))
            {
                token = message.Substring(start, Prefix.Length + HexLength);
                return true;
            }

            // "pnt" cannot overlap itself, so resuming at the hex start skips no candidate, and
            // each failed match moves the search forward.
            from = hex;
        }
        return false;
    }

    /// <summary>
    /// The length check runs first, so IsHex always has 12 characters after the prefix, for 15 in
    /// total.
    /// </summary>
    public static bool IsValid(string token)
        => token.Length == Prefix.Length + HexLength
           && token.StartsWith(Prefix, StringComparison.Ordinal)
           && IsHex(token, Prefix.Length, HexLength);

    /// <summary>
    /// Uri.IsHexDigit also accepts uppercase, so uppercase tokens are found and validated even
    /// though New only mints lowercase.
    /// </summary>
    private static bool IsHex(string text, int start, int length)
    {
        for (int i = start; i < start + length; i++)
            if (!Uri.IsHexDigit(text[i]))
                return false;
        return true;
    }
}
