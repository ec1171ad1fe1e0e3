using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using CEActExtraction.Settings;
using CEActExtraction.Settings.ExtractionTypes;
using CECommon.Structures;
using EvtaNo.Settings;
using ImageMagick;

namespace EvtaNo.Example
{
    /// <summary>
    /// Does the workflow host's part for one run: loads the rule, imports the files, registers the
    /// locators, runs the Remover and prints the document tree.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: <settings.xml> <file>... [--ignore-errors] [--locator <guid>=<regex>]...");
                return 2;
            }

            // ImageMagick's native library is loaded before System.Drawing's: under Mono both bring
            // GLib, and Magick's own copy aborts the process once libgdiplus has loaded the system's.
            MagickNET.Initialize();

            try
            {
                var xml = new XmlDocument();
                xml.Load(args[0]);
                var settings = new RemovalSettings();
                settings.LoadFromXml(xml.DocumentElement, false);

                var process = new DocumentProcess();
                var files = new List<string>();
                for (int i = 1; i < args.Length; i++)
                {
                    if (args[i] == "--ignore-errors")
                    {
                        process.IgnoreErrorDocuments = true;
                    }
                    else if (args[i] == "--locator")
                    {
                        string[] locator = args[++i].Split(new[] { '=' }, 2);
                        LocatorsCollection.AddItemGlobal(new RegexLocator { Id = Guid.Parse(locator[0]), Expression = locator[1] }, false);
                    }
                    else
                    {
                        files.Add(Path.GetFullPath(args[i]));
                    }
                }
                process.Import("Import", files);

                using (var remover = new Remover(new ConsoleProgress(), process.ProcessId, CancellationToken.None))
                {
                    remover.Execute(process, settings, null);
                }

                process.Attachments.ForEach(doc => Print(doc, ""));
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                return 1;
            }
        }

        private static void Print(WorkflowDocument doc, string indent)
        {
            Console.WriteLine(indent + doc.Name + " [" + doc.DocumentState.State + "] " + doc.DocumentState.Note);
            foreach (Medium medium in doc.Media)
            {
                Console.WriteLine(indent + "  " + medium.FileName + ", removed pages: " + string.Join(",", medium.RemovedPages));
            }
            doc.Children.ForEach(child => Print(child, indent + "  "));
        }

        /// <summary>
        /// Prints each message at once, so messages keep their order.
        /// </summary>
        private class ConsoleProgress : IProgress<ProgressMessage>
        {
            public void Report(ProgressMessage value)
            {
                Console.WriteLine(value.Type + ": " + value.Message);
            }
        }
    }
}
