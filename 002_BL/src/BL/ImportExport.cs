/*
 * Moves configuration between XML files and the database, and turns an Nfs job file into a Job.
 * Job-file import runs in three steps. LoadXmlDocument parses the file.
 * CreateNfsJoblistFromXmlDocument turns each recognised element under an "items" root into a
 * NewsfeedServerJob or one of its subtypes. CreateJobFromNfsJobList maps that list to one disabled
 * DTO.Job with one transformation per entry, each given a source and type-specific filters by the
 * private Add helpers. ImportConfiguration and ExportConfiguration share CollectInvolvedTables,
 * which turns four inclusion flags into an ordered list of tables: export copies those tables into
 * one XML document, and import checks such a document, deletes the matching data and refills the
 * tables in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.InteropServices;
using DAL;
using DTO.Enums;
using DTO;
using Cylerio.CommonLibrary.Extensions;
using System.Drawing;

namespace BL
{
    /// <summary>
    /// Stateless helpers with no fields; every method works only on its arguments and on the data
    /// layer it calls.
    /// </summary>
    [ComVisible(false)]
    public static class ImportExport
    {
        /// <summary>
        /// Loads and parses the XML file at fileName, or throws. Parse errors, missing directories,
        /// other I/O failures (which include a missing file, since FileNotFoundException derives
        /// from IOException) and permission errors are all rethrown as ApplicationException, so a
        /// caller only needs to catch that one type. Exceptions of any other type, such as
        /// ArgumentException for an empty path, pass through unchanged.
        /// </summary>
        public static XmlDocument LoadXmlDocument(string fileName)
        {
            var xmlDocument = new XmlDocument();
            // Each handler keeps the original exception as InnerException and reuses its message
            // as the new message.
            try
            {
                xmlDocument.Load(fileName);
            }
            catch(XmlException xmlException)
            {
                throw new ApplicationException(xmlException.Message, xmlException);            
            }
            catch(DirectoryNotFoundException directoryNotFoundException)
            {
                throw new ApplicationException(directoryNotFoundException.Message, directoryNotFoundException);
            }
            catch (IOException iOException)
            {
                throw new ApplicationException(iOException.Message, iOException);
            }
            catch (System.Security.SecurityException securityException)
            {
                throw new ApplicationException(securityException.Message, securityException);
            }
            catch (UnauthorizedAccessException authorizedAccessException)
            {
                throw new ApplicationException(authorizedAccessException.Message, authorizedAccessException);
            }

            // Reached only when Load succeeded, so the returned document always holds a parsed
            // file.
            return xmlDocument;
        }

        /// <summary>
        /// Turns a parsed job file into a list of NewsfeedServerJob objects, one per recognised job
        /// element under the root, in document order. Child elements with other names are skipped
        /// without error, so a file with no recognised job elements gives an empty list. The
        /// runtime type of each entry depends on the element name, and CreateJobFromNfsJobList
        /// later reads that runtime type again through casts.
        /// </summary>
        public static List<NewsfeedServerJob> CreateNfsJoblistFromXmlDocument(XmlDocument xmlDocument)
        {
            var rootElement = xmlDocument.DocumentElement;

            // DocumentElement is null when the document has no root, for example when an
            // XmlDocument that was never loaded is passed in.
            if (rootElement == null)
            {
                throw new ApplicationException("Invalid xml document: the rootelement is empty");
            }

            // The name comparison is case-sensitive, so a root named "Items" is rejected.
            if (rootElement.Name != "items")
            {
                throw new ApplicationException("Invalid xml document: the root element does not match a Newsfeed Server configuration file.");
            }

            var nfsJobs = new List<NewsfeedServerJob>();

            // Enumerating an XmlElement yields all its child nodes, including comments and text,
            // which is why each node is type-checked before it is used.
            foreach (var rootItem in rootElement)
            {
                if (rootItem is XmlElement)
                {
                    var jobs = rootItem as XmlElement;
                    // Only these five element names produce a job; the second switch below maps
                    // each one to its job class and JobType.
                    if (jobs.Name == "JobXmlDownloadAndConvertToChannel"
                        || jobs.Name == "JobHtmlDownloadAndConvertToImage"
                        || jobs.Name == "JobImageDownloadAndConvert"
                        || jobs.Name == "JobChannelReplication"
                        || jobs.Name == "JobExcelDownloadAndConvertToImage")
                    {
                        // Common settings go straight onto newJob, while the type-specific values
                        // are kept in locals until the element name has picked which subclass to
                        // build. The locals start at empty strings, false, an empty rectangle and
                        // zeros, and those defaults are what a job gets when its element lacks the
                        // matching child.
                        var newJob = new NewsfeedServerJob();                        
                        var template = "";
                        var cutImage = false;
                        var rectangle = new Rectangle();
                        var scaleImage = false;
                        var browserWidth = 0;
                        var browserHeight = 0;
                        var waitTime = 0;
                        var sheetName = "";
                        var minimum = "";
                        var maximum = "";
                        
                        // Only the element children of a job element are read; comments and text
                        // nodes are skipped.
                        foreach (XmlElement xmlElement in jobs.SelectNodes("*"))
                        {
                            var element = xmlElement;

                            // When a child element appears more than once, the later one
                            // overwrites the earlier value. Unknown child names are ignored.
                            switch (element.Name)
                            {
                                case "Enabled":
                                    // A boolean is true only when the text equals "true" ignoring
                                    // case ("True", "TRUE"); any other text, including "1" or
                                    // "yes", gives false.
                                    if (element.InnerText != null) newJob.Enabled = string.Equals(element.InnerText.ToLower(), "true");
                                    break;
                                case "Id":
                                    Guid parsedGuid;
                                    // An Id that is not a valid Guid is skipped, leaving newJob.Id
                                    // at whatever the NewsfeedServerJob constructor set.
                                    if (Guid.TryParse(element.InnerText, out parsedGuid))
                                    {
                                        newJob.Id = parsedGuid;
                                    }
                                    break;
                                case "Name":
                                    newJob.Name = element.InnerText;
                                    break;
                                case "Url":
                                    newJob.Source = element.InnerText;
                                    break;
                                case "Dst":
                                    newJob.Destination = element.InnerText;
                                    break;
                                case "PollTime":
                                    TimeSpan parsedTime;
                                    // TryParse sets parsedTime to TimeSpan.Zero when parsing
                                    // fails, so unreadable text becomes a zero interval rather
                                    // than an error. For example, "00:05:00" gives five minutes.
                                    TimeSpan.TryParse(element.InnerText, out parsedTime);
                                    newJob.PollingInterval = parsedTime;
                                    break;
                                case "Authentication":
                                    if (element.InnerText != null) newJob.Authentication = string.Equals(element.InnerText.ToLower(), "true");
                                    break;
                                case "UserName":
                                    newJob.UserName = element.InnerText;
                                    break;
                                case "Password":
                                    newJob.Password = element.InnerText;
                                    break;
                                case "ProxyEnabled":
                                    if (element.InnerText != null) newJob.ProxyEnabled = string.Equals(element.InnerText.ToLower(), "true");
                                    break;
                                case "ProxyAddress":
                                    newJob.ProxyAddress = element.InnerText;
                                    break;
                                case "ProxyPort":
                                    int port;
                                    // A missing or non-numeric port becomes 0, because TryParse
                                    // sets its out value to zero on failure.
                                    int.TryParse(element.InnerText, out port);
                                    newJob.ProxyPort = port;
                                    break;
                                case "ProxyAuthenticationEnabled":
                                    if (element.InnerText != null) newJob.ProxyAuthenticationEnabled = string.Equals(element.InnerText.ToLower(), "true");
                                    break;
                                case "ProxyUserName":
                                    newJob.ProxyUsername = element.InnerText;
                                    break;
                                case "ProxyPassword":
                                    newJob.ProxyPassword = element.InnerText;
                                    break;

                                case "Template":
                                    template = element.InnerText;
                                    break;
                                    
                                case "CutImage":
                                    if (element.InnerText != null) cutImage = string.Equals(element.InnerText.ToLower(), "true");
                                    break;

                                // The rectangle comes from the X, Y, Width and Height attributes,
                                // not from inner text. Each missing or unparsable attribute counts
                                // as 0; for example, X="10" Width="200" gives (10, 0, 200, 0). An
                                // element with no attributes leaves the earlier rectangle in
                                // place.
                                case "Rect":
                                    if (element.HasAttributes)
                                    {
                                        var x = 0;
                                        var y = 0;
                                        var width = 0;
                                        var height = 0;
                                        if (element.HasAttribute("X")) int.TryParse(element.GetAttribute("X"), out x);
                                        if (element.HasAttribute("Y")) int.TryParse(element.GetAttribute("Y"), out y);
                                        if (element.HasAttribute("Width")) int.TryParse(element.GetAttribute("Width"), out width);
                                        if (element.HasAttribute("Height")) int.TryParse(element.GetAttribute("Height"), out height);
                                        rectangle = new Rectangle(x, y, width, height);
                                    }
                                    break;

                                case "ScaleImage":
                                    if (element.InnerText != null) scaleImage = string.Equals(element.InnerText.ToLower(), "true");
                                    break;

                                case "BrowserWidth":
                                    // The locals are passed straight to TryParse, so an unparsable
                                    // value also resets an earlier value to 0.
                                    int.TryParse(element.InnerText, out browserWidth);
                                    break;

                                case "BrowserHeight":
                                    int.TryParse(element.InnerText, out browserHeight);
                                    break;

                                case "WaitTime":
                                    int.TryParse(element.InnerText, out waitTime);
                                    break;

                                case "SheetName":
                                    sheetName = element.InnerText;
                                    break;

                                case "Minimum":
                                    minimum = element.InnerText;
                                    break;

                                case "Maximum":
                                    maximum = element.InnerText;
                                    break;
                            }
                        }

                        // Every case sets Type before wrapping, so the wrapper objects are built
                        // from a job that already carries its type. Type is what the Add helpers
                        // check, together with the cast.
                        switch (jobs.Name)
                        {
                            case "JobXmlDownloadAndConvertToChannel":
                                newJob.Type = NewsfeedServerJob.JobType.RssFeedJob;
                                var rssFeedJob = new RssFeedJob(newJob, template);
                                nfsJobs.Add(rssFeedJob);
                                break;

                            case "JobHtmlDownloadAndConvertToImage":
                                newJob.Type = NewsfeedServerJob.JobType.HtmlPageJob;
                                // HTML jobs wrap a WebImageJob, which carries the crop settings,
                                // inside an HtmlPageJob that adds scaling, browser size and wait
                                // time.
                                var htmlPageJob = new HtmlPageJob(new WebImageJob(newJob, cutImage, rectangle), scaleImage, browserWidth, browserHeight, waitTime);
                                nfsJobs.Add(htmlPageJob);
                                break;

                            case "JobImageDownloadAndConvert":
                                newJob.Type = NewsfeedServerJob.JobType.WebImageJob;
                                var webImageJob = new WebImageJob(newJob, cutImage, rectangle);
                                nfsJobs.Add(webImageJob);
                                break;

                            // Channel replication needs no extra settings, so the base object is
                            // added as it is, and the template, rectangle and other locals read
                            // for it are not used.
                            case "JobChannelReplication":
                                newJob.Type = NewsfeedServerJob.JobType.ChannelJob;
                                nfsJobs.Add(newJob);
                                break;

                            case "JobExcelDownloadAndConvertToImage":
                                newJob.Type = NewsfeedServerJob.JobType.ExcelJob;
                                // Excel jobs also wrap a WebImageJob for cropping, and add the
                                // sheet name and the Minimum/Maximum range text.
                                var excelJob = new ExcelJob(new WebImageJob(newJob, cutImage, rectangle), sheetName, minimum, maximum);
                                nfsJobs.Add(excelJob);
                                break;
                        }
                    }
                }
            }
            return nfsJobs;
        }

        /// <summary>
        /// Builds one new Job in memory, with Id 0 and disabled, holding one transformation per
        /// entry in jobList, in list order. An empty list gives a Job with no transformations. The
        /// default destination directory is read from the main configuration, and each
        /// transformation is created through Job.AddNewTransformation using the job's own
        /// DataChangedDetector, which is then passed on to every source, filter and property
        /// created below.
        /// </summary>
        public static DTO.Job CreateJobFromNfsJobList(IEnumerable<NewsfeedServerJob> jobList)
        {
            var job = new DTO.Job
            {
                Id = 0,
                JobName = "<imported from newsfeedserver>",
                Transformations = new List<DTO.Transformation>(),
                DefaultDestinationDirectory = MainConfiguration.GetByKeyAsEnum(MainConfigKey.PublicationDirectory).Value,
                Enabled = false
            };

            // The description is picked by the numeric value of the job's Type, so the order of
            // this array is tied to the values of NewsfeedServerJob.JobType.
            var jobTypeDescriptions = new[]
            {
                "JobXmlDownloadAndConvertToChannel",
                "JobHtmlDownloadAndConvertToImage",
                "JobImageDownloadAndConvert",
                "JobChannelReplication",
                "JobExcelDownloadAndConvertToImage"
            };

            foreach (var nfsJob in jobList)
            {
                // Throws ApplicationException for a job type with no matching transformation
                // definition, which stops the whole conversion.
                var qualifiedTransformationDef = SelectTransformationDef(nfsJob.Type);
                var newTransformation = Job.AddNewTransformation(job, qualifiedTransformationDef, job.DataChangedDetector, false);

                newTransformation.Description = jobTypeDescriptions[(int)nfsJob.Type];
                // Destination is split into directory and file name; for example,
                // "C:\out\news.chn" gives "C:\out" and "news.chn". GetDirectoryName returns null
                // for a root path or a null destination.
                newTransformation.DestinationDirectory = Path.GetDirectoryName(nfsJob.Destination);
                newTransformation.FileName = Path.GetFileName(nfsJob.Destination);
                // Only the hours, minutes and seconds of the interval are copied onto a fixed
                // date. A 1:30:15 interval becomes 01:30:15, while a 1.02:00:00 interval (one day,
                // two hours) becomes 02:00:00 because the day part is dropped.
                newTransformation.PollingInterval = new DateTime(2000, 1, 1, nfsJob.PollingInterval.Hours, nfsJob.PollingInterval.Minutes, nfsJob.PollingInterval.Seconds);
                newTransformation.TransformationDef = qualifiedTransformationDef;
                newTransformation.TransformationDefName = qualifiedTransformationDef.TransformationDefName;
                newTransformation.TransformationName = nfsJob.Name;

                // All four helpers run for every job. Each filter helper checks the job type
                // itself, so at most one of them adds filters, and a channel job gets only the
                // source.
                AddSource(newTransformation, nfsJob, job.DataChangedDetector);
                AddHtmlFilter(newTransformation, nfsJob, job.DataChangedDetector);
                AddRssFeedFilter(newTransformation, nfsJob, job.DataChangedDetector);
                AddExcelSheetFilter(newTransformation, nfsJob, job.DataChangedDetector);
            }

            return job;
        }

        /// <summary>
        /// Maps each job type to the transformation definition stored under the matching name. Any
        /// other JobType value throws.
        /// </summary>
        private static DTO.TransformationDef SelectTransformationDef(NewsfeedServerJob.JobType nfsJobType)
        {
            switch (nfsJobType)
            {
                case NewsfeedServerJob.JobType.RssFeedJob:
                    return TransformationDef.GetByNameAsEnum(TransformationDefName.XmlToChn);

                case NewsfeedServerJob.JobType.HtmlPageJob:
                    return TransformationDef.GetByNameAsEnum(TransformationDefName.HtmlToPicture);

                case NewsfeedServerJob.JobType.WebImageJob:
                    return TransformationDef.GetByNameAsEnum(TransformationDefName.PictureToPicture);

                case NewsfeedServerJob.JobType.ExcelJob:
                    return TransformationDef.GetByNameAsEnum(TransformationDefName.ExcelToPicture);
                case NewsfeedServerJob.JobType.ChannelJob:
                    return TransformationDef.GetByNameAsEnum(TransformationDefName.ChnToChannel);
                default:
                    throw new ApplicationException("Unsupported jobtype");
            }
        }

        /// <summary>
        /// Adds one source built from the job's connection, credential and proxy settings. The read
        /// timeout comes from the main configuration rather than from the job file, and
        /// TimeoutError is always set to true.
        /// </summary>
        private static void AddSource(DTO.Transformation dtoTransformation, NewsfeedServerJob nfsJob, ChangeDetector changeLog)
        {
            dtoTransformation.Sources.Add(new DTO.Source(changeLog)
            {
                SourceName = nfsJob.Name,
                SourcePath = nfsJob.Source,
                AuthenticationEnabled = nfsJob.Authentication,
                UserId = nfsJob.UserName,
                PassWord = nfsJob.Password,
                ProxyEnabled = nfsJob.ProxyEnabled,
                ProxyAddress = nfsJob.ProxyAddress,
                ProxyPort = nfsJob.ProxyPort,
                ProxyAuthenticationEnabled = nfsJob.ProxyAuthenticationEnabled,
                ProxyUserName = nfsJob.ProxyUsername,
                ProxyPassword = nfsJob.ProxyPassword,
                TimeoutSec = MainConfiguration.GetByKeyAsEnum(MainConfigKey.SourceReadTimeOut).GetInt32Value,
                TimeoutError = true
            });
        }

        /// <summary>
        /// For HTML page jobs, adds up to three filters in a fixed order: Wait when WaitTime is
        /// positive, Browsersize when ScaleImage is set, and Crop when CutImage is set.
        /// SequenceNumber is Filters.Count * 10 + 10, read just before each filter is added, so
        /// with all three enabled they get 10, 20 and 30, and with only Browsersize and Crop they
        /// get 10 and 20.
        /// </summary>
        private static void AddHtmlFilter(DTO.Transformation dtoTransformation, NewsfeedServerJob nfsJob, ChangeDetector changeLog)
        {
            // Both the Type and the runtime class are checked, so a job typed HtmlPageJob that is
            // not actually an HtmlPageJob instance gets no filters.
            var htmlPageJob = nfsJob as HtmlPageJob;
            if (nfsJob.Type == NewsfeedServerJob.JobType.HtmlPageJob && htmlPageJob != null)
            {
                if (htmlPageJob.WaitTime > 0)
                {
                    // Filters and properties get negative ids that are distinct within one
                    // transformation, and each property copies its filter's Id into FilterId to
                    // link the two.
                    var filter = new DTO.Filter(changeLog)
                    {
                        FilterDef = FilterDef.GetByFilterDefNameAsEnum(FilterDefName.Wait),
                        Id = -1,
                        FilterDefName = FilterDef.GetByFilterDefNameAsEnum(FilterDefName.Wait).FilterDefName,
                        Properties = new List<DTO.Property>(),
                        SequenceNumber = dtoTransformation.Filters.Count * 10 + 10,
                        TransformationId = dtoTransformation.Id
                    };

                    dtoTransformation.Filters.Add(filter);

                    // WaitTime is divided by 1000 as an integer, so 2500 gives "2" and anything
                    // under 1000 gives "0". Values of 0 or less never reach this point.
                    int MS_IN_SEC = 1000;

                    // Properties are matched to the filter definition by position: the code treats
                    // PropertyDefs[0] of the Wait definition as the wait value.
                    var property = new DTO.Property(changeLog)
                    {
                        Id = -1,
                        FilterDefName = filter.FilterDefName,
                        PropertyDefName = filter.FilterDef.PropertyDefs[0].PropertyDefName,
                        FilterId = filter.Id,
                        PropertyValue = (htmlPageJob.WaitTime/MS_IN_SEC).ToString("D"),
                        PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[0].PropertyDefName)
                    };
                    filter.Properties.Add(property);
                }

                if (htmlPageJob.ScaleImage)
                {
                    var filter = new DTO.Filter(changeLog)
                    {
                        FilterDef = FilterDef.GetByFilterDefNameAsEnum(FilterDefName.Browsersize),
                        Id = -2,
                        FilterDefName = FilterDef.GetByFilterDefNameAsEnum(FilterDefName.Browsersize).FilterDefName,
                        Properties = new List<DTO.Property>(),
                        SequenceNumber = dtoTransformation.Filters.Count * 10 + 10,
                        TransformationId = dtoTransformation.Id
                    };

                    dtoTransformation.Filters.Add(filter);

                    // Width goes to PropertyDefs[0] and height to PropertyDefs[1]; the values are
                    // the parsed browser sizes, 0 when the job file lacked them.
                    var propertyWidth = new DTO.Property(changeLog)
                            {
                                Id = -1,
                                FilterDefName = filter.FilterDefName,
                                PropertyDefName = filter.FilterDef.PropertyDefs[0].PropertyDefName,
                                FilterId = filter.Id,
                                PropertyValue = htmlPageJob.BrowserWidth.ToString(),
                                PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[0].PropertyDefName)
                            };
                    filter.Properties.Add(propertyWidth);

                    var propertyHeight = new DTO.Property(changeLog)
                            {
                                Id = -2,
                                FilterDefName = filter.FilterDefName,
                                PropertyDefName = filter.FilterDef.PropertyDefs[1].PropertyDefName,
                                FilterId = filter.Id,
                                PropertyValue = htmlPageJob.BrowserHeight.ToString(),
                                PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[1].PropertyDefName)
                            };
                    filter.Properties.Add(propertyHeight);
                }                

                if (htmlPageJob.CutImage)
                {
                    // The crop filter takes the rectangle from the wrapped WebImageJob settings.
                    // Its four properties fill PropertyDefs[0] to [3] with X, Y, Width and Height
                    // in that order.
                    var filter = new DTO.Filter(changeLog)
                    {
                        FilterDef = FilterDef.GetByFilterDefNameAsEnum(FilterDefName.Crop),
                        Id = -3,
                        FilterDefName = FilterDef.GetByFilterDefNameAsEnum(FilterDefName.Crop).FilterDefName,
                        Properties = new List<DTO.Property>(),
                        SequenceNumber = dtoTransformation.Filters.Count * 10 + 10,
                        TransformationId = dtoTransformation.Id
                    };

                    dtoTransformation.Filters.Add(filter);

                    var property = new DTO.Property(changeLog)
                    {
                        Id = -1,
                        FilterDefName = filter.FilterDefName,
                        PropertyDefName = filter.FilterDef.PropertyDefs[0].PropertyDefName,
                        FilterId = filter.Id,
                        PropertyValue = htmlPageJob.Rectangle.X.ToString(),
                        PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[0].PropertyDefName)
                    };
                    filter.Properties.Add(property);

                    var property2 = new DTO.Property(changeLog)
                    {
                        Id = -2,
                        FilterDefName = filter.FilterDefName,
                        PropertyDefName = filter.FilterDef.PropertyDefs[1].PropertyDefName,
                        FilterId = filter.Id,
                        PropertyValue = htmlPageJob.Rectangle.Y.ToString(),
                        PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[1].PropertyDefName)
                    };
                    filter.Properties.Add(property2);

                    var property3 = new DTO.Property(changeLog)
                    {
                        Id = -3,
                        FilterDefName = filter.FilterDefName,
                        PropertyDefName = filter.FilterDef.PropertyDefs[2].PropertyDefName,
                        FilterId = filter.Id,
                        PropertyValue = htmlPageJob.Rectangle.Width.ToString(),
                        PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[2].PropertyDefName)
                    };
                    filter.Properties.Add(property3);

                    var property4 = new DTO.Property(changeLog)
                    {
                        Id = -4,
                        FilterDefName = filter.FilterDefName,
                        PropertyDefName = filter.FilterDef.PropertyDefs[3].PropertyDefName,
                        FilterId = filter.Id,
                        PropertyValue = htmlPageJob.Rectangle.Height.ToString(),
                        PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[3].PropertyDefName)
                    };
                    filter.Properties.Add(property4);
                }
            }
        }


        /// <summary>
        /// For RSS feed jobs, adds a single Xslt filter with two properties: the template path as
        /// given in the job file, and the text of that template file read from disk at conversion
        /// time.
        /// </summary>
        private static void AddRssFeedFilter(DTO.Transformation dtoTransformation, NewsfeedServerJob nfsJob, ChangeDetector changeLog)
        {
            var rssFeedJob = nfsJob as RssFeedJob;

            if (nfsJob.Type == NewsfeedServerJob.JobType.RssFeedJob && rssFeedJob != null)
            {
                var filter = new DTO.Filter(changeLog)
                {
                    FilterDef = FilterDef.GetByFilterDefNameAsEnum(FilterDefName.Xslt),
                    Id = -1,
                    FilterDefName = FilterDef.GetByFilterDefNameAsEnum(FilterDefName.Xslt).FilterDefName,
                    Properties = new List<DTO.Property>(),
                    SequenceNumber = dtoTransformation.Filters.Count * 10 + 10,
                    TransformationId = dtoTransformation.Id
                };

                dtoTransformation.Filters.Add(filter);

                // PropertyDefs[0] holds the template path unchanged.
                var property = new DTO.Property(changeLog)
                {
                    Id = -1,
                    FilterDefName = filter.FilterDefName,
                    PropertyDefName = filter.FilterDef.PropertyDefs[0].PropertyDefName,
                    FilterId = filter.Id,
                    PropertyValue = rssFeedJob.Template,
                    PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[0].PropertyDefName)
                };
                filter.Properties.Add(property);

                // PropertyDefs[1] holds the file contents. If reading fails with an I/O error, the
                // error text written by GetFilterContentFromTemplate is stored here instead.
                var property2 = new DTO.Property(changeLog)
                {
                    Id = -2,
                    FilterDefName = filter.FilterDefName,
                    PropertyDefName = filter.FilterDef.PropertyDefs[1].PropertyDefName,
                    FilterId = filter.Id,
                    PropertyValue = GetFilterContentFromTemplate(rssFeedJob.Template),
                    PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[1].PropertyDefName)
                };
                filter.Properties.Add(property2);
            }
        }

        /// <summary>
        /// For Excel jobs, adds an ExcelView filter with sheet, rows and auto-height properties,
        /// and then, when CutImage is set, a Crop filter after it. With cropping, their sequence
        /// numbers are 10 and 20.
        /// </summary>
        private static void AddExcelSheetFilter(DTO.Transformation dtoTransformation, NewsfeedServerJob nfsJob, ChangeDetector changeLog)
        {
            var excelJob = nfsJob as ExcelJob;

            if (nfsJob.Type == NewsfeedServerJob.JobType.ExcelJob && excelJob != null)
            {
                var filter = new DTO.Filter(changeLog)
                {
                    FilterDef = FilterDef.GetByFilterDefNameAsEnum(FilterDefName.ExcelView),
                    Id = -1,
                    FilterDefName = FilterDef.GetByFilterDefNameAsEnum(FilterDefName.ExcelView).FilterDefName,
                    Properties = new List<DTO.Property>(),
                    SequenceNumber = dtoTransformation.Filters.Count * 10 + 10,
                    TransformationId = dtoTransformation.Id
                };

                // The three properties fill PropertyDefs[0] to [2] of the ExcelView definition in
                // order: sheet name, row range and auto-height.
                dtoTransformation.Filters.Add(filter);

                // Add Sheet Property
                var propertySheet = new DTO.Property(changeLog)
                {
                    Id = -1,
                    FilterDefName = filter.FilterDefName,
                    PropertyDefName = filter.FilterDef.PropertyDefs[0].PropertyDefName,
                    FilterId = filter.Id,
                    PropertyValue = excelJob.SheetName,
                    PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[0].PropertyDefName)
                };
                filter.Properties.Add(propertySheet);

                // Add Rows Property
                var propertyRows = new DTO.Property(changeLog)
                {
                    Id = -2,
                    FilterDefName = filter.FilterDefName,
                    PropertyDefName = filter.FilterDef.PropertyDefs[1].PropertyDefName,
                    FilterId = filter.Id,
                    PropertyValue = excelJob.Minimum + ":" + excelJob.Maximum,
                    PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[1].PropertyDefName)
                };
                // The row range is Minimum and Maximum joined by a colon; for example, "2" and
                // "20" give "2:20", and when both are missing the value is just ":".
                filter.Properties.Add(propertyRows);

                // Add Autoheight Property
                var propertyAutoHeight = new DTO.Property(changeLog)
                {
                    Id = -3,
                    FilterDefName = filter.FilterDefName,
                    PropertyDefName = filter.FilterDef.PropertyDefs[2].PropertyDefName,
                    FilterId = filter.Id,
                    PropertyValue = "true",
                    PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[2].PropertyDefName)
                };
                filter.Properties.Add(propertyAutoHeight);

                // The filter variable is reused here, so the crop properties below attach to the
                // new Crop filter, not to ExcelView, which was already added to the list.
                if (excelJob.CutImage)
                {
                    filter = new DTO.Filter(changeLog)
                    {
                        FilterDef = FilterDef.GetByFilterDefNameAsEnum(FilterDefName.Crop),
                        Id = -3,
                        FilterDefName = FilterDef.GetByFilterDefNameAsEnum(FilterDefName.Crop).FilterDefName,
                        Properties = new List<DTO.Property>(),
                        SequenceNumber = dtoTransformation.Filters.Count * 10 + 10,
                        TransformationId = dtoTransformation.Id
                    };

                    dtoTransformation.Filters.Add(filter);

                    var property = new DTO.Property(changeLog)
                    {
                        Id = -1,
                        FilterDefName = filter.FilterDefName,
                        PropertyDefName = filter.FilterDef.PropertyDefs[0].PropertyDefName,
                        FilterId = filter.Id,
                        PropertyValue = excelJob.Rectangle.X.ToString(),
                        PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[0].PropertyDefName)
                    };
                    filter.Properties.Add(property);

                    var property2 = new DTO.Property(changeLog)
                    {
                        Id = -2,
                        FilterDefName = filter.FilterDefName,
                        PropertyDefName = filter.FilterDef.PropertyDefs[1].PropertyDefName,
                        FilterId = filter.Id,
                        PropertyValue = excelJob.Rectangle.Y.ToString(),
                        PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[1].PropertyDefName)
                    };
                    filter.Properties.Add(property2);

                    var property3 = new DTO.Property(changeLog)
                    {
                        Id = -3,
                        FilterDefName = filter.FilterDefName,
                        PropertyDefName = filter.FilterDef.PropertyDefs[2].PropertyDefName,
                        FilterId = filter.Id,
                        PropertyValue = excelJob.Rectangle.Width.ToString(),
                        PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[2].PropertyDefName)
                    };
                    filter.Properties.Add(property3);

                    var property4 = new DTO.Property(changeLog)
                    {
                        Id = -4,
                        FilterDefName = filter.FilterDefName,
                        PropertyDefName = filter.FilterDef.PropertyDefs[3].PropertyDefName,
                        FilterId = filter.Id,
                        PropertyValue = excelJob.Rectangle.Height.ToString(),
                        PropertyDef = PropertyDef.GetByDefNames(filter.FilterDefName, filter.FilterDef.PropertyDefs[3].PropertyDefName)
                    };
                    filter.Properties.Add(property4);
                }
            }
        }

        /// <summary>
        /// Returns the whole text of the file at the template path. Only IOException, which covers
        /// a missing file or directory, is turned into a readable message that then becomes the
        /// property value. Other exceptions, such as ArgumentException for an empty path, propagate
        /// to the caller.
        /// </summary>
        private static string GetFilterContentFromTemplate(string template)
        {
            try
            {
                using(var streamReader = new StreamReader(template))
                {
                    return streamReader.ReadToEnd();
                }
            }
            catch(IOException ex)
            {
                return "Unable to import data from [" + template + "]." + Environment.NewLine + "Reason: " + ex.Message;                            
            }
        }

        /// <summary>
        /// Replaces the selected groups of tables with the contents of an exported XML file. The
        /// order of steps matters. The file is first read in full with schema validation, then
        /// checked for every needed table and, when main configuration is included, for a matching
        /// database version. Only after these checks pass is current data deleted, each table
        /// refilled in CollectInvolvedTables order, and the job change count reset. Any failure
        /// before the delete throws and leaves the database untouched.
        /// </summary>
        public static void ImportConfiguration(string xmlFile, bool includeMainConfiguration, bool includeJobs, bool includeLogfiles, bool includeDefaults, Action<string, int, bool> updateProgressInfo)
        {
            var involvedTables = CollectInvolvedTables(includeMainConfiguration, includeJobs, includeLogfiles, includeDefaults);
            
            // Validation uses the schema written inline in the file (ProcessInlineSchema), and
            // ReportValidationWarnings passes warnings to the handler as well, which ignores them.
            var xmlReaderSettings = new XmlReaderSettings
                                        {
                                            ValidationType = ValidationType.Schema,
                                            IgnoreWhitespace = true
                                        };
            xmlReaderSettings.ValidationFlags |= XmlSchemaValidationFlags.ProcessInlineSchema;
            xmlReaderSettings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            // The handler throws from inside the reader, so a validation error stops ReadXml
            // partway and no data is deleted.
            xmlReaderSettings.ValidationEventHandler += ValidationEventHandler; 

            using (var xmlReader = XmlReader.Create(xmlFile, xmlReaderSettings))
            {
                var imports = new DataSet();
                // ReadSchema builds the DataSet tables from the inline schema, so table names in
                // the file must match the names used by CollectInvolvedTables exactly.
                imports.ReadXml(xmlReader, XmlReadMode.ReadSchema);
                
                // All missing tables are gathered first, so a single exception lists every one of
                // them, one per line.
                var missingTables = new StringBuilder();

                foreach (var involvedTable in involvedTables)
                {
                    if (!imports.Tables.Contains(involvedTable[0]))
                    {
                        missingTables.AppendLine(involvedTable[0]);    
                    }   
                }
                if (missingTables.Length > 0)
                {
                    throw new ApplicationException
                        (
                            "This configurationfile is not valid for the specified inclusions." + Environment.NewLine +
                            "Missing tables: " + Environment.NewLine +
                            missingTables.ToString()
                        );
                }
                // The DatabaseVersion row in the file must equal the value currently stored. If
                // the file has no such row, currentValue stays "?", and the check then fails
                // unless the stored version is also "?".
                if (includeMainConfiguration)
                {
                    //check if dbversions match
                    var dbVersion = MainConfiguration.GetByKeyAsEnum(MainConfigKey.DatabaseVersion).Value;
                    var currentValue = "?";
                    foreach (DataRow row in from DataRow row in imports.Tables["MainConfiguration"].Rows where row["Key"].ToString() == "DatabaseVersion" select row)
                    {
                        currentValue = row["Value"].ToString();
                        break;
                    }
                    if (currentValue != dbVersion)
                    {
                        throw new ApplicationException("Invalid database version in xml");
                    }
                }

                // The int passed to the progress callback is 20 here, 85 / n per table, where n is
                // the number of tables, and 5 at the end. Integer division gives 14 for the six
                // job tables and 8 when all ten tables are included.
                updateProgressInfo("Deleting current data...", 20, true);
                // Deletion goes by the same four flags, so it covers the same groups that are
                // refilled below.
                DAL.Common.DeleteTablesByKind(includeMainConfiguration, includeJobs, includeLogfiles, includeDefaults);

                foreach (var involvedTable in involvedTables)
                {
                    updateProgressInfo("Importing: " + involvedTable[0], (85/involvedTables.Count()), true);
                    
                    // Tables are filled in queue order: for jobs that is Job, Transformation,
                    // Source, TwitterAccount, Filter, Property.
                    DAL.Common.FillTableFromDataTable(imports.Tables[involvedTable[0]]);
                }

                updateProgressInfo("Finishing import...", 5, true);
                // The change count is reset whenever jobs or main configuration were replaced, but
                // not for log-only or defaults-only imports.
                if (includeJobs || includeMainConfiguration)
                {              
                    DAL.Common.ResetJobChangeCount();
                }

                // This check runs on the values just imported. Any text returned by
                // ValidateStoredValues is treated as a list of errors and thrown.
                if (includeMainConfiguration)
                {
                    var validateResult = MainConfiguration.ValidateStoredValues();
                    if(!validateResult.IsNullOrBlanc())
                    {
                        throw new ApplicationException("There are errors in MainConfiguration:\n\n" + validateResult);
                    }
                }
            }
        }

        /// <summary>
        /// Throws on schema errors, except for errors whose message begins with the quoted text,
        /// which are skipped. Warnings never throw.
        /// </summary>
        private static void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Error)
            {
                if (!e.Message.StartsWith("An element or attribute information item has already been validated from the"))
                {
                    throw new ApplicationException("XML Validation error: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Writes the selected tables into one indented XML file under a MediaServerConfiguration
        /// root, preceded by a comment with the current local time. Each table's XML comes from
        /// DAL.Common.XmlReaderFromTable, using the table name and its key column text from
        /// CollectInvolvedTables. An existing file at fileName is overwritten.
        /// </summary>
        public static void ExportConfiguration(string fileName, bool includeMainConfiguration, bool includeJobs, bool includeLogfiles, bool includeDefaults, Action<string, int, bool> updateProgressInfo)
        {
            // NewLineHandling.Replace combined with NewLineChars makes line breaks inside written
            // text use the platform newline.
            var xmlWriterSettings = new XmlWriterSettings
                                        {
                                            Indent = true,
                                            NewLineHandling = NewLineHandling.Replace,
                                            NewLineChars = Environment.NewLine,
                                            NamespaceHandling = NamespaceHandling.OmitDuplicates
                                        };
            using (var xmlWriter = XmlWriter.Create(fileName, xmlWriterSettings))
            {
                if (xmlWriter == null)
                {                                        
                    throw new ApplicationException("Unable to create xml-writer for outputfile " + fileName);
                }

                xmlWriter.WriteComment("Cylerio Media Server - configuration data - d.d. " + DateTime.Now.ToString());
                xmlWriter.WriteStartElement("MediaServerConfiguration");

                {
                    var involvedTables = CollectInvolvedTables(includeMainConfiguration, includeJobs, includeLogfiles, includeDefaults);

                    foreach (var involvedTable in involvedTables)
                    {
                        // Progress gets 85 / n per table, using the same integer division as
                        // import, and then 99 before the root element is closed.
                        updateProgressInfo("Exporting: " + involvedTable[0], (85 / involvedTables.Count()), true);
                        
                        // Each reader is disposed before the next table is read, so only one table
                        // reader is open at a time.
                        using (var xmlReader = DAL.Common.XmlReaderFromTable(involvedTable[0], involvedTable[1]))
                        {
                            while (xmlReader.Read())
                                xmlWriter.WriteNode(xmlReader, false);
                        }
                    }
                    updateProgressInfo("Finishing export...",99, false);                    
                    // Closes the root element. Disposing the writer afterwards flushes the file.
                    xmlWriter.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Maps the four flags to an ordered sequence of two-element arrays: table name first, then
        /// the key column text passed to the export reader. Groups are added in the order main
        /// configuration, jobs, log files, defaults, and the queue keeps that order. When all flags
        /// are false the sequence is empty, so the import and export loops do nothing.
        /// </summary>
        private static IEnumerable<string[]> CollectInvolvedTables(bool includeMainConfiguration, bool includeJobs, bool includeLogfiles, bool includeDefaults)
        {
            var involvedTables = new Queue<string[]>();

            if (includeMainConfiguration)
            {
                involvedTables.Enqueue(new[] { "MainConfiguration", "ID" });                
            }
            if (includeJobs)
            {
                involvedTables.Enqueue(new[] { "Job", "ID" });
                involvedTables.Enqueue(new[] { "Transformation", "ID" });
                involvedTables.Enqueue(new[] { "Source", "ID" });
                involvedTables.Enqueue(new[] { "TwitterAccount", "ID" });
                involvedTables.Enqueue(new[] { "Filter", "ID" });
                involvedTables.Enqueue(new[] { "Property", "ID" });
            }
            if (includeLogfiles)
            {
                involvedTables.Enqueue(new[] { "ResultLog", "ID" });
                involvedTables.Enqueue(new[] { "EventLog", "ID" });
            }
            if (includeDefaults)
            {
                // PropertyDefault has no ID column; its key is given as the two column names in a
                // single comma-separated string.
                involvedTables.Enqueue(new[] { "PropertyDefault", "FilterDefName, PropertyDefName" });
            }

            return involvedTables;
        }
    }   
}
