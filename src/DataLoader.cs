/*
 * Builds per-unit-type stat records in code and answers which unit types a player may place.
 * LoadUnitData resets a fresh UnitData to shared defaults and then overwrites selected fields in
 * one switch case per UnitType, so each call returns a new, independent record.
 * GetUserPlayableUnits runs LoadUnitData over every UnitType value once, keeps the types whose
 * record has a non-null touchRestriction, and caches that list in a static field for every later
 * call. Some records name other unit types in spawnUnits, which ties those entries together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stateless apart from the cached playable-unit list; both members are static, so no instance is
/// ever needed.
/// </summary>
public class DataLoader {
	/// <summary>
	/// Stays null until the first GetUserPlayableUnits call fills it. After that, the same list
	/// object is handed to every caller, so any change a caller makes to it is seen by all later
	/// callers.
	/// </summary>
	private static List<UnitType> userPlayableUnits = null;

	/// <summary>
	/// Returns the unit types whose loaded data sets a touchRestriction. On the first call this
	/// builds one UnitData per enum value through LoadUnitData. Later calls return the cached list
	/// without reloading, so changes to LoadUnitData made while the game is running are not picked
	/// up once the cache exists.
	/// </summary>
	public static List<UnitType> GetUserPlayableUnits() {
		// A filled cache short-circuits the whole scan, even if the cached list happens to be
		// empty.
		if (userPlayableUnits != null) {
			return userPlayableUnits;
		}
		// The cache field is assigned before it is filled, so it points at the list that the loop
		// then populates.
		userPlayableUnits = new List<UnitType>();
		// Enum.GetValues returns the values sorted by their underlying numbers, so the playable
		// list follows enum value order rather than the order of the switch cases.
		foreach (UnitType eachType in Enum.GetValues(typeof(UnitType))) {
			UnitData data = LoadUnitData (eachType);
			// A non-null touchRestriction is the only test for being playable. Any case that sets
			// it, including spells such as FireBomb or Magnet, is included. Helper types such as
			// RaccoonBomb, Chipmunk or ArtilleryShell leave it null and are excluded, as are
			// unknown types that fall to the default branch.
			if (data.touchRestriction != null) {
				userPlayableUnits.Add (eachType);
			}
		}
		// The return value is the same object now stored in the cache.
		return userPlayableUnits;
	}

	/// <summary>
	/// Creates a new UnitData, writes the shared defaults, then applies the overrides for the given
	/// type. Fields that no case touches keep their defaults, and fields that neither the defaults
	/// nor the case set keep whatever UnitData's own initialisation leaves. This applies for
	/// example to energyCost, hitPoint, name, visionTier, attackSpeed, continuousDamage,
	/// canAttackWoTarget and isActiveAtDestination. A type without a case still returns a record,
	/// after logging a message.
	/// </summary>
	public static UnitData LoadUnitData(UnitType type) {
		// A fresh object per call, so callers may change the returned record without affecting
		// other calls or the playable-list scan.
		UnitData data = new UnitData ();
		//general data
		data.availableLevel = 0;
		// A range of 0 is the default; only the ranged entries (SniperMice 2.5, Gunslinger 3,
		// Bomber 3, Artillery 11) override it.
		data.range = 0;
		data.damageArea = 0;
		// Null here is what keeps a type out of GetUserPlayableUnits. A case must set a string to
		// make its type playable.
		data.touchRestriction = null;
		data.coolDownTier = 0;
		// One body per deployment unless a case raises it. Lemmings use 2, LemmingSwarm 7, and
		// Weasel, Kittens, Chipmunk and SniperMice use 3.
		data.numUnits = 1;
		data.activationDuration = 0;
		// The negative default is kept by every type that does not set a lifetime. Artillery (30),
		// Landmine and Spikes (40), PoisonFog, Flare and Slow (10), HeavyFog (15), SpotFog (5) and
		// Radar (3) replace it with a positive number.
		data.lifeTimeDuration = -1.0f;
		data.sizeTier = 0;
		data.speedTier = 0;
		data.isAlwaysVisible = false;
		data.unlockSpeedTier = 0;
		data.doorDamage = 0;
		data.canTriggerAlarm = false;
		// Empty arrays rather than null, so a type that never attacks or modifies still yields
		// arrays with Length 0.
		data.attackCategories = new UnitCategory[0];
		data.attackModifiers = new AttackModifier[0];
		// Stays null for entries that only use continuousDamage (for example DoorLight, Spikes and
		// PoisonFog) or that never attack (Box, Door, MoleUnderground). Code reading damage must
		// allow for null on those types.
		data.damage = null;
		data.dieAfterFirstAttack = false;
		data.hasRandomness = false;
		// Empty unless the case links other unit types to spawn. Every link names a UnitType that
		// has its own case below, so renaming or removing such a type means updating its spawner
		// too.
		data.spawnUnits = new UnitSpawnData[0];
		// The placeholder text is what a type without its own description returns, which covers
		// every helper type here.
		data.description = "Unit description goes here";

		// Each case sets only what differs from the defaults above. The cases that do not end in a
		// flag are reached only by exact UnitType match, and unmatched types fall to the default
		// branch.
		switch (type) {
		//hide
		case UnitType.Box:
			// The very large hitPoint (100000) combined with no attack categories gives an object
			// with nothing to attack and no stated lifetime.
			data.energyCost = 1;
			data.category = UnitCategory.Object;
			data.hitPoint = 100000;
		break;
		//defense
		case UnitType.Door:
			// Has hitPoint but no damage and no attack categories. The speedTier write repeats the
			// default of 0.
			data.category = UnitCategory.Door;
			data.hitPoint = 1050f;
			data.isAlwaysVisible = true;
			data.speedTier = 0;
		break;
		// A 0.1 s activation delay, then one area hit of 10000 that ends the unit, because
		// dieAfterFirstAttack is true. canAttackWoTarget lets it fire with nothing targeted.
		case UnitType.DoorExplosion:
			data.energyCost = 1;
			data.activationDuration = 0.1f;
			data.category = UnitCategory.Spell;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Object};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage};
			data.attackSpeed = 0.1f;
			data.damage = new DamageData(10000);
			data.canAttackWoTarget = true;
			data.dieAfterFirstAttack = true;
			break;
		// Has no damage record; its effect comes only from continuousDamage with canTrack set,
		// applied over an area.
		case UnitType.DoorLight:
			data.energyCost = 1;
			data.category = UnitCategory.Spell;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Object};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage};
			data.continuousDamage = new ContinuousDamageData ();
			data.continuousDamage.canTrack = true;
			break;
		// hitPoint is 75 * 9 = 675. attackCategories is a one-element array whose single entry is
		// UnitCategory's default (zero) value, not a list of named categories.
		case UnitType.GuardMice:
			data.category = UnitCategory.Guard;
			data.hitPoint = 75 * 9;
			data.speedTier = 0;
			data.visionTier = 4;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[1];
			data.attackSpeed = 1;
			data.damage = new DamageData(50);
			break;
		// Same shape as GuardMice, with 1400 hitPoint, speedTier 1, visionTier 3 and a single
		// default-valued attack category.
		case UnitType.GuardDog:
			data.category = UnitCategory.Guard;
			data.hitPoint = 1400f;
			data.speedTier = 1;
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[1];
			data.attackSpeed = 0.9f;
			data.damage = new DamageData(45);
			break;
		//spell area
		case UnitType.Grenade:
			// Moves at speedTier 3 and, because isActiveAtDestination and canAttackWoTarget are
			// set, fires one 35-damage area hit once it arrives, then dies.
			data.energyCost = 1;
			data.category = UnitCategory.Object;
			data.hitPoint = 1000;
			data.speedTier = 3;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage};
			data.attackSpeed = 0.2f;
			data.damage = new DamageData(35);
			data.dieAfterFirstAttack = true;
			data.canAttackWoTarget = true;
			data.isActiveAtDestination = true;
			break;
		// hitPoint works out to 50 * 9 = 450. Setting touchRestriction makes Grunt appear in
		// GetUserPlayableUnits.
		case UnitType.Grunt:
			data.name = "Grunt";
			data.description = "Basic melee unit with average HP and damage. Decent stats for the cost. Weak against swarm units.";
			data.availableLevel = 0;
			data.energyCost = 3;
			data.touchRestriction = "TouchRestriction-9";
			data.category = UnitCategory.Ground;
			data.speedTier = 3;
			data.hitPoint = 50 * 9;
			data.sizeTier = 2;
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.unlockSpeedTier = 2;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1.1f;
			data.damage = new DamageData(77);
			break;
		// hitPoint works out to 100 * 9 = 900, double Grunt's 450, with slower speedTier 2 and a
		// larger sizeTier 3.
		case UnitType.Bear:
			data.name = "Bear";
			data.description = "Slow moving tank unit that attacks everything with high damage, but slow attacks. Good for leading a push. Weak against swarm units.";
			data.availableLevel = 0;
			data.energyCost = 4;
			data.touchRestriction = "TouchRestriction-9";
			data.category = UnitCategory.Ground;
			data.speedTier = 2;
			data.hitPoint = 100 * 9;
			data.sizeTier = 3;
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.unlockSpeedTier = 2;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1.5f;
			data.damage = new DamageData(135);
			break;
		// isntStoppedByOpponent is set, and attackCategories holds only Door and Building, so it
		// has no entry for hitting Ground or Guard units.
		case UnitType.Turtle:
			data.name = "Turtle";
			data.description = "Slow moving tank unit that only attacks the enemy base or structures. Really high HP. Good for soaking up damage and leading a push. Doesn’t attack any units so needs support.";
			data.availableLevel = 1;
			data.energyCost = 5;
			data.touchRestriction = "TouchRestriction-9";
			data.category = UnitCategory.Ground;
			data.hitPoint = 1600f;
			data.sizeTier = 3;
			data.speedTier = 1;
			data.isntStoppedByOpponent = true;
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.unlockSpeedTier = 4;
			data.attackCategories = new UnitCategory[]{UnitCategory.Door, UnitCategory.Building};
			data.attackSpeed = 1.5f;
			data.damage = new DamageData(120);
			break;
		// Leaves isAlwaysVisible at its false default, like Chameleon, Kittens, SniperMice and
		// Landmine. Every other playable ground unit here sets it to true.
		case UnitType.SpyCat:
			data.name = "Spy Cat";
			data.description = "Stealth melee unit with medium damage and HP. Good general purpose unit that can detect other stealth units.";
			data.availableLevel = 4;
			data.energyCost = 4;
			data.touchRestriction = "TouchRestriction-9";
			data.category = UnitCategory.Ground;
			data.speedTier = 3;
			data.hitPoint = 300;
			data.sizeTier = 2;
			data.visionTier = 4;
			data.unlockSpeedTier = 2;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1f;
			data.damage = new DamageData(80);
			break;
		// numUnits of 2 means each deployment yields two bodies, each with the listed 30 hitPoint
		// and 30 damage.
		case UnitType.Lemmings:
			data.name = "Lemmings";
			data.description = "2 average moving melee units with low damage and HP. Good for cheaply scouting out a lane and helping other units. Weak against everything.";
			data.availableLevel = 1;
			data.energyCost = 1;
			data.touchRestriction = "TouchRestriction-9";
			data.category = UnitCategory.Ground;
			data.numUnits = 2;
			data.speedTier = 3;
			data.hitPoint = 30f;
			data.sizeTier = 1;
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.unlockSpeedTier = 2;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1f;
			data.damage = new DamageData(30);
			break;
		// Identical per-body stats to Lemmings. Only numUnits (7 instead of 2) and energyCost (3
		// instead of 1) differ.
		case UnitType.LemmingSwarm:
			data.name = "Lemming Swarm";
			data.description = "7 average moving melee units with low damage and HP. Good for taking out single units. Weak against spells and AOE.";
			data.availableLevel = 1;
			data.energyCost = 3;
			data.touchRestriction = "TouchRestriction-9";
			data.category = UnitCategory.Ground;
			data.numUnits = 7;
			data.speedTier = 3;
			data.hitPoint = 30f;
			data.sizeTier = 1;
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.unlockSpeedTier = 2;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1f;
			data.damage = new DamageData(30);
			break;
		// speedTier 5 with three bodies of 110 hitPoint each.
		case UnitType.Weasel:
			data.name = "Weasels";
			data.description = "3 really fast moving melee units with low damage and HP. Good for taking out single units and catching up with a push. Weak against spells and AOE.";
			data.availableLevel = 0;
			data.energyCost = 2;
			data.touchRestriction = "TouchRestriction-9";
			data.category = UnitCategory.Ground;
			data.numUnits = 3;
			data.speedTier = 5;
			data.hitPoint = 110;
			data.sizeTier = 1;
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.unlockSpeedTier = 2;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1.1f;
			data.damage = new DamageData(50);
			break;
		// Highest damage among the melee entries, at 324, paired with a long 1.8 attackSpeed
		// value.
		case UnitType.Berserker:
			data.name = "Berserker";
			data.description = "Really fast moving melee unit with huge damage but below average HP. Good at taking out tanks. Weak against swarm units.";
			data.availableLevel = 0;
			data.energyCost = 4;
			data.touchRestriction = "TouchRestriction-9";
			data.category = UnitCategory.Ground;
			data.speedTier = 5;
			data.hitPoint = 325;
			data.sizeTier = 2;
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.unlockSpeedTier = 2;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1.8f;
			data.damage = new DamageData(324);
			break;
		// Besides its own melee attack, it carries a DeathRattle link to RaccoonBomb.
		case UnitType.Raccoon:
			data.name = "Raccoon";
			data.description = "Average moving melee unit with low HP and average damage. Upon death, drops a bomb that explodes in an AOE. Good for killing groups.";
			data.availableLevel = 0;
			data.energyCost = 4;
			data.touchRestriction = "TouchRestriction-9";
			data.category = UnitCategory.Ground;
			data.speedTier = 3;
			data.hitPoint = 85f;
			data.sizeTier = 2;
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.unlockSpeedTier = 2;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1.4f;
			data.damage = new DamageData(116.2f);
			// The link names RaccoonBomb, whose case below supplies the bomb's stats; changing
			// that case changes what this unit leaves behind.
			data.spawnUnits = new UnitSpawnData[]{new UnitSpawnData(UnitSpawnType.DeathRattle, UnitType.RaccoonBomb)};
			break;
		// Waits 1.5 s (activationDuration), then makes one 350-damage area attack without a target
		// and dies. Its attack list includes Object, unlike Raccoon's own.
		case UnitType.RaccoonBomb:
			data.energyCost = 1;
			data.activationDuration = 1.5f;
			data.category = UnitCategory.Object;
			data.hitPoint = 30;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Object, UnitCategory.Guard, UnitCategory.Door};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage};
			data.attackSpeed = 0.2f;
			data.damage = new DamageData(350);
			data.canAttackWoTarget = true;
			data.dieAfterFirstAttack = true;
			break;
		// hitPoint works out to 20 * 9 = 180. Like Turtle it is not stopped by opponents and
		// attacks only Door and Building, but it is faster (speedTier 4) and not always visible.
		case UnitType.Chameleon:
			data.name = "Chameleon";
			data.description = "Fast moving stealth unit that only attacks the enemy base and structures.  Low HP. Good at sneaking past any non-stealth units to get at base. Dies to spells and AOE easily.";
			data.availableLevel = 3;
			data.energyCost = 4;
			data.touchRestriction = "TouchRestriction-9";
			data.category = UnitCategory.Ground;
			data.hitPoint = 20 * 9;
			data.sizeTier = 2;
			data.speedTier = 4;
			data.isntStoppedByOpponent = true;
			data.visionTier = 4;
			data.unlockSpeedTier = 4;
			data.attackCategories = new UnitCategory[]{UnitCategory.Door, UnitCategory.Building};
			data.attackSpeed = 1.1f;
			data.damage = new DamageData(120);
			break;
		// The explicit isAlwaysVisible = false restates the default.
		case UnitType.Kittens:
			data.name = "Kittens";
			data.description = "3 slow moving stealth melee units with low damage and HP. Good for taking out single units. Dies quickly to any spell or AOE.";
			data.availableLevel = 4;
			data.energyCost = 3;
			data.touchRestriction = "TouchRestriction-9";
			data.visionTier = 4;
			data.isAlwaysVisible = false;
			data.category = UnitCategory.Ground;
			data.numUnits = 3;
			data.speedTier = 2;
			data.hitPoint = 50;
			data.sizeTier = 1;
			data.unlockSpeedTier = 3;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1.1f;
			data.damage = new DamageData(55);
			break;
		// Category Underground and isDeployer. It has an empty attackCategories and attackSpeed 0,
		// so it cannot attack on its own. Its touchRestriction string differs from the one most
		// ground units use.
		case UnitType.MoleUnderground:
			data.name = "Mole";
			data.description = "Special unit that can be deployed anywhere. Once deployed he travels underground until he reaches your destination. Average damage and HP. A mine can kill him underground.";
			data.availableLevel = 1;
			data.energyCost = 4;
			data.touchRestriction = "TouchRestriction-None";
			data.category = UnitCategory.Underground;
			data.speedTier = 8;
			data.isntStoppedByOpponent = true;
			data.hitPoint = 175f;
			data.sizeTier = 2;
			data.visionTier = 0;
			data.isAlwaysVisible = true;
			data.unlockSpeedTier = 0;
			data.attackCategories = new UnitCategory[0];
			data.attackSpeed = 0;
			data.isDeployer = true;
			// A Deployment link to MoleAboveground, whose case supplies the stats of the unit that
			// fights.
			data.spawnUnits = new UnitSpawnData[]{new UnitSpawnData(UnitSpawnType.Deployment, UnitType.MoleAboveground)};
			break;
		// No touchRestriction, so it is left out of the playable list and is only produced through
		// MoleUnderground's Deployment link.
		case UnitType.MoleAboveground:
			data.energyCost = 4;
			data.category = UnitCategory.Ground;
			data.speedTier = 2;
			data.hitPoint = 350;
			data.sizeTier = 2;
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.unlockSpeedTier = 3;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1.5f;
			data.damage = new DamageData(90);
			break;
		// Its attack list adds Object to the usual four categories.
		case UnitType.Engineer:
			data.name = "Engineer";
			data.description = "Fast moving unit who has the special ability of breaking enemy spikes, landmines, and other structures.";
			data.availableLevel = 1;
			data.energyCost = 2;
			data.touchRestriction = "TouchRestriction-9";
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.category = UnitCategory.Ground;
			data.speedTier = 5;
			data.hitPoint = 160;
			data.sizeTier = 1;
			data.unlockSpeedTier = 3;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door, UnitCategory.Object};
			data.attackSpeed = 1.5f;
			data.damage = new DamageData(45f);
			// Door damage is derived from the stored base damage. If the constructor stores 45,
			// this gives 1.5 * 45 = 67.5. This is the DamageData field, separate from
			// data.doorDamage, which stays 0 here.
			data.damage.doorDamage = 1.5f * data.damage.damage;
			break;
		// Costs 5 energy with only 40 hitPoint. On death it brings in Chipmunk units through a
		// DeathRattle link.
		case UnitType.Scout:
			data.name = "Scout";
			data.description = "Slow moving low HP and damage unit that can detect ALL units in three lanes. Upon death, chipmunks spawn. Really good at getting info from multiple lanes. Weak against everything.";
			data.availableLevel = 0;
			data.energyCost = 5;
			data.touchRestriction = "TouchRestriction-9";
			data.isAlwaysVisible = true;
			data.category = UnitCategory.Ground;
			data.speedTier = 2;
			data.hitPoint = 40;
			data.sizeTier = 2;
			data.unlockSpeedTier = 2;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1f;
			data.damage = new DamageData(100);
			// Chipmunk's own numUnits of 3 decides how many bodies this link's target has.
			data.spawnUnits = new UnitSpawnData[]{new UnitSpawnData(UnitSpawnType.DeathRattle, UnitType.Chipmunk)};
			break;
		// Defines the three-body group that Scout links to. Without a touchRestriction it cannot
		// be picked directly.
		case UnitType.Chipmunk:
			data.energyCost = 3;
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.category = UnitCategory.Ground;
			data.numUnits = 3;
			data.speedTier = 4;
			data.hitPoint = 80;
			data.sizeTier = 1;
			data.unlockSpeedTier = 2;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1f;
			data.damage = new DamageData(50);
			break;
		// hitPoint works out to 25 * 9 = 225. Its own attack list has no Building entry, while its
		// two child fogs include Building.
		case UnitType.Skunk:
			data.name = "Skunk";
			data.description = "Average moving melee unit with low damage and HP. Has an AOE poison cloud around it that also hides friendly units. Good against low HP swarms. Weak against strong units and spells.";
			data.availableLevel = 2;
			data.energyCost = 3;
			data.touchRestriction = "TouchRestriction-9";
			data.category = UnitCategory.Ground;
			data.hitPoint = 25 * 9;
			data.speedTier = 3;
			data.sizeTier = 2;
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.unlockSpeedTier = 2;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1.1f;
			data.damage = new DamageData(33);
			// Two ChildUnit links, one for each fog case below. Both links have to stay in step
			// with those cases.
			data.spawnUnits = new UnitSpawnData[]{new UnitSpawnData(UnitSpawnType.ChildUnit, UnitType.SkunkPoisonFog), new UnitSpawnData(UnitSpawnType.ChildUnit, UnitType.SkunkObscureFog)};
			break;
		// hitPoint is 0 and there is no damage record. It harms only through continuousDamage at
		// 25 per second over an area.
		case UnitType.SkunkPoisonFog:
			data.energyCost = 1;
			data.category = UnitCategory.Spell;
			data.speedTier = 0;
			data.hitPoint = 0;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage};
			data.continuousDamage = new ContinuousDamageData ();
			data.continuousDamage.damagePerSec = 25.0f;
			break;
		// Has no damagePerSec; canObscure and canBlind are its effects. AttackRangeTargetsFriendly
		// is in its modifier list, which PoisonFog's does not have.
		case UnitType.SkunkObscureFog:
			data.energyCost = 1;
			data.isAlwaysVisible = true;
			data.category = UnitCategory.Spell;
			data.speedTier = 0;
			data.hitPoint = 0;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage, AttackModifier.AttackRangeTargetsFriendly};
			data.continuousDamage = new ContinuousDamageData ();
			data.continuousDamage.canObscure = true;
			data.continuousDamage.canBlind = true;
			break;
		// Three bodies of 70 hitPoint with range 2.5, not always visible.
		case UnitType.SniperMice:
			data.name = "Sniper Mice";
			data.description = "3 fast moving stealth ranged units with low damage and HP. Good for supporting units in different lanes. Dies quickly from any spell or AOE.";
			data.availableLevel = 3;
			data.range = 2.5f;
			data.energyCost = 3;
			data.touchRestriction = "TouchRestriction-9";
			data.category = UnitCategory.Ground;
			data.numUnits = 3;
			data.speedTier = 5;
			data.hitPoint = 70;
			data.sizeTier = 2;
			data.visionTier = 4;
			data.unlockSpeedTier = 2;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1f;
			data.damage = new DamageData(25);
			break;
		// Single ranged body with range 3 and 136 damage.
		case UnitType.Gunslinger:
			data.name = "Gunslinger";
			data.description = "Average moving ranged unit with average HP but high damage. Good against tanks and supporting other lanes.";
			data.availableLevel = 0;
			data.range = 3;
			data.energyCost = 4;
			data.touchRestriction = "TouchRestriction-9";
			data.category = UnitCategory.Ground;
			data.speedTier = 3;
			data.hitPoint = 280;
			data.sizeTier = 2;
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.unlockSpeedTier = 2;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1.3f;
			data.damage = new DamageData(136);
			break;
		// Range 3, but its own damage is 0. Its hits come from the BomberBomb projectile linked
		// below.
		case UnitType.Bomber:
			data.name = "Bomber";
			data.description = "Ranged unit with an AOE bomb with below average HP and average move speed. Good against swarms and supporting other lanes. Weak against strong units.";
			data.availableLevel = 0;
			data.range = 3;
			data.energyCost = 4;
			data.touchRestriction = "TouchRestriction-9";
			data.category = UnitCategory.Ground;
			data.speedTier = 3;
			data.hitPoint = 150;
			data.sizeTier = 2;
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.unlockSpeedTier = 2;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackSpeed = 1.9f;
			// A DamageData of 0 rather than the null default, so damage is still non-null for this
			// ranged unit.
			data.damage = new DamageData(0);
			data.spawnUnits = new UnitSpawnData[]{new UnitSpawnData(UnitSpawnType.ProjectileUnit, UnitType.BomberBomb)};
			break;
		// The projectile that Bomber links to. It travels at speedTier 1, acts on arrival, does
		// one 133-damage area hit and then dies.
		case UnitType.BomberBomb:
			data.energyCost = 1;
			data.category = UnitCategory.Object;
			data.hitPoint = 1000;
			data.speedTier = 1;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage};
			data.attackSpeed = 0.2f;
			data.damage = new DamageData(133);
			data.dieAfterFirstAttack = true;
			data.canAttackWoTarget = true;
			data.isActiveAtDestination = true;
			break;
		// A Building with speedTier 0 and range 11. hitPoint works out to 100 * 9 = 900. Like
		// Bomber, it deals no direct damage and relies on its projectile.
		case UnitType.Artillery:
			data.name = "Artillery";
			data.description = "Stationary building that fires on visible enemies in the target area. Artillery shell does small AOE damage around the target.";
			data.availableLevel = 1;
			data.range = 11;
			data.energyCost = 4;
			data.touchRestriction = "TouchRestriction-9";
			data.category = UnitCategory.Building;
			data.speedTier = 0;
			data.hitPoint = 100 * 9;
			data.sizeTier = 2;
			data.visionTier = 3;
			data.isAlwaysVisible = true;
			data.unlockSpeedTier = 0;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building};
			data.attackSpeed = 1.8f;
			data.damage = new DamageData(0);
			data.spawnUnits = new UnitSpawnData[]{new UnitSpawnData(UnitSpawnType.ProjectileUnit, UnitType.ArtilleryShell)};
			// A 30-second lifetime replaces the negative default, so this entry gets a finite
			// duration.
			data.lifeTimeDuration = 30;
			break;
		// Same pattern as BomberBomb, with 117 damage and no Door in its attack list.
		case UnitType.ArtilleryShell:
			data.energyCost = 1;
			data.category = UnitCategory.Object;
			data.hitPoint = 1000;
			data.speedTier = 1;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage};
			data.attackSpeed = 0.2f;
			data.damage = new DamageData(117);
			data.dieAfterFirstAttack = true;
			data.canAttackWoTarget = true;
			data.isActiveAtDestination = true;
			break;
		// A one-shot area spell with no target needed. It has damage 50 and a tracking duration.
		case UnitType.Darts:
			data.name = "Darts";
			data.description = "AOE spell that makes any unit hit (stealth or not) visible forever.  Also does small damage. Can kill Lemmings.";
			data.availableLevel = 2;
			// Darts, FireBomb, PoisonFog, Flare, Freeze and Slow all set -1f; Radar alone uses
			// -2f.
			data.damageArea = -1f;
			data.energyCost = 2;
			data.touchRestriction = "TouchRestriction-AnyLane";
			data.category = UnitCategory.Spell;
			data.isAlwaysVisible = true;
			// data.doorDamage is a UnitData field, separate from damage.doorDamage set two lines
			// further down. This case gives both a value.
			data.doorDamage = 1;
			data.canTriggerAlarm = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Object, UnitCategory.Guard, UnitCategory.Door};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage};
			data.attackSpeed = 0.1f;
			data.damage = new DamageData(50);
			// Half of the stored base damage; with 50 stored that is 25.
			data.damage.doorDamage = data.damage.damage * 0.5f;
			// 24 * 10 = 240 for trackedDuration.
			data.damage.trackedDuration = 24 * 10;
			data.dieAfterFirstAttack = true;
			data.canAttackWoTarget = true;
			break;
		// Same shape as Darts but with 160 damage, more categories and no tracking. Door damage is
		// half of the stored base, so 80 if 160 is stored.
		case UnitType.FireBomb:
			data.name = "Fire Bomb";
			data.description = "Good damage on an entire lane. Can kill all low HP units. Damages spikes and enemy base.";
			data.availableLevel = 0;
			data.damageArea = -1f;
			data.energyCost = 4;
			data.touchRestriction = "TouchRestriction-AnyLane";
			data.category = UnitCategory.Spell;
			data.isAlwaysVisible = true;
			data.doorDamage = 1;
			data.canTriggerAlarm = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Object, UnitCategory.Door};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage};
			data.attackSpeed = 0.1f;
			data.damage = new DamageData(160);
			data.damage.doorDamage = data.damage.damage * 0.5f;
			data.dieAfterFirstAttack = true;
			data.canAttackWoTarget = true;
			break;
		// The only attack list here that contains Underground, besides Landmine's. doorDamage is
		// set to 3 against the 1 used by Darts and FireBomb.
		case UnitType.Nuke:
			data.name = "Nuke";
			data.description = "Smaller AOE damage spell that does a lot of damage. Damages EVERYTHING. Can kill a Spy Cat in one shot.";
			data.availableLevel = 1;
			data.damageArea = 3.5f;
			data.energyCost = 6;
			data.touchRestriction = "TouchRestriction-None";
			data.category = UnitCategory.Spell;
			data.isAlwaysVisible = true;
			data.doorDamage = 3;
			data.canTriggerAlarm = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Underground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Object, UnitCategory.Door};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage};
			data.attackSpeed = 0.1f;
			data.damage = new DamageData(310);
			// Half of the stored base damage; with 310 stored that is 155.
			data.damage.doorDamage = data.damage.damage * 0.5f;
			data.dieAfterFirstAttack = true;
			data.canAttackWoTarget = true;
			break;
		// Arms after a 5 s activationDuration, lasts 40 s, and does one 465-damage area hit. It is
		// not always visible.
		case UnitType.Landmine:
			data.name = "Landmine";
			data.description = "Can be placed anywhere and does big AOE damage when an enemy steps on it. Will kill a Mole underground. Has activation and life times";
			data.availableLevel = 1;
			data.damageArea = 6f;
			data.energyCost = 3;
			data.touchRestriction = "TouchRestriction-None";
			data.activationDuration = 5;
			data.category = UnitCategory.Object;
			data.hitPoint = 40;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Guard, UnitCategory.Underground};
			// BodyTriggersRangeAttack is listed together with area damage. Underground is in its
			// attack categories, so MoleUnderground's category is one it can hit.
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage, AttackModifier.BodyTriggersRangeAttack};
			data.attackSpeed = 0.75f;
			data.damage = new DamageData(465);
			data.dieAfterFirstAttack = true;
			data.lifeTimeDuration = 40;
			break;
		// No damage record. It harms through continuousDamage at 17 per second with canSlow, after
		// a 5 s activation and for a 40 s lifetime.
		case UnitType.Spikes:
			data.name = "Spikes";
			data.description = "Defensive spikes that damage and slow enemy units while they are on it. Can be destroyed by Engineer and damage spells. Has activation and life times.";
			data.availableLevel = 0;
			data.damageArea = 3f;
			data.energyCost = 4;
			data.touchRestriction = "TouchRestriction-9";
			data.activationDuration = 5;
			data.category = UnitCategory.Object;
			data.hitPoint = 30;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Guard};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage};
			data.continuousDamage = new ContinuousDamageData ();
			data.continuousDamage.damagePerSec = 17;
			data.continuousDamage.canSlow = true;
			data.lifeTimeDuration = 40;
			break;
		//based on lane
		case UnitType.PoisonFog:
			// Damage over time at 30 per second for a 10 s lifetime.
			data.name = "Poison Fog";
			data.description = "AOE damage over time on an entire lane. Can damage the door and guard. Lasts 10 seconds.";
			data.availableLevel = 1;
			data.damageArea = -1f;
			data.energyCost = 5;
			data.touchRestriction = "TouchRestriction-AnyLane";
			data.category = UnitCategory.Spell;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Door};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage};
			data.continuousDamage = new ContinuousDamageData ();
			data.continuousDamage.damagePerSec = 30;
			// Derived from the per-second damage set just above: 30 * 0.5 = 15 per second against
			// doors.
			data.continuousDamage.doorDamagePerSec = data.continuousDamage.damagePerSec * 0.5f;
			data.lifeTimeDuration = 10;
			break;
		// No damage value. It blinds and cloaks over a 16f area for 15 s, and
		// AttackRangeTargetsFriendly is among its modifiers.
		case UnitType.HeavyFog:
			data.name = "Heavy Fog";
			data.description = "Spell that blinds and hides both enemy and friendly units that are in the fog.  Covers ALMOST the entire lane.";
			data.availableLevel = 2;
			data.damageArea = 16f;
			data.energyCost = 2;
			data.touchRestriction = "TouchRestriction-AnyLane";
			data.category = UnitCategory.Spell;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Object};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage, AttackModifier.AttackRangeTargetsFriendly};
			data.continuousDamage = new ContinuousDamageData ();
			data.continuousDamage.canBlind = true;
			data.continuousDamage.canCloak = true;
			data.lifeTimeDuration = 15;
			break;
		// The displayed name "Smoke Bomb" differs from the enum name SpotFog. It is a smaller copy
		// of HeavyFog: area 5f, energy 4, lifetime 5 s, no lane restriction.
		case UnitType.SpotFog:
			data.name = "Smoke Bomb";
			data.description = "Small AOE smoke that blinds and hides both enemy and friendly units. Can be targeted anywhere.";
			data.availableLevel = 2;
			data.damageArea = 5f;
			data.energyCost = 4;
			data.touchRestriction = "TouchRestriction-None";
			data.category = UnitCategory.Spell;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Object};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage, AttackModifier.AttackRangeTargetsFriendly};
			data.continuousDamage = new ContinuousDamageData ();
			data.continuousDamage.canBlind = true;
			data.continuousDamage.canCloak = true;
			data.lifeTimeDuration = 5;
			break;
		// One-shot area spell built on an empty DamageData. It sets only stunnedDuration 4,
		// blindDuration 3 and trackedDuration 6, so any base damage is whatever DamageData's
		// parameterless constructor gives.
		case UnitType.FlashBang:
			data.name = "Flash Bang";
			data.description = "Small AOE spell that stuns (3 sec) and reveals any stealth units (6 sec).";
			data.availableLevel = 0;
			data.damageArea = 4f;
			data.energyCost = 2;
			data.touchRestriction = "TouchRestriction-None";
			data.category = UnitCategory.Spell;
			data.isAlwaysVisible = true;
			data.canTriggerAlarm = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage};
			data.attackSpeed = 0.2f;
			// The parameterless constructor is used here, not DamageData(0), so base damage is
			// left to that constructor.
			data.damage = new DamageData();
			data.damage.stunnedDuration = 4;
			data.damage.blindDuration = 3;
			data.damage.trackedDuration = 6;
			data.dieAfterFirstAttack = true;
			data.canAttackWoTarget = true;
			break;
		// Effect comes only from continuousDamage.canTrack, over a 10 s lifetime, with the same
		// -1f area as the other AnyLane spells.
		case UnitType.Flare:
			data.name = "Flare";
			data.description = "Lane based spell that reveals both friendly and enemy units if they are stealthed or hidden.";
			data.availableLevel = 2;
			data.damageArea = -1f;
			data.energyCost = 1;
			data.touchRestriction = "TouchRestriction-AnyLane";
			data.category = UnitCategory.Spell;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Object};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage};
			data.continuousDamage = new ContinuousDamageData ();
			data.continuousDamage.canTrack = true;
			data.lifeTimeDuration = 10;
			break;
		// The only entry with damageArea -2f and the "TouchRestriction-Center" string. It tracks
		// with AttackRangeTargetsFriendly for 3 s.
		case UnitType.Radar:
			data.name = "Radar";
			data.description = "Spell that reveals both friendly and enemy units in the entire playing field.";
			data.availableLevel = 2;
			// -2f is a different value from the -1f the other spells share, so code that compares
			// damageArea will treat it as its own case.
			data.damageArea = -2f;
			data.energyCost = 2;
			data.touchRestriction = "TouchRestriction-Center";
			data.category = UnitCategory.Spell;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard, UnitCategory.Object};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage, AttackModifier.AttackRangeTargetsFriendly};
			data.continuousDamage = new ContinuousDamageData ();
			data.continuousDamage.canTrack = true;
			data.lifeTimeDuration = 3;
			break;
		// One-shot area spell whose only damage field set is freezeDuration 5.
		case UnitType.Freeze:
			data.name = "Freeze";
			data.description = "Freezes units in the entire lane for 5 seconds";
			data.availableLevel = 1;
			data.damageArea = -1f;
			data.energyCost = 3;
			data.touchRestriction = "TouchRestriction-AnyLane";
			data.category = UnitCategory.Spell;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage};
			data.attackSpeed = 0.1f;
			data.damage = new DamageData();
			data.damage.freezeDuration = 5;
			data.dieAfterFirstAttack = true;
			data.canAttackWoTarget = true;
			break;
		// Applies canSlow over the area for 10 s, with AttackRangeTargetsFriendly among its
		// modifiers.
		case UnitType.Slow:
			data.name = "Slow";
			data.description = "Slows down both enemy AND friendly units for 10 sec in almost the entire lane.";
			data.availableLevel = 1;
			data.damageArea = -1f;
			data.energyCost = 2;
			data.touchRestriction = "TouchRestriction-AnyLane";
			data.category = UnitCategory.Spell;
			data.isAlwaysVisible = true;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Guard};
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage, AttackModifier.AttackRangeTargetsFriendly};
			data.continuousDamage = new ContinuousDamageData ();
			data.continuousDamage.canSlow = true;
			data.lifeTimeDuration = 10;
			break;
		//freeform
		case UnitType.Magnet:
			// One-shot area spell with 0 damage. Its effect comes from the PullTargetsToMe
			// modifier together with AttackRangeTargetsFriendly.
			data.name = "Magnet";
			data.description = "Pulls both enemy and friendly units from the top and bottom of the magnet into the magnet’s lane.";
			data.availableLevel = 1;
			data.damageArea = 5f;
			data.energyCost = 2;
			data.touchRestriction = "TouchRestriction-None";
			data.category = UnitCategory.Spell;
			data.isAlwaysVisible = true;
			data.attackSpeed = 0.2f;
			data.damage = new DamageData(0);
			// A one-element array holding UnitCategory's default value, the same construction used
			// for the guards.
			data.attackCategories = new UnitCategory[1];
			data.attackModifiers = new AttackModifier[]{AttackModifier.AreaOfEffectDamage, AttackModifier.AttackRangeTargetsFriendly, AttackModifier.PullTargetsToMe};
			data.dieAfterFirstAttack = true;
			data.canAttackWoTarget = true;
			break;
		// No touchRestriction, name or description, so it is not playable and returns the
		// placeholder text. It is the only case that sets hasRandomness, and it has
		// JumpLaneToAttack, coolDownTier 4 and hitPoint 6.
		case UnitType.SpyDog:
			data.energyCost = 5;
			data.coolDownTier = 4;
			data.hasRandomness = true;
			data.hitPoint = 6;
			data.speedTier = 3;
			data.sizeTier = 2;
			data.attackSpeed = 1.5f;
			data.attackModifiers = new AttackModifier[]{AttackModifier.JumpLaneToAttack};
			data.damage = new DamageData(1.5f);
			data.category = UnitCategory.Ground;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Building, UnitCategory.Guard};
			data.isAlwaysVisible = true;
			break;
		// Also not playable, for lack of a touchRestriction.
		case UnitType.Negotiator:
			data.energyCost = 4;
			data.coolDownTier = 2;
			data.hitPoint = 2.2f;
			data.speedTier = 2;
			data.attackSpeed = 1.3f;
			// Starts from the parameterless DamageData, then explicitly zeroes damage,
			// buildingDamage and freezeDuration and sets confusedDuration to 10. Its hit only
			// confuses.
			data.damage = new DamageData();
			data.damage.damage = 0;
			data.damage.buildingDamage = 0;
			data.damage.freezeDuration = 0;
			data.damage.confusedDuration = 10;
			data.category = UnitCategory.Ground;
			data.attackCategories = new UnitCategory[]{UnitCategory.Ground, UnitCategory.Guard};
			break;
		// Any UnitType without a case logs a message and still returns the default record. Its
		// null touchRestriction keeps that type out of the playable list.
		default:
			Debug.Log ("DalaLoader.LoadUnitData() can't find data of type! " + type);
			break;
		}
		// The record is returned whether or not a case matched, so callers never get null from
		// this method.
		return data;
	}
}
