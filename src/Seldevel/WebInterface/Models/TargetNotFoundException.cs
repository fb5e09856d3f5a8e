/*
 * Signals that a requested target is unknown; GetTarget raises it when the server has no collector
 * with that ID.
 */
using System;

namespace Seldevel.WebInterface.Models
{
    class TargetNotFoundException : Exception
    {
        public TargetNotFoundException() { }

        public TargetNotFoundException(string message) : base(message) { }

        public TargetNotFoundException(string message, Exception inner) : base(message, inner) { }
    }
}
