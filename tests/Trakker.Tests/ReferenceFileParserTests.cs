/*
 * Tests the reference file parser on small XML files written to the temp folder. Load returns the
 * number of names, or null for a missing or malformed file. Read raises RefLoadedEvent once per
 * name in file order, numbering records from one, until a handler sets Stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Trakker.Model;
using Xunit;

namespace Trakker.Tests
{
    public class ReferenceFileParserTests
    {
        private static string Write(string xml)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, xml);
            return file;
        }

        /// <summary>
        /// Three Med names, one padded with spaces, and an Other element whose Name must be
        /// skipped.
        /// </summary>
        private const string ThreeNames =
            "<Meds><Med><Name> Amoxicillin </Name></Med><Med><Name>Ibuprofen</Name></Med><Other><Name>Not a med</Name></Other><Med><Name>Paracetamol</Name></Med></Meds>";

        [Fact]
        public void ReadHandsOnEachNameInOrder()
        {
            var parser = new ReferenceFileParser();
            var read = new List<string>();
            parser.RefLoadedEvent += (s, e) => read.Add(e.CurrentRecord + ":" + e.Message);

            Assert.Equal(3, parser.Load(Write(ThreeNames)));
            parser.Read();

            // The padded name arrives trimmed, and the numbering runs 1 to 3.
            Assert.Equal(new[] { "1:Amoxicillin", "2:Ibuprofen", "3:Paracetamol" }, read);
        }

        [Fact]
        public void LoadGivesNullForAMalformedOrMissingFile()
        {
            Assert.Null(new ReferenceFileParser().Load(Write("<Meds><Med><Name>Open")));
            Assert.Null(new ReferenceFileParser().Load(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "none.xml")));
        }

        [Fact]
        public void ReadBeforeLoadThrows()
        {
            Assert.Throws<ArgumentNullException>(() => new ReferenceFileParser().Read());
        }

        [Fact]
        public void AHandlerThatSetsStopEndsTheReading()
        {
            var parser = new ReferenceFileParser();
            var read = new List<string>();
            parser.RefLoadedEvent += (s, e) =>
            {
                read.Add(e.Message);
                // Stop is set on record 2, so the third name is never raised.
                e.Stop = e.CurrentRecord == 2;
            };
            parser.Load(Write(ThreeNames));
            parser.Read();

            Assert.Equal(new[] { "Amoxicillin", "Ibuprofen" }, read);
        }
    }
}
