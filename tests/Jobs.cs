/*
 * Each test loads the game, drives it with Game.Run lines such as click, press, hold and wait, and
 * checks the screen text those lines return. It also checks the live state of the player, the
 * controller, the camera and engine globals. The menu tests call Game.Load alone, while the rest
 * use Play.Start, which clicks Start, so they begin inside a running round. Positions reached by
 * moving are checked within ranges rather than exactly.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// One test a job of the game, started as a player starts it.
public class Jobs {
    [Fact]
    public void MainMenuPausesWithOnlyTheMenuShown() {
        Game.Load();
        // The camera position is taken before any time passes, so the last assert shows that a
        // second on the paused menu leaves it in place.
        Vector3 camera = GameObject.Find("Main Camera").transform.position;
        string screen = Game.Run("wait 1");
        Assert.Contains("Start: [Start]", screen);
        Assert.Contains("Quit: [Quit]", screen);
        Assert.DoesNotContain("Score", screen);
        Assert.DoesNotContain("Exit", screen);
        Assert.DoesNotContain("Paused", screen);
        Assert.Equal(0, Time.timeScale);
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal(camera, GameObject.Find("Main Camera").transform.position);
    }

    [Fact]
    public void StartShowsTheHudAndRunsTheClock() {
        Game.Load();
        string screen = Play.Run("click Start", "wait 0.5");
        Assert.DoesNotContain("[Start]", screen);
        // The Score element's own text begins with "Score: ", hence the doubled label. The clock
        // starts at 300, as the restart test shows, so half a second in it reads 299. The trailing
        // newline stops a longer number from also matching.
        Assert.Contains("Score: Score: 0", screen);
        Assert.Contains("Time: 299\n", screen);
        Assert.Equal(1, Time.timeScale);
        Assert.False(Cursor.visible);
    }

    [Fact]
    public void CreditsAndControlsShowAloneAndExitToTheMenu() {
        Game.Load();
        string credits = Play.Run("click Credits", "wait 0.1");
        Assert.Contains("Exit: [Exit]", credits);
        Assert.DoesNotContain("[Start]", credits);
        Assert.Contains("[Start]", Play.Run("click Exit", "wait 0.1"));
        string help = Play.Run("click Controls", "wait 0.1");
        Assert.Contains("Exit2: [Exit]", help);
        Assert.Contains("Pause: Escape", help);
        Assert.DoesNotContain("[Start]", help);
        string menu = Play.Run("click Exit2", "wait 0.1");
        Assert.Contains("[Start]", menu);
        // "Exit2" contains "Exit", so this one check shows that both sub-screen exit buttons are
        // gone.
        Assert.DoesNotContain("Exit", menu);
    }

    [Fact]
    public void QuitEndsTheProgram() {
        Game.Load();
        // Ended is read with no wait after the click, so quitting must take effect within that
        // single Run line.
        Game.Run("click Quit");
        Assert.True(Game.Ended);
    }

    [Fact]
    public void HudShowsThePlayersState() {
        Play.Start();
        string screen = Play.Run("wait 1.1", "press Virtue", "press Sin", "wait 0.5");
        // The clock has run 0.1 + 1.1 + 0.5 = 1.7 seconds, so 298.3 shows as 298, just as 299.5
        // showed as 299. One Sin use has raised the difficulty from 1 to 1.05.
        Assert.Contains("Score: Score: 0\nHealth: Health: 100\nSin: Sin: 1.05\nKilled: 0\nTime: 298\n", screen);
        // After one Virtue use, one of the three ammo slots shows a different image from the other
        // two.
        Assert.Contains("Ammo1: flame\nAmmo2: flameF\nAmmo3: flameF\n", screen);
        Assert.Contains("SinLoad: 5\nVirtueLoad: 26\n", screen);
    }

    [Fact]
    public void MenuPausesAndResumesAtTheCurrentDifficulty() {
        Play.Start();
        Play.Run("wait 1", "press Sin", "wait 0.1");
        string paused = Play.Run("press Menu", "wait 0.5");
        // The clock is read while paused and again a second later, to show that it stops.
        float time = Play.Controller.time;
        Assert.Contains("Paused", paused);
        Assert.Equal(0, Time.timeScale);
        Assert.False(Play.Movement.playerController());
        Assert.Equal("UI", Play.Player.GetComponent<PlayerInput>().currentActionMapName);
        Play.Run("wait 1");
        Assert.Equal(time, Play.Controller.time);
        Assert.DoesNotContain("Paused", Play.Run("press Menu", "wait 0.1"));
        // Resuming brings back the 1.05 time scale set by the one Sin use, not a plain 1.
        Assert.Equal(1.05f, Time.timeScale);
        Assert.True(Play.Movement.playerController());
    }

    [Fact]
    public void PlayerWalksTurnsAndJumpsOnlyFromTheGround() {
        Play.Start();
        Transform player = Play.Player.transform;
        Play.Run("hold Move 0 1", "wait 1", "hold Move 0 0", "wait 0.1");
        // One second of forward input ends near z 5, so the walk covers about 5 units a second.
        Assert.InRange(player.position.z, 4.8f, 5.2f);
        Play.Run("hold Look 1.5 0", "wait 0.5", "hold Look 0 0", "hold Move 0 1", "wait 1", "hold Move 0 0", "wait 0.1");
        // Half a second of Look 1.5 turns the player to 90 degrees, so the same forward input then
        // moves it along x.
        Assert.InRange(player.localEulerAngles.y, 89.9f, 90.1f);
        Assert.InRange(player.position.x, 4.8f, 5.2f);
        Play.Run("press Jump", "wait 0.2");
        float rising = Play.Player.GetComponent<Rigidbody>().velocity.y;
        // The second Jump comes 0.2 seconds into the air and must not add lift, so the upward
        // speed only falls.
        Play.Run("press Jump", "wait 0.02");
        Assert.True(Play.Player.GetComponent<Rigidbody>().velocity.y < rising);
        Assert.True(player.position.y > 2);
        Play.Run("wait 3");
        // Three seconds after the jump the player has settled back at height 1, to three decimals.
        Assert.Equal(1, player.position.y, 3);
    }

    [Fact]
    public void FireHomesOnAnEnemyThroughFriendlyFire() {
        Play.Start();
        Play.Controller.enemiesPerWave = 0;
        // With no waves, two presses in a row leave a single HolyFire that expires between 7.9 and
        // 8.1 seconds after firing when it has no target.
        Play.Run("wait 1", "press Fire", "press Fire", "wait 7.9");
        Assert.Single(Play.Named("HolyFire(Clone)"));
        Play.Run("wait 0.2");
        Assert.Empty(Play.Named("HolyFire(Clone)"));
        // A DashRadius copy is placed between the player and the enemy at (3, 9).
        Object.Instantiate(Play.Movement.DashRadius, new Vector3(0, 0, 2), Quaternion.identity);
        EnemyFollow enemy = Play.Enemy(3, 9);
        Play.Run("press Fire", "wait 1");
        // The shot still reaches the enemy and takes it from the full 300 health, seen in the Sin
        // test, down to 250. The shot is spent on the hit.
        Assert.Equal(250, enemy.health);
        Assert.Empty(Play.Named("HolyFire(Clone)"));
    }

    [Fact]
    public void SinBlastsNearEnemiesAndSpeedsTime() {
        Play.Start();
        Play.Run("wait 1");
        EnemyFollow near = Play.Enemy(10, 0), far = Play.Enemy(30, 0);
        Play.Run("wait 0.05", "press Sin", "wait 0.1");
        // The blast radius lies between 10 and 30 units: the near enemy is destroyed and the far
        // one keeps all 300 health. The kill is worth 5 points.
        Assert.True(near == null);
        Assert.Equal(300, far.health);
        Assert.Equal(5, Play.Movement.score);
        Assert.Equal(1, Play.Controller.killedEnemies);
        Assert.Equal(1.05f, Time.timeScale);
        Play.Run("press Sin", "wait 0.1");
        // A second press right away does not compound the difficulty, because the Sin bar is not
        // full again yet (see Rules).
        Assert.Equal(1.05f, Time.timeScale);
    }

    [Fact]
    public void VirtueDashesWithAFireTrailWhileImmune() {
        Play.Start();
        Play.Run("wait 1");
        EnemyFollow enemy = Play.Enemy(0, -1.5f);
        Play.Run("press Virtue", "wait 0.1", "press Virtue", "wait 1");
        // Two presses 0.1 seconds apart spend only one of the three charges.
        Assert.Equal(2, Play.Movement.VirtueAmmo);
        Assert.InRange(Play.Player.transform.position.z, 4.2f, 5f);
        Assert.Equal(20, Play.Named("FireTrail(Clone)").Length);
        // The enemy 1.5 units behind the start is destroyed while the player's health stays at
        // 100.
        Assert.True(enemy == null);
        Assert.Equal(100, Play.Movement.health);
        Play.Movement.VirtueAmmo = 0;
        Play.Run("wait 2");
        float z = Play.Player.transform.position.z;
        Play.Run("press Virtue", "wait 0.5");
        // With no charges left, a press leaves z unchanged to one decimal.
        Assert.Equal(z, Play.Player.transform.position.z, 1);
    }

    [Fact]
    public void CrystalGivesItsScoreAndACharge() {
        Play.Start();
        Play.Run("wait 1", "press Virtue", "wait 2.1");
        Vector3 ahead = Play.Player.transform.position + new Vector3(0, 14, 3);
        Transform crystal = Object.Instantiate(Play.Controller.crystal, ahead, Quaternion.identity);
        Play.Run("wait 2");
        // Dropped from 14 units above, the crystal comes to rest at height 0.5 within two seconds.
        Assert.Equal(0.5f, crystal.position.y, 2);
        Play.Run("hold Move 0 1", "wait 0.5");
        Assert.True(crystal == null);
        Assert.Equal(50, Play.Movement.score);
        // Walking into it gives 50 points and restores the charge that the Virtue press 2.1
        // seconds earlier spent.
        Assert.Equal(3, Play.Movement.VirtueAmmo);
    }

    [Fact]
    public void EnemyFollowsAttacksRagesAndDies() {
        Play.Start();
        EnemyFollow enemy = Play.Enemy(0, 20);
        Play.Run("wait 1");
        float z = enemy.transform.position.z;
        // From z 20 the enemy closes about 3 units in its first second.
        Assert.InRange(z, 16.8f, 17.2f);
        enemy.SendMessage("Damage", 100f);
        Play.Run("wait 2.4");
        // After 100 damage it stays where it is for the next 2.4 seconds, then covers about 4
        // units in half a second, faster than its first pace.
        Assert.Equal(z, enemy.transform.position.z);
        Play.Run("wait 0.5");
        Assert.InRange(z - enemy.transform.position.z, 3.5f, 4.5f);
        Play.Run("wait 1.5");
        // One hit takes 10 from the player's 100.
        Assert.Equal(90, Play.Movement.health);
        Animator animator = enemy.GetComponent<Animator>();
        Assert.True(animator.GetBool("Hit") || animator.GetBool("Hit2"));
        // 200 more makes 300 in all, the full health of an enemy, so it dies, scoring 5 points and
        // one kill.
        enemy.SendMessage("Damage", 200f);
        Play.Run("wait 0.1");
        Assert.True(enemy == null);
        Assert.Equal(5, Play.Movement.score);
        Assert.Equal(1, Play.Controller.killedEnemies);
    }

    [Fact]
    public void WavesComeAroundThePlayerAndAgainWhenAllAreDead() {
        Play.Start();
        Play.Run("wait 1.3");
        // No enemy exists 1.3 seconds after the start, but one does by 1.5 seconds.
        Assert.Empty(Play.Named("Enemy(Clone)"));
        Play.Run("wait 0.2");
        Transform first = Assert.Single(Play.Named("Enemy(Clone)")).transform;
        Assert.InRange(first.position.y, 14.5f, 15);
        // It spawns 14.5 to 15 units up and at least 24 units away in the ground plane.
        Assert.InRange(Play.Flat(first.position, Play.Player.transform.position), 24, 99);
        Play.Run("wait 2.5");
        GameObject[] wave = Play.Named("Enemy(Clone)");
        Assert.Equal(10, wave.Length);
        foreach (GameObject enemy in wave) {
            enemy.SendMessage("Damage", 300f);
        }
        Play.Run("wait 0.1");
        Assert.Equal(10, Play.Controller.killedEnemies);
        // Ten kills give two crystals, one for every five kills, as the Rules test also shows.
        Assert.Equal(2, Play.Named("Crystal(Clone)").Length);
        Play.Run("wait 5.5");
        Assert.NotEmpty(Play.Named("Enemy(Clone)"));
    }

    [Fact]
    public void LosingShowsTheTotalAndStopsPlay() {
        Play.Start();
        Play.Player.SendMessage("IncScore", 40f);
        // 100 damage takes all of a fresh player's health, and the total shows the 40 points given
        // through IncScore.
        Play.Player.SendMessage("Damage", 100f);
        string screen = Play.Run("wait 0.5");
        Assert.Contains("You Lose\nTotal: 40pts\nRestart: [Restart]", screen);
        Assert.DoesNotContain("Score:", screen);
        Assert.Equal(0, Time.timeScale);
        Assert.False(Play.Movement.playerController());
    }

    [Fact]
    public void WinningByTimeOrKeyShowsTheTotal() {
        Play.Start();
        // With 0.5 seconds left, the clock runs out inside the one-second wait.
        Play.Controller.time = 0.5f;
        string screen = Play.Run("wait 1");
        Assert.Contains("You Win\nTotalScore: 0pts\nRestart2: [Restart]", screen);
        Assert.Contains("You Win! (x", screen);
        Assert.Equal(0, Time.timeScale);
        // A reload gives a fresh round. Winning with the Win key shows the total but not the "You
        // Win!" text that a time-out shows.
        Play.Start();
        screen = Play.Run("press Win", "wait 0.1");
        Assert.Contains("TotalScore: 0pts", screen);
        Assert.DoesNotContain("You Win!", screen);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void RestartBringsAFreshGameOnTheMainMenu() {
        Play.Start();
        GameObject before = Play.Player;
        // Sin raises the difficulty to 1.05 before the win, so the checks after Restart can show
        // that it was reset.
        Play.Run("wait 1", "press Sin", "press Win", "wait 0.1");
        string screen = Play.Run("click Restart2", "wait 0.1");
        Assert.Contains("Start: [Start]", screen);
        Assert.DoesNotContain("Restart", screen);
        Assert.True(before == null);
        // The clock is back at 300, less the 0.1 second waited.
        Assert.InRange(Play.Controller.time, 299.9f, 300);
        Play.Run("click Start", "press Menu", "wait 0.1");
        Assert.Equal(0, Time.timeScale);
        // "Sin: 1" followed by a newline shows the difficulty back at 1, and so is the time scale
        // on resume.
        Assert.Contains("Sin: 1\n", Play.Run("press Menu", "wait 0.1"));
        Assert.Equal(1, Time.timeScale);
        Play.Player.SendMessage("Damage", 100f);
        // The Restart button on the lose screen also returns to the menu.
        Assert.Contains("Start: [Start]", Play.Run("wait 0.1", "click Restart", "wait 0.1"));
    }

    [Fact]
    public void CameraFollowsThePlayerUntilControlIsLost() {
        Play.Start();
        Transform camera = GameObject.Find("Main Camera").transform;
        Play.Run("hold Move 0 1", "wait 1");
        // While following, the camera sits at the player's position plus (0, 5, -10).
        Assert.Equal(Play.Player.transform.position + new Vector3(0, 5, -10), camera.position);
        Play.Player.SendMessage("CamDisable", true);
        Vector3 held = camera.position;
        Play.Run("wait 1");
        // CamDisable true freezes the camera, and false brings back the follow within 0.1 seconds.
        Assert.Equal(held, camera.position);
        Play.Player.SendMessage("CamDisable", false);
        Play.Run("wait 0.1");
        Assert.Equal(Play.Player.transform.position + new Vector3(0, 5, -10), camera.position);
    }
}
