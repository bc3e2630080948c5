using System;
using System.Runtime.Serialization;

namespace interop.NoahErrorDef
{
    /// <summary>
    /// An error of the Noah database layers with its error code. Serializable, so that it reaches
    /// a remoting client as it was thrown.
    /// </summary>
    [Serializable]
    public class NoahException : Exception
    {
        public ENOAHErrorCode ErrorCode { get; }

        public NoahException(ENOAHErrorCode errorCode)
            : base(errorCode.ToString())
        {
            ErrorCode = errorCode;
        }

        protected NoahException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ErrorCode = (ENOAHErrorCode)info.GetInt32(nameof(ErrorCode));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(ErrorCode), (int)ErrorCode);
        }
    }

    /// <summary>
    /// A data object could not be read from the database.
    /// </summary>
    [Serializable]
    public class NoahDatabaseReadErrorException : NoahException
    {
        public NoahDatabaseReadErrorException()
            : base(ENOAHErrorCode.NOAH_ERROR_DATABASE_READ)
        {
        }

        protected NoahDatabaseReadErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// A data object could not be written to the database.
    /// </summary>
    [Serializable]
    public class NoahDatabaseWriteErrorException : NoahException
    {
        public NoahDatabaseWriteErrorException()
            : base(ENOAHErrorCode.NOAH_ERROR_DATABASE_WRITE)
        {
        }

        protected NoahDatabaseWriteErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
