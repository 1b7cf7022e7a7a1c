using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using XInputDotNetPure;
using Object = UnityEngine.Object;

public class LevelTests
{
    [Fact]
    public void LeftStickMovesAndTurnsTheLegsRightStickTurnsTheTop()
    {
        Game.Load(Scenes.LevelName, pads: 4);
        Player p = Player.playerThree;
        Game.Pad(3).ThumbSticks.Left.X = 1;
        Game.Pad(3).ThumbSticks.Right.X = -1;
        Game.Run(0.5f);
        // Half a second of full right stick leaves player three at x = -2, to three decimal
        // places.
        Assert.Equal(-2, p.transform.position.x, 3);
        Assert.Equal(1, p.bottomHalf.transform.forward.x, 3);
        Assert.True(p.topHalf.transform.forward.x < -0.9f);
        Assert.Equal(1, p.topHalf.transform.GetChild(0).GetComponent<Animator>().GetFloat("speed"));
        Assert.Equal(1, p.bottomHalf.transform.GetChild(0).GetComponent<Animator>().GetFloat("speed"));
    }

    [Fact]
    public void TriggerSpraysDrainsAmmoDrawsTheJetAndPushesAPlayerHit()
    {
        Game.Load(Scenes.LevelName, pads: 4);
        Player p = Player.playerThree, target = Player.playerFour;
        Game.Pad(3).Triggers.Right = 1;
        Game.Run(1);
        // One second of full trigger leaves 85 ammo, and the slider shows the same value.
        Assert.Equal(85, p.currentAmmo, 0);
        Assert.Equal(p.currentAmmo, p.ammoSlider.value);
        Assert.True(p.ps.isPlaying && p.fireAudio.enabled);
        LineRenderer jet = Game.Get<LineRenderer>("WaterJet(Clone)");
        Assert.Equal(p.firingPoint.transform.position, jet.GetPosition(0));
        // The jet's far end stops between z = 3 and the target's z, so it ends at the player it
        // hits instead of running to full range.
        Assert.InRange(jet.GetPosition(1).z, 3, target.transform.position.z);
        Assert.True(target.rb.velocity.z > 0 && target.transform.position.z > 4);

        Game.Pad(3).Triggers.Right = 0;
        Game.Run(Game.Frame);
        // The jet object is destroyed within one frame of releasing the trigger.
        Assert.True(jet == null);
        Assert.False(p.ps.isPlaying || p.fireAudio.enabled);
    }

    [Fact]
    public void JetReachesRangeOnAMissAmmoRunsDryAwayFromWaterAndRefillsBesideIt()
    {
        Game.Load(Scenes.LevelName, pads: 4);
        Player dry = Player.playerFour, wet = Player.playerOne;
        Game.Pad(4).Triggers.Right = 1;
        Game.Pad(1).Triggers.Right = 1;
        Game.Run(0.5f);
        // Player four's jet is the one whose start point has a negative x.
        LineRenderer jet = Object.FindObjectsOfType<LineRenderer>().First(l => l.GetPosition(0).x < 0);
        // On a miss, the jet ends exactly range units ahead along +z.
        Assert.Equal(dry.transform.position + Vector3.forward * dry.range, jet.GetPosition(1));

        Game.Run(7);
        // After 7.5 s of spraying away from water, ammo sits at or just below zero and the spray
        // has stopped.
        Assert.InRange(dry.currentAmmo, -0.3f, 0);
        Assert.False(dry.ps.isPlaying);
        // Player one has sprayed for the same 7.5 s beside water and still reads 100.
        Assert.Equal(100, wet.currentAmmo);
        Game.Pad(1).Triggers.Right = 0;
        wet.currentAmmo = 10;
        Game.Run(1);
        // Beside water with the trigger released, ammo climbs from 10 to 70 in one second.
        Assert.Equal(70, wet.currentAmmo, 0);
    }

    [Fact]
    public void DashPushesAlongTheStickCostsThirtyAndWaitsItsCooldown()
    {
        Game.Load(Scenes.LevelName, pads: 4);
        Player p = Player.playerThree;
        Game.Run(1.5f);
        Game.Pad(3).ThumbSticks.Left.X = -1;
        Game.Pad(3).Buttons.B = ButtonState.Pressed;
        Game.Run(Game.Frame);
        // The dash costs 30 on the frame B is first held with the stick pointing left.
        Assert.Equal(70, p.currentAmmo);
        Assert.True(p.rb.velocity.x < -10);
        Assert.True(p.boostLine.activeSelf);
        Game.Run(1.1f);
        Assert.False(p.boostLine.activeSelf);
        Assert.Equal(70, p.currentAmmo);
        Game.Run(0.5f);
        // B stays held, so another dash comes once the cooldown allows: ammo is still 70 at 1.1 s,
        // then 40 within the next 0.5 s, then 10 after another 1.6 s.
        Assert.Equal(40, p.currentAmmo);
        Game.Run(1.6f);
        Assert.Equal(10, p.currentAmmo);
        Game.Run(1.6f);
        // With only 10 ammo left, no further dash happens.
        Assert.Equal(10, p.currentAmmo);
    }

    [Fact]
    public void FallingInWaterKillsAndTheLastOneStandingWinsThenTheLevelRestarts()
    {
        Game.Load(Scenes.LevelName, pads: 2, players: 2);
        // With two players, no third player object is created.
        Assert.Null(Game.Find("Player3"));
        Player loser = Player.playerTwo;
        Game.Pad(2).ThumbSticks.Left.X = 1;
        Game.Run(1);
        Assert.True(loser.dead);
        Assert.All(loser.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
        Assert.False(loser.ammoSlider.gameObject.activeSelf);
        Assert.NotNull(Game.Find("Splash(Clone)"));
        Assert.NotNull(Game.Find("WinSplash(Clone)"));
        // Once the loser falls into the water, the win splash appears because one player remains.
        // The loser's object still exists 3.5 s in, and is gone by 3.8 s when the level reloads.
        Game.Run(2.5f);
        Assert.True(loser);
        Game.Run(0.3f);
        Assert.True(loser == null);
        // Player.playerTwo now refers to the reloaded level's player, not the destroyed one.
        Assert.False(Player.playerTwo.dead);
    }

    [Fact]
    public void AFallWithOthersStandingShowsNoWinnerAndKeepsTheLevel()
    {
        Game.Load(Scenes.LevelName, pads: 3, players: 3);
        Player loser = Player.playerTwo;
        Game.Pad(2).ThumbSticks.Left.X = 1;
        Game.Run(4);
        Assert.True(loser && loser.dead);
        // With two players still standing, there is no win splash, and four seconds later the dead
        // player's object is still there.
        Assert.Null(Game.Find("WinSplash(Clone)"));
    }

    [Fact]
    public void EnemiesSpawnEveryTwoSecondsUpToTenChaseStopNearThePlayerAndLeaveInWater()
    {
        Game.Load(Scenes.LevelName, pads: 1, players: 1);
        Vector3 target = Player.playerOne.transform.position;
        Game.Run(2.1f);
        // The first enemy appears between 2.0 and 2.1 s.
        Assert.Single(Enemy.allEnemies);
        Game.Run(25);
        // By 27.1 s the spawns have reached the cap of ten, and 30.1 s shows the count stays
        // there.
        Assert.Equal(10, Enemy.allEnemies.Count);
        Game.Run(3);
        Assert.Equal(10, Enemy.allEnemies.Count);
        Enemy first = Enemy.allEnemies[0];
        Assert.InRange(Vector3.Distance(first.transform.position, target), 9.9f, 10);
        // A chasing enemy stops 9.9 to 10 units from the player and faces them: stepping 10 along
        // its forward lands within 0.2 of the player.
        Assert.True(Vector3.Distance(first.transform.position + first.transform.forward * 10, target) < 0.2f);

        // Moving the enemy to x = 20 puts it over water.
        first.transform.position = new Vector3(20, 0.5f, 0);
        Game.Run(Game.Frame);
        Assert.DoesNotContain(first, Enemy.allEnemies);
        Game.Run(1.9f);
        Assert.True(first);
        Game.Run(0.2f);
        // The enemy leaves the list within one frame, but its object lasts about two more seconds:
        // it is still there at 1.9 s and gone by 2.1 s.
        Assert.True(first == null);

        // A reloaded level spawns again from none.
        SceneManager.LoadScene(Scenes.LevelName);
        Game.Run(2.2f);
        Assert.Single(Enemy.allEnemies);
    }

    [Fact]
    public void TreesTurnAtRandomAndThoseOverWaterSinkAndGo()
    {
        Game.Load(Scenes.LevelName);
        TreeSlaveSript[] trees = Object.FindObjectsOfType<TreeSlaveSript>();
        // Trees are picked by spawn x: the one at 20 stands over water, the one at -10 on land.
        TreeSlaveSript wet = trees.First(t => t.transform.position.x == 20), dry = trees.First(t => t.transform.position.x == -10);
        Assert.True(trees.Select(t => t.transform.eulerAngles.y).Distinct().Count() > 1);
        Game.Run(0.9f);
        Assert.False(wet.destroyObject);
        // The wet tree is not yet marked at 0.9 s, and is marked by 1.1 s.
        Game.Run(0.2f);
        // Once marked, it has a Rigidbody and a solid collider, so it can fall.
        Assert.True(wet.destroyObject && wet.GetComponent<Rigidbody>() != null && !wet.GetComponent<Collider>().isTrigger);
        Assert.False(dry.destroyObject || dry.GetComponent<Rigidbody>() != null);
        Game.Run(5);
        Assert.True(wet == null);
        Assert.True(dry);
    }

    [Fact]
    public void BulletFliesAlongItsForwardAndIsGoneAfterThreeSeconds()
    {
        Game.Load(Scenes.LevelName);
        // A 90° yaw turns the bullet's forward from +z to +x.
        GameObject bullet = Object.Instantiate(Player.playerOne.bulletTemplate, Vector3.zero, Quaternion.Euler(0, 90, 0));
        Game.Run(Game.Frame);
        Assert.Equal(20, bullet.GetComponent<Rigidbody>().velocity.x, 3);
        Game.Run(2.9f);
        Assert.True(bullet);
        Game.Run(0.2f);
        // The bullet lives about three seconds: it is present at roughly 2.92 s and gone by 3.12
        // s.
        Assert.True(bullet == null);
    }

    [Fact]
    public void TargetIsActiveExactlyWhileTheRendererIsOnScreen()
    {
        Game.Load(Scenes.LevelName);
        DisableOnNotVisible d = Game.Get<DisableOnNotVisible>("Beacon");
        Game.Run(0.6f);
        Assert.True(d.isVisible && d.objectToCheck.activeSelf);
        // z = -40 is taken to be out of the camera's view.
        d.transform.position = new Vector3(0, 0.5f, -40);
        Game.Run(0.5f);
        Assert.False(d.isVisible || d.objectToCheck.activeSelf);
    }

    [Fact]
    public void AmmoSliderSitsOnScreenBehindItsPlayerAndHidesWithIt()
    {
        Game.Load(Scenes.LevelName, players: 2);
        Player p = Player.playerOne;
        p.transform.position = new Vector3(0, 0.5f, 0);
        Game.Run(Game.Frame);
        // The slider sits at the screen point of a spot 1.5 units behind the player on z.
        Assert.Equal(Camera.main.WorldToScreenPoint(new Vector3(0, 0.5f, -1.5f)), p.ammoSlider.transform.position);
        Assert.InRange(p.ammoSlider.transform.position.x, 0, Screen.width);
        // With two players, the third player's slider is not created.
        Assert.Null(Game.Find("AmmoSlider3"));
    }

    [Fact]
    public void StartPausesResumeUnpausesAndTheMenuButtonsLeave()
    {
        Game.Load(Scenes.LevelName, pads: 2, players: 2);
        PauseMenu pm = Game.Get<PauseMenu>("PauseManager");
        Game.Pad(2).Buttons.Start = ButtonState.Pressed;
        Game.Run(Game.Frame);
        Game.Pad(2).Buttons.Start = ButtonState.Released;
        // Pressing Start on pad two lights only the second of the four pad icons green.
        Assert.Equal(new[] { Color.grey, Color.green, Color.grey, Color.grey }, pm.xbParts.Select(i => i.color));
        Game.Run(0.5f);
        Assert.Equal((2f, 0f), (pm.pauseMenu.transform.localScale.x, Time.timeScale));
        Assert.Same(pm.resume.gameObject, EventSystem.current.currentSelectedGameObject);
        Vector3 at = Player.playerOne.transform.position;
        Game.Pad(1).ThumbSticks.Left.X = 1;
        Game.Run(0.5f);
        // The time scale is zero, so a held stick does not move player one.
        Assert.Equal(at, Player.playerOne.transform.position);

        Game.Get<Button>("Resume").onClick.Invoke();
        Game.Run(0.5f);
        Assert.Equal(1, Time.timeScale);
        Assert.False(pm.pauseMenu.activeSelf);
        Assert.NotEqual(at, Player.playerOne.transform.position);

        Game.Pad(1).Buttons.Start = ButtonState.Pressed;
        Game.Run(0.5f);
        Game.Get<Button>("QuitGame").onClick.Invoke();
        Assert.True(Application.quitRequested);
        Game.Get<Button>("MainMenu").onClick.Invoke();
        Game.Run(2 * Game.Frame);
        // Leaving for the main menu restores the time scale to 1.
        Assert.Equal((Scenes.MenuName, 1f), (SceneManager.GetActiveScene().name, Time.timeScale));
    }

    [Fact]
    public void KillAiClearsTheEnemiesAndPadYGibsEveryOtherPlayerOnce()
    {
        Game.Load(Scenes.LevelName, pads: 3, players: 3);
        Game.Run(5);
        Enemy[] enemies = Enemy.allEnemies.ToArray();
        // Enemies spawn at roughly 2 s and 4 s, so two exist at 5 s.
        Assert.Equal(2, enemies.Length);
        Game.Press(KeyCode.BackQuote);
        Game.Type("killai");
        Assert.Empty(Enemy.allEnemies);
        Assert.All(enemies, e => Assert.True(e == null));

        Game.Pad(3).Buttons.Y = ButtonState.Pressed;
        Game.Run(Game.Frame);
        Game.Pad(1).Buttons.Y = ButtonState.Pressed;
        Game.Run(Game.Frame);
        // Y on pad three gibs players one and two. Player one is then gone, so Y on pad one does
        // nothing, and only two gibs exist.
        Assert.Equal(new[] { "Player3" }, GameObject.FindGameObjectsWithTag("Player").Select(g => g.name));
        Assert.Equal(2, Object.FindObjectsOfType<GameObject>().Count(g => g.name == "Gib(Clone)"));
    }

    [Fact]
    public void RainbowModeCyclesTheMaterialsHueAndASecondCallOnlySaysSo()
    {
        Game.Load(Scenes.LevelName);
        IxreLor.Console.ConsoleManager c = Game.Console;
        Game.Press(KeyCode.BackQuote);
        string said = Game.Type("rainbowmode");
        // The reply reports how many materials were found, which matches c.iam.
        Assert.Contains("\nMaterials " + c.iam.Count + " Objects to Rainbow.", said);
        Assert.NotEmpty(c.iam);
        // Half a second at 0.5 a second brings the hue to a quarter turn: yellow-green.
        Game.Run(0.5f);
        Color col = c.iam[0].color;
        // The quarter-turn hue gives red 0.5, green 1, blue 0 and alpha 1, to two decimal places.
        Assert.Equal((0.5, 1.0, 0.0, 1.0), (Math.Round(col.r, 2), Math.Round(col.g, 2), Math.Round(col.b, 2), Math.Round(col.a, 2)));
        Assert.Contains("Rainbow Mode is already Active!", Game.Type("rainbowmode"));
        Assert.False(Application.quitRequested);
    }
}
