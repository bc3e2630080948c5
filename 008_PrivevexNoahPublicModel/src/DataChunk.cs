/*
 * A piece of data held as a string and named by a Guid.
 */
using System;

namespace Privevex.Noah.Public.Model
{
    public class DataChunk
    {
        public Guid Id { get; set; }

        public string Data { get; set; }
    }
}
