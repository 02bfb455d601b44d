// Stand-in for the base game's config vars: Content.Shared.CCVar.
using Robust.Shared.Configuration;

namespace Content.Shared.CCVar;

[CVarDefs]
public static class CCVars
{
    /// <summary>The game preset whose rules the round the server starts with runs.</summary>
    public static readonly CVarDef<string> GameLobbyDefaultPreset =
        CVarDef.Create("game.defaultpreset", "", CVar.SERVERONLY);

    /// <summary>The game map a round starts on; <c>Empty</c> is the plain map the server makes at its start.</summary>
    public static readonly CVarDef<string> GameMap =
        CVarDef.Create("game.map", "Empty", CVar.SERVERONLY);
}
