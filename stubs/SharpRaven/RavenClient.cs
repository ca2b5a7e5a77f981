// Replacement of SharpRaven (not served here): the client and the event types that RavenClass uses,
// handing each event on to the Sentry package's client for the DSN given.
using System;
using System.Collections;
using SharpRaven.Data;

namespace SharpRaven
{
    public class RavenClient
    {
        private readonly Sentry.SentryOptions opcoes;

        public RavenClient(string dsn)
        {
            opcoes = new Sentry.SentryOptions { Dsn = dsn, AutoSessionTracking = false };
        }

        /// <summary>Sends the event and waits until it has left; returns its id.</summary>
        public string Capture(SentryEvent @event)
        {
            var evento = new Sentry.SentryEvent(@event.Exception) { Level = (Sentry.SentryLevel)@event.Level };
            if (@event.Message != null)
            {
                evento.Message = new Sentry.SentryMessage { Message = @event.Message.Mensagem, Params = @event.Message.Parametros };
            }
            if (@event.Extra is IDictionary extra)
            {
                foreach (DictionaryEntry item in extra)
                {
                    evento.SetExtra(item.Key.ToString(), item.Value);
                }
            }
            using var cliente = new Sentry.SentryClient(opcoes);
            var id = cliente.CaptureEvent(evento);
            cliente.FlushAsync(TimeSpan.FromSeconds(5)).GetAwaiter().GetResult();
            return id.ToString();
        }

        public string CaptureException(Exception exception, SentryMessage message, ErrorLevel level, object extra = null) =>
            Capture(new SentryEvent(exception) { Message = message, Level = level, Extra = extra });
    }
}

namespace SharpRaven.Data
{
    public class SentryEvent
    {
        public SentryEvent(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
        public SentryMessage Message { get; set; }
        public ErrorLevel Level { get; set; } = ErrorLevel.Error;
        public object Extra { get; set; }
    }

    public class SentryMessage
    {
        public SentryMessage(string format, params object[] args)
        {
            Mensagem = format;
            Parametros = args;
        }

        internal string Mensagem { get; }
        internal object[] Parametros { get; }
    }

    /// <summary>Ordered as Sentry's levels, so a level converts to Sentry's by value.</summary>
    public enum ErrorLevel
    {
        Debug,
        Info,
        Warning,
        Error,
        Fatal
    }
}
