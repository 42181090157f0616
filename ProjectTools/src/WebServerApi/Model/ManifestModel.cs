/*
 * Defines the XML shape of a manifest: a files root holding repeated file elements with location,
 * name, update and size attributes. The byteSize, state and isChecked members have no attribute
 * mapping, so XmlSerializer writes them as child elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WebServerApi.Model
{
    [XmlRoot(ElementName = "files")]
    public class ManifestFiles
    {
        
        [XmlElement("file")]
        public List<ManifestFile> manifestFiles { get; set; }

      public ManifestFiles()
        {
            // The list starts empty rather than null, so an empty manifest still has a usable
            // list.
            manifestFiles = new List<ManifestFile>();
        }
    }

    [System.Serializable]
    public class ManifestFile
    {
        [XmlAttribute("location")]
        public string location { get; set; }
        [XmlAttribute("name")]
        public string name { get; set; }
        [XmlAttribute("update")]
        public string update { get; set; }
        /// <summary>
        /// The size is kept as the raw string; PostprocessFileSizes fills byteSize from it.
        /// </summary>
        [XmlAttribute("size")]
        public string size { get; set; }
        public float byteSize { get; set; }
        public ManifestFileState state { get; set; }

        /// <summary>
        /// Set by CompareManifests to mark entries that a main entry matched.
        /// </summary>
        public bool isChecked = false;

    }

    /// <summary>
    /// Tags assigned to diff entries by CompareManifests.
    /// </summary>
    public enum ManifestFileState
    {
        UPDATE,
        REMOVE,
        ADD
    }
}
