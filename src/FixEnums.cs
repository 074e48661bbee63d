using System;

namespace FIX.Common
{
    /// <summary>
    /// Channel modes.
    /// </summary>
    public enum CHANNEL_MODE : int
    {
        /// <summary>
        /// Non recoverable connection.
        /// </summary>
        XPRESS = 1,
        /// <summary>
        /// Recoverable connection.
        /// </summary>
        RECOVERABLE = 2
    }

    /// <summary>
    /// Raised when a connection is made.
    /// </summary>
    /// <param name="handle">Connection handle</param>
    public delegate void Connect(object handle);

    /// <summary>
    /// Direction capabilities.
    /// </summary>
    public enum DIRECTIONAL : short
    {
        /// <summary>
        /// Can Send.
        /// </summary>
        CAN_SEND = 1,
        /// <summary>
        /// Can Receive.
        /// </summary>
        CAN_RECEIVE = 2,
        /// <summary>
        /// Can Send and Can Receive.
        /// </summary>
        CAN_SEND_RECEIVE = 3
    }

    /// <summary>
    /// Raised when data flows through a queue.
    /// </summary>
    /// <param name="sender">Sender of the data</param>
    /// <param name="ePRIORITY">Priority of the data</param>
    /// <param name="obj">The data</param>
    /// <returns>True if handled</returns>
    public delegate bool DataFlowEvent(object sender, PRIORITY ePRIORITY, object obj);

    /// <summary>
    /// Raised when a connection is closed.
    /// </summary>
    /// <param name="handle">Connection handle</param>
    public delegate void Disconnect(object handle);

    /// <summary>
    /// Represnts entity types on the Exchange.
    /// </summary>
    public enum ENTITYCATEGORY : short
    {
        /// <summary>
        /// Exchange Administrator.
        /// </summary>
        EXCHGADMIN = 0,
        /// <summary>
        /// Participant (PCM/PCM/PM)
        /// </summary>
        PARTICIPANT = 1,
        /// <summary>
        /// Interline Trade Confirmation Consolidator.
        /// </summary>
        ITCM = 2,
        /// <summary>
        /// Post Trade Confirmation Consolidator
        /// </summary>
        PCM = 3,
        /// <summary>
        /// Trade Confirmation Consolidator ( Trade Capture Consolidator)
        /// </summary>
        TCM = 4,
        /// <summary>
        /// Trade Capture Consolidator
        /// </summary>
        TM = 5,
        /// <summary>
        /// Exchange User
        /// </summary>
        USER = 6,
        /// <summary>
        /// Client
        /// </summary>
        CLIENT = 7,
        /// <summary>
        /// All of the above.
        /// </summary>
        ALL = 8,
        /// <summary>
        /// User
        /// </summary>
        LICENSED_USER = 9
    }

    /// <summary>
    /// Represents the <see cref="ENTITYCATEGORY"/>, in addition to the certain characteristics on the Exchange.
    /// </summary>
    /// <remarks>
    /// For example, <see cref="ENTITYTYPE.THS_ADMIN"/> is used to emphasize the <see cref="ENTITYCATEGORY">Entity </see> 
    /// on the Exchange might conduct administrative activities on the Exchange, soley dedicated to <see cref="ENTITYTYPE.THS_ADMIN"/>.
    /// </remarks>
    public enum ENTITYTYPE : short
    {
        /// <summary>
        /// This refers to any <see cref="ENTITYCATEGORY"/>  that will be conducting regular operations on the Exchange.
        /// </summary>
        REGULAR = 0,
        /// <summary>
        /// This refers to any <see cref="ENTITYCATEGORY"/> that will be conducting Member/Participant, Administrative operations on the Exchange.
        /// </summary>
        MEMBER_ADMIN = 1,
        /// <summary>
        /// This refers to any <see cref="ENTITYCATEGORY"/> that will be conducting Exchange Administrative operations on the Exchange.
        /// </summary>
        THS_ADMIN = 2,
        /// <summary>
        /// Not used.
        /// </summary>
        RESERVED = 3
    }

    /// <summary>
    /// Environment to be used.
    /// </summary>
    /// <remarks>
    /// Test and live are pure indicative. Mock is used for the tortured environment. 
    /// </remarks>
    public enum ENVIRONMENT_TYPE : int
    {
        /// <summary>
        /// Live environment.
        /// </summary>
        LIVE = 0,
        /// <summary>
        /// Test environment.
        /// </summary>
        TEST = 1,
        /// <summary>
        /// These are for the already conducted tests.
        /// </summary>
        MOCK = 2
    }

    /// <summary>
    /// Raised when an error occurs.
    /// </summary>
    /// <param name="error">The error</param>
    public delegate void Error(ErrorObject error);
}
