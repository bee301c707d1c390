/*
 * Checks Liquid.Settings through ISettings: each preference is read back after it is written,
 * PropertyChanged is raised for each write, and the high resolution input option stays null until
 * its missing dependency is reported as available.
 */
using System.Collections.Generic;
using Liquid;
using UI.Interfaces;
using Xunit;

namespace LiquidApp.Tests
{
    /// <summary>
    /// The preferences as the app sees them: Liquid.Settings as its ISettings.
    /// </summary>
    public class PreferencesTests
    {
        [Fact]
        public void EachSettingIsWrittenAndReadBackWithPropertyChanged()
        {
            using Server server = Engine.NewServer();
            using var settings = new Settings(Engine.Bundle, new List<Dependency>(), server);
            ISettings prefs = settings;
            var changed = new List<string>();
            prefs.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

            // Two rounds, true then false, so every setting is written with both values.
            foreach (bool value in new[] { true, false })
            {
                prefs.Boarded = value;
                Assert.Equal(value, prefs.Boarded);
                prefs.CheckDepsEveryLaunch = value;
                Assert.Equal(value, prefs.CheckDepsEveryLaunch);
                prefs.ManualWiFiOptionInHome = value;
                Assert.Equal(value, prefs.ManualWiFiOptionInHome);
                prefs.CloseToSysTray = value;
                Assert.Equal(value, prefs.CloseToSysTray);
                prefs.RetinaModeEnabled = value;
                Assert.Equal(value, prefs.RetinaModeEnabled);
                prefs.GPUDiffEnabled = value;
                Assert.Equal(value, prefs.GPUDiffEnabled);
                prefs.HIDEnabled = value;
                Assert.Equal(value, prefs.HIDEnabled);
            }

            var once = new[] { "Boarded", "CheckDepsEveryLaunch", "ManualWiFiOptionInHome", "CloseToSysTray", "RetinaModeEnabled", "GPUDiffEnabled", "HIDEnabled" };
            // Seven settings written in two rounds give 14 notifications, one per write, with each
            // round in the order written.
            Assert.Equal(once.Length * 2, changed.Count);
            Assert.Equal(once, changed.GetRange(0, once.Length));
            Assert.Equal(once, changed.GetRange(once.Length, once.Length));
        }

        [Fact]
        public void HighResolutionInputIsNullWhileItsDependencyIsMissing()
        {
            using Server server = Engine.NewServer();
            var missing = new List<Dependency> { new Dependency { Description = "High resolution input", UseCase = "", Operation = Operation.Install } };
            using var settings = new Settings(Engine.Bundle, missing, server);

            // A pending Install for the dependency described as "High resolution input" leaves
            // HIDEnabled null; reporting a feature with that same text gives it a value.
            Assert.Null(settings.HIDEnabled);
            settings.OnNewFeatureAvailable("High resolution input");
            Assert.NotNull(settings.HIDEnabled);
        }
    }
}
