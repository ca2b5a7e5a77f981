using System;
using System.Collections.Generic;
using SharpRaven;
using SharpRaven.Data;

namespace ClassLibrary.Gerenciar
{
    /// <summary>
    /// Sends exceptions to Sentry through SharpRaven, using the DSN given to the constructor.
    /// </summary>
    public class RavenClass
    {
        private RavenClient _client;
        public RavenClass(string clientRaven)
        {
            _client = new RavenClient(clientRaven);
        }
        public void EnvioErro(Exception ex)
        {
            _client.Capture(new SentryEvent(ex));
        }
        public void EnvioErro(Exception ex, Dictionary<string, string> args)
        {
            // The message holds the exception text and stack trace. The extra data goes with the
            // event as its extra.
            _client.CaptureException(ex, new SentryMessage(string.Format("{0} # {1}", ex.Message, ex.StackTrace)), ErrorLevel.Error, extra: args);
        }
    }
}
