/*
 * Provides a fixed, in-memory catalogue of filter definitions and lets callers fetch one by name.
 * Each entry pairs a name taken from the FilterDefName enum with a display label and a
 * description. The catalogue is built lazily on the first lookup. FilterDefs fills the shared
 * static list, then attaches each entry's property definitions from PropertyDef using the same
 * name string. Later lookups reuse that list without rebuilding it, so every caller gets the same
 * DTO instances.
 */
using System.Collections.Generic;
using System.Linq;
using DTO.Enums;
using System.Runtime.InteropServices;

namespace DAL
{
	[ComVisible(false)]
	public static class FilterDef
	{
		/// <summary>
		/// Returns the first entry whose name equals the argument under ordinal, case-sensitive
		/// string comparison, so "border" does not find the Border entry. When nothing matches,
		/// including for a null argument, the result is Find's default value. Calling FilterDefs
		/// first guarantees the catalogue is built before the search runs.
		/// </summary>
		public static DTO.FilterDef GetByFilterDefName(string filterDefName)
		{
			return FilterDefs().Find(fod => fod.FilterDefName == filterDefName);
		}

		/// <summary>
		/// Serves both as the process-wide cache and as the lock object for the build. Its initial
		/// capacity of 20 is only a starting size: the build adds 30 entries, so the list grows
		/// past it.
		/// </summary>
		private static readonly List<DTO.FilterDef> FilterDefsTable = new List<DTO.FilterDef>(20);

		/// <summary>
		/// Builds the catalogue once and caches it for the life of the process. The build runs
		/// under a lock on the table, so threads arriving while the table is empty wait for it
		/// to finish and it runs only once.
		/// </summary>
		private static List<DTO.FilterDef> FilterDefs()
		{
			lock (FilterDefsTable)
			{
			// An empty list is the only sign that the build has not run yet. Once the list holds
			// entries, every later call returns the same instance straight away.
			if (FilterDefsTable.Count > 0) return FilterDefsTable;

			// Each name comes from the enum member's ToString, so the stored text is the member
			// name itself, e.g. "Border". Lookups must pass exactly that text to find the entry.
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.Border.ToString(),
				Label = "Border",
				Description = "Creates a border around the picture with a given thickness and color"
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.Browsersize.ToString(),
				Label = "Resize to browsersize",
				Description = "Specifies the size of the virtual browser that loads the page."
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.ChannelTemplate.ToString(),
				Label = "Channel template",
				Description = "Channel template"
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.Crop.ToString(),
				Label = "Crop",
				Description = "Cuts the picture to a specified region that will be used"
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.Displaymode.ToString(),
				Label = "Displaymode",
				Description =
					"Estimates how the picture will be placed in the displaying window and how it will fill this window."
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.DbConnection.ToString(),
				Label = "Target database",
				Description = "Specify the database where the XML-data will be stored."
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.DbTable.ToString(),
				Label = "Target table",
				Description = "Specify the table name and identifier within the target database."
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.DbInsertQuery.ToString(),
				Label = "Insert query",
				Description = "Enter a SQL-query to insert the data."
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.DbUpdateQuery.ToString(),
				Label = "Update query",
				Description = "Enter a SQL-query to update the data."
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.ExcelView.ToString(),
				Label = "View",
				Description = "Adjust view-settings"
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.FacebookGraphApi.ToString(),
				Label = "Graph API parameters",
				Description = "Enter Facebook Graph API parameters."
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.JustWait.ToString(),
				Label = "Just wait",
				Description = "Wait a given amount of seconds. (Merely for testing)."
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.ReadDatabase.ToString(),
				Label = "Read SQL database",
				Description = "Executes a regular SQL SELECT-query that reads data from a database."
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.Resize.ToString(),
				Label = "Resize",
				Description = "Resizes the picture to a new format"
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.Rotate.ToString(),
				Label = "Rotate",
				Description =
					"Rotates the picture for a given number of degrees. A positive number rotates clockwise, a negative number rotates counterclockwise."
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.SurroundWith.ToString(),
				Label = "Surround XML with header and footer",
				Description = "Inserts lines of XML at the beginning and at the end of the XML-source-file"
			});
			// This entry shares its label and description with the DbInsertQuery entry, as TdTable
			// below does with DbTable. Only the name tells these entries apart, so a search by
			// label would be ambiguous.
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.TdInsertQuery.ToString(),
				Label = "Insert query",
				Description = "Enter a SQL-query to insert the data."
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.TdTable.ToString(),
				Label = "Target table",
				Description = "Specify the table name and identifier within the target database."
			});
			// The label is "Message" because, per the description, the text entered for this
			// filter becomes the thrown exception's message.
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.ThrowException.ToString(),
				Label = "Message",
				Description = "Throws an exception. The specified text is used as exception-message. (Mereley for testing)."
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.TwitterSearch.ToString(),
				Label = "Search",
				Description = "Set selection criteria for tweets"
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.TwitterStreamParameters.ToString(),
				Label = "Stream parameters",
				Description = "Streaming API request parameters"
			});
			// Unlike the JustWait entry above, this description ties the pause to a fully loaded
			// webpage, before the transformation moves on to the next filter.
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.Wait.ToString(),
				Label = "Wait (sec)",
				Description =
					"Waits a given amount of seconds after the webpage has been fully loaded and before this transformation proceeds to the next filter."
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.Xslt.ToString(),
				Label = "XSLT transformation",
				Description = "Applies a XSLT-transformation to the source"
			});
			
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.Encryption.ToString(),
				Label = "Encrypt/Decrypt",
				Description = "Applies an encryption/decryption to the source"
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.TextSurroundWith.ToString(),
				Label = "Surround text with header and footer",
				Description = "Inserts lines at the beginning and at the end of the text-source-file"
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.ApiParameters.ToString(),
				Label = "Set the API parameters",
				Description = "Sets the API parameters"
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.ApiOauth2.ToString(),
				Label = "Set the API OAuth2 parameters",
				Description = "Sets the API OAuth2 parameters"
			});
			
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.EmbeddedSource.ToString(),
				Label = "Get embedded sources",
				Description = "Gets the embedded sources"
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.FindAndReplace.ToString(),
				Label = "Find And Replace",
				Description = "Finds and replaces words and/or characters"
			});
			FilterDefsTable.Add(new DTO.FilterDef
			{
				FilterDefName = FilterDefName.DataSelection.ToString(),
				Label = "Select data",
				Description = "Selects data from a source"
			});
			
			// Runs after all 30 entries exist and still inside the lock, so FilterDefs never hands
			// out the cached list before every entry has its PropertyDefs. Each entry's list comes
			// from PropertyDef, looked up by that entry's name string.
			FilterDefsTable.ForEach(fod => fod.PropertyDefs = PropertyDef.GetByFilterDefName(fod.FilterDefName));
			return (FilterDefsTable);
			}
		}
	}
}
