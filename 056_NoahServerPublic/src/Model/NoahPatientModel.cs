using System;

namespace NoahServerPublic.Model
{
  /// <summary>
  /// A patient as the mobile services carry it; dates as MobileUtility writes them.
  /// </summary>
  public class NoahPatientModel
  {
    public int Id { get; set; }

    public Guid PatientGuid { get; set; }

    public string PatientNo { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string BirthDate { get; set; }

    public int Sex { get; set; }

    public string CreateDate { get; set; }
  }
}
