/*
 * Builds, compares and serializes XML manifests that list the files below a folder, with each
 * file's relative location, name, creation time and size. CreateActualAppManifest writes the same
 * element and attribute names that the model types map, so DeserializeCollection can read its
 * output. CompareManifests turns two manifests into a diff tagged ADD, UPDATE or REMOVE.
 * GetLocation turns an entry back into a path and rejects entries that leave the base folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using WebServerApi.Model;

namespace WebServerApi.Helpers
{
    public class ManifestHelper
    {
        public static string CreateActualAppManifest(string filePath)
        {
            try
            {
                // GetFiles throws if the folder does not exist; that error is logged and rethrown.
                // A folder with no files yields an empty string.
                DirectoryInfo checkedFiles = new DirectoryInfo(filePath);
                if (checkedFiles != null)
                {
                    FileInfo[] files = checkedFiles.GetFiles("*.*", SearchOption.AllDirectories);

                    if (files.Length > 0)
                    {

                        XmlDocument doc = new XmlDocument();
                        XmlNode rootNode = doc.CreateElement("files");
                        doc.AppendChild(rootNode);

                        for(int j = 0; j < files.Count(); j++)
                        {
                            XmlNode element = doc.CreateElement("file");

                            XmlAttribute attribute = doc.CreateAttribute("location");
                            // Every occurrence of filePath is removed from the directory name.
                            // Files in the root get an empty location, and "C:\base\sub" with
                            // filePath "C:\base" gives "\sub".
                            attribute.Value = files[j].DirectoryName.Replace(filePath, "");
                            element.Attributes.Append(attribute);

                            attribute = doc.CreateAttribute("name");
                            attribute.Value = files[j].Name;
                            element.Attributes.Append(attribute);

                            attribute = doc.CreateAttribute("update");
                            // This is the local creation time in a fixed day-first format.
                            // Manifests compare it as a string, so both sides must use this exact
                            // format.
                            attribute.Value = files[j].CreationTime.ToString("dd.MM.yyyy HH:mm:ss");
                            element.Attributes.Append(attribute);

                            attribute = doc.CreateAttribute("size");
                            // The size is the byte length as a decimal string.
                            attribute.Value = files[j].Length.ToString();
                            element.Attributes.Append(attribute);

                            rootNode.AppendChild(element);
                        }

                        StringWriter sw = new StringWriter();
                        XmlTextWriter tx = new XmlTextWriter(sw);
                        doc.WriteTo(tx);
                        return sw.ToString();
                    }
                    return "";
                }
                return "";
              }
            catch (Exception ex)
            {
                Logger.Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }

        /// <summary>
        /// Two manifests are identical when their counts match and every main entry has an entry in
        /// the other with equal location, name, size and update strings. Matches are not consumed,
        /// so one entry in the other manifest can satisfy several equal main entries.
        /// </summary>
        public static bool CheckIfManifestsIsIdentical (string mainManifest, string manifestForCompare)
        {
            try
            {
                ManifestFiles mainFiles = DeserializeCollection(mainManifest);
                ManifestFiles secondForCompare = DeserializeCollection(manifestForCompare);
                if (secondForCompare.manifestFiles.Count != mainFiles.manifestFiles.Count)
                    return false;

                for (int i = 0; i < mainFiles.manifestFiles.Count; i++)
                {
                    ManifestFile actualMainFile = mainFiles.manifestFiles[i];
                    var actualList = secondForCompare.manifestFiles.Where(x => x.location == actualMainFile.location && x.name == actualMainFile.name &&
                    x.size == actualMainFile.size && x.update == actualMainFile.update);
                    if (!actualList.Any())
                        return false;
                }
                
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }


        /// <summary>
        /// An entry from main that is missing from the other by location and name becomes ADD. One
        /// present but differing in size or update becomes UPDATE. Entries in the other that no
        /// main entry matched become REMOVE. Returns null rather than an empty manifest when
        /// nothing differs.
        /// </summary>
        public static string CompareManifests(string mainManifest, string manifestForCompare)
        {
            try
            {
                string serializedManifest = "";
                ManifestFiles manifestDif = new ManifestFiles();
                // Deserialization creates fresh entries with isChecked false, which the REMOVE
                // pass below relies on.
                ManifestFiles mainFiles = DeserializeCollection(mainManifest);
                ManifestFiles secondForCompare = DeserializeCollection(manifestForCompare);

                for(int i = 0; i < mainFiles.manifestFiles.Count; i++)
                {
                    ManifestFile actualMainFile = mainFiles.manifestFiles[i];
                    // This query is lazy, so each Any or ToList below evaluates it again.
                    var actualList = secondForCompare.manifestFiles.Where(x => x.location == actualMainFile.location && x.name == actualMainFile.name);

                    if (!actualList.Any())
                    {
                        actualMainFile.state = ManifestFileState.ADD;
                        manifestDif.manifestFiles.Add(actualMainFile);
                        continue;
                    }
                    
                    // Marks every match so the REMOVE pass skips it, even when the entry is
                    // unchanged.
                    actualList.ToList().ForEach(x => x.isChecked = true);

                    // The entry counts as UPDATE if any matching entry differs in size or in
                    // update time.
                    actualList = actualList.Where(x => x.size != actualMainFile.size || x.update != actualMainFile.update);

                    if (!actualList.Any())
                        continue;

                    actualMainFile.state = ManifestFileState.UPDATE;
                    manifestDif.manifestFiles.Add(actualMainFile);
                }

                // The query stays lazy. Since setting state does not change isChecked,
                // re-evaluating it still selects the same entries, and those same objects are
                // added to the diff.
                var existInSecondButNotInMainFiles = secondForCompare.manifestFiles.Where(x => x.isChecked == false);
                existInSecondButNotInMainFiles.ToList().ForEach(x => x.state = ManifestFileState.REMOVE);
                if (existInSecondButNotInMainFiles.Any())
                    manifestDif.manifestFiles.AddRange(existInSecondButNotInMainFiles);

                if (!manifestDif.manifestFiles.Any())
                    return null;

                serializedManifest = SerializeCollection(manifestDif);
                 
                return serializedManifest;
            }
            catch(Exception ex)
            {
                Logger.Log.Error(MethodBase.GetCurrentMethod(), string.Empty, "", ex, "");
                throw ex;
            }
        }

        /// <summary>
        /// Joins the base path, the optional location and the name with separators, and returns
        /// this joined string rather than the normalized one. It throws if the full path falls
        /// outside the base or equals the base itself. For example, base "C:\data", location ".."
        /// and name "x" resolve to "C:\x" and are rejected.
        /// </summary>
        public static string GetLocation(string basePath, ManifestFile manifest)
        {
            string otherLocation = string.IsNullOrEmpty(manifest.location) ? "" : manifest.location + Path.DirectorySeparatorChar;
            string location = basePath + Path.DirectorySeparatorChar + otherLocation + manifest.name;

            string fullBase = Path.GetFullPath(basePath + Path.DirectorySeparatorChar);
            string fullLocation = Path.GetFullPath(location);
            if (!fullLocation.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase) || fullLocation.Length == fullBase.Length)
                throw new ArgumentException("Manifest entry points outside of the base folder.", nameof(manifest));

            return location;
        }

        /// <summary>
        /// XmlWriter.Create with default settings writes an XML declaration. Because the target is
        /// a StringWriter, that declaration names UTF-16.
        /// </summary>
        public static string SerializeCollection(ManifestFiles manifest)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ManifestFiles));
            string xmlResult = "";

            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter))
                {
                    xmlSerializer.Serialize(xmlWriter, manifest);
                    xmlResult = textWriter.ToString();
                }
            }

            return xmlResult;
        }

        public static string SerializeItem(ManifestFile manifest)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ManifestFile));
            string xmlResult = "";

            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter))
                {
                    xmlSerializer.Serialize(xmlWriter, manifest);
                    xmlResult = textWriter.ToString();
                }
            }

            return xmlResult;
        }

        /// <summary>
        /// Malformed XML makes Deserialize throw InvalidOperationException.
        /// </summary>
        public static ManifestFiles DeserializeCollection(string xml)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(ManifestFiles));
         
            StringReader sr = new StringReader(xml);

            return (ManifestFiles)deserializer.Deserialize(sr);
        }

        public static ManifestFile DeserializeItem(string xml)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(ManifestFile));

            StringReader sr = new StringReader(xml);

            return (ManifestFile)deserializer.Deserialize(sr);
        }

        /// <summary>
        /// Fills byteSize in place from each size string and returns the same object. A missing or
        /// unparsable size gives 0, because TryParse sets its out value to 0 on failure.
        /// </summary>
        public static ManifestFiles PostprocessFileSizes (ManifestFiles manifest)
        {
            for(int i = 0; i < manifest.manifestFiles.Count(); i++)
            {
                var actualManifestFile = manifest.manifestFiles[i];
                float size = 0;
                float.TryParse(actualManifestFile.size, out size);
                actualManifestFile.byteSize = size; 
            }
            return manifest;
        }
    }
}
