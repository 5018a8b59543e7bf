/*
 * Builds and caches, in one static list, a fixed table of property definitions for the filter
 * types, where each row carries a filter name and property name taken from enum ToString, a data
 * type name, a display order, a label, a tooltip, a default value, optional dropdown items and a
 * visibility flag. The first call to PropertyDefs fills the list under a lock, then replaces each
 * built-in default with a value saved in the database, or saves the built-in value when none is
 * stored. Later calls return the cached list unchanged. Both lookup methods go through
 * PropertyDefs, so either one can trigger the build, and ResetList empties the cache so the next
 * call rebuilds it and reads the saved defaults again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DTO;
using DTO.Constants;
using DTO.Enums;

namespace DAL
{
    /// <summary>
    /// Marked not visible to COM, so this static class stays out of the assembly's COM exposure
    /// even if the assembly as a whole is exposed. Being static, it has no instances, and all
    /// callers share the single table held in the field below.
    /// </summary>
    [ComVisible(false)]
    public static class PropertyDef
    {
        /// <summary>
        /// Shared cache of all definition rows, and also the object that PropertyDefs locks on. The
        /// field is readonly, so the reference never changes; only its contents are cleared and
        /// refilled. An empty list means "not built yet", which is the only signal PropertyDefs
        /// uses to decide whether to rebuild.
        /// </summary>
        private static readonly List<DTO.PropertyDef> PropertyDefTable = new List<DTO.PropertyDef>();

        /// <summary>
        /// Drops every cached row so that the next call to PropertyDefs, directly or through either
        /// lookup method, rebuilds the full table and queries the database for saved defaults
        /// again. Calling it repeatedly is harmless, because clearing an empty list does nothing.
        /// </summary>
        public static void ResetList()
        {
            // Because the list object itself is kept and only emptied, callers that still hold the
            // list returned earlier by PropertyDefs will see it become empty here and then fill
            // again on the next rebuild.
            PropertyDefTable.Clear();
        }

        /// <summary>
        /// Returns the definitions for one filter in display order. For example, "Crop" yields
        /// CropX, CropY, Width and Height with sequence numbers 1 to 4. The name comparison is
        /// exact and case-sensitive. An unknown name or null gives an empty list, not null, since
        /// no row matches.
        /// </summary>
        public static List<DTO.PropertyDef> GetByFilterDefName(string filterDefName)
        {
            // FindAll builds a new list, so the Sort below reorders only that result and never the
            // shared cached table. The filter delegate compares with string equality, so "crop"
            // would not match the rows stored under "Crop".
            var propertyDefs = PropertyDefs().FindAll(fopd => fopd.FilterDefName == filterDefName);
            // Orders the rows by SequenceNumber, the same order in which they are defined below.
            // List.Sort is not a stable sort, so if two rows of one filter ever shared a sequence
            // number, their relative order would not be guaranteed.
            propertyDefs.Sort((p1, p2) => p1.SequenceNumber.CompareTo(p2.SequenceNumber));
            // The returned list belongs to the caller. Adding or removing entries does not touch
            // the cache, but the row objects are the same instances held in the cache.
            return propertyDefs;
        }

        /// <summary>
        /// Looks up a single definition by its pair of names, both compared exactly. The same
        /// PropertyDefName is reused by different filters, for example Width under Browsersize,
        /// Crop and Resize, or ApiVerb under ApiParameters and EmbeddedSource. That is why the
        /// filter name is needed to pick the right row.
        /// </summary>
        public static DTO.PropertyDef GetByDefNames(string filterDefName, string propertyDefName)
        {
            // Find returns the first matching row, or null when none matches. Callers must
            // therefore handle null for an unknown filter or property name. The result is the
            // cached instance itself, so changing its fields changes what every later lookup sees.
            return PropertyDefs().Find(fopd => fopd.FilterDefName == filterDefName && fopd.PropertyDefName == propertyDefName);
        }

        /// <summary>
        /// Returns the shared table, building it on first use. Building means adding the hard-coded
        /// rows and then syncing their defaults with the database. The list returned is the cached
        /// list itself, not a copy, so any change a caller makes to it is seen by all later calls
        /// and both lookup methods.
        /// </summary>
        public static List<DTO.PropertyDef> PropertyDefs()
        {
            // The lock ensures that two threads calling at once do not both add the rows. The
            // second thread waits here, then finds Count above zero and returns the already built
            // list. The database sync below also runs inside this lock, so concurrent callers wait
            // for it to finish.
            lock (PropertyDefTable)
            {
            // The only test for "already built" is a non-empty list. If the database step below
            // throws, the rows have already been added, so later calls return them as they are,
            // without another sync, until ResetList is called.
            if (PropertyDefTable.Count > 0)
            {
                // Returns the cached table without touching the database, so edits made to saved
                // defaults elsewhere are not picked up until ResetList forces a rebuild.
                return PropertyDefTable;
            }

            // Each row's FilterDefName and PropertyDefName are enum member names produced by
            // ToString, so FilterDefName.Border becomes "Border". The data type is stored the same
            // way. The Border filter gets three rows, numbered 1 to 3: thickness, color, and a
            // style dropdown whose Items list has the single entry "Solid", which is also its
            // default.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Border.ToString(), PropertyDefName = PropertyDefName.BorderThickness.ToString(), DataType = DataType.Integer.ToString(), SequenceNumber = 1, Label = "Border thickness (pixels)", Tooltip = "Thickness of the borderlines, specified in pixels", DefaultValue = "1", Visible = true});
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Border.ToString(), PropertyDefName = PropertyDefName.BorderColor.ToString(), DataType = DataType.Color.ToString(), SequenceNumber = 2, Label = "Border color", Tooltip = "Name or hex value of the color to be used", DefaultValue = "Black", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Border.ToString(), PropertyDefName = PropertyDefName.BorderStyle.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 3, Label = "Border style", Items = "Solid", Tooltip = "Border line-style to be used. For now, only 'Solid' is supported", DefaultValue = "Solid", Visible = true });
            // Browsersize has two integer rows, Width then Height, with built-in defaults 800 and
            // 600. The same Width and Height property names appear again under Crop and Resize
            // with different labels and defaults, so each row is identified by its filter and
            // property name together.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Browsersize.ToString(), PropertyDefName = PropertyDefName.Width.ToString(), DataType = DataType.Integer.ToString(), SequenceNumber = 1, Label = "Browser width (pixels)", Tooltip = "Width of the virtual browser that is used to render the webpage", DefaultValue = "800", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Browsersize.ToString(), PropertyDefName = PropertyDefName.Height.ToString(), DataType = DataType.Integer.ToString(), SequenceNumber = 2, Label = "Browser height (pixels)", Tooltip = "Height of the virtual browser that is used to render the webpage", DefaultValue = "600", Visible = true });
            // ChannelTemplate has a single row whose data type is Directory. Its built-in default
            // is empty until the database step replaces it with a saved value, if one exists.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ChannelTemplate.ToString(), PropertyDefName = PropertyDefName.Directory.ToString(), DataType = DataType.Directory.ToString(), SequenceNumber = 1, Label = "Directory", Tooltip = "Full name of the directory that contains the\r\nChanneltemplatefile and other files that\r\nbelong to the template", DefaultValue = "", Visible = true});
            // Crop has four integer rows, numbered 1 to 4: X and Y give the top-left corner, and
            // Width and Height give the size. With the built-in defaults the rectangle starts at
            // 0,0 and measures 320 by 240.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Crop.ToString(), PropertyDefName = PropertyDefName.CropX.ToString(), DataType = DataType.Integer.ToString(), SequenceNumber = 1, Label = "Cutting rectangle X (pixels)", Tooltip = "X-position (left) from where to cut the image", DefaultValue = "0", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Crop.ToString(), PropertyDefName = PropertyDefName.CropY.ToString(), DataType = DataType.Integer.ToString(), SequenceNumber = 2, Label = "Cutting rectangle Y (pixels)", Tooltip = "Y-position (top) from where to cut the image", DefaultValue = "0", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Crop.ToString(), PropertyDefName = PropertyDefName.Width.ToString(), DataType = DataType.Integer.ToString(), SequenceNumber = 3, Label = "Cutting rectangle Width (pixels)", Tooltip = "Horizontal size of the area to be cut", DefaultValue = "320", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Crop.ToString(), PropertyDefName = PropertyDefName.Height.ToString(), DataType = DataType.Integer.ToString(), SequenceNumber = 4, Label = "Cutting rectangle Height (pixels)", Tooltip = "Vertical size of the area to be cut", DefaultValue = "240", Visible = true });
            // DbConnection has eight rows, numbered 1 to 8, and none of them sets DefaultValue.
            // The stored default is therefore whatever the DTO holds before initialization, and
            // that value is what gets saved to the database on first build. The database type
            // dropdown takes its Items from a helper applied to the DatabaseType enum, rather than
            // from a literal list.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DbConnection.ToString(), PropertyDefName = PropertyDefName.XdDbType.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 1, Label = "Database type", Items = Common.GetDescriptionlistFromEnum(typeof(DatabaseType)), Tooltip = "Select the appropriate target database type", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DbConnection.ToString(), PropertyDefName = PropertyDefName.XdServer.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 2, Label = "Server", Tooltip = "Server name (MS SQL Server and MySQL only)", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DbConnection.ToString(), PropertyDefName = PropertyDefName.XdServerPort.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 3, Label = "Server port", Tooltip = "Server port number (MySQL only)", Visible = true });
            // The database row uses the File data type, unlike the surrounding String rows. It is
            // the only File-typed row in the table.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DbConnection.ToString(), PropertyDefName = PropertyDefName.XdDatabase.ToString(), DataType = DataType.File.ToString(), SequenceNumber = 4, Label = "Database", Tooltip = "Database name or filename", Visible = true });
            // Two rows in this filter use the Password data type and share the label "Password".
            // They remain distinct because their PropertyDefName values differ (XdDbPassword here
            // and XdPassword at sequence 8).
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DbConnection.ToString(), PropertyDefName = PropertyDefName.XdDbPassword.ToString(), DataType = DataType.Password.ToString(), SequenceNumber = 5, Label = "Password", Tooltip = "Password for protected databasefile (MS Access/MS Access 2007 only)", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DbConnection.ToString(), PropertyDefName = PropertyDefName.XdWorkgroupFile.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 6, Label = "Workgroupfile", Tooltip = "Workgroup or system file (MS Access only). ", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DbConnection.ToString(), PropertyDefName = PropertyDefName.XdUserId.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 7, Label = "User", Tooltip = "User id/User name (not for MS Access 2007)", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DbConnection.ToString(), PropertyDefName = PropertyDefName.XdPassword.ToString(), DataType = DataType.Password.ToString(), SequenceNumber = 8, Label = "Password", Tooltip = "Password (not for MS Access 2007)", Visible = true });
            // DbTable has five rows, numbered 1 to 5, that map a database table onto XML. The rows
            // give the table name, the XML element per record, the identifier column, the XML
            // element or attribute holding the identifier, and the identifier's data type.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DbTable.ToString(), PropertyDefName = PropertyDefName.XdTableName.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 1, Label = "Target table name", Tooltip = "Name of target table in the database.", DefaultValue = "[table1]", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DbTable.ToString(), PropertyDefName = PropertyDefName.XdRecordElement.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 2, Label = "Corresponding record element", Tooltip = "Name of XML-element that corresponds with a single database record.", DefaultValue = "<record_element>", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DbTable.ToString(), PropertyDefName = PropertyDefName.XdIdColumn.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 3, Label = "Identifier column", Tooltip = "Name of table column that contains a unique record identifier.", DefaultValue = "[ID]", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DbTable.ToString(), PropertyDefName = PropertyDefName.XdIdElement.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 4, Label = "Corresponding XML data element", Tooltip = "Name of the XML element or attribute that contains the identifying value for a record.", DefaultValue = "<id>", Visible = true });
            // The Items string is a comma-separated list of choices, here two entries. The
            // DefaultValue "numeric" is one of those entries. The same Items and default appear
            // again for the TdTable filter.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DbTable.ToString(), PropertyDefName = PropertyDefName.XdIdDatatype.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 5, Label = "Datatype", Tooltip = "Datatype of the identifier.", Items = "character,numeric", DefaultValue = "numeric", Visible = true });
            // DbInsertQuery has one Memo row. Its default shows the placeholder conventions that
            // the tooltip describes: field names in square brackets, and element or attribute
            // names in angle brackets, with "@" separating an element from an attribute.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DbInsertQuery.ToString(), PropertyDefName = PropertyDefName.XdInsertQuery.ToString(), DataType = DataType.Memo.ToString(), SequenceNumber = 1, Label = "INSERT query", Tooltip = "SQL INSERT query to insert element-data into a table.\n\nA WHERE clause is allowed, but not needed. The Media Server\nadds or extends a WHERE clause with a check on Id (must not exist).\n\nEnter elementnames as <name>,\nenter attributes as <address@street>,\nenter fieldnames as [name] or [street].\nUse square brackets as name-delimiter.\nUse single quotes as text-delimiter.\nNB: for a MS Access-database you must use field and\n    element names in the order they appear in the\n    XML source.", DefaultValue = "INSERT INTO MyTable ([name], [street]) VALUES (<name>, <address@street>)", Visible = true });
            // DbUpdateQuery mirrors the insert filter with one Memo row. The property name
            // XdUpdateQuery differs from the insert row's name, so the two never collide even
            // under a shared lookup.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DbUpdateQuery.ToString(), PropertyDefName = PropertyDefName.XdUpdateQuery.ToString(), DataType = DataType.Memo.ToString(), SequenceNumber = 1, Label = "UPDATE query", Tooltip = "SQL UPDATE query to update element-data in a table.\n\nA WHERE clause is allowed, but not needed. The Media Server\nadds or extends a WHERE clause with a check on Id (must exist).\n\nEnter elementnames as <name>,\nenter attributes as <address@street>,\nenter fieldnames as [name] or [street].\nUse square brackets as name-delimiter.\nUse single quotes as text-delimiter.\nE.g. UPDATE [MyTable]\n     SET [name] = '<name>',\n     SET [street] = '<address@street>',\n     SET [number] = <address@number>", DefaultValue = "UPDATE [MyTable] SET [name] = '<name>', SET [street] = '<address@street>'", Visible = true });
            // The filter and its only property share the name Displaymode. The default "Center" is
            // the first of the five comma-separated Items.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Displaymode.ToString(), PropertyDefName = PropertyDefName.Displaymode.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 1, Label = "Displaymode", Items = "Center,Normal,Stretch,Tile,Zoom", Tooltip = "NOT IMPLEMENTED (For future use: specifies how the image must be handled by the player)", DefaultValue = "Center", Visible = true });
            // ExcelView has six rows, numbered 1 to 6. The worksheet row uses the DropDown data
            // type but defines no Items here, unlike the DropDownList rows elsewhere that carry
            // literal choices.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ExcelView.ToString(), PropertyDefName = PropertyDefName.ExcelWorksheet.ToString(), DataType = DataType.DropDown.ToString(), SequenceNumber = 1, Label = "Worksheet", Tooltip = "Name of the worksheet that you want to be selected.\r\nLeave empty to get the default worksheet.\r\nIf you open the list you see an extra column with\r\nthe used range values of each worksheet.", DefaultValue = "", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ExcelView.ToString(), PropertyDefName = PropertyDefName.ExcelRange.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 2, Label = "Range to display", Tooltip = "Range within the worksheet that must be displayed.\r\nFor example 'A1:G15'.\r\nLeave this field empty to get the range of all used cells.", DefaultValue = "", Visible = true });
            // Bool defaults are written as "True" or "False", the same text that bool.ToString
            // produces and that bool.Parse accepts. In this filter, only Display zeros defaults to
            // "True"; the other three Bool rows default to "False".
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ExcelView.ToString(), PropertyDefName = PropertyDefName.ExcelDisplayGridlines.ToString(), DataType = DataType.Bool.ToString(), SequenceNumber = 3, Label = "Display gridlines", Tooltip = "Uncheck to hide the gridlines", DefaultValue = "False", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ExcelView.ToString(), PropertyDefName = PropertyDefName.ExcelDisplayZeros.ToString(), DataType = DataType.Bool.ToString(), SequenceNumber = 4, Label = "Display zeros", Tooltip = "Uncheck to hide the zeros", DefaultValue = "True", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ExcelView.ToString(), PropertyDefName = PropertyDefName.ExcelUpdateLinks.ToString(), DataType = DataType.Bool.ToString(), SequenceNumber = 5, Label = "Update Links", Tooltip = "Check to update content from external files", DefaultValue = "False", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ExcelView.ToString(), PropertyDefName = PropertyDefName.ExcelRefreshConnections.ToString(), DataType = DataType.Bool.ToString(), SequenceNumber = 6, Label = "Refresh Connections", Tooltip = "Check to refresh connections to external data (database, ...)", DefaultValue = "False", Visible = true });
            // FacebookGraphApi has a single Memo row whose default is a sample query parameter
            // string.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.FacebookGraphApi.ToString(), PropertyDefName = PropertyDefName.FacebookGraphParameter.ToString(), DataType = DataType.Memo.ToString(), SequenceNumber = 1, Label = "Graph API parameter", DefaultValue = "me?fields=id,name,posts.fields(story)", Tooltip = "Enter a Facebook Graph API parameter.\nTip: use Facebook Graph API Explorer to find possible values.", Visible = true });
            // JustWait and Wait, the latter defined near the end of the table, both use the
            // WaitTimeSec property name with an integer default of "0". They are separate rows
            // because their filter names differ.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.JustWait.ToString(), PropertyDefName = PropertyDefName.WaitTimeSec.ToString(), DataType = DataType.Integer.ToString(), SequenceNumber = 1, Label = "Wait time (sec)", Tooltip = "Number of seconds to pause the execution of this transformation", DefaultValue = "0", Visible = true });
            // ReadDatabase has three rows: an optional description, the XML tag for the table, and
            // the SELECT statement. The Description property name is reused by the Xslt filter.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ReadDatabase.ToString(), PropertyDefName = PropertyDefName.Description.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 1, Label = "Description", Tooltip = "Optional description for this filter", DefaultValue = "", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ReadDatabase.ToString(), PropertyDefName = PropertyDefName.DbTableTag.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 2, Label = "Table tag", Tooltip = "Tagname of XML element that represents the table", DefaultValue = "table1", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ReadDatabase.ToString(), PropertyDefName = PropertyDefName.DbSqlSelect.ToString(), DataType = DataType.Memo.ToString(), SequenceNumber = 3, Label = "SQL SELECT", Tooltip = "SQL SELECT command that selects the data from the database", DefaultValue = "SELECT * FROM table1", Visible = true });
            // Resize has two integer rows with defaults 320 and 240, the same numbers as the Crop
            // size defaults, but stored as independent rows.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Resize.ToString(), PropertyDefName = PropertyDefName.Width.ToString(), DataType = DataType.Integer.ToString(), SequenceNumber = 1, Label = "Resize width (pixels)", DefaultValue = "320", Tooltip = "Stretch or shrink the original picture to the specified width", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Resize.ToString(), PropertyDefName = PropertyDefName.Height.ToString(), DataType = DataType.Integer.ToString(), SequenceNumber = 2, Label = "Resize height (pixels)", DefaultValue = "240", Tooltip = "Stretch or shrink the original picture to the specified height", Visible = true });
            // Rotate has three rows. The angle is an integer whose sign sets the direction: -90
            // turns left and +90 turns right. The default of 0 leaves the image unrotated.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Rotate.ToString(), PropertyDefName = PropertyDefName.RotateAngle.ToString(), DataType = DataType.Integer.ToString(), SequenceNumber = 1, Label = "Rotation angle (degrees, -left, +right)", DefaultValue = "0", Tooltip = "Specify the desired rotation as a whole number of degrees. A negative number causes a rotation to the left (anti clockwise) and a positive number causes a rotation to the right (clockwise).", Visible = true });
            // The default "Crop image" is the first of the two comma-separated Items. Because the
            // items contain spaces, the exact text, including spaces, is what any stored value
            // must match.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Rotate.ToString(), PropertyDefName = PropertyDefName.RotateResizeMode.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 2, Label = "Resize canvas", DefaultValue = "Crop image", Items = "Crop image,Resize canvas", Tooltip = "Specify resize-mode to fit image after rotation.\nCrop image: image will be cropped by canvas-size\nResize canvas: resize the canvas so the image will fit", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Rotate.ToString(), PropertyDefName = PropertyDefName.RotateColor.ToString(), DataType = DataType.Color.ToString(), SequenceNumber = 3, Label = "Background color", Tooltip = "Name or hex value of the color to be used for background filling.\nLeave empty for transparant color.\n(Support of transparant colors\ndepends on imagetype).", DefaultValue = "Black", Visible = true });
            // SurroundWith stores its Header as a Memo and its Footer as a String.
            // TextSurroundWith, defined later, reuses the same two property names but makes both
            // Memo and leaves both defaults empty.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.SurroundWith.ToString(), PropertyDefName = PropertyDefName.Header.ToString(), DataType = DataType.Memo.ToString(), SequenceNumber = 1, Label = "Header lines", DefaultValue = "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><outertag>", Tooltip = "Enter the line(s) of XML that must be added to the beginning of the resulting XML document, usually a valid XML header and a start-tag for the XML root element.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.SurroundWith.ToString(), PropertyDefName = PropertyDefName.Footer.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 2, Label = "Footer lines", DefaultValue = "</outertag>", Tooltip = "Enter the line(s) of XML that must be added at the end of the resulting XML document, usually the closing tag for the XML root element.", Visible = true });
            // TdInsertQuery has one Memo row. Its default is built by joining lines with
            // Environment.NewLine, so the stored text uses the platform's line separator; the
            // tooltips instead embed literal "\n" or "\r\n" escapes. The default lists 24 columns
            // and 24 values in the same order. Text values are wrapped in single quotes, while
            // numeric and flag values are left bare.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TdInsertQuery.ToString(),
                PropertyDefName = PropertyDefName.TdInsertQuery.ToString(),
                DataType = DataType.Memo.ToString(),
                SequenceNumber = 1,
                Label = "INSERT query",
                Tooltip = "SQL INSERT query to insert Twitter-data into a table.\n\nA WHERE clause is allowed, but not needed. The Media Server\nadds or extends a WHERE clause with a check on the identifier\nthat you specify (must not exist already).\n\nEnter elementnames as <name>,\nenter attributes as <address@street>,\nenter fieldnames as [name] or [street].\nUse square brackets as name-delimiter.\nUse single quotes as text-delimiter.\nNB:  for an MS Access-database you must use field and\n     element names in the order they appear in the\n     Twitter source.\nTip: use the default-value for a complete and ordered\n     list of all available Twitter elements.",
                DefaultValue = "INSERT INTO [MyTable] " + Environment.NewLine +
                               "   ([created_at]," + Environment.NewLine +
                               "    [id]," + Environment.NewLine +
                               "    [id_str]," + Environment.NewLine +
                               "    [text]," + Environment.NewLine +
                               "    [source]," + Environment.NewLine +
                               "    [truncated]," + Environment.NewLine +
                               "    [in_reply_to_status_id]," + Environment.NewLine +
                               "    [in_reply_to_status_id_str]," + Environment.NewLine +
                               "    [in_reply_to_user_id]," + Environment.NewLine +
                               "    [in_reply_to_user_id_str]," + Environment.NewLine +
                               "    [in_reply_to_screen_name]," + Environment.NewLine +
                               "    [user]," + Environment.NewLine +
                               "    [geo]," + Environment.NewLine +
                               "    [coordinates]," + Environment.NewLine +
                               "    [place]," + Environment.NewLine +
                               "    [contributors]," + Environment.NewLine +
                               "    [retweet_count]," + Environment.NewLine +
                               "    [favorite_count]," + Environment.NewLine +
                               "    [entities]," + Environment.NewLine +
                               "    [favorited]," + Environment.NewLine +
                               "    [retweeted]," + Environment.NewLine +
                               "    [possibly_sensitive]," + Environment.NewLine +
                               "    [filter_level]," + Environment.NewLine +
                               "    [lang])" + Environment.NewLine +
                               " VALUES" + Environment.NewLine +
                               "   (<created_at>," + Environment.NewLine +
                               "    <id>," + Environment.NewLine +
                               "    '<id_str>'," + Environment.NewLine +
                               "    '<text>'," + Environment.NewLine +
                               "    '<source>'," + Environment.NewLine +
                               "    <truncated>," + Environment.NewLine +
                               "    <in_reply_to_status_id>," + Environment.NewLine +
                               "    '<in_reply_to_status_id_str>'," + Environment.NewLine +
                               "    <in_reply_to_user_id>," + Environment.NewLine +
                               "    '<in_reply_to_user_id_str>'," + Environment.NewLine +
                               "    '<in_reply_to_screen_name>'," + Environment.NewLine +
                               "    '<user>'," + Environment.NewLine +
                               "    '<geo>'," + Environment.NewLine +
                               "    '<coordinates>'," + Environment.NewLine +
                               "    '<place>'," + Environment.NewLine +
                               "    '<contributors>'," + Environment.NewLine +
                               "    <retweet_count>," + Environment.NewLine +
                               "    <favorite_count>," + Environment.NewLine +
                               "    '<entities>'," + Environment.NewLine +
                               "    <favorited>," + Environment.NewLine +
                               "    <retweeted>," + Environment.NewLine +
                               "    <possibly_sensitive>," + Environment.NewLine +
                               "    '<filter_level>'," + Environment.NewLine +
                               "    '<lang>')",
                Visible = true
            });
            // TdTable repeats four DbTable property names (table name, identifier column,
            // identifier element and identifier data type) but omits the record-element row. The
            // remaining rows are renumbered 1 to 4, so the same property has different sequence
            // numbers in the two filters.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TdTable.ToString(), PropertyDefName = PropertyDefName.XdTableName.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 1, Label = "Target table name", Tooltip = "Name of target table in the database.", DefaultValue = "[table1]", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TdTable.ToString(), PropertyDefName = PropertyDefName.XdIdColumn.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 2, Label = "Identifier column", Tooltip = "Name of table column that contains an unique record identifier.", DefaultValue = "[ID]", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TdTable.ToString(), PropertyDefName = PropertyDefName.XdIdElement.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 3, Label = "Corresponding XML data element", Tooltip = "Name of the XML element or attribute that contains the identifying value for a record.", DefaultValue = "<id>", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TdTable.ToString(), PropertyDefName = PropertyDefName.XdIdDatatype.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 4, Label = "Datatype", Tooltip = "Datatype of the identifier.", Items = "character,numeric", DefaultValue = "numeric", Visible = true });
            // ThrowException has a single String row holding the message text, with the built-in
            // default "Custom message".
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ThrowException.ToString(), PropertyDefName = PropertyDefName.Message.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 1, Label = "Message", DefaultValue = "Custom message", Tooltip = "Enter a message text that will be used as the text of the intentionally thrown exception.", Visible = true });
            // TwitterSearch has 18 rows, numbered 1 to 18, and GetByFilterDefName returns them in
            // that order. The output format default "json" is one of the three comma-separated
            // Items.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterOutputFormat.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 1, Label = "Output type", Items = "atom,json,rss", DefaultValue = "json", Tooltip = "Enter item from the list to specify the type of XML-file to generate", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterAllWords.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 2, Label = "All of these words", DefaultValue = "", Tooltip = "Include only tweets that contain all of these words. Use spaces to separate the words.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterExactPhrase.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 3, Label = "This exact phrase", DefaultValue = "", Tooltip = "Include only tweets that contain this exact phrase", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterAnyWord.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 4, Label = "Any of these words", DefaultValue = "", Tooltip = "Include only tweets that contain at least one of these words", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterExcludeWords.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 5, Label = "None of these words", DefaultValue = "", Tooltip = "Exclude tweets that contain at least one of these words", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterHashTags.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 6, Label = "Any of these hashtags", DefaultValue = "", Tooltip = "Include only tweets that contain any of these hastags. Use a space to separate the hashtags. Don't use a #-sign.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterLanguage.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 7, Label = "Written in (language)", DefaultValue = "", Tooltip = "Include only tweets that are written in this language.\nUse a valid languagecode for Twitter, e.g. 'en', 'nl'.\nSee https://api.twitter.com/1/help/languages.xml \nfor a list of currently supported language-codes", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterFromAccounts.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 8, Label = "From these accounts", DefaultValue = "", Tooltip = "Include only tweets that originate from one of these accounts. Use space as separator.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterToAccounts.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 9, Label = "To these accounts", DefaultValue = "", Tooltip = "Include only tweets that are addressed to at least one of these accounts. Use space as separator.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterMentionedAccounts.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 10, Label = "Mentioning these accounts", DefaultValue = "", Tooltip = "Include only tweets that refer to at least one of these accounts. Use space as separator.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterGeoCode.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 11, Label = "Near place", DefaultValue = "", Tooltip = "Include only tweets that originate from a location near these coordinates.\nUse longitude, latitude, radius (km/mi)\ne.g. '50.937256,5.796876,20km'.", Visible = true });
            // Sequence numbers 12 to 16 are Bool rows. The three "include only" flags default to
            // "False", and the two "exclude" flags default to "True".
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterPositive.ToString(), DataType = DataType.Bool.ToString(), SequenceNumber = 12, Label = "Positive :)  ", DefaultValue = "False", Tooltip = "Include only tweets that are marked with a positive sign :)", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterNegative.ToString(), DataType = DataType.Bool.ToString(), SequenceNumber = 13, Label = "Negative :(  ", DefaultValue = "False", Tooltip = "Include only tweets that are marked with a negative sign :(", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterQuestion.ToString(), DataType = DataType.Bool.ToString(), SequenceNumber = 14, Label = "Question ?  ", DefaultValue = "False", Tooltip = "Include only tweets that contain a question mark ?", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterRetweets.ToString(), DataType = DataType.Bool.ToString(), SequenceNumber = 15, Label = "Exclude retweets", DefaultValue = "True", Tooltip = "Exclude tweets that are retweets of another tweet", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterReplies.ToString(), DataType = DataType.Bool.ToString(), SequenceNumber = 16, Label = "Exclude replies", DefaultValue = "True", Tooltip = "Exclude tweets that are a reply to a user", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterAge.ToString(), DataType = DataType.Integer.ToString(), SequenceNumber = 17, Label = "Max age (days)", DefaultValue = "", Tooltip = "This limits the result to tweets that are younger\nthan this number of days.\nUse 0 to see today's tweets only.\nNB: Twitter limits the availability of older\ntweets in search-results via API-calls,\nso you might miss some expected results.", Visible = true });
            // The max count row is an integer with a built-in default of "20". A value saved in
            // the database for this filter and property overrides it when the table is built.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterSearch.ToString(), PropertyDefName = PropertyDefName.TwitterMaxCount.ToString(), DataType = DataType.Integer.ToString(), SequenceNumber = 18, Label = "Max count", DefaultValue = "20", Tooltip = "Maximum number of tweets to return (within the limits of Twitter).", Visible = true });
            // TwitterStreamParameters has five rows. The filter level default "none" is the first
            // of the three Items.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterStreamParameters.ToString(), PropertyDefName = PropertyDefName.TwitterStreamFilterLevel.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 1, Label = "Filter level", Items = "none,low,medium", DefaultValue = "none", Tooltip = "Enter filter level from the list. 'None' gives all results, 'low' gives fewer results and 'medium' gives the fewest (but most relevant) results.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterStreamParameters.ToString(), PropertyDefName = PropertyDefName.TwitterStreamLanguage.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 2, Label = "Language code(s)", DefaultValue = "", Tooltip = "List of language codes to reduce results.\nE.g. the value 'en,nl' would give results in English and Dutch.\nData for which Twitter cannot detect the language will allways be included.\nThis filter acts as an AND condition.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterStreamParameters.ToString(), PropertyDefName = PropertyDefName.TwitterStreamFollow.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 3, Label = "Follow user(s)", DefaultValue = "", Tooltip = "Include only data from the specified user(s).\nEnter a comma separated list of user id's.\nThis filter acts as an AND condition.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterStreamParameters.ToString(), PropertyDefName = PropertyDefName.TwitterStreamTrack.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 4, Label = "Track", DefaultValue = "", Tooltip = "A comma-separated list of phrases which will be used to determine\nwhat Tweets will be delivered on the stream.\nA phrase may be one or more terms separated by spaces,\nand a phrase will match if all of the terms in the phrase\nare present in the Tweet, regardless of order and ignoring case.\nBy this model, you can think of commas as logical ORs,\nwhile spaces are equivalent to logical ANDs\n(e.g. ‘the Twitter’ is the AND Twitter,\nand ‘the,Twitter’ is the OR Twitter).\nThis filter acts as an AND condition.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TwitterStreamParameters.ToString(), PropertyDefName = PropertyDefName.TwitterStreamLocations.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 5, Label = "Locations", DefaultValue = "", Tooltip = "A comma-separated list of longitude,latitude pairs\nspecifying a set of bounding boxes to filter tweets by.\nThis filter acts as an OR condition.", Visible = true });
            // Unlike JustWait, this Wait row sets DefaultValue before Tooltip in the initializer.
            // The order of assignments in an object initializer does not change the result.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Wait.ToString(), PropertyDefName = PropertyDefName.WaitTimeSec.ToString(), DataType = DataType.Integer.ToString(), SequenceNumber = 1, Label = "Wait time (sec)", DefaultValue = "0", Tooltip = "Enter the number of seconds to wait before executing the next filter or ending this transformation.", Visible = true });
            // Xslt has two rows. The property name Xslt is the same text as the filter name, and
            // the Description property name is shared with ReadDatabase.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Xslt.ToString(), PropertyDefName = PropertyDefName.Description.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 1, Label = "Description", DefaultValue = "", Tooltip = "This is an optional description for the filter. Use it for a global explanation of the purpose of the XSLT code.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Xslt.ToString(), PropertyDefName = PropertyDefName.Xslt.ToString(), DataType = DataType.Memo.ToString(), SequenceNumber = 2, Label = "XSLT", DefaultValue = "", Tooltip = "Specify XSLT-code that transforms the given XML-source to a channel or whatever you would like to create from the XML-source.", Visible = true });
            // Encryption has six rows, numbered 1 to 6. The action default "encrypt" is the first
            // of its two Items.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Encryption.ToString(), PropertyDefName = PropertyDefName.EncAction.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 1, Label = "Action", Items = "encrypt,decrypt", DefaultValue = "encrypt", Tooltip = "Specify if you want to encrypt or decrypt the source.", Visible = true });
            // The Items text comes from enum member names. EncryptionAlgorithm.Base64.ToString() +
            // "," + EncryptionAlgorithm.AES256.ToString() yields "Base64,AES256". The default uses
            // the same ToString, so renaming an enum member changes both the Items and the stored
            // default text together.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Encryption.ToString(), PropertyDefName = PropertyDefName.EncAlgorithm.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 2, Label = "Algorithm", Items = EncryptionAlgorithm.Base64.ToString()+","+EncryptionAlgorithm.AES256.ToString(), DefaultValue = EncryptionAlgorithm.Base64.ToString(), Tooltip = "Specify the algorithm for the encryption.", Visible = true });
            // The initialization vector and the key both use the Password data type and start with
            // an empty default. Like every other row, they pass through the database sync below.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Encryption.ToString(), PropertyDefName = PropertyDefName.EncInitializationVector.ToString(), DataType = DataType.Password.ToString(), SequenceNumber = 3, Label = "Initialization Vector", DefaultValue = "", Tooltip = "Specify the initialization vector for the encryption.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Encryption.ToString(), PropertyDefName = PropertyDefName.EncKey.ToString(), DataType = DataType.Password.ToString(), SequenceNumber = 4, Label = "Key", DefaultValue = "", Tooltip = "Specify the key for the encryption.", Visible = true });
            // The cipher and padding lists are plain comma-separated text. Their defaults, "CBC"
            // and "None", each appear among their own Items.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Encryption.ToString(), PropertyDefName = PropertyDefName.EncCipherMode.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 5, Label = "Cipher Mode", Items = "CBC,CFB,CTS,ECB,OFB", DefaultValue = "CBC", Tooltip = "Specify the mode for the encryption.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.Encryption.ToString(), PropertyDefName = PropertyDefName.EncPaddingMode.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 6, Label = "Padding Mode", Items = "ANSIX923,ISO10126,None,PKCS7,Zeros", DefaultValue = "None", Tooltip = "Specify the padding for the encryption.", Visible = true });
            // TextSurroundWith has two Memo rows, both with empty defaults. It shares its property
            // names with SurroundWith, so lookups must include the filter name.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TextSurroundWith.ToString(), PropertyDefName = PropertyDefName.Header.ToString(), DataType = DataType.Memo.ToString(), SequenceNumber = 1, Label = "Header lines", DefaultValue = "", Tooltip = "Enter the line(s) that must be added to the beginning of the resulting text document.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.TextSurroundWith.ToString(), PropertyDefName = PropertyDefName.Footer.ToString(), DataType = DataType.Memo.ToString(), SequenceNumber = 2, Label = "Footer lines", DefaultValue = "", Tooltip = "Enter the line(s) that must be added at the end of the resulting text document.", Visible = true });
            // ApiParameters has three rows: the verb, whose default "GET" is the first of two
            // Items, followed by headers and body as Memo rows.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ApiParameters.ToString(), PropertyDefName = PropertyDefName.ApiVerb.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 1, Label = "API Verb", Items = "GET,POST", DefaultValue = "GET", Tooltip = "HTTP verb to be used", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ApiParameters.ToString(), PropertyDefName = PropertyDefName.ApiHeaders.ToString(), DataType = DataType.Memo.ToString(), SequenceNumber = 2, Label = "API Headers", DefaultValue = "", Tooltip = "HTTP headers to be used. Separate headers with a new line.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ApiParameters.ToString(), PropertyDefName = PropertyDefName.ApiBody.ToString(), DataType = DataType.Memo.ToString(), SequenceNumber = 3, Label = "API Body", DefaultValue = "", Tooltip = "HTTP body to be used.", Visible = true });
            // ApiOauth2 has three rows. The third, the access token, is the first row in the table
            // with Visible set to false.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ApiOauth2.ToString(), PropertyDefName = PropertyDefName.ApiOauth2Url.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 1, Label = "Url", DefaultValue = "", Tooltip = "Url to get a new acces token.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ApiOauth2.ToString(), PropertyDefName = PropertyDefName.ApiOauth2Body.ToString(), DataType = DataType.Memo.ToString(), SequenceNumber = 2, Label = "Body", DefaultValue = "", Tooltip = "Body of the request.", Visible = true });
            // Hidden rows still take part in lookups and in the database default sync. Only this
            // row and the matching token row of EmbeddedSource are marked not visible.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.ApiOauth2.ToString(), PropertyDefName = PropertyDefName.ApiOauth2AccessToken.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 3, Label = "Access Token", DefaultValue = "", Tooltip = "Current valid access token.", Visible = false });

            // Embedded Source
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.EmbeddedSource.ToString(), PropertyDefName = PropertyDefName.EsSaveMode.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 1, Label = "Save Mode", Items = "file,embed in parent", DefaultValue = "file", Tooltip = "Choose where the data is saved: in the parent file or in a standalone file", Visible = true });
            // EmbeddedSource has 14 rows, numbered 1 to 14. The save mode row before this one
            // offers "file" or "embed in parent", with "file" as the default.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.EmbeddedSource.ToString(), PropertyDefName = PropertyDefName.EsChangeSourceData.ToString(), DataType = DataType.Bool.ToString(), SequenceNumber = 2, Label = "Change Source Data", DefaultValue = "False", Tooltip = "Changes the original file names in the source with the new file names.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.EmbeddedSource.ToString(), PropertyDefName = PropertyDefName.EsNaming.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 3, Label = "Naming", DefaultValue = "", Tooltip = "Defines the name of the file.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.EmbeddedSource.ToString(), PropertyDefName = PropertyDefName.EsSearchMode.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 4, Label = "Search Mode", Items = "xpath,regexp", DefaultValue = "xpath", Tooltip = "XPath or RegExp.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.EmbeddedSource.ToString(), PropertyDefName = PropertyDefName.EsSearchPattern.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 5, Label = "Search Pattern", DefaultValue = "", Tooltip = "XPath or RegExp Pattern.", Visible = true });
            // Download mode Items are built by joining four constants with commas. The default is
            // the first constant, so it is always one of the listed choices.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.EmbeddedSource.ToString(), PropertyDefName = PropertyDefName.EsDownloadMode.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 6, Label = "Download Mode", Items = DownloadModeConstants.Simple + "," + DownloadModeConstants.Parameter+ "," + DownloadModeConstants.RestApi+ "," + DownloadModeConstants.RestApiJson, DefaultValue = DownloadModeConstants.Simple, Tooltip = "Download Mode.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.EmbeddedSource.ToString(), PropertyDefName = PropertyDefName.EsUrl.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 7, Label = "Url", DefaultValue = "", Tooltip = "Url used to download the item(s)", Visible = true });
            // Sequence numbers 8 to 10 reuse the ApiVerb, ApiHeaders and ApiBody property names,
            // and 12 to 14 reuse the ApiOauth2 names, each with the same types and defaults as in
            // their own filters. They stay separate rows because the filter name differs.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.EmbeddedSource.ToString(), PropertyDefName = PropertyDefName.ApiVerb.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 8, Label = "API Verb", Items = "GET,POST", DefaultValue = "GET", Tooltip = "HTTP verb to be used", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.EmbeddedSource.ToString(), PropertyDefName = PropertyDefName.ApiHeaders.ToString(), DataType = DataType.Memo.ToString(), SequenceNumber = 9, Label = "API Headers", DefaultValue = "", Tooltip = "HTTP headers to be used. Separate headers with a new line.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.EmbeddedSource.ToString(), PropertyDefName = PropertyDefName.ApiBody.ToString(), DataType = DataType.Memo.ToString(), SequenceNumber = 10, Label = "API Body", DefaultValue = "", Tooltip = "HTTP body to be used.", Visible = true });
            // The OAuth 2 mode default "none" is the first of three Items.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.EmbeddedSource.ToString(), PropertyDefName = PropertyDefName.EsOauth2Mode.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 11, Label = "OAuth 2 Mode", Items = "none,parent,custom", DefaultValue = "none", Tooltip = "Use OAuth 2.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.EmbeddedSource.ToString(), PropertyDefName = PropertyDefName.ApiOauth2Url.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 12, Label = "OAuth 2 Access Token Url", DefaultValue = "", Tooltip = "Url to get a new acces token.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.EmbeddedSource.ToString(), PropertyDefName = PropertyDefName.ApiOauth2Body.ToString(), DataType = DataType.Memo.ToString(), SequenceNumber = 13, Label = "Body", DefaultValue = "", Tooltip = "Body of the request.", Visible = true });
            // This is the second and last row with Visible set to false: the access token copy
            // inside EmbeddedSource.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.EmbeddedSource.ToString(), PropertyDefName = PropertyDefName.ApiOauth2AccessToken.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 14, Label = "Access Token", DefaultValue = "", Tooltip = "Current valid access token.", Visible = false });

            // FindAndReplace
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.FindAndReplace.ToString(), PropertyDefName = PropertyDefName.FindString.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 1, Label = "Find what", DefaultValue = "", Tooltip = "Text to search for.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.FindAndReplace.ToString(), PropertyDefName = PropertyDefName.ReplaceString.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 2, Label = "Replace with", DefaultValue = "", Tooltip = "Text that replaces the found text.", Visible = true });
            // Search mode offers three comma-separated choices, and its default "normal" is the
            // first of them.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.FindAndReplace.ToString(), PropertyDefName = PropertyDefName.SearchMode.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 3, Label = "Search Mode", Items = "normal,extended,regexp", DefaultValue = "normal", Tooltip = "Normal, Extended or RegExp.", Visible = true });
            // Match case defaults to "True" and whole-word matching to "False", both written in
            // bool.ToString casing.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.FindAndReplace.ToString(), PropertyDefName = PropertyDefName.CaseSensitive.ToString(), DataType = DataType.Bool.ToString(), SequenceNumber = 4, Label = "Match case", DefaultValue = "True", Tooltip = "Case sensitive or not.", Visible = true });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.FindAndReplace.ToString(), PropertyDefName = PropertyDefName.WordOnly.ToString(), DataType = DataType.Bool.ToString(), SequenceNumber = 5, Label = "Word only", DefaultValue = "False", Tooltip = "Match whole word only.", Visible = true });

            // DataSelection
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DataSelection.ToString(), PropertyDefName = PropertyDefName.FindString.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 1, Label = "Search Pattern", DefaultValue = "", Tooltip = "Text to search for.", Visible = true });
            // DataSelection has five rows; the search pattern row before this one is sequence 1.
            // Here Items is assigned after Visible, which does not matter in an object
            // initializer. The default "always" is the first of the two Items.
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DataSelection.ToString(), PropertyDefName = PropertyDefName.ExecutionMode.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 2, Label = "Execution Mode", DefaultValue = "always", Tooltip = "Execute always or only once", Visible = true, Items = "always,once" });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DataSelection.ToString(), PropertyDefName = PropertyDefName.UniqueIdentifier.ToString(), DataType = DataType.String.ToString(), SequenceNumber = 3, Label = "Unique Identifier", DefaultValue = "", Tooltip = "Search field for unique identifer", Visible = true });
            // Cache mode defaults to "source", the first of its two Items. The next row is an
            // integer whose built-in default is "1".
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DataSelection.ToString(), PropertyDefName = PropertyDefName.CacheMode.ToString(), DataType = DataType.DropDownList.ToString(), SequenceNumber = 4, Label = "Cache Mode", DefaultValue = "source", Tooltip = "Decides when the data is deleted", Visible = true , Items = "source,time" });
            PropertyDefTable.Add(new DTO.PropertyDef { FilterDefName = FilterDefName.DataSelection.ToString(), PropertyDefName = PropertyDefName.ExpirationInterval.ToString(), DataType = DataType.Integer.ToString(), SequenceNumber = 5, Label = "ExpirationInterval", DefaultValue = "1", Tooltip = "Decides when the data is deleted", Visible = true });

            // Runs only on a build, after all rows exist. The context is disposed by the using
            // block once every row has been checked.
            using (var dbContext = DataBaseSupport.CreateDbContext())
            {
                // Set the default by the saved default
                foreach (var p in PropertyDefTable)
                {
                    // Looks up the saved default by both names, using the context opened above.
                    // This is one query per row, so a build issues as many lookups as there are
                    // rows.
                    var pd = PropertyDefault.GetByKeys(p.FilterDefName, p.PropertyDefName, dbContext);
                    // When a saved entry exists, it wins over the built-in value. For example,
                    // Border/BorderThickness is built with "1"; if "3" is stored for that pair,
                    // the cached row ends up with "3".
                    if (pd != null)
                    {
                        // Copies the stored value exactly as it is, whatever its content, so a
                        // default cleared in storage also clears the default in the table.
                        p.DefaultValue = pd.DefaultValue;
                    }
                    else
                    {
                        // When no entry is stored, the built-in default is saved. Later builds
                        // then read it back through the branch above, and a value edited in
                        // storage replaces the hard-coded one. This save call is not given the
                        // context opened above.
                        PropertyDefault.Save(new DTO.PropertyDefault { FilterDefName = p.FilterDefName, PropertyDefName = p.PropertyDefName, DefaultValue = p.DefaultValue});
                    }
                }
            }

            // Returns the now-built shared table, still inside the lock. This is the same list
            // object that the early return hands out on later calls.
            return PropertyDefTable;
            }
        }
    }
}
