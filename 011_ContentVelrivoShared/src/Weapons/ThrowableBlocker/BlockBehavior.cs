namespace Content.Velrivo.Shared.Weapons.ThrowableBlocker;

/// <summary>
/// What happens to a blocked throw.
/// </summary>
public enum BlockBehavior : byte
{
    Drop,
    Destroy,
}
