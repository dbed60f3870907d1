/*
 * Checks that the window App.xaml names as StartupUri was compiled into the assembly's
 * g.resources, where WPF stores each page under a lowercased .baml key.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using TDeliveryLogger.WorkingClass;
using Xunit;

namespace Tests.TDeliveryLogger
{
    public class StartTests
    {
        [Fact]
        public void TheWindowThatAppStartsIsAmongTheBuiltResources()
        {
            // Walks up four directories from the test output folder to reach the app project's
            // App.xaml.
            string appXaml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../003_TDeliveryLogger/src/App.xaml");
            string startupUri = XDocument.Load(appXaml).Root.Attribute("StartupUri").Value;

            using (var reader = new ResourceReader(typeof(AutoClass).Assembly.GetManifestResourceStream("TDeliveryLogger.g.resources")))
                Assert.Contains(Path.ChangeExtension(startupUri, ".baml").ToLowerInvariant(), reader.Cast<DictionaryEntry>().Select(e => (string)e.Key));
        }
    }
}
