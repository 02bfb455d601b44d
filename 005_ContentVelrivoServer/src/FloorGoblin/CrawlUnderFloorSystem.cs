/*
 * Server-side system that adds nothing, inheriting all behavior from the shared base.
 */
using Content.Velrivo.Shared.FloorGoblin;
using Content.Server.EUI;

namespace Content.Velrivo.Server.FloorGoblin;

public sealed class CrawlUnderFloorSystem : SharedCrawlUnderFloorSystem;
