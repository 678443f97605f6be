using System;

namespace ZennoRix.Communication
{
    /// <summary>
    /// Base of every exception in this file, so a single catch of CommException also catches all
    /// the more specific ones below.
    /// </summary>
    public class CommException : Exception
    {
        /*
         * Constructor (despite limits specifications, Exception's can
         * have uninitialized input arguments (default 0/null will be set)
         */
        public CommException() 
        {
            // Constructor of Exception class will automatically
            // fill all the necessary data
        }

        /// <summary>
        /// This is the only constructor here that sets a message. The subclasses cannot pass one,
        /// so their Message stays the default text supplied by Exception.
        /// </summary>
        public CommException(String a_message)
            : base(a_message)
        {
            // Constructor of Exception class will automatically
            // fill all the necessary data
        }
    }

    /*******************************************************************/

    public class CommTimeoutException : CommException
    {
        /// <summary>
        /// Carries no data beyond its type, so callers tell failures apart by catching the class
        /// rather than by reading Message.
        /// </summary>
        public CommTimeoutException()
            : base()
        {
            // Constructor of Exception class will automatically
            // fill all the necessary data
        }
    }

    /*******************************************************************/

    public class CommInvalidAnswerException : CommException
    {
        public CommInvalidAnswerException()
            : base()
        {
            // Constructor of Exception class will automatically
            // fill all the necessary data
        }
    }

    /*******************************************************************/

    public class CommClosedException : CommException
    {
        public CommClosedException()
            : base()
        {
            // Constructor of Exception class will automatically
            // fill all the necessary data
        }
    }

    /*******************************************************************/

    public class CommDiscoverException : CommException
    {
        public CommDiscoverException()
            : base()
        {
            // Constructor of Exception class will automatically
            // fill all the necessary data
        }
    }

    /*******************************************************************/

    public class CommRutimeErrException : CommException
    {
        public CommRutimeErrException()
            : base()
        {
            // Constructor of Exception class will automatically
            // fill all the necessary data
        }
    }

}
