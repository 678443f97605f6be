/*
 * Saves and loads a list of cutting process descriptions as an XML file. WriteXml builds a
 * TechnologyXml root holding a PlasmaTechnologies group and an OxyFuelTechnologies group, puts
 * each process in one group by its ProcessType, and turns its properties into string attributes.
 * ReadXml loads a file and passes the document to XmlDocumentToProcessDescrList, which walks the
 * plasma group and then the oxy-fuel group. It builds a new PlasmaProcessDescr from each element's
 * attributes, with per-field defaults, and numbers them through the instance's ID property. A
 * shared instance is reached through Instance, but the public constructor also allows separate
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Windows;


namespace ZennoRix.PlasmaProc
{
    public class XMLOperations
    {
        /// <summary>
        /// Backs ID, which the reader uses as a running counter. It is reset to 1 at the start of
        /// every conversion, so after a read the IDs run from 1 to n across both groups.
        /// </summary>
        private int _ID;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// Writes both group elements even when they are empty, so the reader always finds the same
        /// layout. A process whose ProcessType is neither Plasma nor OxyFuel is left out of the
        /// file. A null list throws at processes.Count, and the catch passes every exception on
        /// unchanged.
        /// </summary>
        public void WriteXml(string a_filename, List<PlasmaProcessDescr> processes)
        {
            try
            {
                XmlDocument doc = new XmlDocument();

                XmlDeclaration xmldecl;
                // The declared encoding matches the Encoding.Unicode (UTF-16) writer opened below.
                xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-16", null);
                XmlElement root = doc.CreateElement("TechnologyXml");

                // DocumentElement is still null here, and InsertBefore with a null reference node
                // appends at the end of the empty document, so the declaration ends up ahead of
                // the root appended next.
                doc.InsertBefore(xmldecl, doc.DocumentElement);
                doc.AppendChild(root);

                XmlElement plTechGroup = doc.CreateElement("PlasmaTechnologies");
                XmlElement oxTechGroup = doc.CreateElement("OxyFuelTechnologies");

                if (processes.Count > 0)
                {
                    foreach (PlasmaProcessDescr process in processes)
                    {
                        if (process.ProcessType == ProcessType.Plasma)
                        {
                            XmlElement element = doc.CreateElement("Technology");
                            // The helper sets attributes on the element it is given and returns
                            // that same element, so this assignment does not swap in a new node.
                            element = PlasmaToXmlElement(element, process);
                            plTechGroup.AppendChild(element);
                        }
                        else if (process.ProcessType == ProcessType.OxyFuel)
                        {
                            XmlElement element = doc.CreateElement("Technology");
                            element = OxyFuelToXmlElement(element, process);
                            oxTechGroup.AppendChild(element);
                        }
                    }
                }

                root.AppendChild(plTechGroup);
                root.AppendChild(oxTechGroup);

                // Passing false overwrites an existing file rather than appending to it.
                using (StreamWriter sw = new StreamWriter(a_filename, false, Encoding.Unicode))
                {
                    doc.Save(sw);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the plasma field set, which the plasma branch of the reader reads back name for
        /// name. Numbers go through ToString() in the current culture, and the reader's Convert
        /// calls also use the current culture, so a file reads back correctly only where both sides
        /// share the same number format.
        /// </summary>
        private XmlElement PlasmaToXmlElement(XmlElement e, PlasmaProcessDescr process)
        {
            e.SetAttribute("Name", process.Name);
            e.SetAttribute("ProcessType", process.ProcessType.ToString());
            e.SetAttribute("FeedRate", process.FeedRate.ToString());
            e.SetAttribute("PierceHeight", process.PierceHeight.ToString());
            e.SetAttribute("PierceDelay", process.PierceDelay.ToString());
            e.SetAttribute("CuttingHeight", process.CuttingHeight.ToString());
            e.SetAttribute("JumpHeight", process.JumpHeight.ToString());
            e.SetAttribute("MovesHeight", process.MovesHeight.ToString());
            e.SetAttribute("PlungeFeed", process.PlungeFeed.ToString());
            e.SetAttribute("ProbingDistance", process.ProbingDistance.ToString());
            e.SetAttribute("TipHeight", process.TipHeight.ToString());
            e.SetAttribute("CuttingVoltage", process.CuttingVoltage.ToString());
            e.SetAttribute("SafetyVoltDiff", process.SafetyVoltDiff.ToString());
            e.SetAttribute("ArcOkDelayAfter", process.ArcOkDelayAfter.ToString());
            e.SetAttribute("RegFeedMin", process.RegFeedMin.ToString());
            e.SetAttribute("RegLowerLimit", process.RegLowerLimit.ToString());
            e.SetAttribute("RegUpperLimit", process.RegUpperLimit.ToString());
            e.SetAttribute("THCSpeed", process.THCSpeed.ToString());
            e.SetAttribute("VoltageDivider", process.VoltageDivider.ToString());

            return e;
        }

        /// <summary>
        /// Differs from the plasma set: it writes PreheatTime, PreheatHeight and HasExternalAxisZ,
        /// and leaves out JumpHeight, the voltage fields, ArcOkDelayAfter and VoltageDivider. It
        /// matches what the oxy-fuel branch of the reader expects.
        /// </summary>
        private XmlElement OxyFuelToXmlElement(XmlElement e, PlasmaProcessDescr process)
        {
            e.SetAttribute("Name", process.Name);
            e.SetAttribute("ProcessType", process.ProcessType.ToString());
            e.SetAttribute("FeedRate", process.FeedRate.ToString());
            e.SetAttribute("PierceHeight", process.PierceHeight.ToString());
            e.SetAttribute("PierceDelay", process.PierceDelay.ToString());
            e.SetAttribute("CuttingHeight", process.CuttingHeight.ToString());
            e.SetAttribute("PreheatTime", process.PreheatTime.ToString());
            e.SetAttribute("PreheatHeight", process.PreheatHeight.ToString());
            e.SetAttribute("MovesHeight", process.MovesHeight.ToString());
            e.SetAttribute("PlungeFeed", process.PlungeFeed.ToString());
            e.SetAttribute("ProbingDistance", process.ProbingDistance.ToString());
            e.SetAttribute("TipHeight", process.TipHeight.ToString());
            e.SetAttribute("HasExternalAxisZ", process.HasExternalAxisZ.ToString());
            e.SetAttribute("RegFeedMin", process.RegFeedMin.ToString());
            e.SetAttribute("RegLowerLimit", process.RegLowerLimit.ToString());
            e.SetAttribute("RegUpperLimit", process.RegUpperLimit.ToString());
            e.SetAttribute("THCSpeed", process.THCSpeed.ToString());

            return e;
        }

        /// <summary>
        /// Each element's ProcessType attribute decides its type, not the group it sits in. The
        /// group only supplies the default when the attribute is missing. Each child of a group
        /// must be an element, because foreach casts every node to XmlElement. A malformed number
        /// makes Convert throw FormatException, which propagates, so no partial list is returned.
        /// </summary>
        private List<PlasmaProcessDescr> XmlDocumentToProcessDescrList(XmlDocument xDoc)
        {
            // Restarts numbering for each document. For example, two plasma entries and one
            // oxy-fuel entry get IDs 1, 2 and 3.
            ID = 1;
            List<PlasmaProcessDescr> processes = new List<PlasmaProcessDescr>();

            try
            {
                XmlNode plasmaNodes = xDoc.SelectSingleNode(@"TechnologyXml/PlasmaTechnologies");
                if (plasmaNodes != null && plasmaNodes.HasChildNodes)
                {
                    PlasmaProcessDescr process;

                    foreach (XmlElement xEl in plasmaNodes.ChildNodes)
                    {
                        process = new PlasmaProcessDescr();
                        // Post-increment gives the current value to this process and then advances
                        // the counter for the next one.
                        process.ID = ID++;

                        // A missing Name gets Program.BadString instead of null.
                        process.Name = xEl.Attributes["Name"] != null ? xEl.Attributes["Name"].Value : Program.BadString;

                        if (xEl.Attributes["ProcessType"] != null)
                        {
                            // Equals is an exact, case-sensitive comparison with "Plasma", so any
                            // other value, including "plasma", becomes OxyFuel.
                            if (xEl.Attributes["ProcessType"].Value.Equals(ProcessType.Plasma.ToString()))
                            {
                                process.ProcessType = ProcessType.Plasma;
                            }
                            else
                                process.ProcessType = ProcessType.OxyFuel;
                        }
                        else
                            process.ProcessType = ProcessType.Plasma;

                        // A missing numeric attribute becomes 0 unless a different default is
                        // given below.
                        process.TipHeight = xEl.Attributes["TipHeight"] != null ? Convert.ToDouble(xEl.Attributes["TipHeight"].Value) : 0.0;
                        process.PierceHeight = xEl.Attributes["PierceHeight"] != null ? Convert.ToDouble(xEl.Attributes["PierceHeight"].Value) : 0.0;
                        process.JumpHeight = xEl.Attributes["JumpHeight"] != null ? Convert.ToDouble(xEl.Attributes["JumpHeight"].Value) : 0.0;
                        process.PierceDelay = xEl.Attributes["PierceDelay"] != null ? Convert.ToDouble(xEl.Attributes["PierceDelay"].Value) : 0.0;
                        process.CuttingHeight = xEl.Attributes["CuttingHeight"] != null ? Convert.ToDouble(xEl.Attributes["CuttingHeight"].Value) : 0.0;
                        process.FeedRate = xEl.Attributes["FeedRate"] != null ? Convert.ToDouble(xEl.Attributes["FeedRate"].Value) : 0.0;
                        process.PlungeFeed = xEl.Attributes["PlungeFeed"] != null ? Convert.ToDouble(xEl.Attributes["PlungeFeed"].Value) : 0.0;
                        process.ProbingDistance = xEl.Attributes["ProbingDistance"] != null ? Convert.ToDouble(xEl.Attributes["ProbingDistance"].Value) : 0.0;
                        process.ArcOkDelayAfter = xEl.Attributes["ArcOkDelayAfter"] != null ? Convert.ToDouble(xEl.Attributes["ArcOkDelayAfter"].Value) : 0.0;
                        process.CuttingVoltage = xEl.Attributes["CuttingVoltage"] != null ? Convert.ToDouble(xEl.Attributes["CuttingVoltage"].Value) : 0.0;
                        process.SafetyVoltDiff = xEl.Attributes["SafetyVoltDiff"] != null ? Convert.ToDouble(xEl.Attributes["SafetyVoltDiff"].Value) : 0.0;
                        // THCSpeed and RegFeedMin are parsed as integers, so a value such as "2.5"
                        // throws FormatException even though the writer emits whatever ToString
                        // produced.
                        process.THCSpeed = xEl.Attributes["THCSpeed"] != null ? Convert.ToInt32(xEl.Attributes["THCSpeed"].Value) : 0;

                        process.RegFeedMin = xEl.Attributes["RegFeedMin"] != null ? Convert.ToInt32(xEl.Attributes["RegFeedMin"].Value) : 0;
                        // In the plasma group, missing regulation limits default to
                        // double.MinValue rather than 0.0 as in the oxy-fuel group.
                        process.RegLowerLimit = xEl.Attributes["RegLowerLimit"] != null ? Convert.ToDouble(xEl.Attributes["RegLowerLimit"].Value) : double.MinValue;
                        process.RegUpperLimit = xEl.Attributes["RegUpperLimit"] != null ? Convert.ToDouble(xEl.Attributes["RegUpperLimit"].Value) : double.MinValue;

                        process.MovesHeight = xEl.Attributes["MovesHeight"] != null ? Convert.ToDouble(xEl.Attributes["MovesHeight"].Value) : 0.0;

                        // VoltageDivider defaults to 1.0 rather than 0, so a file without this
                        // attribute leaves values multiplied or divided by it unchanged.
                        process.VoltageDivider = xEl.Attributes["VoltageDivider"] != null ? Convert.ToDouble(xEl.Attributes["VoltageDivider"].Value) : 1.0;


                        processes.Add(process);
                    }
                }

                // This group is read after the plasma group, so its entries continue the same ID
                // sequence and follow the plasma entries in the list.
                XmlNode oxyNodes = xDoc.SelectSingleNode(@"TechnologyXml/OxyFuelTechnologies");
                if (oxyNodes != null)
                {
                    if (oxyNodes.HasChildNodes)
                    {
                        PlasmaProcessDescr process;

                        foreach (XmlElement xEl in oxyNodes.ChildNodes)
                        {
                            process = new PlasmaProcessDescr();
                            process.ID = ID++;

                            process.Name = xEl.Attributes["Name"] != null ? xEl.Attributes["Name"].Value : Program.BadString;

                            // Same rule as in the plasma group, except that a missing attribute
                            // here defaults to OxyFuel.
                            if (xEl.Attributes["ProcessType"] != null)
                            {
                                if (xEl.Attributes["ProcessType"].Value.Equals(ProcessType.Plasma.ToString()))
                                {
                                    process.ProcessType = ProcessType.Plasma;
                                }
                                else
                                    process.ProcessType = ProcessType.OxyFuel;
                            }
                            else
                                process.ProcessType = ProcessType.OxyFuel;


                            process.TipHeight = xEl.Attributes["TipHeight"] != null ? Convert.ToDouble(xEl.Attributes["TipHeight"].Value) : 0.0;
                            process.PierceHeight = xEl.Attributes["PierceHeight"] != null ? Convert.ToDouble(xEl.Attributes["PierceHeight"].Value) : 0.0;
                            process.PreheatTime = xEl.Attributes["PreheatTime"] != null ? Convert.ToDouble(xEl.Attributes["PreheatTime"].Value) : 0.0;
                            process.PreheatHeight = xEl.Attributes["PreheatHeight"] != null ? Convert.ToDouble(xEl.Attributes["PreheatHeight"].Value) : 0.0;
                            process.PierceDelay = xEl.Attributes["PierceDelay"] != null ? Convert.ToDouble(xEl.Attributes["PierceDelay"].Value) : 0.0;
                            process.CuttingHeight = xEl.Attributes["CuttingHeight"] != null ? Convert.ToDouble(xEl.Attributes["CuttingHeight"].Value) : 0.0;
                            process.FeedRate = xEl.Attributes["FeedRate"] != null ? Convert.ToDouble(xEl.Attributes["FeedRate"].Value) : 0.0;
                            process.PlungeFeed = xEl.Attributes["PlungeFeed"] != null ? Convert.ToDouble(xEl.Attributes["PlungeFeed"].Value) : 0.0;
                            process.ProbingDistance = xEl.Attributes["ProbingDistance"] != null ? Convert.ToDouble(xEl.Attributes["ProbingDistance"].Value) : 0.0;
                            // Convert.ToBoolean accepts "True" and "False" in any case, which
                            // covers the strings written by bool.ToString().
                            process.HasExternalAxisZ = xEl.Attributes["HasExternalAxisZ"] != null ? Convert.ToBoolean(xEl.Attributes["HasExternalAxisZ"].Value) : false;
                            process.THCSpeed = xEl.Attributes["THCSpeed"] != null ? Convert.ToInt32(xEl.Attributes["THCSpeed"].Value) : 0;

                            process.RegFeedMin = xEl.Attributes["RegFeedMin"] != null ? Convert.ToInt32(xEl.Attributes["RegFeedMin"].Value) : 0;
                            // Here, missing regulation limits default to 0.0, unlike the
                            // double.MinValue default in the plasma group.
                            process.RegLowerLimit = xEl.Attributes["RegLowerLimit"] != null ? Convert.ToDouble(xEl.Attributes["RegLowerLimit"].Value) : 0.0;
                            process.RegUpperLimit = xEl.Attributes["RegUpperLimit"] != null ? Convert.ToDouble(xEl.Attributes["RegUpperLimit"].Value) : 0.0;

                            process.MovesHeight = xEl.Attributes["MovesHeight"] != null ? Convert.ToDouble(xEl.Attributes["MovesHeight"].Value) : 0.0;

                            processes.Add(process);
                        }
                    }
                }
            }

            catch
            {
                throw;
            }

            return processes;
        }

        /// <summary>
        /// Returns null when the file does not exist. An existing file whose groups are missing or
        /// empty gives an empty list instead, so callers must handle both results. A parse or
        /// conversion error is rethrown unchanged.
        /// </summary>
        public List<PlasmaProcessDescr> ReadXml(string a_filename)
        {
            List<PlasmaProcessDescr> processes = null;
            
            if (File.Exists(a_filename))
            {
                try
                {
                    // By default, StreamReader detects the encoding from a byte order mark, so the
                    // UTF-16 files written by WriteXml read back correctly.
                    using (StreamReader stream = new StreamReader(a_filename))
                    {
                        XmlDocument xDoc = new XmlDocument();
                        // With no resolver, Load does not fetch external resources such as DTDs or
                        // external entities named in the file.
                        xDoc.XmlResolver = null;
                        xDoc.Load(stream);
                        processes = XmlDocumentToProcessDescrList(xDoc);
                    }
                }
                catch
                {
                    throw;
                }
            }

            return processes;
        }

        /// <summary>
        /// Lazy creates the shared instance on the first access to Instance. Its default
        /// thread-safety mode creates only one instance even when several threads ask at once. The
        /// ID counter lives on that instance, so all readers through Instance share it.
        /// </summary>
        private static readonly Lazy<XMLOperations> lazy = new Lazy<XMLOperations> ( () => new XMLOperations() );

        public static XMLOperations Instance { get { return lazy.Value; } }

        public XMLOperations() {}
    }
}
