/*
 * Main-menu tests check that only one panel shows at a time, and that Play passes through the
 * loading screen into the level. They check that the menu button returns with the menu music and
 * normal time. They also check that quitting ends a console-driven run, that the background
 * scrolls by scaled time, and that the level swaps the cursor for a centred crosshair.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Flags are in the order main, options, controls, matching the expected arrays below.
    /// </summary>
    private static bool[] Panels(MenuUIScreenController menu)
        => new[] { menu.mainScreen.activeSelf, menu.optionsScreen.activeSelf, menu.controlsScreen.activeSelf };

    [Fact]
    public void J7_MenuShowsOnePanelAtATime()
    {
        Scenes.Start();
        MenuUIScreenController menu = Get<MenuUIScreenController>("Menu");
        Assert.Equal(new[] { true, false, false }, Panels(menu));
        menu.OpenControlsScreen();
        Assert.Equal(new[] { false, false, true }, Panels(menu));
        menu.OpenOptionsScreen();
        Assert.Equal(new[] { false, true, false }, Panels(menu));
        menu.OpenTitleScreen();
        Assert.Equal(new[] { true, false, false }, Panels(menu));
    }

    [Fact]
    public void J8_PlayGoesThroughTheLoadingScreenIntoTheLevelAndBack()
    {
        Scenes.Start();
        AudioSource music = Get<AudioSource>("MusicSource");
        Find("PlayButton").SendMessage("LoadScene");
        // Play lands on the loading screen first, with the menu music still assigned.
        Assert.Equal(SceneLoader.sceneName_LoadingScreen, SceneManager.GetActiveScene().name);
        Assert.Equal("MenuMusic", music.clip.name);
        // After two seconds the music has stopped, but the scene stays until Space is pressed;
        // that press moves to the level with the background music playing.
        Wait(2f);
        Assert.False(music.isPlaying);
        Assert.Equal(SceneLoader.sceneName_LoadingScreen, SceneManager.GetActiveScene().name);
        Input.Press(KeyCode.Space);
        Engine.RunFrame();
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        Assert.Equal("BackgroundMusic", music.clip.name);
        Assert.True(music.isPlaying);

        Input.Press(KeyCode.Tab);
        Engine.RunFrame();
        Assert.Equal(0f, Time.timeScale);
        Find("MenuButton").SendMessage("LoadScene");
        // 1.6 s covers the trip back to MainMenu; time scale must be back at 1 even though the
        // game was paused when the button was used.
        Wait(1.6f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal("MenuMusic", music.clip.name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void J9_QuitEndsTheRun()
    {
        // The console streams are swapped for a scripted session and restored in finally, even if
        // Main throws, so later tests keep the real streams.
        TextReader input = Console.In;
        TextWriter output = Console.Out;
        var printed = new StringWriter();
        try
        {
            // The show command comes after the quit, so the output must end with the quit message
            // and contain no "[MainMenu]".
            Console.SetIn(new StringReader("click QuitButton QuitGame\nshow\n"));
            Console.SetOut(printed);
            Program.Main();
        }
        finally
        {
            Console.SetIn(input);
            Console.SetOut(output);
        }
        Assert.True(Application.HasQuit);
        Assert.EndsWith("The game has quit." + Environment.NewLine, printed.ToString());
        Assert.DoesNotContain("[MainMenu]", printed.ToString());
    }

    [Fact]
    public void J10_BackgroundScrollsWithScaledTime()
    {
        Scenes.Start();
        RawImage background = Get<RawImage>("Background");
        Wait(1f);
        // One second of scaled time moves the UV rect by 0.05 in x and 0.02 in y.
        Near(0.05f, background.uvRect.x);
        Near(0.02f, background.uvRect.y);
        // At time scale 0, another second leaves x at 0.05, so the scroll follows scaled time; the
        // width is untouched.
        Time.timeScale = 0f;
        Wait(1f);
        Near(0.05f, background.uvRect.x);
        Assert.Equal(1f, background.uvRect.width);
    }

    [Fact]
    public void J11_CrosshairReplacesTheCursorAtItsCentre()
    {
        StartLevel();
        Engine.RunFrame();
        Assert.Equal("Crosshair", Cursor.Texture.name);
        // A hotspot of (16, 16) puts the click point at the crosshair's centre.
        Assert.Equal(new Vector2(16f, 16f), Cursor.Hotspot);
    }
}
