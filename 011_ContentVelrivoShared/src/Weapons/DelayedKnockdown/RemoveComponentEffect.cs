using Content.Shared.EntityEffects;
using Robust.Shared.GameObjects;
using Robust.Shared.Localization;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Weapons.DelayedKnockdown
{
    /// <summary>
    /// Simple entity effect that removes a component from a target.
    /// </summary>
    public sealed partial class RemoveComponentEffect : EntityEffectBase<RemoveComponentEffect>
    {
        /// <summary>
        /// Must be set in prototype data; the empty default only avoids null.
        /// </summary>
        [DataField(required: true)]
        public string Component = string.Empty;

        [DataField] // if this is null then don't show on guidebook.
        public string? Locale;

        public override string? EntityEffectGuidebookText(IPrototypeManager prototype, IEntitySystemManager entSys)
        {
            // Locale is a localization key, not display text, and is looked up without arguments.
            return Locale != null ? Loc.GetString(Locale) : null;
        }
    }
}
