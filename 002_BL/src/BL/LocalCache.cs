/*
 * Gives callers a local path for a source, either the source path itself or a new download in the
 * cache directory. With timestamp checking, the new copy is compared byte by byte with the
 * source's earlier cached file. If they match, FileNotModifiedException is raised; otherwise the
 * new copy replaces the earlier one. Dispose deletes only a download the source does not keep.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;

using DTO.Enums;

using Cylerio.CommonLibrary.Extensions;
using Cylerio.CommonLibrary.Logging;

using SyriVik;

namespace BL
{
    internal class LocalCache : IDisposable
    {
        private readonly string _cachedFileName;
        public string CachedFileName
        {
            get
            {
                return _cachedFileName;
            }
        }

        private readonly bool _fileIsCached;

        public LocalCache(string sourcePath, int id, DTO.Source source, CancellationToken token = default, bool checkSourceTimestamp = false)
        {
            Logger.LogInformation($"SourcePath: {sourcePath}");
            var authentication = source.DtoAuthentication;

            // The blank check comes before the Uri is built, so an empty path never reaches the
            // Uri constructor.
            if (source.IsDownloaded ||  sourcePath.IsNullOrBlanc() || (new Uri(sourcePath).Scheme == Uri.UriSchemeFile && !(authentication.AuthenticationEnabled || checkSourceTimestamp)))
            {
                Logger.LogInformation("Do not cache");
                _cachedFileName = sourcePath;
                _fileIsCached = false;
                return;
            }

            // The id is written in hex, so id 255 gives "np$FF-", and the GUID keeps each name
            // unique.
            string prefix = "np$" + id.ToString("X") + "-";
            _cachedFileName = Path.Combine(MainConfiguration.GetByKeyAsEnum(MainConfigKey.CacheDirectory).Value, prefix + Guid.NewGuid().ToString());

            // If cancellation caused the failed download, it is raised as cancellation rather than
            // as the generic error.
            if (_cachedFileName != Common.DownloadSource(sourcePath, id, _cachedFileName, Common.DownloadMode.Target, source, token, checkSourceTimestamp))
            {
                token.ThrowIfCancellationRequested();
                throw new ApplicationException("Could not create cachefile: " + _cachedFileName);
            }

            // Here the source keeps the new file, so _fileIsCached stays false. Lengths are
            // compared first so files of different sizes are never read.
            if (checkSourceTimestamp)
            {
                if (File.Exists(source.CachedFileName))
                {
                    if (new FileInfo(source.CachedFileName).Length == new FileInfo(_cachedFileName).Length && File.ReadAllBytes(source.CachedFileName).SequenceEqual(File.ReadAllBytes(_cachedFileName)))
                    {
                        File.Delete(_cachedFileName);
                        throw new FileNotModifiedException("File has not changed");
                    }
                    File.Delete(source.CachedFileName);
                    source.CachedFileName = _cachedFileName;
                }
                else
                    source.CachedFileName = _cachedFileName;
            }
            else
                _fileIsCached = true;
        }

        void IDisposable.Dispose()
        {
            if (_fileIsCached)
                File.Delete(_cachedFileName);
        }
    }
}
