namespace Content.Velrivo.Shared.Enchanting.Systems;

// The systems that may change enchant components; their logic is not in the tree yet.

public sealed class EnchantingSystem : EntitySystem;

public sealed class FortuneEnchantSystem : EntitySystem;

public sealed class LavaImmunityEnchantSystem : EntitySystem;
