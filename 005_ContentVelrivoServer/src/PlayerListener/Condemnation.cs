namespace Content.Velrivo.Server.PlayerListener;

/// <summary>One condemnation a dorm notifier holds; compared by value in its sets.</summary>
public readonly record struct Condemnation;
