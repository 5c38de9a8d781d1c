// Stand-in for ServiceStack v3's JsonServiceClient: routes from [Route], JSON by System.Text.Json,
// the session cookie kept across calls, WebServiceException on a non-success answer, WebException when
// the service cannot be reached or does not answer in time (as the web-request based client raises it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using ServiceStack.ServiceHost;
using ServiceStack.Text;

namespace ServiceStack.ServiceClient.Web
{
    /// <summary>
    /// Sends request DTOs over HttpClient. Get and Send choose a route from the request type's
    /// RouteAttributes and fill its {name} placeholders, while PostFileWithRequest builds a
    /// multipart form. All three go through Call, which applies Timeout (100 seconds when unset),
    /// turns a non-success status into WebServiceException and reads the body as JSON with the
    /// shared JsonOptions.
    /// </summary>
    public class WebServiceException : Exception
    {
        public WebServiceException(string message, int statusCode) : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; private set; }
    }

    public class JsonServiceClient
    {
        readonly string baseUri;
        readonly HttpClient http;

        public JsonServiceClient(string baseUri)
        {
            this.baseUri = baseUri.TrimEnd('/');
            http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), UseCookies = true })
            {
                Timeout = System.Threading.Timeout.InfiniteTimeSpan
            };
        }

        public TimeSpan? Timeout { get; set; }

        public TResponse Get<TResponse>(IReturn<TResponse> request)
        {
            return Execute<TResponse>(request, "GET");
        }

        public TResponse Send<TResponse>(object request)
        {
            // Send takes its verb and path from the request's [Route] attributes, using POST when
            // none names verbs. ServiceStack v3's client instead posts to its sync-reply endpoint
            // named after the request type.
            return Execute<TResponse>(request, null);
        }

        public TResponse PostFileWithRequest<TResponse>(string relativeOrAbsoluteUrl, FileInfo fileToUpload, object request)
        {
            var content = new MultipartFormDataContent();
            foreach (var property in request.GetType().GetProperties())
            {
                var value = property.GetValue(request);
                if (value != null)
                    content.Add(new StringContent(Format(value)), property.Name);
            }
            var file = new ByteArrayContent(File.ReadAllBytes(fileToUpload.FullName));
            content.Add(file, "file", fileToUpload.Name);
            return Call<TResponse>(new HttpRequestMessage(HttpMethod.Post, Absolute(relativeOrAbsoluteUrl)) { Content = content });
        }

        TResponse Execute<TResponse>(object request, string verb)
        {
            var routes = request.GetType().GetCustomAttributes<RouteAttribute>().ToList();
            var route = routes
                .Where(r => verb == null || r.Verbs == null || r.Verbs.ToUpperInvariant().Contains(verb))
                .Select(r => new { r, path = FillPath(r.Path, request, out var used, out var complete), used, complete })
                .Where(x => x.complete)
                .OrderByDescending(x => x.used.Count)
                .FirstOrDefault();
            if (route == null)
                throw new InvalidOperationException("Keine Route für " + request.GetType().Name);

            var method = (verb ?? route.r.Verbs ?? "POST").Split(',')[0].Trim().ToUpperInvariant();
            var message = new HttpRequestMessage(new HttpMethod(method), Absolute(route.path));
            if (method == "GET" || method == "DELETE")
            {
                var query = request.GetType().GetProperties()
                    .Where(p => !route.used.Contains(p.Name, StringComparer.OrdinalIgnoreCase) && p.GetValue(request) != null)
                    .Select(p => p.Name + "=" + Uri.EscapeDataString(Format(p.GetValue(request))));
                var queryString = string.Join("&", query);
                if (queryString.Length > 0)
                    message.RequestUri = new Uri(message.RequestUri + "?" + queryString);
            }
            else
            {
                message.Content = new StringContent(JsonSerializer.Serialize(request, request.GetType(), JsonOptions.Default), Encoding.UTF8, "application/json");
            }
            return Call<TResponse>(message);
        }

        TResponse Call<TResponse>(HttpRequestMessage message)
        {
            message.Headers.Accept.ParseAdd("application/json");
            using (var cancel = new CancellationTokenSource(Timeout ?? TimeSpan.FromSeconds(100)))
            using (var response = Send(message, cancel.Token))
            {
                var body = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                if (!response.IsSuccessStatusCode)
                    throw new WebServiceException(string.IsNullOrEmpty(body) ? response.ReasonPhrase : body, (int)response.StatusCode);
                if (string.IsNullOrEmpty(body))
                    return default(TResponse);
                return JsonSerializer.Deserialize<TResponse>(body, JsonOptions.Default);
            }
        }

        HttpResponseMessage Send(HttpRequestMessage message, CancellationToken token)
        {
            try
            {
                return http.Send(message, token);
            }
            catch (HttpRequestException ex)
            {
                throw new WebException(ex.Message, ex, WebExceptionStatus.ConnectFailure, null);
            }
            catch (OperationCanceledException ex)
            {
                throw new WebException("Zeitüberschreitung der Anfrage", ex, WebExceptionStatus.Timeout, null);
            }
        }

        string Absolute(string url)
        {
            if (url.StartsWith("http://") || url.StartsWith("https://"))
                return url;
            return baseUri + "/" + url.TrimStart('/');
        }

        static string FillPath(string path, object request, out List<string> used, out bool complete)
        {
            var names = new List<string>();
            bool ok = true;
            var filled = Regex.Replace(path, @"\{(\w+)\}", m =>
            {
                var property = Property(request, m.Groups[1].Value);
                var value = property == null ? null : property.GetValue(request);
                if (value == null)
                {
                    ok = false;
                    return "";
                }
                names.Add(property.Name);
                return Uri.EscapeDataString(Format(value));
            });
            used = names;
            complete = ok;
            return filled;
        }

        static PropertyInfo Property(object owner, string name)
        {
            return owner.GetType().GetProperties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        static string Format(object value)
        {
            if (value is DateTime d)
                return d.ToString("o");
            if (value is bool b)
                return b ? "true" : "false";
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
