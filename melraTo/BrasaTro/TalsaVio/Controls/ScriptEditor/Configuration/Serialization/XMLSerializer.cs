/*
 * Static helpers write objects to files and read them back, using either the framework
 * XmlSerializer or SharpSerializer in its default or binary mode. Save and Open overloads must be
 * matched by format: a file written with SharpSerializer(true) has to be read by an overload that
 * also uses SharpSerializer(true) or falls back to it. Plain XmlSerializer files are read by the
 * overloads that take a sample object for its type. Some Open overloads catch exceptions, print
 * the message and return null or the passed object, while others let the exception propagate. XML
 * reading goes through CreateXmlReader, which prohibits DTDs and uses no resolver.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Polenter.Serialization;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.Serialization
{
    /// <summary>
    /// Type of XML Serialization - thus Binary or Document
    /// </summary>
    public enum XMLFormat { Binary, Document };

    public static class XMLSerializer
    {
        static XMLSerializer()
        {
        }

        /// <summary>
        /// Writes with SharpSerializer's default settings straight to the path; Open(sFileName),
        /// Open(sFileName, false) and Open(sFileName, out RootName) read this format back.
        /// </summary>
        public static void Save(object objectToSerialize, string sFileName)
        {
            var p = new SharpSerializer();
            p.Serialize(objectToSerialize, sFileName);
        }

        /// <summary>
        /// With bBinary false, plain XmlSerializer output for objectType is written; with true,
        /// SharpSerializer binary is written. Exceptions reach the caller, and the file is closed
        /// either way.
        /// </summary>
        public static void Save(Type objectType, object objectToSerialize, string filename, bool bBinary)
        {
            Stream temp = null, tempBin = null;
            if (!bBinary)
            {
                try
                {
                    temp = File.Create(filename);
                    XmlSerializer x = new XmlSerializer(objectType);
                    x.Serialize(temp, objectToSerialize);
                    // The return still runs the finally block, so the stream is closed; without
                    // the return, control would fall through and rewrite the same file in binary.
                    return;
                }
                finally { if (temp != null) temp.Close(); }
            }

            try
            {
                tempBin = File.Create(filename);
                new SharpSerializer(true).Serialize(objectToSerialize, tempBin);
            }
            finally { if (tempBin != null) tempBin.Close(); }
        }

        /// <summary>
        /// Works like the Type overload, but the XmlSerializer type comes from the runtime type of
        /// objectToSerialize, so in the XML path that object must not be null.
        /// </summary>
        public static void Save(object objectToSerialize, string filename, bool bBinary)
        {
            Stream temp = null, tempBin = null;
            if (!bBinary)
            {
                try
                {
                    temp = File.Create(filename);
                    XmlSerializer x = new XmlSerializer(objectToSerialize.GetType());
                    x.Serialize(temp, objectToSerialize);
                    return;
                }
                finally { if (temp != null) temp.Close(); }
            }

            try
            {
                tempBin = File.Create(filename);
                new SharpSerializer(true).Serialize(objectToSerialize, tempBin);
            }
            finally { if (tempBin != null) tempBin.Close(); }
        }

        /// <summary>
        /// objectToSerialize only supplies the type, and a new object is returned. RootName is
        /// always set to an empty string, and the stream is closed even when Deserialize throws.
        /// </summary>
        public static object Open(string filename,  object objectToSerialize, out String RootName)
        {
            Stream temp = File.Open(filename, FileMode.Open);
            try
            {
                XmlSerializer x = new XmlSerializer (objectToSerialize.GetType());

                RootName = "";
                return x.Deserialize(CreateXmlReader(temp));
            }
            finally { temp.Close(); }
        }

        public static object Open(string sFileName, bool bIsBinary)
        {
            // With false, SharpSerializer's default format is read directly from the path; with
            // true, a stream is opened and read in binary mode.
            if (!bIsBinary)
            {
                var p = new SharpSerializer(); 
                return p.Deserialize(sFileName); 
            }
            Stream temp = File.OpenRead(sFileName);
            try
            {
                return new SharpSerializer(true).Deserialize(temp);
            }
            finally { temp.Close(); }
        }

        public static object Open(string sFileName, out String RootName)
        {
            SharpSerializer p = new SharpSerializer();
            object b = null;

            // RootName is read before Deserialize runs, so its value cannot come from this file.
            RootName = p.RootName;

            try
            {
                b = p.Deserialize(sFileName);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return b;
        }

        public static object Open(string sFileName)
        {
            object b = null;
            try { b = new SharpSerializer().Deserialize(sFileName); }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                b = new SharpSerializer(true).Deserialize(sFileName);
            }
            
            return b;
        }

        /// <summary>
        /// On any deserialization failure the message is printed and the passed-in object is
        /// returned unchanged; File.Open sits outside the try, so a missing file still throws to
        /// the caller.
        /// </summary>
        public static object Open(string filename, XMLFormat xmlFormat, object objectToSerialize)
        {
            Stream temp = File.Open(filename, FileMode.Open);

            try
            {
                if (xmlFormat == XMLFormat.Binary)
                {
                    objectToSerialize = new SharpSerializer(true).Deserialize(temp);
                }
                else
                {
                    XmlSerializer x = new XmlSerializer(objectToSerialize.GetType());
                    objectToSerialize = x.Deserialize(CreateXmlReader(temp));
                }
            }
            catch (Exception e) { Console.WriteLine(e.Message); }
            // Close comes after the catch, so it also runs when an error was handled; an exception
            // thrown before this point is caught by the block above.
            temp.Close();
            return objectToSerialize;
        }

        /// <summary>
        /// DtdProcessing.Prohibit makes any document containing a DOCTYPE throw, and the null
        /// XmlResolver stops external resources from being fetched while reading.
        /// </summary>
        private static XmlReader CreateXmlReader(Stream stream)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            return XmlReader.Create(stream, settings);
        }
    }
}
