/*
 * Reads and writes settings in an XML profile file, addressing them by element paths under a fixed
 * root element. The constructor reads the whole file as UTF-8, strips characters XML does not
 * allow and keeps the cleaned text in a memory stream. LoadDocument must then be called to parse
 * that stream into the document, and SaveDocument writes the document back to the original path.
 * The typed getters all go through SelectNode and return a default when the path is missing, while
 * the setters go through SetNodeValue, which creates missing elements.
 */
namespace XmlNetProfile
{
  using System;
  using System.Collections.Specialized;
  using System.Globalization;
  using System.IO;
  using System.Text;
  using System.Text.RegularExpressions;
  using System.Windows.Forms;
  using System.Xml;

  public class XmlProfile
  {
    public XmlDocument document;
    public string filePath;
    public string profileRoot;
    /// <summary>
    /// When true, a parameter is split on '/' into nested element names; when false it names a
    /// single element.
    /// </summary>
    public bool useSlashPaths;
    public MemoryStream stream;
    public XmlReader reader;
    public XmlWriter writer;
    public XmlReaderSettings readerSettings;
    public XmlWriterSettings writerSettings;

    public XmlProfile(string fileName, string baseNode, bool useSubNode)
    {
      this.filePath = fileName;
      this.profileRoot = baseNode;
      this.useSlashPaths = useSubNode;
      string input = File.ReadAllText(fileName, Encoding.UTF8);
      // Only the regex cleanup filters characters, because character checking is turned off in
      // both the reader and writer settings below.
      this.stream = new MemoryStream(Encoding.UTF8.GetBytes(this.CleanInvalidXmlChars2(input)));
      this.stream.Flush();
      // Rewound so LoadDocument reads from the start of the cleaned text.
      this.stream.Position = 0L;
      this.document = new XmlDocument();
      this.readerSettings = new XmlReaderSettings();
      this.readerSettings.CheckCharacters = false;
      this.writerSettings = new XmlWriterSettings();
      this.writerSettings.Indent = true;
      // Output is indented, with each attribute on its own line.
      this.writerSettings.NewLineOnAttributes = true;
      this.writerSettings.CheckCharacters = false;
      this.writerSettings.Encoding = Encoding.UTF8;
    }

    public string CleanInvalidXmlChars2(string input)
    {
      string result;
      try
      {
        // Matches any character outside tab, line feed, carriage return and the span from space to
        // U+FFFD, as well as a high surrogate with no following low one and a low surrogate with
        // no preceding high one. A valid surrogate pair passes.
        if (new Regex("[^\\u0009\\u000a\\u000d\\u0020-\\uFFFD]|[\\uD800-\\uDBFF](?![\\uDC00-\\uDFFF])|(?<![\\uD800-\\uDBFF])[\\uDC00-\\uDFFF]").IsMatch(input))
        {
          StringBuilder stringBuilder = new StringBuilder();
          foreach (Match match in new Regex("[^\\u0009\\u000a\\u000d\\u0020-\\uFFFD]|[\\uD800-\\uDBFF](?![\\uDC00-\\uDFFF])|(?<![\\uD800-\\uDBFF])[\\uDC00-\\uDFFF]").Matches(input))
            stringBuilder.AppendLine(string.Format("- Found '{0}' at position {1} with length {2}", match.Value, match.Index, match.Length));
          MessageBox.Show((IWin32Window) null, "Invalid XML characters detected in profile " + this.filePath + "\n\n" + stringBuilder.ToString() + "\nThese characters will be automatically deleted!", "XMLNetProfile", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          result = Regex.Replace(input, "[^\\u0009\\u000a\\u000d\\u0020-\\uFFFD]|[\\uD800-\\uDBFF](?![\\uDC00-\\uDFFF])|(?<![\\uD800-\\uDBFF])[\\uDC00-\\uDFFF]", string.Empty);
        }
        else
          result = input;
      }
      catch (ArgumentNullException ex)
      {
        // A null input surfaces as an XmlException wrapping the ArgumentNullException.
        throw new XmlException("from 'CleanInvalidXmlChars()': Error in XML profile validator", ex);
      }
      return result;
    }

    /// <summary>
    /// Malformed XML shows a warning and returns false; the reader is closed whether or not parsing
    /// succeeds.
    /// </summary>
    public bool LoadDocument()
    {
      bool flag = true;
      try
      {
        this.reader = XmlReader.Create(this.stream, this.readerSettings);
        this.document.Load(this.reader);
      }
      catch (XmlException ex)
      {
        MessageBox.Show("Warning - " + ex.Message, "XMLNetProfile");
        flag = false;
      }
      finally
      {
        if (null != this.reader)
          this.reader.Close();
      }
      return flag;
    }

    /// <summary>
    /// Overwrites filePath with the document and then closes the writer and the memory stream. Only
    /// XmlException becomes a warning and false; other errors, such as file access failures,
    /// propagate after the finally block runs.
    /// </summary>
    public bool SaveDocument()
    {
      bool flag = true;
      try
      {
        this.writer = XmlWriter.Create(this.filePath, this.writerSettings);
        this.document.WriteTo(this.writer);
      }
      catch (XmlException ex)
      {
        MessageBox.Show("Warning - " + ex.Message, "XMLNetProfile");
        flag = false;
      }
      finally
      {
        if (null != this.writer)
          this.writer.Close();
        if (null != this.stream)
          this.stream.Close();
      }
      return flag;
    }

    public bool GetBool(string param, bool defValue)
    {
      XmlNode xmlNode = this.SelectNode(param);
      bool flag = defValue;
      if (xmlNode != null)
        flag = xmlNode.InnerText == bool.TrueString;
      return flag;
    }

    public bool GetFlag(string param)
    {
      return this.GetBool(param, false);
    }

    public int GetIntWithDefault(string param, int defValue)
    {
      XmlNode xmlNode = this.SelectNode(param);
      int num = defValue;
      // Convert.ToInt32 throws on non-numeric or empty text instead of falling back to the
      // default.
      if (xmlNode != null)
        num = Convert.ToInt32(xmlNode.InnerText);
      return num;
    }

    /// <summary>
    /// Same as GetIntWithDefault with a default of 0, including throwing on non-numeric text.
    /// </summary>
    public int GetInt(string param)
    {
      XmlNode xmlNode = this.SelectNode(param);
      int num = 0;
      if (xmlNode != null)
        num = Convert.ToInt32(xmlNode.InnerText);
      return num;
    }

    public double GetDoubleWithDefault(string param, double defValue)
    {
      XmlNode xmlNode = this.SelectNode(param);
      double num = defValue;
      // Invariant culture, matching SetDouble, so a decimal point is expected whatever the system
      // locale.
      if (xmlNode != null)
        num = Convert.ToDouble(xmlNode.InnerText, CultureInfo.InvariantCulture);
      return num;
    }

    public double GetDouble(string param)
    {
      XmlNode xmlNode = this.SelectNode(param);
      double num = 0.0;
      if (xmlNode != null)
        num = Convert.ToDouble(xmlNode.InnerText, CultureInfo.InvariantCulture);
      return num;
    }

    public string GetStringWithDefault(string param, string defValue)
    {
      XmlNode xmlNode = this.SelectNode(param);
      string str = defValue;
      if (xmlNode != null)
        str = xmlNode.InnerText;
      return str;
    }

    public string GetString(string param)
    {
      string str = "";
      XmlNode xmlNode = this.SelectNode(param);
      if (xmlNode != null)
        str = xmlNode.InnerText;
      return str;
    }

    public void SetBool(string param, bool val)
    {
      this.SetNodeValue(param, val.ToString());
    }

    public void SetInt(string param, int val)
    {
      this.SetNodeValue(param, val.ToString());
    }

    public void SetDouble(string param, double val)
    {
      // Invariant culture stores 1.5 as "1.5" even where the system uses a comma, so the getters
      // read it back.
      this.SetNodeValue(param, val.ToString(CultureInfo.InvariantCulture));
    }

    public void SetString(string param, string val)
    {
      this.SetNodeValue(param, val);
    }

    /// <summary>
    /// Starts at the document element and, for profileRoot and then each path segment, takes the
    /// first child with that name. With slash paths, "a/b" under root R visits R, then a, then b.
    /// Once a step finds nothing, node stays null, so a missing segment anywhere, or an empty
    /// document, yields null.
    /// </summary>
    public XmlNode SelectNode(string param)
    {
      StringCollection stringCollection = new StringCollection();
      XmlNode node = this.document.DocumentElement;
      stringCollection.Add(this.profileRoot);
      if (!this.useSlashPaths)
      {
        stringCollection.Add(param);
      }
      else
      {
        stringCollection.AddRange(param.Split('/'));
      }
      foreach (string name in stringCollection)
      {
        if (null != node)
        {
          XmlNode child = node.FirstChild;
          while (null != child && !(child.Name == name))
            child = child.NextSibling;
          node = child;
        }
      }
      return node;
    }

    /// <summary>
    /// Follows the same path as SelectNode but appends an element wherever a segment is missing, so
    /// SelectNode(param) finds the node afterwards. An empty document first gets a root element
    /// named "profile".
    /// </summary>
    public void SetNodeValue(string param, string value)
    {
      StringCollection stringCollection = new StringCollection();
      XmlNode xmlNode = this.document.DocumentElement;
      if (null == xmlNode)
      {
        xmlNode = this.document.CreateElement("profile");
        this.document.AppendChild(xmlNode);
      }
      stringCollection.Add(this.profileRoot);
      if (!this.useSlashPaths)
      {
        stringCollection.Add(param);
      }
      else
      {
        stringCollection.AddRange(param.Split('/'));
      }
      foreach (string str in stringCollection)
      {
        XmlNode newChild = xmlNode.FirstChild;
        bool found = false;
        while (newChild != null)
        {
          if (newChild.Name == str)
          {
            found = true;
            break;
          }
          newChild = newChild.NextSibling;
        }
        if (!found)
        {
          newChild = this.document.CreateElement(str);
          xmlNode.AppendChild(newChild);
        }
        xmlNode = newChild;
      }
      // Assigning InnerText replaces any child elements of the final node with the text.
      xmlNode.InnerText = value;
    }
  }
}
