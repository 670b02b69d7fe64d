/*
 * Declares the vocabulary for leaderboard requests: a friends or global scope, a day, week or
 * all-time window, a record pairing a user with a position and a value, and a callback that
 * receives the backend response together with the records.
 */
using System.Collections.Generic;
using BestHTTP;
using Sellevo.Core.Net;
using Sellevo.Core.SimpleJSON;

namespace Backend {
    public class Rating {
        public const int LIMIT = 30;

        public enum Scope {
            Friends,
            Global,
        }

        public enum Timing {
            Day,
            Week,
            Alltime,
        }

        public struct RatingsRecord {
            public string UserId;
            public int Position;
            public int Value;
        }

        public delegate void RatingsRequestCallback(BackendResponse response, List<RatingsRecord> data);

        public static void GetRatings(string leaderboard, RatingsRequestCallback callback) { }
    }
}
