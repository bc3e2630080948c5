using System;

namespace NoahServerPublic.Model
{
  /// <summary>
  /// An action as the mobile services carry it, with the patient it belongs to; dates as
  /// MobileUtility writes them.
  /// </summary>
  public class NoahActionModel
  {
    public int PatientId { get; set; }

    public Guid PatientGuid { get; set; }

    public int Id { get; set; }

    public Guid ActionGuid { get; set; }

    public int SessionId { get; set; }

    public int DataTypeCode { get; set; }

    public int DataFormat { get; set; }

    public string Description { get; set; }

    public string CreateDate { get; set; }

    public string LastModifiedDate { get; set; }
  }
}
