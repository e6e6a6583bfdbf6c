/*
 * Level-scene tests cover pausing with Tab or Escape, and options and controls screens that return
 * to whichever screen opened them. They also cover the death and victory screens, restarting, and
 * compressing tilemap bounds on the grid. Each test starts the level with its spawners switched
 * off by name. It then drives the game with simulated key presses, SendMessage calls to UI
 * handlers and timed waits.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using Xunit;

public class LevelTests : GameTest
{
    /// <summary>
    /// Looked up on every use, so after a reload it returns the controller of the current level.
    /// </summary>
    private static LevelUIScreenController Screens => Get<LevelUIScreenController>("LevelUI");

    /// <summary>
    /// Registers the key and runs exactly one frame, so the game sees a single press.
    /// </summary>
    private static void Press(KeyCode key)
    {
        Input.Press(key);
        Engine.RunFrame();
    }

    [Fact]
    public void J30_TabOrEscapePausesTheGameAndUnpauses()
    {
        StartLevel("EnemySpawner");
        Engine.RunFrame();
        PlayerMovement movement = Get<PlayerMovement>("Player");
        Press(KeyCode.Tab);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("WAVE 1", Text("PauseWaveText"));
        // While paused, move, dodge and held fire must all do nothing: after half a second the
        // player is still at the origin and no ammo is spent.
        movement.Move(new InputAction.CallbackContext(new Vector2(1f, 0f), true));
        movement.Dodge(new InputAction.CallbackContext(null, true));
        Input.Hold(KeyCode.Mouse0);
        Wait(0.5f);
        Assert.Equal(Vector3.zero, Find("Player").transform.position);
        Assert.Equal("30/30", Text("AmmoText"));
        Input.Release(KeyCode.Mouse0);
        Press(KeyCode.Escape);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Find("PauseScreen"));
        Wait(0.1f);
        // The move input of (1, 0) given during the pause takes effect once time runs again, as a
        // speed of 5 along x.
        Near(5f, Get<Rigidbody2D>("Player").linearVelocity.x);

        Press(KeyCode.Tab);
        // Calling UnpauseGame directly is expected to act like the Escape key.
        Find("LevelUI").SendMessage("UnpauseGame");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Find("PauseScreen"));
    }

    [Fact]
    public void J31_OptionsAndControlsReturnToTheScreenTheyCameFrom()
    {
        StartLevel("EnemyWaveSpawner", "EnemySpawner");
        Press(KeyCode.Tab);
        Screens.OpenOptionsScreen();
        // The tuple checks both flags at once: options shown, pause hidden, and closing reverses
        // them.
        Assert.Equal((true, false), (Screens.optionsScreen.activeSelf, Screens.pauseScreen.activeSelf));
        Screens.CloseOptionsScreen();
        Assert.Equal((false, true), (Screens.optionsScreen.activeSelf, Screens.pauseScreen.activeSelf));
        Press(KeyCode.Tab);

        // Ten damage empties the 10-point shield and kills the player, so here the controls screen
        // opens from the death screen instead of the pause screen.
        Player.TakeDamage(10);
        Screens.OpenControlsScreen();
        Assert.Equal((true, false), (Screens.controlsScreen.activeSelf, Screens.deathScreen.activeSelf));
        Screens.CloseControlsScreen();
        Assert.Equal((false, true), (Screens.controlsScreen.activeSelf, Screens.deathScreen.activeSelf));
    }

    [Fact]
    public void J32_DeathShowsTheWaveReachedAndEnablesTheListener()
    {
        StartLevel("EnemySpawner");
        Engine.RunFrame();
        Player.TakeDamage(10);
        Assert.True(Screens.deathScreen.activeSelf);
        Assert.False(Screens.gameTimeWaveInfo.activeSelf);
        Assert.Equal("REACHED WAVE 1", Text("DeathWaveText"));
        Assert.True(Get<AudioListener>("LevelUI").enabled);
        // After death, Tab is expected not to pause, so time scale stays 1.
        Press(KeyCode.Tab);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void J33_VictoryShowsTwoSecondsAfterAllWaves()
    {
        StartLevel("EnemyWaveSpawner", "EnemySpawner");
        EnemyWaveSpawner.instance.OnAllWavesComplete();
        // 1.9 s falls just short of the two-second delay and 2.1 s just past it; the victory
        // screen then also stops time.
        Wait(1.9f);
        Assert.False(Screens.victoryScreen.activeSelf);
        Wait(0.2f);
        Assert.True(Screens.victoryScreen.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Screens.OpenOptionsScreen();
        Assert.Equal((true, false), (Screens.optionsScreen.activeSelf, Screens.victoryScreen.activeSelf));
        Screens.CloseOptionsScreen();
        Assert.True(Screens.victoryScreen.activeSelf);
    }

    [Fact]
    public void J34_RestartReloadsTheLevelAtNormalTime()
    {
        StartLevel("EnemySpawner");
        GameObject player = Find("Player");
        Press(KeyCode.Tab);
        Find("LevelUI").SendMessage("RestartGame");
        Engine.RunFrame();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        // Comparing with == rather than Assert.Null shows the old player object was destroyed by
        // the reload, while a new one is found.
        Assert.True(player == null);
        Assert.NotNull(Find("Player"));
        Assert.Null(Find("PauseScreen"));
    }

    [Fact]
    public void J35_GridCompressesEveryChildTilemapOrWarnsWhenThereIsNone()
    {
        StartLevel("EnemyWaveSpawner", "EnemySpawner");
        Find("Grid").SendMessage("CompressAllChildBounds");
        Assert.All(Find("Grid").GetComponentsInChildren<Tilemap>(), t => Assert.True(t.boundsCompressed));
        // The level's grid is expected to hold two tilemaps.
        Assert.True(Logged("Finished. Compressed bounds for 2 Tilemap(s)."));
        GameObject empty = new GameObject("EmptyGrid");
        empty.AddComponent<Grid>();
        // A grid with no child tilemaps must log a warning rather than fail.
        empty.AddComponent<GridTilemapCompressor>().CompressAllChildBounds();
        Assert.True(Logged("Warning: No child Tilemaps were found on this Grid object."));
    }
}
