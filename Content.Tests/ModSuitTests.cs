using System.Numerics;
using Content.Host;
using Content.Shared.Actions;
using Content.Shared.Alert;
using Content.Shared.Armor;
using Content.Shared.Containers.ItemSlots;
using Content.Shared.Damage;
using Content.Shared.Damage.Systems;
using Content.Shared.Emp;
using Content.Shared.Examine;
using Content.Shared.Forensics.Components;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Interaction;
using Content.Shared.Inventory;
using Content.Shared.Movement.Systems;
using Content.Shared.Power.Components;
using Content.Shared.Stacks;
using Content.Shared.Popups;
using Content.Shared.Verbs;
using Content.Shared.Wires;
using Content.Velrivo.Shared.ModSuits;
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Velrivo.Shared.ModSuits.Modules;
using Content.Velrivo.Shared.ModSuits.Systems;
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
        Assert.True(Sys<ModSuitSystem>().AllPartsDeployed((_suit, Suit)));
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
        Assert.NotNull(Sys<ModSuitSystem>().GetBattery((_suit, Suit)));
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
        var battery = Sys<ModSuitSystem>().GetBattery((_suit, Suit))!.Value;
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

    /// <summary>The user uses the module item on the suit; true when it went in.</summary>
    private bool Install(Client client, string proto)
    {
        var module = Spawn(proto);
        var ev = new InteractUsingEvent(client.Mob, module, _suit);
        Ents.RaiseLocalEvent(_suit, ev);
        Assert.True(ev.Handled);
        return Suit.ModulesContainer.Contains(module);
    }

    private NetEntity Net(string proto) => Ents.GetNetEntity(Module(proto));

    private void Use(Client client, string proto)
        => Press(client, Ents.GetComponent<ModModuleComponent>(Module(proto)).ActionEntity);

    private void SetPanel(bool open)
        => Sys<SharedWiresSystem>().TogglePanel(_suit, Ents.GetComponent<WiresPanelComponent>(_suit), open);

    private BatteryComponent Battery => Sys<ModSuitSystem>().GetBattery((_suit, Suit))!.Value.Comp;

    private void Toggle(Client client)
    {
        Press(client, Suit.ActivateActionEntity);
        Seconds(4.5);
    }

    [Fact]
    public void ModulesInstallOnlyPastEveryCheckInOrder()
    {
        var client = WearDeployed();
        Toggle(client);
        Assert.False(Install(client, "ModModuleHandLamp"));
        Assert.Equal("modsuit-deactivate-first", Popups[^1]);
        Assert.False(Sys<SharedWiresSystem>().TogglePanel(_suit, Ents.GetComponent<WiresPanelComponent>(_suit), true, client.Mob));
        Assert.Equal("modsuit-panel-sealed", Popups[^1]);

        Toggle(client);
        var refusals = new (string Module, string Reason)[]
        {
            ("ModModuleHandLamp", "modsuit-open-panel-first"),
            ("ModModuleHatHolder", "modsuit-module-not-allowed"),
            ("ModModuleHeavyPlating", "modsuit-module-too-complex"),
            ("ModModuleJetpack", "modsuit-module-missing-part"),
            ("ModModuleEmpPulse", "modsuit-module-duplicate"),
            ("ModModuleArmorPlating", "modsuit-module-incompatible"),
        };
        foreach (var (module, reason) in refusals)
        {
            Assert.False(Install(client, module));
            Assert.Equal(reason, Popups[^1]);
            SetPanel(true);
        }

        Assert.True(Install(client, "ModModuleHandLamp"));
        Assert.StartsWith("modsuit-module-installed", Popups[^1]);
        var lamp = Ents.GetComponent<ModModuleComponent>(Module("ModModuleHandLamp"));
        Assert.Equal(_suit, lamp.Suit);
        Assert.Contains(lamp.ActionEntity!.Value, Ents.GetComponent<ActionsComponent>(client.Mob).Actions);
    }

    [Fact]
    public void ModulesComeOutIntoTheHandUnlessBuiltIn()
    {
        var client = Wear();
        var emp = Module("ModModuleEmpPulse");
        Assert.True(Send(client, new ModSuitModuleRemoveMessage(Net("ModModuleEmpPulse"))));
        Assert.Equal("modsuit-open-panel-first", Popups[^1]);

        SetPanel(true);
        Send(client, new ModSuitModuleRemoveMessage(Net("ModModuleDnaLock")));
        Assert.Equal("modsuit-module-not-removable", Popups[^1]);
        Send(client, new ModSuitModuleRemoveMessage(Ents.GetNetEntity(emp)));
        Assert.False(Suit.ModulesContainer.Contains(emp));
        Assert.Null(Ents.GetComponent<ModModuleComponent>(emp).Suit);
        Assert.True(Sys<SharedHandsSystem>().IsHolding(client.Mob, emp, out _));
        Assert.DoesNotContain(Ents.GetComponent<ModModuleComponent>(emp).ActionEntity!.Value, Ents.GetComponent<ActionsComponent>(client.Mob).Actions);
    }

    [Fact]
    public void ModulesRunOnPowerWithCooldownsOneActiveAtATimeAndPinnedActions()
    {
        var client = WearDeployed();
        Use(client, "ModModuleEmpPulse");
        Assert.Equal("modsuit-module-suit-inactive", Popups[^1]);

        Toggle(client);
        var before = Battery.CurrentCharge;
        Use(client, "ModModuleEmpPulse");
        Assert.True(before - Battery.CurrentCharge >= 100f);
        Use(client, "ModModuleEmpPulse");
        Assert.Equal("modsuit-module-cooldown", Popups[^1]);

        SetPanel(false);
        Toggle(client);
        SetPanel(true);
        Assert.True(Install(client, "ModModuleHandLamp"));
        SetPanel(false);
        Toggle(client);
        var helmet = Suit.PartEntities["head"];
        Use(client, "ModModuleHeadLamp");
        Assert.True(Ents.GetComponent<PointLightComponent>(helmet).Enabled);
        Assert.Equal(4f, Ents.GetComponent<PointLightComponent>(helmet).Radius);
        Use(client, "ModModuleHandLamp");
        Assert.False(Ents.GetComponent<ModModuleComponent>(Module("ModModuleHeadLamp")).Active);
        Assert.False(Ents.GetComponent<PointLightComponent>(helmet).Enabled);
        Assert.True(Ents.GetComponent<PointLightComponent>(Suit.PartEntities["gloves"]).Enabled);
        Assert.Equal(-3f, Battery.ChargeRate);

        var action = Ents.GetComponent<ModModuleComponent>(Module("ModModuleHandLamp")).ActionEntity!.Value;
        Send(client, new ModSuitModulePinMessage(Net("ModModuleHandLamp")));
        Assert.DoesNotContain(action, Ents.GetComponent<ActionsComponent>(client.Mob).Actions);
        Send(client, new ModSuitModulePinMessage(Net("ModModuleHandLamp")));
        Assert.Contains(action, Ents.GetComponent<ActionsComponent>(client.Mob).Actions);
    }

    [Fact]
    public void DnaLockRefusesEveryoneElse()
    {
        var client = WearDeployed();
        Ents.AddComponent(client.Mob, new DnaComponent { DNA = "AGCT" });
        Use(client, "ModModuleDnaLock");
        Assert.Equal("AGCT", Ents.GetComponent<ModDnaLockModuleComponent>(Module("ModModuleDnaLock")).LockedDna);

        var other = Join("helper", 1f);
        Verbs<EquipmentVerb>(other).Single().Act!();
        Seconds(3.1);
        Assert.Equal("modsuit-access-denied", Popups[^1]);
        Assert.Equal(ModSuitState.Inactive, Suit.State);

        Toggle(client);
        Assert.Equal(ModSuitState.Active, Suit.State);
    }

    [Fact]
    public void PowerDrainsRunsOutSlowsTheWearerAndComesBackWithFuel()
    {
        var client = WearDeployed();
        SetPanel(true);
        Send(client, new ModSuitModuleRemoveMessage(Net("ModModuleEmpPulse")));
        Assert.True(Install(client, "ModModuleArmorPlating"));
        SetPanel(false);
        Assert.Equal(0f, Battery.ChargeRate);

        Toggle(client);
        var plating = Ents.GetComponent<ModModuleComponent>(Module("ModModuleArmorPlating"));
        Assert.True(plating.Active);
        Assert.Equal(-2.5f, Battery.ChargeRate);
        var hit = new DamageModifyEvent(new DamageSpecifier { DamageDict = { ["Blunt"] = 10 } }, null, client.Mob);
        Ents.RaiseLocalEvent(client.Mob, hit);
        Assert.Equal(4, hit.Damage.GetTotal().Int()); // the boots take 0.8 of it, the plating half of that

        Battery.CurrentCharge = 1f;
        Seconds(1);
        Assert.False(Suit.Powered);
        Assert.False(plating.Active);
        Assert.Contains("modsuit-out-of-power", Popups);
        Assert.Equal(0.5f, Ents.GetComponent<MovementSpeedModifierComponent>(client.Mob).WalkSpeedModifier);
        Use(client, "ModModuleHeadLamp");
        Assert.Equal("modsuit-no-power", Popups[^1]);

        var fuel = Spawn("ModFuelSheet");
        Ents.RaiseLocalEvent(_suit, new InteractUsingEvent(client.Mob, fuel, _suit));
        Assert.Equal("modsuit-core-refueled", Popups[^1]);
        Assert.Equal(5, Ents.GetComponent<StackComponent>(fuel).Count);
        Assert.True(Suit.Powered);
        Assert.True(plating.Active);
        Assert.Equal(1f, Ents.GetComponent<MovementSpeedModifierComponent>(client.Mob).WalkSpeedModifier);
    }

    [Fact]
    public void ExamineListsComplexityChargeAndModules()
    {
        List<string> Examine()
        {
            var ev = new ExaminedEvent(_suit, _suit, true);
            Ents.RaiseLocalEvent(_suit, ev);
            return ev.Markup;
        }

        var lines = Examine();
        Assert.Equal("modsuit-examine-complexity (current: 4, max: 10)", lines[0]);
        Assert.Equal("modsuit-examine-charge (percent: 100)", lines[1]);
        Assert.Single(lines, l => l.StartsWith("modsuit-examine-module-builtin"));
        Assert.Equal(2, lines.Count(l => l.StartsWith("modsuit-examine-module (")));

        Assert.True(Sys<ItemSlotsSystem>().TryEject(_suit, Suit.CoreSlotId, null, out _));
        Assert.Equal("modsuit-examine-no-core", Examine()[1]);
    }

    [Fact]
    public void ShieldAndPlatingModulesActThroughTheActiveSuit()
    {
        var client = WearDeployed();
        SetPanel(true);
        Assert.True(Install(client, "ModModuleEmpShield"));
        Assert.True(Install(client, "ModModuleBootPlating"));
        SetPanel(false);
        Toggle(client);
        var boots = Ents.GetComponent<ArmorComponent>(Suit.PartEntities["shoes"]);
        Assert.Equal(0.4f, boots.Modifiers.Coefficients["Blunt"], 3);

        var bystander = Spawn(null, 0.5f);
        Sys<SharedEmpSystem>().EmpPulse(Ents.GetComponent<TransformComponent>(client.Mob).Coordinates, 2f, 100f, TimeSpan.FromSeconds(5));
        Assert.True(Ents.HasComponent<EmpDisabledComponent>(bystander));
        Assert.False(Ents.HasComponent<EmpDisabledComponent>(_suit));

        Toggle(client);
        Assert.Equal(0.8f, Ents.GetComponent<ArmorComponent>(Suit.PartEntities["shoes"]).Modifiers.Coefficients["Blunt"], 3);
        Sys<SharedEmpSystem>().EmpPulse(Ents.GetComponent<TransformComponent>(client.Mob).Coordinates, 2f, 100f, TimeSpan.FromSeconds(5));
        Assert.True(Ents.HasComponent<EmpDisabledComponent>(_suit));
    }
}
