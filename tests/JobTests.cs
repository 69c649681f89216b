/*
 * Drives the game's own scene through scripted input and checks positions, camera, HUD text and
 * object counts. xUnit makes a new instance for each test, so the field builds a fresh scene, and
 * the constructor starts the host and finds the local player first. A script such as "25 W" reads,
 * by the walking test, as 25 steps of Step seconds with W held.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine's loop and the host are static, as in one game process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job of the game (shared/jobs.md) in the start's own scene, then the branches the jobs rest on.
public class JobTests
{
    readonly MyNetworkManager manager = Program.BuildScene();
    readonly WeaponController player;
    readonly HealthDisplay hud;

    public JobTests()
    {
        manager.StartHost();
        Program.Play("");
        // Single throws unless exactly one WeaponController is the host's own, so a failed or
        // doubled spawn stops every test here.
        player = Object.FindObjectsOfType<WeaponController>().Single(p => p.isLocalPlayer);
        hud = player.GetComponent<HealthDisplay>();
    }

    internal static int Count<T>() => Object.FindObjectsOfType<T>().Length;

    internal static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 0.01);
        Assert.Equal(expected.y, actual.y, 0.01);
        Assert.Equal(expected.z, actual.z, 0.01);
    }

    [Fact]
    public void HostSpawnsLocalPlayerWithCameraAndHud()
    {
        // The camera sits 0.6 above the player, and the HUD text reads current | max.
        Near(player.transform.position + new Vector3(0, 0.6f, 0), Camera.main.transform.position);
        Assert.False(Camera.main.orthographic);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal("10 | 10", hud.hpText.text);
        Assert.Equal("0 | 0", hud.ammoText.text);
    }

    [Fact]
    public void WalksForwardAndJumpsAndLands()
    {
        Program.Play("25 W");
        // At 6 units per second, z grows by 25 × 6 × Step, and y stays 1 on the ground.
        Near(new Vector3(0, 1, 25 * 6 * Program.Step), player.transform.position);
        Program.Play("Space");
        Program.Play("5");
        Assert.True(player.transform.position.y > 1.1f);
        Program.Play("50");
        Assert.Equal(1, player.transform.position.y, 0.01);
    }

    [Fact]
    public void MouseTurnsAndTiltsWithinNinetyAndStopHostGivesOverview()
    {
        Program.Play("MouseX=45");
        // MouseX 45 is expected to face the body along +x. MouseY −100 would overshoot, so the
        // tilt stops at straight down.
        Near(Vector3.right, player.transform.forward);
        Program.Play("MouseY=-100");
        Near(new Vector3(0, -1, 0), Camera.main.transform.forward);
        // Stopping the host switches to an orthographic overview 70 above the origin, looking
        // down, and frees the cursor.
        manager.StopHost();
        Assert.True(Camera.main.orthographic);
        Near(new Vector3(0, 70, 0), Camera.main.transform.position);
        Near(new Vector3(0, -1, 0), Camera.main.transform.forward);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void FInsidePickupArmsAndGDropsItAtThrowPoint()
    {
        // Twenty steps forward put the player inside the pistol's pickup (gunNbr 0, magazine 12),
        // and taking it leaves one of the two pickups.
        Program.Play("20 W");
        Program.Play("F");
        Assert.Equal("12 | 12", hud.ammoText.text);
        Assert.Equal(1, Count<GunPickup>());
        Program.Play("G");
        Assert.False(player.isArmed);
        Assert.Equal("0 | 0", hud.ammoText.text);
        Near(player.throwPoint.position, Object.FindObjectsOfType<GunPickup>().Single(p => p.gunNbr == 0).transform.position);
    }

    [Fact]
    public void FOutsidePickupAndGOrRUnarmedChangeNothing()
    {
        Program.Play("F");
        Program.Play("G");
        Program.Play("R");
        Assert.False(player.isArmed);
        Assert.Equal("0 | 0", hud.ammoText.text);
        Assert.Equal(2, Count<GunPickup>());
    }

    [Fact]
    public void LeavingPickupStopsF()
    {
        Program.Play("20 W");
        Program.Play("20 S");
        Program.Play("F");
        Assert.False(player.isArmed);
        Assert.Equal(2, Count<GunPickup>());
    }

    [Fact]
    public void CmdEquipWeaponRefusesPickupOfAnotherGun()
    {
        var pistol = Object.FindObjectsOfType<GunPickup>().Single(p => p.gunNbr == 0);
        // Calls the non-public command by reflection with gun number 1 but the pistol's pickup
        // (gunNbr 0). The mismatch must be refused and the pistol kept, which Assert.True checks
        // through Unity's object-to-bool conversion.
        typeof(WeaponController).GetMethod("CmdEquipWeapon", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(player, new object[] { 1, pistol.gameObject });
        Program.Play("");
        Assert.False(player.isArmed);
        Assert.True(pistol);
    }

    [Fact]
    public void HeldButtonFiresEveryBarrelAtGunRateUntilEmptyAndReloadWaits()
    {
        Program.Play("20 S");
        Program.Play("F");
        Assert.Equal("4 | 4", hud.ammoText.text);
        // The shotgun: three barrels, 0.45 s between shots, damage 2, magazine 4, reload 1 s.
        Program.Play("50 Mouse0");
        // Three shots of three barrels give nine bullets and leave 1 of 4 rounds, and the next
        // fifty steps fire the last round for 12 bullets.
        Assert.Equal("1 | 4", hud.ammoText.text);
        Assert.Equal(9, Count<Bullet>());
        Assert.All(Object.FindObjectsOfType<Bullet>(), b => Assert.Equal(2, b.damage));
        Program.Play("50 Mouse0");
        Assert.Equal("0 | 4", hud.ammoText.text);
        Assert.Equal(12, Count<Bullet>());
        Program.Play("R");
        Assert.Equal("4 | 4", hud.ammoText.text);
        // After reloading, 45 held steps give no shot and the next 10 give one, so firing waits
        // after the reload.
        Program.Play("45 Mouse0");
        Assert.Equal("4 | 4", hud.ammoText.text);
        Program.Play("10 Mouse0");
        Assert.Equal("3 | 4", hud.ammoText.text);
    }

    [Fact]
    public void BulletsDestroyTargetAndDeadPlayerRespawnsUnarmed()
    {
        var target = Object.FindObjectsOfType<ReceiveDamage>().Single(r => r.gameObject.name == "Target");
        Program.Play("20 W");
        Program.Play("F");
        Program.Play("100 Mouse0");
        // Compared with null through Unity's overloaded equality, which is true once the object is
        // destroyed.
        Assert.True(target == null);
        for (int i = 0; i < 3; i++)
        {
            // Three hits of 4 take 12 from 10 hp, and the step after each lets the damage take
            // effect.
            player.GetComponent<ReceiveDamage>().TakeDamage(4);
            Program.Play("");
        }
        Near(new Vector3(0, 1, 0), player.transform.position);
        Assert.Equal("10 | 10", hud.hpText.text);
        Assert.Equal(1, hud.healthBarImage.fillAmount);
        Assert.Equal("0 | 0", hud.ammoText.text);
        Assert.Equal(2, Count<GunPickup>());
    }

    [Fact]
    public void EnteringDangerZoneLowersHpAndBar()
    {
        Program.Play("35 D");
        // 35 steps right reach the danger zone, where 6 of 10 hp gives a bar fill of 0.6.
        Assert.Equal("6 | 10", hud.hpText.text);
        Assert.Equal(0.6, hud.healthBarImage.fillAmount, 0.001);
    }

    [Fact]
    public void SpawnerAddsEnemyEachIntervalNearItAndRemovesThemAfterTenSeconds()
    {
        var spawner = Object.FindObjectsOfType<SpawnEnemies>().Single().transform.position;
        // Instantiate names copies "Enemy(Clone)", so only spawned copies count here.
        Func<Vector3[]> spawned = () => Object.FindObjectsOfType<ReceiveDamage>().Where(r => r.gameObject.name == "Enemy(Clone)").Select(r => r.transform.position).ToArray();
        Program.Play("174");
        Assert.Equal(3, spawned().Length);
        Assert.All(spawned(), e => Assert.True(Math.Abs(e.x - spawner.x) <= 4 && Math.Abs(e.z - spawner.z) <= 4));
        Program.Play("450");
        Assert.Equal(10, spawned().Length);
    }
}
