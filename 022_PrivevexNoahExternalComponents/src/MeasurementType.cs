/*
 * Small enums that choose the measurement kind, underlay templates, speech view, simple test type
 * and transducer. All have implicit values from 0, so each default is the first member, such as
 * PureTone, None, Table or AC.
 */
using System.Xml.Serialization;

namespace Privevex.Noah.ExternalComponents
{
    public enum MeasurementType
    {
        PureTone, 
        Speech
    }

    public enum SpeechUnderlayTemplateType
    {
        None, 
        TemplateA, 
        TemplateB, 
        TemplateC, 
        TemplateD
    }

    public enum ToneUnderlayTemplateType
    {
        None, 
        SeverityOfLoss, 
        SpeechSpectrum, 
        AudibilityIndex
    }

    public enum SpeechVisibilityMode
    {
        Table, 
        Graph
    }

    public enum ViewType
    {
        Detail, //for Speech - Table
        Mixed  //for Speech - Graph
    }

    public enum SimpleTestType
    {
        None,
        THR,
        MCL,
        UCL,
        DL,
        SRT
    }

    public enum SignalTransducerType
    {
        AC, BC, SF, IP
    }
}
