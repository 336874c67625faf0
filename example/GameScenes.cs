using EasyPeasyFirstPersonController;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStub;

/// <summary>
/// The three build scenes, built in code from the project's own components as the editor's scene
/// files would hold them. Missing art and sounds are blank placeholders.
/// </summary>
public static class GameScenes
{
    public const int GroundLayer = 8;

    public static void Register()
    {
        Engine.AddScene("MenuScene", BuildMenu);
        Engine.AddScene("TutorialScene", BuildTutorial);
        Engine.AddScene("MainScene", BuildMain);
    }

    public static void BuildMenu()
    {
        var menu = new GameObject("Menu").AddComponent<MenuController>();
        var canvas = UICanvas("MenuCanvas");
        menu.mainPanel = Panel(canvas, "MainPanel");
        Button(menu.mainPanel, "Play", menu.PlayGame);
        Button(menu.mainPanel, "Tutorial", menu.OpenTutorial);
        Button(menu.mainPanel, "Options", menu.OpenOptions);
        Button(menu.mainPanel, "Quit", menu.QuitGame);
        menu.optionsPanel = Panel(canvas, "OptionsPanel");
        Button(menu.optionsPanel, "Back", menu.BackToMain);
        menu.optionsPanel.SetActive(false);

        var music = new GameObject("MenuMusic").AddComponent<MenuMusic>();
        music.menuMusic = Asset<AudioClip>("menu_music");
        music.gameMusic = Asset<AudioClip>("game_music");
    }

    public static void BuildTutorial()
    {
        Ground();
        Player();
        var text = new GameObject("TutorialText");
        text.transform.SetParent(UICanvas("TutorialCanvas").transform, false);
        new GameObject("TutorialManager").AddComponent<TutorialManager>().tutorialText = text.AddComponent<TextMeshProUGUI>();
        Box("AreaTrigger", new Vector3(0f, 0f, 8f), new Vector3(6f, 2f, 2f)).AddComponent<TutorialAreaTrigger>();
        var guard = Object.Instantiate(EnemyPrefab("Guard", false), new Vector3(0f, 0f, 16f), Quaternion.identity);
        guard.AddComponent<SacredTreeHintOnDeath>();
        Box("SacredTree", new Vector3(0f, 0f, 30f), new Vector3(3f, 4f, 3f)).AddComponent<ReturnToMenuOnTrigger>();
    }

    public static void BuildMain()
    {
        Ground();
        Player();
        new GameObject("Scoring").AddComponent<Scoring>();
        new GameObject("DeathScreen").AddComponent<DeathScreen>();
        var hud = new GameObject("HUD");
        hud.AddComponent<HitIndicator>();
        hud.AddComponent<HandUI>();
        hud.AddComponent<AttackCooldownUI>();
        var sfx = new GameObject("SFX").AddComponent<SFXManager>();
        sfx.footstepClips = new[] { Asset<AudioClip>("footstep_1"), Asset<AudioClip>("footstep_2") };
        sfx.attackClip = Asset<AudioClip>("attack");
        sfx.deathClip = Asset<AudioClip>("death");
        sfx.enemyAttackClip = Asset<AudioClip>("enemy_attack");

        var spawner = new GameObject("EnemySpawner").AddComponent<EnemySpawner>();
        spawner.transform.position = new Vector3(0f, 0f, 12f);
        spawner.enemyPrefab = EnemyPrefab("Ghoul", false);

        var advanced = new GameObject("EnemySpawnerAdvanced").AddComponent<EnemySpawnerAdvanced>();
        advanced.transform.position = new Vector3(0f, 0f, 25f);
        advanced.enemyTypeA = EnemyPrefab("Ghost", false);
        advanced.enemyTypeB = EnemyPrefab("Archer", true);
        advanced.area = advanced.gameObject.AddComponent<BoxCollider>();
        advanced.area.isTrigger = true;
        advanced.area.center = new Vector3(0f, 1f, 0f);
        advanced.area.size = new Vector3(20f, 2f, 10f);
        advanced.maxEnemies = 4;
    }

    public static GameObject Player()
    {
        var player = new GameObject("Player") { tag = "Player" };
        var box = player.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, 1f, 0f);
        box.size = new Vector3(0.8f, 2f, 0.8f);
        player.AddComponent<DamageableSimple>();
        player.AddComponent<FirstPersonController>();
        var eye = new GameObject("Camera") { tag = "MainCamera" };
        eye.transform.SetParent(player.transform, false);
        eye.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        eye.AddComponent<Camera>();
        return player;
    }

    /// <summary>An enemy prefab; a melee one has an animator controller with attack clips, a ranged one fires arrows.</summary>
    public static GameObject EnemyPrefab(string name, bool ranged)
    {
        var enemy = Engine.MakePrefab(name);
        var box = enemy.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, 1f, 0f);
        box.size = new Vector3(1f, 2f, 1f);
        enemy.AddComponent<DamageableSimple>();
        var ai = enemy.AddComponent<Enemy>();
        ai.isRanged = ranged;
        // Set on the prefab as in the inspector: the hit lands before the next attack starts.
        ai.meleeAttackDelay = 0.5f;
        var animator = enemy.AddComponent<Animator>();
        if (ranged)
        {
            var arrow = Engine.MakePrefab("Arrow");
            var shaft = arrow.AddComponent<BoxCollider>();
            shaft.size = new Vector3(0.1f, 0.1f, 0.6f);
            arrow.AddComponent<ArrowProjectile>();
            ai.arrowPrefab = arrow;
        }
        else
        {
            animator.runtimeAnimatorController = new RuntimeAnimatorController(
                Asset<AnimationClip>("Idle"), Asset<AnimationClip>("Attack"), Asset<AnimationClip>("Attack_Swipe"), Asset<AnimationClip>("Attack_Bite"));
        }
        return enemy;
    }

    public static void Ground()
    {
        var ground = Box("Ground", new Vector3(0f, -1f, 0f), new Vector3(200f, 1f, 200f));
        ground.layer = GroundLayer;
    }

    /// <summary>A box standing on its position: center half its height up.</summary>
    static GameObject Box(string name, Vector3 position, Vector3 size)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, size.y / 2f, 0f);
        box.size = size;
        return go;
    }

    static GameObject UICanvas(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        go.AddComponent<CanvasScaler>();
        go.AddComponent<GraphicRaycaster>();
        return go;
    }

    static GameObject Panel(GameObject canvas, string name)
    {
        var panel = new GameObject(name);
        panel.transform.SetParent(canvas.transform, false);
        panel.AddComponent<Image>();
        return panel;
    }

    static void Button(GameObject panel, string label, UnityAction onClick)
    {
        var go = new GameObject(label + "Button");
        go.transform.SetParent(panel.transform, false);
        go.AddComponent<Image>();
        go.AddComponent<Button>().onClick.AddListener(onClick);
        var text = new GameObject("Label");
        text.transform.SetParent(go.transform, false);
        text.AddComponent<Text>().text = label;
    }

    static T Asset<T>(string name) where T : Object, new() => new T { name = name };
}
