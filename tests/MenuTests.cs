/*
 * Drives the main menu scene through its buttons, camera viewpoints, options, pad tester, image
 * effect and console. Each fact starts from its own Game.Load, acts through button clicks, key
 * presses, pad states or typed commands, advances time with Game.Run and then asserts on camera,
 * panel, settings, scene or quit state. Some steps touch process-wide state such as PlayerPrefs,
 * SystemInfo.supportsImageEffects, Input.joystickNames or files beside Application.dataPath.
 * Within a fact the order matters, because later asserts read state left by earlier steps.
 */
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;
using XInputDotNetPure;

public class MenuTests
{
    /// <summary>
    /// The menu switch happens in two stages. One second after the click, both the new and the old
    /// panel are active and selection has moved. After 1.1 s more, the old panel is hidden and the
    /// camera is within 0.5 of positions[2].
    /// </summary>
    [Fact]
    public void MenuButtonsGlideTheCameraSwapPanelsAndViewpointFourQuits()
    {
        Game.Load(Scenes.MenuName);
        CinematicCamera cc = Game.Get<CinematicCamera>("Main Camera");
        GameObject main = Game.Find("MainMenuPanel");
        Game.Get<Button>("Options").onClick.Invoke();
        Game.Run(1);
        Assert.Equal(2, cc.movementKey);
        Assert.True(Game.Find("OptionsPanel").activeSelf && main.activeSelf);
        // Selection lands on the parent object of the fifth entry in menuB, not on the entry
        // itself.
        Assert.Same(cc.menuB[4].transform.parent.gameObject, EventSystem.current.currentSelectedGameObject);
        Game.Run(1.1f);
        Assert.False(main.activeSelf);
        Assert.True(Vector3.Distance(cc.transform.position, cc.positions[2]) < 0.5f);

        // The key already shown keeps its panel; two keys within 2 s hide both panels left.
        GameObject options = Game.Find("OptionsPanel");
        cc.SetKey(new Vector2(2, 2));
        Game.Run(2.1f);
        Assert.True(options.activeSelf);
        // The second key arrives 0.5 s after the first, inside the 2 s window, so after 2.1 s more
        // only main is still active.
        cc.SetKey(new Vector2(1, 2));
        GameObject players = Game.Find("PlayersPanel");
        Game.Run(0.5f);
        cc.SetKey(new Vector2(0, 2));
        Game.Run(2.1f);
        Assert.Equal((false, false, true), (options.activeSelf, players.activeSelf, main.activeSelf));

        // The value after the bar ends up in globalMovementSpeed as 3. Viewpoint 4 requests quit
        // only between 1.9 s and 2.1 s later.
        cc.OverrideKey("4|3");
        Assert.Equal(3, cc.globalMovementSpeed);
        Game.Run(1.9f);
        Assert.False(Application.quitRequested);
        Game.Run(0.2f);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void AssignerTracksRecordsClearsAndResetsTheCamera()
    {
        Game.Load(Scenes.MenuName);
        CinematicCameraAssigner a = Game.Get<CinematicCameraAssigner>("CameraAssigner");
        Transform cam = a.mainCam.transform, arm = cam.parent;
        // Rotating the arm's parent by 90 degrees about Y is expected to show up in camRot.y,
        // checked to three decimals.
        arm.parent.rotation = Quaternion.Euler(0, 90, 0);
        a.trackCamera = true;
        Game.Run(Game.Frame);
        Assert.Equal(cam.position, a.camPos);
        Assert.Equal(90, a.camRot.y, 3);

        // Clearing runs before adding, so each list keeps only the current pose.
        a.GO = a.cleanStoredPositions = a.pos = a.rot = true;
        // After one frame, positions holds exactly the current camera position, while rotations is
        // checked only for its count of 6.
        Game.Run(Game.Frame);
        Assert.Equal(new[] { cam.position }, a.mainCam.positions);
        Assert.Equal(6, a.mainCam.rotations.Count);
        // All four flags set above read false after the frame, so repeating the store needs them
        // set again.
        Assert.False(a.GO || a.cleanStoredPositions || a.pos || a.rot);

        // Resetting moves the camera up from the arm to the arm's parent and puts it at the arm's
        // position, within 1e-4.
        a.resetTransform = true;
        Game.Run(Game.Frame);
        Assert.False(a.resetTransform);
        Assert.Same(arm.parent, cam.parent);
        Assert.True(Vector3.Distance(arm.position, cam.position) < 1e-4f);
    }

    [Fact]
    public void OptionsFillOnFirstLaunchApplyAndGoBackByWhatChanged()
    {
        Game.Load(Scenes.MenuName);
        OptionsManager om = Game.Get<OptionsManager>("OptionsManager");
        // First launch starts at 1920x1080 fullscreen, and the dropdowns are filled from the three
        // listed resolutions and from QualitySettings.names.
        Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(new[] { "800x600", "1280x720", "1920x1080" }, om.res.options.ConvertAll(o => o.text));
        Assert.Equal(QualitySettings.names, om.quality.options.ConvertAll(o => o.text));
        // Going back right after first launch yields movementKey 3, the same key that real changes
        // give later.
        om.GoBackCheckSettings();
        Assert.Equal(3, om.cc.movementKey);

        // A second launch changes nothing, so going back returns to the main menu.
        SceneManager.LoadScene(0);
        // Two frames let the reloaded scene start; om must be fetched again because the old
        // instance belonged to the unloaded scene.
        Game.Run(2 * Game.Frame);
        om = Game.Get<OptionsManager>("OptionsManager");
        Assert.Equal(("1920x1080", "Good"), (om.res.captionText.text, om.quality.captionText.text));
        om.GoBackCheckSettings();
        Assert.Equal(0, om.cc.movementKey);

        // Index 1 of res is 1280x720 in the list checked above. Quality 0 and vsync off should
        // come out as quality level 0 and vSyncCount 0 after one frame.
        om.res.value = 1;
        om.quality.value = 0;
        om.vsync.isOn = false;
        om.OptionsChanged();
        Game.Run(Game.Frame);
        Assert.Equal((1280, 720, 0, 0), (Screen.width, Screen.height, QualitySettings.GetQualityLevel(), QualitySettings.vSyncCount));
        om.GoBackCheckSettings();
        Assert.Equal((3, 3f), (om.cc.movementKey, om.cc.globalMovementSpeed));

        // Restoring brings back the launch values: 1920x1080 fullscreen, quality level 3 and
        // vSyncCount 1.
        om.RestoreOldSettings();
        Assert.Equal((1920, 1080, true, 3, 1), (Screen.width, Screen.height, Screen.fullScreen, QualitySettings.GetQualityLevel(), QualitySettings.vSyncCount));
    }

    [Fact]
    public void PlayStoresThePadCountAndLoadsTheLevelASecondLater()
    {
        Game.Load(Scenes.MenuName, pads: 2);
        Game.Get<Button>("Play").onClick.Invoke();
        Game.Run(0.1f);
        Game.Get<Button>("Start").onClick.Invoke();
        // The pad count is stored under playernum at the moment Start is clicked, before any scene
        // change.
        Assert.Equal(2, PlayerPrefs.GetInt("playernum"));
        Game.Run(0.9f);
        // The scene is still the menu 0.9 s after Start and is the level by 1.1 s. With two pads,
        // that level holds Player2 but no Player3.
        Assert.Equal(Scenes.MenuName, SceneManager.GetActiveScene().name);
        Game.Run(0.2f);
        Assert.Equal(Scenes.LevelName, SceneManager.GetActiveScene().name);
        Assert.NotNull(Game.Find("Player2"));
        Assert.Null(Game.Find("Player3"));
    }

    [Fact]
    public void PadTesterShowsPadsPlaysOncePerPressRumblesAndPlacesIcons()
    {
        Game.Load(Scenes.MenuName, pads: 2);
        Game.Get<Button>("Play").onClick.Invoke();
        Game.Run(1.1f);
        ControllerTester ct = Game.Get<ControllerTester>("ControllerTester");
        Assert.Equal(2, ct.connnectedControllers);
        // With two pads, XBC2 is active and XB2 is not, while slot three shows the reverse.
        Assert.Equal((true, false, false, true), (ct.XBC2.activeSelf, ct.XB2.gameObject.activeSelf, ct.XBC3.activeSelf, ct.XB3.gameObject.activeSelf));

        Game.Pad(2).Buttons.A = ButtonState.Pressed;
        Game.Run(Game.Frame);
        Assert.Same(ct.audio_Confirm, ct.audioSource.clip);
        Assert.True(ct.PTwoABtn.enabled);
        // Clearing the clip and holding A for 0.5 s more leaves it null, so a held button plays
        // its sound only once.
        ct.audioSource.clip = null;
        Game.Run(0.5f);
        Assert.Null(ct.audioSource.clip);
        Game.Pad(2).Buttons.A = ButtonState.Released;
        Game.Run(Game.Frame);
        Game.Pad(1).DPad.Down = ButtonState.Pressed;
        Game.Run(Game.Frame);
        Assert.Same(ct.audio_Down, ct.audioSource.clip);
        // Pad 1 pressing Down plays audio_Down, and player two's A highlight is off after that pad
        // released A.
        Assert.False(ct.PTwoABtn.enabled);

        Game.Pad(1).Buttons.X = ButtonState.Pressed;
        Game.Pad(1).ThumbSticks.Left.X = 0.5f;
        Game.Run(Game.Frame);
        // X on pad 1 sets both motors of index 0 to 1 and leaves index 1 at 0. A stick X of 0.5
        // places the stick icon at local x 1.
        Assert.Equal((1f, 1f, 0f), (GamePad.vibration[0, 0], GamePad.vibration[0, 1], GamePad.vibration[1, 0]));
        Assert.Equal(new Vector3(1, 0, 0), ct.POneleftStick.transform.localPosition);
        Game.Pad(1).Buttons.X = ButtonState.Released;
        Game.Pad(3).IsConnected = true;
        Game.Run(1);
        // Releasing X stops the vibration, and a third pad that connects is counted within one
        // second.
        Assert.Equal(0f, GamePad.vibration[0, 0]);
        Assert.Equal(3, ct.connnectedControllers);
    }

    /// <summary>
    /// Exposes the protected material property so the test can see when it is built and rebuilt.
    /// </summary>
    class Effect : ImageEffectBase
    {
        public Material Built => material;
    }

    [Fact]
    public void ImageEffectDisablesWhereUnsupportedAndOwnsItsMaterial()
    {
        Game.Load(Scenes.MenuName);
        GameObject cam = Game.Find("Main Camera");
        Effect noShader = cam.AddComponent<Effect>();
        SystemInfo.supportsImageEffects = false;
        Effect unsupported = cam.AddComponent<Effect>();
        unsupported.shader = new Shader();
        Game.Run(Game.Frame);
        SystemInfo.supportsImageEffects = true;
        // Both effects end disabled: one never got a shader, and the other had one while
        // supportsImageEffects was false. The flag is restored before the next effect is added.
        Assert.False(noShader.enabled || unsupported.enabled);

        Effect effect = cam.AddComponent<Effect>();
        effect.shader = new Shader();
        Game.Run(Game.Frame);
        Material m = effect.Built;
        Assert.True(effect.enabled);
        // Repeated reads return the same instance, marked HideAndDontSave.
        Assert.Same(m, effect.Built);
        Assert.Equal(HideFlags.HideAndDontSave, m.hideFlags);
        effect.enabled = false;
        // Disabling the effect destroys the material, so Unity's == null holds and the next read
        // builds a new one.
        Assert.True(m == null);
        Assert.NotSame(m, effect.Built);
    }

    [Fact]
    public void ConsoleOpensAnswersItsCommandsAndCloses()
    {
        Game.Load(Scenes.MenuName);
        // The joystick names are added before pcj runs. Its output lists the count, then each name
        // with its index, then a 50-dash rule.
        Input.joystickNames.AddRange(new[] { "Pad A", "Pad B" });
        IxreLor.Console.ConsoleManager c = Game.Console;
        Game.Press(KeyCode.BackQuote);
        Game.Run(0.3f);
        // After 0.3 s the opened console is at full scale and its first child is active.
        Assert.Equal(1, c.transform.localScale.x);
        Assert.True(c.transform.GetChild(0).gameObject.activeSelf);

        Assert.Contains("\nHelp - Display this help page. Alias: ?", Game.Type("help"));
        Assert.Equal("\nTotal Joysticks=2\nJoystick0=Pad A\nJoystick1=Pad B\n" + new string('-', 50), Game.Type("pcj"));
        // A valid ccnav answers with an empty string, while a non-integer argument reports which
        // argument failed.
        Assert.Equal("", Game.Type("ccnav 2"));
        Assert.Equal(2, c.cc.movementKey);
        Assert.Equal("\nArgument 1: Specified a non-integer character!", Game.Type("ccnav x"));
        // ll is accepted as loadlevel, since its usage message names loadlevel.
        Assert.Equal("\n>Missing parameter levelname! Usage: loadlevel levelname", Game.Type("ll"));
        Assert.Equal("\n>Failed to load scene: Scene does not exist.", Game.Type("loadlevel nowhere"));
        Assert.Equal("\n>Command Not Found!", Game.Type("jump"));
        Game.Type("clear");
        // clear resets the message text to the two-line welcome.
        Assert.Equal("\nWelcome to the Console.\nFor Help, type Help or ?.", c.message.text);

        // Backspace drops a character, Delete the whole line, Up recalls the last command.
        Input.inputString = "ccnav 3";
        Game.Run(Game.Frame);
        Game.Press(KeyCode.Backspace);
        Assert.Equal(("ccnav ", ">ccnav "), (c.command, c.input.text));
        Game.Press(KeyCode.Delete);
        Assert.Equal("", c.command);
        Game.Press(KeyCode.UpArrow);
        // Up recalls clear, the last command actually run, not the unfinished line that Delete
        // discarded.
        Assert.Equal(">clear", c.input.text);

        Game.Type("exit");
        Assert.True(Application.quitRequested);
        Game.Press(KeyCode.BackQuote);
        Game.Run(0.3f);
        // After exit has requested quit, back-quote still closes the console.
        Assert.False(c.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void ConsoleReloadsTheSceneAndForceRestartStartsTheProgramAgain()
    {
        Game.Load(Scenes.MenuName);
        IxreLor.Console.ConsoleManager c = Game.Console;
        Game.Press(KeyCode.BackQuote);
        Game.Type("ll level");
        // Loading the level destroys the menu's console, so the old reference compares equal to
        // null; reload does the same to the new one.
        Assert.True(c == null);
        Assert.Equal(Scenes.LevelName, SceneManager.GetActiveScene().name);
        c = Game.Console;
        Game.Press(KeyCode.BackQuote);
        Game.Type("reload");
        Assert.True(c == null);

        // The executable path is Application.dataPath with _Data replaced by .exe. A shell script
        // written there touches the marker file when fr launches it.
        string exe = Application.dataPath.Replace("_Data", ".exe"), marker = exe + ".ran";
        // Deleting the marker first keeps a file left by an earlier run from passing the check.
        File.Delete(marker);
        File.WriteAllText(exe, "#!/bin/sh\ntouch \"" + marker + "\"\n");
        File.SetUnixFileMode(exe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        Game.Press(KeyCode.BackQuote);
        Game.Type("fr");
        Assert.True(Application.quitRequested);
        // The test waits up to 5 s, as 50 polls of 100 ms, for the relaunched script to create the
        // marker.
        for (int i = 0; i < 50 && !File.Exists(marker); i++) Thread.Sleep(100);
        Assert.True(File.Exists(marker));
    }
}
