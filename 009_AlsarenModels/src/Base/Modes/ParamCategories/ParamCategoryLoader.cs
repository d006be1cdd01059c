/*
 * Reads a probe's category containers from an XML file named after the probe in the
 * ParameterCategories folder under the factory default path, and returns them keyed by application
 * id. A missing file yields an empty dictionary. Any exception while parsing is caught and logged
 * as a warning, and whatever was read up to that point is returned. Every category read is created
 * with Level System.
 */
using Alsaren.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Alsaren.Models.Base.Modes.ParamCategories
{
    class ParamCategoryLoader
    {
        public static Dictionary<string, List<ParamCategoryContainer>> LoadContainers(string probeName)
        {
            string containerLocation = Path.Combine(ServiceManager.FactoryDefaultPath, "ParameterCategories");

            string configFile = Path.Combine(containerLocation, $"{probeName}.xml");

            // Example: an Application with id X holding a CategoryContainer named M with one
            // Category of id c1 and preferred true yields key X mapped to one container for mode M
            // whose only category c1 is preferred, System and has an empty description.
            Dictionary<string, List<ParamCategoryContainer>> results =
                new Dictionary<string, List<ParamCategoryContainer>>();

            // With no resolver the parser fetches no external resources such as DTDs or entities.
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            if (AlsarenFile.Exists(configFile))
            {
                using (AlsarenFileStream fileStream = new AlsarenFileStream(configFile, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        doc.Load(fileStream);
                        // The root element must be named CategoryContainers; otherwise nothing is
                        // read.
                        XmlNode root = doc.SelectSingleNode("CategoryContainers");

                        if (root != null)
                        {
                            // Application elements are found at any depth below the root, not only
                            // as direct children.
                            XmlNodeList appNodes = root.SelectNodes(".//Application");

                            if (appNodes != null)
                            {
                                foreach (XmlNode appNode in appNodes)
                                {
                                    if (appNode.Attributes == null)
                                    {
                                        continue;
                                    }

                                    // An Application without an id attribute throws here, ending
                                    // the parse through the catch.
                                    string applicationId = appNode.Attributes["id"].Value;

                                    // A second Application with the same id makes Add throw and
                                    // ends the parse. The key is added with null first and
                                    // replaced by the list once its containers are read, so an
                                    // application cut off midway stays with a null list.
                                    results.Add(applicationId, null);

                                    XmlNodeList containerXmlNodes = appNode.SelectNodes(".//CategoryContainer");

                                    if (containerXmlNodes != null)
                                    {
                                        List<ParamCategoryContainer> containers = new List<ParamCategoryContainer>();

                                        foreach (XmlNode containerXmlNode in containerXmlNodes)
                                        {
                                            if (containerXmlNode.Attributes == null)
                                            {
                                                continue;
                                            }

                                            // A CategoryContainer without a name attribute throws
                                            // here.
                                            string modeName = containerXmlNode.Attributes["name"].Value;
                                            ParamCategoryContainer container =
                                                new ParamCategoryContainer(probeName, applicationId, modeName);

                                            XmlNodeList categoryXmlNodes = containerXmlNode.SelectNodes(".//Category");
                                            if (categoryXmlNodes != null)
                                            {
                                                foreach (XmlNode categoryXmlNode in categoryXmlNodes)
                                                {
                                                    if (categoryXmlNode.Attributes == null)
                                                    {
                                                        continue;
                                                    }

                                                    // id is required; description defaults to empty and
                                                    // preferred to false.
                                                    string categoryId = categoryXmlNode.Attributes["id"].Value;
                                                    string description = string.Empty;

                                                    if (categoryXmlNode.Attributes["description"] != null)
                                                    {
                                                        description = categoryXmlNode.Attributes["description"].Value;
                                                    }

                                                    bool preferred = false;
                                                    if (categoryXmlNode.Attributes["preferred"] != null)
                                                    {
                                                        // Convert.ToBoolean accepts true or false in any
                                                        // letter case with surrounding white space; other
                                                        // text throws FormatException and ends the parse.
                                                        preferred = Convert.ToBoolean(categoryXmlNode.Attributes["preferred"].Value);
                                                    }
                                                    // CreateCategory adds it to the container, skipping
                                                    // a repeated id within the same container; several
                                                    // categories may be read as preferred.
                                                    container.CreateCategory(categoryId, description, preferred, ParamCategoryLevel.System);
                                                }
                                            }
                                            containers.Add(container);
                                        }
                                        results[applicationId] = containers;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        Logger.WriteLineWarning("File {0} contains invalid format", configFile);
                    }

                }
            }

            return results;
        }

    }
}
