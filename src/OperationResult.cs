/*
 * A serializable result holder that reports success, messages, an error code, an optional payload
 * and an OperationState. A new instance starts as failed: Success false, OperationalState FAILED,
 * both strings empty and ErrorCode 0.
 */
using System;
using System.Xml.Serialization;

namespace FIX.Common
{
    [Serializable]
    public class OperationResult : IOperationResult, ICloneable
    {
        public OperationResult()
        {
            
        }
        public OperationResult(bool success)
        {
            this.Success = success;
        }

        private bool m_Success = false;
        public bool Success 
        {
            get { return this.m_Success; }
            set { this.m_Success = value; } 
        }

        private string m_Message = String.Empty;
        public string Message 
        {
            get { return this.m_Message; }
            set { this.m_Message = value; }
        }

        object m_Obj = null;
        public object Obj
        {
            get { return this.m_Obj; }
            set { this.m_Obj = value; } 
        }

        int m_ErrorCode = 0;
        public int ErrorCode
        {
            get { return this.m_ErrorCode; }
            set { this.m_ErrorCode = value; }
        }

        string m_ErrorMsg = String.Empty;
        public string ErrorMsg
        {
            get { return this.m_ErrorMsg; }
            set { this.m_ErrorMsg = value; }
        }

        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone copies fields shallowly, so the clone shares the same Obj instance
            // as the original.
            return (MemberwiseClone());
        }

        #endregion

        /// <summary>
        /// FAILED stays the default even when the constructor is given success true, because the
        /// two fields are set separately.
        /// </summary>
        OperationState m_OperationalState = OperationState.FAILED;
        public OperationState OperationalState
        {
            get { return this.m_OperationalState; }
            set { this.m_OperationalState = value; }
        }
    }
}
