/*
 * Builds each scene's objects in code, with sprites, clips and images that carry only names, and
 * binds each builder to a scene name for Player, which calls Register before loading its first
 * scene. Every builder starts with Reset, because Buttons and Shown are static and feed Player:
 * Press looks up handlers in Buttons, and Show lists the objects in Shown. The Battle builder
 * wires BattleCtrl and the menu controllers to the objects it makes. It does so through small
 * helpers that put each object under a parent, hide dialogs and record each button with its
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds in code what Unity would load from the scenes and prefabs, with blank art, and registers
/// each scene under its name.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// BattleCtrl's BoardMoveUpMaxY: where the board starts.
    /// </summary>
    public const float BoardStartY = 1.35f;

    /// <summary>
    /// The camera in BuildBattle and Player.Shoot both read this value, so the orthographic size
    /// and Shoot's pixel scale stay in step: 1280 / (2 * 12.8) = 50 pixels a unit.
    /// </summary>
    public const float CameraSize = 12.8f;

    /// <summary>
    /// The buttons of the current scene with the handler that each calls.
    /// </summary>
    public static readonly List<KeyValuePair<GameObject, Action>> Buttons = new List<KeyValuePair<GameObject, Action>>();

    /// <summary>
    /// The dialogs and the sound images, listed when on show.
    /// </summary>
    public static readonly List<GameObject> Shown = new List<GameObject>();

    /// <summary>
    /// The names are the ones given to SceneManager.LoadScene; Player loads Boot unless it is given
    /// another name.
    /// </summary>
    public static void Register()
    {
        UnityEngine.Engine.RegisterScene("Boot", BuildBoot);
        UnityEngine.Engine.RegisterScene("Home", BuildHome);
        UnityEngine.Engine.RegisterScene("Battle", BuildBattle);
    }

    private static void BuildBoot()
    {
        // Boot makes no buttons or dialogs, so after Reset both lists stay empty and Show lists
        // none.
        Reset();
        new GameObject("GameCtrl").AddComponent<GameCtrl>();
        new GameObject("BootCtrl").AddComponent<BootCtrl>();
    }

    private static void BuildHome()
    {
        Reset();
        var home = new GameObject("HomeCtrl").AddComponent<HomeCtrl>();
        // A null parent leaves the button at the root; "press play" calls HomeCtrl.OnClickPlay
        // directly, with no input event.
        Button("play", null, home.OnClickPlay);
    }

    private static void BuildBattle()
    {
        Reset();
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.orthographicSize = CameraSize;
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("EventCtrl").AddComponent<EventCtrl>();
        new GameObject("Purchaser").AddComponent<Purchaser>();
        new GameObject("AdCtrl").AddComponent<AdCtrl>();
        var audioObj = new GameObject("AudioCtrl");
        audioObj.AddComponent<AudioSource>();
        var audio = audioObj.AddComponent<AudioCtrl>();
        // The clips carry only a name; AudioCtrl plays them through the AudioSource added just
        // before it.
        audio.shoot = new AudioClip { name = "shoot" };
        audio.merge = new AudioClip { name = "merge" };

        // Player.Digits prints these names joined, so a block whose active digit children show the
        // sprites 1, 2 and 8 reads 128; the sprite at index i has the i-th name, so index 10 is
        // "+".
        var digitSprites = Source("0 1 2 3 4 5 6 7 8 9 +".Split(' '));
        // Range(1, 11) gives i = 1 to 11, and 1 << i gives 2 to 2048, so the backgrounds run from
        // "tile 2" to "tile 2048".
        var tileSprites = Source(Enumerable.Range(1, 11).Select(i => "tile " + (1 << i)).ToArray());
        var pool = new GameObject("PoolCtrl").AddComponent<PoolCtrl>();
        // Each prefab's PoolEntityCtrl type matches the field it is stored in;
        // PoolCtrl.ReleaseObject reads that type to put a copy back on the right stack.
        pool.blockPrefab = Prefab("Block", EntityType.Block);
        pool.blockPrefab.AddComponent<SpriteRenderer>();
        pool.blockPrefab.AddComponent<NumberCtrl>().source = digitSprites;
        pool.blockPrefab.AddComponent<BlockCtrl>().bgSource = tileSprites;
        pool.digitPrefab = Prefab("Digit", EntityType.Digit);
        pool.digitPrefab.AddComponent<SpriteRenderer>();
        // Points get a NumberCtrl but no BlockCtrl, and Player.Show tells points from blocks by
        // exactly this.
        pool.pointPrefab = Prefab("Point", EntityType.Point);
        pool.pointPrefab.AddComponent<NumberCtrl>().source = digitSprites;
        pool.blockPlaceholderPrefab = Prefab("BlockPlaceholder", EntityType.BlockPlaceholder);
        pool.blockPlaceholderPrefab.AddComponent<SpriteRenderer>();

        var battle = new GameObject("BattleCtrl").AddComponent<BattleCtrl>();
        // Player.Board reads block positions local to this transform, so the start height set next
        // does not change the row numbers.
        battle.boardTrans = new GameObject("Board").transform;
        battle.boardTrans.position = new Vector3(0, BoardStartY, 0);
        var canvas = new GameObject("Canvas").transform;
        battle.scoreTxt = Label("score", canvas);
        battle.recordTxt = Label("record", canvas);
        // Only this label has text from the start; Show skips empty texts, so score and record
        // show only once something sets them.
        battle.waittingStartTxt = Label("start", canvas, "Tap to start");
        Button("pause", canvas, battle.OnClickPause);

        var pause = Dialog("pause dialog", canvas).AddComponent<MenuPauseCtrl>();
        // Icons go into Shown, and Show lists them only while they are active and their Image is
        // enabled.
        pause.soundOnImg = Icon("sound on", pause.transform);
        pause.soundOffImg = Icon("sound off", pause.transform);
        Button("resume", pause.transform, battle.OnClickResume);
        Button("restart", pause.transform, battle.OnClickRestart);
        Button("sound", pause.transform, pause.OnTouchBtnSound);
        battle.pauseDialog = pause.gameObject;

        var gameOver = Dialog("game over dialog", canvas).AddComponent<MenuGameOverCtrl>();
        gameOver.cover = Child("cover", gameOver.transform).AddComponent<Image>();
        gameOver.container = Child("container", gameOver.transform);
        gameOver.scoreTxt = Label("game over score", gameOver.container.transform);
        gameOver.recordTxt = Label("game over record", gameOver.container.transform);
        gameOver.soundOnImg = Icon("sound on", gameOver.container.transform);
        gameOver.soundOffImg = Icon("sound off", gameOver.container.transform);
        // The pause dialog also has "restart" and "sound"; these are registered later, so Press
        // picks them when both dialogs are on show, and Show lists each name once.
        Button("restart", gameOver.container.transform, battle.OnClickRestart);
        Button("sound", gameOver.container.transform, gameOver.OnTouchBtnSound);
        Button("rate", gameOver.container.transform, gameOver.OnTouchBtnRate);
        // Parented to the game over dialog, so its buttons are not active in the hierarchy while
        // that dialog is hidden; its "rate" is registered after the container's, so Press picks it
        // while both are on show.
        var rate = Dialog("rate dialog", gameOver.transform).AddComponent<MenuRateCtrl>();
        Label("rate text", rate.transform, "Enjoying the game? Rate it!");
        Button("rate", rate.transform, rate.OnClickRate);
        Button("later", rate.transform, rate.OnClickLater);
        rate.neverRateBtn = Button("never", rate.transform, rate.OnClickNever);
        gameOver.rateDialog = rate;
        battle.gameOverDialog = gameOver;

        var revive = Dialog("continue dialog", canvas).AddComponent<MenuContinueCtrl>();
        revive.bg = Child("bg", revive.transform);
        revive.bg.AddComponent<Image>();
        Label("continue text", revive.bg.transform, "Continue?");
        // The fill sits inside a "timer" child; neither is in Shown.
        revive.filledTimerImage = Child("timer fill", Child("timer", revive.transform).transform).AddComponent<Image>();
        revive.withAdsBtn = Button("watch", revive.transform, revive.OnTouchBtn_WatchAds);
        revive.freeAdsBtn = Button("free", revive.transform, revive.OnTouchBtn_YesContinue);
        revive.closeBtn = Button("close", revive.transform, revive.OnTouchBtn_Close);
        // The waiting and no-ads panels are plain children, not dialogs: they start active and are
        // not in Shown.
        revive.waitingPanel = Child("waiting", revive.transform);
        Label("waiting text", revive.waitingPanel.transform, "Loading the video...");
        revive.noAdsToShow = Child("no ads", revive.transform);
        Label("no ads text", revive.noAdsToShow.transform, "No video to show now");
        battle.continueDialog = revive.gameObject;

        var congrats = Dialog("congrats dialog", canvas);
        congrats.AddComponent<CanvasGroup>();
        var congratsCtrl = congrats.AddComponent<MenuCongratsCtrl>();
        congratsCtrl.congratsTxt = Label("congrats text", congrats.transform);
        congratsCtrl.speedUpTxt = Label("speed up text", congrats.transform, "Speed up!");
        congratsCtrl.popup = Child("popup", congrats.transform);
        congratsCtrl.loading = Child("loading", congrats.transform);
        // The ok button sits under popup, so Press finds it only while both popup and the dialog
        // are active.
        Button("ok", congratsCtrl.popup.transform, congratsCtrl.OnClickOK);
        battle.congratsDialog = congratsCtrl;
    }

    private static void Reset()
    {
        // The lists survive scene loads; without clearing, Press could call the handler of an
        // object from a scene no longer loaded.
        Buttons.Clear();
        Shown.Clear();
    }

    private static NumberSpriteSource Source(string[] spriteNames)
    {
        var source = ScriptableObject.CreateInstance<NumberSpriteSource>();
        // One Sprite for each name, in the order given.
        source.sprites = spriteNames.Select(n => new Sprite { name = n }).ToArray();
        return source;
    }

    /// <summary>
    /// Inactive, as a prefab is not in the scene: PoolCtrl activates its copies.
    /// </summary>
    private static GameObject Prefab(string name, EntityType type)
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        prefab.AddComponent<PoolEntityCtrl>().type = type;
        return prefab;
    }

    private static GameObject Child(string name, Transform parent)
    {
        var obj = new GameObject(name);
        // With worldPositionStays false, the child keeps its local position and sits at its
        // parent's origin.
        obj.transform.SetParent(parent, false);
        return obj;
    }

    private static GameObject Dialog(string name, Transform parent)
    {
        var dialog = Child(name, parent);
        // Hidden from the start, so the dialog is on show only once a controller activates it.
        dialog.SetActive(false);
        Shown.Add(dialog);
        return dialog;
    }

    private static Text Label(string name, Transform parent, string text = "")
    {
        var label = Child(name, parent).AddComponent<Text>();
        // The default empty text keeps a label out of Show until something sets it.
        label.text = text;
        return label;
    }

    private static Image Icon(string name, Transform parent)
    {
        var icon = Child(name, parent).AddComponent<Image>();
        Shown.Add(icon.gameObject);
        return icon;
    }

    private static GameObject Button(string name, Transform parent, Action onClick)
    {
        var button = Child(name, parent);
        button.AddComponent<Image>();
        // Press takes the last active entry with the name, so the order of Button calls decides
        // between buttons that share a name.
        Buttons.Add(new KeyValuePair<GameObject, Action>(button, onClick));
        return button;
    }
}
