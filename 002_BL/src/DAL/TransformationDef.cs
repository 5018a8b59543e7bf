/*
 * Serves a fixed catalogue of transformation definitions, built in memory on first use rather than
 * read from storage. The private GetAll fills a shared static list once under a lock and hands
 * that same list to every caller. The three public methods all go through GetAll, either sorting
 * the list by name or searching it for one exact name. Each entry pairs an enum-derived name with
 * a label, a media type, source and destination kinds, default extensions, flags for which kinds
 * of sources it accepts, a two-letter tag and a help text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DTO;
using DTO.Enums;

namespace DAL
{
    [ComVisible(false)]
    public static class TransformationDef
    {
        /// <summary>
        /// Shared cache of all definitions, filled once by GetAll. The capacity of 16 is only an
        /// initial size; GetAll adds 18 entries, so the list grows past it on the first fill.
        /// </summary>
        private static readonly List<DTO.TransformationDef> TransformationDefsTable = new List<DTO.TransformationDef>(16);

        /// <summary>
        /// Sorts the shared cached list itself in place, not a copy, using culture-aware string
        /// comparison on TransformationDefName, so every later caller of GetAll also sees name
        /// order. For example, JsonToXml, added near the end, moves ahead of
        /// MultipleTextToSingleText. Names come from enum ToString and are never null, so CompareTo
        /// never meets a null.
        /// </summary>
        public static List<DTO.TransformationDef> GetAllOrderByName()
        {
            var transformationDefinitions = GetAll();
            transformationDefinitions.Sort((t1, t2) => t1.TransformationDefName.CompareTo(t2.TransformationDefName));
            return transformationDefinitions;
        }

        /// <summary>
        /// Returns the first entry whose name equals the argument exactly (string ==, ordinal and
        /// case-sensitive), or null when none matches. For example, "XmlToXml" finds the Xx entry
        /// while "xmltoxml" finds nothing.
        /// </summary>
        public static DTO.TransformationDef GetByTransformationDefName(string transformationDefName)
        {
            var transformationDefs = GetAll();
            var transformationDefinition = transformationDefs.Find(tD => tD.TransformationDefName == transformationDefName);
            return transformationDefinition;
        }

        /// <summary>
        /// Runs the same lookup as GetByTransformationDefName: an exact, case-sensitive match over
        /// the cached list, returning null when the name is absent.
        /// </summary>
        public static DTO.TransformationDef GetByName(string transformationDefName)
        {
            var transformationDefs = GetAll();
            var transformationDefinition = transformationDefs.Find(tT =>  tT.TransformationDefName == transformationDefName);
            return transformationDefinition;
        }

        /// <summary>
        /// Builds the table on the first call and returns the shared list on every call. The lock
        /// makes the count check and the fill one step, so two first callers cannot both add the
        /// entries. It does not cover what callers do with the list after it is returned.
        /// </summary>
        private static List<DTO.TransformationDef> GetAll()
        {
            lock (TransformationDefsTable)
            {
            // A non-empty table means the fill has already run; this check is what keeps the
            // entries from being added twice.
            if (TransformationDefsTable.Count > 0) {
                return TransformationDefsTable;
            }

            // Entries are added in a fixed order that is not alphabetical: the last three follow
            // XmlToXml, which is why GetAllOrderByName sorts. SourceType and DestinationType hold
            // either file-dialog filter strings in description|pattern pairs or a plain word such
            // as Database for kinds that are not files.
            TransformationDefsTable.Add( new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.ChnToChannel.ToString(),
                MediaType = DTO.Enums.MediaType.Text,
                Label = "Channel to channel",
                MustHaveSource = true,
                SourceType = "Channel file (*.chn)|*.chn|All files (*.*)|*.*",
                DefaultSourceExtension = ".chn",
                DestinationType = "Channel file (*.chn)|*.chn|All files (*.*)|*.*",
                DefaultDestinationExtension = ".chn",
                MultipleSourcesAllowed = false,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = true,
                IndirectSourcesDbAllowed = true,
                Tag = "Cc",
                Description = "Create channel.\nCopies channel file and other files to a channel directory."
            });

            // The source is the word Database, so DefaultSourceExtension is empty. Only direct
            // sources are allowed; both indirect flags are false.
            TransformationDefsTable.Add( new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.DatabaseToXml.ToString(),
                MediaType = DTO.Enums.MediaType.DataBase,
                Label = "Database to XML",
                MustHaveSource = true,
                SourceType = "Database",
                DefaultSourceExtension = "",
                DestinationType = "XML-files (*.xml)|*.xml|All files (*.*)|*.*",
                DefaultDestinationExtension = ".xml",
                MultipleSourcesAllowed = false,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = false,
                IndirectSourcesDbAllowed = false,
                Tag = "Dx",
                Description = "Executes a SQL SELECT statement on a SQL database table\nand saves the result as a XML file."
            });

            // The only entry with MustHaveSource false. Every source flag is false too, and both
            // kinds read (none) with empty extensions.
            TransformationDefsTable.Add( new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.DummyOperations.ToString(),
                MediaType = DTO.Enums.MediaType.Dummy,
                Label = "Dummy operations",
                MustHaveSource = false,
                SourceType = "(none)",
                DefaultSourceExtension = "",
                DestinationType = "(none)",
                DefaultDestinationExtension = "",
                MultipleSourcesAllowed = false,
                DirectSourcesAllowed = false,
                IndirectSourcesAllowed = false,
                IndirectSourcesDbAllowed = false,
                Tag = "Do",
                Description = "Just wait a given amount of time.\nCan be used for testing or as\na trigger for other transformations.\nYou can also simulate an exception to test\n'exceptional' behaviour."
            });

            // The filter lists both .xls and .xlsx, but the default source extension is .xls. Of
            // the four image patterns, the destination defaults to .jpg.
            TransformationDefsTable.Add( new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.ExcelToPicture.ToString(),
                MediaType = DTO.Enums.MediaType.Excel,
                Label = "Excel to picture",
                MustHaveSource = true,
                SourceType = "Excel files(*.xls;*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*",
                DefaultSourceExtension = ".xls",
                DestinationType = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG|All files (*.*)|*.*",
                DefaultDestinationExtension = ".jpg",
                MultipleSourcesAllowed = false,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = true,
                IndirectSourcesDbAllowed = true,
                Tag = "Ep",
                Description = "Take a snapshot of an Excel-sheet\nand save the result as a picture."
            });

            // As with the Twitter entries, the source kind is an account word, here
            // FacebookAccount, with an empty extension, and only direct sources are allowed.
            TransformationDefsTable.Add( new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.FacebookToXml.ToString(),
                MediaType = DTO.Enums.MediaType.Facebook,
                Label = "Facebook to XML",
                MustHaveSource = true,
                SourceType = "FacebookAccount",
                DefaultSourceExtension = "",
                DestinationType = "XML-files (*.xml)|*.xml|All files (*.*)|*.*",
                DefaultDestinationExtension = ".xml",
                MultipleSourcesAllowed = false,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = false,
                IndirectSourcesDbAllowed = false,
                Tag = "Fx",
                Description = "Get data from Facebook and save them as XML file."
            });

            // One of three entries with MultipleSourcesAllowed true, alongside the two combine
            // entries. Both kinds accept any file, and .$$$ is the default extension on both
            // sides.
            TransformationDefsTable.Add( new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.FileCopy.ToString(),
                MediaType = DTO.Enums.MediaType.Text,
                Label = "File copy",
                MustHaveSource = true,
                SourceType = "All files (*.*)|*.*",
                DefaultSourceExtension = ".$$$",
                DestinationType = "All files (*.*)|*.*",
                DefaultDestinationExtension = ".$$$",
                MultipleSourcesAllowed = true,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = true,
                IndirectSourcesDbAllowed = true,
                Tag = "Ff",
                Description = "Copy file or files that match a given filemask."
            });

            // Shares the image destination filter and the .jpg default with the Excel and picture
            // entries; the source is an .htm or .html page.
            TransformationDefsTable.Add( new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.HtmlToPicture.ToString(),
                MediaType = DTO.Enums.MediaType.WebPage,
                Label = "Html to picture",
                MustHaveSource = true,
                SourceType = "Web page (*.htm;*.html)|*.htm;*.html|All files (*.*)|*.*",
                DefaultSourceExtension = ".html",
                DestinationType = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG|All files (*.*)|*.*",
                DefaultDestinationExtension = ".jpg",
                MultipleSourcesAllowed = false,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = true,
                IndirectSourcesDbAllowed = true,
                Tag = "Hp",
                Description = "Take a snapshot of a webpage and save it as a picture."
            });

            // Accepts several sources, direct ones only. Besides XML, its source filter also
            // offers channel files.
            TransformationDefsTable.Add( new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.MultipleXmlToSingleXml.ToString(),
                MediaType = DTO.Enums.MediaType.Text,
                Label = "Multiple XML to single XML",
                MustHaveSource = true,
                SourceType = "XML-files (*.xml)|*.xml|Channel file (*.chn)|*.chn|All files (*.*)|*.*",
                DefaultSourceExtension = ".xml",
                DestinationType = "XML-files (*.xml)|*.xml|All files (*.*)|*.*",
                DefaultDestinationExtension = ".xml",
                MultipleSourcesAllowed = true,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = false,
                IndirectSourcesDbAllowed = false,
                Tag = "Mx",
                Description = "Combine 1, 2 or more XML files into a single XML file\nwith your own header and footer."
            });


            // Image in and image out, with .jpg as the default on both sides and all three source
            // flags set.
            TransformationDefsTable.Add(new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.PictureToPicture.ToString(),
                MediaType = DTO.Enums.MediaType.Image,
                Label = "Picture to picture",
                MustHaveSource = true,
                SourceType = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG|All files (*.*)|*.*",
                DefaultSourceExtension = ".jpg",
                DestinationType = "Image files(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG|All files (*.*)|*.*",
                DefaultDestinationExtension = ".jpg",
                MultipleSourcesAllowed = false,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = true,
                IndirectSourcesDbAllowed = true,
                Tag = "Pp",
                Description = "Read a picture file,\napply filters and then save it."
            });


            // The only entry that refuses direct sources while allowing indirect ones.
            // IndirectSourcesDbAllowed is still false, so the two indirect flags are not always
            // set together.
            TransformationDefsTable.Add( new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.RegisterEmbeddedSources.ToString(),
                MediaType = DTO.Enums.MediaType.SourceContainer,
                Label = "Register embedded sources",
                MustHaveSource = true,
                SourceType = "All files (*.*)|*.*",
                DefaultSourceExtension = ".xml",
                DestinationType = "All files (*.*)|*.*",
                DefaultDestinationExtension = ".xml",
                MultipleSourcesAllowed = false,
                DirectSourcesAllowed = false,
                IndirectSourcesAllowed = true,
                IndirectSourcesDbAllowed = false,
                Tag = "Rs",
                Description = "Find embedded sources in a given source file\nand store the found addresses in the database for later use.\nThe advantage above regular use of embedded sources\nis that only unique addresses will be stored and the\nembedded sources are not retrieved until they are really needed."
            });


            // Shares MediaType Twitter and SourceType TwitterAccount with the next entry. Only the
            // name, tag, label, description and the Database destination tell the two apart.
            TransformationDefsTable.Add( new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.TwitterToDatabase.ToString(),
                MediaType = DTO.Enums.MediaType.Twitter,
                Label = "Twitter, collect streaming data",
                MustHaveSource = true,
                SourceType = "TwitterAccount",
                DefaultSourceExtension = "",
                DestinationType = "Database",
                DefaultDestinationExtension = "",
                MultipleSourcesAllowed = false,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = false,
                IndirectSourcesDbAllowed = false,
                Tag = "Td",
                Description = "Read a continuous datastream from Twitter and save the data into a database."
            });

            // Differs from the entry above only in name, label, tag, description and its XML
            // destination.
            TransformationDefsTable.Add( new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.TwitterToXml.ToString(),
                MediaType = DTO.Enums.MediaType.Twitter,
                Label = "Twitter, get tweets",
                MustHaveSource = true,
                SourceType = "TwitterAccount",
                DefaultSourceExtension = "",
                DestinationType = "XML-files (*.xml)|*.xml|All files (*.*)|*.*",
                DefaultDestinationExtension = ".xml",
                MultipleSourcesAllowed = false,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = false,
                IndirectSourcesDbAllowed = false,
                Tag = "Tx",
                Description = "Get data from Twitter and save them as XML file."
            });

            // XML in and .chn out, with all source flags allowed; the destination filter is the
            // same as the channel-to-channel entry's.
            TransformationDefsTable.Add( new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.XmlToChn.ToString(),
                MediaType = DTO.Enums.MediaType.Text,
                Label = "XML to channel",
                MustHaveSource = true,
                SourceType = "XML-files (*.xml)|*.xml|All files (*.*)|*.*",
                DefaultSourceExtension = ".xml",
                DestinationType = "Channel file (*.chn)|*.chn|All files (*.*)|*.*",
                DefaultDestinationExtension = ".chn",
                MultipleSourcesAllowed = false,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = true,
                IndirectSourcesDbAllowed = true,
                Tag = "Xc",
                Description = "Transform an XML file to a channel file."
            });

            // The destination is the word Database, so the destination extension is empty.
            TransformationDefsTable.Add( new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.XmlToDatabase.ToString(),
                MediaType = DTO.Enums.MediaType.Text,
                Label = "XML to database",
                MustHaveSource = true,
                SourceType = "XML-files (*.xml)|*.xml|All files (*.*)|*.*",
                DefaultSourceExtension = ".xml",
                DestinationType = "Database",
                DefaultDestinationExtension = "",
                MultipleSourcesAllowed = false,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = true,
                IndirectSourcesDbAllowed = true,
                Tag = "Xd",
                Description = "Read a XML file and save the data into a database table."
            });

            // XML in and XML out, with the same file-dialog filter on both sides.
            TransformationDefsTable.Add( new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.XmlToXml.ToString(),
                MediaType = DTO.Enums.MediaType.Text,
                Label = "XML to XML",
                MustHaveSource = true,
                SourceType = "XML-files (*.xml)|*.xml|All files (*.*)|*.*",
                DefaultSourceExtension = ".xml",
                DestinationType = "XML-files (*.xml)|*.xml|All files (*.*)|*.*",
                DefaultDestinationExtension = ".xml",
                MultipleSourcesAllowed = false,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = true,
                IndirectSourcesDbAllowed = true,
                Tag = "Xx",
                Description = "Use a XSL-transformation to transform a XML file to another XML file."
            });

            // Text counterpart of the multiple-XML entry: it takes several direct sources,
            // defaults to .txt, and also offers channel files as sources.
            TransformationDefsTable.Add(new DTO.TransformationDef
            {
                TransformationDefName = DTO.Enums.TransformationDefName.MultipleTextToSingleText.ToString(),
                MediaType = DTO.Enums.MediaType.Text,
                Label = "Multiple text to single text",
                MustHaveSource = true,
                SourceType = "text-files (*.txt)|*.txt|Channel file (*.chn)|*.chn|All files (*.*)|*.*",
                DefaultSourceExtension = ".txt",
                DestinationType = "txt-files (*.txt)|*.txt|All files (*.*)|*.*",
                DefaultDestinationExtension = ".txt",
                MultipleSourcesAllowed = true,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = false,
                IndirectSourcesDbAllowed = false,
                Tag = "Mt",
                Description = "Combine 1, 2 or more text files into a single text file\nwith your own header and footer."
            });

            // Named for JSON, yet its source filter and default extension are for .txt files;
            // output defaults to .xml.
            TransformationDefsTable.Add(new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.JsonToXml.ToString(),
                MediaType = DTO.Enums.MediaType.Text,
                Label = "JSON to XML",
                MustHaveSource = true,
                SourceType = "text-files (*.txt)|*.txt|All files (*.*)|*.*",
                DefaultSourceExtension = ".txt",
                DestinationType = "XML-files (*.xml)|*.xml|All files (*.*)|*.*",
                DefaultDestinationExtension = ".xml",
                MultipleSourcesAllowed = false,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = true,
                IndirectSourcesDbAllowed = true,
                Tag = "Jx",
                Description = "Transforms a JSON file to a XML file."
            });

            // The only entry with an empty DestinationType. Like RegisterEmbeddedSources, it
            // allows indirect sources but not from the database.
            TransformationDefsTable.Add(new DTO.TransformationDef{
                TransformationDefName = DTO.Enums.TransformationDefName.SendData.ToString(),
                MediaType = DTO.Enums.MediaType.Text,
                Label = "Send Data",
                MustHaveSource = true,
                SourceType = "text-files (*.txt)|*.txt|All files (*.*)|*.*",
                DefaultSourceExtension = ".txt",
                DestinationType = "",
                DefaultDestinationExtension = "",
                MultipleSourcesAllowed = false,
                DirectSourcesAllowed = true,
                IndirectSourcesAllowed = true,
                IndirectSourcesDbAllowed = false,
                Tag = "Sd",
                Description = "Sends data to a specific location."
            });


            // Returns the shared list instance, not a copy.
            return TransformationDefsTable;
            }
        }
    }
}
