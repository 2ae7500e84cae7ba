using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    // Escape at the title opens the settings; a volume moved and the new-game guide turned off are written to
    // config.ini when the panel closes, and the next boot reads them back into the game's system settings.
    [Fact]
    public void SettingsAreSavedAndAppliedAtNextBoot()
    {
        using (new MainScene())
        {
            StandIn.pressKey(KeyCode.Escape);
            StandIn.frame();
            StandIn.findActive("uiSliderBgm").GetComponent<Slider>().value = 6;
            MainScene.click("uiToggleGameGuide");
            MainScene.click("GameSetting(Clone)/BackBtn");

            MainScene.boot(Application.persistentDataPath);
            Assert.Equal(0.6f, GameWorldManager.instance.system.audio_BgmVolume);
            Assert.False(GameWorldManager.instance.system.ui_newGameGuide);
            Assert.Empty(StandIn.exceptions);
        }
    }

    // The guide book reviewed from the in-game settings panel unpauses nothing when it ends: time stays held while
    // the panel is open, and runs again once it is closed.
    [Fact]
    public void GuideReviewedFromSettingsKeepsTimeHeld()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            StandIn.pressKey(KeyCode.Escape);
            StandIn.frame();
            MainScene.click("ReviewGuideBtn", 30);
            MainScene.click("Page1", 30);
            MainScene.click("Page2", 30);
            Assert.True(GameWorldManager.instance.system.pause);
            MainScene.click("GameSetting(Clone)/BackBtn");
            Assert.False(GameWorldManager.instance.system.pause);
            Assert.Empty(StandIn.exceptions);
        }
    }
}
