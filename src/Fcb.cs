using System;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// Graph requests of the signed-in Facebook player, built like the web-service calls:
/// Friends().OnSuccess(...).Onerror(...).Call(). The answer is the graph's JSON as dictionaries
/// and lists ("data" holds the friends, each with "id" and "name").
/// </summary>
public class Fcb
{
    public static readonly Fcb Instance = new Fcb();

    public Request Friends()
    {
        return new Request("/me/friends");
    }

    public class Request
    {
        private readonly string _query;
        private Action<Dictionary<string, object>> _success;
        private Action _error;

        public Request(string query)
        {
            _query = query;
        }

        public Request OnSuccess(Action<Dictionary<string, object>> action)
        {
            _success = action;
            return this;
        }

        public Request Onerror(Action action)
        {
            _error = action;
            return this;
        }

        public void Call()
        {
            FB.API(_query, HttpMethod.GET, result =>
            {
                if (result == null || !string.IsNullOrEmpty(result.Error) || result.ResultDictionary == null)
                {
                    if (_error != null) _error();
                    return;
                }

                var dictionary = result.ResultDictionary as Dictionary<string, object>
                                 ?? new Dictionary<string, object>(result.ResultDictionary);
                if (_success != null) _success(dictionary);
            });
        }
    }
}
