using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Pepe.Client.Services.Common
{
    /// <summary>Which of the console's streams go to the engine's log.</summary>
    public enum EConsoleRedirect
    {
        None,
        Error,
        All
    }

    /// <summary>
    /// Sends what is written to System.Console (where the library logs) to the engine's log, one
    /// Debug.Log / Debug.LogError call per line.
    /// </summary>
    public static class UnitySystemConsoleRedirector
    {
        private class UnityTextWriter : TextWriter
        {
            private readonly bool _isError;
            private readonly StringBuilder _line = new StringBuilder();

            public UnityTextWriter(bool isError)
            {
                _isError = isError;
            }

            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }

            public override void Write(char value)
            {
                if (value == '\n')
                {
                    Flush();
                    return;
                }

                if (value != '\r')
                {
                    _line.Append(value);
                }
            }

            public override void Flush()
            {
                if (_line.Length == 0)
                {
                    return;
                }

                if (_isError) Debug.LogError(_line.ToString());
                else Debug.Log(_line.ToString());
                _line.Length = 0;
            }
        }

        public static void Redirect(EConsoleRedirect redirect)
        {
            if (redirect == EConsoleRedirect.None)
            {
                return;
            }

            Console.SetError(new UnityTextWriter(true));
            if (redirect == EConsoleRedirect.All)
            {
                Console.SetOut(new UnityTextWriter(false));
            }
        }
    }
}
