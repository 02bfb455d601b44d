// Stand-in for another fork's server languages: Content.Server._EinsteinEngines.Language (which languages an entity speaks and understands, and the one it speaks now).
namespace Content.Server._EinsteinEngines.Language
{
    using Content.Shared._EinsteinEngines.Language;
    using Content.Shared._EinsteinEngines.Language.Components;
    using Robust.Shared.Prototypes;

    public sealed class LanguageSystem : EntitySystem
    {
        public void AddLanguage(EntityUid uid, ProtoId<LanguagePrototype> language, bool addSpoken = true, bool addUnderstood = true)
        {
            var speaker = EnsureComp<LanguageSpeakerComponent>(uid);
            if (addSpoken && !speaker.SpokenLanguages.Contains(language))
                speaker.SpokenLanguages.Add(language);
            if (addUnderstood && !speaker.UnderstoodLanguages.Contains(language))
                speaker.UnderstoodLanguages.Add(language);
        }

        /// <summary>Speaks a language the entity knows.</summary>
        public void SetLanguage(EntityUid uid, ProtoId<LanguagePrototype> language)
        {
            var speaker = EnsureComp<LanguageSpeakerComponent>(uid);
            if (speaker.SpokenLanguages.Contains(language))
                speaker.CurrentLanguage = language;
        }
    }
}
