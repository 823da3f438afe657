// Stand-in for the maker's framework, which can't be had: the exception of a broken business rule.
using System;

namespace VallaLio.Seed.NLayer.ExceptionHandling
{
    /// <summary>
    /// Thrown when a business rule is broken.
    /// </summary>
    public class BusinessRulesException : Exception
    {
        public BusinessRulesException(string message) : base(message)
        {
        }
    }
}
