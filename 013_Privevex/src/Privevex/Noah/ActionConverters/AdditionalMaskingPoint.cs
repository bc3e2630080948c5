namespace Privevex.Noah.ActionConverters
{
    /// <summary>
    /// Represents the additional masking point of a speech measurement
    /// </summary>
    internal class AdditionalMaskingPoint
    {
        /// <summary>
        /// AdditionalMaskingPoint Stimulus level element
        /// </summary>
        public string AdditionalStimulusLevel { get; set; }

        /// <summary>
        /// AdditionalMaskingPoint Masking level element
        /// </summary>
        public string AdditionalMaskingLevel { get; set; }

        /// <summary>
        /// AdditionalMaskingPointStatus element
        /// </summary>
        public string AdditionalMaskingPointStatus { get; set; }
    }
}
