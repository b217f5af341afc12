/*
 * Resolves image names to download URLs through a service, downloads the image bytes, packs each
 * image into an atlas shared by images of the same size, and mirrors the bytes plus a JSON
 * manifest in an on-disk cache. Callers use GetImage or GetImageFromURL, which return a cache
 * entry at once, backed by disk bytes or a placeholder sprite, while DownloadImage puts the name
 * on a resolve queue. Repeated Tick calls start at most one network job at a time, first sending
 * batches of names to the URL service and then downloading queued images one by one. _runningJob
 * is the busy marker that every completion path clears. The manifest is loaded and trimmed in the
 * constructor and rewritten after each download or eviction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using common.x;
using common.x.persistence;
using common.x.systemex;
using common.x.tinyjson;
using online.client.bootstrap;
using online.common;
using online.common.bootstrap.errorreporting;
using online.common.services.cms.imagelib;

namespace online.client.services.cms.imagelib
{
    public partial class ImageLibClient : AbstractServiceClient, IImageLibClient
    {
        #region Constants

        /// <summary>
        /// The manifest is stored in the same persistor as the images, under the UTF-8 bytes of
        /// this name, while each image is stored under the UTF-8 bytes of its image name.
        /// </summary>
        private const string MANIFEST_FILE_NAME = "image_lib_manifest.json";

        /// <summary>
        /// Used as the "never happened" timestamp for resolve, download and access times, so age
        /// checks against it give very large ages.
        /// </summary>
        public static readonly DateTime UtcEpoc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToUniversalTime();

        private static readonly byte[] MANIFEST_KEY_BYTES = Encoding.UTF8.GetBytes(MANIFEST_FILE_NAME);

        /// <summary>
        /// Window after a resolve during which DownloadImage reports the recorded outcome instead
        /// of queueing the name again; for example, a failure at t and a query at t+4 s gives
        /// CHECKED_RESOLVE_FAILED, while a query at t+12 s queues the name again.
        /// </summary>
        public static readonly int BadResultExpiryTimeSeconds = 10;

        /// <summary>
        /// An entry not accessed for longer than this is first flagged on one boot and then deleted
        /// on the next boot if it is still flagged; see LoadCache.
        /// </summary>
        public static readonly int DiskCacheLifeTimeDays = 30;

        /// <summary>
        /// Key for _atlasByDimension; the struct's default field-wise equality makes two requests
        /// for the same width and height share one atlas.
        /// </summary>
        public struct Dimension
        {
            public int width;
            public int height;
        }

        /// <summary>
        /// Counts only responses that carried non-empty bytes which failed to decode; HTTP errors
        /// and empty bodies drop the download at once without retry.
        /// </summary>
        private const int MaxDownloadAttempts = 3;

        #endregion

        #region Client Implementation

        /// <summary>
        /// If the cache directory cannot be set up, persistor is left null and every disk operation
        /// below is skipped, so the client still works from memory and the network. LoadCache runs
        /// last because it needs persistor to be settled.
        /// </summary>
        public ImageLibClient(RequestFactory requestFactory, IAtlasBuilderFactory atlasFactory, string dataPath, IExceptionReporter exceptionReporter) :
            base(requestFactory)
        {
            this.atlasFactory = atlasFactory;

            string cacheDir = Path.Combine(dataPath, "NorveRenCache");

            try
            {
                persistor = new DirectoryPersistor(cacheDir, exceptionReporter);
            }
            catch (Exception exception)
            {
                StringBuilder message = new StringBuilder();
                message.Append("ImageLib Client File Cache initialization FAILED:")
                    .Append(" PATH: ").Append(cacheDir)
                    .Append(" EXCEPTION: ").Append(exception);
                Logger.Warn(message.ToString());

                exceptionReporter.Report(message.ToString(), Environment.StackTrace);

                persistor = null;
            }
            LoadCache();
        }

        /// <summary>
        /// Plain lookup with no creation; use GetOrCreateAtlasBySize when the atlas may not exist
        /// yet.
        /// </summary>
        public IAtlasBuilder GetAtlasBySize(int w, int h)
        {
            Dimension dimension = new Dimension() { width = w, height = h };
            return _atlasByDimension[dimension];
        }

        public IAtlasBuilder GetAtlasByImageName(string name)
        {
            return _atlasByName[name];
        }

        /// <summary>
        /// Lazily creates one atlas per distinct width and height pair; for example, two 128x128
        /// requests share an atlas and a 64x64 request gets its own.
        /// </summary>
        public IAtlasBuilder GetOrCreateAtlasBySize(int w, int h)
        {
            Dimension dimension = new Dimension() { width = w, height = h };
            IAtlasBuilder atlas = null;
            _atlasByDimension.TryGetValue(dimension, out atlas);
            if (atlas == null)
            {
                atlas = atlasFactory.CreateAtlasBuilder(w, h);
                _atlasByDimension[dimension] = atlas;
            }
            return atlas;
        }

        /// <summary>
        /// The only caller in this class passes image names, not URLs; they are sent as one
        /// comma-separated "urls" query parameter.
        /// </summary>
        public IServiceRequest<GetImageURLsResponse> GetImageURLs(string[] urls)
        {
            return
                CreateGetServiceRequest<GetImageURLsRequest, GetImageURLsResponse>()
                    .WithQueryString(urls.ToQueryParamCsv("urls"));
        }

        /// <summary>
        /// One pending download. It stays at the head of _downloadQueue until it succeeds or fails
        /// for good, and downloadAttempts counts decode failures toward MaxDownloadAttempts.
        /// </summary>
        private class ImageDownload
        {
            public ImageDTO imageDto;
            public int downloadAttempts;

            public ImageDownload(ImageDTO imageDto)
            {
                this.imageDto = imageDto;
                downloadAttempts = 0;
            }
        }

        /// <summary>
        /// Route whose whole path is the "{url}" token, filled with the absolute image URL in
        /// GetRawImage.
        /// </summary>
        [RhRoute("{url}", "GET", IsExternalCall = true)]
        private class ExternalGetRequest
        {
        }

        private class AOTCompilerHints_ImageLib
        {
            /// <summary>
            /// Never invoked. It only references the JSON.DecodeType instantiations for the types
            /// that the manifest and responses decode.
            /// </summary>
            private static void _CompilerHints_DoNotCallAnywhere()
            {
                JSON.DecodeType<DateTime>(null);
                JSON.DecodeType<bool>(null);
                JSON.DecodeType<ImageDTO>(null);
                JSON.DecodeType<string>(null);
                JSON.DecodeType<ImageLibClient.ImageCacheEntry>(null);
            }
        }

        public partial class ImageCacheEntry
        {
            /// <summary>
            /// The persisted image name in imageDto is also the disk key for the image bytes, and
            /// the manifest is keyed by it.
            /// </summary>
            public ImageDTO imageDto;

            public DateTime resolvedOn;

            public DateTime downloadedOn;

            public DateTime lastAccessTime;

            /// <summary>
            /// Raw Last-Modified header value from the last successful download; it is sent back as
            /// If-Modified-Since so that a 304 reply keeps the cached copy.
            /// </summary>
            public string lastModifiedOn;

            /// <summary>
            /// Set by LoadCache when the entry first passes its lifetime and cleared by
            /// GetImageState on any access; if the flag is still set at the next LoadCache, the
            /// entry and its file are deleted.
            /// </summary>
            public bool expiredDeleteMeNextBoot;

            /// <summary>
            /// Session-only fields are marked [Exclude], so they are not kept in the manifest and
            /// start at their defaults after a reload.
            /// </summary>
            [Exclude]
            public bool resolvedThisSession;

            [Exclude]
            public bool downloadedThisSession;

            [Exclude]
            public IAtlasBuilder atlasBuilder;

            /// <summary>
            /// Defaults describe an entry that has never been resolved, downloaded or accessed,
            /// coming from the file cache.
            /// </summary>
            public ImageCacheEntry()
            {
                resolvedOn = UtcEpoc;
                downloadedOn = UtcEpoc;
                lastAccessTime = UtcEpoc;
                lastModifiedOn = "";
                imageSource = ImageSource.FILECACHE;
            }
        }

        /// <summary>
        /// Adds a conditional-request header only when a previous Last-Modified value exists; with
        /// null or "" the request is unconditional.
        /// </summary>
        public IServiceRequest<byte[]> GetRawImage(string url, string lastModifiedOn = "")
        {
            IServiceRequest<byte[]> r =
                CreateGetServiceRequest<ExternalGetRequest, byte[]>().WithUriToken("url", url);
            if (!string.IsNullOrEmpty(lastModifiedOn))
            {
                r.WithHeader("If-Modified-Since", lastModifiedOn);
            }
            return r;
        }

        /// <summary>
        /// Every lookup counts as an access: it refreshes lastAccessTime and cancels any pending
        /// next-boot deletion, so images still in use are not trimmed. Unknown names return null.
        /// </summary>
        public ImageCacheEntry GetImageState(string name)
        {
            ImageCacheEntry cacheEntry = null;
            _cacheEntryByName.TryGetValue(name, out cacheEntry);
            if (cacheEntry != null)
            {
                cacheEntry.expiredDeleteMeNextBoot = false;
                // It will be trimmed next boot, if it does not get requested
                cacheEntry.lastAccessTime = DateTime.UtcNow;
            }

            return cacheEntry;
        }

        public ImageDownloadState DownloadImage(string name, int cacheExpiryTimeSeconds = 240)
        {
            return DownloadImage(name, cacheExpiryTimeSeconds, true);
        }

        /// <summary>
        /// The image URL is supplied by the caller, so the name skips the URL service. A response
        /// holding just this one entry is built and fed straight into the normal URL handler, which
        /// queues the download.
        /// </summary>
        public ImageCacheEntry GetImageFromURL(string name, string url, int w, int h, IAtlasSprite placeholderSprite,
            int cacheExpiryTimeSeconds = 60 * 60 * 24 /* one day */, bool isHighPriority = false)
        {
            // Accepts (0,0) to mean "take the size from the image" or two non-zero sizes; (64,0)
            // throws.
            if (w == 0 || h == 0)
            {
                if (w != h)
                    throw new Exception("W/H should both be zero or both filled in");
            }

            // Set before GetImage so that the DownloadImage check inside it finds a URL for this
            // name.
            _urlsByName[name] = url;

            // An existing entry is first marked up to date with its earlier resolve time, so
            // GetImage can return it at once if its download is still fresh and its sprite is in
            // the atlas.
            ImageCacheEntry ce = GetImageState(name);
            if (ce != null)
            {
                ce.state = ImageDownloadState.CHECKED_UP_TO_DATE;
                _resolveTimeByName[name] = ce.resolvedOn;
            }
            else
            {
                _resolveTimeByName[name] = UtcEpoc;
            }

            ImageCacheEntry nce = GetImage(name, w, h, placeholderSprite, cacheExpiryTimeSeconds, isHighPriority);
            // Already current and in an atlas, so no download is needed.
            if (nce.state == ImageDownloadState.CHECKED_UP_TO_DATE)
            {
                return nce;
            }

            ImageDTO imageDTO = new ImageDTO()
            {
                name = name,
                hash = string.Empty,
                width = w,
                height = h,
                url = url,
                thumbnailUrl = string.Empty
            };

            GetImageURLsResponse response = new GetImageURLsResponse() {nameToInfo = new Dictionary<string, ImageDTO>()};
            response.nameToInfo[name] = imageDTO;

            // OnUrlsReceived always ends by setting _runningJob to null; saving and restoring it
            // keeps any request already in flight marked as running, so Tick does not start a
            // second job over it.
            object handle = _runningJob;

            OnUrlsReceived(response);

            _runningJob = handle;

            return nce;
        }

        /// <summary>
        /// Decides from the cache entry and the last resolve result whether to report a final state
        /// or queue the name for resolving. Example with expiry 240: an up-to-date entry downloaded
        /// 100 s ago returns CHECKED_UP_TO_DATE; at 300 s it falls through to the resolve checks.
        /// </summary>
        public ImageDownloadState DownloadImage(string name, int cacheExpiryTimeSeconds = 240,
            bool isHighPriority = false)
        {
            ImageCacheEntry cacheEntry = GetImageState(name);
            if (cacheEntry != null)
            {
                if (cacheEntry.state == ImageDownloadState.CHECKED_UP_TO_DATE)
                {
                    var ageSeconds = (DateTime.UtcNow.ToUniversalTime() -
                                      cacheEntry.downloadedOn).TotalSeconds;
                    if (ageSeconds < cacheExpiryTimeSeconds)
                        return ImageDownloadState.CHECKED_UP_TO_DATE;
                }
            }

            {
                // Reuses a resolve result only if it came from this session and is under
                // BadResultExpiryTimeSeconds old; _urlsByName encodes the outcome: "" for not
                // found or bad URL, null for failed, a URL otherwise.
                if (_resolveTimeByName.ContainsKey(name))
                {
                    if (cacheEntry != null && cacheEntry.resolvedThisSession) // If this was the last result we got, respect it
                    {
                        var ageSeconds = (DateTime.UtcNow.ToUniversalTime() -
                                          _resolveTimeByName[name]).TotalSeconds;
                        if (ageSeconds < BadResultExpiryTimeSeconds)
                        {
                            // If we already have a URL for this, result is up-to-date
                            if (_urlsByName.ContainsKey(name))
                            {
                                if (_urlsByName[name] == string.Empty)
                                {
                                    // Not found
                                    return ImageDownloadState.CHECKED_NAME_NOT_FOUND;
                                }
                                else if (_urlsByName[name] == null)
                                {
                                    return ImageDownloadState.CHECKED_RESOLVE_FAILED;
                                }
                                else
                                {
                                    return ImageDownloadState.CHECKED_UP_TO_DATE;
                                }
                            }
                            else
                            {
                                // No URL is recorded after a failed resolve, because OnUrlsFailed
                                // sets only the resolve time.
                                return ImageDownloadState.CHECKED_RESOLVE_FAILED;
                            }
                        }
                    }
                }

                // Each name is queued once. High-priority names go to the front so that the next
                // batch of up to 50 includes them.
                if (!_namesToResolveQueue.Contains(name))
                {
                    if (isHighPriority)
                    {
                        _namesToResolveQueue.Insert(0, name);
                    }
                    else
                    {
                        _namesToResolveQueue.Add(name);
                    }

                    if (cacheEntry != null)
                    {
                        cacheEntry.state = ImageDownloadState.RESOLVING_NAME;
                    }
                }
            }
            return ImageDownloadState.RESOLVING_NAME;
        }

        /// <summary>
        /// The temporary placeholder sprite is disposed once the inner GetImage returns.
        /// </summary>
        public ImageCacheEntry GetImage(string name, int w, int h, byte[] placeholderImageBytes,
            int cacheExpiryTimeSeconds = 240, bool isHighPriority = false)
        {
            if (placeholderImageBytes == null)
            {
                throw new Exception("Must have proper record before querying for image");
            }

            using (IAtlasSprite unknownSprite = atlasFactory.CreateSprite(placeholderImageBytes))
            {
                return GetImage(name, w, h, unknownSprite, cacheExpiryTimeSeconds, isHighPriority);
            }
        }

        /// <summary>
        /// Always returns an entry. It is either the live up-to-date entry, an entry rebuilt from
        /// disk bytes (FILECACHE), or a new PLACEHOLDER entry showing the placeholder sprite under
        /// this name until a download replaces it.
        /// </summary>
        public ImageCacheEntry GetImage(string name, int w, int h, IAtlasSprite placeHolderSprite,
            int cacheExpiryTimeSeconds = 240, bool isHighPriority = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new Exception("Design Error: cannot request image with blank or null name.");
            }

            if (placeHolderSprite == null)
            {
                throw new Exception("Design Error: Placeholder sprite should not be null.");
            }

            // True only when exactly one of w and h is zero; for example, (0,0) and (32,32) pass
            // and (32,0) throws.
            if ((w == 0 || h == 0) &&
                (w != 0 || h != 0))
            {
                throw new Exception("Design Error: Check if requested image W/H should both be zero or filled appropriately");
            }

            // Runs first so that it can queue a resolve and so that its result becomes the entry's
            // state below.
            var queryDownload = DownloadImage(name, cacheExpiryTimeSeconds, isHighPriority);

            IAtlasBuilder atlas = null;

            var cacheEntry = GetImageState(name);
            if (cacheEntry != null)
            {
                cacheEntry.state = queryDownload;

                if (cacheEntry.state == ImageDownloadState.CHECKED_UP_TO_DATE)
                {
                    atlas = cacheEntry.atlasBuilder;

                    // Only a current entry whose atlas already holds the sprite is returned
                    // without touching disk.
                    if (null != atlas &&
                        atlas.HasSprite(name))
                        return cacheEntry;
                }

                {
                    byte[] keyBytes = Encoding.UTF8.GetBytes(cacheEntry.imageDto.name);

                    byte[] existingBytes = null;

                    // Otherwise the bytes are reloaded from disk into an atlas of the requested
                    // size, or of the decoded size when w and h are 0.
                    if (persistor != null)
                    {
                        existingBytes = persistor.Load(keyBytes);
                    }

                    if ((null != existingBytes) &&
                        (0 < existingBytes.Length))
                    {
                        IAtlasSprite sprite = atlasFactory.CreateSprite(existingBytes);

                        // A null Native means the bytes did not decode; that entry and the
                        // empty-file case below are both evicted, and the manifest is saved at
                        // once.
                        if (null != sprite.Native)
                        {
                            if (w == 0)
                            {
                                w = sprite.Width;
                                h = sprite.Height;
                                Logger.Warn("Image dimensions are autocalced from image itself (should pass ::W::H), for: " + name);
                            }

                            atlas = GetOrCreateAtlasBySize(w, h);
                            _atlasByName[name] = atlas;
                            atlas.AddSprite(name, sprite);
                            sprite.Dispose();
                            sprite = null;

                            cacheEntry.atlasBuilder = atlas;
                            cacheEntry.imageSource = ImageSource.FILECACHE;

                            return cacheEntry;
                        }
                        else
                        {
                            // Bad cache, remove
                            _cacheEntryByName.Remove(name);

                            // Dump any changes to disk immediately-- if we crash, we aren't locked into a bad state
                            SaveCacheManifest();
                        }
                    }
                    else
                    {
                        // Bad cache, remove
                        _cacheEntryByName.Remove(name);

                        // Dump any changes to disk immediately-- if we crash, we aren't locked into a bad state
                        SaveCacheManifest();
                    }
                }
            }

            {
                // Reached when there is no entry or the disk copy was unusable; the placeholder is
                // registered under the real name so lookups by name work right away.
                if (w == 0)
                {
                    w = placeHolderSprite.Width;
                    h = placeHolderSprite.Height;
                    Logger.Warn("Image dimensions are autocalced from image itself (should pass ::W::H) for: " + name);
                }

                atlas = GetOrCreateAtlasBySize(w, h);
                _atlasByName[name] = atlas;
                atlas.AddSprite(name, placeHolderSprite);

                ImageDTO imageDto = new ImageDTO()
                {
                    name = name,
                    hash = string.Empty,
                    width = w,
                    height = h,
                    url = string.Empty,
                    thumbnailUrl = string.Empty
                };

                // The PLACEHOLDER source keeps this entry out of the saved manifest, so a
                // placeholder never survives a restart as if it were cached data.
                cacheEntry = new ImageCacheEntry() {
                    imageDto = imageDto,
                    imageSource = ImageSource.PLACEHOLDER,
                    state = queryDownload,
                    atlasBuilder = atlas
                };

                _cacheEntryByName[name] = cacheEntry;

                return cacheEntry;
            }
        }

        /// <summary>
        /// Call repeatedly. It returns true while there is work, either in flight or just started.
        /// URL resolution has priority over downloads, and nothing new starts while _runningJob is
        /// set.
        /// </summary>
        public bool Tick()
        {
            if (_runningJob != null)
            {
                return true;
            }

            if (_namesToResolveQueue.Count > 0)
            {
                GetUrlsForOutstandingNames();
                return true;
            }

            if (_downloadQueue.Count > 0)
            {
                RequestNextQueuedImage();
                return true;
            }

            return false;
        }

        public bool IsDownloading()
        {
            return !IsIdle();
        }

        /// <summary>
        /// Unlike Tick, this also counts names whose resolve request is in flight.
        /// </summary>
        public bool IsIdle()
        {
            if (_runningJob != null)
            {
                return false;
            }

            if (_namesToResolveQueue.Count > 0)
            {
                return false;
            }

            if (_namesBeingResolved.Count > 0)
            {
                return false;
            }

            if (_downloadQueue.Count > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Covers every stage: queued for resolve, being resolved, queued for download, or
        /// currently downloading.
        /// </summary>
        public bool IsDownloading(string name)
        {
            if (_namesToResolveQueue.Contains(name)) return true;
            if (_namesBeingResolved.Contains(name)) return true;
            if (_downloadQueue.Select(x => x.imageDto.name).ToArray().Contains(name)) return true;
            if (_currentDownload != null &&
                _currentDownload.imageDto.name == name) return true;

            return false;
        }

        private void GetUrlsForOutstandingNames()
        {
            // Batches at most 50 names per request; for example, 120 queued names go out as 50, 50
            // and 20 over three completed jobs.
            int count = Math.Min(_namesToResolveQueue.Count, 50);

            // Get a list of outstanding names
            _namesToResolveQueue.GetRange(0, count).ForEach(x => _namesBeingResolved.Add(x));
            _namesToResolveQueue.RemoveRange(0, count);

            IServiceRequest<GetImageURLsResponse> imageURLRequest =
                GetImageURLs(_namesBeingResolved.ToArray())
                    .WithSuccessHandler(OnUrlsReceived)
                    .WithFailureHandler(OnUrlsFailed);

            _runningJob = imageURLRequest;
            // _runningJob is set before Execute, so a handler that completes it clears it
            // afterwards.
            imageURLRequest.Execute(120f);
        }

        /// <summary>
        /// Marks every name in the failed batch with the current resolve time and no URL, so
        /// DownloadImage reports CHECKED_RESOLVE_FAILED for the next BadResultExpiryTimeSeconds and
        /// then retries.
        /// </summary>
        private bool OnUrlsFailed(IRequestInfo failedRequest, int reason, string description = null)
        {
            Logger.Error("Failed to get URLS, aborting outstanding data item(s) " + failedRequest.EndpointUrl);

            DateTime utcNow = DateTime.UtcNow;

            foreach (string name in _namesBeingResolved)
            {
                var cacheEntry = GetImageState(name);
                if (cacheEntry != null)
                {
                    cacheEntry.state = ImageDownloadState.CHECKED_RESOLVE_FAILED;
                    cacheEntry.resolvedOn = utcNow;
                    cacheEntry.resolvedThisSession = true;
                }

                _resolveTimeByName[name] = utcNow;
            }

            _namesBeingResolved.Clear();
            _runningJob = null;

            return true;
        }

        /// <summary>
        /// Also called directly by GetImageFromURL with a synthetic response. Each returned name is
        /// classified as not found, bad URL, or valid URL; only valid URLs can queue a download.
        /// </summary>
        private void OnUrlsReceived(GetImageURLsResponse response)
        {
            DateTime utcNow = DateTime.UtcNow;


            foreach (KeyValuePair<string, ImageDTO> nameInfoPair in response.nameToInfo)
            {
                string name = nameInfoPair.Key;
                ImageDTO dto = nameInfoPair.Value;

                ImageCacheEntry cacheEntry = GetImageState(name);

                if (dto == null)
                {
                    Logger.Warn("Server returned NO image data for: " + name);
                    if (cacheEntry != null)
                    {
                        cacheEntry.state = ImageDownloadState.CHECKED_NAME_NOT_FOUND;
                    }
                    _urlsByName[name] = string.Empty;
                }
                else if (false == dto.url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    Logger.Warn("Bad URL at server for: " + dto.url + "\n => " + name);
                    if (cacheEntry != null)
                    {
                        cacheEntry.state = ImageDownloadState.CHECKED_URL_FAILED;
                    }
                    _urlsByName[name] = string.Empty;
                }
                else
                {
                    _urlsByName.Add(name, dto.url);

                    if (null == cacheEntry)
                    {
                        // Must download new item
                        _downloadQueue.Enqueue(new ImageDownload(dto));
                    }
                    else if (cacheEntry.imageDto.hash != dto.hash || cacheEntry.imageDto.url != dto.url)
                    {
                        _downloadQueue.Enqueue(new ImageDownload(dto));
                        cacheEntry.state = ImageDownloadState.QUEUED_DOWNLOAD;
                    }
                }

                // Recorded for every returned name, so DownloadImage's short window also applies
                // to not-found and bad-URL results.
                if (cacheEntry != null)
                {
                    cacheEntry.resolvedOn = utcNow;
                    cacheEntry.resolvedThisSession = true;
                }

                _resolveTimeByName[name] = utcNow;

                _namesBeingResolved.Remove(name);
            }

            // THIS SHOULD NEVER HAPPEN
            foreach (string name in _namesBeingResolved.ToArray())
            {
                Logger.Warn("Server failed to respond for: " + name);
                ImageCacheEntry cacheEntry = GetImageState(name);
                if (cacheEntry != null)
                {
                    cacheEntry.state = ImageDownloadState.CHECKED_RESOLVE_SERVER_BROKEN;
                }

                _resolveTimeByName[name] = utcNow;

                _namesBeingResolved.Remove(name);
            }

            _runningJob = null;
        }

        /// <summary>
        /// Uses Peek rather than Dequeue: the item stays queued until a handler finishes it, so a
        /// retry after a decode failure picks up the same item.
        /// </summary>
        private void RequestNextQueuedImage()
        {
            ImageDownload dl = _downloadQueue.Peek();
            string lastModifiedOn = null;

            ImageCacheEntry cacheEntry = GetImageState(dl.imageDto.name);
            if (cacheEntry != null)
            {
                cacheEntry.state = ImageDownloadState.DOWNLOADING;
                lastModifiedOn = cacheEntry.lastModifiedOn;
            }

            _currentDownload = dl;

            string downloadUrl = dl.imageDto.url;

            IServiceRequest<byte[]> imageDownload =
                GetRawImage(downloadUrl, lastModifiedOn)
                    .WithFailureHandler(OnImageNotFound)
                    .WithSuccessHandler(OnRawImageReceived);
            _runningJob = imageDownload;
            imageDownload.Execute(120f);
        }

        private bool OnImageNotFound(IRequestInfo failedRequest, int reason, string description)
        {
            return OnImageNotFoundInternal(failedRequest.EndpointUrl, reason, description);
        }

        /// <summary>
        /// Ends the current download for good without retry. A 304 reply means the cached copy is
        /// still valid, so the entry is marked up to date; any other code marks the URL as failed.
        /// </summary>
        private bool OnImageNotFoundInternal(string url, int reason, string description)
        {
            ImageCacheEntry cacheEntry = GetImageState(_currentDownload.imageDto.name);

            if (cacheEntry != null)
            {
                if (reason == (int) HttpStatusCode.NotModified)
                {
                    cacheEntry.state = ImageDownloadState.CHECKED_UP_TO_DATE;
                }
                else
                {
                    cacheEntry.state = ImageDownloadState.CHECKED_URL_FAILED;
                }
            }

            Logger.Error(
                string.Format("Image request is failing for inputUrl{0}, responseCode{1}, wwwError: {2}", url,
                    reason, description));
            _downloadQueue.Dequeue();

            _currentDownload = null;
            _runningJob = null;

            return true;
        }

        /// <summary>
        /// Handles a completed download. Non-2xx codes, null bodies and empty bodies go to the
        /// not-found path; empty and null bodies are reported as 500.
        /// </summary>
        private void OnRawImageReceived(byte[] imageData)
        {
            IServiceRequest<byte[]> handle = _runningJob as IServiceRequest<byte[]>;

            IRequestHandle<byte[]> rh = handle.Handle;

            int responseCode = (int) rh.ApplicationCode;

            if ((responseCode < 200 ||
                 responseCode >= 300))
            {
                OnImageNotFoundInternal(rh.RequestInfo.EndpointUrl, responseCode,
                    string.Concat("Error was: ", responseCode));
                return;
            }

            if (null == imageData)
            {
                OnImageNotFoundInternal(rh.RequestInfo.EndpointUrl, (int) HttpStatusCode.InternalServerError,
                    string.Concat("Error was (image data is null): ", responseCode));
                return;
            }
            else if (false == (0 < imageData.Length))
            {
                OnImageNotFoundInternal(rh.RequestInfo.EndpointUrl, (int) HttpStatusCode.InternalServerError,
                    string.Concat("Error was (image data length ZERO): ", responseCode));
                return;
            }

            // Counted only once non-empty bytes have arrived, so MaxDownloadAttempts limits decode
            // failures only.
            _currentDownload.downloadAttempts++;

            ImageDTO dto = _currentDownload.imageDto;

            IAtlasSprite sprite = atlasFactory.CreateSprite(imageData);

            if (sprite.Native != null)
            {
                _downloadQueue.Dequeue();
            }
            else
            {
                // Below the limit, only _runningJob is cleared; the item stays at the head and
                // _currentDownload stays set, so the next Tick downloads it again.
                if (_currentDownload.downloadAttempts >= MaxDownloadAttempts)
                {
                    string msg = string.Format(
                        "Terminal image load failure, something wrong with data from {0}, removing from download queue after {1} attempts.",
                        _currentDownload.imageDto.url,
                        MaxDownloadAttempts);

                    
                    string rawBytes = imageData.ToEncodedString();
                    GARLETORDebug.LogError (msg + " => image in encoded form: " + rawBytes);

                    _downloadQueue.Dequeue();
                    _currentDownload = null;
                    _runningJob = null;
                    return;
                }
                _runningJob = null;
                return;
            }
            // Zero sizes from a name-only or size-0 request are filled from the decoded image
            // before the atlas is chosen.
            if (dto.width == 0)
                dto.width = sprite.Width;
            if (dto.height == 0)
                dto.height = sprite.Height;

            var atlas = GetOrCreateAtlasBySize(dto.width, dto.height);
            _atlasByName[dto.name] = atlas;
            atlas.AddSprite(dto.name, sprite);
            sprite.Dispose();
            sprite = null;

            _currentDownload = null;
            _runningJob = null;

            ImageCacheEntry cacheEntry = GetImageState(dto.name);
            // A download with no existing entry, such as a new image, gets an entry here; its
            // resolve data comes from the maps that OnUrlsReceived filled.
            if (cacheEntry == null)
            {
                // dto itself is inline-complete with URL, no requirement to look up from metadata
                cacheEntry = new ImageCacheEntry() {
                    imageDto = dto,
                    resolvedThisSession = _urlsByName.ContainsKey(dto.name),
                    resolvedOn = _resolveTimeByName.ContainsKey(dto.name) ? _resolveTimeByName[dto.name] : UtcEpoc
                };
                _cacheEntryByName[dto.name] = cacheEntry;
            }

            // Something was downloaded
            cacheEntry.imageSource = ImageSource.URL;
            cacheEntry.state = ImageDownloadState.CHECKED_UP_TO_DATE;
            cacheEntry.downloadedThisSession = true;
            cacheEntry.downloadedOn = DateTime.UtcNow;
            cacheEntry.atlasBuilder = atlas;

            foreach (KeyValuePair<string, string> headerInfo in rh.ResponseHeaders)
            {
                string key = headerInfo.Key;
                string value = headerInfo.Value;
                // Only these two exact spellings of the header name are matched.
                if (key.Equals("Last-Modified") || key.Equals("LAST-MODIFIED"))
                {
                    cacheEntry.lastModifiedOn = value;
                    break;
                }
            }

            // Written last, after the entry exists, so the manifest saved inside includes it.
            AddImageToFileCache(dto, imageData);
        }

        #region Disk Cache

        /// <summary>
        /// Loads the manifest and prunes it. Entries idle longer than DiskCacheLifeTimeDays go
        /// through two-boot deletion, and entries whose image file is missing or empty are removed
        /// at once. Example: an entry last accessed 40 days ago is flagged now; if it is not
        /// requested this session, the next boot deletes it.
        /// </summary>
        private void LoadCache()
        {
            byte[] existingBytes = null;
            if (persistor != null)
            {
                existingBytes = persistor.Load(MANIFEST_KEY_BYTES);
            }
            if (existingBytes != null &&
                0 < existingBytes.Length)
            {
                Logger.Debug("Found cache manifest.");

                string encodedManifest = System.Text.Encoding.UTF8.GetString(existingBytes);

                // Replaces the empty map from the field initializer with the decoded entries, so
                // their session-only fields start at their defaults.
                _cacheEntryByName = JSON.Load(encodedManifest)
                    .Make<Dictionary<string, ImageCacheEntry>>();

                Logger.Debug("Manifest is of N=" + _cacheEntryByName.Count);

                List<ImageCacheEntry> expired = new List<ImageCacheEntry>();
                List<ImageCacheEntry> bad = new List<ImageCacheEntry>();

                DateTime utcNow = DateTime.UtcNow;

                int seq = 0;
                foreach (KeyValuePair<string, ImageCacheEntry> nameEntryPair in _cacheEntryByName)
                {
                    Logger.Debug("=> CA#" + (seq++) + " " + nameEntryPair.Key + ", downloaded " +
                                 nameEntryPair.Value.downloadedOn);
                    if ((utcNow - nameEntryPair.Value.lastAccessTime).TotalDays > DiskCacheLifeTimeDays)
                        expired.Add(nameEntryPair.Value);
                    else
                    {
                        byte[] keyBytes = Encoding.UTF8.GetBytes(nameEntryPair.Value.imageDto.name);

                        // persistor is non-null here because manifest bytes could only be loaded
                        // through it.
                        if (persistor.GetFileSize(keyBytes) <= 0)
                        {
                            bad.Add(nameEntryPair.Value);
                        }
                    }
                }

                // Evict entries which are already expired from last boot

                foreach (ImageCacheEntry item in expired)
                {
                    string name = item.imageDto.name;
                    if (item.expiredDeleteMeNextBoot) // Item is expired last boot
                    {
                        byte[] keyBytes = Encoding.UTF8.GetBytes(name);
                        Logger.Debug("=> CA#DEL " + name + ", trimming from manifest");
                        persistor.Remove(keyBytes);
                        _cacheEntryByName.Remove(item.imageDto.name);
                    }
                    else
                    {
                        Logger.Debug("=> CA#DEL " + name + " ,(deferred) it is expired, deleting next boot");
                        // Mark it to be deleted next boot
                        item.expiredDeleteMeNextBoot = true;
                    }
                }

                foreach (ImageCacheEntry entry in bad)
                {
                    string name = entry.imageDto.name;
                    byte[] keyBytes = Encoding.UTF8.GetBytes(name);
                    Logger.Debug("=> CA#DEL " + name + ", deleted due to BAD immediately");
                    persistor.Remove(keyBytes);
                    _cacheEntryByName.Remove(entry.imageDto.name);
                }

                // Saves only when something changed, which includes newly flagged entries, so
                // their flag persists to the next boot.
                if (expired.Count > 0 ||
                    bad.Count > 0)
                {
                    SaveCacheManifest();
                }
            }
            else
            {
                Logger.Debug("No saved cache.");
            }
        }

        /// <summary>
        /// Removes any older file for this name before saving the new bytes. A save failure turns
        /// off disk caching for the rest of the session; the manifest save that follows then does
        /// nothing.
        /// </summary>
        private void AddImageToFileCache(ImageDTO imageDto, byte[] imageData)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(imageDto.name);

            if (persistor != null)
            {
                if (_cacheEntryByName.ContainsKey(imageDto.name))
                {
                    persistor.Remove(keyBytes);
                }

                try
                {
                    persistor.Save(keyBytes, new ArraySegment<byte>(imageData));
                }
                catch (Exception e)
                {
                    persistor = null;
                    Logger.Error(
                        string.Concat("Could not cache: ", imageDto.name, ", reason: ", e.Message, ", cache disabled."));
                }
            }

            SaveCacheManifest();
        }

        /// <summary>
        /// Writes only entries that hold real data (FILECACHE or URL) and skips placeholders. If
        /// the write fails, the whole disk cache is deleted and disabled so the manifest and files
        /// cannot fall out of step.
        /// </summary>
        private void SaveCacheManifest()
        {
            if (persistor == null)
            {
                return;
            }

            Dictionary<string, ImageCacheEntry> goodEntries =
                _cacheEntryByName.Values.Where(x => x.imageSource != ImageSource.PLACEHOLDER).Select(x => x).ToDictionary(
                    x => x.imageDto.name, x => x);

            string encodedManifest = JSON.Dump(goodEntries);
            try
            {
                persistor.Save(MANIFEST_KEY_BYTES, new ArraySegment<byte>(Encoding.UTF8.GetBytes(encodedManifest)));

                Logger.Debug("Saved N=" + goodEntries.Count + " (out of original N=" + _cacheEntryByName.Count +
                             ") records into cache manifest");
            }
            catch (Exception e)
            {
                Logger.Error(
                    "Could not save cache manifest: " + e.Message + ", deleting all image cache and deleting cache.");
                DeleteFileCache();
                persistor = null;
            }
        }

        /// <summary>
        /// Deletes the files for the entries currently in memory plus the manifest; the in-memory
        /// entries and atlases are left as they are.
        /// </summary>
        private void DeleteFileCache()
        {
            byte[] keyBytes = null;

            if (persistor != null)
            {
                Logger.Error("Deleting cache due to errors.");
                foreach (KeyValuePair<string, ImageCacheEntry> nameEntryPair in _cacheEntryByName)
                {
                    string name = nameEntryPair.Key;
                    keyBytes = Encoding.UTF8.GetBytes(name);
                    Logger.Debug("=> CA Delete " + name);
                    persistor.Remove(keyBytes);
                }

                persistor.Remove(MANIFEST_KEY_BYTES);
            }
        }

        /// <summary>
        /// Empties both disk and the entry map, but atlases and URL maps keep their contents.
        /// </summary>
        public void ClearCache()
        {
            DeleteFileCache();
            _cacheEntryByName.Clear();
        }
        
        #endregion

        #endregion

        #region Fields

        // Jobs waiting to run in update loop
        List<string> _namesToResolveQueue = new List<string>();

        /// <summary>
        /// Names in the current resolve request; OnUrlsReceived and OnUrlsFailed empty it.
        /// </summary>
        HashSet<string> _namesBeingResolved = new HashSet<string>(StringComparer.Ordinal);

        /// <summary>
        /// Last resolve time per name, whatever the outcome; DownloadImage compares it against
        /// BadResultExpiryTimeSeconds.
        /// </summary>
        IDictionary<string, DateTime> _resolveTimeByName = new Dictionary<string, DateTime>();

        /// <summary>
        /// Resolve outcome per name: "" means not found or bad URL, otherwise the download URL.
        /// </summary>
        IDictionary<string, string> _urlsByName = new XDictionary<string, string>();

        /// <summary>
        /// Live entry per image name, including placeholders; only non-placeholder entries are
        /// written to the manifest.
        /// </summary>
        IDictionary<string, ImageCacheEntry> _cacheEntryByName = new Dictionary<string, ImageCacheEntry>();

        Queue<ImageDownload> _downloadQueue = new Queue<ImageDownload>();

        /// <summary>
        /// The request Tick started most recently, or null when idle; handlers clear it, and
        /// OnRawImageReceived reads it back to get the response handle.
        /// </summary>
        object _runningJob;

        private readonly IAtlasBuilderFactory atlasFactory;

        IDictionary<Dimension, IAtlasBuilder> _atlasByDimension =
            new XDictionary<Dimension, IAtlasBuilder>();

        IDictionary<string, IAtlasBuilder> _atlasByName =
            new XDictionary<string, IAtlasBuilder>();

        /// <summary>
        /// Null when the cache directory could not be set up or a disk write failed; every disk
        /// path checks it first.
        /// </summary>
        private DirectoryPersistor persistor;

        /// <summary>
        /// The item at the head of _downloadQueue while its request runs; the not-found path reads
        /// its name to find the entry to update.
        /// </summary>
        ImageDownload _currentDownload;

        #endregion
    }
}
