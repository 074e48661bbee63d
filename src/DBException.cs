/*
 * Carries a database failure: the message comes from the wrapped exception, which is kept in
 * ErrorDescription, and Reason holds a short label given by the caller, such as "Connection Fail".
 */
using System;

namespace FIX.Common
{
    public class DBException : System.Exception
    {
        private string m_reasonString = string.Empty;
        private Exception m_excp;

        public string Reason
        {
            get
            {
                return m_reasonString;
            }
        }

        public Exception ErrorDescription
        {
            get
            {
                return m_excp;
            }
        }

        /// <summary>
        /// excp must not be null, because its Message is read before the body runs.
        /// </summary>
        public DBException(Exception excp, string reason) : base(excp.Message)
        {
            m_excp = excp;
            m_reasonString = reason;
        }
    }
}
