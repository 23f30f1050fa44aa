/*
 * Round-trips the settings through the file in an empty settings folder. It also checks that Open
 * gives null, rather than defaults, when the file is missing or is not XML.
 */
using System;
using System.IO;
using NUnit.Framework;

namespace Briberen.Tests
{
    [TestFixture]
    public class IniTests
    {
        [SetUp]
        public void EmptySettingsFolder()
        {
            Helpers.UseEmptySettingsFolder();
        }

        [Test]
        public void SaveThenOpenGivesTheStoredSettings()
        {
            Ini ini = new Ini();
            ini.FormMainX = 10; ini.FormMainY = 20; ini.FormMainW = 558; ini.FormMainH = 268;
            ini.FormSubX = 1; ini.FormSubY = 2; ini.FormSubW = 3; ini.FormSubH = 4;
            ini.Sound = true;
            ini.Save();

            Ini read = new Ini().Open();
            Assert.IsNotNull(read);
            // All eight position fields are compared in one array, so a field saved into the wrong
            // slot fails.
            Assert.AreEqual(new[] { 10, 20, 558, 268, 1, 2, 3, 4 }, new[] { read.FormMainX, read.FormMainY,
                read.FormMainW, read.FormMainH, read.FormSubX, read.FormSubY, read.FormSubW, read.FormSubH });
            Assert.IsTrue(read.Sound);
        }

        [Test]
        public void OpenWithNoFileOrABadFileGivesNull()
        {
            Assert.IsNull(new Ini().Open());
            // Saving first creates the folder and file, so the next line can overwrite the file
            // with text that is not XML.
            new Ini().Save();
            File.WriteAllText(Helpers.SettingsFile, "not xml");
            Assert.IsNull(new Ini().Open());
        }
    }
}
