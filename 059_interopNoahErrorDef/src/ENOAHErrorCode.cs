namespace interop.NoahErrorDef
{
    /// <summary>
    /// The error codes that the Noah database layers report through NoahException.
    /// </summary>
    public enum ENOAHErrorCode
    {
        NOAH_ERROR_NONE = 0,
        NOAH_ERROR_NOT_CONNECTED,
        NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER,
        NOAH_ERROR_NO_ACCESSRIGHTS_FOR_MANID,
        NOAH_ERROR_NO_PATIENTS,
        NOAH_ERROR_DATABASE_READ,
        NOAH_ERROR_DATABASE_WRITE
    }
}
