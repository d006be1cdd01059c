/*
 * Saves remote-diagnosis upload records as small XML files, loads them back, and reads or adds
 * name/value entries in an ExtraInfo XML string. Save builds an UploadInfo root element. It holds
 * the record's identifiers and an optional PatientInfo subtree, which can contain OB, UR and GYN
 * sections, and each optional value is written only when present. Load walks the same element
 * names back into objects, so any element added or renamed in Save must be matched in Load. Dates
 * and numbers are written in the invariant culture so a file saved under one locale loads under
 * another. GetAtrributeValue reads an entry from an ExtraInfo list, AddWorkOrderIdToXml appends a
 * WorkOrderId entry in the shape GetAtrributeValue expects, and no state is kept between calls.
 */
namespace Alsaren.Modules.RemoteDiagnosis
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;

    using Alsaren.Infrastructure;

    using Alsaren.vCloud.SDK.Lorvizo.Entities;

    #region RdUploadInfoUtility

    /// <summary>
    /// Remote diagnosis upload info utility
    /// </summary>
    internal class RdUploadInfoUtility
    {
        #region Public function

        /// <summary>
        /// Save upload info
        /// </summary>
        /// <param name="uploadInfo">uploadInfo object</param>
        /// <param name="filePath">file path</param>
        public static void Save(UploadInfo uploadInfo, string filePath)
        {
            // When ExamId is null or empty, the whole record is skipped. No file is written or
            // overwritten and nothing tells the caller, so a file already at filePath keeps its
            // earlier content.
            if (string.IsNullOrEmpty(uploadInfo.ExamId) == false)
            {
                // The tree is built detached in memory: root is created here but attached to the
                // document only just before saving, so nothing is written until every element has
                // been added.
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement root = xmlDoc.CreateElement("UploadInfo");
                // TerminalRecordId is optional and, when present, comes first under the root. When
                // it is missing, Load returns an empty string, so a missing id and an empty id
                // load back the same way.
                if (string.IsNullOrEmpty(uploadInfo.TerminalRecordId) == false)
                {
                    XmlElement terminalRecordIdElement = xmlDoc.CreateElement("TerminalRecordId");
                    terminalRecordIdElement.InnerText = uploadInfo.TerminalRecordId;
                    root.AppendChild(terminalRecordIdElement);
                }

                // The identifier elements from here to Application are written even when their
                // values are empty. Load finds each one by name, so their order in the file does
                // not matter to reading.
                XmlElement examIdElement = xmlDoc.CreateElement("ExamId");
                examIdElement.InnerText = uploadInfo.ExamId;
                root.AppendChild(examIdElement);
                
                XmlElement workOrderIdElement = xmlDoc.CreateElement("WorkOrderId");
                workOrderIdElement.InnerText = uploadInfo.WorkOrderId;
                root.AppendChild(workOrderIdElement);

                XmlElement accessionNumberElement = xmlDoc.CreateElement("AccessionNumber");
                accessionNumberElement.InnerText = uploadInfo.AccessionNumber;
                root.AppendChild(accessionNumberElement);

                XmlElement clipImageIdElement = xmlDoc.CreateElement("ClipImageId");
                clipImageIdElement.InnerText = uploadInfo.ClipImageId;
                root.AppendChild(clipImageIdElement);

                XmlElement movieElement = xmlDoc.CreateElement("Movie");
                // bool.ToString gives "True" or "False". Load reads it with bool.TryParse, which
                // ignores case, so the flag round-trips.
                movieElement.InnerText = uploadInfo.Movie.ToString();
                root.AppendChild(movieElement);

                XmlElement applicationElement = xmlDoc.CreateElement("Application");
                applicationElement.InnerText = uploadInfo.Application;
                root.AppendChild(applicationElement);


                // A null PatientInfo leaves out the whole subtree. Load then also returns a null
                // PatientInfo, so null round-trips.
                PatientInfo patientInfo = uploadInfo.PatientInfo;
                if (patientInfo != null)
                {
                    // Each patient child below is added only when it has a value. For example, a
                    // patient with only an id is saved as a PatientInfo element holding a single
                    // PatientId child, and Load leaves every other property at its default.
                    XmlElement patInfoElrment = xmlDoc.CreateElement("PatientInfo");
                    string patientId = patientInfo.PatientId;
                    if (string.IsNullOrEmpty(patientId) == false)
                    {
                        XmlElement patientIdElement = xmlDoc.CreateElement("PatientId");
                        patientIdElement.InnerText = patientId;
                        patInfoElrment.AppendChild(patientIdElement);
                    }

                    string firstName = patientInfo.FirstName;
                    if (string.IsNullOrEmpty(firstName) == false)
                    {
                        XmlElement firstNameElement = xmlDoc.CreateElement("FirstName");
                        firstNameElement.InnerText = firstName;
                        patInfoElrment.AppendChild(firstNameElement);
                    }

                    string lastName = patientInfo.LastName;
                    if (string.IsNullOrEmpty(lastName) == false)
                    {
                        XmlElement lastNameElement = xmlDoc.CreateElement("LastName");
                        lastNameElement.InnerText = lastName;
                        patInfoElrment.AppendChild(lastNameElement);
                    }

                    DateTime? birthday = patientInfo.Birthday;
                    if (birthday.HasValue)
                    {
                        XmlElement birthdayElement = xmlDoc.CreateElement("Birthday");
                        // In the invariant culture a DateTime is written as month/day/year with a
                        // 24-hour time to the second. Load parses it with the same culture, so day
                        // and month never swap on other locales, but fractional seconds are not
                        // kept.
                        birthdayElement.InnerText = birthday.Value.ToString(CultureInfo.InvariantCulture);
                        patInfoElrment.AppendChild(birthdayElement);
                    }

                    bool? isMale = patientInfo.IsMale;
                    if (isMale.HasValue)
                    {
                        XmlElement isMaleElement = xmlDoc.CreateElement("IsMale");
                        // With the invariant culture, bool.ToString still gives "True" or "False".
                        // Load reads it with the strict bool.Parse.
                        isMaleElement.InnerText = isMale.Value.ToString(CultureInfo.InvariantCulture);
                        patInfoElrment.AppendChild(isMaleElement);
                    }

                    double? weight = patientInfo.Weight;
                    if (weight.HasValue)
                    {
                        XmlElement weightElement = xmlDoc.CreateElement("Weight");
                        // The invariant culture always uses '.' as the decimal separator. For
                        // example, a weight of 72.5 is written "72.5" even on a machine that would
                        // show "72,5", and Load parses it with the same culture.
                        weightElement.InnerText = weight.Value.ToString(CultureInfo.InvariantCulture);
                        patInfoElrment.AppendChild(weightElement);
                    }

                    double? height = patientInfo.Height;
                    if (height.HasValue)
                    {
                        XmlElement heightElement = xmlDoc.CreateElement("Height");
                        heightElement.InnerText = height.Value.ToString(CultureInfo.InvariantCulture);
                        patInfoElrment.AppendChild(heightElement);
                    }

                    // The OB section is written only when present. Its element is appended even
                    // when none of its fields has a value, so Load then creates an empty
                    // PatientOBInfo rather than leaving it null.
                    if (patientInfo.PatientObInfo != null)
                    {
                        PatientOBInfo patientObInfo = patientInfo.PatientObInfo;
                        XmlElement patObInfoElrment = xmlDoc.CreateElement("PatientObInfo");
                        DateTime? bbt = patientObInfo.BBT;
                        if (bbt.HasValue)
                        {
                            XmlElement bbtElement = xmlDoc.CreateElement("BBT");
                            bbtElement.InnerText = bbt.Value.ToString(CultureInfo.InvariantCulture);
                            patObInfoElrment.AppendChild(bbtElement);
                        }

                        DateTime? dueDate = patientObInfo.EstimateDueDate;
                        if (dueDate.HasValue)
                        {
                            XmlElement dueDateElement = xmlDoc.CreateElement("EstimateDueDate");
                            dueDateElement.InnerText = dueDate.Value.ToString(CultureInfo.InvariantCulture);
                            patObInfoElrment.AppendChild(dueDateElement);
                        }

                        int? fetusNumber = patientObInfo.FetusNumber;
                        if (fetusNumber.HasValue)
                        {
                            XmlElement fetusNumberElement = xmlDoc.CreateElement("FetusNumber");
                            fetusNumberElement.InnerText = fetusNumber.Value.ToString(CultureInfo.InvariantCulture);
                            patObInfoElrment.AppendChild(fetusNumberElement);
                        }

                        int? gestationalAge = patientObInfo.GestationalAge;
                        if (gestationalAge.HasValue)
                        {
                            XmlElement gestationalAgeElement = xmlDoc.CreateElement("GestationalAge");
                            gestationalAgeElement.InnerText = gestationalAge.Value.ToString(CultureInfo.InvariantCulture);
                            patObInfoElrment.AppendChild(gestationalAgeElement);
                        }

                        int? origin = patientObInfo.GestationalAgeOrigin;
                        if (origin.HasValue)
                        {
                            XmlElement originElement = xmlDoc.CreateElement("GestationalAgeOrigin");
                            originElement.InnerText = origin.Value.ToString(CultureInfo.InvariantCulture);
                            patObInfoElrment.AppendChild(originElement);
                        }

                        int? ab = patientObInfo.AB;
                        if (ab.HasValue)
                        {
                            XmlElement abElement = xmlDoc.CreateElement("AB");
                            abElement.InnerText = ab.Value.ToString(CultureInfo.InvariantCulture);
                            patObInfoElrment.AppendChild(abElement);
                        }

                        // Ectopic is checked only against null, unlike the patient strings above,
                        // which use IsNullOrEmpty. An empty string is therefore saved as an empty
                        // element and loads back as an empty string, not null.
                        string ectopic = patientObInfo.Ectopic;
                        if (ectopic != null)
                        {
                            XmlElement ectopicElement = xmlDoc.CreateElement("Ectopic");
                            ectopicElement.InnerText = ectopic;
                            patObInfoElrment.AppendChild(ectopicElement);
                        }

                        int? gravida = patientObInfo.Gravida;
                        if (gravida.HasValue)
                        {
                            XmlElement gravidaElement = xmlDoc.CreateElement("Gravida");
                            gravidaElement.InnerText = gravida.Value.ToString(CultureInfo.InvariantCulture);
                            patObInfoElrment.AppendChild(gravidaElement);
                        }

                        DateTime? lmp = patientObInfo.LMP;
                        if (lmp.HasValue)
                        {
                            XmlElement lmpElement = xmlDoc.CreateElement("LMP");
                            lmpElement.InnerText = lmp.Value.ToString(CultureInfo.InvariantCulture);
                            patObInfoElrment.AppendChild(lmpElement);
                        }

                        int? para = patientObInfo.Para;
                        if (para.HasValue)
                        {
                            XmlElement paraElement = xmlDoc.CreateElement("Para");
                            paraElement.InnerText = para.Value.ToString(CultureInfo.InvariantCulture);
                            patObInfoElrment.AppendChild(paraElement);
                        }

                        // The OB element is appended only after all its children. Inside
                        // PatientInfo the order is the scalar fields, then OB, then UR, then GYN.
                        patInfoElrment.AppendChild(patObInfoElrment);
                    }

                    // The UR section follows the same rule: it is written only when not null, and
                    // it is kept as an element even with no values inside.
                    if (patientInfo.PatientUrInfo != null)
                    {
                        PatientURInfo patientUrInfo = patientInfo.PatientUrInfo;
                        XmlElement patUrInfoElement = xmlDoc.CreateElement("PatientUrInfo");
                        double? psa = patientUrInfo.PSA;
                        if (psa.HasValue)
                        {
                            XmlElement psaElement = xmlDoc.CreateElement("PSA");
                            psaElement.InnerText = psa.Value.ToString(CultureInfo.InvariantCulture);
                            patUrInfoElement.AppendChild(psaElement);
                        }

                        double? coefficient = patientUrInfo.PPSACoefficient;
                        if (coefficient.HasValue)
                        {
                            XmlElement coefficientElement = xmlDoc.CreateElement("PPSACoefficient");
                            coefficientElement.InnerText = coefficient.Value.ToString(CultureInfo.InvariantCulture);
                            patUrInfoElement.AppendChild(coefficientElement);
                        }

                        patInfoElrment.AppendChild(patUrInfoElement);
                    }

                    // GYN uses the element names AB, Ectopic, Gravida, LMP and Para, which OB also
                    // uses. They stay separate because Load looks each one up relative to its own
                    // section element.
                    if (patientInfo.PatientGynInfo != null)
                    {
                        PatientGYNInfo patientGynInfo = patientInfo.PatientGynInfo;
                        XmlElement patGynInfoElement = xmlDoc.CreateElement("PatientGynInfo");
                        int? ab = patientGynInfo.AB;
                        if (ab.HasValue)
                        {
                            XmlElement abElement = xmlDoc.CreateElement("AB");
                            abElement.InnerText = ab.Value.ToString(CultureInfo.InvariantCulture);
                            patGynInfoElement.AppendChild(abElement);
                        }

                        string ectopic = patientGynInfo.Ectopic;
                        if (ectopic != null)
                        {
                            XmlElement ectopicElement = xmlDoc.CreateElement("Ectopic");
                            ectopicElement.InnerText = ectopic;
                            patGynInfoElement.AppendChild(ectopicElement);
                        }

                        int? gravida = patientGynInfo.Gravida;
                        if (gravida.HasValue)
                        {
                            XmlElement gravidaElement = xmlDoc.CreateElement("Gravida");
                            gravidaElement.InnerText = gravida.Value.ToString(CultureInfo.InvariantCulture);
                            patGynInfoElement.AppendChild(gravidaElement);
                        }

                        DateTime? lmp = patientGynInfo.LMP;
                        if (lmp.HasValue)
                        {
                            XmlElement lmpElement = xmlDoc.CreateElement("LMP");
                            lmpElement.InnerText = lmp.Value.ToString(CultureInfo.InvariantCulture);
                            patGynInfoElement.AppendChild(lmpElement);
                        }

                        int? para = patientGynInfo.Para;
                        if (para.HasValue)
                        {
                            XmlElement paraElement = xmlDoc.CreateElement("Para");
                            paraElement.InnerText = para.Value.ToString(CultureInfo.InvariantCulture);
                            patGynInfoElement.AppendChild(paraElement);
                        }

                        patInfoElrment.AppendChild(patGynInfoElement);
                    }

                    // PatientInfo is placed after Application. A PatientInfo with no values still
                    // becomes an empty element, which Load turns into a PatientInfo object with
                    // default properties.
                    root.AppendChild(patInfoElrment);
                }

                // The root is attached last, and then Save writes the file, replacing any existing
                // one. Errors from writing, such as a bad path or denied access, are not caught
                // here and reach the caller, unlike in Load.
                xmlDoc.AppendChild(root);
                xmlDoc.Save(filePath);
            }
        }

        /// <summary>
        /// Load Upload Info
        /// </summary>
        /// <param name="filePath">file path</param>
        /// <returns>UploadInfo object</returns>
        public static UploadInfo Load(string filePath)
        {
            // A missing file returns null without logging anything.
            if (File.Exists(filePath))
            {
                try
                {
                    // The whole file is read into memory before parsing, so the file is already
                    // closed while the XML is being parsed.
                    using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(filePath)))
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        // With no resolver, external references in the file, such as a DTD or
                        // external entity, are not fetched during loading.
                        xmlDoc.XmlResolver = null;
                        xmlDoc.Load(stream);
                        // SelectSingleNode with a bare name, called on the document, matches only
                        // a root element of that name. When the root has any other name, the
                        // method skips the parsing and returns null without logging.
                        XmlNode node = xmlDoc.SelectSingleNode("UploadInfo");
                        if (node != null)
                        {
                            // Each top-level string starts as an empty string, so a missing
                            // element gives "" rather than null to the UploadInfo constructor.
                            string examId = string.Empty;
                            XmlNode examIdNode = node.SelectSingleNode("ExamId");
                            if (examIdNode != null)
                            {
                                examId = examIdNode.InnerText;
                            }

                            string workOrderId = string.Empty;
                            XmlNode workOrderIdNode = node.SelectSingleNode("WorkOrderId");
                            if (workOrderIdNode != null)
                            {
                                workOrderId = workOrderIdNode.InnerText;
                            }

                            string accessionNumber = string.Empty;
                            XmlNode accessionNumberNode = node.SelectSingleNode("AccessionNumber");
                            if (accessionNumberNode != null)
                            {
                                accessionNumber = accessionNumberNode.InnerText;
                            }

                            string clipImageId = string.Empty;
                            XmlNode clipImageIdNode = node.SelectSingleNode("ClipImageId");
                            if (clipImageIdNode != null)
                            {
                                clipImageId = clipImageIdNode.InnerText;
                            }

                            bool movie = false;
                            XmlNode movieNode = node.SelectSingleNode("Movie");
                            if (movieNode != null)
                            {
                                // TryParse sets movie to false when the text is not a boolean, so
                                // a malformed Movie value does not fail the load the way a bad
                                // patient field does.
                                bool.TryParse(movieNode.InnerText, out movie);
                            }

                            string application = string.Empty;
                            XmlNode applicationNode = node.SelectSingleNode("Application");
                            if (applicationNode != null)
                            {
                                application = applicationNode.InnerText;
                            }

                            string terminalRecordId = string.Empty;
                            XmlNode terminalRecordIdNode = node.SelectSingleNode("TerminalRecordId");
                            if (terminalRecordIdNode != null)
                            {
                                terminalRecordId = terminalRecordIdNode.InnerText;
                            }

                            // patientInfo stays null when the file has no PatientInfo element,
                            // which matches how Save handles a null PatientInfo.
                            PatientInfo patientInfo = null;
                            XmlNode patInfoNode = node.SelectSingleNode("PatientInfo");
                            if (patInfoNode != null)
                            {
                                patientInfo = new PatientInfo();
                                XmlNode patientIdNode = patInfoNode.SelectSingleNode("PatientId");
                                if (patientIdNode != null)
                                {
                                    patientInfo.PatientId = patientIdNode.InnerText;
                                }

                                XmlNode firstNameNode = patInfoNode.SelectSingleNode("FirstName");
                                if (firstNameNode != null)
                                {
                                    patientInfo.FirstName = firstNameNode.InnerText;
                                }

                                XmlNode lastNameNode = patInfoNode.SelectSingleNode("LastName");
                                if (lastNameNode != null)
                                {
                                    patientInfo.LastName = lastNameNode.InnerText;
                                }

                                XmlNode birthdayNode = patInfoNode.SelectSingleNode("Birthday");
                                if (birthdayNode != null)
                                {
                                    // The patient fields use strict Parse. A malformed date, bool
                                    // or number throws, and the catch below turns that into a null
                                    // result for the whole record instead of dropping just that
                                    // field.
                                    patientInfo.Birthday = DateTime.Parse(birthdayNode.InnerText, CultureInfo.InvariantCulture);
                                }

                                XmlNode isMaleNode = patInfoNode.SelectSingleNode("IsMale");
                                if (isMaleNode != null)
                                {
                                    patientInfo.IsMale = bool.Parse(isMaleNode.InnerText);
                                }

                                XmlNode weightNode = patInfoNode.SelectSingleNode("Weight");
                                if (weightNode != null)
                                {
                                    patientInfo.Weight = double.Parse(weightNode.InnerText, CultureInfo.InvariantCulture);
                                }

                                XmlNode heightNode = patInfoNode.SelectSingleNode("Height");
                                if (heightNode != null)
                                {
                                    patientInfo.Height = double.Parse(heightNode.InnerText, CultureInfo.InvariantCulture);
                                }

                                // The OB object is created whenever its element exists, even when
                                // the element is empty. Any child that is missing keeps the
                                // object's default value.
                                XmlNode patientObInfoNode = patInfoNode.SelectSingleNode("PatientObInfo");
                                if (patientObInfoNode != null)
                                {
                                    patientInfo.PatientObInfo = new PatientOBInfo();
                                    XmlNode bbtNode = patientObInfoNode.SelectSingleNode("BBT");
                                    if (bbtNode != null)
                                    {
                                        patientInfo.PatientObInfo.BBT = DateTime.Parse(bbtNode.InnerText, CultureInfo.InvariantCulture);
                                    }

                                    XmlNode dueDateNode = patientObInfoNode.SelectSingleNode("EstimateDueDate");
                                    if (dueDateNode != null)
                                    {
                                        patientInfo.PatientObInfo.EstimateDueDate = DateTime.Parse(dueDateNode.InnerText, CultureInfo.InvariantCulture);
                                    }

                                    XmlNode fetusNumberNode = patientObInfoNode.SelectSingleNode("FetusNumber");
                                    if (fetusNumberNode != null)
                                    {
                                        patientInfo.PatientObInfo.FetusNumber = int.Parse(fetusNumberNode.InnerText);
                                    }

                                    XmlNode gestationalAgeNode = patientObInfoNode.SelectSingleNode("GestationalAge");
                                    if (gestationalAgeNode != null)
                                    {
                                        patientInfo.PatientObInfo.GestationalAge = int.Parse(gestationalAgeNode.InnerText);
                                    }

                                    XmlNode originNode = patientObInfoNode.SelectSingleNode("GestationalAgeOrigin");
                                    if (originNode != null)
                                    {
                                        patientInfo.PatientObInfo.GestationalAgeOrigin = int.Parse(originNode.InnerText);
                                    }

                                    XmlNode abNode = patientObInfoNode.SelectSingleNode("AB");
                                    if (abNode != null)
                                    {
                                        patientInfo.PatientObInfo.AB = int.Parse(abNode.InnerText);
                                    }

                                    XmlNode ectopicNode = patientObInfoNode.SelectSingleNode("Ectopic");
                                    if (ectopicNode != null)
                                    {
                                        patientInfo.PatientObInfo.Ectopic = ectopicNode.InnerText;
                                    }

                                    XmlNode gravidaNode = patientObInfoNode.SelectSingleNode("Gravida");
                                    if (gravidaNode != null)
                                    {
                                        patientInfo.PatientObInfo.Gravida = int.Parse(gravidaNode.InnerText);
                                    }

                                    XmlNode lmpNode = patientObInfoNode.SelectSingleNode("LMP");
                                    if (lmpNode != null)
                                    {
                                        patientInfo.PatientObInfo.LMP = DateTime.Parse(lmpNode.InnerText, CultureInfo.InvariantCulture);
                                    }

                                    XmlNode paraNode = patientObInfoNode.SelectSingleNode("Para");
                                    if (paraNode != null)
                                    {
                                        patientInfo.PatientObInfo.Para = int.Parse(paraNode.InnerText);
                                    }
                                }

                                // The UR section is read only when its element exists, using the
                                // same invariant-culture parsing of doubles that Save used to
                                // write them.
                                XmlNode patientUrInfoNode = patInfoNode.SelectSingleNode("PatientUrInfo");
                                if (patientUrInfoNode != null)
                                {
                                    patientInfo.PatientUrInfo = new PatientURInfo();
                                    XmlNode psaNode = patientUrInfoNode.SelectSingleNode("PSA");
                                    if (psaNode != null)
                                    {
                                        patientInfo.PatientUrInfo.PSA = double.Parse(psaNode.InnerText, CultureInfo.InvariantCulture);
                                    }

                                    XmlNode coefficientNode = patientUrInfoNode.SelectSingleNode("PPSACoefficient");
                                    if (coefficientNode != null)
                                    {
                                        patientInfo.PatientUrInfo.PPSACoefficient = double.Parse(coefficientNode.InnerText, CultureInfo.InvariantCulture);
                                    }
                                }

                                XmlNode patientGynInfoNode = patInfoNode.SelectSingleNode("PatientGynInfo");
                                if (patientGynInfoNode != null)
                                {
                                    patientInfo.PatientGynInfo = new PatientGYNInfo();
                                    // The lookups here are relative to the GYN element, so the OB
                                    // children with the same names are never picked up.
                                    XmlNode abNode = patientGynInfoNode.SelectSingleNode("AB");
                                    if (abNode != null)
                                    {
                                        patientInfo.PatientGynInfo.AB = int.Parse(abNode.InnerText);
                                    }

                                    XmlNode ectopicNode = patientGynInfoNode.SelectSingleNode("Ectopic");
                                    if (ectopicNode != null)
                                    {
                                        patientInfo.PatientGynInfo.Ectopic = ectopicNode.InnerText;
                                    }

                                    XmlNode gravidaNode = patientGynInfoNode.SelectSingleNode("Gravida");
                                    if (gravidaNode != null)
                                    {
                                        patientInfo.PatientGynInfo.Gravida = int.Parse(gravidaNode.InnerText);
                                    }

                                    XmlNode lmpNode = patientGynInfoNode.SelectSingleNode("LMP");
                                    if (lmpNode != null)
                                    {
                                        patientInfo.PatientGynInfo.LMP = DateTime.Parse(lmpNode.InnerText, CultureInfo.InvariantCulture);
                                    }

                                    XmlNode paraNode = patientGynInfoNode.SelectSingleNode("Para");
                                    if (paraNode != null)
                                    {
                                        patientInfo.PatientGynInfo.Para = int.Parse(paraNode.InnerText);
                                    }
                                }
                            }

                            // The constructor takes its arguments in a different order from the
                            // elements in the file: application comes before terminalRecordId, and
                            // clipImageId and movie come last. Keep this order when adding fields.
                            return new UploadInfo(examId, workOrderId, accessionNumber, application, terminalRecordId, patientInfo, clipImageId, movie);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while reading or parsing is logged, and the method returns
                    // null. This covers I/O errors, malformed XML and bad field values, so callers
                    // cannot tell a corrupt file from a missing one.
                    Logger.WriteLineError("Load uploadInfo error: {0}", ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up an entry in an ExtraInfo element whose direct children carry name and value
        /// attributes; the child element's own name is not checked. It returns the value of the
        /// first child whose name attribute matches, using an ordinal, case-sensitive comparison.
        /// It returns an empty string when nothing matches, when the root is not ExtraInfo, or on
        /// any error, so an entry with an empty value looks the same as no entry.
        /// </summary>
        public static string GetAtrributeValue(string xml, string name)
        {
            try
            {
                // A null xml makes StringReader throw ArgumentNullException. The catch below logs
                // it and the method returns an empty string.
                XmlReader reader = XmlReader.Create(new StringReader(xml));
                XDocument doc = XDocument.Load(reader, LoadOptions.PreserveWhitespace);
                XElement root = doc.Element("ExtraInfo");
                if (root == null) return string.Empty;

                // Children missing either attribute are skipped without error. For example, for an
                // ExtraInfo holding one Info child with name "WorkOrderId" and value "W7", the
                // name "WorkOrderId" returns "W7" and "workorderid" returns "".
                foreach (XElement element in root.Elements())
                {
                    XAttribute nameAttr = element.Attribute("name");
                    XAttribute valueAttr = element.Attribute("value");
                    if (nameAttr != null && valueAttr != null)
                    {
                        if (nameAttr.Value == name)
                        {
                            return valueAttr.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("GetAtrributeValue exception:{0}", ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Appends an Info child with name WorkOrderId to an ExtraInfo root, in the shape
        /// GetAtrributeValue reads. Unlike that method, this one catches nothing, so malformed or
        /// null xml throws to the caller.
        /// </summary>
        public static string AddWorkOrderIdToXml(string xml, string workOrderId)
        {
            XmlReader reader = XmlReader.Create(new StringReader(xml));
            XDocument doc = XDocument.Load(reader, LoadOptions.PreserveWhitespace);
            XElement root = doc.Element("ExtraInfo");
            if (root != null)
            {
                // Nothing checks for an existing WorkOrderId entry. Calling this twice adds two
                // entries, and GetAtrributeValue then returns the first one added. A null
                // workOrderId makes the XAttribute constructor throw ArgumentNullException.
                root.Add(new XElement("Info", new XAttribute("name", "WorkOrderId"), new XAttribute("value", workOrderId)));
                // Only the root element is serialized, so any XML declaration in the input does
                // not appear in the returned string.
                return root.ToString();
            }

            // When the root is not ExtraInfo, the input is returned unchanged, and the caller gets
            // no sign that the id was not added.
            return xml;
        }
        #endregion Public function
    }
    #endregion RdUploadInfoUtility
}
