// Stand-in for the base game's server artifact effects: Content.Server.Xenoarchaeology.Artifact.XAE.Components.
namespace Content.Server.Xenoarchaeology.Artifact.XAE.Components;

/// <summary>An artifact node whose effect sets off explosives.</summary>
[RegisterComponent]
public sealed partial class XAETriggerExplosivesComponent : Component;
