/*
 * Holds prefab references assigned in the Unity inspector and hands them out by string key. Awake
 * makes the first instance a scene-persistent singleton reachable through the static field, and
 * later copies destroy their own GameObject. Callers such as the unit animation controller pass a
 * key to GetAssetGameObject, whose switch returns the field bound to that key, or null for any key
 * it does not list.
 */
using UnityEngine;

/**
 * Sprite manager. It will be exposed and attached to the gameObjects in the scene that needs it.
 */ 
public class AssetManagerController : MonoBehaviour {

    /// <summary>
    /// Set by the first instance to wake; null until then, so callers must not fetch assets before
    /// that Awake has run.
    /// </summary>
    public static AssetManagerController assetManager;

    /// <summary>
    /// Every prefab field is public so it can be filled in the inspector; a field left empty makes
    /// its key return null just like an unknown key.
    /// </summary>
    public GameObject artilleryPrefab;
    public GameObject artilleryShellPrefab;
    public GameObject bearPrefab;
    public GameObject berserkerPrefab;
    public GameObject bomberPrefab;
    public GameObject bomberBombPrefab;
    public GameObject boxPrefab;
    public GameObject chameleonPrefab;
    public GameObject chipmunkPrefab;
    public GameObject dartsPrefab;
    public GameObject doorPrefab;
    public GameObject doorExplosionPrefab;
    public GameObject doorLightPrefab;
    public GameObject engineerPrefab;
    public GameObject fireBombPrefab;
    public GameObject flarePrefab;
    public GameObject flashBangPrefab;
    public GameObject freezePrefab;
    public GameObject grenadePrefab;
    public GameObject gruntPrefab;
    public GameObject guardMicePrefab;
    public GameObject gunslingerPrefab;
    public GameObject heavyFogPrefab;
    /// <summary>
    /// Icon prefabs are stored flat alongside unit prefabs; the switch tells them apart only by the
    /// Icon- prefix in their keys.
    /// </summary>
    public GameObject iconBackstabPrefab;
    public GameObject iconBlindPrefab;
    public GameObject iconBoxPrefab;
    public GameObject iconConfusedPrefab;
    public GameObject iconDartPrefab;
    public GameObject iconDeadPrefab;
    public GameObject iconDistractedPrefab;
    public GameObject iconEyePrefab;
    public GameObject iconFootstepsPrefab;
    public GameObject iconFreezePrefab;
    public GameObject iconKeyPrefab;
    public GameObject iconLaneFirePrefab;
    public GameObject iconMarkerPrefab;
    public GameObject iconSurprisedPrefab;
    public GameObject iconTimerPrefab;
    public GameObject iconWhiteDotPrefab;
    public GameObject kittensPrefab;
    public GameObject landminePrefab;
    public GameObject lemmingPrefab;
    public GameObject lemmingSwarmPrefab;
    public GameObject magnetPrefab;
    public GameObject moleAbovegroundPrefab;
    public GameObject moleUndergroundPrefab;
    public GameObject nukePrefab;
    public GameObject poisonFogPrefab;
    public GameObject raccoonPrefab;
    public GameObject raccoonBomb;
    public GameObject radarPrefab;
    public GameObject scoutPrefab;
    public GameObject skunkPrefab;
    public GameObject skunkObscureFogPrefab;
    public GameObject skunkPoisonFogPrefab;
    public GameObject slowPrefab;
    public GameObject sniperMicePrefab;
    public GameObject spikesPrefab;
    public GameObject spotFogPrefab;
    public GameObject spyCatPrefab;
    public GameObject spyDogPrefab;
    public GameObject trackingDotPrefab;
    public GameObject turtlePrefab;
    public GameObject weaselPrefab;
    /// <summary>
    /// The four touch-restriction prefabs are served under hyphenated keys: TouchRestriction-9,
    /// -AnyLane, -Center and -None.
    /// </summary>
    public GameObject touchRestriction9Prefab;
    public GameObject touchRestrictionAnyLanePrefab;
    public GameObject touchRestrictionCenterPrefab;
    public GameObject touchRestrictionNonePrefab;
    /// <summary>
    /// Served as UnitHPBar; the animation controller instantiates it once per unit in Initialize.
    /// </summary>
    public GameObject unitHPBarPrefab;

    private void Awake() /* Singleton instance */
    {
        // The first instance to wake claims the static slot and survives scene loads.
        if (assetManager == null)
        {
            // DontDestroyOnLoad keeps the whole GameObject, so any other components on it persist
            // too.
            DontDestroyOnLoad(gameObject);
            assetManager = this;
        }
        else if (assetManager != this)
        {
            // A second copy, for instance from loading a scene that also contains one, destroys
            // its whole GameObject rather than just this component, so only one manager stays
            // live.
            Destroy(gameObject);    
        }
    }

    /// <summary>
    /// Lookup is an exact, case-sensitive match on name; a null name falls to default, as does any
    /// key not listed, and both return null.
    /// </summary>
    public GameObject GetAssetGameObject(string name) {
        GameObject prefab;
        // Keys do not always echo field names, so check the case label rather than the field when
        // adding a caller.
        switch (name) {
            case "Artillery":
                prefab = artilleryPrefab;
                break;
            case "ArtilleryShell":
                prefab = artilleryShellPrefab;
                break;
            case "Bear":
                prefab = bearPrefab;
                break;
            case "Berserker":
                prefab = berserkerPrefab;
                break;
            case "Bomber":
                prefab = bomberPrefab;
                break;
            case "BomberBomb":
                prefab = bomberBombPrefab;
                break;
            case "Box":
                prefab = boxPrefab;
                break;
            case "Chameleon":
                prefab = chameleonPrefab;
                break;
            case "Chipmunk":
                prefab = chipmunkPrefab;
                break;
            case "Darts":
                prefab = dartsPrefab;
                break;
            case "Door":
                prefab = doorPrefab;
                break;
            case "DoorExplosion":
                prefab = doorExplosionPrefab;
                break;
            case "DoorLight":
                prefab = doorLightPrefab;
                break;
            case "Engineer":
                prefab = engineerPrefab;
                break;
            case "FireBomb":
                prefab = fireBombPrefab;
                break;
            case "Flare":
                prefab = flarePrefab;
                break;
            case "FlashBang":
                prefab = flashBangPrefab;
                break;
            case "Freeze":
                prefab = freezePrefab;
                break;
            case "Grenade":
                prefab = grenadePrefab;
                break;
            case "Grunt":
                prefab = gruntPrefab;
                break;
            case "Gunslinger":
                prefab = gunslingerPrefab;
                break;
            case "GuardMice":
                prefab = guardMicePrefab;
                break;
            case "HeavyFog":
                prefab = heavyFogPrefab;
                break;
            // Twelve of the sixteen Icon- keys are fetched by the animation controller's Awake;
            // Dead, LaneFire, Marker and WhiteDot are not.
            case "Icon-Backstab":
                prefab = iconBackstabPrefab;
                break;
            case "Icon-Blind":
                prefab = iconBlindPrefab;
                break;
            case "Icon-Box":
                prefab = iconBoxPrefab;
                break;
            case "Icon-Confused":
                prefab = iconConfusedPrefab;
                break;
            case "Icon-Dart":
                prefab = iconDartPrefab;
                break;
            case "Icon-Dead":
                prefab = iconDeadPrefab;
                break;
            case "Icon-Distracted":
                prefab = iconDistractedPrefab;
                break;
            case "Icon-Eye":
                prefab = iconEyePrefab;
                break;
            case "Icon-Footsteps":
                prefab = iconFootstepsPrefab;
                break;
            case "Icon-Freeze":
                prefab = iconFreezePrefab;
                break;
            case "Icon-Key":
                prefab = iconKeyPrefab;
                break;
            case "Icon-LaneFire":
                prefab = iconLaneFirePrefab;
                break;
            case "Icon-Marker":
                prefab = iconMarkerPrefab;
                break;
            case "Icon-Surprised":
                prefab = iconSurprisedPrefab;
                break;
            case "Icon-Timer":
                prefab = iconTimerPrefab;
                break;
            case "Icon-WhiteDot":
                prefab = iconWhiteDotPrefab;
                break;
            case "Kittens":
                prefab = kittensPrefab;
                break;
            case "Landmine":
                prefab = landminePrefab;
                break;
            // A plural key for the singular field; LemmingSwarm below is a separate prefab.
            case "Lemmings":
                prefab = lemmingPrefab;
                break;
            case "LemmingSwarm":
                prefab = lemmingSwarmPrefab;
                break;
            case "Magnet":
                prefab = magnetPrefab;
                break;
            case "MoleAboveground":
                prefab = moleAbovegroundPrefab;
                break;
            case "MoleUnderground":
                prefab = moleUndergroundPrefab;
                break;
            case "Nuke":
                prefab = nukePrefab;
                break;
            case "PoisonFog":
                prefab = poisonFogPrefab;
                break;
            case "Raccoon":
                prefab = raccoonPrefab;
                break;
            // Returns the raccoonBomb field, the only prefab field here without the Prefab suffix.
            case "RaccoonBomb":
                prefab = raccoonBomb;
                break;
            case "Radar":
                prefab = radarPrefab;
                break;
            case "Scout":
                prefab = scoutPrefab;
                break;
            case "Skunk":
                prefab = skunkPrefab;
                break;
            case "SkunkObscureFog":
                prefab = skunkObscureFogPrefab;
                break;
            case "SkunkPoisonFog":
                prefab = skunkPoisonFogPrefab;
                break;
            case "Slow":
                prefab = slowPrefab;
                break;
            case "SniperMice":
                prefab = sniperMicePrefab;
                break;
            case "Spikes":
                prefab = spikesPrefab;
                break;
            case "SpotFog":
                prefab = spotFogPrefab;
                break;
            case "SpyCat":
                prefab = spyCatPrefab;
                break;
            case "SpyDog":
                prefab = spyDogPrefab;
                break;
            case "TrackingDot":
                prefab = trackingDotPrefab;
                break;
            case "Turtle":
                prefab = turtlePrefab;
                break;
            case "Weasel":
                prefab = weaselPrefab;
                break;
            // The 9 is part of the key text and must be matched exactly as written.
            case "TouchRestriction-9":
                prefab = touchRestriction9Prefab;
                break;
            case "TouchRestriction-AnyLane":
                prefab = touchRestrictionAnyLanePrefab;
                break;
            case "TouchRestriction-Center":
                prefab = touchRestrictionCenterPrefab;
                break;
            case "TouchRestriction-None":
                prefab = touchRestrictionNonePrefab;
                break;
            case "UnitHPBar":
                prefab = unitHPBarPrefab;
                break;
            // Unknown keys return null rather than throwing, so a misspelt key surfaces only
            // later, in the caller that uses the result.
            default:
                prefab = null;
                break;
        }
        // The returned reference is the shared prefab itself; callers in this document Instantiate
        // it before placing or changing it.
        return prefab;
    }
}
