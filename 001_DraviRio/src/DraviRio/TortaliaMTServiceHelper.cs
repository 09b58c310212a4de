/*
 * Wraps the Tortalia REST calls: listing groups, engines and engine instances, and posting
 * translation batches. Every request is built by GetRequestByOptions, which keeps only the scheme
 * and authority of the given URL, appends the endpoint, and sets a bearer token and JSON headers.
 * A status other than 200 or 201 raises an exception; otherwise the body is read in full and
 * deserialized, and an empty body leaves the default response object. A group id of -1 means no
 * group filter in every call here. GetEnginesWithInstances combines the engine list with a fresh
 * instance list into a map from each engine to its active instances.
 */
using RentaZo.Tortalia.src.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using Tortalia_JSONclasses;

namespace DraviRio
{
    class TortaliaMTServiceHelper
    {
        internal static List<EngineGroup> GetGroups(string apiKey, string baseURL)
        {
            var list = new List<EngineGroup>();
            var str = string.Empty;

            var groupsEndpoint = "/api/v3/groups?sort=name:asc";

            var requestGroups = GetRequestByOptions("GET", apiKey, baseURL, groupsEndpoint);

            try
            {
                using (var response = requestGroups.GetResponse())
                {
                    var statusCode = ((HttpWebResponse)response).StatusCode;
                    if (statusCode != HttpStatusCode.OK && statusCode != HttpStatusCode.Created)
                        throw new Exception("Tortalia returned error code: " + statusCode);
                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                        str = streamReader.ReadToEnd();

                }

                var data = new TortaliaGroupList();
                // With an empty body the new TortaliaGroupList is kept, and its data list is
                // returned as it stands.
                if (!string.IsNullOrEmpty(str))
                    data = new JavaScriptSerializer().Deserialize<TortaliaGroupList>(str);
                list = data.data;
            }
            catch (Exception ex)
            {
                // A failure whose message contains "(403)" yields the still-empty list, so a key
                // without access to groups sees no groups instead of an error; any other failure
                // is rethrown with the same message and the original as inner exception.
                if (!ex.Message.Contains("(403)"))
                    throw new Exception(ex.Message, ex);
                else return list;
            }

            return list;
        }

        internal static Dictionary<Engine, List<EngineInstance>> GetEnginesWithInstances(List<Engine> allEngines, string apiKey, string baseURL, int groupID)
        {
            // With -1 every engine is kept; with any other id only engines whose group_id equals
            // it. Instances are fetched with the same group filter.
            var selectedEngines = groupID == -1 ? allEngines : allEngines.Where(e => e.group_id == groupID).ToList();
            var allEngineInstances = GetEngineInstances(apiKey, baseURL, groupID);
            // Engines are added in SortEngines order, and each value holds only the instances that
            // point at that engine and have status "on", so an engine with none gets an empty
            // list.
            var result = SortEngines(selectedEngines).ToDictionary(engine => engine, engine => allEngineInstances.Where(instance => instance.engine_id == engine.id && instance.status == "on").ToList());

            return result;
        }

        public static List<EngineInstance> GetEngineInstances(string apiKey, string baseURL, int groupID)
        {
            var str = string.Empty;
            // Uses a 7000 ms timeout instead of the 60000 ms default; -1 leaves out the group_ids
            // query.
            var requestEngineInstances = GetRequestByOptions("GET", apiKey, baseURL, "/api/v3/engine-instances" + (groupID == -1 ? "" : ("?group_ids=" + groupID)), 7000);
            using (var response = requestEngineInstances.GetResponse())
            {
                var statusCode = ((HttpWebResponse)response).StatusCode;
                if (statusCode != HttpStatusCode.OK && statusCode != HttpStatusCode.Created)
                    throw new Exception("Tortalia returned error code: " + statusCode);
                using (var streamReader = new StreamReader(response.GetResponseStream()))
                    str = streamReader.ReadToEnd();
            }
            var engineInstances = new TortaliaEngineInstanceList();
            if (!string.IsNullOrEmpty(str))
                engineInstances = new JavaScriptSerializer().Deserialize<TortaliaEngineInstanceList>(str);

            return engineInstances.data;
        }

        public static List<Engine> GetEngines(string apiKey, string baseURL, int groupID)
        {
            var str = string.Empty;
            // The group filter is joined with & because the endpoint already carries the sort
            // query.
            var requestMTEngines = GetRequestByOptions("GET", apiKey, baseURL, "/api/v3/engines?sort=name:asc" + (groupID == -1 ? "" : ("&group_ids=" + groupID)));
            using (var response = requestMTEngines.GetResponse())
            {
                var statusCode = ((HttpWebResponse)response).StatusCode;
                if (statusCode != HttpStatusCode.OK && statusCode != HttpStatusCode.Created)
                    throw new Exception("Tortalia returned error code: " + statusCode);
                using (var streamReader = new StreamReader(response.GetResponseStream()))
                    str = streamReader.ReadToEnd();
            }
            var allEngines = new TortaliaEngineList();
            if (!string.IsNullOrEmpty(str))
                allEngines = new JavaScriptSerializer().Deserialize<TortaliaEngineList>(str);

            return allEngines.data;
        }

        /// <summary>
        /// Orders by source language, then target language, then id, so engines for one pair sit
        /// together in a repeatable order.
        /// </summary>
        private static IEnumerable<Engine> SortEngines(List<Engine> engines)
        {
            return engines.OrderBy(engine => engine.source_language)
                          .ThenBy(engine => engine.target_language)
                          .ThenBy(engine => engine.id);
        }

        /// <summary>
        /// Posts the prepared JSON to the dispatcher URL, not the base URL, and returns the
        /// translated sentences in the order the response lists them; an empty body gives an empty
        /// list, since TortaliaTranslationResponse starts with one.
        /// </summary>
        public static List<string> TranslateNewAPI(string jsonToTranslate, TortaliaMTOptions options, string logMessageTracker, string dispatcherUrl)
        {
            var response = "";
            var request = GetRequestByOptions("POST", options.SecureSettings.APIKey, dispatcherUrl, "/api/v1/translations");

            var bytes = Encoding.UTF8.GetBytes(jsonToTranslate);
            // ContentLength must be the UTF-8 byte count rather than the string length, and must
            // be set before the request stream is opened.
            request.ContentLength = bytes.Length;
            using (var requestStream = request.GetRequestStream())
                requestStream.Write(bytes, 0, bytes.Length);

            // Timing starts only after the body is written, so the logged duration covers waiting
            // for the response.
            var start = DateTime.Now;

            using (var responseStream = request.GetResponse())
            {
                var stop = DateTime.Now;
                var duration = stop - start;
                Log.AddLog("Tortalia request duration: " + duration.TotalMilliseconds + " ms", logMessageTracker);

                var httpResponse = (HttpWebResponse)responseStream;

                if (httpResponse.StatusCode != HttpStatusCode.OK && httpResponse.StatusCode != HttpStatusCode.Created)
                    throw new Exception("Tortalia returned error code: " + httpResponse.StatusCode);

                using (var streamReader = new StreamReader(responseStream.GetResponseStream()))
                    response = streamReader.ReadToEnd();
            }

            var translationResponse = new TortaliaTranslationResponse();

            if (!string.IsNullOrEmpty(response))
                translationResponse = new JavaScriptSerializer().Deserialize<TortaliaTranslationResponse>(response);

            var translatedSentences = translationResponse.sentences;

            return translatedSentences;
        }

        private static HttpWebRequest GetRequestByOptions(string restMethod, string apiKey, string callURL, string callEndpoint, int timeout = 60000)
        {
            // Only scheme and authority (host and port) of callURL are kept; any path or query on
            // it is dropped before the endpoint is appended.
            var uri = new Uri(callURL);
            var str1 = uri.Scheme + Uri.SchemeDelimiter + uri.Authority + callEndpoint;
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(str1);
            httpWebRequest.Method = restMethod;
            httpWebRequest.Timeout = timeout;
            httpWebRequest.Headers.Add("Authorization", "Bearer " + apiKey);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Accept = "application/json";

            return httpWebRequest;
        }
    }
}
