namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Used for the publisher-event-pattern. Indicates the type of data, this event is for.
    /// </summary>
    public enum AudiogramTestDataType
    {
        /// <summary>
        /// Stimulidata for right ear e.g. PureTone - Speech.
        /// </summary>
        StimuliDataRight,
        /// <summary>
        /// Maskingdata for right ear e.g. Narrowband or Speech.
        /// </summary>
        MaskingDataRight,
        /// <summary>
        /// Stimulidata for left ear e.g. PureTone - Speech.
        /// </summary>
        StimuliDataLeft,
        /// <summary>
        /// Maskingdata for left ear e.g. Narrowband or Speech.
        /// </summary>
        MaskingDataLeft,
        /// <summary>
        /// no Stimuli or Maskingtype, e.g. save data, show comment.
        /// </summary>
        None
    }

    /// <summary>
    /// Used for the publisher-event-pattern. Indicates the type of data, this event is for. Indicates also whether it is bone or noise or pure-tone.
    /// </summary>
    public enum AudiogramTestDataTypeIntern
    {
        /// <summary>
        /// Stimulidata for bone conduction.
        /// </summary>
        StimuliData,
        /// <summary>
        /// Stimulidata for narrowband noise.
        /// </summary>
        MaskingData
    }

    /// <summary>
    /// Used for the publisher-event-pattern. Indicates the type of action, that should be handled by the OtometrieLib. This refers to automatic audiometry, manual audiometry and speech.
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Puretone or manual or predefined test.
        /// </summary>
        PureTone,
        /// <summary>
        /// Speech test. No fix layout for output. 
        /// </summary>
        Speech,
        /// <summary>
        /// Not defined at the moment.
        /// </summary>
        None
    }
}
