/*
 * Static helpers that write an object to an XML file and read one back with the framework's
 * XmlSerializer. The class reuses that name, so the framework type is written out in full inside
 * it. Both methods catch every exception and only log its stack trace, so callers see failure only
 * as nothing written or a null result. Zero-length files are treated as absent and deleted.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Resources;
using UnityEngine;

public static class XmlSerializer
{
    public static void SaveToXml(string filePath, System.Object sourceObj, Type type, string xmlRootName = "")
    {
        try
        {
            if (!string.IsNullOrEmpty(filePath) && sourceObj != null)
            {
                if (File.Exists(filePath))
                {
                    FileInfo fi = new FileInfo(filePath);
                    // An empty file is removed before FileMode.Create recreates it.
                    if (fi.Length == 0)
                    {
                        File.Delete(filePath);
                    }
                }
                // A null type falls back to the object's runtime type.
                type = (type != null) ? type : sourceObj.GetType();
                FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Write);
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    // A non-empty name replaces the root element name, but LoadFromXml has no such
                    // parameter and always reads with the type's default root.
                    System.Xml.Serialization.XmlSerializer xs = String.IsNullOrEmpty(xmlRootName)? new System.Xml.Serialization.XmlSerializer(type) : new System.Xml.Serialization.XmlSerializer(type, new XmlRootAttribute(xmlRootName));
                    xs.Serialize(sw, sourceObj);
                    sw.Close();
                }
                fs.Close();
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.StackTrace);
        }
    }

    /// <summary>
    /// Returns null when the file is missing, is zero-length (it is then deleted) or fails to
    /// deserialize; otherwise it returns an object for the caller to cast to the given type.
    /// </summary>
    public static System.Object LoadFromXml(string filePath, Type type)
    {
        System.Object obj = null;
        try
        {
            if (File.Exists(filePath))
            {
                FileInfo fi = new FileInfo(filePath);
                if (fi.Length == 0)
                {
                    File.Delete(filePath);
                }
                else
                {
                    using (StreamReader sr = new StreamReader(filePath))
                    {
                        System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(type);
                        obj = xs.Deserialize(sr);
                        sr.Close();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.StackTrace);
        }
        return obj;
    }

}
