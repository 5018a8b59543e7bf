/*
 * Runs a transformation's chain of file filters, and separately converts JSON to XML, writing the
 * output into a cache or destination directory. ApplyFilters chooses the target path and hands off
 * to ApplyFilterSteps. ApplyFilterSteps fetches the source through LocalCache and feeds each
 * filter the file the previous filter produced, deleting intermediates and copying the last result
 * to the target. The XSLT, channel-template, encryption and find-and-replace filters each write a
 * new file and return its path, while the other filter kinds return the current file unchanged.
 * Compiled stylesheets live in a static dictionary keyed by filter id, which all callers share
 * until RemoveXslCompiledTransform drops an entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using BL.Transformations;
using DAL;
using DTO.Enums;
using Cylerio.CommonLibrary.Extensions;
using JalteDor;

namespace BL.Filters
{
  /// <summary>
  /// A static class whose only shared mutable state is the compiled-stylesheet cache and its on/off
  /// flag declared below.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public static class TextFilters
    {
        /// <summary>
        /// Drops the compiled stylesheet cached for filterId, so that the next XSLT run for that
        /// filter reloads and recompiles its definition. Any exception is traced and swallowed, so
        /// callers never see a failure from here.
        /// </summary>
        public static void RemoveXslCompiledTransform(int filterId)
        {
            try
            {
                Trace.WriteLine("Remove XslCompiledTransform " + filterId + " from cache");
                // Dictionary.Remove on an id that was never cached just returns false, so calling
                // this for an uncached filter is harmless.
                FilterIdXslCompiledTransform.Remove(filterId);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Maps a filter's Id to its compiled stylesheet. Entries stay for the life of the process
        /// unless RemoveXslCompiledTransform removes them, so an edited XSLT property has no effect
        /// until its entry is dropped.
        /// </summary>
        static readonly Dictionary<int, XslCompiledTransform> FilterIdXslCompiledTransform = new Dictionary<int, XslCompiledTransform>();
        /// <summary>
        /// Only controls whether new compilations are stored. Lookups in ApplyFilterXslt still use
        /// entries already cached even when this is false.
        /// </summary>
        public static bool CacheXslCompiledTransform = true;

        /// <summary>
        /// Entry point for a filtered transformation: it computes the output file name, runs the
        /// filter chain into it, then moves the result to the destination and returns the final
        /// path. Cancellation is checked before any work starts.
        /// </summary>
        internal static string ApplyFilters(DTO.Transformation dtoTransformation, DTO.Source dtoSource, DTO.RealSource realSource, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            // With no destination directory and no file name, or for XmlToDatabase, the filters
            // run only for their side effects (for example database filters) and no target file is
            // named.
            if ( string.IsNullOrWhiteSpace( dtoTransformation.DestinationDirectory + dtoTransformation.FileName ) || dtoTransformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.XmlToDatabase)
            {
                ApplyFilterSteps(realSource.SourcePath, null, dtoTransformation, dtoSource, token);
                // A fixed marker string returned instead of a path when no output file is
                // produced.
                return "$empty$";
                }
            // Writes straight into the destination when it is directly reachable, otherwise into
            // the configured cache directory, from which MoveToDestinationFolder later transfers
            // the file.
            string localCacheDir = Transformation.IsDestinationFolderDirectAccessible(dtoTransformation) ? dtoTransformation.DestinationDirectory : MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;
            string targetFileName;
            // ESI sources get their own naming scheme. Otherwise the transformation's FileName
            // pattern is expanded against the source path and its SourceNumber.
            if (dtoSource.Esi) targetFileName = Common.ApplyEsiNaming(realSource.SourcePath, realSource);
            else targetFileName = Common.ApplyWildcardNaming(realSource.SourcePath, dtoTransformation.FileName, realSource.SourceNumber);
            // Example: pattern result "report" and source "in.xml" give "report.xml". A target
            // that already has an extension keeps it.
            if (!Path.HasExtension(targetFileName) && Path.HasExtension(realSource.SourcePath) ) // If transform file has no extension ==> take extension from source
                  targetFileName += Path.GetExtension(realSource.SourcePath);

            realSource.TargetPath = Path.Combine(localCacheDir, targetFileName);

            // The chain must finish writing TargetPath before the move below, because the move
            // works on that finished file.
            ApplyFilterSteps(realSource.SourcePath, realSource.TargetPath, dtoTransformation, dtoSource, token);
            // TargetPath is overwritten with the path returned by the move, so the caller sees
            // where the file finally ended up.
            realSource.TargetPath = Transformation.MoveToDestinationFolder(dtoTransformation, realSource.TargetPath, targetFileName);
            return realSource.TargetPath;
        }

        /// <summary>
        /// Runs every filter of the transformation in list order over a local copy of the source.
        /// Each filter's output file becomes the next filter's input, and the last one is copied to
        /// targetPath.
        /// </summary>
        private static void ApplyFilterSteps( string sourcePath, string targetPath, DTO.Transformation dtoTransformation, DTO.Source dtoSource, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            // The original source record is needed both by LocalCache and, after a successful run,
            // for saving it to the database.
            DTO.Source dtoOriginalSource = SourceProcessor.FindOriginalSource(dtoTransformation.JobId, dtoSource, sourcePath);
            bool checkIfSourceIsModified = false;
            // The global IgnoreCheckSourceTimestamp switch overrides the per-transformation
            // CheckSourceTimestamp setting, forcing the check off.
            if (!Transformation.IgnoreCheckSourceTimestamp)
                checkIfSourceIsModified = dtoTransformation.CheckSourceTimestamp;
            // Disposing the cache at the end of the using block releases whatever local copy it
            // made, so every step that reads the cached file must stay inside this block.
            using (LocalCache cache = new LocalCache(sourcePath, dtoTransformation.Id, dtoOriginalSource, token, checkIfSourceIsModified))
                {
                // Holds the path of the "current" file: it starts as the cached copy and is
                // replaced by each filter's output.
                string cachedSource = cache.CachedFileName;

                // Loop all filters (sequentially)
                foreach (DTO.Filter filter in dtoTransformation.Filters)
                {
                    token.ThrowIfCancellationRequested();
                    string tempResultFileName;

                    // A filter kind with no case here ends the whole run with an
                    // ApplicationException naming the filter.
                    switch (filter.FilterDefNameAsEnum)
                    {
                        case FilterDefName.Xslt:
                            tempResultFileName = ApplyFilterXslt(cachedSource, filter, token);
                            break;
                        case FilterDefName.ChannelTemplate:
                            tempResultFileName = ApplyFilterChanneltemplate(cachedSource, targetPath, filter, token);
                            break;
                        // The pass-through kinds below are consumed elsewhere. For example,
                        // ApplyJsonToXmlConversion reads the SurroundWith header and footer.
                        case FilterDefName.SurroundWith:
                            //specialfilter, just passes through
                            tempResultFileName = cachedSource;
                            break;
                        case FilterDefName.TextSurroundWith:
                            //specialfilter, just passes through
                            tempResultFileName = cachedSource;
                            break;
                        case FilterDefName.DbConnection:
                            //specialfilter, just passes through
                            tempResultFileName = cachedSource;
                            // Database filters are run against the current file as a side effect,
                            // and the file itself continues unchanged.
                            Xml2Database.ExecuteXdFilters(dtoTransformation, cachedSource);
                            break;
                        case FilterDefName.DbTable:
                            //specialfilter, just passes through
                            tempResultFileName = cachedSource;
                            break;
                        case FilterDefName.DbInsertQuery:
                            //specialfilter, just passes through
                            tempResultFileName = cachedSource;
                            break;
                        case FilterDefName.DbUpdateQuery:
                            //specialfilter, just passes through
                            tempResultFileName = cachedSource;
                            break;
                        case FilterDefName.Encryption:
                            tempResultFileName = ApplyFilterEncryption(cachedSource, filter, token);
                            break;
                        // The embedded-source filter works on the current file for its side
                        // effects, so the chain keeps the same file name.
                        case FilterDefName.EmbeddedSource:
                            EmbeddedSourceFilter.ApplyFilter(dtoTransformation, filter, dtoSource, cachedSource, token);
                            tempResultFileName = (cachedSource);
                            break;
                        case FilterDefName.FindAndReplace:
                            tempResultFileName = ApplyFilterFindAndReplace(cachedSource, filter, token);
                            break;
                        default:
                            // Unknown filter kinds abort the whole chain rather than being
                            // skipped.
                            throw new ApplicationException("unsupported Filter: [" + filter.FilterDef.FilterDefName + "]");
                    }
                    // Delete "current" file, UNLESS it was the original (e.g. from FTP folder)
                    // or last temp file is identical to new temp file (i.e. happens when some plugins are executed
                    if (!cachedSource.IsNullOrBlanc() && cachedSource != sourcePath && cachedSource != tempResultFileName)
                        File.Delete(cachedSource);
                    // Replace "current" file name with new temp file name => used in loop if there are more filters
                    cachedSource = tempResultFileName;
                }

                // Last cancellation point before files are copied to the target and the source
                // record is saved.
                token.ThrowIfCancellationRequested();
                // Copy last temp file to targetPath
                // If last filter is just passthrough => ex. tempFile is source or temp file from other filters (if there are more filters)
                CommonIO.CopyFile(targetPath, cachedSource);

                // If folder direct access => Also copy associated files
                if (dtoTransformation.TransformationDef.TransformationDefNameAsEnum == TransformationDefName.ChnToChannel
                    && new Uri(sourcePath).Scheme == Uri.UriSchemeFile)
                {
                  // For direct file sources of a ChnToChannel run, every sibling file in the
                  // source's folder is also delivered next to the output. The source file itself
                  // is excluded.
                  var dirpath = Path.GetDirectoryName(sourcePath);
                  var destDir = dtoTransformation.DestinationDirectory;
                  // Decides per file whether to copy directly into the destination, overwriting
                  // existing files, or to hand the file to MoveToDestinationFolder.
                  bool trDstIsDirAccessible = Transformation.IsDestinationFolderDirectAccessible(dtoTransformation);
                  DirectoryInfo di = new DirectoryInfo(dirpath);
                    foreach (FileInfo fileInfo in di.GetFiles())
                    {
                        // The name comparison is case-insensitive, so "Slide.CHN" and "slide.chn"
                        // count as the same file and are skipped.
                        if (!fileInfo.Name.ToLower().Equals(Path.GetFileName(sourcePath).ToLower()))
                        {
                            if (trDstIsDirAccessible)
                                File.Copy( fileInfo.FullName, Path.Combine(destDir, fileInfo.Name), true );
                            else
                                Transformation.MoveToDestinationFolder(dtoTransformation, fileInfo.FullName, fileInfo.Name);
                        }
                    }
                }

                // Only after all filters and copies succeed is the original source record saved,
                // and temporary sources are never saved. A failure earlier in the chain leaves the
                // record unsaved.
                if (checkIfSourceIsModified && !dtoOriginalSource.IsTemporary)
                {
                    using (DbContext db = DataBaseSupport.CreateDbContext())
                    {
                        DAL.Source.Save(dtoOriginalSource, db);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the filter's XSLT to an XML file and returns the path of a newly created output
        /// file in the cache directory. The compiled stylesheet is reused from the static cache
        /// when present.
        /// </summary>
        private static string ApplyFilterXslt(string sourcePath, DTO.Filter filter, CancellationToken token)
        {
            #region Setup Xsl target
            string defaultCacheDir = MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;

            // Example: TransformationId 26 and source "a.xml" give "np$1A-<new guid>.xml". The hex
            // id groups a transformation's temp files, and the GUID keeps each name unique.
            string xslTargetFile = Path.Combine(defaultCacheDir, "np$" + filter.TransformationId.ToString("X") + "-" + Guid.NewGuid().ToString() + Path.GetExtension(sourcePath));
#endregion Setup Xsl target
            token.ThrowIfCancellationRequested();
            // Create XPath navigator for content (i.e. also a way of retrieving raw data ...)
            XPathDocument xpathSourceDoc;
            try
            {
                // The source is fully loaded into a read-only XPathDocument. DTDs are parsed, but
                // with no resolver no external resources are fetched.
                XmlReaderSettings sourceReaderSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
                using (XmlReader sourceReader = XmlReader.Create(sourcePath, sourceReaderSettings))
                    xpathSourceDoc = new XPathDocument(sourceReader);
            }
            catch (XmlException e)
            {
                // Malformed XML is reported with the offending path, and the original XmlException
                // is kept as the inner exception.
                throw new ApplicationException("Invalid xml in sourcepath (" + sourcePath + ")", e);
            }

            // The two true flags enable the XSLT document() function and embedded script blocks in
            // the stylesheet.
            XsltSettings xslSettings = new XsltSettings(true, true);
            XsltArgumentList xsltArgs = new XsltArgumentList();
            XsltExtensions xsltExtensions = new XsltExtensions();
            // Stylesheets reach the XsltExtensions methods by declaring this namespace URI, and
            // the argument list is created fresh on every call.
            xsltArgs.AddExtensionObject("urn:NPXsltExtensions", xsltExtensions);

            token.ThrowIfCancellationRequested();
            // The cache is looked up by filter Id, not by stylesheet content, so two filters with
            // identical XSLT are compiled separately.
            XslCompiledTransform cachedXslCompiledTransform = FilterIdXslCompiledTransform!=null && FilterIdXslCompiledTransform.ContainsKey( filter.Id ) ? FilterIdXslCompiledTransform[filter.Id] : null ;
            if ( cachedXslCompiledTransform == null)
            {
                // On a cache miss the stylesheet is compiled from the filter's Xslt property text.
                cachedXslCompiledTransform = new XslCompiledTransform();
                // Loads a compiled XSL ...
                try
                {
                    string xsltDef = filter.GetPropertyByEnum( PropertyDefName.Xslt).PropertyValue;

                    // Unlike the source reader, the stylesheet loads with an XmlUrlResolver, so
                    // its imports and includes can resolve external URIs.
                    cachedXslCompiledTransform.Load(
                        new XmlTextReader(new StringReader(xsltDef))
                        , xslSettings
                        , new XmlUrlResolver()
                        );
                    // The new compilation is stored only when caching is on and only after Load
                    // succeeded, so a failed compile is never cached.
                    if ( CacheXslCompiledTransform ){
                        Trace.WriteLine("Cache XslCompiledTransform " + filter.Id);
                        FilterIdXslCompiledTransform[ filter.Id] = cachedXslCompiledTransform;
                    }
                }
                catch (XsltException e)
                {
                    // Compile errors are wrapped so that callers see one exception type for every
                    // filter failure.
                    throw new System.ApplicationException("error in xsl-filter: " + e.Message, e);
                }
            }

            token.ThrowIfCancellationRequested();
            // Try applying XSL
            XmlWriterSettings xmlOutputSettings = new XmlWriterSettings();
            // NOTE: nasty but necessary to avoid BOM
            xmlOutputSettings.Encoding = cachedXslCompiledTransform.OutputSettings.Encoding;
            // When the stylesheet's output encoding is the BOM-writing Encoding.UTF8, it is
            // swapped for a UTF8Encoding constructed with false, which writes no byte-order mark.
            if (xmlOutputSettings.Encoding == Encoding.UTF8)
                xmlOutputSettings.Encoding = new UTF8Encoding(false);
            // ConformanceLevel.Auto lets the output be either a full document or a fragment,
            // depending on what the stylesheet emits.
            xmlOutputSettings.Indent = true;
            // Default is auto...
            xmlOutputSettings.ConformanceLevel = ConformanceLevel.Auto;


            // Disposing the writer flushes and closes the output file even when the transform
            // throws.
            using (XmlWriter xmlWriterDestination = XmlWriter.Create(xslTargetFile, xmlOutputSettings))
            {
                try
                {
                    // The XsltException and ApplicationException handlers below both wrap the
                    // failure the same way, appending any inner exception's message to the text.
                    cachedXslCompiledTransform.Transform(xpathSourceDoc, xsltArgs, xmlWriterDestination);
                }
                catch (XsltException e)
                {
                    string message = e.Message;
                    if (e.InnerException != null)
                        message += Environment.NewLine + "Inner exception: " + e.InnerException.Message;
                    throw new ApplicationException("error during xsl-transform: " + message, e);
                }
                catch (ApplicationException e)
                {
                    string message = e.Message;
                    if (e.InnerException != null)
                        message += Environment.NewLine + "Inner exception: " + e.InnerException.Message;
                    throw new ApplicationException("error during xsl-transform: " + message, e);
                }
            }

            // The caller owns this file. ApplyFilterSteps deletes it once the next filter has
            // produced its own output.
            return xslTargetFile;
        }

        /// <summary>
        /// Builds a channel file from an XML source: the header of channeltemplate.chn, then one
        /// filled-in slide per top-level element of the source. It also copies the template
        /// folder's other files next to targetPath and returns a temp-file path.
        /// </summary>
        private static string ApplyFilterChanneltemplate(string xmlSourceFile, string targetPath, DTO.Filter filter, CancellationToken token)
        {
            // A null resolver means no external entities or DTDs are fetched while loading.
            XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };
            XmlNodeList relevantElements;
            try
            {
                xmlDoc.Load(xmlSourceFile);
                if (xmlDoc.DocumentElement == null)
                    throw new ApplicationException("No document-element found in xml-source");
                // Only direct children of the document element are processed. Deeper elements are
                // reached only through the slide keys' XPath lookups below.
                relevantElements = xmlDoc.DocumentElement.ChildNodes;
            }
            catch (Exception x)
            {
                // Load failures and a missing root element both end up as ApplicationException
                // with the cause kept as the inner exception.
                throw new ApplicationException("Unable to load xml-source: " + x.Message, x);
            }
            token.ThrowIfCancellationRequested();

            ChannelTemplate channeltemplate = new ChannelTemplate();
            // The template folder comes from the filter's Directory property and must contain
            // channeltemplate.chn.
            string cacheDir = filter.GetPropertyByEnum(PropertyDefName.Directory).PropertyValue;
            string chnFile = Path.Combine(cacheDir, "channeltemplate.chn");
            channeltemplate.Load(chnFile);

            {
                // Path.GetTempFileName creates an empty file in the system temp folder, which the
                // StreamWriter then overwrites.
                string tempFilePath = Path.GetTempFileName();
                using (TextWriter textWriter = new StreamWriter(tempFilePath))
                {
                    // The header is written once, before any slide.
                    textWriter.WriteLine(channeltemplate.Header);

                    foreach (XmlNode node in relevantElements)
                    {
                        string tagName = node.Name;
                        // Each element's tag name selects a template slide, and elements with no
                        // matching slide are skipped. The slide's tag keys are copied into a list
                        // before the inner loop because assigning into slide.Tags while
                        // enumerating its Keys would throw.
                        ChannelTemplate.Slide slide = channeltemplate.GetOriginalSlide(tagName);
                        if (slide != null)
                        {
                            // WalkThrough all Text-Compounds i any of the slides
                            foreach (string key in new List<string>(slide.Tags.Keys))
                            {
                                // A missing or empty value leaves the placeholder empty.
                                string value = node.SelectSingleNode(key)?.FirstChild?.Value ?? "";
                                // Each key is used as an XPath relative to the element. Only the
                                // first child node's value is taken, so for example
                                // <Title>Hi<b>x</b></Title> yields "Hi".
                                slide.Tags[key] = value;
                            }
                            // Slides are written in source element order, and one slide may appear
                            // many times with different values.
                            textWriter.WriteLine(slide.SubstitutedContent);
                        }
                    }
                }

                // Overwrite target file
                string targetDir = Path.GetDirectoryName(targetPath);
                // Every file of the template folder except the template itself is copied,
                // overwriting existing files, into targetPath's directory. targetPath is used only
                // for its directory.
                DirectoryInfo di = new DirectoryInfo(cacheDir);
                foreach (FileInfo fileInfo in di.GetFiles())
                {
                    if (!fileInfo.Name.ToLower().Equals(Path.GetFileName(chnFile).ToLower()))
                        File.Copy(fileInfo.FullName, Path.Combine(targetDir, fileInfo.Name), true);
                }
                // Returns the temp file rather than targetPath. ApplyFilterSteps copies the last
                // result to the target.
                return tempFilePath;
            }
        }

        /// <summary>
        /// Encrypts or decrypts a file with Base64 or AES-256, streaming it into a new cache file,
        /// and returns that file's path.
        /// </summary>
        private static string ApplyFilterEncryption(string sourcePath, DTO.Filter filter, CancellationToken token)
        {
            string defaultCacheDir = MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;
            // Uses the same "np$<hex id>-<guid><ext>" naming as the XSLT filter.
            string encryptedFile = Path.Combine(defaultCacheDir, "np$" + filter.TransformationId.ToString("X") + "-" + Guid.NewGuid().ToString() + Path.GetExtension(sourcePath));
            token.ThrowIfCancellationRequested();
            try
            {
                bool encrypt = true;

                // Only the exact lowercase value "decrypt" switches to decryption. Any other
                // value, including "Decrypt", encrypts.
                if (  filter.GetPropertyByEnum( PropertyDefName.EncAction ).PropertyValue == "decrypt")
                    encrypt = false;

                EncryptionAlgorithm enumEncA = EncryptionAlgorithmConvertor.ToEnum(filter.GetPropertyByEnum( PropertyDefName.EncAlgorithm).PropertyValue);

                System.Security.Cryptography.ICryptoTransform cryptor = null;
                // Base64 "encryption" is just encoding: ToBase64Transform encodes and
                // FromBase64Transform decodes.
                if (enumEncA == EncryptionAlgorithm.Base64)
                {
                    if (encrypt)
                        cryptor = new System.Security.Cryptography.ToBase64Transform();
                    else cryptor = new System.Security.Cryptography.FromBase64Transform();
                }
                else if (enumEncA == EncryptionAlgorithm.AES256)
                {
                    // AesCryptoServiceProvider starts with a 256-bit key (32 bytes) and a 128-bit
                    // IV (16 bytes), and those lengths drive the padding below.
                    var cryptoService = new System.Security.Cryptography.AesCryptoServiceProvider();

                    // Read parameters (padded to key and IV length)
                    string key = filter.GetPropertyByEnum(PropertyDefName.EncKey).PropertyValue;
                    // Short values are right-padded with '0' characters. Example: key "secret"
                    // becomes "secret" followed by 26 zeros, 32 characters in all. Longer values
                    // are not truncated, so their byte count must itself be a valid AES key or IV
                    // size.
                    if (key.Length < cryptoService.Key.Length)
                        key = key.PadRight(cryptoService.Key.Length, '0');
                    string initVector = filter.GetPropertyByEnum(PropertyDefName.EncInitializationVector).PropertyValue;
                    if (initVector.Length < cryptoService.IV.Length)
                        initVector = initVector.PadRight(cryptoService.IV.Length, '0');

                    // Characters become bytes through ASCII, one byte per character, so the padded
                    // lengths match the 32-byte key and the 16-byte IV.
                    cryptoService.Key = Encoding.ASCII.GetBytes(key);
                    cryptoService.IV = Encoding.ASCII.GetBytes(initVector);

                    string cipherMode = filter.GetPropertyByEnum(PropertyDefName.EncCipherMode).PropertyValue;
                    // Enum.Parse is case-sensitive here and throws on names that are not
                    // CipherMode members, such as "cbc" instead of "CBC". The PaddingMode parse
                    // below follows the same rule.
                    cryptoService.Mode = (System.Security.Cryptography.CipherMode)Enum.Parse(typeof(System.Security.Cryptography.CipherMode), cipherMode);

                    string paddingMode = filter.GetPropertyByEnum( PropertyDefName.EncPaddingMode).PropertyValue;
                    cryptoService.Padding = (System.Security.Cryptography.PaddingMode)Enum.Parse(typeof(System.Security.Cryptography.PaddingMode), paddingMode);

                    // Create transporter object (handles the encryption)

                    if (encrypt)
                        cryptor = cryptoService.CreateEncryptor();
                    else
                        cryptor = cryptoService.CreateDecryptor();
                }

                // The source is read and the encrypted file is created before any data moves.
                // FileMode.Create overwrites an existing file of that name.
                using (FileStream fs_origin = new FileStream(sourcePath, FileMode.Open, FileAccess.Read))
                {
                    using (FileStream fs_crypto = new FileStream(encryptedFile, FileMode.Create, FileAccess.Write))
                    {
                        // Disposing the CryptoStream writes the final padded block before
                        // fs_crypto closes, which is why it is the innermost using.
                        using (System.Security.Cryptography.CryptoStream crystream = new System.Security.Cryptography.CryptoStream(fs_crypto, cryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                        {
                            byte[] tmpBuffer = new byte[1024];

                            // Copies the source in 1 KB chunks until Read returns 0, so large
                            // files are never held in memory.
                            int read_count = fs_origin.Read(tmpBuffer, 0, tmpBuffer.Length);
                            while (read_count > 0)
                            {
                                crystream.Write(tmpBuffer, 0, read_count);
                                read_count = fs_origin.Read(tmpBuffer, 0, tmpBuffer.Length);
                            }
                        }
                    }
                }
            }
            catch (XsltException e)
            {
                throw new ApplicationException("error in encryption-filter: " + e.Message, e);
            }
            // A cancellation at this point comes after the encrypted file is complete, and that
            // file is not deleted here.
            token.ThrowIfCancellationRequested();
            return encryptedFile;
        }

        /// <summary>
        /// Replaces text in the whole file using one of three modes — "normal", "extended" or regex
        /// — and writes the result to a new cache file whose path it returns.
        /// </summary>
        private static string ApplyFilterFindAndReplace(string sourcePath, DTO.Filter filter, CancellationToken token)
        {
            string defaultCacheDir = MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value;
            // Uses the same "np$<hex id>-<guid><ext>" naming as the other filters.
            string tempFilePath = Path.Combine(defaultCacheDir, "np$" + filter.TransformationId.ToString("X") + "-" + Guid.NewGuid().ToString() + Path.GetExtension(sourcePath));

            string findWhat = filter.GetPropertyByEnum( PropertyDefName.FindString).PropertyValue;
            string replaceWith = filter.GetPropertyByEnum( PropertyDefName.ReplaceString).PropertyValue;
            // Boolean.Parse accepts only "true" or "false" in any letter case and throws on
            // anything else, such as "1" or an empty value.
            bool caseSensitive = Boolean.Parse(filter.GetPropertyByEnum( PropertyDefName.CaseSensitive).PropertyValue);
            bool wordOnly = Boolean.Parse(filter.GetPropertyByEnum( PropertyDefName.WordOnly).PropertyValue);
            // Any SearchMode value other than "normal" or "extended" falls through to plain regex
            // mode.
            string searchType = filter.GetPropertyByEnum( PropertyDefName.SearchMode).PropertyValue;

            // Load source file and do find and replace
            // From http://msdn.microsoft.com/en-us/library/38y4kafd(VS.80).aspx
            token.ThrowIfCancellationRequested();
            using (StreamReader sr = new StreamReader(sourcePath))
            {
                // The whole file is read into memory, so the replacement sees matches that span
                // lines.
                string srcContent = sr.ReadToEnd();
                System.Text.RegularExpressions.Regex rxReplace;
                // Normal mode makes both the search text and the replacement literal.
                if (searchType == "normal")
                {
                    // Example: "1.5$" becomes "1\.5\$", so '.' and '$' match only themselves.
                    findWhat = System.Text.RegularExpressions.Regex.Escape(findWhat);
                    // Doubling '$' keeps substitution tokens literal. A replacement of "$10"
                    // becomes "$$10" and inserts the text "$10" instead of group 10.
                    replaceWith = replaceWith.Replace("$", "$$");
                    // \b limits matches to whole words. Example: "cat" then matches in "a cat" but
                    // not in "concat".
                    if (wordOnly) findWhat = @"\b" + findWhat + @"\b";
                    if (caseSensitive)
                        rxReplace = new System.Text.RegularExpressions.Regex(findWhat);
                    else rxReplace = new System.Text.RegularExpressions.Regex(findWhat, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else if ( searchType == "extended")  // Extended: allow c escape strings ex. cannot "\n"  etc..
                {
                    // Extended mode does not escape the search text, so it is still a regular
                    // expression. Only the replacement gets escape sequences such as "\n" or "\t"
                    // turned into real characters.
                    if (wordOnly) findWhat = @"\b" + findWhat + @"\b";
                    if (caseSensitive)
                        rxReplace = new System.Text.RegularExpressions.Regex(findWhat);
                    else rxReplace = new System.Text.RegularExpressions.Regex(findWhat, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    replaceWith = System.Text.RegularExpressions.Regex.Unescape(replaceWith);
                }
                else // Regex
                {
                    // Regex mode ignores the WordOnly setting. Its replacement is unescaped the
                    // same way as in extended mode, so "$1" group references still work.
                    if (caseSensitive)
                        rxReplace = new System.Text.RegularExpressions.Regex(findWhat);
                    else rxReplace = new System.Text.RegularExpressions.Regex(findWhat, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    replaceWith = System.Text.RegularExpressions.Regex.Unescape(replaceWith);
                }
                {
                    // Every match in the content is replaced, not just the first.
                    srcContent = rxReplace.Replace(srcContent, replaceWith);
                    // StreamWriter writes UTF-8 without a byte-order mark, whatever encoding the
                    // source file had.
                    using (StreamWriter swResult = new StreamWriter(tempFilePath))
                    {
                        swResult.Write(srcContent);
                    }
                }
            }
            // The result goes back to ApplyFilterSteps, which deletes the input file when it is an
            // intermediate.
            return tempFilePath;
        }

        /// <summary>
        /// Converts a JSON source to an XML file, optionally wrapped in the header and footer of a
        /// SurroundWith filter, and returns the path after moving the file to its destination. This
        /// path does not run ApplyFilterSteps, so no other filters are applied.
        /// </summary>
        internal static string ApplyJsonToXmlConversion(DTO.Transformation dtoTransformation, DTO.Source accessSource, DTO.RealSource realSource, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            // Wildcard naming only: ESI naming is not applied on this path.
            string fileName = Common.ApplyWildcardNaming(realSource.SourcePath, dtoTransformation.FileName, realSource.SourceNumber);

            // Example: a name "out" becomes "out.xml", while "out.txt" is left as is.
            if ( !Path.HasExtension( fileName ) )
               fileName = fileName + ".xml";

            // As in ApplyFilters, the file is written straight to the destination when it is
            // directly accessible, otherwise into the cache directory.
            string targetPath = Path.Combine(Transformation.IsDestinationFolderDirectAccessible(dtoTransformation) ?
              dtoTransformation.DestinationDirectory : MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value, fileName);

            using (StreamWriter sw = new StreamWriter(targetPath))
            {
                try
                {
                  // Any failure from here on, including JSON parse errors, is rewrapped as
                  // ApplicationException with a "conversion" message. The target file has already
                  // been created by the StreamWriter at that point.
                  DTO.Source dtoOriginalSource = SourceProcessor.FindOriginalSource(dtoTransformation.JobId, accessSource, realSource.SourcePath);
                  bool checkIfSourceIsModified = false;
                  if (!Transformation.IgnoreCheckSourceTimestamp)
                     checkIfSourceIsModified = dtoTransformation.CheckSourceTimestamp;
                  // The cache copy must stay open while it is being read, so all reading happens
                  // inside this using block.
                  using (LocalCache cache = new LocalCache(realSource.SourcePath, dtoTransformation.Id, dtoOriginalSource, token, checkIfSourceIsModified))
                  {
                    using (StreamReader s = Common.GetContainerStream(cache.CachedFileName))
                            {
                                // The whole JSON text is parsed in memory, so the top level may be
                                // an object or an array.
                                Newtonsoft.Json.Linq.JToken json = Newtonsoft.Json.Linq.JToken.Parse(s.ReadToEnd());
                                // XML element names cannot be empty, so properties named "" are
                                // renamed before the conversion.
                                ReplaceEmptyPropertyNames(json, "noname");
                                // The JSON is wrapped in a root element named "Xml", which makes
                                // arrays and multiple top-level properties produce one valid
                                // document.
                                XmlDocument xmlDocument = Newtonsoft.Json.JsonConvert.DeserializeXmlNode(json.ToString(), "Xml");
                                bool applyHeaderFooter = false;
                                // Only the first SurroundWith filter counts, and only when it has
                                // exactly two properties (header and footer).
                                var xmlHeaderFooterFilter = dtoTransformation.Filters.Find(f => f.FilterDef.FilterDefNameAsEnum == FilterDefName.SurroundWith);
                                // The header is written first, followed by a line break.
                                if (xmlHeaderFooterFilter != null && xmlHeaderFooterFilter.Properties.Count == 2)
                                {
                                    applyHeaderFooter = true;
                                    sw.Write(xmlHeaderFooterFilter.GetPropertyByEnum(PropertyDefName.Header).PropertyValue);
                                    sw.WriteLine();
                                }
                                var root = xmlDocument.DocumentElement;
                                if (root != null)
                                {
                                    if (applyHeaderFooter)
                                    {
                                        // With a header, the "Xml" wrapper is dropped and only its
                                        // content is written. Example: {"a":1} with header "<r>"
                                        // and footer "</r>" gives "<r>", a newline, then
                                        // "<a>1</a></r>".
                                        sw.Write(root.InnerXml);
                                    }
                                    else
                                    {
                                        // Without a header the full "<Xml>…</Xml>" element is
                                        // written.
                                        sw.Write(root.OuterXml);
                                    }
                                }
                                if (xmlHeaderFooterFilter != null && xmlHeaderFooterFilter.Properties.Count == 2)
                                {
                                    // The footer is written directly after the content, with no
                                    // line break.
                                    sw.Write(xmlHeaderFooterFilter.GetPropertyByEnum(PropertyDefName.Footer).PropertyValue);
                                }
                            }

                        // As in ApplyFilterSteps, the original source record is saved only after a
                        // successful conversion and never for temporary sources.
                        if ( checkIfSourceIsModified && ! dtoOriginalSource.IsTemporary)
                        {
                            using (DAL.DbContext  db = DataBaseSupport.CreateDbContext())
                            {
                                DAL.Source.Save(dtoOriginalSource, db);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Every exception is wrapped here, including cancellation from LocalCache, so
                    // callers see ApplicationException.
                    throw new ApplicationException("error during conversion: " + exception.Message, exception);
                }
            }
            // The StreamWriter has closed before the move, so the complete file is transferred.
            return Transformation.MoveToDestinationFolder(dtoTransformation, targetPath, fileName);
        }

        /// <summary>
        /// Walks a JSON tree recursively and renames every property whose name is the empty string,
        /// at any depth inside objects and arrays. Other tokens are left untouched.
        /// </summary>
        internal static void ReplaceEmptyPropertyNames(Newtonsoft.Json.Linq.JToken token, string replaceWithName)
        {
            if (token.Type == Newtonsoft.Json.Linq.JTokenType.Object)
            {
                // The children are snapshotted with ToList because the loop removes and adds
                // properties on the same object, which would break live enumeration.
                foreach (Newtonsoft.Json.Linq.JProperty child in token.Children<Newtonsoft.Json.Linq.JProperty>().ToList())
                {
                    Newtonsoft.Json.Linq.JProperty current = child;
                    if (child.Name == string.Empty)
                    {
                        // A JProperty's name cannot be changed, so a new property with the same
                        // value is inserted right after the old one and the old one is removed.
                        // This keeps the property order.
                        current = new Newtonsoft.Json.Linq.JProperty(replaceWithName, child.Value);
                        child.AddAfterSelf(current);
                        child.Remove();
                    }
                    // Recursion continues into the value of the kept property. Example:
                    // {"":{"":1}} becomes {"noname":{"noname":1}}.
                    ReplaceEmptyPropertyNames(current.Value, replaceWithName);
                }
            }
            else if (token.Type == Newtonsoft.Json.Linq.JTokenType.Array)
            {
                // Array items are only recursed into and never replaced, so enumerating them live
                // is enough here.
                var arrayItems = token.Children();
                foreach (Newtonsoft.Json.Linq.JToken item in arrayItems)
                {
                    ReplaceEmptyPropertyNames(item, replaceWithName);
                }
            }
        }
    }
}
