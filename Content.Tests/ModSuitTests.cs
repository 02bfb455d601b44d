/*
 * Drives the modular suit through a booted server the way players would. The constructor spawns a
 * fresh standard suit, and Join connects a player attached to a new mob. Tests press the suit's
 * action entities, send its window messages, raise interaction, damage and input events directly,
 * and advance game time in ticks. They then assert on components, containers, battery charge and
 * the popups shown. The helpers stack: Wear equips the suit, WearDeployed also deploys every part,
 * and WearActive installs modules through the open panel and switches the suit on.
 */
using System.Numerics;
using Content.Host;
using Content.Shared._Lavaland.Atmos;
using Content.Shared._Trauma.Projectiles;
using Content.Shared._Velrivo.Wizard.Projectiles;
using Content.Shared.ActionBlocker;
using Content.Shared.Clothing.Components;
using Content.Shared.Clothing.EntitySystems;
using Content.Shared.Damage.Components;
using Content.Shared.Gravity;
using Content.Shared.Hands;
using Content.Shared.Item;
using Content.Shared.Item.ItemToggle.Components;
using Content.Shared.Maps;
using Content.Shared.Buckle.Components;
using Content.Shared.Ensnaring.Components;
using Content.Shared.Mobs;
using Content.Shared.Mobs.Components;
using Content.Shared.Mobs.Systems;
using Content.Shared.Movement.Components;
using Content.Shared.Movement.Pulling.Components;
using Content.Shared.Projectiles;
using Content.Shared.Standing;
using Content.Shared.Storage;
using Content.Shared.Stunnable;
using Content.Shared.Throwing;
using Content.Shared.Weapons.Melee.Events;
using Content.Shared.Weapons.Ranged.Components;
using Content.Shared.Weapons.Ranged.Events;
using Content.Shared.Weather;
using Content.Trauma.Common.RadialSelector;
using Content.Velrivo.Shared.Loudspeaker.Components;
using Robust.Shared.Containers;
using Robust.Shared.Map.Components;
using Robust.Shared.Maths;
using Robust.Shared.Physics;
using Robust.Shared.Physics.Components;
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
public sealed class ModSuitTests : ServerTest
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test works on a suit of its own.
    /// </summary>
    private readonly EntityUid _suit;

    public ModSuitTests() => _suit = Spawn("ClothingModSuitStandard");

    private ModSuitComponent Suit => Ents.GetComponent<ModSuitComponent>(_suit);
    /// <summary>
    /// Rebuilt on every read, so Popups[^1] is the newest popup at that moment.
    /// </summary>
    private List<string> Popups => Sys<SharedPopupSystem>().Shown.Select(p => p.Message).ToList();
    private sealed record Client(EntityUid Mob, ICommonSession Session);

    private Client Join(string name, float x = 0f)
    {
        // The x offset places the mob along the map. Later tests use it to put a second player
        // within or beyond reach of the suit.
        var mob = Spawn("MobHumanDressed", x);
        var players = (PlayerManager) Server.Dependencies.Resolve<IPlayerManager>();
        // Each player gets a random user id, so several joins in one test never share a session.
        var session = players.Connect(new NetUserId(Guid.NewGuid()), name);
        players.JoinGame(session);
        players.SetAttachedEntity(session, mob);
        return new Client(mob, session);
    }

    /// <summary>
    /// Rounds up so that at least the asked time passes. At a tick rate of 60, 1.5 seconds is 90
    /// ticks.
    /// </summary>
    private void Seconds(double seconds) => Ticks((int) Math.Ceiling(seconds * Server.Timing.TickRate));

    private Client Wear()
    {
        var client = Join("wearer");
        // Equipping into outerClothing makes this mob the suit's wearer and grants the suit's
        // actions.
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
        // Parts deploy one per step: the head on the first tick, the shoes by about 1.5 seconds.
        // This wait therefore leaves all three worn.
        Seconds(1.5);
        Assert.True(Sys<ModSuitSystem>().AllPartsDeployed((_suit, Suit)));
        return client;
    }

    private EntityUid? Worn(Client client, string slot)
        => Sys<InventorySystem>().TryGetSlotEntity(client.Mob, slot, out var item) ? item : null;

    /// <summary>
    /// Single fails the test when the module is missing or present twice.
    /// </summary>
    private EntityUid Module(string proto)
        => Suit.ModulesContainer.ContainedEntities.Single(m => Ents.GetComponent<MetaDataComponent>(m).EntityPrototype?.ID == proto);

    /// <summary>What a client's window sends; false when the suit refuses it.</summary>
    private bool Send(Client client, BoundUserInterfaceMessage message)
        => Sys<SharedUserInterfaceSystem>().RaiseUiMessage(_suit, ModSuitUiKey.Key, message, client.Mob);

    private SortedSet<T> Verbs<T>(Client client) where T : Verb
    {
        // Raised on the suit alone, so only the verbs the suit's own systems add for this user are
        // collected.
        var ev = new GetVerbsEvent<T>(client.Mob, _suit, null, true, true);
        Ents.RaiseLocalEvent(_suit, ev);
        return ev.Verbs;
    }

    [Fact]
    public void SuitAssemblesOnMapInit()
    {
        // Map init makes exactly these three parts. Each is kept in the parts container and points
        // back to the suit and to the slot it deploys to.
        Assert.Equal(["head", "gloves", "shoes"], Suit.PartEntities.Keys);
        foreach (var (slot, part) in Suit.PartEntities)
        {
            Assert.True(Suit.PartsContainer.Contains(part));
            var comp = Ents.GetComponent<ModPartComponent>(part);
            Assert.Equal((slot, _suit), (comp.Slot, comp.Suit!.Value));
        }

        // The DNA lock comes built in and cannot be taken out, while the EMP pulse is an ordinary
        // removable module.
        var dna = Ents.GetComponent<ModModuleComponent>(Module("ModModuleDnaLock"));
        Assert.False(dna.Removable);
        Assert.True(Ents.GetComponent<ModModuleComponent>(Module("ModModuleEmpPulse")).Removable);
        var lamp = Ents.GetComponent<ModModuleComponent>(Module("ModModuleHeadLamp"));
        Assert.Equal(_suit, lamp.Suit);
        // A module's action entity exists from map init and is tied to the suit; here it is
        // checked through its name.
        Assert.Equal("helmet lamp module", Ents.GetComponent<MetaDataComponent>(lamp.ActionEntity!.Value).EntityName);
        Assert.True(Ents.EntityExists(Suit.ActivateActionEntity) && Ents.EntityExists(Suit.DeployActionEntity));
        // GetBattery finds the charge source of the core the suit spawns with.
        // ExamineListsComplexityChargeAndModules later ejects that core.
        Assert.NotNull(Sys<ModSuitSystem>().GetBattery((_suit, Suit)));
    }

    [Fact]
    public void WornSuitBindsTheWearerStaysOnWhileActiveAndRetractsWhenTakenOff()
    {
        var client = Wear();
        // Equipping sets the wearer and grants both suit actions plus the actions of modules
        // already installed.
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
        // An active suit can't be taken off.
        Assert.False(Sys<InventorySystem>().TryUnequip(client.Mob, "outerClothing"));

        // Pressing activate again starts deactivation, and 4.5 seconds covers the whole unseal.
        // The suit then comes off: the wearer is cleared, every part returns to the parts
        // container and the granted actions are revoked.
        Press(client, Suit.ActivateActionEntity);
        Seconds(4.5);
        Assert.True(Sys<InventorySystem>().TryUnequip(client.Mob, "outerClothing"));
        Assert.Null(Suit.Wearer);
        Assert.All(Suit.PartEntities.Values, part => Assert.True(Suit.PartsContainer.Contains(part)));
        Assert.Null(Worn(client, "head"));
        Assert.DoesNotContain(Suit.ActivateActionEntity!.Value, granted);
        // The suit only fits the outer slot; its helmet part is what goes on the head.
        Assert.False(Sys<InventorySystem>().TryEquip(client.Mob, _suit, "head"));
    }

    [Fact]
    public void PartsDeployOnePerStepToggleAloneAndBreakTheSealWhenPulledOff()
    {
        var client = Wear();
        // A bare entity is forced into the head slot so the helmet has something to displace.
        var hat = Spawn(null);
        Assert.True(Sys<InventorySystem>().TryEquip(client.Mob, hat, "head", force: true));

        Press(client, Suit.DeployActionEntity);
        // One tick in, only the helmet is on. The displaced hat is held in the helmet part's
        // stored container.
        Ticks(1);
        Assert.Equal(Suit.PartEntities["head"], Worn(client, "head"));
        Assert.Null(Worn(client, "gloves"));
        Assert.Equal(hat, Ents.GetComponent<ModPartComponent>(Suit.PartEntities["head"]).StoredContainer.ContainedEntity);
        Seconds(1.5);
        Assert.Equal(Suit.PartEntities["shoes"], Worn(client, "shoes"));

        // A deployed part is retracted, never taken off as gear.
        Assert.False(Sys<InventorySystem>().TryUnequip(client.Mob, "gloves"));
        // The gloves can't be unequipped like gear. The window's toggle message retracts and
        // redeploys them instead, and each toggle returns true when accepted.
        Assert.True(Send(client, new ModSuitTogglePartMessage("gloves")));
        Assert.Null(Worn(client, "gloves"));
        Assert.True(Send(client, new ModSuitTogglePartMessage("gloves")));

        Press(client, Suit.ActivateActionEntity);
        Seconds(4.5);
        // Forcing the helmet off an active suit drops it to Inactive with a seal-broken popup. The
        // helmet goes back into the suit and the stored hat returns to the head.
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
        // Activation is not instant. The state moves to Activating at once and parts seal one by
        // one: the helmet within 1.1 seconds, gaining armor as it seals, and the shoes later. The
        // run ends about 4.3 seconds in, with the suit Active and powered.
        Press(client, Suit.ActivateActionEntity);
        Assert.Equal(ModSuitState.Activating, Suit.State);
        Seconds(1.1);
        Assert.True(Ents.GetComponent<ModPartComponent>(helmet).Sealed);
        Assert.True(Ents.HasComponent<ArmorComponent>(helmet));
        Assert.False(Ents.GetComponent<ModPartComponent>(Suit.PartEntities["shoes"]).Sealed);
        Seconds(3.2);
        Assert.Equal(ModSuitState.Active, Suit.State);
        Assert.True(Suit.Powered);

        // Deactivation runs the other way. The helmet, sealed first, still has armor after 2
        // seconds and loses it by 4.2, when the state reaches Inactive.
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
        // Each step meets one more condition, so each press is refused by the next check in turn.
        // The order is: parts not all deployed, parts still deploying, wiring panel open, then too
        // little charge.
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
        // A charge of 1 is too little to start, so the suit stays Inactive.
        battery.Comp.CurrentCharge = 1f;
        Press(client, Suit.ActivateActionEntity);
        Assert.Equal("modsuit-no-power", Popups[^1]);
        Assert.Equal(ModSuitState.Inactive, Suit.State);
    }

    [Fact]
    public void SomeoneElseTogglesTheWornSuitAfterADoAfter()
    {
        // A second player one unit away gets the single equipment verb on the worn suit. Using it
        // warns the wearer and starts a timed action; the suit only begins Activating once that
        // action ends.
        var wearer = WearDeployed();
        var other = Join("helper", 1f);
        var verb = Verbs<EquipmentVerb>(other).Single();
        Assert.Equal("modsuit-verb-activate", verb.Text);

        verb.Act!();
        Assert.Equal(ModSuitState.Inactive, Suit.State);
        // The wearer's warning is the strippable system's owner-interaction alert, matched by its
        // key prefix.
        Assert.Contains(Sys<SharedPopupSystem>().Shown, p => p.Message.StartsWith("strippable-component-alert-owner-interact") && p.Recipients.Contains(wearer.Mob));
        // After 3.1 seconds the timed action has finished and activation has started.
        Seconds(3.1);
        Assert.Equal(ModSuitState.Activating, Suit.State);

        // Too far away, no verb is offered.
        Assert.Empty(Verbs<EquipmentVerb>(Join("stranger", 5f)));
    }

    [Fact]
    public void InterfaceOpensForTheWearerOrAnyoneWithHandsAndRefusesOthersMessages()
    {
        var ui = Sys<SharedUserInterfaceSystem>();
        // A suit lying on the floor offers a passer-by the alternative verb that opens its window.
        var passer = Join("passer", 1f);
        Verbs<AlternativeVerb>(passer).Single().Act!();
        Assert.True(ui.IsUiOpen(_suit, ModSuitUiKey.Key, passer.Mob));

        var wearer = Wear();
        // Once the suit is worn, others lose that verb, and the wearer opens the window from an
        // equipment verb instead.
        Assert.Empty(Verbs<AlternativeVerb>(passer));
        Verbs<EquipmentVerb>(wearer).Single(v => v.Text == "modsuit-verb-interface").Act!();
        Assert.True(ui.IsUiOpen(_suit, ModSuitUiKey.Key, wearer.Mob));

        var lamp = Ents.GetComponent<ModModuleComponent>(Module("ModModuleHeadLamp"));
        // The passer's message is refused even with their window open, so the head lamp stays
        // pinned. The same message from the wearer unpins it.
        Assert.False(Send(passer, new ModSuitModulePinMessage(Ents.GetNetEntity(Module("ModModuleHeadLamp")))));
        Assert.True(lamp.Pinned);
        Assert.True(Send(wearer, new ModSuitModulePinMessage(Ents.GetNetEntity(Module("ModModuleHeadLamp")))));
        Assert.False(lamp.Pinned);
    }

    /// <summary>The user uses the module item on the suit; true when it went in.</summary>
    private bool Install(Client client, string proto)
    {
        // The event is handled whether or not the module goes in, because a refusal is answered
        // with a popup. The return value checks the container.
        var module = Spawn(proto);
        var ev = new InteractUsingEvent(client.Mob, module, _suit);
        Ents.RaiseLocalEvent(_suit, ev);
        Assert.True(ev.Handled);
        return Suit.ModulesContainer.Contains(module);
    }

    /// <summary>
    /// Window messages name a module by this network id.
    /// </summary>
    private NetEntity Net(string proto) => Ents.GetNetEntity(Module(proto));

    private void Use(Client client, string proto)
        => Press(client, Ents.GetComponent<ModModuleComponent>(Module(proto)).ActionEntity);

    /// <summary>
    /// Installing and removing modules need this panel open; activation needs it closed.
    /// </summary>
    private void SetPanel(bool open)
        => Sys<SharedWiresSystem>().TogglePanel(_suit, Ents.GetComponent<WiresPanelComponent>(_suit), open);

    private BatteryComponent Battery => Sys<ModSuitSystem>().GetBattery((_suit, Suit))!.Value.Comp;

    /// <summary>
    /// 4.5 seconds covers a full seal or unseal, so the suit ends Active or Inactive.
    /// </summary>
    private void Toggle(Client client)
    {
        Press(client, Suit.ActivateActionEntity);
        Seconds(4.5);
    }

    [Fact]
    public void ModulesInstallOnlyPastEveryCheckInOrder()
    {
        var client = WearDeployed();
        // While active, the suit refuses new modules and won't let the wearer open its panel.
        Toggle(client);
        Assert.False(Install(client, "ModModuleHandLamp"));
        Assert.Equal("modsuit-deactivate-first", Popups[^1]);
        Assert.False(Sys<SharedWiresSystem>().TogglePanel(_suit, Ents.GetComponent<WiresPanelComponent>(_suit), true, client.Mob));
        Assert.Equal("modsuit-panel-sealed", Popups[^1]);

        Toggle(client);
        // Listed in the order the checks run. Each module gets past the checks before its own and
        // is refused by the next one. The panel stays open after the first refusal, so later
        // modules get past that check.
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

        // With every check passed, the lamp goes in, is tied to the suit and grants its action to
        // the wearer at once.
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
        // The wearer's message is accepted, but the closed panel refuses the removal with a popup.
        Assert.True(Send(client, new ModSuitModuleRemoveMessage(Net("ModModuleEmpPulse"))));
        Assert.Equal("modsuit-open-panel-first", Popups[^1]);

        SetPanel(true);
        // The built-in DNA lock is refused even with the panel open.
        Send(client, new ModSuitModuleRemoveMessage(Net("ModModuleDnaLock")));
        Assert.Equal("modsuit-module-not-removable", Popups[^1]);
        // A removed module leaves the container, forgets the suit and lands in the wearer's hand.
        // Its action is taken away from the wearer.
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
        // Modules work only while the suit is active.
        Use(client, "ModModuleEmpPulse");
        Assert.Equal("modsuit-module-suit-inactive", Popups[^1]);

        Toggle(client);
        var before = Battery.CurrentCharge;
        // A use draws its cost from the battery, at least 100 for the EMP pulse. A second use
        // straight after hits the cooldown.
        Use(client, "ModModuleEmpPulse");
        Assert.True(before - Battery.CurrentCharge >= 100f);
        Use(client, "ModModuleEmpPulse");
        Assert.Equal("modsuit-module-cooldown", Popups[^1]);

        // Deactivates, installs the hand lamp through the open panel, then activates again. The
        // panel is shut before each toggle.
        SetPanel(false);
        Toggle(client);
        SetPanel(true);
        Assert.True(Install(client, "ModModuleHandLamp"));
        SetPanel(false);
        Toggle(client);
        var helmet = Suit.PartEntities["head"];
        // The head lamp lights the helmet at radius 4. Using the hand lamp switches the head lamp
        // off and lights the gloves instead, so only one of the two is active. The battery's
        // charge rate then reads -3.
        Use(client, "ModModuleHeadLamp");
        Assert.True(Ents.GetComponent<PointLightComponent>(helmet).Enabled);
        Assert.Equal(4f, Ents.GetComponent<PointLightComponent>(helmet).Radius);
        Use(client, "ModModuleHandLamp");
        Assert.False(Ents.GetComponent<ModModuleComponent>(Module("ModModuleHeadLamp")).Active);
        Assert.False(Ents.GetComponent<PointLightComponent>(helmet).Enabled);
        Assert.True(Ents.GetComponent<PointLightComponent>(Suit.PartEntities["gloves"]).Enabled);
        Assert.Equal(-3f, Battery.ChargeRate);

        var action = Ents.GetComponent<ModModuleComponent>(Module("ModModuleHandLamp")).ActionEntity!.Value;
        // Pinning toggles whether the module's action is among the wearer's actions: the first
        // message removes it, the second gives it back.
        Send(client, new ModSuitModulePinMessage(Net("ModModuleHandLamp")));
        Assert.DoesNotContain(action, Ents.GetComponent<ActionsComponent>(client.Mob).Actions);
        Send(client, new ModSuitModulePinMessage(Net("ModModuleHandLamp")));
        Assert.Contains(action, Ents.GetComponent<ActionsComponent>(client.Mob).Actions);
    }

    [Fact]
    public void DnaLockRefusesEveryoneElse()
    {
        var client = WearDeployed();
        // The lock records the DNA of whoever uses it, here the wearer's.
        Ents.AddComponent(client.Mob, new DnaComponent { DNA = "AGCT" });
        Use(client, "ModModuleDnaLock");
        Assert.Equal("AGCT", Ents.GetComponent<ModDnaLockModuleComponent>(Module("ModModuleDnaLock")).LockedDna);

        var other = Join("helper", 1f);
        // The helper's timed toggle runs to its end but is then refused with access denied. The
        // wearer can still switch the suit on.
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
        // Swaps the EMP pulse for armor plating. Nothing is drawn while the suit is off.
        SetPanel(true);
        Send(client, new ModSuitModuleRemoveMessage(Net("ModModuleEmpPulse")));
        Assert.True(Install(client, "ModModuleArmorPlating"));
        SetPanel(false);
        Assert.Equal(0f, Battery.ChargeRate);

        Toggle(client);
        var plating = Ents.GetComponent<ModModuleComponent>(Module("ModModuleArmorPlating"));
        Assert.True(plating.Active);
        // The plating switches on with the suit, and the charge rate drops to -2.5.
        Assert.Equal(-2.5f, Battery.ChargeRate);
        var hit = new DamageModifyEvent(new DamageSpecifier { DamageDict = { ["Blunt"] = 10 } }, null, client.Mob);
        Ents.RaiseLocalEvent(client.Mob, hit);
        Assert.Equal(4, hit.Damage.GetTotal().Int()); // the boots take 0.8 of it, the plating half of that

        // With 1 charge left, the battery empties within a second. The suit loses power, the
        // plating turns off, the wearer walks at half speed and modules refuse to start.
        Battery.CurrentCharge = 1f;
        Seconds(1);
        Assert.False(Suit.Powered);
        Assert.False(plating.Active);
        Assert.Contains("modsuit-out-of-power", Popups);
        Assert.Equal(0.5f, Ents.GetComponent<MovementSpeedModifierComponent>(client.Mob).WalkSpeedModifier);
        Use(client, "ModModuleHeadLamp");
        Assert.Equal("modsuit-no-power", Popups[^1]);

        // Using a fuel sheet on the suit refuels the core and leaves 5 sheets in the stack. Power,
        // the plating and full walking speed all come back.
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
        // Raises the examine event on the suit and returns the markup lines the suit's systems add
        // to it.
        List<string> Examine()
        {
            var ev = new ExaminedEvent(_suit, _suit, true);
            Ents.RaiseLocalEvent(_suit, ev);
            return ev.Markup;
        }

        var lines = Examine();
        // The first line gives complexity used against the maximum, the second the charge percent.
        // The built-in DNA lock has a line of its own, and the two removable modules one each.
        Assert.Equal("modsuit-examine-complexity (current: 4, max: 10)", lines[0]);
        Assert.Equal("modsuit-examine-charge (percent: 100)", lines[1]);
        Assert.Single(lines, l => l.StartsWith("modsuit-examine-module-builtin"));
        Assert.Equal(2, lines.Count(l => l.StartsWith("modsuit-examine-module (")));

        // With the core ejected from its slot, the charge line becomes a no-core line.
        Assert.True(Sys<ItemSlotsSystem>().TryEject(_suit, Suit.CoreSlotId, null, out _));
        Assert.Equal("modsuit-examine-no-core", Examine()[1]);
    }

    [Fact]
    public void ShieldAndPlatingModulesActThroughTheActiveSuit()
    {
        var client = WearDeployed();
        SetPanel(true);
        // Boot plating halves the shoes' blunt coefficient, from 0.8 to 0.4, while the suit is
        // active.
        Assert.True(Install(client, "ModModuleEmpShield"));
        Assert.True(Install(client, "ModModuleBootPlating"));
        SetPanel(false);
        Toggle(client);
        var boots = Ents.GetComponent<ArmorComponent>(Suit.PartEntities["shoes"]);
        Assert.Equal(0.4f, boots.Modifiers.Coefficients["Blunt"], 3);

        var bystander = Spawn(null, 0.5f);
        // The pulse at the wearer disables a bystander half a unit away, but the EMP shield keeps
        // the active suit untouched. After deactivation, the same pulse disables the suit.
        Sys<SharedEmpSystem>().EmpPulse(Ents.GetComponent<TransformComponent>(client.Mob).Coordinates, 2f, 100f, TimeSpan.FromSeconds(5));
        Assert.True(Ents.HasComponent<EmpDisabledComponent>(bystander));
        Assert.False(Ents.HasComponent<EmpDisabledComponent>(_suit));

        Toggle(client);
        Assert.Equal(0.8f, Ents.GetComponent<ArmorComponent>(Suit.PartEntities["shoes"]).Modifiers.Coefficients["Blunt"], 3);
        Sys<SharedEmpSystem>().EmpPulse(Ents.GetComponent<TransformComponent>(client.Mob).Coordinates, 2f, 100f, TimeSpan.FromSeconds(5));
        Assert.True(Ents.HasComponent<EmpDisabledComponent>(_suit));
    }

    // The modules with systems of their own, grouped by kind.

    /// <summary>A deployed, active suit on a new wearer, with the modules put in through the open panel first.</summary>
    private Client WearActive(params string[] modules)
    {
        // Each install is asserted, so a refused module fails the test here rather than later.
        var client = WearDeployed();
        SetPanel(true);
        foreach (var module in modules)
            Assert.True(Install(client, module));
        SetPanel(false);
        Toggle(client);
        Assert.Equal(ModSuitState.Active, Suit.State);
        return client;
    }

    private ModModuleComponent ModuleComp(string proto) => Ents.GetComponent<ModModuleComponent>(Module(proto));

    private HashSet<EntityUid> Actions(Client client) => Ents.GetComponent<ActionsComponent>(client.Mob).Actions;

    /// <summary>
    /// The map the tests spawn on; aimed and placed coordinates are taken relative to it.
    /// </summary>
    private EntityUid MapUid => Sys<SharedMapSystem>().GetMap(Server.DefaultMap);

    private Vector2 Position(EntityUid uid) => Sys<SharedTransformSystem>().GetWorldPosition(uid);

    /// <summary>
    /// EnsureComponent gives bare spawned entities a body, so their velocity and body type can be
    /// set.
    /// </summary>
    private PhysicsComponent Body(EntityUid uid) => Ents.EnsureComponent<PhysicsComponent>(uid);

    /// <summary>The client's player aims a world-target action at a point of the map.</summary>
    private void Aim(Client client, EntityUid? action, float x, float y)
    {
        // Fills the target on the action's own event and passes that event along, so the action
        // sees an aimed point.
        var ev = Ents.GetComponent<WorldTargetActionComponent>(action!.Value).Event!;
        ev.Target = new EntityCoordinates(MapUid, x, y);
        Sys<SharedActionsSystem>().PerformAction(client.Mob, (action.Value, Ents.GetComponent<ActionComponent>(action.Value)), ev);
    }

    /// <summary>What the client's input sends the server.</summary>
    private void Input(Client client, object message) => Ents.EventBus.RaiseNetworkEventFromSession(message, client.Session);

    /// <summary>A grid with gravity, its tiles in a row from the origin.</summary>
    private EntityUid Grid(params string[] tiles)
    {
        // Each tile id comes from its tile prototype. The gravity component is what lets the
        // sphere form start on the grid.
        var grid = Spawn(null);
        var comp = Ents.AddComponent<MapGridComponent>(grid);
        Ents.AddComponent<GravityComponent>(grid);
        for (var x = 0; x < tiles.Length; x++)
            comp.Tiles[new Vector2i(x, 0)] = new Tile(Server.Prototypes.Index<ContentTileDefinition>(tiles[x]).TileId);
        return grid;
    }

    /// <summary>
    /// y 0.5 is the middle of the grid's single row, so x + 0.5 is the centre of tile x.
    /// </summary>
    private void Place(EntityUid uid, EntityUid parent, float x, float y = 0.5f)
        => Sys<SharedTransformSystem>().SetCoordinates(uid, new EntityCoordinates(parent, x, y));

    private DamageSpecifier Damage(string type, int amount) => new() { DamageDict = { [type] = amount } };

    [Fact]
    public void ChameleonAndCloakModulesDisguiseTheSuitAndHideTheWearer()
    {
        // Installing the chameleon module puts a chameleon component on the suit, set to the
        // suit's own prototype. Choosing the helmet renames the suit; removal restores the name
        // and takes the component away.
        var client = Wear();
        SetPanel(true);
        Assert.True(Install(client, "ModModuleChameleon"));
        Assert.Equal("ClothingModSuitStandard", Ents.GetComponent<ChameleonClothingComponent>(_suit).SelectedId);
        Sys<SharedChameleonClothingSystem>().SetSelectedPrototype(_suit, "ClothingHeadModStandard");
        Assert.Equal("MOD helmet", Ents.GetComponent<MetaDataComponent>(_suit).EntityName);
        Send(client, new ModSuitModuleRemoveMessage(Net("ModModuleChameleon")));
        Assert.Equal("MOD control unit", Ents.GetComponent<MetaDataComponent>(_suit).EntityName);
        Assert.False(Ents.HasComponent<ChameleonClothingComponent>(_suit));

        // A suit that is chameleon clothing of its own keeps its look and its component through the module.
        Ents.AddComponent<ChameleonClothingComponent>(_suit);
        Sys<SharedChameleonClothingSystem>().SetSelectedPrototype(_suit, "ClothingHeadModStandard");
        Assert.True(Install(client, "ModModuleChameleon"));
        Assert.Equal("MOD helmet", Ents.GetComponent<MetaDataComponent>(_suit).EntityName);
        Send(client, new ModSuitModuleRemoveMessage(Net("ModModuleChameleon")));
        Assert.Equal("ClothingHeadModStandard", Ents.GetComponent<ChameleonClothingComponent>(_suit).SelectedId);

        // The suit was only worn, never deployed, so the parts deploy and the suit activates
        // before the cloak is used. The wearer is then marked cloaked by this module.
        Assert.True(Install(client, "ModModuleCloak"));
        SetPanel(false);
        Press(client, Suit.DeployActionEntity);
        Seconds(1.5);
        Toggle(client);
        Use(client, "ModModuleCloak");
        Assert.Equal(Module("ModModuleCloak"), Ents.GetComponent<ModCloakedComponent>(client.Mob).Module);

        // Hurting oneself keeps the cloak; a blow from someone else breaks it.
        Ents.AddComponent<DamageableComponent>(client.Mob);
        Sys<DamageableSystem>().TryChangeDamage(client.Mob, Damage("Piercing", 5), origin: client.Mob);
        Assert.True(ModuleComp("ModModuleCloak").Active);
        // A fresh entity as the origin makes this someone else's blow.
        Sys<DamageableSystem>().TryChangeDamage(client.Mob, Damage("Piercing", 5), origin: Spawn(null));
        Assert.False(ModuleComp("ModModuleCloak").Active);
        Assert.False(Ents.HasComponent<ModCloakedComponent>(client.Mob));
        Assert.Equal("modsuit-cloak-broken", Popups[^1]);

        // Swinging a weapon or firing a gun breaks it as well.
        Use(client, "ModModuleCloak");
        var swing = new MeleeAttackEvent(client.Mob);
        Ents.RaiseLocalEvent(client.Mob, ref swing);
        Assert.False(ModuleComp("ModModuleCloak").Active);
        Use(client, "ModModuleCloak");
        var gun = Spawn(null);
        var shot = new SelfBeforeGunShotEvent(client.Mob, (gun, Ents.AddComponent<GunComponent>(gun)));
        Ents.RaiseLocalEvent(client.Mob, ref shot);
        Assert.False(ModuleComp("ModModuleCloak").Active);
        Assert.False(Ents.HasComponent<ModCloakedComponent>(client.Mob));
    }

    [Fact]
    public void DeviceModuleHandsOutTheDeviceTheSelectorPicksAndGrantModulesAddToTheirPart()
    {
        // The device module comes with a selector action. With both hands full, the device can't
        // be handed out.
        var client = WearActive("ModModuleDevice", "ModModuleVisor");
        var module = Module("ModModuleDevice");
        var device = Ents.GetComponent<ModDeviceModuleComponent>(module);
        var selector = Ents.GetComponent<ModDeviceSelectorComponent>(module);
        Assert.Contains(selector.SelectActionEntity!.Value, Actions(client));

        var hands = Sys<SharedHandsSystem>();
        var full = new[] { Spawn(null), Spawn(null) };
        foreach (var item in full)
            hands.TryPickupAnyHand(client.Mob, item);
        Use(client, "ModModuleDevice");
        Assert.Equal("modsuit-module-hands-full", Popups[^1]);
        foreach (var item in full)
            Ents.DeleteEntity(item);

        // With free hands, the module puts its wrench into one of them.
        Use(client, "ModModuleDevice");
        var wrench = device.DeviceEntity!.Value;
        Assert.True(hands.IsHolding(client.Mob, wrench, out _));
        var other = Spawn(null);
        hands.TryPickupAnyHand(client.Mob, other);

        // The radial menu opens for the wearer, and the clamp they choose replaces the wrench in hand, the other hand still full.
        Press(client, selector.SelectActionEntity);
        var ui = Sys<SharedUserInterfaceSystem>();
        Assert.True(ui.IsUiOpen(module, RadialSelectorUiKey.Key, client.Mob));
        Input(client, new BoundUIWrapMessage(Ents.GetNetEntity(module), new RadialSelectorSelectedMessage("ModDeviceClamp"), RadialSelectorUiKey.Key));
        Assert.False(ui.IsUiOpen(module, RadialSelectorUiKey.Key, client.Mob));
        // One tick lets the old device be deleted before the new one is checked.
        Ticks(1);
        Assert.False(Ents.EntityExists(wrench));
        var clamp = device.DeviceEntity!.Value;
        Assert.Equal("ModDeviceClamp", Ents.GetComponent<MetaDataComponent>(clamp).EntityPrototype!.ID);
        Assert.True(hands.IsHolding(client.Mob, clamp, out _));
        Assert.True(hands.IsHolding(client.Mob, other, out _));

        // Dropped, the device turns the module off and goes back into it.
        hands.RemoveHeld(clamp);
        Sys<SharedTransformSystem>().DropNextTo(clamp, client.Mob);
        // The unequip event is raised after the drop; the device returns to the module's container
        // a tick later.
        Ents.RaiseLocalEvent(clamp, new GotUnequippedHandEvent(client.Mob, clamp));
        Assert.False(ModuleComp("ModModuleDevice").Active);
        Ticks(1);
        Assert.True(device.DeviceContainer.Contains(clamp));

        var helmet = Suit.PartEntities["head"];
        // The visor adds a toggle to the helmet and activates it; using it again removes that
        // component.
        Use(client, "ModModuleVisor");
        Assert.True(Ents.GetComponent<ItemToggleComponent>(helmet).Activated);
        Use(client, "ModModuleVisor");
        Assert.False(Ents.HasComponent<ItemToggleComponent>(helmet));
    }

    [Fact]
    public void EnergyShieldBlocksOneBlowAtATimeAndRecharges()
    {
        var client = WearActive("ModModuleEnergyShield");
        Ents.AddComponent<DamageableComponent>(client.Mob);
        var shield = Ents.GetComponent<ModEnergyShieldModuleComponent>(Module("ModModuleEnergyShield"));
        var attacker = Spawn(null, 1f);
        var charge = Battery.CurrentCharge;
        // A blow from another entity is absorbed whole for 50 charge, with a block popup.
        Assert.Empty(Sys<DamageableSystem>().TryChangeDamage(client.Mob, Damage("Piercing", 10), origin: attacker)!.DamageDict);
        Assert.Equal(50f, charge - Battery.CurrentCharge, 1);
        Assert.Equal("modsuit-energy-shield-block", Popups[^1]);

        // The second blow passes in full at 10. 2.1 seconds later one charge is back.
        Assert.Equal(10, Sys<DamageableSystem>().TryChangeDamage(client.Mob, Damage("Piercing", 10), origin: attacker)!.GetTotal().Int());
        Seconds(2.1);
        Assert.Equal(1, shield.Charges);
    }

    [Fact]
    public void DampenerSlowsProjectilesInItsFieldAndWeakensTheirHits()
    {
        var client = WearActive("ModModuleDampener");
        // With the field on, a bullet one unit away at speed 6 is slowed to 3 within a tick. Its
        // hit is halved, from 10 to 5.
        Use(client, "ModModuleDampener");
        var bullet = Spawn(null, 1f);
        Ents.AddComponent<ProjectileComponent>(bullet);
        Body(bullet).LinearVelocity = new Vector2(6f, 0f);
        Ticks(1);
        Assert.Equal(3f, Body(bullet).LinearVelocity.X, 3);
        var hit = new ProjectileHitEvent(Damage("Piercing", 10), client.Mob);
        Ents.RaiseLocalEvent(bullet, ref hit);
        Assert.Equal(5, hit.Damage.GetTotal().Int());

        // Out past the field's edge, the bullet gets its speed back.
        Seconds(0.5);
        Assert.Equal(6f, Body(bullet).LinearVelocity.X, 3);
        Assert.False(Ents.HasComponent<ModDampenedProjectileComponent>(bullet));

        // Switching off removes the field from the wearer a tick later.
        Use(client, "ModModuleDampener");
        Ticks(1);
        Assert.False(Ents.HasComponent<ModDampenerFieldComponent>(client.Mob));
    }

    [Fact]
    public void ShootingAssistantCyclesModesThatChangeTheHeldGunAndTheShots()
    {
        var client = WearActive("ModModuleShootingAssistant");
        var assistant = Ents.GetComponent<ModShootingAssistantModuleComponent>(Module("ModModuleShootingAssistant"));
        var gun = Spawn(null);
        var stats = Ents.AddComponent<GunComponent>(gun);
        Sys<SharedHandsSystem>().TryPickupAnyHand(client.Mob, gun);

        // Cycling first picks the stormtrooper mode. Using the module then sets the held gun's
        // fire rate to 16 and its minimum angle to 5 degrees.
        Press(client, assistant.CycleActionEntity);
        Assert.Equal("modsuit-shooting-mode-stormtrooper", Popups[^1]);
        Use(client, "ModModuleShootingAssistant");
        Assert.Equal(16f, stats.FireRateModified);
        Assert.Equal(5, stats.MinAngleModified.Degrees, 3);

        // Cycling again while on switches the mode at once. Fire rate becomes 8, projectile speed
        // 37.5 and walk speed 0.75, and a shot's damage goes from 8 to 10.
        Press(client, assistant.CycleActionEntity);
        Assert.Equal(8f, stats.FireRateModified);
        Assert.Equal(37.5f, stats.ProjectileSpeedModified);
        Assert.Equal(0.75f, Ents.GetComponent<MovementSpeedModifierComponent>(client.Mob).WalkSpeedModifier);
        var bullet = Spawn(null);
        Ents.AddComponent(bullet, new ProjectileComponent { Damage = Damage("Piercing", 8) });
        var shot = new PlayerShotProjectileEvent(client.Mob, bullet);
        Ents.EventBus.RaiseEvent(ref shot);
        Assert.Equal(10, Ents.GetComponent<ProjectileComponent>(bullet).Damage.GetTotal().Int());

        // Switching off restores projectile speed 25 and full walk speed, and removes the marker
        // from the wearer after a tick.
        Use(client, "ModModuleShootingAssistant");
        Ticks(1);
        Assert.Equal(25f, stats.ProjectileSpeedModified);
        Assert.Equal(1f, Ents.GetComponent<MovementSpeedModifierComponent>(client.Mob).WalkSpeedModifier);
        Assert.False(Ents.HasComponent<ModShootingAssistantComponent>(client.Mob));
    }

    [Fact]
    public void SphereFiresPacedHomingMissilesOnlyInThinAir()
    {
        var client = WearActive("ModModuleSphere");
        // Gravity on the map lets the sphere form start, which grants the missile action.
        Ents.AddComponent<GravityComponent>(MapUid);
        Use(client, "ModModuleSphere");
        var sphere = Ents.GetComponent<ModSphereTransformModuleComponent>(Module("ModModuleSphere"));
        Assert.Contains(sphere.MissileActionEntity!.Value, Actions(client));

        // Missiles are refused in air of 200 moles and allowed at 5.
        var air = Ents.AddComponent<LavalandAtmosphereComponent>(MapUid);
        air.Mixture.TotalMoles = 200f;
        Aim(client, sphere.MissileActionEntity, 4f, 0f);
        Assert.Equal("modsuit-sphere-missile-pressure", Popups[^1]);

        air.Mixture.TotalMoles = 5f;
        var prey = Spawn("MobGoliath", 4.3f);
        var charge = Battery.CurrentCharge;
        // A launch costs 30 charge and releases the missiles paced: one after a tick, three after
        // half a second. All home on the goliath near the aim point, and the first is past speed
        // 19.
        Aim(client, sphere.MissileActionEntity, 4f, 0f);
        Assert.Equal(30f, charge - Battery.CurrentCharge, 1);
        Ticks(1);
        Assert.Single(Ents.EntityQuery<ModMiningMissileComponent>());
        Seconds(0.5);
        var missiles = Ents.EntityQuery<ModMiningMissileComponent>().Select(m => m.Owner).ToList();
        Assert.Equal(3, missiles.Count);
        Assert.All(missiles, m => Assert.Equal(prey, Ents.GetComponent<HomingProjectileComponent>(m).Target));
        Assert.True(Body(missiles[0]).LinearVelocity.X > 19f);

        // A missile's hit on the goliath does four times its base damage, 10 to 40.
        var hit = new ProjectileHitEvent(Damage("Blunt", 10), prey);
        Ents.RaiseLocalEvent(missiles[0], ref hit);
        Assert.Equal(40, hit.Damage.GetTotal().Int());
    }

    [Fact]
    public void KinesisHoldsABodyAtTheCursorAndFlingsIt()
    {
        var client = WearActive("ModModuleKinesis");
        Use(client, "ModModuleKinesis");
        var kinesis = Ents.GetComponent<ModKinesisModuleComponent>(Module("ModModuleKinesis"));
        NetCoordinates Cursor(float x, float y) => new(Ents.GetNetEntity(MapUid), new Vector2(x, y));

        // Kinesis refuses a static body and holds nothing.
        var pillar = Spawn(null, -2f);
        Body(pillar).BodyType = BodyType.Static;
        Input(client, new ModKinesisGrabEvent { Target = Ents.GetNetEntity(pillar), Cursor = Cursor(-2f, 2f) });
        Assert.Null(kinesis.Held);

        // Grabbing the crate costs 10 charge, lifts it into the air and brings it to the cursor's
        // height within a second.
        var crate = Spawn(null, 3f);
        var body = Body(crate);
        var charge = Battery.CurrentCharge;
        Input(client, new ModKinesisGrabEvent { Target = Ents.GetNetEntity(crate), Cursor = Cursor(3f, 2f) });
        Assert.Equal(crate, kinesis.Held);
        Assert.Equal(BodyStatus.InAir, body.BodyStatus);
        Assert.Equal(10f, charge - Battery.CurrentCharge, 1);
        Seconds(1);
        Assert.Equal(2f, Position(crate).Y, 1);

        // Moving the cursor down and releasing a few ticks later throws the crate downward faster
        // than 1.5.
        Input(client, new ModKinesisCursorEvent { Cursor = Cursor(3f, -6f) });
        Ticks(3);
        Input(client, new ModKinesisReleaseEvent());
        Assert.Null(kinesis.Held);
        Assert.True(Ents.HasComponent<ThrownItemComponent>(crate));
        Assert.True(body.LinearVelocity.Y < -1.5f);
    }

    [Fact]
    public void MagnetDrawsLooseItemsInToBePulledAndLaunchesWhatIsPulled()
    {
        var client = WearActive("ModModuleMagnet");
        var action = ModuleComp("ModModuleMagnet").ActionEntity;
        // Aimed where nothing lies, the magnet refuses.
        Aim(client, action, 0f, 6f);
        Assert.Equal("modsuit-magnet-invalid", Popups[^1]);

        // A loose item with a body four units away is drawn in and becomes pulled, ending 0.5 to
        // 1.5 from the wearer.
        var crate = Spawn(null, 4f);
        Ents.AddComponent<ItemComponent>(crate);
        Body(crate);
        Aim(client, action, 4f, 0f);
        Seconds(1);
        Assert.Equal(crate, Ents.GetComponent<PullerComponent>(client.Mob).Pulling);
        Assert.InRange(Position(crate).X, 0.5f, 1.5f);

        Seconds(0.1); // the magnet's cooldown runs out
        // Aimed the other way, the magnet lets go of what it pulls and launches it that way at
        // over 10.
        Aim(client, action, -5f, 0f);
        Assert.Null(Ents.GetComponent<PullerComponent>(client.Mob).Pulling);
        Assert.True(Body(crate).LinearVelocity.X < -10f);
    }

    [Fact]
    public void ClampGrabsOneItemAtATimeAndLetsGoWhereClickedOrWhenStowed()
    {
        var client = WearActive("ModModuleClamp");
        // Using the module hands out its clamp. Clicks with it are raised as after-interact events
        // at height 1.
        Use(client, "ModModuleClamp");
        var clamp = Ents.GetComponent<ModDeviceModuleComponent>(Module("ModModuleClamp")).DeviceEntity!.Value;
        var held = Ents.GetComponent<ModClampComponent>(clamp).Container;
        bool Click(EntityUid? target, float x)
        {
            var ev = new AfterInteractEvent(client.Mob, clamp, target, new EntityCoordinates(MapUid, x, 1f), true);
            Ents.RaiseLocalEvent(clamp, ev);
            return ev.Handled;
        }

        var box = Spawn(null, 1f);
        Ents.AddComponent<ItemComponent>(box);
        // Grabbing takes about 2.6 seconds. While one item is held, another is refused.
        Assert.True(Click(box, 1f));
        Seconds(2.6);
        Assert.True(held.Contains(box));

        var other = Spawn(null, 1f);
        Ents.AddComponent<ItemComponent>(other);
        Assert.True(Click(other, 1f));
        Assert.Equal("modsuit-clamp-full", Popups[^1]);

        // A click on empty ground at x 2 sets the item down at exactly (2, 1) after a short delay.
        Assert.True(Click(null, 2f));
        Seconds(1.1);
        Assert.False(held.Contains(box));
        Assert.Equal(new Vector2(2f, 1f), Position(box));

        // Using the module again stows the clamp and lets go of what it holds.
        Click(box, 2f);
        Seconds(2.6);
        Use(client, "ModModuleClamp");
        Assert.False(held.Contains(box));
    }

    [Fact]
    public void MagneticHarnessPullsALooseGunBackIntoItsSlotAndFollowsTheWearer()
    {
        var client = WearActive("ModModuleHarness");
        var gun = Spawn(null);
        Ents.AddComponent<GunComponent>(gun);
        // The gun is made wearable in suit storage. Equipping it there magnetizes it and records
        // the slot.
        Ents.AddComponent(gun, new ClothingComponent { Slots = SlotFlags.SUITSTORAGE });
        Body(gun);
        Assert.True(Sys<InventorySystem>().TryEquip(client.Mob, gun, "suitstorage"));
        Assert.Equal("suitstorage", Ents.GetComponent<ModMagnetizedGunComponent>(gun).Slot);

        // Unequipped and left three units away, the gun flies back in the air and is part of the
        // way after a second. 1.5 seconds later it is back in its slot and on the ground.
        Assert.True(Sys<InventorySystem>().TryUnequip(client.Mob, "suitstorage"));
        Place(gun, MapUid, 3f, 0f);
        Seconds(1);
        Assert.Equal(BodyStatus.InAir, Body(gun).BodyStatus);
        Assert.InRange(Position(gun).X, 2f, 2.9f);
        Seconds(1.5);
        Assert.Equal(gun, Worn(client, "suitstorage"));
        Assert.Equal(BodyStatus.OnGround, Body(gun).BodyStatus);

        // Allowed while the suit is off, the harness stays on through deactivation and follows the suit to its next wearer.
        ModuleComp("ModModuleHarness").AllowFlags = ModModuleAllowFlags.Inactive;
        Toggle(client);
        Assert.True(Ents.HasComponent<ModMagneticHarnessComponent>(client.Mob));
        Assert.True(Sys<InventorySystem>().TryUnequip(client.Mob, "outerClothing"));
        Assert.False(Ents.HasComponent<ModMagneticHarnessComponent>(client.Mob));
        var next = Join("next", 1f);
        Assert.True(Sys<InventorySystem>().TryEquip(next.Mob, _suit, "outerClothing"));
        Assert.True(Ents.HasComponent<ModMagneticHarnessComponent>(next.Mob));
    }

    [Fact]
    public void SphereFormIsRefusedOrLeftWhenTheWearerCannotRoll()
    {
        var client = WearActive("ModModuleSphere");
        // Buckled or ensnared, the wearer can't take the sphere form; each refusal has its own
        // popup.
        Place(client.Mob, Grid("FloorBasalt"), 0.5f);
        var buckle = Ents.AddComponent<BuckleComponent>(client.Mob);
        buckle.Buckled = true;
        Use(client, "ModModuleSphere");
        Assert.Equal("modsuit-sphere-buckled", Popups[^1]);
        buckle.Buckled = false;
        var snare = Ents.AddComponent<EnsnareableComponent>(client.Mob);
        snare.IsEnsnared = true;
        Use(client, "ModModuleSphere");
        Assert.Equal("modsuit-sphere-ensnared", Popups[^1]);
        snare.IsEnsnared = false;

        // In the form: a snare, a knockdown at stamina crit, or death ends it at once.
        Ents.AddComponent<StaminaComponent>(client.Mob);
        Ents.EnsureComponent<MobStateComponent>(client.Mob);
        foreach (var end in new Action[]
        {
            () => Ents.RaiseLocalEvent(client.Mob, new EnsnaredChangedEvent(true)),
            () =>
            {
                // Stamina damage of 100 lets the knockdown go through while in form. Healing it
                // afterwards lets the next round start.
                Sys<SharedStaminaSystem>().TakeStaminaDamage(client.Mob, 100f);
                Assert.True(Sys<SharedStunSystem>().TryKnockdown(client.Mob, TimeSpan.FromSeconds(1)));
                Sys<SharedStaminaSystem>().TakeStaminaDamage(client.Mob, -100f);
            },
            () => Sys<MobStateSystem>().ChangeMobState(client.Mob, MobState.Dead),
        })
        {
            // Each round waits 1.5 seconds, enters the form, then ends it with the next cause; the
            // last round kills the wearer.
            Seconds(1.5);
            Use(client, "ModModuleSphere");
            Assert.True(Ents.HasComponent<ModSphereFormComponent>(client.Mob));
            end();
            Assert.False(ModuleComp("ModModuleSphere").Active);
        }
    }

    [Fact]
    public void SphereFormRollsOnTheTileDrillsAndKnocksDownWhatItMeetsAndBounces()
    {
        var client = WearActive("ModModuleSphere", "ModModuleSphereDrill");
        // With no grid under the wearer there is no gravity, so the form is refused.
        Use(client, "ModModuleSphere");
        Assert.Equal("modsuit-sphere-no-gravity", Popups[^1]);

        var grid = Grid(Enumerable.Repeat("FloorBasalt", 40).ToArray());
        Place(client.Mob, grid, 0.5f);
        Ents.AddComponent<StaminaComponent>(client.Mob);
        Use(client, "ModModuleSphere");
        var form = Ents.GetComponent<ModSphereFormComponent>(client.Mob);
        // In form, the wearer can't move by input, interact or be knocked down.
        Assert.False(Ents.GetComponent<InputMoverComponent>(client.Mob).CanMove);
        Assert.False(Sys<ActionBlockerSystem>().CanInteract(client.Mob, _suit));
        Assert.False(Sys<SharedStunSystem>().TryKnockdown(client.Mob, TimeSpan.FromSeconds(1)));

        // Thrust east, then coast: the basalt's friction halves the rolling resistance.
        var body = Body(client.Mob);
        // One second of thrust brings the speed to 6 to 6.6. Coasting then loses 0.8 in a second.
        Input(client, new ModSphereSteerEvent { Offset = new Vector2(6f, 0f), Thrusting = true });
        Seconds(1);
        Assert.InRange(body.LinearVelocity.X, 6f, 6.6f);
        Input(client, new ModSphereSteerEvent { Offset = new Vector2(6f, 0f) });
        var coasting = body.LinearVelocity.X;
        Seconds(1);
        Assert.Equal(0.8f, coasting - body.LinearVelocity.X, 1);

        var mob = Spawn("MobHumanDressed");
        // A standing mob half a unit ahead is knocked down on contact. The wearer takes 35 stamina
        // damage and keeps 75 to 80 percent of the speed.
        Place(mob, grid, Position(client.Mob).X + 0.5f);
        var speed = body.LinearVelocity.X;
        Ticks(1);
        Assert.True(Sys<StandingStateSystem>().IsDown(mob));
        Assert.Equal(35f, Ents.GetComponent<StaminaComponent>(client.Mob).StaminaDamage);
        Assert.InRange(body.LinearVelocity.X, 0.75f * speed, 0.8f * speed);

        // The drill breaks a rock and rolls on through it; a wall it cannot drill bounces it back.
        var rock = Spawn(null);
        // A static, damageable rock just ahead takes 50 damage and is recorded in the form's hits,
        // and the wearer rolls past it.
        Body(rock).BodyType = BodyType.Static;
        Ents.AddComponent<DamageableComponent>(rock);
        Place(rock, grid, Position(client.Mob).X + 1.02f);
        Ticks(5);
        Assert.Contains(rock, form.Hits);
        Assert.Equal(50, Ents.GetComponent<DamageableComponent>(rock).Damage.GetTotal().Int());
        Assert.True(Position(client.Mob).X > Position(rock).X - 0.9f);

        // A static wall with no damage component turns the velocity negative and records an
        // impact.
        var wall = Spawn(null);
        Body(wall).BodyType = BodyType.Static;
        Place(wall, grid, Position(client.Mob).X + 1.05f);
        Ticks(3);
        Assert.True(body.LinearVelocity.X < 0f);
        Assert.True(form.ImpactStrength > 0f);

        // Stamina damage of 100 ends the form and turns the module off.
        Sys<SharedStaminaSystem>().TakeStaminaDamage(client.Mob, 100f);
        Ticks(1);
        Assert.False(ModuleComp("ModModuleSphere").Active);
        Assert.False(Ents.HasComponent<ModSphereFormComponent>(client.Mob));
    }

    [Fact]
    public void AshCoatGrowsOnAshAndInStormsCandelaLaysBeaconsAndTheLoudspeakerRegisters()
    {
        var client = WearActive("ModModuleAshCoat", "ModModuleCandela", "ModModuleLoudspeaker");
        // From the origin the tiles run basalt, two ash, steel, then basalt. Stepping onto each of
        // the first three gives 0, 1 and 2 ash layers.
        var grid = Grid("FloorBasalt", "FloorAsh", "FloorAsh", "FloorSteel", "FloorBasalt", "FloorBasalt", "FloorBasalt");
        var coat = Ents.GetComponent<ModAshCoatComponent>(client.Mob);
        foreach (var (x, layers) in new[] { (0, 0), (1, 1), (2, 2) })
        {
            Place(client.Mob, grid, x + 0.5f);
            Ticks(1);
            Assert.Equal(layers, coat.Layers);
        }

        // Two layers fill the coat, shown with a popup. Walk speed goes to 1.1 and damage taken is
        // halved.
        Assert.Equal("modsuit-ash-full", Popups[^1]);
        Assert.Equal(1.1f, Ents.GetComponent<MovementSpeedModifierComponent>(client.Mob).WalkSpeedModifier, 3);
        var hit = new DamageModifyEvent(Damage("Piercing", 10), null, client.Mob);
        Ents.RaiseLocalEvent(client.Mob, hit);
        Assert.Equal(5, hit.Damage.GetTotal().Int());

        // On steel one layer drops off; on basalt the coat holds. An ash storm on the map grows it
        // back to two.
        Place(client.Mob, grid, 3.5f);
        Ticks(1);
        Assert.Equal(1, coat.Layers);
        Place(client.Mob, grid, 4.5f);
        Ticks(1);
        Assert.Equal(1, coat.Layers);
        Ents.AddComponent<WeatherComponent>(MapUid).Weather["AshStorm"] = new WeatherData();
        Ticks(1);
        Assert.Equal(2, coat.Layers);

        // Candela: a beacon from the suit's storage each time the wearer is far enough from the last.
        var storage = Ents.GetComponent<StorageComponent>(_suit).Container;
        var beacons = new[] { Spawn("ModCandelaBeacon"), Spawn("ModCandelaBeacon") };
        foreach (var beacon in beacons)
            Sys<SharedContainerSystem>().Insert(beacon, storage);
        // The first use anchors and lights a beacon at the start. Two tiles on, the second beacon
        // stays stored; at 3.6 it is laid at the tile centre (3.5, 0.5). Further on, with the
        // storage empty, the empty popup shows only once.
        Place(client.Mob, grid, 0.5f);
        Use(client, "ModModuleCandela");
        Ticks(1);
        Assert.True(Ents.GetComponent<TransformComponent>(beacons[0]).Anchored);
        Assert.True(Ents.GetComponent<ItemToggleComponent>(beacons[0]).Activated);
        Place(client.Mob, grid, 2.5f);
        Ticks(1);
        Assert.Contains(beacons[1], storage.ContainedEntities);
        Place(client.Mob, grid, 3.6f);
        Ticks(1);
        Assert.Equal(new Vector2(3.5f, 0.5f), Position(beacons[1]));
        Place(client.Mob, grid, 6.6f);
        Ticks(2);
        Assert.Single(Popups, p => p == "modsuit-candela-empty");

        var speaker = Module("ModModuleLoudspeaker");
        // Using the loudspeaker registers the module as the wearer's loudspeaker; using it again
        // removes the holder component.
        Use(client, "ModModuleLoudspeaker");
        Assert.Equal([speaker], Ents.GetComponent<LoudspeakerHolderComponent>(client.Mob).Loudspeakers);
        Use(client, "ModModuleLoudspeaker");
        Assert.False(Ents.HasComponent<LoudspeakerHolderComponent>(client.Mob));
    }
}
