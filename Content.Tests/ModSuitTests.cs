using System.Numerics;
using Content.Host;
using Content.Shared.Actions;
using Content.Shared.Alert;
using Content.Shared.Armor;
using Content.Shared.Inventory;
using Content.Shared.Popups;
using Content.Shared.Verbs;
using Content.Shared.Wires;
using Content.Velrivo.Shared.ModSuits;
using Content.Velrivo.Shared.ModSuits.Components;
using Robust.Server.Player;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Network;
using Robust.Shared.Player;

namespace Content.Tests;

/// <summary>ModSuits (011): the standard suit of Resources/Prototypes/Entities/Clothing/modsuits.yml in a booted server.</summary>
public sealed class ModSuitTests : IDisposable
{
    private readonly ServerHost _server = ServerHost.Boot([]);
    private readonly EntityUid _suit;

    public ModSuitTests() => _suit = Spawn("ClothingModSuitStandard");

    public void Dispose() => _server.Shutdown();

    private EntityManager Ents => _server.Entities;
    private ModSuitComponent Suit => Ents.GetComponent<ModSuitComponent>(_suit);
    private List<string> Popups => Sys<SharedPopupSystem>().Shown.Select(p => p.Message).ToList();
    private T Sys<T>() where T : IEntitySystem => _server.Systems.GetEntitySystem<T>();

    private EntityUid Spawn(string? proto, float x = 0f)
        => Ents.SpawnEntity(proto, new MapCoordinates(new Vector2(x, 0f), _server.DefaultMap));

    private sealed record Client(EntityUid Mob, ICommonSession Session);

    private Client Join(string name, float x = 0f)
    {
        var mob = Spawn("MobHumanDressed", x);
        var players = (PlayerManager) _server.Dependencies.Resolve<IPlayerManager>();
        var session = players.Connect(new NetUserId(Guid.NewGuid()), name);
        players.JoinGame(session);
        players.SetAttachedEntity(session, mob);
        return new Client(mob, session);
    }

    private void Ticks(int count)
    {
        for (var i = 0; i < count; i++)
            _server.Tick();
    }

    private void Seconds(double seconds) => Ticks((int) Math.Ceiling(seconds * _server.Timing.TickRate));

    private Client Wear()
    {
        var client = Join("wearer");
        Assert.True(Sys<InventorySystem>().TryEquip(client.Mob, _suit, "outerClothing"));
        return client;
    }

    /// <summary>The wearer presses one of the suit's actions.</summary>
    private void Press(Client client, EntityUid? action)
        => Sys<SharedActionsSystem>().PerformAction(client.Mob, (action!.Value, Ents.GetComponent<ActionComponent>(action.Value)));

    private Client WearDeployed()
    {
        var client = Wear();
        Press(client, Suit.DeployActionEntity);
        Seconds(1.5);
        Assert.True(Sys<Velrivo.Shared.ModSuits.Systems.ModSuitSystem>().AllPartsDeployed((_suit, Suit)));
        return client;
    }

    private EntityUid? Worn(Client client, string slot)
        => Sys<InventorySystem>().TryGetSlotEntity(client.Mob, slot, out var item) ? item : null;

    private EntityUid Module(string proto)
        => Suit.ModulesContainer.ContainedEntities.Single(m => Ents.GetComponent<MetaDataComponent>(m).EntityPrototype?.ID == proto);

    /// <summary>What a client's window sends; false when the suit refuses it.</summary>
    private bool Send(Client client, BoundUserInterfaceMessage message)
        => Sys<SharedUserInterfaceSystem>().RaiseUiMessage(_suit, ModSuitUiKey.Key, message, client.Mob);

    private SortedSet<T> Verbs<T>(Client client) where T : Verb
    {
        var ev = new GetVerbsEvent<T>(client.Mob, _suit, null, true, true);
        Ents.RaiseLocalEvent(_suit, ev);
        return ev.Verbs;
    }

    [Fact]
    public void SuitAssemblesOnMapInit()
    {
        Assert.Equal(["head", "gloves", "shoes"], Suit.PartEntities.Keys);
        foreach (var (slot, part) in Suit.PartEntities)
        {
            Assert.True(Suit.PartsContainer.Contains(part));
            var comp = Ents.GetComponent<ModPartComponent>(part);
            Assert.Equal((slot, _suit), (comp.Slot, comp.Suit!.Value));
        }

        var dna = Ents.GetComponent<ModModuleComponent>(Module("ModModuleDnaLock"));
        Assert.False(dna.Removable);
        Assert.True(Ents.GetComponent<ModModuleComponent>(Module("ModModuleEmpPulse")).Removable);
        var lamp = Ents.GetComponent<ModModuleComponent>(Module("ModModuleHeadLamp"));
        Assert.Equal(_suit, lamp.Suit);
        Assert.Equal("helmet lamp module", Ents.GetComponent<MetaDataComponent>(lamp.ActionEntity!.Value).EntityName);
        Assert.True(Ents.EntityExists(Suit.ActivateActionEntity) && Ents.EntityExists(Suit.DeployActionEntity));
        Assert.NotNull(Sys<Velrivo.Shared.ModSuits.Systems.ModSuitSystem>().GetBattery((_suit, Suit)));
    }

    [Fact]
    public void WornSuitBindsTheWearerStaysOnWhileActiveAndRetractsWhenTakenOff()
    {
        var client = Wear();
        Assert.Equal(client.Mob, Suit.Wearer);
        var granted = Ents.GetComponent<ActionsComponent>(client.Mob).Actions;
        Assert.Contains(Suit.ActivateActionEntity!.Value, granted);
        Assert.Contains(Suit.DeployActionEntity!.Value, granted);
        Assert.Contains(Ents.GetComponent<ModModuleComponent>(Module("ModModuleEmpPulse")).ActionEntity!.Value, granted);

        Press(client, Suit.DeployActionEntity);
        Seconds(1.5);
        Press(client, Suit.ActivateActionEntity);
        Seconds(4.5);
        Assert.Equal(ModSuitState.Active, Suit.State);
        Assert.True(Ents.GetComponent<AlertsComponent>(client.Mob).Alerts.ContainsKey("ModSuitPower"));
        Assert.False(Sys<InventorySystem>().TryUnequip(client.Mob, "outerClothing"));

        Press(client, Suit.ActivateActionEntity);
        Seconds(4.5);
        Assert.True(Sys<InventorySystem>().TryUnequip(client.Mob, "outerClothing"));
        Assert.Null(Suit.Wearer);
        Assert.All(Suit.PartEntities.Values, part => Assert.True(Suit.PartsContainer.Contains(part)));
        Assert.Null(Worn(client, "head"));
        Assert.DoesNotContain(Suit.ActivateActionEntity!.Value, granted);
    }

    [Fact]
    public void PartsDeployOnePerStepToggleAloneAndBreakTheSealWhenPulledOff()
    {
        var client = Wear();
        var hat = Spawn(null);
        Assert.True(Sys<InventorySystem>().TryEquip(client.Mob, hat, "head", force: true));

        Press(client, Suit.DeployActionEntity);
        Ticks(1);
        Assert.Equal(Suit.PartEntities["head"], Worn(client, "head"));
        Assert.Null(Worn(client, "gloves"));
        Assert.Equal(hat, Ents.GetComponent<ModPartComponent>(Suit.PartEntities["head"]).StoredContainer.ContainedEntity);
        Seconds(1.5);
        Assert.Equal(Suit.PartEntities["shoes"], Worn(client, "shoes"));

        // A deployed part is retracted, never taken off as gear.
        Assert.False(Sys<InventorySystem>().TryUnequip(client.Mob, "gloves"));
        Assert.True(Send(client, new ModSuitTogglePartMessage("gloves")));
        Assert.Null(Worn(client, "gloves"));
        Assert.True(Send(client, new ModSuitTogglePartMessage("gloves")));

        Press(client, Suit.ActivateActionEntity);
        Seconds(4.5);
        Assert.True(Sys<InventorySystem>().TryUnequip(client.Mob, client.Mob, "head", force: true));
        Assert.Equal(ModSuitState.Inactive, Suit.State);
        Assert.Contains("modsuit-seal-broken", Popups);
        Assert.True(Suit.PartsContainer.Contains(Suit.PartEntities["head"]));
        Assert.Equal(hat, Worn(client, "head"));
    }

    [Fact]
    public void ActivationSealsPartByPartAndDeactivationUnsealsInReverse()
    {
        var client = WearDeployed();
        var helmet = Suit.PartEntities["head"];
        Press(client, Suit.ActivateActionEntity);
        Assert.Equal(ModSuitState.Activating, Suit.State);
        Seconds(1.1);
        Assert.True(Ents.GetComponent<ModPartComponent>(helmet).Sealed);
        Assert.True(Ents.HasComponent<ArmorComponent>(helmet));
        Assert.False(Ents.GetComponent<ModPartComponent>(Suit.PartEntities["shoes"]).Sealed);
        Seconds(3.2);
        Assert.Equal(ModSuitState.Active, Suit.State);
        Assert.True(Suit.Powered);

        Press(client, Suit.ActivateActionEntity);
        Assert.Equal(ModSuitState.Deactivating, Suit.State);
        Seconds(2);
        Assert.True(Ents.HasComponent<ArmorComponent>(helmet));
        Seconds(2.2);
        Assert.False(Ents.HasComponent<ArmorComponent>(helmet));
        Assert.Equal(ModSuitState.Inactive, Suit.State);
    }

    [Fact]
    public void ActivationRefusesInItsOrder()
    {
        var client = Wear();
        Press(client, Suit.ActivateActionEntity);
        Assert.Equal("modsuit-deploy-all-first", Popups[^1]);

        Press(client, Suit.DeployActionEntity);
        Press(client, Suit.ActivateActionEntity);
        Assert.Equal("modsuit-deploying", Popups[^1]);

        Seconds(1.5);
        Ents.GetComponent<WiresPanelComponent>(_suit).Open = true;
        Press(client, Suit.ActivateActionEntity);
        Assert.Equal("modsuit-close-panel-first", Popups[^1]);

        Ents.GetComponent<WiresPanelComponent>(_suit).Open = false;
        var battery = Sys<Velrivo.Shared.ModSuits.Systems.ModSuitSystem>().GetBattery((_suit, Suit))!.Value;
        battery.Comp.CurrentCharge = 1f;
        Press(client, Suit.ActivateActionEntity);
        Assert.Equal("modsuit-no-power", Popups[^1]);
        Assert.Equal(ModSuitState.Inactive, Suit.State);
    }

    [Fact]
    public void SomeoneElseTogglesTheWornSuitAfterADoAfter()
    {
        var wearer = WearDeployed();
        var other = Join("helper", 1f);
        var verb = Verbs<EquipmentVerb>(other).Single();
        Assert.Equal("modsuit-verb-activate", verb.Text);

        verb.Act!();
        Assert.Equal(ModSuitState.Inactive, Suit.State);
        Assert.Contains(Sys<SharedPopupSystem>().Shown, p => p.Message.StartsWith("strippable-component-alert-owner-interact") && p.Recipients.Contains(wearer.Mob));
        Seconds(3.1);
        Assert.Equal(ModSuitState.Activating, Suit.State);

        // Too far away, no verb is offered.
        Assert.Empty(Verbs<EquipmentVerb>(Join("stranger", 5f)));
    }

    [Fact]
    public void InterfaceOpensForTheWearerOrAnyoneWithHandsAndRefusesOthersMessages()
    {
        var ui = Sys<SharedUserInterfaceSystem>();
        var passer = Join("passer", 1f);
        Verbs<AlternativeVerb>(passer).Single().Act!();
        Assert.True(ui.IsUiOpen(_suit, ModSuitUiKey.Key, passer.Mob));

        var wearer = Wear();
        Assert.Empty(Verbs<AlternativeVerb>(passer));
        Verbs<EquipmentVerb>(wearer).Single(v => v.Text == "modsuit-verb-interface").Act!();
        Assert.True(ui.IsUiOpen(_suit, ModSuitUiKey.Key, wearer.Mob));

        var lamp = Ents.GetComponent<ModModuleComponent>(Module("ModModuleHeadLamp"));
        Assert.False(Send(passer, new ModSuitModulePinMessage(Ents.GetNetEntity(Module("ModModuleHeadLamp")))));
        Assert.True(lamp.Pinned);
        Assert.True(Send(wearer, new ModSuitModulePinMessage(Ents.GetNetEntity(Module("ModModuleHeadLamp")))));
        Assert.False(lamp.Pinned);
    }
}
