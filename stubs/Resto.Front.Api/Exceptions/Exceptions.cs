// Stand-in for iikoFront's plug-in API (Resto.Front.Api): the host's exceptions.
using System;

namespace Resto.Front.Api.Exceptions
{
    /// <summary>The edit was made on an order that has changed since it was read.</summary>
    public class EntityModifiedException : Exception
    {
        public EntityModifiedException(string message) : base(message)
        {
        }
    }

    /// <summary>The edit is not allowed on the order as it is.</summary>
    public class ConstraintViolationException : Exception
    {
        public ConstraintViolationException(string message) : base(message)
        {
        }
    }
}
