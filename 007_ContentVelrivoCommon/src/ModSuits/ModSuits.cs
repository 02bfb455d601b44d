// The namespace that ModArmorModuleComponent and ModOpenUiModuleComponent import; nothing from it is used yet.
namespace Content.Velrivo.Common.ModSuits;
