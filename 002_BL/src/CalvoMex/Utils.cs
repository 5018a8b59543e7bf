/*
 * Converts a flat JSONObject into an XmlDocument that has an XML declaration and one root element,
 * adding one child element for each present key, with that property's str value as its text.
 */
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Xml;
using CalvoMex.ApiStream;

namespace CalvoMex
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Utils
    {
        public static XmlDocument JsonToXml(JSONObject jsonObject, string rootElementName)
        {
            if (jsonObject == null)
            {
                throw new ArgumentNullException("jsonObject");
            }

            // A JSONObject without a key list is rejected rather than turned into an empty root.
            if(jsonObject.keys  == null)
            {
                throw new ArgumentException("this is not a valid json-object", "jsonObject");
            }

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "utf-8", ""));
            XmlNode xmlRoot = xmlDocument.AppendChild(xmlDocument.CreateElement(rootElementName));
            foreach (var key in jsonObject.keys)
            {
                if(jsonObject.HasProperty(key))
                {
                    // Keys become element names, so a key that is not a valid XML name makes
                    // CreateElement throw XmlException.
                    XmlNode xmlNode = xmlRoot.AppendChild(xmlDocument.CreateElement(key));
                    try
                    {
                        // Only str is read, so nested objects are not expanded; when GetProperty
                        // yields null, the caught NullReferenceException leaves the element empty.
                        xmlNode.InnerText = jsonObject.GetProperty(key).str;
                    }
                    catch (NullReferenceException)
                    {
                        xmlNode.InnerText = "";
                    }
                }
            }
            return xmlDocument;
        }
    }
}
