/*
 * Exception type the serializers throw when stored data names a type they cannot use, such as a
 * non-public type or an incompatible one.
 */
using System;

namespace Allalor.Igloo.SaveGame.Serialization
{
    public class SerializationException : Exception
    {
        public SerializationException()
            : base()
        {
        }

        public SerializationException(string aMessage)
            : base(aMessage)
        {
        }

        public SerializationException(string aMessage, Exception aInnerException)
            : base(aMessage, aInnerException)
        {
        }
    }
}
