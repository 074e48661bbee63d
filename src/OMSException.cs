/*
 * Defines the application's exception type with the three usual constructors. It also provides a
 * static formatter that turns any exception into multi-line text giving the time, the calling
 * class and method, the message and stack trace, plus one level of inner exception.
 */
using System.Diagnostics;
using System;

namespace FIX.Common
{
    /// <summary> Exception type of the application.
    /// Also formats the Message/Trace of exceptions as a string.
    /// </summary>
    public class OMSException : Exception
    {
        /// <summary> Default constructor. </summary>
        public OMSException()
        {
        }

        /// <summary> Constructor with message. </summary>
        public OMSException(string message)
            : base(message)
        {
        }

        /// <summary> Constructor with message and innerException. </summary>
        public OMSException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public static string Format(Exception e)
        {
            // A null exception is reported on the console and gives an empty string, so callers
            // can log the result directly.
            if (e == null)
            {
                System.Console.WriteLine("Cannot capture exception.");
                return string.Empty;
            }

            // Frame 1 is the method that called Format, not Format itself, so a call from
            // RawDataToObject yields GenericMethods and RawDataToObject on the Class and Method
            // lines. GetFileName returns null without debug symbols, and then the Module line
            // stays empty.
            StackFrame currentMethod = new StackFrame(1);
            string errorDetails = string.Empty
                                  + "Error "
                                  + Environment.NewLine
                                  + "Time\t:"
                                  + DateTime.Now
                                  + Environment.NewLine
                                  + "Class\t:"
                                  + currentMethod.GetMethod().DeclaringType.Name
                                  + Environment.NewLine
                                  + "Method\t:"
                                  + currentMethod.GetMethod().Name
                                  + Environment.NewLine
                                  + "Module\t:"
                                  + currentMethod.GetFileName()
                                  + Environment.NewLine
                                  + "Message\t:"
                                  + e.Message
                                  + Environment.NewLine
                                  + "Trace\t:"
                                  + e.StackTrace
                                  + Environment.NewLine;

            // Only the immediate inner exception is added: its message is followed directly by the
            // Trace label, with no line break between them.
            if (e.InnerException != null)
            {
                errorDetails = errorDetails + "Inner Error" + Environment.NewLine
                + "Message\t:" + e.InnerException.Message
                + "Trace\t:" + e.InnerException.StackTrace;
            }

            return errorDetails;
        }
    }
}
