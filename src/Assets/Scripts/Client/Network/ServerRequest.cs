/*
 * Sends one JSON POST to the game backend for each object constructed, and routes the reply to the
 * caller's callbacks. The constructor stamps the payload with the current user's id, hash token
 * and a process-wide serial, raises the static in-flight counters, and starts Co_RequestJson on
 * Game.Instance. After the WWW completes, ProcessResponse lowers the counters and decides between
 * success and failure. On success it applies credit updates through ProcessResponseDefaults, and
 * it logs analytics in either case. Nothing waits on a request except its own callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Assets.Scripts.Client.Network {
    public class ServerRequest {
        /// <summary>
        /// Raised in the constructor and lowered at the start of ProcessResponse, so a nonzero
        /// value means a reply is still pending.
        /// </summary>
        public static int RequestsInProgress {
            get; private set;
        }

        /// <summary>
        /// Counts only the credit-changing types; the same eight types are listed in the
        /// constructor and in ProcessResponse, and both lists must match or the count drifts.
        /// </summary>
        public static int MoneyTransfersInProgress {
            get; private set;
        }

        /// <summary>
        /// The environment variable replaces the built-in base when it is set; endpoint paths are
        /// appended directly, so the base needs its trailing slash.
        /// </summary>
        public static readonly string BaseURL = Environment.GetEnvironmentVariable("YUU_API_URL") ?? "https://api.game-backend.example/api/";

        /// <summary>
        /// Starts at 0, so the first request carries serial 0.
        /// </summary>
        private static int NextIssuedSerialNr;
        public int SerialNr {
            get; private set;
        }

        /// <summary>
        /// Highest serial whose new_credits has been applied; -1 lets serial 0 pass the
        /// greater-than test.
        /// </summary>
        private static int LastRecivedSerialNr = -1;

        public RequestType Type {
            get; private set;
        }

        public IDictionary<string, object> RequestData {
            get; private set;
        }

        public IDictionary<string, object> ResponseData {
            get; private set;
        }

        private readonly Action<IDictionary> OnSuccess;

        private readonly Action<int, string> OnFailure;

        /// <summary>
        /// The caller's dictionary is modified in place and gains userid, hash_token and serial; a
        /// standard Dictionary that already holds one of these keys throws on Add.
        /// </summary>
        public ServerRequest(RequestType type, IDictionary<string, object> data = null, Action<IDictionary> onSuccess = null, Action<int, string> onFailure = null) {
            if (data == null)
                data = new Dictionary<string, object>();

            Type = type;
            RequestData = data;
            OnSuccess = onSuccess;
            OnFailure = onFailure;
            var serial = NextIssuedSerialNr++;

            data.Add("userid", Game.Instance.User.Id);
            data.Add("hash_token", Game.Instance.User.HashToken);
            data.Add("serial", serial);

            // Only login and verify mark the user as connecting; this class never clears that
            // flag.
            if (type == RequestType.Login || type == RequestType.Verify) {
                Game.Instance.User.IsConnecting = true;
            }

            var url = BaseURL + type.ToUrl();
            // Picks the separator: a path that already holds a query, such as x?y=1, gets '&', any
            // other path gets '?'.
            url += url.Contains("?") ? '&' : '?';

            // Credentials and serial travel twice, once in the query string and once in the JSON
            // body.
            url += "userid=" + Game.Instance.User.Id + "&hash_token=" + Game.Instance.User.HashToken + "&serial=" + serial;

            RequestsInProgress++;

            switch (type) {
                case RequestType.Verify:
                case RequestType.PushGame:
                case RequestType.UnlockItem:
                case RequestType.Follow:
                case RequestType.SaveMe:
                case RequestType.TweetThis:
                case RequestType.ConsumeAd:
                case RequestType.AchievementUpdate:
                    MoneyTransfersInProgress++;
                    break;
            }

            // The coroutine runs on Game.Instance, because this plain object cannot host one.
            Game.Instance.StartCoroutine(Co_RequestJson(url, Json.Serialize(data)));

        }

        IEnumerator Co_RequestJson(string url, string json) {
            // The logged address leaves out the query string, and the logged data leaves out
            // hash_token.
            Debug.Log("RequestJson @ " + BaseURL + Type.ToUrl());
            Debug.Log("Data " + Json.Serialize(RequestData.Where(p => p.Key != "hash_token").ToDictionary(p => p.Key, p => p.Value)));

            var headers = new Dictionary<string, string> {
                {"Content-Type", "application/json"}
            };

            WWW request = new WWW(url, System.Text.Encoding.UTF8.GetBytes(json), headers);
            yield return request;

            // Any exception from parsing or from OnSuccess lands here and reaches OnFailure with
            // code -1.
            try {
                ProcessResponse(request);
            }
            catch (Exception e) {
                if (OnFailure != null)
                    OnFailure(-1, e.Message);
            }
        }

        private void ProcessResponse(WWW request) {
            RequestsInProgress--;

            switch (Type) {
                case RequestType.Verify:
                case RequestType.PushGame:
                case RequestType.UnlockItem:
                case RequestType.Follow:
                case RequestType.SaveMe:
                case RequestType.TweetThis:
                case RequestType.ConsumeAd:
                case RequestType.AchievementUpdate:
                    MoneyTransfersInProgress--;
                    break;
            }

            IDictionary response = null;
            // A transport error becomes a dictionary with errorCode -1, so it goes through the
            // same failure branch as a backend error.
            if (request.error == null) {
                Debug.Log("Response " + request.text);
                response = Json.Deserialize(request.text) as IDictionary;
            }
            else {
                Debug.LogError(request.error);
                response = new Dictionary<string, string> { { "errorCode", "-1" }, { "errorMessage", request.error } };
            }

            // Only a dictionary whose result field reads ok counts as success.
            if (response != null && response.Contains("result") && response["result"].ToString() == "ok") {
                ProcessResponseDefaults(response);
                if (OnSuccess != null)
                    OnSuccess(response);
            }
            else {
                // When errorCode is present it must parse as an int; a missing code falls back to
                // -1 and a missing message to an empty string.
                if (OnFailure != null)
                    OnFailure(response.Contains("errorCode") ? int.Parse(response["errorCode"].ToString()) : -1, response.Contains("errorMessage") ? response["errorMessage"].ToString() : string.Empty);
            }

            // Logged after either callback returns.
            Game.Instance.Analytics.LogEvent("Server", "Request", Type.ToString(), 0);
        }

        /// <summary>
        /// Applies new_credits only from a successful reply, and only when its serial is newer than
        /// any applied before; replies without a serial are always applied. For example, if replies
        /// for serials 4 and then 3 arrive, 4 sets the balance and 3 is ignored.
        /// </summary>
        private void ProcessResponseDefaults(IDictionary response) {
            if (response.Contains("new_credits")) {
                var serial = response.Contains("serial") ? (int?)int.Parse(response["serial"].ToString()) : null;
                if (serial == null || (serial != null && serial.Value > LastRecivedSerialNr)) {
                    if (serial != null)
                        LastRecivedSerialNr = serial.Value;

                    var oldYuuros = Game.Instance.User.Yuuros;
                    Game.Instance.User.Yuuros = int.Parse(response["new_credits"].ToString());
                    // The logged amount is the old balance minus the new one.
                    Game.Instance.Analytics.LogTransaction("ChangeCredits", Type.ToString(), oldYuuros - Game.Instance.User.Yuuros, 0, 0, "YUUR");
                }
            }
        }
    }
}
