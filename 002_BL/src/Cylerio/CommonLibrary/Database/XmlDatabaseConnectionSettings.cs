/*
 * Copies database connection settings between an IDatabaseConnectionSettings object and the
 * children of one XML element. Each child is named after a setting and holds it in a "value"
 * attribute. LoadSettings reads the direct children, and SaveSettings writes them back through
 * GetElement, which creates any missing child. Both methods change only the element given to the
 * constructor and its in-memory document; neither saves the document. Errors are logged and
 * swallowed, so a failure partway leaves the earlier settings already applied.
 */
using System.Runtime.InteropServices;
using System.Xml;

namespace Cylerio.CommonLibrary.Database
{
	[ComVisible(false)]
	public partial class XmlDatabaseConnectionSettings
	{
		#region Fields
		private const string DatabaseTypeTag = "DatabaseType";
		private const string ServerNameTag = "ServerName";
		private const string DatabaseNameTag = "DatabaseName";
		private const string UserNameTag = "UserName";
		private const string PasswordTag = "Password";
		private readonly XmlElement databaseElement;
		#endregion

		#region Constructors
		public XmlDatabaseConnectionSettings(XmlElement databaseElement)
		{
			this.databaseElement = databaseElement;
		}

		#endregion 

		#region Programming interface
		public void LoadSettings(IDatabaseConnectionSettings settings)
		{
			try
			{
				foreach (XmlElement element in databaseElement.SelectNodes("*"))
					switch (element.Name)
					{
						case DatabaseTypeTag:
							int databaseType;
							// A missing or non-numeric value leaves databaseType at 0, so the
							// setting gets the enum's zero value. Child elements with other names
							// are ignored.
							int.TryParse(element.GetAttribute("value"), out databaseType);
							settings.DatabaseType = (DatabaseType)databaseType;
							break;
						case ServerNameTag:
							settings.ServerName = element.GetAttribute("value");
							break;
						case DatabaseNameTag:
							settings.DatabaseName = element.GetAttribute("value");
							break;
						case UserNameTag:
							settings.UserName = element.GetAttribute("value");
							break;
						case PasswordTag:
							settings.Password = element.GetAttribute("value");
							break;
					}
			}
			catch (System.Exception exp)
			{
				Logging.Logger.LogException(exp);
			}
		}

		public void SaveSettings(IDatabaseConnectionSettings settings)
		{
			try
			{
				XmlDocument xmlDoc = databaseElement.OwnerDocument;
				XmlElement databaseTypeNode = GetElement(xmlDoc, databaseElement, DatabaseTypeTag);
				// Stored as the enum's number cast to byte, which LoadSettings parses back as an
				// int.
				databaseTypeNode.SetAttribute("value", ((byte)settings.DatabaseType).ToString());

				XmlElement serverNameNode = GetElement(xmlDoc, databaseElement, ServerNameTag);
				serverNameNode.SetAttribute("value", settings.ServerName);

				XmlElement databaseNameNode = GetElement(xmlDoc, databaseElement, DatabaseNameTag);
				databaseNameNode.SetAttribute("value", settings.DatabaseName);

				XmlElement databaseUserNameNode = GetElement(xmlDoc, databaseElement, UserNameTag);
				databaseUserNameNode.SetAttribute("value", settings.UserName);

				XmlElement databasePasswordNode = GetElement(xmlDoc, databaseElement, PasswordTag);
				databasePasswordNode.SetAttribute("value", settings.Password);
			}
			catch (System.Exception exp)
			{
				Logging.Logger.LogException(exp);
			}
		}
		#endregion

		#region Help methods
		/// <summary>
		/// Finds the first child with this name, searching from the document when no parent is
		/// given, and appends a new empty element when there is none, so repeated saves update
		/// rather than duplicate.
		/// </summary>
		private static XmlElement GetElement(XmlDocument doc, XmlNode parentElement, string elementName)
		{

			XmlElement e1;
			// Try to get the node in document
			if (parentElement == null)
				e1 = doc.SelectSingleNode(elementName) as XmlElement;
			else
				e1 = parentElement.SelectSingleNode(elementName) as XmlElement;

			// If didnt get node, create it
			if (e1 == null)
			{

				e1 = doc.CreateElement(elementName);
				if (parentElement == null)
					doc.AppendChild(e1);
				else
					parentElement.AppendChild(e1);
			}
			return e1;
		}
		#endregion
	}
}
