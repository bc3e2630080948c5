using System;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Print part of the database-wide audiogram configuration (AudiogramCnfGlobal); it is
    /// serialised with it.
    /// </summary>
    [Serializable]
    public class AudiogramPrintCnf
    {
    }
}
