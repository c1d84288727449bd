/*
 * Checks two platform links: achievements and stats requests sent through the Galaxy stats
 * interface, and the app details and cache paths handed to the Parse back end at login.
 */
using System.IO;
using DiskCardGame;
using Galaxy.Api;
using Parse;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    public class PlatformTests : EngineTest
    {
        /// <summary>
        /// While signed out, the achievement is stored but no stats request is made, so the flag
        /// keeps its earlier value. Signing in makes the request within two frames. The finally
        /// block signs out again, so the logged-on state does not carry into other tests.
        /// </summary>
        [Fact]
        public void AStoryAchievementReachesTheStoreAndStatsAreAskedForOnceSignedIn()
        {
            try
            {
                GalaxyInstance.User().SetLoggedOn(false);
                bool requestedBefore = GalaxyInstance.Stats().StatsAndAchievementsRequested;

                StoryEventsData.SetEventCompleted(StoryEvent.AnglerDefeated);
                EngineHost.RunFrames(3);

                Assert.Contains("PART1_ANGLER", GalaxyInstance.Stats().StoredAchievements);
                Assert.Equal(requestedBefore, GalaxyInstance.Stats().StatsAndAchievementsRequested);

                GalaxyInstance.User().SetLoggedOn(true);
                EngineHost.RunFrames(2);

                Assert.True(GalaxyInstance.Stats().StatsAndAchievementsRequested);
                AssertNoEngineErrors();
            }
            finally
            {
                GalaxyInstance.User().SetLoggedOn(false);
            }
        }

        [Fact]
        public void TheBackEndIsToldTheAppDetailsAndWhereToKeepItsCache()
        {
            // Even with null arguments, login sets the current Parse platform, which is read
            // below.
            NetworkManager.Login(null, null);

            IParseTargetPlatform platform = ParseTargetPlatform.CurrentPlatform;
            Assert.Equal(Application.persistentDataPath, platform.BasePath);
            Assert.Equal(new[] { Application.productName, Application.companyName, Application.version }, new[] { platform.Name, platform.CompanyName, platform.BuildVersion });
            // The non-fallback path is fixed under _global. The fallback path is checked only for
            // its _fallback prefix, so the rest of it may vary.
            Assert.Equal(Path.Combine("Parse", "_global", "device.cachefile"), platform.GetRelativeStorageFallbackPath(false, "device"));
            Assert.StartsWith(Path.Combine("Parse", "_fallback"), platform.GetRelativeStorageFallbackPath(true, "device"));

            // The flag must already be true right after Application.Quit returns, so ProcessExit
            // has to be raised synchronously.
            bool exited = false;
            platform.ProcessExit += () => exited = true;
            Application.Quit();
            Assert.True(exited);
        }
    }
}
