/*
 * Builds the unit, icon, touch restriction, HP bar, lane and ship prefabs on first request and
 * keeps them in fields or in the shared assets dictionary, so a scene loaded again reuses the same
 * objects. Assets fills that dictionary under names that FieldOf maps to the registry's field
 * names; BuildCommon copies them into the registry, and ShipPrefab takes its guard mice from it.
 * Sizes are world units, from GameConstants or the body constants, and Blank turns each one into a
 * placeholder sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs: one unit per UnitType, the icons, the touch restrictions, the tracking dot, the
/// unit HP bar, and the ship with its card, deck, energy bar and door placeholder. They are built
/// once and kept, as Unity keeps its prefab assets.
/// </summary>
public partial class SceneBuilder
{
    /// <summary>
    /// The unit body's size, which also sets the melee attack width in UnitPrefab.
    /// </summary>
    const float BODY_WIDTH = 0.4f;
    const float BODY_HEIGHT = 0.5f;

    /// <summary>
    /// Each name becomes a 0.3 by 0.3 sprite prefab stored under that name.
    /// </summary>
    static readonly string[] IconNames = {
        "Icon-Backstab", "Icon-Blind", "Icon-Box", "Icon-Confused", "Icon-Dart", "Icon-Dead", "Icon-Distracted",
        "Icon-Eye", "Icon-Footsteps", "Icon-Freeze", "Icon-Key", "Icon-LaneFire", "Icon-Marker", "Icon-Surprised",
        "Icon-Timer", "Icon-WhiteDot"
    };

    GameObject shipPrefab;
    GameObject lanePrefab;
    GameObject playerPrefab;

    /// <summary>
    /// The registry's prefabs by the names AssetManagerController.GetAssetGameObject knows.
    /// </summary>
    Dictionary<string, GameObject> Assets()
    {
        // The dictionary is empty only before the first call, so the second scene gets the objects
        // the first one built.
        if (assets.Count > 0)
            return assets;
        // Keyed by the enum name, which is also the name FieldOf turns into a field name.
        foreach (UnitType type in Enum.GetValues(typeof(UnitType)))
            assets[type.ToString()] = UnitPrefab(type);
        foreach (var name in IconNames)
            assets[name] = Sprite(Prefab(name), 0.3f, 0.3f);
        // The loop above has already built Icon-Dead; here it only gains one more component.
        assets["Icon-Dead"].AddComponent<DeadIconController>();
        assets["TrackingDot"] = Sprite(Prefab("TrackingDot"), 0.1f, 0.1f, typeof(TrackingDotController));
        assets["TouchRestriction-9"] = TouchRestriction("TouchRestriction-9", PlacementType.Square);
        assets["TouchRestriction-None"] = TouchRestriction("TouchRestriction-None", PlacementType.Square);
        assets["TouchRestriction-AnyLane"] = TouchRestriction("TouchRestriction-AnyLane", PlacementType.Lane);
        assets["TouchRestriction-Center"] = TouchRestriction("TouchRestriction-Center", PlacementType.Center);
        var hpBar = Prefab("UnitHPBar");
        Child(hpBar, "HPSlider").AddComponent<Slider>();
        hpBar.AddComponent<UnitHPBarController>();
        assets["UnitHPBar"] = hpBar;
        return assets;
    }

    /// <summary>
    /// The registry's field for a name: "Icon-Dead" is iconDeadPrefab, "Bear" bearPrefab, with the
    /// registry's two exceptions.
    /// </summary>
    static string FieldOf(string name)
    {
        // Every other name loses its dashes and gets a lower-case first letter, so
        // TouchRestriction-AnyLane becomes touchRestrictionAnyLanePrefab.
        if (name == "Lemmings")
            return "lemmingPrefab";
        if (name == "RaccoonBomb")
            return "raccoonBomb";
        name = name.Replace("-", "");
        return char.ToLower(name[0]) + name.Substring(1) + "Prefab";
    }

    GameObject TouchRestriction(string name, PlacementType placementType)
    {
        var restriction = Prefab(name);
        // The placeholder covers one square by one lane height.
        restriction.AddComponent<SpriteRenderer>().sprite = Blank(GameConstants.SQUARE_LENGTH, GameConstants.LANE_HEIGHT);
        // Set reaches the field by reflection, which also finds non-public fields.
        Set(restriction.AddComponent<TouchRestrictionController>(), "_placementType", placementType);
        return restriction;
    }

    /// <summary>
    /// A unit: its body, its sprite with the AnimationController, its vision ranges (units with a
    /// vision tier) and its attack range (units that attack), sized from its range or damage area in
    /// squares.
    /// </summary>
    GameObject UnitPrefab(UnitType type)
    {
        var data = DataLoader.LoadUnitData(type);
        var unit = Prefab(type.ToString());

        var sprite = Child(unit, "Sprite");
        sprite.AddComponent<SpriteRenderer>().sprite = Blank(BODY_WIDTH, BODY_HEIGHT);
        sprite.AddComponent<AnimationController>();

        // The melee sight sits half a square ahead and spans two squares; the scale stretches the
        // 1 by 1 box that VisionRange gives it.
        if (data.visionTier > 0) {
            VisionRange(unit, "VisionRange", VisionRangeType.Range, Vector3.zero, Vector3.one);
            VisionRange(unit, "VisionRangeMelee", VisionRangeType.Melee, new Vector3(GameConstants.SQUARE_LENGTH / 2, 0, 0), new Vector3(GameConstants.SQUARE_LENGTH * 2, 1, 1));
        }

        // Only units that have attack categories and something to deliver (damage, continuous
        // damage or spawned units) get an attack box.
        if (data.attackCategories.Length > 0 && (data.damage != null || data.continuousDamage != null || data.spawnUnits.Length > 0)) {
            float width;
            float height = 1f;
            float x = 0;
            var rangeType = AttackRangeType.Range;
            // The damage area is tested before the range, so a unit with both gets a box centred
            // on itself. Both -1 and -2 make the box a lane long; -2 also makes it as high as the
            // span from the first to the last lane offset, plus one.
            if (data.damageArea == -1f) {
                width = GameConstants.LANE_LENGTH;
            } else if (data.damageArea == -2f) {
                width = GameConstants.LANE_LENGTH;
                height = GameConstants.LANE_Y_OFFSETS[0] - GameConstants.LANE_Y_OFFSETS[GameConstants.LANE_Y_OFFSETS.Length - 1] + 1f;
            } else if (data.damageArea > 0) {
                width = data.damageArea * GameConstants.SQUARE_LENGTH;
            } else if (data.range > 0) {
                width = data.range * GameConstants.SQUARE_LENGTH;
                x = width / 2;
            } else {
                // With no area and no range the box is melee: one square plus half a body (0.2),
                // again shifted forward by half its width.
                rangeType = AttackRangeType.Melee;
                width = GameConstants.SQUARE_LENGTH + BODY_WIDTH / 2;
                x = width / 2;
            }
            var attack = Child(unit, "AttackRange");
            attack.transform.localPosition = new Vector3(x, 0, 0);
            attack.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
            attack.AddComponent<AttackRangeController>().type = rangeType;
        }

        Body(unit, BODY_WIDTH, BODY_HEIGHT, typeof(UnitMovementController));
        if (type == UnitType.Door)
            unit.AddComponent<UnitDoorController>();
        unit.AddComponent<UnitController>().unitType = type;
        return unit;
    }

    void VisionRange(GameObject unit, string name, VisionRangeType type, Vector3 position, Vector3 scale)
    {
        var vision = Child(unit, name);
        vision.transform.localPosition = position;
        vision.transform.localScale = scale;
        // The box is 1 by 1, so only the scale passed in sets the sight's size.
        Body(vision, 1f, 1f);
        vision.AddComponent<VisionRangeController>().type = type;
    }

    GameObject LanePrefab()
    {
        // Built on the first call and kept.
        return lanePrefab ?? (lanePrefab = Body(Prefab("Lane"), GameConstants.LANE_LENGTH, GameConstants.LANE_HEIGHT, typeof(LaneController)));
    }

    /// <summary>
    /// The ship: its energy bar, its card, its lane decks, its deploy icon and door placeholders.
    /// </summary>
    GameObject ShipPrefab()
    {
        // Built once; later match scenes reuse the same ship prefab and all its parts.
        if (shipPrefab != null)
            return shipPrefab;
        shipPrefab = Prefab("Ship");
        var ship = shipPrefab.AddComponent<ShipController>();

        var energyBar = Prefab("EnergyBar");
        energyBar.AddComponent<RectTransform>();
        var slider = Child(energyBar, "HPSlider");
        slider.AddComponent<Slider>();
        // The fill image sits two levels below the slider, under Fill Area.
        Child(Child(slider, "Fill Area"), "Fill").AddComponent<Image>();
        Label(energyBar, "Label", "");
        energyBar.AddComponent<HPBarController>();
        Set(ship, "hpBarPrefab", energyBar);

        var card = Body(Prefab("Card"), 0.8f, 1f);
        Child(card, "Unit").AddComponent<SpriteRenderer>();
        Child(card, "Cost").AddComponent<TextMesh>();
        card.AddComponent<CardController>();
        Set(ship, "cardPrefab", card);

        var deck = Body(Prefab("ShipDeck"), 0.5f, 1f);
        Child(deck, "Label").AddComponent<TextMesh>();
        deck.AddComponent<ShipDeckController>();
        Set(ship, "ShipDeckPrefab", deck);

        // Needs a GuardMice value in UnitType, because the dictionary keys come from the enum
        // names.
        Set(ship, "guardMicePrefab", Assets()["GuardMice"]);
        Set(ship, "deployIconPrefab", Sprite(Prefab("DeployIcon"), 0.5f, 0.5f));
        Set(ship, "doorPlaceholderPrefab", Sprite(Prefab("DoorPlaceholder"), GameConstants.DOOR_WIDTH, 1f));
        return shipPrefab;
    }
}
