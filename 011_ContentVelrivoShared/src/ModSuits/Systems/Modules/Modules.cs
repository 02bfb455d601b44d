// The namespace that ModSpeedModuleComponent and ModStripComponentsModuleComponent import; no system of it is in the tree.
namespace Content.Velrivo.Shared.ModSuits.Systems.Modules;
