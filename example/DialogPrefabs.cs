// The host's part for the dialogs: what the dialog prefabs of the "res" bundle hold besides what the
// engine stand-in makes from their names (see Host.SynthesizePrefab): the dialog canvas and the backdrop,
// the shop layouts (prefabs named after their layout, holding a DialogShop with its cells), the dialogs whose
// prefab has another name (the level's goals, the win splash and the win scene), the level dialog's parts (its
// board preview, stage panel and leaderboard), the controls the dialogs find by name (the level dialog's
// "ButtonPLay" among them), and the Inspector-wired listeners of their buttons and toggles. Complete() runs once
// the bundles are loaded and before the first dialog; it leaves a prefab already completed alone.
using UnityEngine;
using UnityEngine.UI;

public static class DialogPrefabs
{
    private static readonly string[] s_settingButtons =
    {
        "ButtonCredits", "ButtonConnect", "ButtonRestorePurchases", "ButtonPrivacyPolicy", "ButtonTermsOfUse", "ButtonSupport"
    };

    public static void Complete()
    {
        AssetBundle res = VariantLoader.Instance.GetResBundle();

        GameObject canvas = res.LoadAsset<GameObject>("CanvasDialog");
        if (canvas.GetComponent<Canvas>() != null)
        {
            return;
        }
        Canvas dialogCanvas = canvas.AddComponent<Canvas>();
        dialogCanvas.overrideSorting = true;
        dialogCanvas.sortingLayerName = "Dialogs";

        GameObject shadow = res.LoadAsset<GameObject>("ShadowDialog");
        shadow.tag = "ShadowDialog";
        shadow.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        shadow.AddComponent<BoxCollider2D>();

        res.LoadAsset<GameObject>("DialogLoading").AddComponent<CanvasGroup>();

        CompleteSetting(res.LoadAsset<GameObject>("DialogSetting").GetComponent<DialogSetting>());
        CompleteSync(res.LoadAsset<GameObject>("DialogSync").GetComponent<DialogSync>());
        CompleteShop(res.LoadAsset<GameObject>("DialogShop"));
        CompleteShopCells(res);
        CompletePacks(res.LoadAsset<GameObject>("DialogShopPacks"), 2);
        CompletePacks(res.LoadAsset<GameObject>("DialogShopLife"), 1);
        CompleteOutOf(res.LoadAsset<GameObject>("DialogShopOutOfCells"));
        CompleteOutOf(res.LoadAsset<GameObject>("DialogShopOutOfMoves"));
        CompleteLevelTarget(res.LoadAsset<GameObject>("LevelTargetPrefab"));
        CompleteWellDone(res.LoadAsset<GameObject>("WellDonePanelHost"));
        CompleteWinScene(res.LoadAsset<GameObject>("WinScene"));
        CompleteLoadLevel(res, res.LoadAsset<GameObject>("DialogLoadLevel").GetComponent<DialogLoadLevel>());
    }

    /// <summary>
    /// The level's dialog on the map: its Play button, named "ButtonPLay" in the prefab, starts the level. The
    /// goals' panels (score, resource to collect, piece to build) stay hidden until the level's missions show
    /// one. Beside them: the leaderboard, the board preview and the stage panel.
    /// </summary>
    private static void CompleteLoadLevel(AssetBundle res, DialogLoadLevel dialog)
    {
        InspectorListener.Wire(GameScenes.AddPart<Button>(dialog.transform, "ButtonPLay"), dialog, "OnClickLoadLevel");
        AddGoalPanel(dialog, "MissionScore", "m_textMissionScore");
        AddGoalPanel(dialog, "MissionCollect", "m_collectMissionIco", "m_collectMissionText");
        AddGoalPanel(dialog, "MissionBuild", "m_pieceMissionIco", "m_pieceMissionText");
        CompleteSocialPanel((SocialScoreLevelPanel)GameScenes.GetField(dialog, "m_socialPanel"));
        CompletePreview(dialog);
        CompleteStagePanel(dialog.transform);
        CompleteTargetPanel(res.LoadAsset<GameObject>("TargetPanel"));
    }

    /// <summary>
    /// The leaderboard: a panel per state, hidden until Init shows one; the scroll of the logged-in panel
    /// holds the one item (its view hides when scrolled out). The scroll uses the main camera: the prefab
    /// holds none.
    /// </summary>
    private static void CompleteSocialPanel(SocialScoreLevelPanel panel)
    {
        foreach (Transform state in new[] { panel.m_loginedTransform, panel.m_notLoginedTransform, panel.m_connectionTransform, panel.m_errorTransform })
        {
            state.gameObject.SetActive(false);
        }
        SelectedScrollView scroll = panel.m_scroll;
        scroll.transform.SetParent(panel.m_loginedTransform, false);
        UnityEngine.Object.DestroyImmediate(((Camera)GameScenes.GetField(scroll, "_camera")).gameObject);
        GameScenes.SetField(scroll, "_camera", null);

        Transform item = ((LevelSocialItem)GameScenes.GetField(panel, "m_socialItem")).transform;
        item.SetParent(scroll.Container, false);
        Transform view = GameScenes.AddPart<RectTransform>(item, "View");
        while (item.childCount > 1)
        {
            item.GetChild(0).SetParent(view, false);
        }
        item.gameObject.AddComponent<SelectedScrollItemView>()._view = view.gameObject;
    }

    /// <summary>
    /// The board preview: a preview-mode board (as the Game scene's, see GameBoardScene.CreateBoard) over its
    /// background (BackSelector picks its pattern) in the preview's frame, which PreviewScaler's proxy scales
    /// down. The preview draws with the board's prefabs (cells, pieces), completed here too.
    /// </summary>
    private static void CompletePreview(DialogLoadLevel dialog)
    {
        GameBoardScene.CompletePrefabs();
        GameObject scaler = Host.SynthesizePrefab("PreviewScaler");
        scaler.transform.SetParent(dialog.transform, false);
        Transform preview = ((GameObject)GameScenes.GetField(dialog, "m_preview")).transform;
        preview.SetParent((RectTransform)GameScenes.GetField(scaler.GetComponent<PreviewScaler>(), "m_proxy"), false);

        SpriteRenderer background = GameScenes.AddPart<SpriteRenderer>(preview, "Background");
        background.gameObject.AddComponent<SpriteLoader>();
        background.gameObject.AddComponent<BackSelector>();
        GameBoardScene.CreateBoard(true).transform.SetParent(preview, false);
    }

    /// <summary>
    /// The stage panel: a slot per stage (a level has up to three) with its reward panel's parent, the panel
    /// that dims it unless it is the stage to play, its icon (Normal, Sheriff and Quest pictures and sizes) and
    /// its reward item; the tick of a done stage is a prefab of its own. Colours as the Inspector sets them.
    /// </summary>
    private static void CompleteStagePanel(Transform dialog)
    {
        GameObject panelObject = Host.SynthesizePrefab("StagePanelScript");
        panelObject.name = "StagePanel";
        panelObject.transform.SetParent(dialog, false);
        StagePanelScript panel = panelObject.GetComponent<StagePanelScript>();
        UnityEngine.Object.DestroyImmediate((GameObject)GameScenes.GetField(panel, "m_tickIco"));
        GameObject tick = Host.SynthesizePrefab("TickIco");
        tick.AddComponent<Image>();
        GameScenes.SetField(panel, "m_tickIco", tick);
        GameScenes.SetField(panel, "m_textColor", Color.white);
        GameScenes.SetField(panel, "m_icoColor", Color.white);

        const int stages = 3;
        var parents = new Transform[stages];
        var panels = new GameObject[stages];
        var icons = new StagePanelIcon[stages];
        var items = new GameObject[stages];
        for (int i = 0; i < stages; i++)
        {
            Transform slot = GameScenes.AddPart<RectTransform>(panel.transform, "Stage" + (i + 1));
            parents[i] = GameScenes.AddPart<VerticalLayoutGroup>(slot, "Rewards").transform;
            panels[i] = GameScenes.AddPart<RectTransform>(slot, "Dim").gameObject;
            items[i] = GameScenes.AddPart<RectTransform>(slot, "Item").gameObject;

            GameObject iconObject = Host.SynthesizePrefab("StagePanelIcon");
            iconObject.transform.SetParent(slot, false);
            icons[i] = iconObject.GetComponent<StagePanelIcon>();
            UnityEngine.Object.DestroyImmediate(((ImageLoader)GameScenes.GetField(icons[i], "m_loader")).gameObject);
            GameScenes.SetField(icons[i], "m_loader", ((Image)GameScenes.GetField(icons[i], "m_icon")).gameObject.AddComponent<ImageLoader>());
            GameScenes.SetField(icons[i], "m_pathes", new[] { "DialogLoadLevel/iconStage", "DialogLoadLevel/iconStageSheriff", "DialogLoadLevel/iconStageQuest" });
            GameScenes.SetField(icons[i], "m_sizes", new[] { new Rect(0f, 0f, 60f, 60f), new Rect(0f, 5f, 70f, 70f), new Rect(0f, 0f, 60f, 60f) });
        }
        GameScenes.SetField(panel, "m_parents", parents);
        GameScenes.SetField(panel, "m_Panels", panels);
        GameScenes.SetField(panel, "m_icons", icons);
        GameScenes.SetField(panel, "m_IconsGo", System.Array.ConvertAll(icons, icon => icon.gameObject));
        GameScenes.SetField(panel, "m_Items", items);
    }

    /// <summary>
    /// A stage's reward panel (Dialogs/DialogLoadLevel/TargetPanel): TargetPanelScript with its label and its
    /// item prefab (an icon and an amount, popping in with the dialog).
    /// </summary>
    private static void CompleteTargetPanel(GameObject prefab)
    {
        TargetPanelScript panel = prefab.AddComponent<TargetPanelScript>();
        Text label = GameScenes.AddPart<Text>(prefab.transform, "Label");
        label.gameObject.AddComponent<LayoutElement>();
        GameScenes.SetField(panel, "m_targetText", label);

        GameObject item = Host.SynthesizePrefab("TargetItem");
        item.AddComponent<LevelStartAnimationTarget>();
        GameScenes.AddPart<Image>(item.transform, "Icon").gameObject.AddComponent<ImageLoader>();
        GameScenes.AddPart<Text>(item.transform, "Amount");
        GameScenes.SetField(panel, "m_targetItemPrefab", item);
    }

    /// <summary>
    /// A hidden panel named name under the dialog, holding the dialog's controls named by fields (an icon gets
    /// its loader), which the dialog shows for a goal of the level.
    /// </summary>
    private static void AddGoalPanel(Component dialog, string name, params string[] fields)
    {
        Transform panel = GameScenes.AddPart<RectTransform>(dialog.transform, name);
        foreach (string field in fields)
        {
            Component control = (Component)GameScenes.GetField(dialog, field);
            if (control is Image)
            {
                control.gameObject.AddComponent<ImageLoader>();
            }
            control.transform.SetParent(panel, false);
        }
        panel.gameObject.SetActive(false);
    }

    /// <summary>
    /// The level's goals shown at its start: DialogLevelTarget with a hidden panel per goal (the score, the
    /// piece to build with its icon); a tap closes it early.
    /// </summary>
    private static void CompleteLevelTarget(GameObject prefab)
    {
        DialogLevelTarget target = AddDialog<DialogLevelTarget>(prefab);
        AddGoalPanel(target, "MissionScore", "m_textMissionScore");
        AddGoalPanel(target, "MissionBuild", "m_pieceMissionIco", "m_pieceMissionText");
        InspectorListener.Wire(GameScenes.AddPart<Button>(target.transform, "ButtonTap"), target, "HideDialog");
    }

    /// <summary>
    /// The splash of a won level: WellDone with its shine image and its timings; taps on it skip the win scene.
    /// </summary>
    private static void CompleteWellDone(GameObject prefab)
    {
        WellDone wellDone = AddDialog<WellDone>(prefab);
        ((GameObject)GameScenes.GetField(wellDone, "m_shineObject")).AddComponent<Image>();
        GameScenes.SetField(wellDone, "m_splashShineSpeed", 0.3f);
        GameScenes.SetField(wellDone, "m_delayStartText", 0.2f);
        GameScenes.SetField(wellDone, "m_delayStartSplash", 0.4f);
        GameScenes.SetField(wellDone, "m_delayBeforeStartClose", 2f);
        InspectorListener.Wire(GameScenes.AddPart<Button>(wellDone.transform, "ButtonTap"), wellDone, "OnClick");
    }

    /// <summary>
    /// The win scene (GameBoard/WinScene/WinScene): WinSceneDialog; a tap on it ends the scene.
    /// </summary>
    private static void CompleteWinScene(GameObject prefab)
    {
        WinSceneDialog winScene = AddDialog<WinSceneDialog>(prefab);
        InspectorListener.Wire(GameScenes.AddPart<Button>(winScene.transform, "ButtonTap"), winScene, "OnClick");
    }

    /// <summary>
    /// The dialog T (with the parts its fields name) under a prefab named otherwise; returns it.
    /// </summary>
    private static T AddDialog<T>(GameObject prefab) where T : DialogGeneric2
    {
        GameObject dialog = Host.SynthesizePrefab(typeof(T).Name);
        dialog.transform.SetParent(prefab.transform, false);
        return dialog.GetComponent<T>();
    }

    /// <summary>
    /// The toggles and their labels are named "Sound" and "Music", and the buttons after their action.
    /// </summary>
    private static void CompleteSetting(DialogSetting setting)
    {
        foreach (string name in new[] { "Sound", "Music" })
        {
            Toggle toggle = (Toggle)GameScenes.GetField(setting, "m_toggle" + name);
            toggle.name = name;
            InspectorListener.Wire(toggle, setting, "OnToggle");
            ((Text)GameScenes.GetField(setting, "m_labelBtn" + name)).name = name;
        }
        foreach (string name in s_settingButtons)
        {
            InspectorListener.Wire(GameScenes.AddPart<Button>(setting.transform, name), setting, "OnClick");
        }
    }

    private static void CompleteSync(DialogSync sync)
    {
        foreach (string name in new[] { "ButtonLocal", "ButtonReplace" })
        {
            InspectorListener.Wire(GameScenes.AddPart<Button>(sync.transform, name), sync, "OnClick");
        }
    }

    /// <summary>
    /// The full shop: a vertical scroll (with its scrollbar) whose content gets the rows, and the two
    /// toggles that scroll to the boosters and to the coins.
    /// </summary>
    private static void CompleteShop(GameObject prefab)
    {
        DialogShop shop = prefab.GetComponent<DialogShop>();
        ScrollRect scroll = GameScenes.AddPart<ScrollRect>(prefab.transform, "Scroll");
        scroll.content = GameScenes.AddPart<RectTransform>(scroll.transform, "Content");
        scroll.verticalScrollbar = GameScenes.AddPart<Scrollbar>(scroll.transform, "Scrollbar");
        InspectorListener.Wire((Toggle)GameScenes.GetField(shop, "m_togglesBooster"), shop, "OnChengeCheckBox");
        InspectorListener.Wire((Toggle)GameScenes.GetField(shop, "m_togglesCoin"), shop, "OnChengeCheckBox");
    }

    /// <summary>
    /// The full shop's rows and cells: a product row lays its cells out in a row and colours them from its
    /// palettes; a cell and the starter pack are bought with their button.
    /// </summary>
    private static void CompleteShopCells(AssetBundle res)
    {
        GameObject row = res.LoadAsset<GameObject>("DialogShopScrollItem");
        DialogShopScrollItem item = row.GetComponent<DialogShopScrollItem>();
        row.AddComponent<HorizontalLayoutGroup>();
        foreach (string palette in new[] { "m_colorsTitle", "m_colorsBack", "m_colorsFlag" })
        {
            GameScenes.SetField(item, palette, new[] { Color.white, Color.yellow, Color.green });
        }
        ((Transform)GameScenes.GetField(item, "m_flag")).gameObject.AddComponent<Image>();

        GameObject cellPrefab = res.LoadAsset<GameObject>("DialogShopScrollInapps");
        DialogShopScrollInapps cell = cellPrefab.GetComponent<DialogShopScrollInapps>();
        ((ImageLoader)GameScenes.GetField(cell, "m_icon")).gameObject.AddComponent<Image>();
        InspectorListener.Wire(GameScenes.AddPart<Button>(cellPrefab.transform, "Button"), cell, "OnClick");

        GameObject packPrefab = res.LoadAsset<GameObject>("DialogShopStarterPack");
        InspectorListener.Wire(GameScenes.AddPart<Button>(packPrefab.transform, "Button"), packPrefab.GetComponent<DialogShopStarterPack>(), "OnClick");
    }

    /// <summary>
    /// A shop of offers (coins, boosters, lives): DialogShop with count offer cells, numbered from 0.
    /// </summary>
    private static void CompletePacks(GameObject prefab, int count)
    {
        Transform shop = AddShop(prefab);
        for (int index = 0; index < count; index++)
        {
            GameObject cellObject = Host.SynthesizePrefab("DialogShopItem");
            cellObject.name = "Item" + index;
            cellObject.transform.SetParent(shop, false);
            cellObject.AddComponent<HorizontalLayoutGroup>();

            DialogShopItem cell = cellObject.GetComponent<DialogShopItem>();
            GameScenes.SetField(cell, "m_index", index);
            ((Image)GameScenes.GetField(cell, "m_icon")).gameObject.AddComponent<ImageLoader>();
            GameScenes.AddPart<Text>(cell.Button.transform, "Text");
            InspectorListener.Wire(cell.Button, cell, "OnClick");
        }
    }

    /// <summary>
    /// The shop offered when the moves or the free cells run out: DialogShop with the one offer.
    /// </summary>
    private static void CompleteOutOf(GameObject prefab)
    {
        GameObject offerObject = Host.SynthesizePrefab("DialogShopOutOfItem");
        offerObject.transform.SetParent(AddShop(prefab), false);
        InspectorListener.Wire(GameScenes.AddPart<Button>(offerObject.transform, "Button"), offerObject.GetComponent<DialogShopOutOfItem>(), "OnClick");
    }

    /// <summary>
    /// The layout's DialogShop (with the parts its fields name), under the prefab; returns it.
    /// </summary>
    private static Transform AddShop(GameObject prefab)
    {
        GameObject shop = Host.SynthesizePrefab("DialogShop");
        shop.transform.SetParent(prefab.transform, false);
        return shop.transform;
    }
}
