using Content.Omu.Shared.Paper;
using Content.Shared.Humanoid;
using Content.Shared.Whitelist;
using Robust.Shared.Prototypes;

namespace Content.Omu.Common.Paper;

/// <summary>
/// Picks the font a signer signs with: the pen's chosen font, else the signer's own, else the
/// first default font whose whitelist and species fit the signer.
/// </summary>
public sealed class CommonSignatureFontSystem : EntitySystem
{
    [Dependency] private readonly IPrototypeManager _proto = default!;
    [Dependency] private readonly EntityWhitelistSystem _whitelist = default!;

    public string? GetFont(EntityUid owner, EntityUid pen)
    {
        if (TryComp<SignatureFontSelectorComponent>(pen, out var selector) && selector.Font != null)
            return selector.Font;

        if (TryComp<SignatureFontComponent>(owner, out var own))
            return own.Font;

        TryComp<HumanoidAppearanceComponent>(owner, out var humanoid);
        foreach (var font in _proto.EnumeratePrototypes<SignatureFontDefaultPrototype>())
        {
            if (font.Whitelist != null && !_whitelist.IsWhitelistPass(font.Whitelist, owner))
                continue;
            if (font.Species.Count > 0 && (humanoid == null || !font.Species.Contains(humanoid.Species)))
                continue;
            return font.Font;
        }

        return null;
    }
}
