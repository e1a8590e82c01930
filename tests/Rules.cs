/*
 * Each test pins down one rule that the Jobs tests lean on. These are the exact ability
 * thresholds, the hit immunity window, the shot each Sin count fires, trading a crystal's charge
 * for score, kill-based spawns and the emergency wave timer. Cooldowns and wave settings are set
 * directly so that only the rule under test acts.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on, where a fault would hide.
public class Rules {
    [Fact]
    public void AbilitiesAreReadyExactlyWhenTheirBarsAreFull() {
        Play.Start();
        PlayerMovement player = Play.Movement;
        Play.Run("wait 1", "press Sin", "press Virtue", "wait 0.1");
        // The ability is pressed every frame while its bar is below 100, and the charge count must
        // not change until the press made just after the bar reaches 100.
        while (player.getVirtue() < 100) {
            Play.Run("press Virtue", "wait 0.0167");
            Assert.Equal(2, player.VirtueAmmo);
        }
        Play.Run("press Virtue", "wait 0.0167");
        Assert.Equal(1, player.VirtueAmmo);
        while (player.getSin() < 100) {
            Play.Run("press Sin", "wait 0.0167");
            // Difficulty stays at 1.05 until the bar fills, and the next press then multiplies it
            // by 1.05 again.
            Assert.Equal(1.05f, player.getDifficulty());
        }
        Play.Run("press Sin", "wait 0.0167");
        Assert.Equal(1.05f * 1.05f, player.getDifficulty());
    }

    [Fact]
    public void AHitLeavesThePlayerImmuneForOneSecond() {
        Play.Start();
        EnemyFollow enemy = Play.Enemy(0, 4);
        Play.Run("wait 0.05");
        enemy.SendMessage("Damage", 100f);
        Assert.Equal(90, Play.Movement.health);
        Play.Player.SendMessage("Damage", 10f);
        // Damage within the second after a hit is ignored; 1.1 seconds later it counts again.
        Assert.Equal(90, Play.Movement.health);
        Play.Run("wait 1.1");
        Play.Player.SendMessage("Damage", 10f);
        Assert.Equal(80, Play.Movement.health);
    }

    [Fact]
    public void SinLevelsPickTheShotAndTheHudCutsTheDifficulty() {
        Play.Start();
        Play.Controller.enemiesPerWave = 0;
        Dictionary<int, string> shots = new Dictionary<int, string> {
            [4] = "HolyFire", [5] = "TaintedFire", [8] = "TaintedFire", [9] = "CursedFire", [11] = "CursedFire", [12] = "UnholyFire"
        };
        // Sin is used twelve times with its cooldown cleared. At each listed count a Fire press,
        // with the shot cooldown cleared, must add one clone of that shot. The counts mark the
        // boundaries: 4 gives HolyFire, 5 to 8 TaintedFire, 9 to 11 CursedFire and 12 UnholyFire.
        for (int uses = 1; uses <= 12; uses++) {
            Play.Movement.SinCooldown = 0;
            Play.Run("press Sin", "wait 0.0167");
            if (shots.TryGetValue(uses, out string shot)) {
                int before = Play.Named(shot + "(Clone)").Length;
                Play.Movement.ShotCooldown = 0;
                Play.Run("press Fire", "wait 0.0167");
                Assert.Equal(before + 1, Play.Named(shot + "(Clone)").Length);
            }
        }
        // Twelve uses give 1.05^12 = 1.795856..., yet the HUD shows 1.7958, so the value is cut to
        // four decimals rather than rounded. The time scale keeps the full value.
        Assert.Contains("Sin: Sin: 1.7958\n", Play.Run("wait 0.0167"));
        Assert.Equal(Play.Movement.getDifficulty(), Time.timeScale);
    }

    [Fact]
    public void ACrystalAboveTwoChargesGivesScoreInstead() {
        Play.Start();
        Transform crystal = Object.Instantiate(Play.Controller.crystal, new Vector3(0, 1, 1), Quaternion.identity);
        Play.Run("wait 0.1");
        Assert.True(crystal == null);
        // A fresh player already holds three charges, so the crystal gives 150 points in place of
        // the 50 points and one charge it gives at two.
        Assert.Equal(150, Play.Movement.score);
        Assert.Equal(3, Play.Movement.VirtueAmmo);
    }

    [Fact]
    public void KillsBringACrystalEveryFiveAndASecondEnemyAtTwenty() {
        Play.Start();
        for (int i = 0; i < 20; i++) {
            Play.Player.SendMessage("IncKilledEnemies");
        }
        Play.Run("wait 0.1");
        Assert.Equal(20, Play.Controller.killedEnemies);
        GameObject[] crystals = Play.Named("Crystal(Clone)");
        // Twenty kills give four crystals, one for every five, each 5 to 25 units from the player
        // in the ground plane.
        Assert.Equal(4, crystals.Length);
        foreach (GameObject crystal in crystals) {
            Assert.InRange(Play.Flat(crystal.transform.position, Play.Player.transform.position), 5, 25);
        }
        Play.Run("wait 1.45");
        Vector3 first = Assert.Single(Play.Named("Enemy(Clone)")).transform.position;
        Vector3 second = Assert.Single(Play.Named("Enemy2(Clone)")).transform.position;
        // At twenty kills, the next enemy spawns along with an Enemy2 that is offset 2 units in
        // both x and z.
        Assert.Equal(2, second.x - first.x, 0);
        Assert.Equal(2, second.z - first.z, 0);
    }

    [Fact]
    public void NoKillForTheEmergencyTimeBringsTheNextWave() {
        Play.Start();
        Play.Controller.emergencyTime = 2;
        Play.Run("wait 4.5");
        // With emergencyTime 2, the first wave is complete at ten, and with no kills a further
        // wave adds to it within 5 more seconds.
        Assert.Equal(10, Play.Named("Enemy(Clone)").Length);
        Play.Run("wait 5");
        Assert.True(Play.Named("Enemy(Clone)").Length > 10);
    }
}
