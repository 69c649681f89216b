/*
 * Builds small scenes by hand for the sample player, MyNetworkPlayer and the pickup script, hosts
 * each with a MyNetworkManager, and checks firing and dropping through scripted input.
 * Engine.Reset clears the shared static engine before each build. Engine.Prefab registers objects
 * to copy, which the counts show are not found themselves. Commands of players the host does not
 * own are invoked by reflection to test the server path.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static JobTests;
using Object = UnityEngine.Object;
using SamplePlayer = FirstGearGames.Mirrors.SyncingProjectiles.Player;
using SampleProjectile = FirstGearGames.Mirrors.SyncingProjectiles.Projectile;

// Scenes of a few objects, built as the start builds its own, for the players that its scene does not use.
public class SampleTests
{
    static MyNetworkManager Host(GameObject playerPrefab)
    {
        var manager = new GameObject("NetworkManager").AddComponent<MyNetworkManager>();
        // The registered prefab is what the manager copies for the host's player.
        manager.playerPrefab = Engine.Prefab(playerPrefab);
        manager.StartHost();
        return manager;
    }

    // A player that the host does not own, as another client's player stands on the host.
    static GameObject SpawnNotOwned(GameObject playerPrefab)
    {
        var other = Object.Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
        // Spawned with no owning connection, so the copy is not the host's local player.
        NetworkServer.Spawn(other);
        return other;
    }

    static MyNetworkManager HostProjectileSample()
    {
        Engine.Reset();
        var projectile = new GameObject("Projectile").AddComponent<SampleProjectile>();
        Engine.Prefab(projectile.gameObject);
        var player = new GameObject("Player");
        // Sets the non-public field by name, and the sample fires copies of this projectile.
        Program.Set(player.AddComponent<SamplePlayer>(), "_projectilePrefab", projectile);
        return Host(player);
    }

    [Fact]
    public void ClickFiresOneProjectileThatRisesAndExpires()
    {
        HostProjectileSample();
        Program.Play("Mouse0");
        // Single also shows that the registered prefab is not counted.
        var shot = Object.FindObjectsOfType<SampleProjectile>().Single();
        Program.Play("50");
        Assert.Equal(7, shot.transform.position.y, 0.01);
        Program.Play("210");
        Assert.True(shot == null);
    }

    [Fact]
    public void ShotFromPlayerNotOwnedReachesServerAndOtherClients()
    {
        var manager = HostProjectileSample();
        var other = SpawnNotOwned(manager.playerPrefab);
        // Fires as of 0.1 s ago from a player the host does not own. The host is both server and
        // client, so two projectiles are expected.
        typeof(SamplePlayer).GetMethod("CmdFire", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(other.GetComponent<SamplePlayer>(), new object[] { Vector3.zero, NetworkTime.time - 0.1 });
        Assert.Equal(2, Count<SampleProjectile>());
    }

    [Fact]
    public void MyNetworkPlayerWalksOnWAndClickFiresOneBulletWhereItFacesAndCopiesDealNoDamage()
    {
        Engine.Reset();
        // The ground's top face is at y 0, where the controller's bottom rests: y 1 minus half of
        // height 2.
        Program.Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100)).layer = Program.GroundLayer;
        var bullet = new GameObject("Bullet");
        bullet.AddComponent<Rigidbody>();
        Engine.Prefab(bullet);
        var player = new GameObject("Player");
        player.transform.localPosition = new Vector3(0, 1, 0);
        var controller = player.AddComponent<CharacterController>();
        controller.size = new Vector3(1, 2, 1);
        var move = player.AddComponent<MyNetworkPlayer>();
        Program.Set(move, "controller", controller);
        Program.Set(move, "playerBody", Program.Child(player, "Head", new Vector3(0, 0.6f, 0)).transform);
        Program.Set(move, "bulletPrefab", bullet.AddComponent<Bullet>());
        // The ground check sits 1 below the origin, on the ground's top, and tests only the ground
        // layer.
        move.groundCheck = Program.Child(player, "GroundCheck", new Vector3(0, -1, 0)).transform;
        move.groundMask = 1 << Program.GroundLayer;
        Host(player);
        Program.Play("25 W");
        // 25 steps at 12 units per second, twice the job scene's walking speed.
        Near(new Vector3(0, 1, 25 * 12 * Program.Step), Object.FindObjectsOfType<MyNetworkPlayer>().Single().transform.position);
        Program.Play("MouseX=45");
        Program.Play("Mouse0");
        Near(Vector3.right, Object.FindObjectsOfType<Bullet>().Single().transform.forward);
        var other = SpawnNotOwned(player);
        typeof(MyNetworkPlayer).GetMethod("CmdFire", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(other.GetComponent<MyNetworkPlayer>(), new object[] { Vector3.zero, NetworkTime.time });
        // The click made one bullet and the command two more, and exactly one of the three is
        // marked isLocal.
        Assert.Equal(3, Count<Bullet>());
        Assert.Single(Object.FindObjectsOfType<Bullet>(), b => b.isLocal);
    }

    [Fact]
    public void PickupDropsOnGForTheLocalPlayerAlone()
    {
        Engine.Reset();
        var player = new GameObject("Player");
        var shoot = player.AddComponent<ShootBullets>();
        shoot.guns = new List<Gun> { Program.Child(player, "Pistol", Vector3.zero).AddComponent<Gun>() };
        shoot.isArmed = true;
        player.AddComponent<HealthDisplay>().ammoText = Program.Child(player, "AmmoText", Vector3.zero).AddComponent<Text>();
        var pickup = player.AddComponent<Pickup>();
        var gunPickup = new GameObject("PistolPickup");
        gunPickup.AddComponent<Rigidbody>();
        pickup.gunsToPickUp = new List<GunPickup> { gunPickup.AddComponent<GunPickup>() };
        Engine.Prefab(gunPickup);
        pickup.throwPoint = Program.Child(player, "ThrowPoint", new Vector3(0, 0, 1.5f)).transform;
        Host(player);
        // The not-owned copy also gets G, but only one pickup appears, so only the local player
        // drops its gun.
        SpawnNotOwned(player);
        Program.Play("G");
        Assert.Equal(1, Count<GunPickup>());
    }
}
