using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : Game
{
    static int Scene() => SceneManager.GetActiveScene().buildIndex;

    static bool Locked(MainCanvas menu, int level) => menu.levels[level - 1].transform.Find("Lock(Clone)") != null;

    [Fact]
    public void StartupMakesOneOfEachManagerOnAFirstRun()
    {
        var menu = Menu();

        Assert.Single(Object.FindObjectsOfType<GameMaster>());
        Assert.Single(Object.FindObjectsOfType<SoundManager>());
        Assert.Single(Object.FindObjectsOfType<ObjectPooler>());
        Assert.Equal("0", menu.coin.text);
        Assert.False(Locked(menu, 1));
        Assert.All(Enumerable.Range(2, 29), level => Assert.True(Locked(menu, level)));
        Assert.True(menu.coreBuyEquipment.bought);
        Assert.True(SoundManager.isMusicOn && SoundManager.isSoundOn);
        SoundManager.instance.masterAudioMixer.GetFloat("musicVol", out float music);
        Assert.Equal(0, music);

        SceneManager.LoadSceneAsync(0);
        Frames(2);
        Assert.Single(Object.FindObjectsOfType<GameMaster>());
        Assert.Single(Object.FindObjectsOfType<SoundManager>());
        Assert.Single(Object.FindObjectsOfType<ObjectPooler>());
    }

    [Fact]
    public void PressingAnUnlockedLevelAndStartLoadsIt()
    {
        var menu = Menu();
        Press(menu.levels[0]);
        Assert.True(menu.startButton.activeSelf);
        Assert.Same(menu.levels[0].transform, menu.startButton.transform.parent);
        Assert.Same(menu.levels[0].transform, menu.selectedSceneFrameImage.transform.parent);

        Press(menu.startButton);
        Frames(1);

        Assert.Equal(1, menu.loadingBarFilling.fillAmount);
        Assert.Equal(1, Scene());
        Assert.NotNull(LevelManager.lvl);
    }

    [Fact]
    public void ALockedLevelCannotBeSelected()
    {
        var menu = Menu();
        Press(menu.levels[4]);

        Assert.False(menu.startButton.activeSelf);
        Assert.Equal(1, GameMaster.selectedSceneIndex);
    }

    [Fact]
    public void ALevelAboveTwoWithNoElementWarnsOnceThenLoads()
    {
        var menu = Menu();
        GameMaster.levelLockStates[3] = true;
        Press(menu.levels[2]);
        Press(menu.startButton);
        Frames(2);

        Assert.True(menu.dontHaveWeaponWarning.activeSelf);
        Assert.Equal(0, Scene());

        Press(menu.startButton);
        Frames(2);
        Assert.Equal(3, Scene());
    }
}
