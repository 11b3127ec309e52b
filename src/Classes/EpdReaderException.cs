/*
 * A plain Exception subclass whose two constructors take a message and, optionally, an inner
 * cause.
 */
using System;

namespace DosiBase.Classes
{
    public class EpdReaderException : Exception
    {
        public EpdReaderException(string message) : base(message)
        {
        }

        public EpdReaderException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
