/*
 * Carries error details for driver code. ErrorObject pairs an exception with a numeric code, and
 * DriverException is an exception that holds a module name, an error code and the message bytes
 * involved. ModuleName and ErrorCode can be set only through the constructor, while HashCode and
 * BytesMessage stay settable afterwards.
 */
using System;

namespace FIX.Common
{
    /// <summary>
    /// Summary description for ErrorObject.
    /// </summary>
    /// 
    public class ErrorObject
    {
        public Exception excp;
        public int ErrorCode;

        public ErrorObject()
        {
        }

        public ErrorObject(Exception excp)
        {
            this.excp = excp;

            // Only a socket exception supplies a code, so for any other exception or for null,
            // ErrorCode stays 0.
            if (excp is System.Net.Sockets.SocketException)
            {
                this.ErrorCode = (excp as System.Net.Sockets.SocketException).ErrorCode;
            }
        }

    }

    /// <summary>
    /// Summary description for DriverException.
    /// </summary>
    public class DriverException : System.Exception
    {
        private int m_errorCode;
        private string m_moduleName = "";
        private int m_hashCode;
        private byte[] m_bytes;
        public string ModuleName
        {
            get { return m_moduleName; }
        }
        public int HashCode
        {
            get { return m_hashCode; }
            set { m_hashCode = value; }
        }
        public int ErrorCode
        {
            get { return m_errorCode; }
        }
        public byte[] BytesMessage
        {
            get { return m_bytes; }
            set { m_bytes = value; }
        }
        /// <summary>
        /// The parameterless base constructor runs, so Message keeps the default exception text.
        /// The module name and code are reachable only through the properties and ToString.
        /// </summary>
        public DriverException(byte[] bytes, string moduleName, int errorCode)
        {
            m_bytes = bytes;
            m_moduleName = moduleName;
            m_errorCode = errorCode;
        }
        public override string ToString()
        {
            string state;
            // StackTrace is null until the exception has been thrown, and concatenating null adds
            // nothing, so an unthrown instance yields only the first line.
            state = "Error in Method - " + m_moduleName + ", ErrorCode = " + ErrorCode + System.Environment.NewLine + StackTrace;
            return state;
        }
    }
}
