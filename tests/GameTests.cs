/*
 * Exercises the game scene's startup and stored preferences through the SceneTest harness. Each
 * test seeds storage or the platform before scene.Load, drives the scene by tapping named buttons
 * and stepping frames, then checks stored flags, shown objects and audio state. It covers ID
 * generation, storage migration, the tutorial, and the music and sound-effect settings.
 */
using System;
using Jigsaw;
using Xunit;

public class GameTests : SceneTest
{
    [Fact]
    public void IdIsRandomAlphanumericOfTheGivenLength()
    {
        // The default call must give exactly 16 lowercase letters or digits. The next line
        // compares two calls, so two equal draws would fail it.
        Assert.Matches("^[a-z0-9]{16}$", ID.GenerateAlphanumeric());
        Assert.NotEqual(ID.GenerateAlphanumeric(), ID.GenerateAlphanumeric());
        // Length zero yields the empty string. A negative length must throw some
        // ArgumentException, and ThrowsAny also accepts derived types.
        Assert.Equal("", ID.GenerateAlphanumeric(0));
        Assert.ThrowsAny<ArgumentException>(() => ID.GenerateAlphanumeric(-1));
    }

    [Fact]
    public void MigraterSetsItsKeysOnEveryWake()
    {
        // The flag is cleared first, so its true value afterwards can only come from the wake
        // inside Load.
        StorageHelper.SetBool("SettingsMigrated", false);
        scene.Load();
        Assert.True(StorageHelper.GetBool("SavedGamesMigrated", false));
        Assert.True(StorageHelper.GetBool("SettingsMigrated", false));
    }

    [Fact]
    public void MigraterOnIOSSetsItsIOSKeysOnly()
    {
        // The platform is set before Load so the wake sees iPhone. There the saved-games key must
        // stay unset while settings still migrate.
        UnityEngine.Application.platform = UnityEngine.RuntimePlatform.IPhonePlayer;
        scene.Load();
        Assert.False(StorageHelper.GetBool("SavedGamesMigrated", false));
        Assert.True(StorageHelper.GetBool("SettingsMigrated", false));
    }

    [Fact]
    public void TutorialRunsItsInstructionsAndStoresCompletionBeforeTelling()
    {
        scene.Load();
        bool completedWhenTold = false;
        // The handler copies HasCompleted at the moment the event fires, so the later check proves
        // completion is stored before listeners are told.
        scene.ftue.OnCompletedEvent += () => completedWhenTold = scene.ftue.HasCompleted;
        Assert.Equal(0.5f, scene.ftue.TapTimeout);

        Tap("StartTutorial");
        Tap("Instruction1");
        Tap("Instruction2");
        // Two instruction taps are not enough. Completion comes only with the third, after which
        // that instruction is no longer found.
        Assert.False(scene.ftue.HasCompleted);
        Tap("Instruction3");
        Assert.True(completedWhenTold);
        Assert.Null(Find("Instruction3"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TutorialCompletedBeforeRunsAgainOnlyWhenResetOnStart(bool resetOnStart)
    {
        // Completion is already stored, so the first instruction appears on StartTutorial only
        // when resetOnStart is true.
        StorageHelper.SetBool("FTUECompleted", true);
        scene.ftue.resetOnStart = resetOnStart;
        scene.Load();
        Tap("StartTutorial");
        Assert.Equal(resetOnStart, Find("Instruction1") != null);
    }

    [Fact]
    public void MusicPlaysOnWakeAndAOneOffTrackGoesBackToItThenCallsBack()
    {
        scene.Load();
        Assert.True(scene.audioSource.isPlaying && scene.audioSource.loop);
        bool calledBack = false;
        // The callback must not fire within the first second but must have fired by 2.5 seconds.
        // The theme then loops again and the mixer returns from Temporary to Default.
        scene.audioPlayer.PlayBackgroundTrack(scene.jingle, () => calledBack = true);
        Assert.Equal("Temporary", scene.musicMixer.current.name);
        RunFor(1);
        Assert.False(calledBack);
        RunFor(1.5f);
        Assert.True(calledBack);
        Assert.Equal("Theme", scene.audioSource.clip.name);
        Assert.True(scene.audioSource.isPlaying && scene.audioSource.loop);
        Assert.Equal("Default", scene.musicMixer.current.name);
        scene.audioPlayer.StopBackgroundTrack();
        Assert.False(scene.audioSource.isPlaying);
    }

    [Fact]
    public void MusicToggleSavesThePreferenceAndStopsOrPlays()
    {
        scene.Load();
        // Each tap flips the preference: the first turns music off and shows the off icon, and the
        // second plays it again.
        Tap("MusicToggle");
        Assert.True(scene.audioPlayer.PrefersMusicOff);
        Assert.False(scene.audioSource.isPlaying);
        Assert.NotNull(Find("MusicToggleOff"));
        Tap("MusicToggle");
        Assert.True(scene.audioSource.isPlaying);
    }

    [Fact]
    public void MusicTurnedOffBeforeStaysOffButAOneOffTrackPlays()
    {
        // A stored off preference keeps the theme silent on wake. A one-off jingle still plays,
        // and it is silent by 2.5 seconds with nothing resuming.
        StorageHelper.SetBool("MusicIsOff", true);
        scene.Load();
        Assert.False(scene.audioSource.isPlaying);
        Assert.NotNull(Find("MusicToggleOff"));
        scene.audioPlayer.PlayBackgroundTrack(scene.jingle);
        Assert.True(scene.audioSource.isPlaying);
        RunFor(2.5f);
        Assert.False(scene.audioSource.isPlaying);
    }

    [Fact]
    public void SfxToggleSavesAndMovesTheMixerAndMuteForcesIt()
    {
        StorageHelper.SetBool("SFXIsOff", true);
        scene.Load();
        Assert.Equal("Muted", scene.sfxMixer.current.name);
        Assert.NotNull(Find("SFXToggleOff"));
        Tap("SFXToggle");
        Assert.Equal("Normal", scene.sfxMixer.current.name);
        Assert.False(StorageHelper.GetBool("SFXIsOff", true));
        Assert.NotNull(Find("SFXToggleOn"));
        // MuteSFX forces the Muted snapshot whatever the saved preference.
        // SetPreferredSFXMuteState restores the snapshot that matches the stored value.
        scene.audioPlayer.MuteSFX();
        Assert.Equal("Muted", scene.sfxMixer.current.name);
        scene.audioPlayer.SetPreferredSFXMuteState();
        Assert.Equal("Normal", scene.sfxMixer.current.name);
        Assert.Equal("SFX", scene.audioPlayer.GetSFXMixerGroup().name);
    }
}
