namespace Robust.Shared.Network
{
    /// <summary>
    /// Stored as one byte; unlisted members take the next value after the previous one.
    /// </summary>
    public enum AdditionalAuthModes : byte
    {
        /// <summary>
        /// Value 0, so a defaulted field means no extra sign-in method.
        /// </summary>
        Disabled,
        DiscordEnabled,
        SteamEnabled,
        /// <summary>
        /// Value 10 leaves 3 to 9 free for new modes.
        /// </summary>
        Any = 0xA // so that it doesn't need to be changed when more auth modes are added in the future.
    }
}
