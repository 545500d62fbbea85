/*
 * Start-up checks: the application object is built and shut down, AutoOpenDoc runs on site.xml,
 * and ReadCadText fails or succeeds depending on whether its reader executable exists.
 */
using System;
using System.ComponentModel;
using System.IO;
using Autodesk.Revit.UI;
using Xunit;

namespace PridaLor.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The path is rooted without a drive letter, so it resolves on the drive of the current
        /// directory.
        /// </summary>
        const string Reader = "/E_二次开发文件/RevitSdk_Study/CadReadTest/CadReadTest/bin/Debug/CadReadTest.exe";

        [Fact]
        public void ApplicationIsCreatedWithEPPlusFromItsFolder()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            var app = new SydeTiaUI();
            Assert.Equal(Result.Succeeded, app.OnShutdown(new UIControlledApplication()));
        }

        [Fact]
        public void AutoOpenDocSucceedsWhenTheDocumentCannotBeOpened()
        {
            Autodesk.Revit.DB.Document doc;
            Assert.Equal(Result.Succeeded, RevitRun.Execute(new AutoOpenDoc(), RevitRun.Model("site.xml"), "", out doc));
        }

        [Fact]
        public void ReadCadTextStartsTheReader()
        {
            // The reader is first removed, so the command fails; after CadReadTest.exe is copied
            // from the output folder, the same run succeeds.
            Directory.CreateDirectory(Path.GetDirectoryName(Reader));
            File.Delete(Reader);
            Autodesk.Revit.DB.Document doc;
            Assert.Equal(Result.Failed, RevitRun.Execute(new ReadCadText(), RevitRun.Model("site.xml"), "", out doc));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CadReadTest.exe"), Reader, true);
            Assert.Equal(Result.Succeeded, RevitRun.Execute(new ReadCadText(), RevitRun.Model("site.xml"), "", out doc));
        }
    }
}
