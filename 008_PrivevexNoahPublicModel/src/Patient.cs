/*
 * A patient by numeric id and by Guid, with first and last names and a birth date that may be
 * null.
 */
using System;

namespace Privevex.Noah.Public.Model
{
    public class Patient
    {
        public int Id { get; set; }

        public Guid PatientGuid { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public DateTime? BirthDate { get; set; }
    }
}
