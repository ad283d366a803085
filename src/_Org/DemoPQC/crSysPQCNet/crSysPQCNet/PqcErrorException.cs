using System;

namespace CryptoSysPQC
{
    /// <summary>
    /// Exception to wrap <c>PQC</c> error code.
    /// </summary>
    public class PqcErrorException : Exception
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public PqcErrorException()
        {
        }

        /// <summary>
        /// Construct exception from <c>PQC</c> error code in <paramref name="errcode"/>.
        /// </summary>
        /// <param name="errcode">Error code from <c>PQC</c>.</param>
        public PqcErrorException(int errcode) :
            base(String.Format("ERROR {0}: {1}", errcode, General.ErrorLookup(errcode)))
        {
        }

        /// <summary>
        /// Construct exception from error <paramref name="message"/>.
        /// </summary>
        /// <param name="message">Error message string.</param>
        public PqcErrorException(string message) :
            base(message)
        {
        }

    }
}
