/*
 * Enumerates the two chaos operation kinds, Set and Add; Set is 0.
 */
using Content.Omu.Server.StationEvents.SecretDoublePlus.Systems;
using Robust.Shared.Prototypes;

namespace Content.Omu.Server.StationEvents.SecretDoublePlus;

public enum ChaosOperationType { Set, Add }
