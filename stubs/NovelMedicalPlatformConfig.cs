// Stand-in for the host platform's configuration: NovelMedicalPlatformConfig.xml in the program's folder, read once.
using System;
using System.IO;
using System.Xml.Linq;

namespace NovelMedicalPlatformConfigNS
{
    public class NovelMedicalPlatformConfig
    {
        static readonly Lazy<NovelMedicalPlatformConfig> instance = new Lazy<NovelMedicalPlatformConfig>(() => new NovelMedicalPlatformConfig());

        readonly XElement root;

        NovelMedicalPlatformConfig()
        {
            root = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NovelMedicalPlatformConfig.xml")).Root;
        }

        public static NovelMedicalPlatformConfig Instance()
        {
            return instance.Value;
        }

        /// <summary>
        /// Walks the element names of path, split on '\', below the root element; null where an element or the attribute is missing.
        /// </summary>
        public string GetAttributeValue(string path, string attribute)
        {
            XElement element = root;
            foreach (string name in path.Split('\\'))
            {
                element = element.Element(name);
                if (element == null)
                    return null;
            }
            return (string)element.Attribute(attribute);
        }
    }
}
