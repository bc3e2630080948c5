/*
 * Plain enums for patient gender, ear side, masking state, error kinds and the names of patient
 * fields. GenderEnum, Ear and ErrorType start at 0, so their default values are Unknown, None and
 * GenericException.
 */
using System;
using System.Xml.Serialization;

namespace Privevex.Noah.ExternalComponents
{
    
    public enum GenderEnum
    {
        Unknown = 0, 
        Male = 1, 
        Female = 2
    }

    public enum Ear
    {
        None,
        Left,
        Right,
        Binaural
    }


    /// <summary>
    /// Masked is 0, so an unset Masking value reads as Masked, not Unmasked.
    /// </summary>
    public enum Masking
    {
        Masked = 0,
        Unmasked = 1
    }

    public enum ErrorType
    {
        GenericException,
        ErrorSaveConfiguration,
        ErrorLoadingImage,
        ErrorPrinting,
        ModuleOfSameTypeRunning,
        TooManyMeasurements
    }

    /// <summary>
    /// None is -1, so Id is 0 and WorkTelephone is 29, which puts Selection at 30.
    /// </summary>
    public enum PatientMemberName
    {
        None = -1,
        Id,
        Address1,
        Address2,
        Address3,
        BirthDate,
        City,
        Country,
        CreateDate,
        CreatedBy,
        Email,
        FirstName,
        Gender,
        Guid,
        HomeTelephone,
        Insurance1,
        Insurance2,
        LastName,
        MiddleName,
        MobileTelephone,
        Number,
        Other1,
        Other2,
        Physician,
        PostalCode,
        Province,
        Referral,
        Salutation,
        SSNumber,
        Title,
        WorkTelephone,
        // The "no member" entry of the print field pickers; last, so no value above moves.
        Selection
    }

    /// <summary>
    /// Names and values match PatientMemberName from Id through WorkTelephone, so casting a value
    /// between the two keeps the same field. This enum has no Selection, so casting 30 yields a
    /// value with no name.
    /// </summary>
    public enum PatientObjectMemberName
    {
        None = -1,

        Id,
        Address1,
        Address2,
        Address3,
        BirthDate,
        City,
        Country,
        CreateDate,
        CreatedBy,
        Email,
        FirstName,
        Gender,
        Guid,
        HomeTelephone,
        Insurance1,
        Insurance2,
        LastName,
        MiddleName,
        MobileTelephone,
        Number,
        Other1,
        Other2,
        Physician,
        PostalCode,
        Province,
        Referral,
        Salutation,
        SSNumber,
        Title,
        WorkTelephone
    }

}
