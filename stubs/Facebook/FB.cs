// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity): Facebook is not reachable here.
// Init completes; log-in and Graph calls answer with an error; invites answer without sending anything;
// Canvas payments answer unpaid unless a test has called FB.Canvas.AnswerPaidForTests(true).
// Answers are delivered on the Unity frame loop (UnityEngine.Engine.Post), a frame after the call.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IPayResult : IResult { }
    public interface IAppInviteResult : IResult { }

    /// <summary>One answer from Facebook: a JSON object (RawResult) and its fields; Error is its "error_message".</summary>
    internal sealed class Result : ILoginResult, IGraphResult, IPayResult, IAppInviteResult
    {
        public Result(Dictionary<string, object> fields)
        {
            ResultDictionary = fields;
            RawResult = JsonSerializer.Serialize(fields);
            object error;
            Error = fields.TryGetValue("error_message", out error) ? (string)error : null;
        }

        public string Error { get; }
        public IDictionary<string, object> ResultDictionary { get; }
        public string RawResult { get; }

        public static Result Failure(string code, string message)
        {
            return new Result(new Dictionary<string, object> { { "error_code", code }, { "error_message", message } });
        }
    }

    /// <summary>The logged-in user's token; there is none, since log-in never succeeds here.</summary>
    public sealed class AccessToken
    {
        private AccessToken()
        {
        }

        public static AccessToken CurrentAccessToken
        {
            get { return null; }
        }

        public string UserId { get; private set; }
        public string TokenString { get; private set; }
        public DateTime ExpirationTime { get; private set; }
    }

    public static class FB
    {
        private const string NotAvailable = "Facebook is not available here";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>Would report an app launch to Facebook's analytics; nothing to report to here.</summary>
        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback = null)
        {
            Answer(callback, Result.Failure("1", NotAvailable + ": cannot log in"));
        }

        public static void LogOut()
        {
            // Nobody is ever logged in, so there is no token to drop.
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            Answer(callback, Result.Failure("190", NotAvailable + ": not logged in, cannot ask " + query));
        }

        /// <summary>Would send a game request to the given friends; nothing is sent.</summary>
        public static void AppRequest(string message, IEnumerable<string> to = null)
        {
        }

        public static class Mobile
        {
            /// <summary>Would open the invite dialog; answers as if it was closed without sending.</summary>
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                Answer(callback, new Result(new Dictionary<string, object> { { "cancelled", true } }));
            }
        }

        public static class Canvas
        {
            private static bool _answerPaid;
            private static int _paymentCount;

            /// <summary>Test-only: make Pay answer "completed" (true) or unpaid (false, the default).
            /// The host program never calls this.</summary>
            public static void AnswerPaidForTests(bool paid)
            {
                _answerPaid = paid;
            }

            public static void Pay(string product, string action = "purchaseitem", int quantity = 1,
                int? quantityMin = null, int? quantityMax = null, string requestId = null,
                string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                Result result;
                if (_answerPaid)
                {
                    _paymentCount++;
                    result = new Result(new Dictionary<string, object>
                    {
                        { "payment_id", "test-payment-" + _paymentCount },
                        { "product", product },
                        { "quantity", quantity.ToString() },
                        { "status", "completed" },
                    });
                }
                else
                {
                    result = Result.Failure("1", NotAvailable + ": payment not made for " + product);
                }
                Answer(callback, result);
            }
        }

        private static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null) UnityEngine.Engine.Post(() => callback(result));
        }
    }
}
