using System;
using System.IO;
using System.Xml;

namespace vCloud.Windows.Helpers
{
    internal class OemHelper
    {
        public static bool IsOemVersion { get; private set; }

        public static Uri AppIcon { get; private set; }

        public static Uri SplashBackground { get; private set; }

        public static Uri LoginLogo { get; private set; }

        public static Uri WindowLogo { get; private set; }

        public static Uri MainToolBarLogo { get; private set; }

        public static Uri AboutLogo { get; private set; }

        public static string OemName { get; private set; }
        public static string Contact { get; private set; }

        public static string CopyRight { get; private set; }
        /// <summary>
        /// True only when OemName equals "vCarotid" exactly; OemName stays null when no OEM file
        /// was read, so this is then false.
        /// </summary>
        public static bool IsCarotid
        {
            get { return OemName == "vCarotid"; }
        }

        static OemHelper()
        {
            IsOemVersion = false;
            string oemFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OEM");
            if (!Directory.Exists(oemFolderPath))
                return;

            string oemFilePath = Path.Combine(oemFolderPath, "Oem.xml");
            if (!File.Exists(oemFilePath))
                return;

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(oemFilePath);
                XmlNode oemNode = xmlDoc.SelectSingleNode("Oem");
                if (oemNode == null || oemNode.Attributes == null)
                    return;

                // If the name attribute is absent the indexer yields null and reading Value
                // throws; the catch below swallows that, so IsOemVersion stays false.
                OemName = oemNode.Attributes["name"].Value;

                XmlNode contactNode = oemNode.SelectSingleNode("Contact");
                if (contactNode != null)
                {
                    Contact = contactNode.InnerText;
                }

                XmlNode copyRightNode = oemNode.SelectSingleNode("Copyright");
                if (copyRightNode != null)
                {
                    CopyRight = copyRightNode.InnerText;
                }

                string customImagesPath = Path.Combine(oemFolderPath, "Resources", "Images");

                AppIcon = new Uri(Path.Combine(customImagesPath, "AppIcon.png"));
                SplashBackground = new Uri(Path.Combine(customImagesPath, "SplashBackground.png"));
                LoginLogo = new Uri(Path.Combine(customImagesPath, "LoginLogo.png"));
                WindowLogo = new Uri(Path.Combine(customImagesPath, "WindowLogo.png"));
                MainToolBarLogo = new Uri(Path.Combine(customImagesPath, "MainToolBarLogo.png"));
                AboutLogo = new Uri(Path.Combine(customImagesPath, "AboutLogo.png"));
                // Assigned last, so it becomes true only after every property above has been set.
                IsOemVersion = true;
            }
            catch
            {
                // ignored
            }
        }
    }
}
