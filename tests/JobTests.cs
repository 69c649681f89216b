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
        Near(player.transform.position + new Vector3(0, 0.6f, 0), Camera.main.transform.position);
        Assert.False(Camera.main.orthographic);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal("10 | 10", hud.hpText.text);
        Assert.Equal("0 | 0", hud.ammoText.text);
    }

    [Fact]
    public void HeldButtonFiresEveryBarrelAtGunRateUntilEmptyAndReloadWaits()
    {
        Program.Play("20 S");
        Program.Play("F");
        Assert.Equal("4 | 4", hud.ammoText.text);
        // The shotgun: three barrels, 0.45 s between shots, damage 2, magazine 4, reload 1 s.
        Program.Play("50 Mouse0");
        Assert.Equal("1 | 4", hud.ammoText.text);
        Assert.Equal(9, Count<Bullet>());
        Assert.All(Object.FindObjectsOfType<Bullet>(), b => Assert.Equal(2, b.damage));
        Program.Play("50 Mouse0");
        Assert.Equal("0 | 4", hud.ammoText.text);
        Assert.Equal(12, Count<Bullet>());
        Program.Play("R");
        Assert.Equal("4 | 4", hud.ammoText.text);
        Program.Play("45 Mouse0");
        Assert.Equal("4 | 4", hud.ammoText.text);
        Program.Play("10 Mouse0");
        Assert.Equal("3 | 4", hud.ammoText.text);
    }

    [Fact]
    public void EnteringDangerZoneLowersHpAndBar()
    {
        Program.Play("35 D");
        Assert.Equal("6 | 10", hud.hpText.text);
        Assert.Equal(0.6, hud.healthBarImage.fillAmount, 0.001);
    }
}
