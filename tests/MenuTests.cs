/*
 * Checks the menu scene's buttons and the persistent music player. A button is pressed by invoking
 * its onClick and running a frame, since a scene load requested by a click only takes effect on
 * the next frame.
 */
using EasyPeasyFirstPersonController;
using UnityEngine;
using UnityEngine.UI;
using UnityStub;
using Xunit;

public class MenuTests : GameTest
{
    static void Click(string button)
    {
        Find<Button>(button).onClick.Invoke();
        Engine.Frame();
    }

    [Fact]
    public void MenuButtonsLoadScenesSwapPanelsAndQuit()
    {
        Load("MenuScene");
        Click("OptionsButton");
        // GameObject.Find skips inactive objects, so a null result means that panel is hidden.
        Assert.Null(GameObject.Find("MainPanel"));
        Click("BackButton");
        Assert.NotNull(GameObject.Find("MainPanel"));
        Assert.Null(GameObject.Find("OptionsPanel"));

        Click("QuitButton");
        Assert.True(Engine.QuitRequested);

        Click("TutorialButton");
        Assert.Equal("TutorialScene", Engine.ActiveScene);
        Load("MenuScene");
        Click("PlayButton");
        Assert.Equal("MainScene", Engine.ActiveScene);
    }

    [Fact]
    public void MenuStaysAndLogsWhenTheSceneIsNotInTheBuild()
    {
        // Clears the scenes the constructor registered and adds only the menu, so both Play and
        // Tutorial point at scenes outside the build. The menu stays, and one English and one
        // Czech error are logged.
        Engine.Reset();
        Engine.AddScene("MenuScene", GameScenes.BuildMenu);
        Load("MenuScene");
        Click("PlayButton");
        Click("TutorialButton");
        Assert.Equal("MenuScene", Engine.ActiveScene);
        Assert.Contains("Error: Scene 'MainScene' is not added to Build Settings!", Log.ToString());
        Assert.Contains("Error: Scéna 'TutorialScene' není přidána do Build Settings!", Log.ToString());
    }

    [Fact]
    public void MusicSurvivesLoadsAndCrossfadesToTheSceneTrack()
    {
        Load("MenuScene");
        var music = MenuMusic.Instance;
        var source = music.GetComponent<AudioSource>();
        Assert.Equal("menu_music", source.clip.name);
        Assert.True(source.isPlaying);

        Load("MainScene");
        // With time scale at 0 the crossfade still advances, so it does not run on scaled time. A
        // quarter of the way in, the menu track has faded to about half of 0.7. By three quarters,
        // the game track has replaced it, started at volume 0, and is back near half. At the end
        // it reaches 0.7.
        Time.timeScale = 0f;
        Engine.Run(music.crossfadeDuration / 4f);
        Assert.Equal("menu_music", source.clip.name);
        Assert.InRange(source.volume, 0.3f, 0.4f);
        Engine.Run(music.crossfadeDuration / 2f);
        Assert.Equal("game_music", source.clip.name);
        Assert.InRange(source.volume, 0.3f, 0.4f);
        Assert.Contains("[Audio] game_music volume 0 pitch 1 2D", Log.ToString());
        Engine.Run(music.crossfadeDuration / 4f + 0.1f);
        Assert.Equal(0.7f, source.volume, 3);

        Time.timeScale = 1f;
        Load("MenuScene");
        Engine.Run(music.crossfadeDuration + 0.1f);
        // Back in the menu, the same instance survives, no copy is added, and the menu track
        // returns.
        Assert.Same(music, MenuMusic.Instance);
        Assert.Single(Object.FindObjectsOfType<MenuMusic>());
        Assert.Equal("menu_music", source.clip.name);
    }

    [Fact]
    public void MusicVolumeMuteAndStop()
    {
        Load("MenuScene");
        var music = MenuMusic.Instance;
        var source = music.GetComponent<AudioSource>();
        music.SetVolume(0.3f, fade: false);
        Assert.Equal(0.3f, source.volume, 3);
        // Muting fades over crossfadeDuration, reaching about 0.15 halfway down from 0.3. Unmuting
        // without a fade jumps to 0.7 rather than the 0.3 set before.
        music.SetMuted(true);
        Engine.Run(music.crossfadeDuration / 2f);
        Assert.InRange(source.volume, 0.1f, 0.2f);
        Engine.Run(music.crossfadeDuration / 2f + 0.1f);
        Assert.Equal(0f, source.volume);
        music.SetMuted(false, fade: false);
        Assert.Equal(0.7f, source.volume, 3);
        // Stopping without a fade halts playback and clears the clip.
        music.StopMusic(fade: false);
        Assert.False(source.isPlaying);
        Assert.Null(source.clip);
    }
}
