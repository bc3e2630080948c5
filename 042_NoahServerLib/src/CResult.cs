using System;

namespace NoahServerLib
{
    /// <summary>
    /// The result of an operation of the server: succeeded, or the message of what failed.
    /// </summary>
    [Serializable]
    public class CResult
    {
        public bool Succeeded { get; set; } = true;

        public string Message { get; set; } = "";

        public override string ToString()
        {
            return Succeeded ? "OK" : Message;
        }
    }
}
