// Stand-in for the base game's verbs: Content.Shared.Verbs. Named by a using; nothing from it is called yet.
namespace Content.Shared.Verbs;
