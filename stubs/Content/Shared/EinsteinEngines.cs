// Stand-in for another fork's silicons and languages: Content.Shared._EinsteinEngines.
using Robust.Shared.Prototypes;

namespace Content.Shared._EinsteinEngines.Silicon.Components
{
    [RegisterComponent]
    public sealed partial class SiliconComponent : Component;
}

namespace Content.Shared._EinsteinEngines.Language
{
    [Prototype]
    public sealed partial class LanguagePrototype : IPrototype
    {
        [IdDataField]
        public string ID { get; private set; } = default!;
    }
}

namespace Content.Shared._EinsteinEngines.Language.Components
{
    using Robust.Shared.Prototypes;

    [RegisterComponent]
    public sealed partial class LanguageSpeakerComponent : Component
    {
        [DataField]
        public ProtoId<LanguagePrototype>? CurrentLanguage;

        [DataField]
        public List<ProtoId<LanguagePrototype>> SpokenLanguages = new();

        [DataField]
        public List<ProtoId<LanguagePrototype>> UnderstoodLanguages = new();
    }
}
