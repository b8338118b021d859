/*
 * Saves a settings object to a fresh registry path with cConfigRegistryHelper and loads it into a
 * new object. This checks that fields marked RegConfig, including an enum and a nested
 * RegConfigSubItem object, survive the round trip and that unmarked fields are left alone.
 */
using System;
using LORDALIX.Configuration;
using Xunit;

namespace F4SD.Tests.Base
{
    /// <summary>
    /// Default is an alias of Off, so both have the value 0.
    /// </summary>
    public enum TestMode { Off, Default = Off, Slow, Fast }

    public class TestSubSettings
    {
        [RegConfig] public int Retries = 3;
    }

    public class TestSettings
    {
        [RegConfig] public string ServerUrl = "";
        [RegConfig] public bool Enabled;
        [RegConfig] public TestMode Mode;
        [RegConfigSubItem] public TestSubSettings Sub = new TestSubSettings();
        public string NotStored = "kept";
    }

    public class SettingsTests
    {
        [Fact]
        public void RegistrySettingsAreSavedAndLoadedBack()
        {
            // A new GUID subkey ensures no values left by an earlier run can satisfy the asserts.
            var regPath = @"SOFTWARE\F4SD-Tests\" + Guid.NewGuid().ToString("N");
            var saved = new TestSettings { ServerUrl = "http://127.0.0.1:1", Enabled = true, Mode = TestMode.Fast, NotStored = "changed" };
            // A negative value differs from the initializer of 3, so it proves the sub item was
            // really saved and loaded.
            saved.Sub.Retries = -1;
            cConfigRegistryHelper.Save(regPath, saved);

            var loaded = new TestSettings();
            cConfigRegistryHelper.Load(regPath, loaded);

            Assert.Equal("http://127.0.0.1:1", loaded.ServerUrl);
            Assert.True(loaded.Enabled);
            Assert.Equal(TestMode.Fast, loaded.Mode);
            Assert.Equal(-1, loaded.Sub.Retries);
            // NotStored carries no RegConfig attribute, so the loaded object keeps its own
            // initializer rather than "changed".
            Assert.Equal("kept", loaded.NotStored);
        }
    }
}
