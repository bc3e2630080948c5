using System;

namespace Privevex.Noah.BusinessAPI
{
    /// <summary>
    /// A request of the business API to the server: the command and its arguments. The server
    /// leaves its answer in the wrapper's place.
    /// </summary>
    [Serializable]
    public class NoahDataWrapper
    {
        public string Command;
        public object[] Arguments;

        public override string ToString()
        {
            return Command;
        }
    }
}
