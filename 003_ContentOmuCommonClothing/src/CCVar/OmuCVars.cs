using Robust.Shared.Configuration;

namespace Content.Omu.Common.CCVar;

[CVarDefs]
public static class OmuCVars
{
    /// <summary>Whether the game director also sends its detailed pick and weight logs to admin chat.</summary>
    public static readonly CVarDef<bool> VerboseGameDirectorChatLogs =
        CVarDef.Create("gamedirector.verbose_chat_logs", false, CVar.SERVERONLY);
}
