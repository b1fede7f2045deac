using System;

namespace ElveTec.DXLib
{
    /// <summary>
    /// Custom exception
    /// </summary>
    public class DXLibException : Exception
    {
        /// <summary>
        /// Constructor of exception
        /// </summary>
        /// <param name="Message"></param>
        public DXLibException(string Message)
            : base(Message)
        {
        }

        /// <summary>
        /// Constructor of exception
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="Inner"></param>
        public DXLibException(string Message, Exception Inner)
            : base(Message, Inner)
        {
        }
        
    }
}
