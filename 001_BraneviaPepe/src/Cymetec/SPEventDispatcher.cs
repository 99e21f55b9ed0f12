/*
 * Delegate type for receivers that are handed a string-to-string values dictionary.
 */
using System.Collections.Generic;

namespace Cymetec
{
    public delegate void SPMessageReceiver(
        Dictionary<string, string> values);
}
