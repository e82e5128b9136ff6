// The scenes src loads by name, as short builders that make the objects, add the project's components and set the fields
// the scene would set; each holds only what its scene's code needs. Blank art, blank sounds.
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZE;

public static class Scenes
{
    // Registers every scene and asset with the engine stand-in (again after Engine.Reset).
    public static void RegisterAll()
    {
        // Assets are registered before anything else here, ahead of the layer rules and the scene
        // names.
        Assets.RegisterAll();
        // The project's layer collision matrix: what a character throws (CharacterHit) meets enemies, not characters,
        // and what an enemy throws (EnemyHit) meets characters, not enemies.
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("CharacterHit"), LayerMask.NameToLayer("Character"));
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("EnemyHit"), LayerMask.NameToLayer("Enemy"));
        // Scene names map to the builder methods below. Program starts "CN_Intro" unless
        // HOST_SCENE names another.
        Engine.RegisterScene("CN_Intro", CN_Intro);
        Engine.RegisterScene("SN_Intro", SN_Intro);
        Engine.RegisterScene("Title", Title);
        Engine.RegisterScene("Credits", Credits);
        Engine.RegisterScene("Zone", Zone);
        Engine.RegisterScene("Cutscene_Intro1", Cutscene_Intro1);
        Engine.RegisterScene("Zone_Barn", Zone_Barn);
        // The other static classes add their own scenes the same way: Puzzles adds "Zone_Puzzles"
        // and Zones adds "Zone_Rooms".
        Puzzles.Register(); Collectibles.Register();
        Enemies.Register(); Bosses.Register();
        CharactersZone.Register();
        Zones.Register();
        Dialogs.Register(); Book.Register();
        DebugTools.Register();
    }

    // ---- boot ----

    public static void CN_Intro()
    {
        Build.MainCamera();
        // The intro scene is only a camera and a movie component given a file name; it builds no
        // canvas.
        Build.Root("CN_Intro").AddComponent<CN_Intro>().movFilename = "Intro.mp4";
        Build.Finish();
    }

    public static void SN_Intro()
    {
        Build.MainCamera();
        var canvas = Canvas("Canvas");
        // The prompt sits on the canvas root, with a background image as a child, and names
        // "Title" as the scene that follows it.
        var prompt = canvas.gameObject.AddComponent<CNPrompt>();
        prompt.backgroundImage = Build.Image("Background", canvas);
        prompt.nextScene = "Title";
        Build.Finish();
    }

    // ---- title ----

    public static void Title()
    {
        Build.MainCamera();
        var c = Canvas("TitleUI");
        var ui = c.gameObject.AddComponent<TitleUI>();
        c.gameObject.AddComponent<LocalizeTextFont>();  // after TitleUI, whose Start reads the language button's own font first

        // The legal pages: a web view modal on its own canvas (shown by enabling the canvas) and the web panel.
        var modal = Canvas("WebViewModal");
        // Canvas() has already added the Canvas component, so GetComponent finds that one;
        // disabling it keeps the whole modal hidden at start.
        modal.GetComponent<Canvas>().enabled = false;
        var presenterRt = Build.Ui("WebViewPresenter", modal);
        presenterRt.gameObject.AddComponent<LegalContentController>();
        var presenter = presenterRt.gameObject.AddComponent<WebViewModalPresenter>();
        // These presenter fields are filled by their string names through Build.Set, not assigned
        // directly like the public fields elsewhere, so each name must match the field exactly.
        Build.Set(presenter, "_webViewReference", Build.Ui("WebViewRect", modal));
        Build.Set(presenter, "_closeButton", Build.Button("WebViewCloseButton", modal, null, "Menu.Close"));
        Build.Set(presenter, "_headerText", Build.Ui("Header", modal).gameObject.AddComponent<Text>());
        // The third argument false builds the loader inactive, the same way the help panel and the
        // item effect are built.
        Build.Set(presenter, "_loader", Build.Ui("Loader", modal, false).gameObject);

        // The web view sits on its own root, outside both canvases; the web panel reaches it only
        // through this reference.
        var webView = Build.Root("WebView").AddComponent<UniWebView>();
        var webPanelRt = Build.Ui("WebPanel", c);
        var webPanel = webPanelRt.gameObject.AddComponent<WebPanelUI>();
        webPanel.webView = webView;
        webPanel.pptouText = Resources.Load<TextAsset>("terms");
        Build.Button("WebCloseButton", webPanelRt, webPanel.WebClose, "Menu.Close");

        ui.logoImg = Build.Image("Logo", c);
        ui.suPromoImg = Build.Image("PromoImage", c).gameObject;
        ui.suPromoTxt = Build.Text("PromoText", c, "").gameObject;
        Build.Button("PlayButton", c, ui.Play, "Menu.Play");
        Build.Button("SettingsButton", c, ui.Settings, "Menu.Settings");
        Build.Button("HelpButton", c, ui.Help, "Menu.Help");

        var settings = Build.Ui("SettingsPanel", c);
        ui.settingsPanel = settings.gameObject;
        // Build.Button returns the button, and its own Image becomes the icon that TitleUI
        // switches between the on and off sprites assigned next.
        ui.musicButtonIcon = Build.Button("MusicButton", settings, ui.MusicClick, "Menu.Music").GetComponent<Image>();
        ui.soundButtonIcon = Build.Button("SoundButton", settings, ui.SoundClick, "Menu.Sound").GetComponent<Image>();
        ui.musicOnSprite = Build.Sprite("MusicOn");
        ui.musicOffSprite = Build.Sprite("MusicOff");
        ui.soundOnSprite = Build.Sprite("SoundOn");
        ui.soundOffSprite = Build.Sprite("SoundOff");
        Build.Text("LanguageLabel", settings, "Menu.Language", true);
        var language = Build.Button("LanguageButton", settings, ui.LanguageClick);
        ui.languageButtonText = Build.Text("LanguageText", language.transform, "");
        Build.Button("CreditsButton", settings, ui.CreditsClick, "Menu.Credits");
        // Held down (ResetClickDown) and let go (ResetClickUp) through the button's pointer events: `click ResetButton ResetClickDown`.
        Build.Button("ResetButton", settings, null, "Menu.Reset");
        ui.resetConfirmText = Build.Text("ResetConfirmText", settings, "Menu.ResetConfirm", true);
        // In settings, the legal pages go through the modal presenter. The agreement panel's legal
        // buttons further down go through WebPanelUI instead, so there are two separate routes to
        // those pages.
        Build.Button("TermsButton", settings, presenter.TermsOfUseClicked, "Menu.TermsOfUse");
        Build.Button("PrivacyButton", settings, presenter.PrivacyClicked, "Menu.PrivacyPolicy");
        Build.Button("SettingsCloseButton", settings, ui.SettingsClose, "Menu.Close");

        // The help panel starts inactive, unlike the settings and agreement panels, which are
        // built active.
        var help = Build.Ui("HelpPanel", c, false);
        ui.helpPanel = help.gameObject;
        Build.Text("HelpText", help, "Menu.HelpText", true);
        Build.Button("MoreGamesButton", help, webPanel.MoreGames, "Menu.MoreGames");
        Build.Button("HelpCloseButton", help, ui.HelpClose, "Menu.Close");

        var agreementRt = Build.Ui("AgreementPanel", c);
        // AgreementUI is handed titleUI so that its AgreeClick can act on the title screen.
        var agreement = agreementRt.gameObject.AddComponent<AgreementUI>();
        agreement.titleUI = ui;
        Build.Text("AgreementText", agreementRt, "Menu.AgreementText", true);
        Build.Button("AgreementTermsButton", agreementRt, webPanel.TermsOfUse, "Menu.TermsOfUse");
        Build.Button("AgreementPrivacyButton", agreementRt, webPanel.PrivacyPolicy, "Menu.PrivacyPolicy");
        Build.Button("AgreeButton", agreementRt, agreement.AgreeClick, "Menu.Agree");

        // The loading UI is added last, so it is the canvas's last child; Unity UI draws later
        // siblings over earlier ones.
        LoadingUI(c);
        Build.Finish();
    }

    public static void Credits()
    {
        Build.MainCamera();
        var c = Canvas("CreditsUI");
        var container = Build.Ui("CreditsContainer", c);
        container.gameObject.AddComponent<VerticalLayoutGroup>();
        var line = Build.Prefab("CreditsLine");
        // RectTransform goes on before TextMeshProUGUI, so the text is laid out as a UI element;
        // each line then asks the vertical layout group for at least 60 units of height.
        line.AddComponent<RectTransform>();
        var text = line.AddComponent<TextMeshProUGUI>();
        text.font = Build.Font();
        line.AddComponent<LayoutElement>().minHeight = 60f;
        // CreditsUI gets the container to fill and the prefab line's text component as its
        // template; bold entries use yellow.
        var ui = c.gameObject.AddComponent<CreditsUI>();
        ui.creditsContainer = container;
        ui.textPrefab = text;
        ui.boldColor = Color.yellow;
        Build.Button("BackButton", c, ui.BackToTitle, "Menu.Back");
        LoadingUI(c);
        Build.Finish();
    }

    // ---- zone ----

    // The game scene: ZoneManager loads ZoneManager.nextZone additively into it. Objects that need the loaded zone sit under
    // ZoneManager.activateAfterSceneLoad (inactive) until the zone is in.
    public static void Zone()
    {
        var cam = Build.MainCamera();
        // CameraFollow is added here, but its flash image is only assigned further down, once the
        // zone canvas exists.
        var follow = cam.gameObject.AddComponent<CameraFollow>();
        cam.gameObject.AddComponent<AmplifyColorEffect>();
        Build.Root("EventSystem").AddComponent<EventSystem>();

        // Both graphs test collisions against the same Obstacle mask and differ only in node size.
        // Across a 16-unit room, that is 32 nodes in the first graph and 16 in the second.
        var astar = Build.Root("A*").AddComponent<AstarPath>();
        int obstacles = Characters.Mask("Obstacle");
        astar.graphs = new[] {
            new GridGraph { nodeSize = 0.5f, collision = new GraphCollision { mask = obstacles } },
            new GridGraph { nodeSize = 1f, collision = new GraphCollision { mask = obstacles } },
        };

        var holder = Build.Root("ActivateAfterSceneLoad", false);
        var zm = Build.Root("ZoneManager").AddComponent<ZoneManager>();
        zm.astar = astar;
        zm.activateAfterSceneLoad = holder;

        // CharacterManager and BookManager share one object under the inactive holder.
        // DialogManager and the canvas are roots, so they are active from the start.
        var cmGo = Build.Child("CharacterManager", holder.transform);
        var cm = cmGo.AddComponent<CharacterManager>();
        cm.characterPrefabs = Characters.All();
        // The book's mask adds the Torch layer to Interactable and Enemy.
        cmGo.AddComponent<BookManager>().interactableMask = Characters.Mask("Interactable", "Enemy", "Torch");

        var dialogs = Build.Root("DialogManager");
        dialogs.AddComponent<DialogManager>();
        dialogs.AddComponent<LoadDialogCharacters>().characters = new[] { "Steven", "Connie" };

        var c = Canvas("ZoneCanvas");
        c.gameObject.AddComponent<LocalizeTextFont>();
        follow.flashImage = Build.Image("Flash", c);
        // Color.clear has zero alpha, so the flash image draws nothing until its colour is
        // changed.
        follow.flashImage.color = Color.clear;
        ZoneUI(c);
        QuickTravelUI(c);
        DebugTools.Zone(c);
        LoadingUI(c);
        Build.Finish();
    }

    static void ZoneUI(RectTransform c)
    {
        var hud = Build.Ui("HUD", c);
        var ui = hud.gameObject.AddComponent<ZoneUI>();
        ui.pauseButton = Build.Button("PauseButton", hud, ui.Pause).gameObject;
        var book = Build.Button("BookButton", hud, ui.Book);
        ui.bookIcon = (RectTransform)book.transform;
        var keys = Build.Ui("Keys", hud);
        ui.keyContainer = keys.gameObject;
        ui.keySprites = new Image[5];
        // There are five key images and eight heart containers, each container with a Fill child,
        // but only five heart-level sprites.
        for (int i = 0; i < 5; i++) ui.keySprites[i] = Build.Image("Key" + i, keys);
        ui.heartLevelSprites = Build.Sprites("Heart", 5);
        ui.heartContainers = new GameObject[8];
        for (int i = 0; i < 8; i++) {
            var h = Build.Image("Heart" + i, hud);
            Build.Image("Fill", h.transform);
            ui.heartContainers[i] = h.gameObject;
        }
        var bookPanel = Build.Ui("BookPanel", hud, false);
        ui.bookPanel = bookPanel.gameObject;
        var popout = Build.Ui("GlyphPopout", bookPanel, false);
        var title = Build.Text("GlyphTitle", popout, "");
        var desc = Build.Text("GlyphDesc", popout, "");
        // Each glyph button writes its keys from the enum name: Illusion gives "Glyph.Illusion"
        // and "Glyph.IllusionDesc". All four buttons share one popout and its title and
        // description texts.
        var shapes = new[] { GestureShape.Illusion, GestureShape.Sequence, GestureShape.Time, GestureShape.Navigation };
        ui.bookGlyphs = new GlyphUI[shapes.Length];
        for (int i = 0; i < shapes.Length; i++) {
            var b = Build.Button("Glyph_" + shapes[i], bookPanel, null);
            var g = b.gameObject.AddComponent<GlyphUI>();
            g.shape = shapes[i];
            g.title = "Glyph." + shapes[i];
            g.desc = "Glyph." + shapes[i] + "Desc";
            g.popout = popout;
            g.titleText = title;
            g.descText = desc;
            ui.bookGlyphs[i] = g;
        }
        // The pause UI is built under the canvas itself, not under the HUD.
        PauseUI(c);
    }

    static void PauseUI(RectTransform c)
    {
        var root = Build.Ui("PauseUI", c);
        var ui = root.gameObject.AddComponent<PauseUI>();
        ui.pauseFrame = Build.Image("PauseFrame", root);
        ui.mapBGsprite = Build.Sprite("MapBG");
        ui.palsBGsprite = Build.Sprite("PalsBG");
        ui.backpackButton = (RectTransform)Build.Button("BackpackButton", root, () => ui.ShowBackpack(), "Menu.Backpack").transform;
        // ShowPals takes a string, so a lambda passes an empty one to fit the parameterless
        // handler that Build.Button takes.
        ui.palsButton = (RectTransform)Build.Button("PalsButton", root, () => ui.ShowPals(""), "Menu.Pals").transform;
        ui.musicButtonIcon = Build.Button("MusicButton", root, ui.MusicClick, "Menu.Music").GetComponent<Image>();
        ui.soundButtonIcon = Build.Button("SoundButton", root, ui.SoundClick, "Menu.Sound").GetComponent<Image>();
        ui.musicOnSprite = Build.Sprite("MusicOn");
        ui.musicOffSprite = Build.Sprite("MusicOff");
        ui.soundOnSprite = Build.Sprite("SoundOn");
        ui.soundOffSprite = Build.Sprite("SoundOff");
        Build.Button("CloseButton", root, ui.CloseClick, "Menu.Close");
        Build.Button("TitleButton", root, ui.TitleClick, "Menu.Title");
        var confirm = Build.Ui("ConfirmPanel", root);
        ui.confirmPanel = confirm.gameObject;
        Build.Text("ConfirmText", confirm, "Menu.ConfirmTitle", true);
        Build.Button("ConfirmButton", confirm, ui.ConfirmClick, "Menu.Yes");
        Build.Button("CancelButton", confirm, ui.CancelClick, "Menu.No");
        // The item effect Animator starts inactive and is passed on to PalsUI, so the pause screen
        // and the pals panel share one instance.
        ui.itemEffect = Build.Ui("ItemEffect", root, false).gameObject.AddComponent<Animator>();

        var backpack = Build.Ui("BackpackPanel", root);
        ui.backpackPanel = backpack.gameObject;
        ui.itemsUI = ItemsUI(backpack);
        ui.mapUI = MapUI(backpack);
        var pals = Build.Ui("PalsPanel", root);
        ui.palsPanel = pals.gameObject;
        ui.palsUI = PalsUI(pals, ui.itemEffect);
    }

    static ItemsUI ItemsUI(RectTransform parent)
    {
        var root = Build.Ui("ItemsUI", parent);
        var ui = root.gameObject.AddComponent<ItemsUI>();
        ui.stevonnieIcon = Build.Image("StevonnieIcon", root).gameObject;
        ui.garnetIcon = Build.Image("GarnetIcon", root).gameObject;
        ui.pearlIcon = Build.Image("PearlIcon", root).gameObject;
        ui.amethystIcon = Build.Image("AmethystIcon", root).gameObject;
        ui.whiteSigils = SigilRow("WhiteSigils", root);
        ui.yellowSigils = SigilRow("YellowSigils", root);
        ui.blueSigils = SigilRow("BlueSigils", root);
        ui.pinkSigils = SigilRow("PinkSigils", root);
        // The item spec is made in memory. Its two base entries, both with max 0, are handed to
        // Collectibles.Items, and whatever array that returns replaces them.
        ui.itemData = ScriptableObject.CreateInstance<ItemsSpec>();
        ui.itemData.name = "ItemsSpec";
        ui.itemData.items = new[] {
            new ItemSpec { id = GM.ITEM_HEART_CONTAINER, icon = Build.Sprite("HeartContainerIcon"), max = 0 },
            new ItemSpec { id = GM.ITEM_PALS_COUNT, icon = Build.Sprite("PalsIcon"), max = 0 },
        };
        ui.itemData.items = Collectibles.Items(ui.itemData.items);
        // Eight slots are built, each with an Icon image and a Count text.
        ui.itemSlots = new ItemSlotUI[8];
        for (int i = 0; i < ui.itemSlots.Length; i++) {
            var slot = Build.Ui("ItemSlot" + i, root).gameObject.AddComponent<ItemSlotUI>();
            slot.icon = Build.Image("Icon", slot.transform);
            slot.text = Build.Text("Count", slot.transform, "");
            ui.itemSlots[i] = slot;
        }
        return ui;
    }

    static RectTransform SigilRow(string name, RectTransform parent)
    {
        var row = Build.Ui(name, parent);
        // Each sigil row holds five images, and the four colour rows above are all built alike.
        for (int i = 0; i < 5; i++) Build.Image("Sigil" + i, row);
        return row;
    }

    static MapUI MapUI(RectTransform parent)
    {
        var root = Build.Ui("MapUI", parent);
        var ui = root.gameObject.AddComponent<MapUI>();
        ui.zoneNameText = Build.Text("ZoneName", root, "");
        ui.scrollContainer = Build.Ui("MapScroll", root);
        ui.doorsContainer = Build.Ui("Doors", ui.scrollContainer);
        ui.roomsContainer = Build.Ui("Rooms", ui.scrollContainer);
        ui.iconsContainer = Build.Ui("Icons", ui.scrollContainer);
        // Map prefabs differ only in size; the room prefab's image is also set to white.
        ui.doorPrefab = UiPrefab("MapDoor", new Vector2(10, 10));
        ui.roomPrefab = UiPrefab("MapRoom", new Vector2(100, 60));
        ui.roomPrefab.GetComponent<Image>().color = Color.white;
        ui.stevenPrefab = UiPrefab("MapSteven", new Vector2(20, 20));
        ui.iconPrefab = UiPrefab("MapIcon", new Vector2(20, 20)).GetComponent<Image>();
        ui.exitIcon = Build.Sprite("ExitIcon");
        ui.chestIcon = Build.Sprite("ChestIcon");
        ui.bossIcon = Build.Sprite("BossIcon");
        ui.lostBaseIcon = Build.Sprite("LostBaseIcon");
        ui.lostTextIcon = Build.Sprite("LostTextIcon");
        ui.roomInactiveColor = Color.grey;
        return ui;
    }

    static RectTransform UiPrefab(string name, Vector2 size)
    {
        var go = Build.Prefab(name);
        // Adding RectTransform before the Image makes the prefab a UI element whose sizeDelta
        // takes the given size.
        var rt = go.AddComponent<RectTransform>();
        rt.sizeDelta = size;
        go.AddComponent<Image>();
        return rt;
    }

    static PalsUI PalsUI(RectTransform parent, Animator itemEffect)
    {
        var root = Build.Ui("PalsUI", parent);
        var ui = root.gameObject.AddComponent<PalsUI>();
        ui.itemEffect = itemEffect;
        ui.palName = Build.Text("PalName", root, "");
        ui.palDesc = Build.Text("PalDesc", root, "");
        ui.palData = ScriptableObject.CreateInstance<PalsSpec>();
        ui.palData.name = "PalsSpec";
        ui.palData.pals = Collectibles.Pals();
        var button = UiPrefab("PalButton", new Vector2(80, 80)).gameObject.AddComponent<PalsButtonUI>();
        button.icon = Build.Image("Icon", button.transform);
        button.text = Build.Ui("Text", button.transform).gameObject.AddComponent<Text>();
        ui.palButtonPrefab = button;
        ui.palGrid = Build.Ui("PalGrid", root);
        ui.palSelection = Build.Ui("PalSelection", root);
        return ui;
    }

    static void QuickTravelUI(RectTransform c)
    {
        var root = Build.Ui("QuickTravelUI", c);
        var ui = root.gameObject.AddComponent<QuickTravelUI>();
        Build.Text("QuickTravelTitle", root, "Menu.QuickTravel", true);
        // Quick travel offers one destination, Zone_Barn at its "Default" entrance; the button
        // greys out when inactive.
        var b = Build.Button("Travel_Zone_Barn", root, null).gameObject.AddComponent<QuickTravelButton>();
        b.zone = "Zone_Barn";
        b.entrance = "Default";
        b.inactiveColor = Color.grey;
        Build.Text("Label", b.transform, "");
        Build.Button("QuickTravelCloseButton", root, ui.Hide, "Menu.Close");
    }

    // ---- zone scenes (loaded additively into "Zone") ----

    // A grid of nx by ny rooms of w by h world units, from (0, 0); each room's objects go under its folder "Room_x_y".
    public static ZoneSettings ZoneGrid(int nx, int ny, float w, float h)
    {
        var settings = Build.Root("ZoneSettings").AddComponent<ZoneSettings>();
        settings.zoneDrops = new GameObject[0];
        settings.zoneReflectionColor = new Color(1f, 1f, 1f, 0.5f);
        // Nodes are stored row by row at index x + y * nx; in a 3 x 2 grid, cell (1,1) is index 4.
        // Room (2,0) of 16 x 9 rooms covers x from 32 to 48.
        var zone = new Zone { layout = new ZoneLayout { nodesX = nx, nodesY = ny, nodeWidth = w, nodeHeight = h }, nodes = new Node[nx * ny] };
        for (int y = 0; y < ny; y++)
            for (int x = 0; x < nx; x++) {
                var pos = new NodePos { x = x, y = y };
                // Each node starts as its own merge parent, and Zones.Zone_Rooms overrides that to
                // join two cells. In a 3 x 1 row, room (0,0) gets exits {false, false, true,
                // false}: open only to the right.
                zone.nodes[x + y * nx] = new Node {
                    pos = pos, active = true, mergeParent = pos, rect = new Rect(x * w, y * h, w, h),
                    nodeFolder = Build.Child("Room_" + x + "_" + y, settings.transform).transform,
                    // 0 top, 1 left, 2 right, 3 bottom: open towards the neighbouring rooms
                    exits = new[] { y < ny - 1, x > 0, x < nx - 1, y > 0 },
                };
            }
        settings.zone = zone;
        return settings;
    }

    public static ZoneEntrance Entrance(string id, Vector2 pos)
    {
        // Each entrance is its own root object named after its id, placed at a world point, not
        // under a room folder.
        var e = Build.Root("Entrance_" + id).AddComponent<ZoneEntrance>();
        e.id = id;
        e.transform.position = pos;
        return e;
    }

    static void Music(string name)
    {
        // Clip names are built from the name: "Barn" asks for "BarnMusic" and "BarnAmbient".
        var m = Build.Root("Music").AddComponent<MusicPlayer>();
        m.music = Build.Clip(name + "Music");
        m.ambient = Build.Clip(name + "Ambient");
    }

    // Where a new game starts: one room whose "Intro1" dialog runs on entering and ends in a zone change to Zone_Barn.
    public static void Cutscene_Intro1()
    {
        var settings = ZoneGrid(1, 1, 16f, 9f);
        Entrance("Default", new Vector2(8f, 3f));
        // The dialog trigger sits at the room centre (8, 4.5), above the entrance at (8, 3). Both
        // the node-enter activation and the dialog are set to happen only once.
        var trigger = Build.Child("Intro1_Dialog", settings.zone[0, 0].nodeFolder);
        trigger.transform.position = new Vector2(8f, 4.5f);
        trigger.AddComponent<ActivateableNodeEnter>().onlyTriggerOnce = true;
        var dialog = trigger.AddComponent<DialogTrigger>();
        dialog.dialogName = "Intro1";
        dialog.dialogOnlyShowOnce = true;
        Build.Finish();
    }

    // A small zone of three rooms in a row (16 x 9 each), entered at "Default" in the left room or "Door" in the right one.
    public static void Zone_Barn()
    {
        // The grid's settings are not kept. "Default" at x 8 is the centre of the left room, and
        // "Door" at x 40 is the centre of the right room (32 + 8).
        ZoneGrid(3, 1, 16f, 9f);
        Entrance("Default", new Vector2(8f, 4.5f));
        Entrance("Door", new Vector2(40f, 4.5f));
        Music("Barn");
        // The two exits sit 1.5 units inside the zone's outer edges: x 1.5 from 0, and 46.5 from
        // 48.
        CharactersZone.Exit(new Vector2(1.5f, 4.5f));
        Zones.BarnExit(new Vector2(46.5f, 4.5f));
        Build.Finish();
    }

    // ---- shared pieces ----

    public static RectTransform Canvas(string name)
    {
        var go = Build.Root(name);
        go.AddComponent<RectTransform>();
        go.AddComponent<Canvas>();
        // The cast holds because adding a RectTransform replaces the object's Transform.
        return (RectTransform)go.transform;
    }

    public static void LoadingUI(RectTransform c)
    {
        var ui = Build.Ui("LoadingUI", c).gameObject.AddComponent<LoadingUI>();
        ui.fadeImg = Build.Image("Fade", ui.transform);
        ui.loadingImg = Build.Image("Loading", ui.transform);
        // The fade image starts enabled and the loading image disabled.
        ui.loadingImg.enabled = false;
    }
}
