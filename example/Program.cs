// The start: it does the engine's part. It builds the scene in code, as the scene file would hold it, starts
// the host, plays one frame of held input for each line typed and prints what the player sees.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Each helper returns what it built, so BuildScene can nest the calls; the only static state is
/// the two constants.
/// </summary>
public static class Program
{
    /// <summary>
    /// Game seconds per frame: each played frame adds 0.02 to Time.time, so "50 W" holds W for one
    /// second of game time.
    /// </summary>
    public const float Step = 0.02f;
    /// <summary>
    /// The ground's layer; BuildScene turns it into the mask 1 &lt;&lt; 8 = 256, so the player's
    /// ground check counts only layer-8 objects.
    /// </summary>
    public const int GroundLayer = 8;

    public static void Main()
    {
        // Must come before StartHost, which spawns the networked objects already in the loop and
        // instantiates the player prefab built here.
        var manager = BuildScene();
        manager.StartHost();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Play(line);
            Console.WriteLine(Status());
        }
        manager.StopHost();
        Console.WriteLine($"camera {Camera.main.transform.position} orthographic {Camera.main.orthographic}");
    }

    // Words are held keys (W A S D Space F G R Mouse0) and MouseX=n, MouseY=n; a leading number repeats the frame.
    public static void Play(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        int frames = 1;
        // "50 W" plays 50 frames with W held; a count of 0 or less plays no frame, and a number
        // that is not the first word is reported as unknown.
        if (words.Count > 0 && int.TryParse(words[0], out var n))
        {
            frames = n;
            words.RemoveAt(0);
        }
        var keys = new List<KeyCode>();
        float mouseX = 0, mouseY = 0;
        foreach (var word in words)
        {
            var parts = word.Split('=');
            if (parts.Length == 2 && (parts[0] == "MouseX" || parts[0] == "MouseY") && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var delta))
            {
                (mouseX, mouseY) = parts[0] == "MouseX" ? (delta, mouseY) : (mouseX, delta);
            }
            else if (char.IsLetter(word[0]) && Enum.TryParse(word, out KeyCode key))
            {
                // Only words starting with a letter reach Enum.TryParse, which would also accept
                // numeric strings; the match is case-sensitive, so "w" is unknown.
                keys.Add(key);
            }
            else
            {
                // Unknown words go to standard error and are dropped, so standard output keeps one
                // status line per input line; the frame still plays.
                Console.Error.WriteLine($"unknown input: {word}");
            }
        }
        // SetFrame keeps the last frame's keys, so on "3 Space" GetKeyDown(Space) is true only in
        // the first frame, and in none if the previous line held Space too; mouse deltas apply in
        // every frame.
        for (int i = 0; i < frames; i++)
        {
            Input.SetFrame(keys, mouseX, mouseY);
            Engine.Frame(Step);
        }
    }

    public static string Status()
    {
        // First throws when no local player is in the loop, for example before StartHost; the
        // prefab itself is outside the loop and never matches.
        var player = Object.FindObjectsOfType<WeaponController>().First(p => p.isLocalPlayer);
        var hud = player.GetComponent<HealthDisplay>();
        var gun = player.isArmed ? player.guns[player.activeGunNbr].gameObject.name : "none";
        // Enemies are ReceiveDamage scripts on objects tagged Enemy, so the untagged player is
        // left out.
        return $"pos {player.transform.position} hp {hud.hpText.text} bar {hud.healthBarImage.fillAmount.ToString("F2", CultureInfo.InvariantCulture)} ammo {hud.ammoText.text} gun {gun}"
            + $" pickups {Object.FindObjectsOfType<GunPickup>().Length} enemies {Object.FindObjectsOfType<ReceiveDamage>().Count(r => r.tag == "Enemy")} bullets {Object.FindObjectsOfType<Bullet>().Length}";
    }

    // Sets a serialized field, private ones included, as the engine's scene loader does.
    public static void Set(object target, string field, object value) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    public static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        // Set after parenting, so it is relative to the parent: Head at (0, 0.6, 0) under a player
        // at (0, 1, 0) sits at world (0, 1.6, 0).
        go.transform.localPosition = localPosition;
        return go;
    }

    public static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger = false)
    {
        var go = Child(null, name, position);
        var box = go.AddComponent<Collider>();
        (box.size, box.isTrigger) = (size, trigger);
        return go;
    }

    // The scene, from the top: camera overview, ground, network manager with the player prefab, pickups,
    // a target straight ahead, the enemy spawner further ahead and a danger zone to the right.
    public static MyNetworkManager BuildScene()
    {
        // Every new GameObject adds itself to the engine's object list, so anything made before
        // this call would be dropped.
        Engine.Reset();
        // Turned 90 degrees about X, the camera's forward (0, 0, 1) becomes (0, -1, 0): it looks
        // straight down from 70 units up.
        var camera = Child(null, "Main Camera", new Vector3(0, 70, 0));
        camera.tag = "MainCamera";
        camera.transform.localEulerAngles = new Vector3(90, 0, 0);
        camera.AddComponent<Camera>().orthographic = true;
        // Centred at y = -0.5 with height 1, the ground's top face is at y = 0.
        Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100)).layer = GroundLayer;

        var bullet = Box("Bullet", Vector3.zero, new Vector3(0.2f, 0.2f, 0.2f), trigger: true);
        bullet.AddComponent<Rigidbody>();
        Set(bullet.AddComponent<Bullet>(), "enemyTag", "Enemy");
        Engine.Prefab(bullet);

        var player = new GameObject("Player");
        player.transform.localPosition = new Vector3(0, 1, 0);
        player.AddComponent<CharacterController>().size = new Vector3(1, 2, 1);
        var move = player.AddComponent<MovePlayer>();
        // One unit below a player standing at y = 1, the check point lies at y = 0, the ground's
        // top.
        move.groundCheck = Child(player, "GroundCheck", new Vector3(0, -1, 0)).transform;
        move.groundMask = 1 << GroundLayer;
        var look = player.AddComponent<PlayerCamera>();
        var head = Child(player, "Head", new Vector3(0, 0.6f, 0));
        Set(look, "playerBody", head.transform);
        Set(look, "camPos", Child(head, "CamPos", Vector3.zero).transform);
        var weapons = player.AddComponent<WeaponController>();
        // After the name come barrels, seconds between shots, damage, magazine size and reload
        // time: the shotgun has 3 muzzles and 4 rounds.
        weapons.guns = new List<Gun> { Gun(head, bullet, "Pistol", 1, 0.25f, 1, 12, 1), Gun(head, bullet, "Shotgun", 3, 0.45f, 2, 4, 1) };
        weapons.gunsToPickUp = weapons.guns.Select((g, i) => Pickup(g.gameObject.name, i)).ToList();
        weapons.throwPoint = Child(player, "ThrowPoint", new Vector3(0, 0, 1.5f)).transform;
        player.AddComponent<ReceiveDamage>();
        var hud = player.AddComponent<HealthDisplay>();
        hud.UIParent = Child(player, "HUD", Vector3.zero);
        hud.UIParent.SetActive(false);
        hud.healthBarImage = Child(hud.UIParent, "HealthBar", Vector3.zero).AddComponent<Image>();
        hud.hpText = Child(hud.UIParent, "HpText", Vector3.zero).AddComponent<Text>();
        hud.ammoText = Child(hud.UIParent, "AmmoText", Vector3.zero).AddComponent<Text>();
        var manager = new GameObject("NetworkManager").AddComponent<MyNetworkManager>();
        manager.playerPrefab = Engine.Prefab(player);

        Object.Instantiate(weapons.gunsToPickUp[0], new Vector3(0, 1, 3), Quaternion.identity);
        Object.Instantiate(weapons.gunsToPickUp[1], new Vector3(0, 1, -3), Quaternion.identity);
        Enemy(Box("Target", new Vector3(0, 1, 12), new Vector3(1, 2, 1)));
        Set(Child(null, "Spawner", new Vector3(0, 1, 30)).AddComponent<SpawnEnemies>(), "enemyPrefab", Engine.Prefab(Enemy(Box("Enemy", Vector3.zero, new Vector3(1, 2, 1)))));
        Box("Danger", new Vector3(5, 1, 0), new Vector3(2, 2, 2), trigger: true).AddComponent<Danger>().damage = 4;
        return manager;
    }

    static Gun Gun(GameObject head, GameObject bullet, string name, int barrels, float timeBetweenShots, float damage, int magSize, float reloadTime)
    {
        var go = Child(head, name, new Vector3(0.3f, -0.3f, 0.5f));
        go.SetActive(false);
        var gun = go.AddComponent<Gun>();
        (gun.bulletPrefab, gun.timeBetweenShots, gun.damage, gun.magSize, gun.reloadTime) = (bullet, timeBetweenShots, damage, magSize, reloadTime);
        gun.bulletSpawnPoints = Enumerable.Range(0, barrels).Select(i => Child(go, "Muzzle", new Vector3(0, 0, 0.3f))).ToList();
        for (int i = 0; i < barrels; i++)
        {
            // Fans the muzzles 5 degrees apart about Y around straight ahead: 3 barrels give -5, 0
            // and 5 degrees, one barrel gives 0.
            gun.bulletSpawnPoints[i].transform.localRotation = Quaternion.Euler(0, (i - (barrels - 1) / 2f) * 5, 0);
        }
        return gun;
    }

    static GunPickup Pickup(string gun, int gunNbr)
    {
        var go = Box(gun + "Pickup", Vector3.zero, new Vector3(1, 1, 1), trigger: true);
        go.AddComponent<Rigidbody>();
        var pickup = go.AddComponent<GunPickup>();
        pickup.gunNbr = gunNbr;
        Engine.Prefab(go);
        return pickup;
    }

    static GameObject Enemy(GameObject go)
    {
        go.tag = "Enemy";
        var health = go.AddComponent<ReceiveDamage>();
        Set(health, "maxHealth", 3);
        Set(health, "destroyOnDeath", true);
        return go;
    }
}
