/*
 * Talks to a remote leaderboard over HTTP in two stages. First it fetches a JSON document that
 * supplies a version string, an optional service message and the submit, list and report URIs.
 * Then it posts scores or reports to those URIs or fetches ranking arrays from them. One private
 * instance holds all the state: error flag and time for a 15-minute back-off, the last
 * player-facing message, cached local and global rankings, and one score post kept for resending.
 * Each public method first calls UpdateEndpointsAsync and does its real work in that method's
 * callback, and responses arrive through asynchronous web request callbacks after the public call
 * has returned.
 */
using Microsoft.Xna.Framework;
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;

namespace InfiniteCave
{
    public class LeaderboardService
    {
        /// <summary>
        /// Created when the type is first used; all static methods read and write its fields, so
        /// the whole process shares one state.
        /// </summary>
        private static LeaderboardService instance = new LeaderboardService();
        /// <summary>
        /// Set whenever a score submission fails or endpoints are unavailable, then sent and
        /// cleared after the next successful endpoint fetch. Only one post is kept, so a newer
        /// failure overwrites an older pending one.
        /// </summary>
        private LeaderboardService.LeaderboardPost sendDataOnReconnect;
        /// <summary>
        /// Set when the fetched version differs from the caller's. No code here resets it, so from
        /// then on GetLeaderboardAsync only returns the out-of-date message.
        /// </summary>
        private bool versionMismatch;
        /// <summary>
        /// True after any failed request or a non-empty service message; it starts the back-off
        /// measured from errorTime.
        /// </summary>
        private bool endpointRequestError;
        /// <summary>
        /// Once true it is never cleared. While endpointRequestError stays false it lets
        /// UpdateEndpointsAsync answer at once without fetching again.
        /// </summary>
        private bool endpointSuccess;
        /// <summary>
        /// Player-facing text passed to GetLeaderboardAsync callbacks whenever no entries can be
        /// returned.
        /// </summary>
        private string leaderboardText;
        private DateTime errorTime;

        private LeaderboardService()
        {
            // Only fixed address; every other endpoint URI is read from this document's response.
            this.leaderboardEndpoints = new Uri("http://game-service.example/leaderboard2/endpoints.html");
        }

        /// <summary>
        /// Marks cached rankings as stale. It starts true so the first list comes from the server,
        /// becomes true again after each score or report body is written, and is cleared when a
        /// list loads.
        /// </summary>
        private bool updateLeaderboard = true;
        /// <summary>
        /// Gate for posts whose GameState is LEADERBOARD_ENABLED. A submit or report made while the
        /// leaderboard is disabled re-arms it, and any submit or report that proceeds while enabled
        /// uses it up, so such a post goes out at most once per re-arm.
        /// </summary>
        private bool submitOnLeaderboardEnabled = true;

        private Uri leaderboardEndpoints;
        private Uri leaderboardSubmit;
        private Uri leaderboardList;
        private Uri leaderboardReport;
        /// <summary>
        /// Minutes an error blocks automatic endpoint refetches.
        /// </summary>
        private const int errorInterval = 15;
        /// <summary>
        /// Minutes a cached ranking list is served without asking the server.
        /// </summary>
        private const int leaderboardLoadInterval = 15;

        /// <summary>
        /// Local and global rankings are cached separately, each with its own load time.
        /// </summary>
        private LeaderboardEntry[] localCache;
        private DateTime localLoadTime;
        private LeaderboardEntry[] globalCache;
        private DateTime globalLoadTime;

        /// <summary>
        /// Makes sure the endpoint URIs are loaded and reports through callback whether they can be
        /// used. It answers true at once after an earlier success with no error since. It fetches
        /// when no error is pending, the back-off has passed, or forceCheck is set. Otherwise it
        /// answers false at once. When the leaderboard is disabled it returns without calling
        /// callback at all.
        /// </summary>
        public static void UpdateEndpointsAsync(bool forceCheck, string version, Action<bool> callback)
        {
            if (!InfiniteCaveGame.LeaderboardEnabled)
            {
                return;
            }
            if (!LeaderboardService.instance.endpointRequestError && LeaderboardService.instance.endpointSuccess && callback != null)
            {
                callback(true);
                return;
            }
            // The non-short-circuit | lets forceCheck override the back-off. Example: an error 10
            // minutes ago gives 10 > 15 false, so without forceCheck the callback gets false;
            // after 16 minutes the fetch is tried again.
            if ((!LeaderboardService.instance.endpointRequestError || (DateTime.Now - LeaderboardService.instance.errorTime).TotalMinutes > errorInterval) | forceCheck)
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(LeaderboardService.instance.leaderboardEndpoints);
                httpWebRequest.Method = "GET";
                try
                {
                    // Everything after this point runs when the response arrives, on the web
                    // request's callback thread, after UpdateEndpointsAsync has already returned.
                    httpWebRequest.BeginGetResponse((result) =>
                    {
                        try
                        {
                            using WebResponse response = httpWebRequest.EndGetResponse(result);
                            Stream responseStream = response.GetResponseStream();
                            DataContractJsonSerializer dataContractJsonSerializer = new DataContractJsonSerializer(typeof(LeaderboardService.LeaderboardEndpointData));
                            using (MemoryStream memoryStream = new MemoryStream(new byte[1000]))
                            {
                                using (StreamReader streamReader = new StreamReader(memoryStream))
                                {
                                    dataContractJsonSerializer.WriteObject(memoryStream, new LeaderboardEndpointData());
                                    memoryStream.Position = 0L;
                                    streamReader.ReadToEnd();
                                    // Properties of LeaderboardEndpointData are matched by name to
                                    // the keys in the response JSON.
                                    LeaderboardService.LeaderboardEndpointData leaderboardEndpointData = (LeaderboardService.LeaderboardEndpointData)dataContractJsonSerializer.ReadObject(responseStream);
                                    // A mismatch is only recorded. The URIs are still loaded and
                                    // the callback can still get true, so SubmitData keeps working
                                    // and only GetLeaderboardAsync checks the flag.
                                    if (leaderboardEndpointData.Version != version)
                                    {
                                        instance.versionMismatch = true;
                                    }
                                    // A non-empty service message counts as an error: it becomes
                                    // the text shown to the player, starts the back-off and sends
                                    // false, and the previous URIs are left unchanged.
                                    if (leaderboardEndpointData.LeaderboardMessage != null && leaderboardEndpointData.LeaderboardMessage != "")
                                    {
                                        instance.endpointRequestError = true;
                                        instance.leaderboardText = leaderboardEndpointData.LeaderboardMessage;
                                        instance.errorTime = DateTime.Now;
                                        if (callback != null)
                                        {
                                            callback(false);
                                        }
                                    }
                                    else
                                    {
                                        instance.endpointRequestError = false;
                                        // A null or malformed URI string throws here, and the
                                        // catch below then turns the just-cleared error flag back
                                        // on.
                                        instance.leaderboardSubmit = new Uri(leaderboardEndpointData.LeaderboardSubmit);
                                        instance.leaderboardList = new Uri(leaderboardEndpointData.LeaderboardList);
                                        instance.leaderboardReport = new Uri(leaderboardEndpointData.LeaderboardReport);
                                        instance.endpointSuccess = true;
                                        if (callback != null)
                                        {
                                            callback(true);
                                        }
                                        // The pending post is cleared before it is resent, so a
                                        // failure during the resend stores it again instead of
                                        // looping. Its SubmitData call finds endpointSuccess set
                                        // and goes straight to sending.
                                        if (instance.sendDataOnReconnect != null)
                                        {
                                            LeaderboardService.LeaderboardPost storedPost = instance.sendDataOnReconnect;
                                            instance.sendDataOnReconnect = null;
                                            // Uses the game's own version, not this call's version
                                            // argument, and the stored post still passes through
                                            // the LEADERBOARD_ENABLED gate.
                                            LeaderboardService.SubmitData(storedPost, InfiniteCaveGame.Version);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            InfiniteCaveGame.SendErrorEvent("UpdateEndpointsInner", ex);
                            instance.endpointRequestError = true;
                            instance.leaderboardText = "There was an error accessing the leaderboard. Try again later.";
                            instance.errorTime = DateTime.Now;
                            if (callback != null)
                            {
                                callback(false);
                            }
                        }
                    }, null);
                }
                catch (Exception ex)
                {
                    InfiniteCaveGame.SendErrorEvent("UpdateEndpointsOuter", ex);
                    instance.endpointRequestError = true;
                    instance.leaderboardText = "There was an error accessing the leaderboard. Try again later.";
                    instance.errorTime = DateTime.Now;
                    if (callback != null)
                    {
                        callback(false);
                    }
                }
            }
            else if (callback != null)
            {
                callback(false);
            }
        }

        /// <summary>
        /// Posts a score wrapped with a SHA-256 hash. Steps: check the gate, make sure endpoints
        /// are available, open the request stream, write the hashed body, then wait for the
        /// response. If endpoints are unavailable or any step throws, the post is kept in
        /// sendDataOnReconnect for the next successful endpoint fetch.
        /// </summary>
        public static void SubmitData(LeaderboardService.LeaderboardPost post, string version)
        {
            // With the leaderboard disabled nothing is sent or stored; only the gate is re-armed.
            if (!InfiniteCaveGame.LeaderboardEnabled)
            {
                LeaderboardService.instance.submitOnLeaderboardEnabled = true;
                return;
            }
            // A LEADERBOARD_ENABLED post is dropped once the gate has been used up.
            if (!LeaderboardService.instance.submitOnLeaderboardEnabled && post.GameState == (int)GameState.LEADERBOARD_ENABLED)
            {
                return;
            }
            // Cleared before the asynchronous work starts, so a second call that arrives before
            // the first completes already sees the gate closed.
            LeaderboardService.instance.submitOnLeaderboardEnabled = false;
            // forceCheck is false, so inside the back-off window the post is only stored for
            // resending.
            LeaderboardService.UpdateEndpointsAsync(false, version, new Action<bool>((success) =>
            {
                if (success)
                {
                    try
                    {
                        HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(LeaderboardService.instance.leaderboardSubmit);
                        httpWebRequest.Method = "POST";
                        // The body must be written to the request stream before BeginGetResponse,
                        // which is why the response is requested inside this callback.
                        httpWebRequest.BeginGetRequestStream(new AsyncCallback((getRequestStreamResult) =>
                         {
                             try
                             {
                                 using (Stream requestStream = httpWebRequest.EndGetRequestStream(getRequestStreamResult))
                                 {
                                     DataContractJsonSerializer postSerializer = new DataContractJsonSerializer(typeof(LeaderboardService.LeaderboardPost));
                                     // These key bytes are appended to the JSON before hashing;
                                     // only the hash goes into the request, never the key itself.
                                     string rawKey = "LEADERBOARD_HASH_KEY_PLACEHOLDER";
                                     byte[] rawKeyBytes = Encoding.UTF8.GetBytes(rawKey);
                                     byte[] postBytes;
                                     using (MemoryStream memStream = new MemoryStream())
                                     {
                                         // This separate serialization exists only to produce the
                                         // bytes that are hashed; the post is serialized again
                                         // inside the wrapper further down.
                                         postSerializer.WriteObject(memStream, post);
                                         postBytes = memStream.ToArray();
                                     }
                                     // With n JSON bytes and k key bytes, the buffer holds n + k
                                     // bytes: the JSON at offset 0 and the key at offset n.
                                     byte[] postKeyBytes = new byte[postBytes.Length + rawKeyBytes.Length];
                                     System.Buffer.BlockCopy(postBytes, 0, postKeyBytes, 0, postBytes.Length);
                                     System.Buffer.BlockCopy(rawKeyBytes, 0, postKeyBytes, postBytes.Length, rawKeyBytes.Length);
                                     byte[] hashBytes = new SHA256Managed().ComputeHash(postKeyBytes);
                                     DataContractJsonSerializer hashedPostSerializer = new DataContractJsonSerializer(typeof(LeaderboardService.HashedLeaderboardPost));
                                     LeaderboardService.HashedLeaderboardPost hashedLeaderboardPost = new LeaderboardService.HashedLeaderboardPost()
                                     {
                                         Post = post,
                                         Hash = BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLower()
                                     };
                                     // The request body is one JSON object with Post and Hash
                                     // properties, taken from HashedLeaderboardPost.
                                     hashedPostSerializer.WriteObject(requestStream, hashedLeaderboardPost);
                                 }
                                 // Caches are marked stale as soon as the body is written, before
                                 // any response confirms it.
                                 LeaderboardService.instance.updateLeaderboard = true;
                                 httpWebRequest.BeginGetResponse(new AsyncCallback((result) =>
                                {
                                    try
                                    {
                                        // Only the status matters here; the response is closed
                                        // without reading it, and an error status throws into the
                                        // catch.
                                        httpWebRequest.EndGetResponse(result).Close();
                                    }
                                    catch (Exception ex)
                                    {
                                        InfiniteCaveGame.SendErrorEvent("LeaderboardSubmitDataResponse", ex);
                                        LeaderboardService.instance.endpointRequestError = true;
                                        LeaderboardService.instance.leaderboardText = "There was an error accessing the leaderboard. Try again later.";
                                        LeaderboardService.instance.errorTime = DateTime.Now;
                                        LeaderboardService.instance.sendDataOnReconnect = post;
                                    }
                                }), null);
                             }
                             catch (Exception ex)
                             {
                                 InfiniteCaveGame.SendErrorEvent("LeaderboardSubmitDataInner", ex);
                                 LeaderboardService.instance.endpointRequestError = true;
                                 LeaderboardService.instance.leaderboardText = "There was an error accessing the leaderboard. Try again later.";
                                 LeaderboardService.instance.errorTime = DateTime.Now;
                                 LeaderboardService.instance.sendDataOnReconnect = post;
                             }
                         })
                        , null);
                    }
                    catch (Exception ex)
                    {
                        InfiniteCaveGame.SendErrorEvent("LeaderboardSubmitDataOuter", ex);
                        LeaderboardService.instance.endpointRequestError = true;
                        LeaderboardService.instance.leaderboardText = "There was an error accessing the leaderboard. Try again later.";
                        LeaderboardService.instance.errorTime = DateTime.Now;
                        LeaderboardService.instance.sendDataOnReconnect = post;
                    }
                }
                else
                {
                    // Endpoints were unavailable or in back-off, so the post waits for the next
                    // successful endpoint fetch.
                    LeaderboardService.instance.sendDataOnReconnect = post;
                }
            }));
        }

        /// <summary>
        /// Calls callback(message, entries) with a ranking list or with a message. Order of checks:
        /// leaderboard disabled, version mismatch already known, forced endpoint refresh, mismatch
        /// again, stale flag, cache age, then a network request.
        /// </summary>
        public static void GetLeaderboardAsync(Action<string, LeaderboardEntry[]> callback, Guid playerGuid, bool isGlobal, string version)
        {
            if (!InfiniteCaveGame.LeaderboardEnabled)
            {
                LeaderboardService.instance.leaderboardText = "You have leaderboard data disabled. Enable leaderboard to see your and others' rankings.";
                callback(LeaderboardService.instance.leaderboardText, null);
                return;
            }
            else if (LeaderboardService.instance.versionMismatch)
            {
                if (callback != null)
                {
                    LeaderboardService.instance.leaderboardText = "Your version of Infinite Cave is out of date. To access the leaderboard, please update to the latest version.";
                    callback(LeaderboardService.instance.leaderboardText, null);
                }
                return;
            }
            // forceCheck is true, so a request from the player always retries the endpoint fetch
            // even during the back-off and checks the version again.
            LeaderboardService.UpdateEndpointsAsync(true, version, (success) =>
            {
                if (LeaderboardService.instance.versionMismatch)
                {
                    if (callback != null)
                    {
                        LeaderboardService.instance.leaderboardText = "Your version of Infinite Cave is out of date. To access the leaderboard, please update to the latest version.";
                        callback(LeaderboardService.instance.leaderboardText, null);
                    }
                    return;
                }
                // After a submission or report both caches are dropped, so the next local and
                // global lists both come from the server.
                if (LeaderboardService.instance.updateLeaderboard)
                {
                    LeaderboardService.instance.globalCache = null;
                    LeaderboardService.instance.localCache = null;
                }
                // The cache is checked before success, so a fresh list is served even when the
                // endpoint fetch failed. Example: global list loaded 10 minutes ago gives 10 < 15,
                // so it is returned; after 20 minutes it is fetched again.
                if ((isGlobal ? LeaderboardService.instance.globalCache : LeaderboardService.instance.localCache) != null)
                {
                    if ((DateTime.Now - (isGlobal ? LeaderboardService.instance.globalLoadTime : LeaderboardService.instance.localLoadTime)).TotalMinutes < leaderboardLoadInterval)
                    {
                        callback(null, (isGlobal ? LeaderboardService.instance.globalCache : LeaderboardService.instance.localCache));
                        return;
                    }
                }
                if (success)
                {
                    try
                    {
                        HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(LeaderboardService.instance.leaderboardList);
                        httpWebRequest.Method = "POST";
                        // The request parameters travel as headers, and no request body is
                        // written.
                        httpWebRequest.Headers["Guid"] = playerGuid.ToString();
                        httpWebRequest.Headers["IsGlobal"] = isGlobal.ToString();
                        httpWebRequest.Headers["OS"] = InfiniteCaveGame.OS.ToString();
                        httpWebRequest.BeginGetResponse(new AsyncCallback((result) =>
                        {
                            try
                            {
                                using WebResponse response = httpWebRequest.EndGetResponse(result);
                                Stream responseStream = response.GetResponseStream();
                                DataContractJsonSerializer dataContractJsonSerializer = new DataContractJsonSerializer(typeof(LeaderboardEntry[]));
                                // The response must be a JSON array whose element keys match the
                                // LeaderboardEntry properties.
                                LeaderboardEntry[] entries = (LeaderboardEntry[])dataContractJsonSerializer.ReadObject(responseStream);
                                if (callback != null)
                                {
                                    if (isGlobal)
                                    {
                                        LeaderboardService.instance.globalCache = entries;
                                        LeaderboardService.instance.globalLoadTime = DateTime.Now;
                                    }
                                    else
                                    {
                                        LeaderboardService.instance.localCache = entries;
                                        LeaderboardService.instance.localLoadTime = DateTime.Now;
                                    }
                                    // Clears the stale flag after one view loads. The other view's
                                    // cache was set to null above, so it is still fetched on its
                                    // next request.
                                    LeaderboardService.instance.updateLeaderboard = false;
                                    callback(null, entries);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed list download starts the same back-off as an endpoint
                                // failure and returns the generic message.
                                InfiniteCaveGame.SendErrorEvent("GetLeaderboardInner", ex);
                                LeaderboardService.instance.endpointRequestError = true;
                                LeaderboardService.instance.leaderboardText = "There was an error accessing the leaderboard. Try again later.";
                                LeaderboardService.instance.errorTime = DateTime.Now;
                                if (callback != null)
                                {
                                    callback(LeaderboardService.instance.leaderboardText, null);
                                }
                            }
                        }), null);
                    }
                    catch (Exception ex)
                    {
                        InfiniteCaveGame.SendErrorEvent("GetLeaderboardOuter", ex);
                        LeaderboardService.instance.endpointRequestError = true;
                        LeaderboardService.instance.leaderboardText = "There was an error accessing the leaderboard. Try again later.";
                        LeaderboardService.instance.errorTime = DateTime.Now;
                        if (callback != null)
                        {
                            callback(LeaderboardService.instance.leaderboardText, null);
                        }
                    }
                }
                else if (callback != null)
                {
                    callback(LeaderboardService.instance.leaderboardText, null);
                }
            }); 
        }

        /// <summary>
        /// Posts a LeaderboardReport as plain JSON without a hash, using the same enabled gate as
        /// SubmitData. Failures are only logged: a report is never stored for resending and never
        /// starts the back-off.
        /// </summary>
        public static void SubmitReport(LeaderboardService.LeaderboardReport report, string version)
        {
            if (!InfiniteCaveGame.LeaderboardEnabled)
            {
                LeaderboardService.instance.submitOnLeaderboardEnabled = true;
                return;
            }
            LeaderboardService.instance.submitOnLeaderboardEnabled = false;
            LeaderboardService.UpdateEndpointsAsync(false, version, new Action<bool>((success) =>
            {
                try
                {
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(LeaderboardService.instance.leaderboardReport);
                    httpWebRequest.Method = "POST";
                    httpWebRequest.BeginGetRequestStream(new AsyncCallback((getRequestStreamResult) =>
                    {
                        try
                        {
                            using (Stream requestStream = httpWebRequest.EndGetRequestStream(getRequestStreamResult))
                            {
                                DataContractJsonSerializer reportSerializer = new DataContractJsonSerializer(typeof(LeaderboardService.LeaderboardReport));
                                reportSerializer.WriteObject(requestStream, report);
                            }
                            // Reports mark the caches stale just as score submissions do.
                            LeaderboardService.instance.updateLeaderboard = true;
                            httpWebRequest.BeginGetResponse(new AsyncCallback((result) =>
                            {
                                try
                                {
                                    httpWebRequest.EndGetResponse(result).Close();
                                }
                                catch (Exception ex)
                                {
                                    InfiniteCaveGame.SendErrorEvent("LeaderboardReportPlayerResponse", ex);
                                }
                            }), null);
                        }
                        catch (Exception ex)
                        {
                            InfiniteCaveGame.SendErrorEvent("LeaderboardReportPlayerInner", ex);
                        }
                    })
                  , null);
                }
                catch (Exception ex)
                {
                    InfiniteCaveGame.SendErrorEvent("LeaderboardReportPlayerOuter", ex);
                }
            }));
        }

        /// <summary>
        /// Shape of the endpoint document. A null or empty LeaderboardMessage means the three URI
        /// strings are used.
        /// </summary>
        public class LeaderboardEndpointData
        {
            public string Version
            {
                get;
                set;
            }

            public string LeaderboardMessage
            {
                get;
                set;
            }

            public string LeaderboardSubmit
            {
                get;
                set;
            }

            public string LeaderboardList
            {
                get;
                set;
            }

            public string LeaderboardReport
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Score payload for SubmitData. GameState carries a GameState enum value as an int, and
        /// SubmitData compares it with LEADERBOARD_ENABLED.
        /// </summary>
        public class LeaderboardPost
        {
            public string Version
            {
                get;
                set;
            }

            public string Guid
            {
                get;
                set;
            }

            public string OriginalGuid
            {
                get;
                set;
            }

            public string OriginalName
            {
                get;
                set;
            }

            public string Name
            {
                get;
                set;
            }

            public bool Paid
            {
                get;
                set;
            }

            public int DeepestFloor
            {
                get;
                set;
            }

            public int HighestLevel
            {
                get;
                set;
            }

            public int TotalSeconds
            {
                get;
                set;
            }

            public int GameState
            {
                get;
                set;
            }

            public string OS
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Payload for SubmitReport: the Version and Guid fields plus the name, rank, floor and
        /// level of the reported entry.
        /// </summary>
        public class LeaderboardReport
        {
            public string Version
            {
                get;
                set;
            }

            public string Guid
            {
                get;
                set;
            }

            public string ReportName
            {
                get;
                set;
            }

            public int ReportRank
            {
                get;
                set;
            }

            public int ReportFloor
            {
                get;
                set;
            }

            public int ReportLevel
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Object actually serialized into a score request: the post together with the lowercase
        /// hex hash computed in SubmitData.
        /// </summary>
        public class HashedLeaderboardPost
        {
            public LeaderboardService.LeaderboardPost Post
            {
                get;
                set;
            }

            public string Hash
            {
                get;
                set;
            }
        }

        public class LeaderboardRequest
        {
            public bool IsGlobal
            {
                get;
                set;
            }

            public string Guid
            {
                get;
                set;
            }

            public string OS
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Posts send these values as ints by position (NEW_GAME is 0, LEADERBOARD_ENABLED is 5),
        /// so inserting or reordering members changes the numbers sent.
        /// </summary>
        public enum GameState
        {
            NEW_GAME,
            LOAD_GAME,
            NEW_FLOOR,
            NEW_LEVEL,
            SET_NAME,
            LEADERBOARD_ENABLED,
            LOAD_GAME_UNMATCHED
        }
    }
}
