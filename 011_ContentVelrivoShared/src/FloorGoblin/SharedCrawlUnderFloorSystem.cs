namespace Content.Velrivo.Shared.FloorGoblin;

/// <summary>The floor goblin's crawling under the floor, shared by server and client.</summary>
public abstract class SharedCrawlUnderFloorSystem : EntitySystem;
