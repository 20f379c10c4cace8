/*
 * Reads medication names from an XML reference file in two steps. Load parses the file, selects
 * every Meds/Med/Name element and returns how many it found. Read then passes each trimmed name to
 * RefLoadedEvent subscribers, and a subscriber can halt the loop through the Stop flag.
 */
using System;
using System.Xml;
using System.Xml.Schema;

namespace Trakker.Model
{
    public class ReferenceFileEventArgs : EventArgs
    {
        public int CurrentRecord { get; set; }
        /// <summary>
        /// Set by a handler to end Read after the current record.
        /// </summary>
        public bool Stop { get; set; }
        public string Message { get; set; }
    }

    public class ReferenceFileParser
    {
        public event EventHandler<ReferenceFileEventArgs> RefLoadedEvent;

        private void ReportProgress(int i)
        {
            var eventArgs = new ReferenceFileEventArgs() { CurrentRecord = i };
            ReportProgress(eventArgs);
        }

        private void ReportProgress(ReferenceFileEventArgs args)
        {
            RefLoadedEvent?.Invoke(this, args);
        }

        private XmlDocument inputDocument;
        private XmlNodeList medNodes;


        /// <summary>
        /// The leading // matches Meds elements at any depth in the document.
        /// </summary>
        private const string NodeName = "//Meds/Med/Name";

        public ReferenceFileParser()
        {
        }

        public int? Load(string fileName)
        {
            try
            {
                inputDocument = new XmlDocument();
                // With no resolver, the document does not fetch external resources such as DTDs
                // while loading.
                inputDocument.XmlResolver = null;
                inputDocument.Load(fileName);
                medNodes = inputDocument.SelectNodes(NodeName);
                return medNodes.Count;
            }
            catch
            {
                // Any failure, such as a missing file or malformed XML, gives null instead of an
                // exception.
                return null;
            }
        }

        public void Read()
        {
            if (inputDocument == null || medNodes == null)
            {
                throw new ArgumentNullException("The XML file is either malformed or is not initialised. Have you called Load?");
            }

            // Each name goes to the handlers in document order, counting from 1. A handler that
            // sets Stop ends the reading.
            for (int i = 0; i < medNodes.Count; i++)
            {
                var eventArgs = new ReferenceFileEventArgs() { CurrentRecord = i + 1, Message = medNodes[i].InnerText.Trim() };
                ReportProgress(eventArgs);
                if (eventArgs.Stop)
                {
                    break;
                }
            }
        }
    }
}
