/*
 * Converts a serialized XML record from the REM 500 data standard into the 501 standard and
 * returns the 501 XML as bytes. Convert deserializes the input, passes the object graph to
 * MapRem500To501, and serializes what comes back. MapRem500To501 builds the 501 real-ear data
 * section by section through helpers that copy measurement points field by field and translate
 * enum values case by case, with unlisted values falling to an Undefined or Unknown member. Aided
 * curves take their insertion gains from the insertion response at the same index and their target
 * curve by matching signal level. The class holds no fields, so calls do not affect one another,
 * and any failure is logged and yields null instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard501;
using log4net;

namespace NoahActionConverters.RemHit
{
    class ConvertRem500To501
    {
        /// <summary>
        /// Returns the 501 XML bytes, or null when deserializing, mapping or serializing throws. No
        /// exception leaves this method, so callers must treat null as a failed conversion.
        /// </summary>
        internal byte[] Convert(byte[] publicData)
        {
            // Stays null unless every step below completes, so a failure at any point returns
            // null.
            byte[] retData = null;
            try
            {
                // Serializer for the 500 schema types. The input must be XML whose root this type
                // accepts, otherwise Deserialize throws and the catch below takes over.
                var serializer500 = new XmlSerializer(typeof(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.PRIVEVEXRemStandard));
                object preSaveData = null;
                // A null publicData makes the MemoryStream constructor throw, which also ends in
                // the catch and a null result.
                using (var reader = new MemoryStream(publicData))
                {
                    var xmlreader = XmlReader.Create(reader);
                    preSaveData = serializer500.Deserialize(xmlreader);
                    // The cast cannot fail once Deserialize succeeds, because the serializer was
                    // built for exactly this type.
                    var rem501Data = MapRem500To501((Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.PRIVEVEXRemStandard)preSaveData);
                    var serializer501 = new XmlSerializer(typeof(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard501.PRIVEVEXRemStandard));
                    using (var strWriter = new MemoryStream())
                    {
                        serializer501.Serialize(strWriter, rem501Data);
                        // ToArray copies only the bytes written so far, not the stream's whole
                        // internal buffer.
                        retData = strWriter.ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so control falls through to return the
                // still-null retData.
                Log.log.ErrorFormat("Failed to convert the REMHIT standard", e);
            }

            return retData;
        }

        /// <summary>
        /// Builds the 501 object from the 500 object. RealEarData must be non-null because it is
        /// dereferenced without a check, and a null would throw into Convert's catch.
        /// </summary>
        private PRIVEVEXRemStandard MapRem500To501(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.PRIVEVEXRemStandard remData500)
        {
            var mapped = new PRIVEVEXRemStandard();
            // Both values are fixed here and are not read from the input record.
            mapped.ConvertedFromDataStandard = "500";
            mapped.Version = "501";
            mapped.ValidatedByNOAH = remData500.ValidatedByNOAH;
            // The Specified flag travels with its value, so a ValidatedByNOAH marked absent in 500
            // stays marked absent in 501.
            mapped.ValidatedByNOAHSpecified = remData500.ValidatedByNOAHSpecified;
            mapped.PrivateREM = remData500.PrivateREM;
            // The 501 real-ear section is created even when every 500 section is empty.
            mapped.RealEarData = new PRIVEVEXRemStandardRealEarData();
            if (remData500.RealEarData.RealEarUnaidedResponse != null)
            {
                mapped.RealEarData.Unaided = GetUnAidedMeasurements(remData500.RealEarData.RealEarUnaidedResponse);
            }
            // Aided is set whether or not the source has aided data, unlike the sections below.
            // GetAidedMeasurements copes with null aided, target and insertion arrays itself.
            mapped.RealEarData.Aided = GetAidedMeasurements(remData500.RealEarData.RealEarAidedResponse, remData500.RealEarData.Targets, remData500.RealEarData.RealEarInsertionResponse);
            // The remaining sections are filled only when their 500 source exists; otherwise the
            // 501 property keeps its default.
            if (remData500.RealEarData.InputOutputMeasurement != null)
            {
                mapped.RealEarData.InputOutput = GetInputOutputMeasurements(remData500.RealEarData.InputOutputMeasurement);
            }
            if (remData500.RealEarData.RealEarOccludedResponse != null)
            {
                mapped.RealEarData.Occluded = GetOccluded(remData500.RealEarData.RealEarOccludedResponse);
            }
            if (remData500.RealEarData.OcclusionMeasurement != null)
            {
                mapped.RealEarData.OcclusionMeasurement = GetOccludedMeasurments(remData500.RealEarData.OcclusionMeasurement);
            }

            return mapped;
        }

        /// <summary>
        /// Converts the single occluded response. Its Point array must be non-null, because
        /// GetMeasurementsPointsPercentile iterates it directly.
        /// </summary>
        private OccludedMeasurement GetOccluded(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FrequencyMeasurement realEarOccludedResponse)
        {
            var occ501 = new OccludedMeasurement()
            {
                MeasurementConditions = GetMeasurementConditions(realEarOccludedResponse.MeasurementConditions),
                Points = GetMeasurementsPointsPercentile(realEarOccludedResponse.Point)
            };
            return occ501;
        }

        /// <summary>
        /// Produces one 501 entry per 500 occlusion effect, in the same order. The REUR curve
        /// becomes Open and the REOR curve becomes Occluded, and both point arrays must be
        /// non-null.
        /// </summary>
        private OcclusionEffects[] GetOccludedMeasurments(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.OcclusionEffects[] occlusionMeasurement)
        {
            var points = new List<OcclusionEffects>();
            foreach (var effect in occlusionMeasurement)
            {
                var newEffect = new OcclusionEffects();
                newEffect.MeasurementConditions = GetMeasurementConditions(effect.MeasurementConditions);
                newEffect.Open = GetMeasurementPointIO(effect.REUR);
                newEffect.Occluded = GetMeasurementPointIO(effect.REOR);
                points.Add(newEffect);
            }
            // An empty input array yields an empty output array, not null.
            return points.ToArray();
        }

        /// <summary>
        /// Produces one 501 measurement per 500 input/output measurement, in order, each with its
        /// conditions and its point list. A null Point array in any entry throws.
        /// </summary>
        private InputOutputMeasurement[] GetInputOutputMeasurements(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.InputOutputMeasurement[] inputOutputMeasurement)
        {
            List<InputOutputMeasurement> points = new List<InputOutputMeasurement>();
            foreach (var io in inputOutputMeasurement)
            {
                var new501IO = new InputOutputMeasurement();
                new501IO.MeasurementConditions = GetMeasurementConditions(io.MeasurementConditions);
                new501IO.Points = GetInputOutputPoints(io.Point);
                points.Add(new501IO);
            }

            return points.ToArray();
        }

        /// <summary>
        /// Builds the aided section with one FrequencyMeasurementAided per aided response. Each one
        /// is paired with the insertion response at the same index and with the target curve whose
        /// signal level equals its own.
        /// </summary>
        private AidedMeasurement GetAidedMeasurements(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FrequencyMeasurement[] realEarAidedResponse, Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FullTargetCurve[] targets, Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FrequencyMeasurement[] insertionResponse)
        {
            var measurement = new AidedMeasurement();
            List<FrequencyMeasurementAided> points = new List<FrequencyMeasurementAided>();
            // Starting from an empty list lets the target lookup below run without a null check
            // when targets is null.
            List<Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FullTargetCurve> tgts = new List<Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FullTargetCurve>();
            if (targets != null)
            {
                 tgts = new List<Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FullTargetCurve>(targets);
            }
            // With no aided responses, measurement.Aided is never assigned, and the returned
            // object carries only its defaults.
            if (realEarAidedResponse != null)
            {
                foreach (var freq in realEarAidedResponse)
                {
                    var frequency = new FrequencyMeasurementAided();


                    // GetMeasurementConditions never returns null, so the SignalLevelSpecified
                    // test below cannot fail on a missing conditions object. When the 500 curve
                    // has no conditions, the flag keeps the 501 type's default.
                    frequency.MeasurementConditions = GetMeasurementConditions(freq.MeasurementConditions);
                    // Points are taken from the aided response's own points whenever it has
                    // any; otherwise Points is left unset.
                    if (freq.Point != null)
                    {
                        // points.Count equals the index of the current aided curve, and
                        // ElementAtOrDefault yields null past the end of the insertion array. For
                        // example, three aided curves and two insertion responses leave the third
                        // curve without insertion gains.
                        frequency.Points = GetMeasurementInsertionGain(freq.Point, insertionResponse?.ElementAtOrDefault(points.Count));
                    }
                    // A target is looked up only when the aided curve states a signal level and at
                    // least one target exists.
                    if (frequency.MeasurementConditions.SignalLevelSpecified && tgts.Count > 0)
                    {
                        // Find returns the first target in list order whose level is equal, so
                        // with two targets at level 65 the earlier one wins. No match leaves
                        // Targets unset.
                        Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FullTargetCurve target = tgts.Find(e => e.SignalLevel == frequency.MeasurementConditions.SignalLevel);
                        if (target != null)
                            frequency.Targets = GetTargets(target);
                    }

                    // The add comes after the insertion lookup, so the count used there is this
                    // curve's index and not the next one's.
                    points.Add(frequency);
                }
                measurement.Aided = points.ToArray();
            }
            return measurement;
        }

        /// <summary>
        /// Requires a non-null Point array. Conditions may be null and then yield a default
        /// conditions object.
        /// </summary>
        private UnaidedMeasurement GetUnAidedMeasurements(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FrequencyMeasurement realEarUnaidedResponse)
        {
            return new UnaidedMeasurement()
            {
                MeasurementConditions = GetMeasurementConditions(realEarUnaidedResponse.MeasurementConditions),
                Points = GetMeasurementsPointsPercentile(realEarUnaidedResponse.Point)
            };
        }

        /// <summary>
        /// Combines the target's conditions with its point list. target.Target must be non-null, or
        /// GetTargetPoints throws.
        /// </summary>
        private TargetCurve GetTargets(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FullTargetCurve target)
        {
            var fullt = new TargetCurve()
            {
                TargetConditions = GetTargetConditions(target),
                Target = GetTargetPoints(target.Target)
            };

            return fullt;
        }

        /// <summary>
        /// Frequencies are copied unchanged, and each TargetGain becomes an InsertionGain marked
        /// specified, so every target point serializes its gain.
        /// </summary>
        private TargetPoint[] GetTargetPoints(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.TargetPoint[] target)
        {

            List<TargetPoint> points = new List<TargetPoint>();
            foreach (var tg in target)
            {
                var newTarget = new TargetPoint();
                newTarget.Frequency = tg.TargetFrequency;
                newTarget.InsertionGain = tg.TargetGain;
                newTarget.InsertionGainSpecified = true;
                points.Add(newTarget);
            }

            return points.ToArray();
        }

        /// <summary>
        /// Copies frequency, input and output of each point one to one; the output has the same
        /// length and order as the input points. The insertion response of the same aided curve
        /// (the 500 record has one per aided curve, in the same order) gives each point at its
        /// position its insertion gain.
        /// </summary>
        private MeasurementPointInsertionGain[] GetMeasurementInsertionGain(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FrequencyMeasurementPoint[] points, Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FrequencyMeasurement insertionResponse)
        {

            // When there is no insertion response, or it has no points, the gain array is empty
            // and no point receives an insertion gain.
            decimal[] insertionGain = insertionResponse?.Point != null ? GetInsertionGain(insertionResponse) : new decimal[0];
            List<MeasurementPointInsertionGain> gainPoints = new List<MeasurementPointInsertionGain>();
            foreach (var point in points)
            {
                var newPoint = new MeasurementPointInsertionGain();
                newPoint.Frequency = point.Frequency;
                newPoint.Input = point.Input;
                newPoint.Output = point.Output;
                // Gains pair with points by position, not by frequency. With four points and two
                // gains, the first two points get gains and the last two stay unspecified; surplus
                // gains are ignored.
                if (gainPoints.Count < insertionGain.Length)
                {
                    // gainPoints.Count is this point's index, because the point is added only
                    // after this step.
                    newPoint.InsertionGain = insertionGain[gainPoints.Count];
                    newPoint.InsertionGainSpecified = true;
                }
                gainPoints.Add(newPoint);
            }
            return gainPoints.ToArray();
        }

        /// <summary>
        /// Computes each point's gain as output minus input, in the insertion response's point
        /// order. For example, output 85 and input 60 give a gain of 25.
        /// </summary>
        private decimal[] GetInsertionGain(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FrequencyMeasurement insertionResponse)
        {
            List<decimal> gain = new List<decimal>();
            foreach (var point in insertionResponse.Point)
            {
                var gn = point.Output - point.Input;
                gain.Add(gn);
            }
            return gain.ToArray();
        }

        /// <summary>
        /// Copies only Input and Output, so no frequency reaches the 501 point on this path. A null
        /// array throws.
        /// </summary>
        private InputOutputMeasurementPoint[] GetInputOutputPoints(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.InputOutputPoint[] point)
        {
            var points = new List<InputOutputMeasurementPoint>();
            foreach (var pt in point)
            {
                var new501point = new InputOutputMeasurementPoint();
                new501point.Input = pt.Input;
                new501point.Output = pt.Output;
                points.Add(new501point);
            }
            return points.ToArray();
        }

        /// <summary>
        /// Copies frequency, input and output for each point of one curve, keeping the order. A
        /// null array throws.
        /// </summary>
        private MeasurementPointIO[] GetMeasurementPointIO(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FrequencyMeasurementPoint[] reur)
        {
            var points = new List<MeasurementPointIO>();
            foreach (var freq in reur)
            {
                var new501point = new MeasurementPointIO();
                new501point.Frequency = freq.Frequency;
                new501point.Input = freq.Input;
                new501point.Output = freq.Output;
                points.Add(new501point);
            }
            return points.ToArray();
        }


        /// <summary>
        /// Performs the same three-field copy as GetMeasurementPointIO, but into the percentile
        /// point type; no other field is set.
        /// </summary>
        private MeasurementPointPercentile[] GetMeasurementsPointsPercentile(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FrequencyMeasurementPoint[] point)
        {
            var fms = new List<MeasurementPointPercentile>();
            foreach (var freq in point)
            {
                var new501point = new MeasurementPointPercentile();
                new501point.Frequency = freq.Frequency;
                new501point.Input = freq.Input;
                new501point.Output = freq.Output;
                fms.Add(new501point);
            }

            return fms.ToArray();
        }

        /// <summary>
        /// Copies the target metadata. The 500 ManufacturersCode feeds the 501 ManufacturerCode,
        /// enums pass through the mappers below, and each optional value keeps its Specified flag.
        /// </summary>
        private TargetConditions GetTargetConditions(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FullTargetCurve fullTargetCurve)
        {

            var cond = new TargetConditions()
            {
                CouplerType = GetCouplerType(fullTargetCurve.CouplerType),
                DeviceTypeCode = fullTargetCurve.DeviceTypeCode,
                ManufacturerCode = fullTargetCurve.ManufacturersCode,
                FittingRule = GetFittingRule(fullTargetCurve.FittingRule),
                HearingInstrumentType = GetHearingInstrumentType(fullTargetCurve.HearingInstrumentType),
                HearingInstrumentTypeSpecified = fullTargetCurve.HearingInstrumentTypeSpecified,
                ReserveGain = fullTargetCurve.ReserveGain,
                ReserveGainSpecified = fullTargetCurve.ReserveGainSpecified,
                RuleName = fullTargetCurve.RuleName,
                SignalLevel = fullTargetCurve.SignalLevel,
                SignalLevelSpecified = fullTargetCurve.SignalLevelSpecified,
                VentCanalDiameter = fullTargetCurve.VentCanalDiameter,
                VentCanalDiameterSpecified = fullTargetCurve.VentCanalDiameterSpecified,
                VentCanalLength = fullTargetCurve.VentCanalLength,
                VentCanalLengthSpecified = fullTargetCurve.VentCanalLengthSpecified
            };

            return cond;
        }



        /// <summary>
        /// A null input yields a fresh conditions object with the 501 type's defaults, so callers
        /// always receive a non-null result.
        /// </summary>
        private MeasurementConditions GetMeasurementConditions(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementConditions measurementConditions)
        {
            var myMeasurementCond = new MeasurementConditions();
            if (measurementConditions != null)
            {
                myMeasurementCond.ManufacturerCode = measurementConditions.ManufacturerCode;
                // The 500 field DevTypeCode supplies the 501 DeviceTypeCode.
                myMeasurementCond.DeviceTypeCode = measurementConditions.DevTypeCode;
                myMeasurementCond.SignalType = GetSignalType(measurementConditions.SignalType);
                myMeasurementCond.SignalOutput = GetSignalOutput(measurementConditions.SignalOutput);
                myMeasurementCond.SignalLevel = measurementConditions.SignalLevel;
                myMeasurementCond.SignalLevelSpecified = measurementConditions.SignalLevelSpecified;
                myMeasurementCond.SignalFrequency = measurementConditions.SignalFrequency;
                myMeasurementCond.UseRealEarCoupler = measurementConditions.UseRealEarCoupler;
                // The mode value and its Specified flag are copied separately, so a mapped value
                // is set even when the flag marks the mode as absent.
                myMeasurementCond.MeasurementMode = GetMeasurementmode(measurementConditions.MeasurementMode);
                myMeasurementCond.MeasurementModeSpecified = measurementConditions.MeasurementModeSpecified;
                myMeasurementCond.MeasurementIdentification = GetMeasurementIdentification(measurementConditions.MeasurementIdentification);
            }
            return myMeasurementCond;
        }

        /// <summary>
        /// Translates name for name, and any 500 value without a case becomes Undefined.
        /// </summary>
        private MeasurementIdentification GetMeasurementIdentification(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementIdentification measurementIdentification)
        {
            // This initial default is always overwritten, because every path through the switch
            // assigns m.
            MeasurementIdentification m = default(MeasurementIdentification);
            switch (measurementIdentification)
            {
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementIdentification.Audiometry:
                    m = MeasurementIdentification.Audiometry;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementIdentification.UnaidedResponse:
                    m = MeasurementIdentification.UnaidedResponse;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementIdentification.OccludedResponse:
                    m = MeasurementIdentification.OccludedResponse;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementIdentification.InsertionResponseCompensated:
                    m = MeasurementIdentification.InsertionResponseCompensated;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementIdentification.AidedResponse:
                    m = MeasurementIdentification.AidedResponse;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementIdentification.InputOutput:
                    m = MeasurementIdentification.InputOutput;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementIdentification.HarmonicDistortion:
                    m = MeasurementIdentification.HarmonicDistortion;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementIdentification.OcclusionEffect:
                    m = MeasurementIdentification.OcclusionEffect;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementIdentification.RealEarToCouplerDifference:
                    m = MeasurementIdentification.RealEarToCouplerDifference;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementIdentification.XSPL90:
                    m = MeasurementIdentification.XSPL90;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementIdentification.FrequencyResponse:
                    m = MeasurementIdentification.FrequencyResponse;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementIdentification.InsertionResponseUncompensated:
                    m = MeasurementIdentification.InsertionResponseUncompensated;
                    break;
                default:
                    m = MeasurementIdentification.Undefined;
                    break;
            }

            return m;
        }

        /// <summary>
        /// Sweep, FastFourierTransform, TimeMeasurement and Battery map by name; any other value
        /// ends as Undefined.
        /// </summary>
        private MeasurementMode GetMeasurementmode(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementMode measurementMode)
        {
            MeasurementMode m = MeasurementMode.Undefined;
            switch (measurementMode)
            {
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementMode.Sweep:
                    m = MeasurementMode.Sweep;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementMode.FastFourierTransform:
                    m = MeasurementMode.FastFourierTransform;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementMode.TimeMeasurement:
                    m = MeasurementMode.TimeMeasurement;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.MeasurementMode.Battery:
                    m = MeasurementMode.Battery;
                    break;
                default:
                    m = MeasurementMode.Undefined;
                    break;
            }
            return m;
        }

        /// <summary>
        /// Seven output types map by name, and any other value gives Undefined.
        /// </summary>
        private SignalOutputType GetSignalOutput(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalOutputType signalOutput)
        {
            SignalOutputType m = SignalOutputType.Undefined;
            switch (signalOutput)
            {
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalOutputType.InternalBox:
                    m = SignalOutputType.InternalBox;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalOutputType.ExternalBox:
                    m = SignalOutputType.ExternalBox;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalOutputType.FreeField:
                    m = SignalOutputType.FreeField;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalOutputType.InternalBoxCoil:
                    m = SignalOutputType.InternalBoxCoil;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalOutputType.ExternalBoxCoil:
                    m = SignalOutputType.ExternalBoxCoil;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalOutputType.FreeFieldInductionCoil:
                    m = SignalOutputType.FreeFieldInductionCoil;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalOutputType.AirConduction:
                    m = SignalOutputType.AirConduction;
                    break;
                default:
                    m = SignalOutputType.Undefined;
                    break;
            }
            return m;
        }

        /// <summary>
        /// Seven signal types map by name, and any other value gives Undefined.
        /// </summary>
        private SignalType GetSignalType(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalType signalType)
        {
            SignalType m = SignalType.Undefined;
            switch (signalType)
            {
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalType.NarrNoise:
                    m = SignalType.NarrNoise;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalType.PinkNoise:
                    m = SignalType.PinkNoise;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalType.SpeechNoise:
                    m = SignalType.SpeechNoise;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalType.Tone:
                    m = SignalType.Tone;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalType.Warble:
                    m = SignalType.Warble;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalType.TwoTone:
                    m = SignalType.TwoTone;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.SignalType.WhiteNoise:
                    m = SignalType.WhiteNoise;
                    break;
                default:
                    m = SignalType.Undefined;
                    break;
            }
            return m;
        }

        /// <summary>
        /// BTE and ITC keep their names, MITC maps to MC and Body maps to BodyWorn. Every other 500
        /// value becomes Unknown.
        /// </summary>
        private HearingInstrumentType GetHearingInstrumentType(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.HearingInstrumentType hearingInstrumentType)
        {
            HearingInstrumentType m = HearingInstrumentType.Unknown;
            switch (hearingInstrumentType)
            {
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.HearingInstrumentType.BTE:
                    m = HearingInstrumentType.BTE;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.HearingInstrumentType.ITC:
                    m = HearingInstrumentType.ITC;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.HearingInstrumentType.MITC:
                    m = HearingInstrumentType.MC;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.HearingInstrumentType.Body:
                    m = HearingInstrumentType.BodyWorn;
                    break;
                default:
                    m = HearingInstrumentType.Unknown;
                    break;
            }
            return m;
        }

        /// <summary>
        /// Eleven rules carry over by name, and any rule without a case becomes Undefined.
        /// </summary>
        private FittingRule GetFittingRule(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FittingRule fittingRule)
        {
            FittingRule f = FittingRule.Undefined;
            switch (fittingRule)
            {
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FittingRule.POGO:
                    f = FittingRule.POGO;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FittingRule.POGOII:
                    f = FittingRule.POGOII;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FittingRule.NAL:
                    f = FittingRule.NAL;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FittingRule.NALProf:
                    f = FittingRule.NALProf;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FittingRule.Berger:
                    f = FittingRule.Berger;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FittingRule.HalfGain:
                    f = FittingRule.HalfGain;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FittingRule.ThirdGain:
                    f = FittingRule.ThirdGain;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FittingRule.DSL:
                    f = FittingRule.DSL;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FittingRule.LIBBY:
                    f = FittingRule.LIBBY;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FittingRule.Byrne:
                    f = FittingRule.Byrne;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.FittingRule.CoxMSU:
                    f = FittingRule.CoxMSU;
                    break;
                default:
                    f = FittingRule.Undefined;
                    break;
            }
            return f;
        }

        /// <summary>
        /// Five coupler types carry over by name, and any other value becomes Undefined.
        /// </summary>
        private CouplerType GetCouplerType(Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.CouplerType couplerType)
        {
            CouplerType m = CouplerType.Undefined;

            switch (couplerType)
            {
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.CouplerType.RealEar:
                    m = CouplerType.RealEar;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.CouplerType.Coupler711:
                    m = CouplerType.Coupler711;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.CouplerType.Coupler2cc:
                    m = CouplerType.Coupler2cc;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.CouplerType.FreiburgerConicalCoupler:
                    m = CouplerType.FreiburgerConicalCoupler;
                    break;
                case Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500.CouplerType.FreiburgerConicalChildrenCoupler:
                    m = CouplerType.FreiburgerConicalChildrenCoupler;
                    break;
                default:
                    m = CouplerType.Undefined;
                    break;
            }
            return m;
        }
    }
}
