/*
 * Builds each scene when it loads; Program registers the two builder methods. BuildCommon first
 * makes what both scenes share, then BuildDeckSelection or BuildMatchScene adds that scene's own
 * objects. Each root object is created inactive, given its components and inspector values, and
 * only then switched on, so its components wake with those values in place and the activation
 * order sets the wake order. Prefabs are built on first use and kept in fields and in the assets
 * and sprites dictionaries, so a scene loaded again reuses the same prefabs while every scene
 * object is new.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PL;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Builds the two scenes and their prefabs in code, in place of Unity's scene and prefab files: the
/// game's own classes with their inspector values. Art is a blank placeholder sprite.
/// </summary>
public partial class SceneBuilder
{
    readonly Options options;
    /// <summary>
    /// Filled by Assets on first use and kept for every later scene.
    /// </summary>
    readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();
    /// <summary>
    /// Keyed by the exact width and height, so all objects of one size share a sprite and its
    /// texture.
    /// </summary>
    readonly Dictionary<(float, float), Sprite> sprites = new Dictionary<(float, float), Sprite>();
    GameObject handCardPrefab;
    GameObject cardInfoPrefab;

    public SceneBuilder(Options _options)
    {
        options = _options;
    }

    // ---- the scenes ----

    public void BuildDeckSelection()
    {
        // The shared objects are switched on first, before this scene's own.
        BuildCommon();
        Activate(Root("PlayFabClientManager"), typeof(PlayFabClientManager));

        var canvas = Root("Canvas");
        canvas.AddComponent<Canvas>();
        var infoPanel = CardInfoPanelPrefab();
        var grid = Child(canvas, "Grid");
        // Ten cards in two rows of five: card 7 sits at x 160 + 110 × 2 = 380 and y 560 − 150 × 1
        // = 410.
        for (int i = 0; i < 10; i++) {
            var card = CardHolder(grid, "Card", new Vector3(160 + 110 * (i % 5), 560 - 150 * (i / 5), 0));
            card.AddComponent<CardTransition>();
            // Every card gets the Canvas of the one info panel prefab.
            card.AddComponent<DragableObjectBehaviour>().infoPanel = infoPanel.GetComponent<Canvas>();
        }
        var hand = Child(canvas, "Hand");
        hand.transform.position = new Vector3(640, 100, 0);
        Button(canvas, "PrevPage", "<", new Vector3(60, 480, 0));
        Button(canvas, "NextPage", ">", new Vector3(720, 480, 0));
        Button(canvas, "Play", "Play", new Vector3(1180, 100, 0));
        // A separate card holder at the origin carries the being-dragged behaviour.
        var dragging = CardHolder(canvas, "Dragging", Vector3.zero);
        dragging.AddComponent<BeingDraggedObjectBehaviour>();
        var message = Child(canvas, "Message");
        message.AddComponent<Image>();
        message.AddComponent<DeckSelectionMessageManager>();
        Label(message, "Text", "");
        canvas.SetActive(true);

        // Kept across loads of this scene, so each DeckSelectionManager gets the same hand card
        // prefab.
        if (handCardPrefab == null) {
            handCardPrefab = Prefab("HandCard");
            Label(handCardPrefab, "Cost", "");
            handCardPrefab.AddComponent<Image>();
            // A straight curve from (0,0) to (1,1), so its value equals its input.
            handCardPrefab.AddComponent<UICardDataHolder>().darknessCurve = AnimationCurve.Linear(0, 0, 1, 1);
            handCardPrefab.AddComponent<HandCardBehaviour>();
        }
        var manager = Root("DeckSelectionManager");
        manager.AddComponent<DeckSelectionManager>().handCardPrefab = handCardPrefab;
        // The manager is switched on last, when the canvas and its children are already active.
        manager.SetActive(true);
    }

    public void BuildMatchScene()
    {
        BuildCommon();
        Activate(Root("MatchPlaybackManager"), typeof(MatchPlaybackManager));
        Activate(Root("PlayFabGameServerManager"), typeof(PlayFabGameServerManager));

        var canvas = Root("Canvas");
        canvas.AddComponent<Canvas>();
        var uiTexts = new Dictionary<string, Text>();
        // The texts are kept by name so that the UIController fields below can be filled from
        // them.
        foreach (var name in new[] { "PlayerName0", "PlayerName1", "Score0", "Score1", "Clock", "Status", "Message", "NetworkInfo" })
            uiTexts[name] = Label(canvas, name, "");
        var finish = Button(canvas, "FinishButton", "Finish", new Vector3(640, 300, 0));
        finish.AddComponent<EndOfMatchFinishButton>();
        canvas.SetActive(true);

        Activate(Root("MatchStateController"), typeof(MatchStateController));

        // This object stays inactive until its three components exist and their fields are set, so
        // they wake fully wired.
        var scene = Root("MatchSceneController");
        scene.AddComponent<InputManager>();
        var ui = scene.AddComponent<UIController>();
        ui.playerNameTexts = new[] { uiTexts["PlayerName0"], uiTexts["PlayerName1"] };
        ui.scoreTexts = new[] { uiTexts["Score0"], uiTexts["Score1"] };
        ui.clockText = uiTexts["Clock"];
        ui.statusText = uiTexts["Status"];
        ui.messageText = uiTexts["Message"];
        ui.networkText = uiTexts["NetworkInfo"];
        ui.finishButton = finish;
        var matchScene = scene.AddComponent<MatchSceneController>();
        // Set by reflection, since these fields may be non-public.
        Set(matchScene, "ShipPrefab", ShipPrefab());
        Set(matchScene, "LanePrefab", LanePrefab());
        scene.SetActive(true);

        // The communication manager finds both controllers when it wakes; the network manager
        // starts one frame after the scene controller wakes.
        Activate(Root("MatchStateCommunicationManager"), typeof(MatchStateCommunicationManager));
        var network = Root("NetworkManager");
        var networkManager = network.AddComponent<GameNetworkManager>();
        networkManager.playerPrefab = PlayerPrefab();
        // Each match scene builds a new network manager, and this flag keeps it from living on
        // into the next scene.
        networkManager.dontDestroyOnLoad = false;
        // The host and port come from --address and --port.
        networkManager.networkAddress = options.address;
        networkManager.networkPort = options.port;
        network.SetActive(true);
    }

    /// <summary>
    /// What both scenes hold: the camera, the settings, the asset registry, analytics and logging.
    /// The singletons that live on (DontDestroyOnLoad) destroy their copy in the next scene.
    /// </summary>
    void BuildCommon()
    {
        var camera = Root("Main Camera");
        // The tag lets Camera.main find this camera; InputScript uses it to turn world points into
        // screen points.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        // Ten units back along z, so the camera sits in front of sprites at z 0.
        camera.transform.position = new Vector3(0, 0, -10);
        camera.SetActive(true);

        // Both settings assets exist only in memory; the mode, hand and network values come from
        // the options.
        var buildData = ScriptableObject.CreateInstance<BuildData>();
        buildData.BUILD_MODE = options.mode;
        buildData.HAND_TYPE = options.hand;
        buildData.NETWORK_MODE = options.network;
        var settingsData = ScriptableObject.CreateInstance<GameSettingsData>();
        settingsData.buildData = buildData;
        var settings = Root("GameSettings");
        settings.AddComponent<GameSettings>().gameSettingsAsset = settingsData;
        settings.SetActive(true);

        Activate(Root("PlayfabServerSettings"), typeof(PlayfabServerSettings));

        var assetManager = Root("AssetManager");
        // Each asset goes into the field that FieldOf names, and assets without such a field are
        // skipped.
        var registry = assetManager.AddComponent<AssetManagerController>();
        // GuardDog and Negotiator have no field in the registry, so nothing asks for them.
        foreach (var asset in Assets())
            if (typeof(AssetManagerController).GetField(FieldOf(asset.Key)) != null)
                Set(registry, FieldOf(asset.Key), asset.Value);
        assetManager.SetActive(true);

        Activate(Root("AnalyticsManager"), typeof(AnalyticsManager));

        var prolog = Root("Prolog");
        prolog.AddComponent<FileAppenderComponent>();
        prolog.AddComponent<PrologManager>();
        prolog.SetActive(true);
    }

    // ---- object helpers ----

    static GameObject Root(string name)
    {
        // Inactive from the start, so components added later do not wake until SetActive(true).
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        // With worldPositionStays false, the child keeps its local zero position under the parent.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject Prefab(string name)
    {
        return EngineHost.CreatePrefab(name);
    }

    static void Activate(GameObject go, params Type[] components)
    {
        // Components are added in the given order, then the object is switched on once.
        foreach (var type in components)
            go.AddComponent(type);
        go.SetActive(true);
    }

    /// <summary>
    /// Sets an inspector field, public or [SerializeField], declared on the type or a base type.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        // Walks up the base types because GetField does not return a private field declared on a
        // base class.
        for (var type = target.GetType(); type != null; type = type.BaseType) {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null) {
                info.SetValue(target, value);
                return;
            }
        }
        // A misspelt or missing field name fails here, while the scene is being built.
        throw new ArgumentException(target.GetType().Name + " has no field " + field);
    }

    /// <summary>
    /// A blank placeholder sprite of the given size in world units.
    /// </summary>
    Sprite Blank(float width, float height)
    {
        if (!sprites.TryGetValue((width, height), out var sprite)) {
            // At 100 pixels per unit, 0.4 by 0.5 gives a 40 by 50 texture that shows as 0.4 by 0.5
            // units; a size under half a pixel still gets one pixel.
            int w = Mathf.Max(1, Mathf.RoundToInt(width * 100));
            int h = Mathf.Max(1, Mathf.RoundToInt(height * 100));
            // The pivot is the centre, so the sprite is centred on its object.
            sprite = UnityEngine.Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 100);
            sprites[(width, height)] = sprite;
        }
        return sprite;
    }

    /// <summary>
    /// Gives the object a blank sprite of that size, and the components.
    /// </summary>
    GameObject Sprite(GameObject go, float width, float height, params Type[] components)
    {
        go.AddComponent<SpriteRenderer>().sprite = Blank(width, height);
        foreach (var type in components)
            go.AddComponent(type);
        return go;
    }

    /// <summary>
    /// A sprite with a trigger box of the same size, for what touches or is touched.
    /// </summary>
    GameObject Body(GameObject go, float width, float height, params Type[] components)
    {
        // The collider matches the sprite's size; the components are added after both.
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return Sprite(go, width, height, components);
    }

    static Text Label(GameObject parent, string name, string text)
    {
        var label = Child(parent, name).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject Button(GameObject parent, string name, string text, Vector3 position)
    {
        var button = Child(parent, name);
        button.AddComponent<Image>();
        button.AddComponent<Button>();
        // The position is set in world space, after the parent link is made.
        button.transform.position = position;
        Label(button, "Text", text);
        return button;
    }

    /// <summary>
    /// A card of the deck screen: its image, its data and a child text with the energy cost.
    /// </summary>
    static GameObject CardHolder(GameObject parent, string name, Vector3 position)
    {
        var card = Child(parent, name);
        Label(card, "Cost", "");
        card.AddComponent<Image>();
        // The same identity curve as the hand card prefab.
        card.AddComponent<UICardDataHolder>().darknessCurve = AnimationCurve.Linear(0, 0, 1, 1);
        card.transform.position = position;
        return card;
    }

    GameObject CardInfoPanelPrefab()
    {
        // Built once and shared by every card on the deck screen.
        if (cardInfoPrefab != null)
            return cardInfoPrefab;
        var panel = cardInfoPrefab = Prefab("CardInfo");
        panel.AddComponent<Canvas>();
        CardHolder(panel, "Card", new Vector3(300, 400, 0));
        Label(panel, "Title", "");
        Label(panel, "Description", "");
        Child(panel, "Attributes");
        Button(panel, "Close", "Close", new Vector3(900, 600, 0)).AddComponent<DestroyCanvasOnButtonClick>();
        var item = Prefab("Attribute");
        Label(item, "Name", "");
        Label(item, "Value", "");
        item.AddComponent<AttributeUIManager>();
        // The attribute row prefab, with its name and value labels, goes to the panel's manager.
        panel.AddComponent<CardInfoUIManager>().attributeItemPrefab = item;
        return panel;
    }

    GameObject PlayerPrefab()
    {
        // Built on the first request and handed to every later network manager.
        if (playerPrefab == null) {
            playerPrefab = Prefab("Player");
            playerPrefab.AddComponent<NetworkIdentity>();
            playerPrefab.AddComponent<PlayerController>();
        }
        return playerPrefab;
    }
}
