// Stands in for the cloud document server's storage: one JSON file a document under the data folder.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace EvneDor.CloudDocument.DocumentHandler
{
    public class DocumentFileHandler
    {
        private readonly string m_Path;

        public DocumentFileHandler(string pDocumentName)
        {
            foreach (char lChar in Path.GetInvalidFileNameChars())
            {
                pDocumentName = pDocumentName.Replace(lChar, '_');
            }
            m_Path = Path.Combine(Path.Combine(Application.persistentDataPath, "CloudDocuments"), pDocumentName + ".json");
        }

        /// <summary>
        /// Null when nothing is stored.
        /// </summary>
        public Dictionary<string, object> Read()
        {
            if (!File.Exists(m_Path))
            {
                return null;
            }
            return MiniJSON.Json.Deserialize(File.ReadAllText(m_Path)) as Dictionary<string, object>;
        }

        public void Write(Dictionary<string, object> pData)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(m_Path));
            File.WriteAllText(m_Path, MiniJSON.Json.Serialize(pData));
        }
    }
}
