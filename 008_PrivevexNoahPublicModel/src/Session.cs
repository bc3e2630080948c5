/*
 * A patient's session, with its id and its creation time.
 */
using System;

namespace Privevex.Noah.Public.Model
{
    public class Session
    {
        public int Id { get; set; }

        public int PatientId { get; set; }

        public DateTime CreateDate { get; set; }
    }
}
