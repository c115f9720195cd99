// The start: builds the "match" or "tutorial" scene in code, as Unity's scene and prefab files would
// hold it, then does the commands read from standard input and prints what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// Time passes only through PlayerLoop.Frame, which space and wait call. Pad and show run no frame,
/// so a pad action reaches the player at once, but nothing moves until a later space or wait.
/// </summary>
public static class Program
{
    //The actions of the control scheme "PlayerControls"
    private static readonly string[] actions = { "Movement", "Aim", "Jump", "Shoot", "ThrowBomb" };

    public static int Main(string[] args)
    {
        // && binds tighter than ||, so this rejects any argument count but one and any first word
        // but the two scene names, exiting with 2.
        if (args.Length != 1 || args[0] != "match" && args[0] != "tutorial")
        {
            Console.WriteLine("usage: dotnet run --project example -- match|tutorial");
            return 2;
        }
        Run(args[0], Console.In);
        return 0;
    }

    public static void Run(string scene, TextReader commands)
    {
        // This is assigned, not added to, so it replaces any earlier handler. It prints each name
        // that SceneManager.LoadScene passes on.
        SceneManager.sceneLoaded = name => Console.WriteLine("Loaded scene " + name);
        Load(scene);
        // Reads until the end of input. A blank line splits into no words and is skipped without
        // the error message.
        for (string line; (line = commands.ReadLine()) != null; )
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0 && !Command(words))
            {
                Console.WriteLine("Can't read '" + line + "': the commands are pad N ACTION [X [Y]], space, wait S and show");
            }
        }
    }

    private static bool Command(string[] words)
    {
        // Defaults for the pad command: pad 1 Movement with no numbers sends (1, 0), and pad 1
        // Shoot sends 1.
        float x = 1, y = 0;
        if (words.Length == 1 && words[0] == "show")
        {
            Show();
        }
        else if (words.Length == 1 && words[0] == "space")
        {
            // Set for exactly one frame, so GameManager.Update sees a single press, which restarts
            // a finished match, and no later frame sees it again.
            Keyboard.current.spaceKey.wasPressedThisFrame = true;
            PlayerLoop.Frame();
            Keyboard.current.spaceKey.wasPressedThisFrame = false;
        }
        else if (words.Length == 2 && words[0] == "wait" && Number(words[1], out x) && x >= 0)
        {
            // Runs round(S / 0.02) frames: wait 1 runs 50, while wait 0.01 gives 0.5, which
            // Math.Round takes to the even 0, so no frame runs.
            for (int frame = 0; frame < Math.Round(x / Time.fixedDeltaTime); frame++)
            {
                PlayerLoop.Frame();
            }
        }
        else if (words.Length >= 3 && words.Length <= 5 && words[0] == "pad" && int.TryParse(words[1], out int pad)
            && pad >= 1 && pad <= Gamepad.all.Count && actions.Contains(words[2])
            && (words.Length < 4 || Number(words[3], out x)) && (words.Length < 5 || Number(words[4], out y)))
        {
            // Movement and Aim get a Vector2 and every other action a float. The value is boxed
            // into InputValue, whose Get casts it, so a handler must read it as that same type.
            Gamepad.all[pad - 1].Perform(words[2], words[2] == "Movement" || words[2] == "Aim" ? new Vector2(x, y) : x);
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The invariant culture makes 0.5 parse the same in any locale, and NumberStyles.Float also
    /// accepts a sign and an exponent.
    /// </summary>
    private static bool Number(string word, out float number) => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number);

    //The time, the enabled texts, and each object with an enabled sprite: a player with its hearts and bombs
    private static void Show()
    {
        Console.WriteLine("time " + Time.time.ToString("F2", CultureInfo.InvariantCulture));
        // Blank texts are skipped and line breaks become spaces, so each text prints on one line.
        foreach (TextMeshProUGUI text in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().Where(t => t.enabled && t.text != ""))
        {
            Console.WriteLine("text: " + text.text.Replace('\n', ' '));
        }
        // Walls have no SpriteRenderer and are not listed. The rest print in PlayerLoop.scene
        // order, the reticle included.
        foreach (SpriteRenderer sprite in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(s => s.enabled))
        {
            PlayerMovement player = sprite.GetComponent<PlayerMovement>();
            string stats = player == null ? "" : " P" + player.getPlayerNum() + " hearts " + player.GetComponent<HasHealth>().GetHearts() + " bombs " + player.getBombCount();
            // At the start of a round this prints Player(Clone) (-7.50, -4.00) P1 hearts 3 bombs
            // 5: the clone's name, the two-decimal Vector2 text, and GameManager's starting hearts
            // and bombs.
            Console.WriteLine(sprite.gameObject.name + " " + (Vector2)sprite.transform.position + stats);
        }
    }

    //The scene, as its file would hold it: the arena, the scene's own objects, and its gamepads
    private static void Load(string scene)
    {
        // The floor and ceiling at y ±5 and the side walls at x ±9.5, each 1 thick, leave an
        // inside of x from -9 to 9 and y from -4.5 to 4.5.
        List<GameObject> objects = new List<GameObject> { Wall(0, -5, 20, 1), Wall(0, 5, 20, 1), Wall(-9.5f, 0, 1, 11), Wall(9.5f, 0, 1, 11) };
        // Built but not passed to PlayerLoop.Load, so it stays out of the scene as a prefab that
        // the managers' Instantiate clones.
        GameObject player = Player();
        Gamepad.all.Clear();
        if (scene == "match")
        {
            GameObject manager = new GameObject("GameManager");
            manager.AddComponent<GameManager>().playerPrefab = player;
            //UIManager's texts, in its order: P1 rounds, P1 health, P2 rounds, P2 health, ending, P1 bombs, P2 bombs
            GameObject hud = new GameObject("HUD");
            for (int i = 0; i < 7; i++)
            {
                Text("Text").transform.parent = hud.transform;
            }
            hud.AddComponent<UIManager>();
            // Each pickup is 0.5 tall at y -4.25, so its bottom rests at -4.5, the top of the
            // floor.
            objects.AddRange(new[] { manager, hud, Pickup(ItemType.Bombs, -4.5f), Pickup(ItemType.Ricochet, -1.5f), Pickup(ItemType.DeathMachine, 1.5f) });
            // GameManager.Start pairs players 1 and 2 with Gamepad.all[0] and [1], so a match
            // needs both.
            Gamepad.all.AddRange(new[] { new Gamepad(), new Gamepad() });
        }
        else
        {
            TutorialManager tutorial = new GameObject("TutorialManager").AddComponent<TutorialManager>();
            tutorial.playerPrefab = player;
            tutorial.tutorialObject = Text("TutorialText");
            objects.AddRange(new[] { tutorial.gameObject, tutorial.tutorialObject });
            Gamepad.all.Add(new Gamepad());
        }
        // Load runs Awake and then Start on every object, so GameManager subscribes and spawns the
        // players before the first command is read.
        PlayerLoop.Load(objects.ToArray());
    }

    //The player prefab, with its shot, bomb and explosion prefabs and its reticle
    private static GameObject Player()
    {
        // The explosion, shot and bomb also stay out of the scene. Instantiate redirects
        // references only to parts of the hierarchy it clones, so the player clone's prefab fields
        // still point at these originals.
        Explosion explosion = Sprite("Explosion", 0, 0).AddComponent<Explosion>();
        GameObject projectile = Sprite("Projectile", 0, 0);
        projectile.AddComponent<Rigidbody2D>().gravityScale = 0;
        Box(projectile, .2f, .2f, true);
        Box(projectile, .1f, .1f, false);
        ProjectileBehavior shot = projectile.AddComponent<ProjectileBehavior>();
        shot.projectileExplosion = explosion;
        BombBehavior bomb = Sprite("Bomb", 0, 0).AddComponent<BombBehavior>();
        bomb.bombExplosion = explosion;

        GameObject player = Sprite("Player", 0, 0, "Player");
        player.tag = "Player";
        Rigidbody2D rb2d = player.AddComponent<Rigidbody2D>();
        Box(player, .6f, .6f, false);
        player.AddComponent<PlayerInput>();
        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        //A private serialized field, set as Unity's serializer would
        typeof(PlayerMovement).GetField("rb2d", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(movement, rb2d);
        movement.BulletPrefab = shot;
        movement.BombPrefab = bomb;
        player.AddComponent<HasHealth>();
        // Made a child so that Instantiate clones it with the player and it follows the player's
        // position.
        Sprite("Reticle", 0, 0).AddComponent<Reticle>().transform.parent = player.transform;
        return player;
    }

    private static GameObject Pickup(ItemType type, float x)
    {
        // A trigger, so a passing player fires ItemPickup's OnTriggerEnter2D. Its name is the enum
        // name, such as Bombs, which show prints.
        GameObject pickup = Box(Sprite(type.ToString(), x, -4.25f), .5f, .5f, true);
        pickup.AddComponent<ItemPickup>().type = type;
        return pickup;
    }

    private static GameObject Wall(float x, float y, float width, float height) => Box(Place("Wall", x, y, "StageWalls"), width, height, false);

    private static GameObject Text(string name) => new GameObject(name).AddComponent<TextMeshProUGUI>().gameObject;

    //Visible: with a blank sprite
    private static GameObject Sprite(string name, float x, float y, string layer = "Default")
    {
        GameObject sprite = Place(name, x, y, layer);
        sprite.AddComponent<SpriteRenderer>();
        return sprite;
    }

    private static GameObject Place(string name, float x, float y, string layer)
    {
        GameObject placed = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        placed.transform.position = new Vector3(x, y, 0);
        return placed;
    }

    private static GameObject Box(GameObject owner, float width, float height, bool isTrigger)
    {
        BoxCollider2D box = owner.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = isTrigger;
        return owner;
    }
}
