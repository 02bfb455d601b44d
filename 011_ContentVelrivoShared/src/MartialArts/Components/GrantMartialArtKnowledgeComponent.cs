using Content.Velrivo.Common.MartialArts;

namespace Content.Velrivo.Shared.MartialArts.Components;

/// <summary>
/// Teaches a martial art to whoever uses it.
/// </summary>
public abstract partial class GrantMartialArtKnowledgeComponent : Component
{
    [DataField]
    public bool Used;

    public virtual LocId? LearnMessage { get; set; }

    public virtual MartialArtsForms MartialArtsForm { get; set; }
}

/// <summary>
/// A Krav Maga move.
/// </summary>
public enum KravMagaMoves : byte;
