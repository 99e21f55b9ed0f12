/*
 * Routes text written to the process console into the engine's log. Redirect swaps Console.Out
 * and/or Console.Error for a line-buffering writer that wraps the previous writer. Characters
 * collect until a newline, and each finished line becomes one Debug.Log or Debug.LogError entry. A
 * thread-static flag marks when a log call is under way, so console output made during that call
 * goes straight to the wrapped writer instead of looping back into the log.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
    /// <summary>
    /// Sends what is written to System.Console (the streams chosen by EConsoleRedirect) to the
    /// engine's logger, one line per log entry: Out as Debug.Log, Error as Debug.LogError.
    /// </summary>
    public static class UnitySystemConsoleRedirector
    {
        public static void Redirect(EConsoleRedirect redirect)
        {
            // The type check keeps repeated calls from stacking one wrapper on another.
            if ((redirect & EConsoleRedirect.Out) != 0 && !(Console.Out is UnityTextWriter))
            {
                Console.SetOut(new UnityTextWriter(Console.Out, false));
            }
            if ((redirect & EConsoleRedirect.Error) != 0 && !(Console.Error is UnityTextWriter))
            {
                Console.SetError(new UnityTextWriter(Console.Error, true));
            }
        }

        private class UnityTextWriter : TextWriter
        {
            /// <summary>
            /// Shared by both writers on a thread: while an error line is being logged, writes to
            /// Out pass through too.
            /// </summary>
            [ThreadStatic] private static bool _logging;

            private readonly TextWriter _console;
            private readonly bool _isError;
            private readonly StringBuilder _line = new StringBuilder();

            public UnityTextWriter(TextWriter console, bool isError)
            {
                _console = console;
                _isError = isError;
            }

            public override Encoding Encoding
            {
                get { return _console.Encoding; }
            }

            /// <summary>
            /// TextWriter's default string and array overloads call this once per character.
            /// </summary>
            public override void Write(char value)
            {
                // The logger itself writes to the console: that goes straight through.
                if (_logging)
                {
                    _console.Write(value);
                    return;
                }
                // A "\r\n" pair ends exactly one line, since the carriage return is dropped; text
                // with no newline waits in _line until Flush.
                if (value == '\n')
                {
                    Flush();
                }
                else if (value != '\r')
                {
                    _line.Append(value);
                }
            }

            public override void Flush()
            {
                // An empty buffer, such as from a blank line, logs nothing and only flushes the
                // wrapped writer.
                if (_logging || _line.Length == 0)
                {
                    _console.Flush();
                    return;
                }
                string line = _line.ToString();
                _line.Length = 0;
                // Set before logging and cleared in finally, so even an exception from the logger
                // leaves the flag off.
                _logging = true;
                try
                {
                    if (_isError)
                    {
                        Debug.LogError(line);
                    }
                    else
                    {
                        Debug.Log(line);
                    }
                }
                finally
                {
                    _logging = false;
                }
            }
        }
    }
}
