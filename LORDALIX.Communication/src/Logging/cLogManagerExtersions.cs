/*
 * Extends the logger with a helper that writes an HTTP response as one list of lines: the request
 * URI, the status as name and number, the reason phrase and, when given, the body text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace LORDALIX.Logging
{
    public static class cLogManagerExtersions
    {
        public static void LogHttpResponseMessage(this cLogger logger, HttpResponseMessage response, string Content = null, LogLevels level = LogLevels.Detailed)
        {
            // Any failure while building the lines, such as a response whose RequestMessage is
            // null, is swallowed, so logging a response never throws into the caller.
            try
            {
                var Message = new List<string>()
                {
                    string.Format("HTTP response message from URI '{0}':", response.RequestMessage.RequestUri),
                    String.Format("HTTP status code: {0}, ({1})", response.StatusCode.ToString(), (int)response.StatusCode),
                    "Reason phrase: " + response.ReasonPhrase
                };

                // The body is passed in by the caller because the response content is not read
                // here. Only its charset header, when present, is used to label it.
                if(Content != null)
                {
                    Message.Add("returned content (" + response.Content?.Headers.ContentType?.CharSet + "):");
                    Message.Add(Content);
                }

                logger.LogList(level, Message);
            }
            catch { }
        }
    }
}
