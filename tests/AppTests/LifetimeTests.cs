/*
 * Raises phone lifetime events by hand and checks how they reach the game and the Start tile.
 * Deactivation and obscuring suspend the game; activation and unobscuring resume it, and
 * activation also starts one new analytics session. Each deactivation writes the game's progress
 * counts onto a single flip tile, and launching judges whether the device has little memory.
 * PhoneApplicationService.Current, the active tiles and Api.Record last for the whole process, so
 * the tests clear what they need or compare against a count taken first.
 */
using System;
using System.IO;
using System.Linq;
using BADLAND;
using BadlandComponent;
using FlurryWP8SDK;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using Xunit;

namespace AppTests
{
    public class LifetimeTests
    {
        [Fact]
        public void LifetimeAndFrameEventsSuspendAndResumeTheGame()
        {
            App app = Phone.Start();
            Direct3DInterop game = Phone.Game(app);
            PhoneApplicationService.Current.RaiseDeactivated();
            Assert.True(game.Suspended);

            // Sessions from earlier tests stay in the record, so only the rise of one is checked.
            int sessions = Api.Record.Count(logged => logged.Call == "StartSession");
            PhoneApplicationService.Current.RaiseActivated();
            Assert.False(game.Suspended);
            Assert.Equal(sessions + 1, Api.Record.Count(logged => logged.Call == "StartSession"));

            // Obscured and Unobscured on the root frame suspend and resume the game just as
            // Deactivated and Activated do.
            app.RootFrame.RaiseObscured();
            Assert.True(game.Suspended);
            app.RootFrame.RaiseUnobscured();
            Assert.False(game.Suspended);
        }

        [Fact]
        public void FirstSuspendPinsAFlipTileAndLaterOnesUpdateItsTexts()
        {
            // Tiles pinned by earlier tests would stay in ActiveTiles and make Assert.Single fail.
            foreach (ShellTile pinned in ShellTile.ActiveTiles.ToList())
                pinned.Delete();
            App app = Phone.Start();
            Direct3DInterop game = Phone.Game(app);
            game.NumClonesSaved = 3;
            game.NumLevelsCompleted = 5;
            game.TotalNumLevels = 40;
            game.NumMissionsCompleted = 2;
            game.TotalNumMissions = 60;
            game.NumAchievementsCompleted = 1;
            game.TotalNumAchievements = 20;

            PhoneApplicationService.Current.RaiseDeactivated();
            ShellTile tile = Assert.Single(ShellTile.ActiveTiles);
            FlipTileData data = (FlipTileData)tile.Data;
            Assert.Equal("/MainPage.xaml?tile=flip", tile.NavigationUri.OriginalString);
            Assert.True(tile.SupportsWideTile);
            // The narrow back shows clones, then completed over total levels and missions: 3, 5/40
            // and 2/60 from the values set above.
            Assert.Equal("Clones: 3\nLevels: 5/40\nMissions: 2/60", data.BackContent);
            // The wide back joins clones and levels on one line and adds achievements, 1/20, as a
            // third line.
            Assert.Equal("Clones: 3 Levels: 5/40\nMissions: 2/60\nAchievements: 1/20", data.WideBackContent);
            Uri[] images = { data.SmallBackgroundImage, data.BackgroundImage, data.WideBackgroundImage };
            Assert.Equal(new[] { "/Assets/Tiles/LiveTileSmall.png", "/Assets/Tiles/LiveTileMedium.png", "/Assets/Tiles/LiveTileLarge.png" }, images.Select(image => image.OriginalString));
            // The leading slash is trimmed, since Path.Combine would otherwise treat the image
            // path as rooted and drop the base directory.
            Assert.All(images, image => Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, image.OriginalString.TrimStart('/')))));

            game.NumClonesSaved = 4;
            game.NumLevelsCompleted = 6;
            PhoneApplicationService.Current.RaiseActivated();
            // A second deactivation after reactivating updates the tile pinned first and pins no
            // new one.
            PhoneApplicationService.Current.RaiseDeactivated();
            Assert.Same(tile, Assert.Single(ShellTile.ActiveTiles));
            // The texts are read from the data object captured at the first pin, so the update has
            // to reach that same object.
            Assert.Equal("Clones: 4\nLevels: 6/40\nMissions: 2/60", data.BackContent);
            Assert.Equal("Clones: 4 Levels: 6/40\nMissions: 2/60\nAchievements: 1/20", data.WideBackContent);
            Assert.Equal(images, new[] { data.SmallBackgroundImage, data.BackgroundImage, data.WideBackgroundImage });
        }

        [Fact]
        public void LaunchCountsAWorkingSetLimitUnder200MegabytesAsLowMemory()
        {
            App app = Phone.Start();
            // With the working-set limit the phone reports at start, the app counts as a
            // low-memory device.
            Assert.True(app.IsLowMemoryDevice);

            // 180 × 1024 × 1024 = 188,743,680 bytes, under 200 MB.
            DeviceExtendedProperties.SetValue("ApplicationWorkingSetLimit", 180L * 1024 * 1024);
            // Launching is raised again because the flag is worked out at launch; changing the
            // limit alone does not change it.
            PhoneApplicationService.Current.RaiseLaunching();
            Assert.True(app.IsLowMemoryDevice);

            // 300 × 1024 × 1024 = 314,572,800 bytes, which is not low memory.
            DeviceExtendedProperties.SetValue("ApplicationWorkingSetLimit", 300L * 1024 * 1024);
            PhoneApplicationService.Current.RaiseLaunching();
            Assert.False(app.IsLowMemoryDevice);
            // The game's system callback reports the same flag as the app.
            Assert.False(WP8SystemInterface.GetInstance().IsLowMemoryDevice());
        }
    }
}
