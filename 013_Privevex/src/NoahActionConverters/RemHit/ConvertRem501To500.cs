/*
 * Converts a real-ear measurement record from the 5.01 XML schema to the 5.00 schema. Convert
 * deserializes the incoming bytes into the 5.01 object graph, MapRem501To500 builds a new 5.00
 * root, and that root is serialized back to bytes. The mapper fills each RealEarData section
 * through its own Get method, and those methods share helpers for point arrays, measurement
 * conditions and enum translations. Two sections are computed rather than copied: the insertion
 * response is worked out from the applied unaided gain and the aided points, and the coupler
 * difference subtracts coupler readings from ear readings at matching frequencies. Any exception
 * inside Convert's try block is logged and gives a null result, so callers must check for null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500;
using PRIVEVEXRemStandard500 = Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500;
using PRIVEVEXRemStandard501 = Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard501;
using log4net;

namespace NoahActionConverters.RemHit
{
    /// <summary>
    /// The class has no fields, so every call to Convert starts from scratch and leaves no state
    /// behind.
    /// </summary>
    internal class ConvertRem501To500
    {
        /// <summary>
        /// Takes the serialized 5.01 document and returns the 5.00 document as a byte array. It
        /// returns null when deserializing, mapping or serializing throws. A null input array makes
        /// the MemoryStream constructor throw, which is caught the same way and also yields null.
        /// </summary>
        internal byte[] Convert(byte[] publicData)
        {
            // This stays null unless every step in the try block succeeds, which is what makes
            // null the failure signal.
            byte[] data = null;
            // This serializer is bound to the 5.01 root type. The output uses a separate
            // serializer for the 5.00 type, created below.
            XmlSerializer publicXmlSerializer = new XmlSerializer(typeof(PRIVEVEXRemStandard501.PRIVEVEXRemStandard));
            object publicRemHit = null;
            try
            {
                using (MemoryStream memoryStream = new MemoryStream(publicData))
                {
                    // The reader feeds the in-memory stream to XmlSerializer. A document whose
                    // root does not match the 5.01 type makes Deserialize throw
                    // InvalidOperationException, which the catch below handles.
                    XmlReader reader = XmlReader.Create(memoryStream);
                    publicRemHit = publicXmlSerializer.Deserialize(reader);
                    // The cast matches the type the serializer was built for. The mapper only
                    // reads the 5.01 graph and returns a newly built 5.00 graph.
                    PRIVEVEXRemStandard500.PRIVEVEXRemStandard privateRemHit = MapRem501To500((PRIVEVEXRemStandard501.PRIVEVEXRemStandard)publicRemHit);
                    XmlSerializer privateXmlSerializer = new XmlSerializer(typeof(PRIVEVEXRemStandard500.PRIVEVEXRemStandard));
                    MemoryStream outStream = new MemoryStream();
                    privateXmlSerializer.Serialize(outStream, privateRemHit);
                    // ToArray copies every written byte whatever the stream position is, so no
                    // rewind is needed after Serialize.
                    data = outStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and the method falls through, so it returns the initial
                // null instead of rethrowing.
                LogService.log.ErrorFormat("mapRem501To500 failed", ex);
            }
            return data;
        }

        /// <summary>
        /// Builds the 5.00 root section by section. Each optional section of the 5.01 RealEarData
        /// is converted only when present, so absent sections stay null in the output. RealEarData
        /// itself is read without a check, so input without it throws and Convert returns null.
        /// </summary>
        private PRIVEVEXRemStandard500.PRIVEVEXRemStandard MapRem501To500(PRIVEVEXRemStandard501.PRIVEVEXRemStandard remData501)
        {
            PRIVEVEXRemStandard500.PRIVEVEXRemStandard remData = new PRIVEVEXRemStandard500.PRIVEVEXRemStandard();
            // Fixed provenance strings mark the output as converted from RemHit 5.01. They are set
            // here and are not taken from any field of the source.
            remData.ConvertedFromDataStandard = "RemHit v5.01";
            // PrivateREM is passed through by reference, with no conversion of its content.
            remData.PrivateREM = remData501.PrivateREM;
            remData.Version = "App: RemHit";
            remData.ValidatedByNOAH = remData501.ValidatedByNOAH;
            // The Specified flag is copied along with the value, because XmlSerializer writes
            // ValidatedByNOAH only when its Specified companion is true.
            remData.ValidatedByNOAHSpecified = remData501.ValidatedByNOAHSpecified;
            // Every mapper below assigns an out variable. Only the aided target curves reach
            // Targets.
            FullTargetCurve[] targetCurves = null;
            // This stays null unless an aided section is present and qualifies for target
            // extraction.
            FullTargetCurve[] aidedTargetCurves = null;
            // RealEarData is always created, so the 5.00 output contains the element even when
            // every section is absent.
            remData.RealEarData = new PRIVEVEXRemStandardRealEarData();

            if (remData501.RealEarData.Unaided != null)
            {
                remData.RealEarData.RealEarUnaidedResponse = GetRealEarUnaidedResponse(remData501.RealEarData.Unaided, out targetCurves);
            }

            if (remData501.RealEarData.Occluded != null)
            {
                remData.RealEarData.RealEarOccludedResponse = GetRealEarOccludedResponse(remData501.RealEarData.Occluded, out targetCurves);
            }

            if (remData501.RealEarData.Aided != null)
            {
                // Every aided measurement is converted, including ones without points.
                // AppliedUnaided is not used here; only the insertion response below reads it.
                remData.RealEarData.RealEarAidedResponse = GetRealEarAidedResponses(remData501.RealEarData.Aided, out aidedTargetCurves);
            }

            if (remData501.RealEarData.InputOutput != null)
            {
                // At most five input-output measurements are carried over, as enforced inside
                // GetInputOutputMeasurements.
                remData.RealEarData.InputOutputMeasurement = GetInputOutputMeasurements(remData501.RealEarData.InputOutput, out targetCurves);
            }

            if (remData501.RealEarData.OcclusionMeasurement != null)
            {
                // Occlusion measurements are mapped one entry per source entry, and unlike
                // input-output there is no cap on how many.
                remData.RealEarData.OcclusionMeasurement = GetOcclusionMeasurements(remData501.RealEarData.OcclusionMeasurement, out targetCurves);
            }

            if (remData501.RealEarData.RECD != null)
            {
                // The 5.01 RECD section maps to RealEarCoupler, where its points become
                // ear-minus-coupler differences.
                remData.RealEarData.RealEarCoupler = GetRealEarCoupler(remData501.RealEarData.RECD, out targetCurves);
            }

            // The insertion response needs both the applied unaided curve and the aided curves.
            // The aided array must also be present, or no insertion response is built.
            if (remData501.RealEarData.Aided != null && remData501.RealEarData.Aided.AppliedUnaided != null && remData501.RealEarData.Aided.Aided != null)
            {
                // Produces one insertion entry per aided measurement, each worked out against the
                // same applied unaided curve.
                remData.RealEarData.RealEarInsertionResponse = GetRealEarInsertionResponse(remData501.RealEarData.Aided.AppliedUnaided, remData501.RealEarData.Aided.Aided);
            }
            
            //target curves
            remData.RealEarData.Targets = aidedTargetCurves;

            return remData;
        }

        /// <summary>
        /// Always returns a non-null object. Measurement conditions are mapped whenever recd is
        /// present. The RECD point array is filled only when both the ear and coupler curves exist,
        /// and otherwise stays null. The out parameter is always null.
        /// </summary>
        private PRIVEVEXRemStandard500.RealEarCouplerDifference GetRealEarCoupler(PRIVEVEXRemStandard501.RealEarCouplerDifference recd, out FullTargetCurve[] targetCurves)
        {
            PRIVEVEXRemStandard500.RealEarCouplerDifference recdRetObj = null;
            recdRetObj = new RealEarCouplerDifference();

            if (recd != null)
            {
                recdRetObj.MeasurementConditions = GetMeasurementsConditions(recd.MeasurementConditions);
                if (recd.Coupler != null && recd.Ear != null)
                {
                    FrequencyMeasurementPoint[] ear = GetMeasurements(recd.Ear);
                    FrequencyMeasurementPoint[] coupler = GetMeasurements(recd.Coupler);
                    // Both arrays are wrapped in lists so the difference helper can search the
                    // coupler points by frequency. Ear points without a matching coupler frequency
                    // are dropped there.
                    FrequencyMeasurementPoint[] recdPoints = GetEarCouplerDiff(new List<FrequencyMeasurementPoint>(ear), new List<FrequencyMeasurementPoint>(coupler));
                    recdRetObj.RECD = recdPoints;
                }
            }
            targetCurves = null;

            return recdRetObj;
        }

        /// <summary>
        /// Produces one 5.00 entry per 5.01 occlusion measurement, in the same order, even when an
        /// entry has no conditions or curves. The occluded curve becomes REOR and the open curve
        /// becomes REUR, and missing parts stay null. The array itself must be non-null, which the
        /// caller checks.
        /// </summary>
        private PRIVEVEXRemStandard500.OcclusionEffects[] GetOcclusionMeasurements(PRIVEVEXRemStandard501.OcclusionEffects[] occlusionMeasurement, out FullTargetCurve[] targetCurves)
        {
            List<PRIVEVEXRemStandard500.OcclusionEffects> retList = new List<OcclusionEffects>();
            foreach (PRIVEVEXRemStandard501.OcclusionEffects data in occlusionMeasurement)
            {
                var interm = new PRIVEVEXRemStandard500.OcclusionEffects();
                if (data.MeasurementConditions != null)
                {
                    interm.MeasurementConditions = GetMeasurementsConditions(data.MeasurementConditions);
                }
                if (data.Occluded != null)
                {
                    interm.REOR = GetMeasurements(data.Occluded);
                }
                if (data.Open != null)
                {
                    interm.REUR = GetMeasurements(data.Open);
                }
                retList.Add(interm);
            }
            targetCurves = null;
            return retList.ToArray();
        }

        /// <summary>
        /// Copies input-output measurements in order but stops after the fifth, so a source with
        /// seven entries yields five. Conditions may be null, but each entry must have a points
        /// array, because the point helper iterates it directly and a null array would make Convert
        /// return null.
        /// </summary>
        private PRIVEVEXRemStandard500.InputOutputMeasurement[] GetInputOutputMeasurements(PRIVEVEXRemStandard501.InputOutputMeasurement[] inputOutput, out FullTargetCurve[] targetCurves)
        {
            List<PRIVEVEXRemStandard500.InputOutputMeasurement> retList = new List<InputOutputMeasurement>();
            int count = 0;
            foreach (PRIVEVEXRemStandard501.InputOutputMeasurement data in inputOutput)
            {
                var interm = new PRIVEVEXRemStandard500.InputOutputMeasurement();
                // A null conditions value still produces an empty conditions object here, not a
                // null.
                interm.MeasurementConditions = GetMeasurementsConditions(data.MeasurementConditions);
                interm.Point = GetInputOutputMeasurementPoints(data.Points);
                retList.Add(interm);
                count++;
                // The counter is checked after the add, so the loop ends once the list holds five
                // entries. With five or fewer inputs, the loop simply runs out.
                if (count == 5)
                {
                    break;
                }
            }
            targetCurves = null;
            return retList.ToArray();
        }

        /// <summary>
        /// Maps each aided measurement to a 5.00 frequency measurement through the insertion-gain
        /// point helper, so each point keeps only frequency, input and output. With a null Aided
        /// array the result is an empty array and the targets stay null.
        /// </summary>
        private PRIVEVEXRemStandard500.FrequencyMeasurement[] GetRealEarAidedResponses(PRIVEVEXRemStandard501.AidedMeasurement aided, out FullTargetCurve[] targetCurves )
        {
            List<PRIVEVEXRemStandard500.FrequencyMeasurement> retList = new List<PRIVEVEXRemStandard500.FrequencyMeasurement>();
            // Set first so the out parameter has a value on every path, including the null Aided
            // case.
            targetCurves = null;

            if (aided.Aided != null)
            {
                foreach (PRIVEVEXRemStandard501.FrequencyMeasurementAided data in aided.Aided)
                {
                    var interm = new PRIVEVEXRemStandard500.FrequencyMeasurement();
                    if (data.MeasurementConditions != null)
                    {
                        interm.MeasurementConditions = GetMeasurementsConditions(data.MeasurementConditions);
                    }
                    if (data.Points != null)
                    {
                        // Aided points use the insertion-gain point type in 5.01 but become plain
                        // frequency points in 5.00.
                        interm.Point = GetMeasurementsInsertionGain(data.Points);
                    }
                    retList.Add(interm);
                }

                // Target curves are built only when there is exactly one aided measurement that
                // carries targets. Otherwise the out value stays null.
                if (aided.Aided.Count() == 1 && aided.Aided[0].Targets != null)
                {
                    // The whole array is passed, but the condition above has limited it to one
                    // element with non-null Targets. GetTargetCurves dereferences Targets on every
                    // element it visits.
                    targetCurves = GetTargetCurves(aided.Aided);
                }
            }

            return retList.ToArray();
        }

        /// <summary>
        /// Converts the single occluded curve into one frequency measurement. Points and conditions
        /// are each mapped only when present, and the out value is always null.
        /// </summary>
        private PRIVEVEXRemStandard500.FrequencyMeasurement GetRealEarOccludedResponse(PRIVEVEXRemStandard501.OccludedMeasurement occluded, out FullTargetCurve[] targetCurves)
        {
            PRIVEVEXRemStandard500.FrequencyMeasurement retObj = null;
            retObj = new FrequencyMeasurement();
            if (occluded.Points != null)
            {
                retObj.Point = GetMeasurements(occluded.Points);
            }
            if (occluded.MeasurementConditions != null)
            {
                retObj.MeasurementConditions = GetMeasurementsConditions(occluded.MeasurementConditions);
            }
            targetCurves = null;
            return retObj;
        }

        /// <summary>
        /// Works the same way as the occluded conversion: a new measurement gets its points and
        /// conditions when present, and the out value is always null.
        /// </summary>
        private PRIVEVEXRemStandard500.FrequencyMeasurement GetRealEarUnaidedResponse(PRIVEVEXRemStandard501.UnaidedMeasurement unaided, out FullTargetCurve[] targetCurves)
        {
            PRIVEVEXRemStandard500.FrequencyMeasurement retObj = null;
            retObj = new FrequencyMeasurement();
            if (unaided.Points != null)
            {
                retObj.Point = GetMeasurements(unaided.Points);
            }
            if (unaided.MeasurementConditions != null)
            {
                retObj.MeasurementConditions = GetMeasurementsConditions(unaided.MeasurementConditions);
            }

            targetCurves = null;
            return retObj;
        }

        /// <summary>
        /// Builds the insertion response by pairing each aided measurement with the applied unaided
        /// curve. Every aided entry must have points. The applied curve must have at least as many
        /// points as that entry, because GetMeasurementsGain indexes it by position. A shorter
        /// curve throws, and Convert then returns null.
        /// </summary>
        private PRIVEVEXRemStandard500.FrequencyMeasurement[] GetRealEarInsertionResponse(PRIVEVEXRemStandard501.UnaidedMeasurementApplied appliedUnaided, PRIVEVEXRemStandard501.FrequencyMeasurementAided[] aided)
        {
            List<PRIVEVEXRemStandard500.FrequencyMeasurement> retObj = new List<FrequencyMeasurement>();

            foreach (PRIVEVEXRemStandard501.FrequencyMeasurementAided data in aided)
            {
                var interm = new FrequencyMeasurement();
                // Unlike the aided mapper, conditions are passed here without a null check.
                // GetMeasurementsConditions accepts that and returns an empty conditions object.
                interm.MeasurementConditions = GetMeasurementsConditions(data.MeasurementConditions);
                interm.Point = GetMeasurementsGain(appliedUnaided.Points, data.Points);
                retObj.Add(interm);
            }
            return retObj.ToArray();
        }

        /// <summary>
        /// Creates one full target curve per aided measurement, combining the converted target
        /// conditions with the target points. Each element's Targets, TargetConditions and Target
        /// must be non-null. The only caller passes a single element with Targets set.
        /// </summary>
        private PRIVEVEXRemStandard500.FullTargetCurve[] GetTargetCurves(PRIVEVEXRemStandard501.FrequencyMeasurementAided[] aided)
        {
            List<PRIVEVEXRemStandard500.FullTargetCurve> retObj = new List<FullTargetCurve>();
            foreach (PRIVEVEXRemStandard501.FrequencyMeasurementAided data in aided)
            {
                var interm = new PRIVEVEXRemStandard500.FullTargetCurve();
                // ConvertTargetConditions replaces interm with a new instance through its out
                // parameter. The object created on the line above is therefore discarded, and only
                // the condition fields plus the Target set below end up in the curve.
                ConvertTargetConditions(data.Targets.TargetConditions, out interm);
                interm.Target = GetTargetPoints(data.Targets.Target);
                retObj.Add(interm);
            }
            return retObj.ToArray();
        }

        /// <summary>
        /// Renames fields on the way: the 5.01 Frequency and AidedGain become TargetFrequency and
        /// TargetGain. One point is produced per source point, in the same order.
        /// </summary>
        private PRIVEVEXRemStandard500.TargetPoint[] GetTargetPoints(PRIVEVEXRemStandard501.TargetPoint[] target)
        {
            List<PRIVEVEXRemStandard500.TargetPoint> retList = new List<TargetPoint>();
            foreach (PRIVEVEXRemStandard501.TargetPoint data in target)
            {
                var interm = new PRIVEVEXRemStandard500.TargetPoint();
                interm.TargetFrequency = data.Frequency;
                interm.TargetGain = data.AidedGain;
                retList.Add(interm);
            }
            return retList.ToArray();
        }

        /// <summary>
        /// Only frequency, input and output are read from each insertion-gain point, and order is
        /// preserved.
        /// </summary>
        private PRIVEVEXRemStandard500.FrequencyMeasurementPoint[] GetMeasurementsInsertionGain(PRIVEVEXRemStandard501.MeasurementPointInsertionGain[] points)
        {
            List<PRIVEVEXRemStandard500.FrequencyMeasurementPoint> retList = new List<FrequencyMeasurementPoint>();
            foreach (PRIVEVEXRemStandard501.MeasurementPointInsertionGain data in points)
            {
                var interm = new PRIVEVEXRemStandard500.FrequencyMeasurementPoint();
                interm.Frequency = data.Frequency;
                interm.Input = data.Input;
                interm.Output = data.Output;
                retList.Add(interm);
            }
            return retList.ToArray();
        }

        /// <summary>
        /// Builds each output point from an aided point and the applied unaided point at the same
        /// position. Frequency and Output come from the aided point, and Input is aided Output
        /// minus unaided Gain. For example, an aided output of 95 with an unaided gain of 20 gives
        /// Input 75 and Output 95. Frequencies are not compared, so the two arrays have to list
        /// points in the same frequency order.
        /// </summary>
        private PRIVEVEXRemStandard500.FrequencyMeasurementPoint[] GetMeasurementsGain(PRIVEVEXRemStandard501.MeasurementPointGain[] points, PRIVEVEXRemStandard501.MeasurementPointInsertionGain[] aided)
        {
            List<PRIVEVEXRemStandard500.FrequencyMeasurementPoint> retList = new List<FrequencyMeasurementPoint>();
            int index = 0;
            foreach (PRIVEVEXRemStandard501.MeasurementPointInsertionGain data in aided)
            {
                var interm = new PRIVEVEXRemStandard500.FrequencyMeasurementPoint();
                interm.Frequency = data.Frequency;
                // points[index] throws IndexOutOfRangeException when the unaided array is shorter
                // than the aided one. Extra unaided points past the aided count are ignored.
                interm.Input = data.Output - points[index].Gain;
                interm.Output = data.Output;
                retList.Add(interm);
                index++;
            }
            return retList.ToArray();
        }

        /// <summary>
        /// Copies frequency, input and output one to one, keeping the order. The overload below
        /// does the same for percentile points, and overload resolution picks between them by the
        /// source point type.
        /// </summary>
        private PRIVEVEXRemStandard500.FrequencyMeasurementPoint[] GetMeasurements(PRIVEVEXRemStandard501.MeasurementPointIO[] points)
        {
            List<PRIVEVEXRemStandard500.FrequencyMeasurementPoint> retList = new List<FrequencyMeasurementPoint>();
            foreach (PRIVEVEXRemStandard501.MeasurementPointIO data in points)
            {
                var interm = new PRIVEVEXRemStandard500.FrequencyMeasurementPoint();
                interm.Frequency = data.Frequency;
                interm.Input = data.Input;
                interm.Output = data.Output;
                retList.Add(interm);
            }
            return retList.ToArray();
        }

        /// <summary>
        /// Only frequency, input and output are read from each percentile point, so the 5.00 point
        /// has the same shape as for the overload above.
        /// </summary>
        private PRIVEVEXRemStandard500.FrequencyMeasurementPoint[] GetMeasurements(PRIVEVEXRemStandard501.MeasurementPointPercentile[] points)
        {
            List<PRIVEVEXRemStandard500.FrequencyMeasurementPoint> retList = new List<FrequencyMeasurementPoint>();
            foreach (PRIVEVEXRemStandard501.MeasurementPointPercentile data in points)
            {
                var interm = new PRIVEVEXRemStandard500.FrequencyMeasurementPoint();
                interm.Frequency = data.Frequency;
                interm.Input = data.Input;
                interm.Output = data.Output;
                retList.Add(interm);
            }
            return retList.ToArray();
        }

        /// <summary>
        /// Input-output points carry no frequency on either side; input and output are copied in
        /// order. A null points array throws in the foreach.
        /// </summary>
        private PRIVEVEXRemStandard500.InputOutputPoint[] GetInputOutputMeasurementPoints(PRIVEVEXRemStandard501.InputOutputMeasurementPoint[] points)
        {
            List<PRIVEVEXRemStandard500.InputOutputPoint> retList = new List<InputOutputPoint>();
            foreach (PRIVEVEXRemStandard501.InputOutputMeasurementPoint data in points)
            {
                var interm = new PRIVEVEXRemStandard500.InputOutputPoint();
                interm.Input = data.Input;
                interm.Output = data.Output;
                retList.Add(interm);
            }
            return retList.ToArray();
        }

        /// <summary>
        /// Creates the curve itself and returns it through the out parameter, copying the target
        /// conditions field by field. Enum fields go through the converters below. Each optional
        /// numeric value is copied with its Specified flag, so XmlSerializer writes it only when
        /// the source had it. ManufacturerCode goes into the 5.00 field ManufacturersCode.
        /// </summary>
        private void ConvertTargetConditions(PRIVEVEXRemStandard501.TargetConditions targetConditions, out PRIVEVEXRemStandard500.FullTargetCurve fullTargetCurve)
        {
            fullTargetCurve = new PRIVEVEXRemStandard500.FullTargetCurve();
            fullTargetCurve.ManufacturersCode = targetConditions.ManufacturerCode;
            fullTargetCurve.DeviceTypeCode = targetConditions.DeviceTypeCode;
            fullTargetCurve.FittingRule = ConvertFittingRule501to500(targetConditions.FittingRule);
            fullTargetCurve.HearingInstrumentType = ConvertHearingInstrumentType501to500(targetConditions.HearingInstrumentType);
            fullTargetCurve.HearingInstrumentTypeSpecified = targetConditions.HearingInstrumentTypeSpecified;
            fullTargetCurve.VentCanalDiameter = targetConditions.VentCanalDiameter;
            fullTargetCurve.VentCanalDiameterSpecified = targetConditions.VentCanalDiameterSpecified;
            fullTargetCurve.VentCanalLength = targetConditions.VentCanalLength;
            fullTargetCurve.VentCanalLengthSpecified = targetConditions.VentCanalLengthSpecified;
            fullTargetCurve.ReserveGain = targetConditions.ReserveGain;
            fullTargetCurve.ReserveGainSpecified = targetConditions.ReserveGainSpecified;
            fullTargetCurve.CouplerType = ConvertHearingCouplerType501to500(targetConditions.CouplerType);
            fullTargetCurve.SignalLevel = targetConditions.SignalLevel;
            fullTargetCurve.SignalLevelSpecified = targetConditions.SignalLevelSpecified;
            fullTargetCurve.RuleName = targetConditions.RuleName;
        }

        /// <summary>
        /// Always returns a non-null conditions object, and with null input every field keeps its
        /// default. Battery data is not read from 5.01: each battery field is reset and its
        /// Specified flag cleared, so those elements are left out of the serialized 5.00 output.
        /// </summary>
        private PRIVEVEXRemStandard500.MeasurementConditions GetMeasurementsConditions(PRIVEVEXRemStandard501.MeasurementConditions measurementConditions)
        {
            PRIVEVEXRemStandard500.MeasurementConditions measConditions = new PRIVEVEXRemStandard500.MeasurementConditions();
            if (measurementConditions != null)
            {
                measConditions.ManufacturerCode = measurementConditions.ManufacturerCode;
                // The 5.01 DeviceTypeCode lands in the 5.00 field named DevTypeCode.
                measConditions.DevTypeCode = measurementConditions.DeviceTypeCode;
                measConditions.SignalType = ConvertSignalType501To500(measurementConditions.SignalType);
                measConditions.SignalOutput = ConvertSignalOutput501To500(measurementConditions.SignalOutput);
                measConditions.SignalLevel = measurementConditions.SignalLevel;
                measConditions.SignalLevelSpecified = measurementConditions.SignalLevelSpecified;
                measConditions.SignalFrequency = measurementConditions.SignalFrequency;
                measConditions.BatteryType = PRIVEVEXRemStandard500.BatteryType.Undefined;
                measConditions.BatteryTypeSpecified = false;
                measConditions.BatteryPillType = PRIVEVEXRemStandard500.BatteryPillType.Undefined;
                measConditions.BatteryPillTypeSpecified = false;
                measConditions.BatteryVoltage = decimal.Zero;
                measConditions.BatteryVoltageSpecified = false;
                measConditions.BatteryImpedance = decimal.Zero;
                measConditions.BatteryImpedanceSpecified = false;

                // UseRealEarCoupler starts from the source flag but is forced to true whenever a
                // coupler type is given. A source with UseRealEarCoupler false and CouplerType
                // Coupler2cc therefore ends with true. CouplerType itself is not copied into the
                // conditions.
                measConditions.UseRealEarCoupler = measurementConditions.UseRealEarCoupler;
                if (measurementConditions.CouplerType != PRIVEVEXRemStandard501.CouplerType.Undefined)
                {
                    measConditions.UseRealEarCoupler = true;
                }

                measConditions.MeasurementMode = ConvertMeasurementMode501To500(measurementConditions.MeasurementMode);
                // MeasurementMode keeps its Specified flag from the source, so a mode that was not
                // set stays absent from the output.
                measConditions.MeasurementModeSpecified = measurementConditions.MeasurementModeSpecified;
                measConditions.MeasurementIdentification = ConvertMeasurementIdentification501To500(measurementConditions.MeasurementIdentification);
            }
            return measConditions;
        }

        /// <summary>
        /// Maps the five named coupler types one to one. Any other value, including Undefined,
        /// becomes Undefined.
        /// </summary>
        private PRIVEVEXRemStandard500.CouplerType ConvertHearingCouplerType501to500(PRIVEVEXRemStandard501.CouplerType couplerType)
        {
            PRIVEVEXRemStandard500.CouplerType ret;
            switch (couplerType)
            {
                case PRIVEVEXRemStandard501.CouplerType.Coupler2cc:
                    ret = PRIVEVEXRemStandard500.CouplerType.Coupler2cc;
                    break;
                case PRIVEVEXRemStandard501.CouplerType.Coupler711:
                    ret = PRIVEVEXRemStandard500.CouplerType.Coupler711;
                    break;
                case PRIVEVEXRemStandard501.CouplerType.FreiburgerConicalChildrenCoupler:
                    ret = PRIVEVEXRemStandard500.CouplerType.FreiburgerConicalChildrenCoupler;
                    break;
                case PRIVEVEXRemStandard501.CouplerType.FreiburgerConicalCoupler:
                    ret = PRIVEVEXRemStandard500.CouplerType.FreiburgerConicalCoupler;
                    break;
                case PRIVEVEXRemStandard501.CouplerType.RealEar:
                    ret = PRIVEVEXRemStandard500.CouplerType.RealEar;
                    break;
                default:
                    ret = PRIVEVEXRemStandard500.CouplerType.Undefined;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// ITC and BTE keep their names and BodyWorn becomes Body. MC, FullShell and HalfShell all
        /// collapse to MITC, so the output no longer tells those three apart. Any other value
        /// becomes Undefined.
        /// </summary>
        private PRIVEVEXRemStandard500.HearingInstrumentType ConvertHearingInstrumentType501to500(PRIVEVEXRemStandard501.HearingInstrumentType hearingInstrumentType)
        {
            PRIVEVEXRemStandard500.HearingInstrumentType ret;
            switch (hearingInstrumentType)
            {
                case PRIVEVEXRemStandard501.HearingInstrumentType.ITC:
                    ret = PRIVEVEXRemStandard500.HearingInstrumentType.ITC;
                    break;
                case PRIVEVEXRemStandard501.HearingInstrumentType.BTE:
                    ret = PRIVEVEXRemStandard500.HearingInstrumentType.BTE;
                    break;
                case PRIVEVEXRemStandard501.HearingInstrumentType.BodyWorn:
                    ret = PRIVEVEXRemStandard500.HearingInstrumentType.Body;
                    break;
                case PRIVEVEXRemStandard501.HearingInstrumentType.MC:
                    ret = PRIVEVEXRemStandard500.HearingInstrumentType.MITC;
                    break;
                case PRIVEVEXRemStandard501.HearingInstrumentType.FullShell:
                case PRIVEVEXRemStandard501.HearingInstrumentType.HalfShell:
                    ret = PRIVEVEXRemStandard500.HearingInstrumentType.MITC;
                    break;
                default:
                    ret = PRIVEVEXRemStandard500.HearingInstrumentType.Undefined;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Eleven named fitting rules map to the 5.00 values of the same name, and any other rule
        /// falls to Undefined. RuleName is copied separately by the caller, so the rule's name text
        /// is kept even when the enum becomes Undefined.
        /// </summary>
        private PRIVEVEXRemStandard500.FittingRule ConvertFittingRule501to500(PRIVEVEXRemStandard501.FittingRule fittingRule)
        {
            PRIVEVEXRemStandard500.FittingRule convertedRule;
            switch (fittingRule)
            {
                case PRIVEVEXRemStandard501.FittingRule.Berger:
                    convertedRule = PRIVEVEXRemStandard500.FittingRule.Berger;
                    break;
                case PRIVEVEXRemStandard501.FittingRule.Byrne:
                    convertedRule = PRIVEVEXRemStandard500.FittingRule.Byrne;
                    break;
                case PRIVEVEXRemStandard501.FittingRule.CoxMSU:
                    convertedRule = PRIVEVEXRemStandard500.FittingRule.CoxMSU;
                    break;
                case PRIVEVEXRemStandard501.FittingRule.DSL:
                    convertedRule = PRIVEVEXRemStandard500.FittingRule.DSL;
                    break;
                case PRIVEVEXRemStandard501.FittingRule.HalfGain:
                    convertedRule = PRIVEVEXRemStandard500.FittingRule.HalfGain;
                    break;
                case PRIVEVEXRemStandard501.FittingRule.LIBBY:
                    convertedRule = PRIVEVEXRemStandard500.FittingRule.LIBBY;
                    break;
                case PRIVEVEXRemStandard501.FittingRule.NAL:
                    convertedRule = PRIVEVEXRemStandard500.FittingRule.NAL;
                    break;
                case PRIVEVEXRemStandard501.FittingRule.NALProf:
                    convertedRule = PRIVEVEXRemStandard500.FittingRule.NALProf;
                    break;
                case PRIVEVEXRemStandard501.FittingRule.POGO:
                    convertedRule = PRIVEVEXRemStandard500.FittingRule.POGO;
                    break;
                case PRIVEVEXRemStandard501.FittingRule.POGOII:
                    convertedRule = PRIVEVEXRemStandard500.FittingRule.POGOII;
                    break;
                case PRIVEVEXRemStandard501.FittingRule.ThirdGain:
                    convertedRule = PRIVEVEXRemStandard500.FittingRule.ThirdGain;
                    break;
                default:
                    convertedRule = PRIVEVEXRemStandard500.FittingRule.Undefined;
                    break;
            }
            return convertedRule;
        }

        /// <summary>
        /// Seven signal types map by name. The result starts as Undefined and the default branch
        /// leaves it untouched, which gives the same fallback as the other converters.
        /// </summary>
        private PRIVEVEXRemStandard500.SignalType ConvertSignalType501To500(PRIVEVEXRemStandard501.SignalType signalType)
        {
            PRIVEVEXRemStandard500.SignalType retSignalType = SignalType.Undefined;
            switch (signalType)
            {
                case PRIVEVEXRemStandard501.SignalType.SpeechNoise:
                    retSignalType = PRIVEVEXRemStandard500.SignalType.SpeechNoise;
                    break;
                case PRIVEVEXRemStandard501.SignalType.Tone:
                    retSignalType = PRIVEVEXRemStandard500.SignalType.Tone;
                    break;
                case PRIVEVEXRemStandard501.SignalType.Warble:
                    retSignalType = PRIVEVEXRemStandard500.SignalType.Warble;
                    break;
                case PRIVEVEXRemStandard501.SignalType.NarrNoise:
                    retSignalType = PRIVEVEXRemStandard500.SignalType.NarrNoise;
                    break;
                case PRIVEVEXRemStandard501.SignalType.TwoTone:
                    retSignalType = PRIVEVEXRemStandard500.SignalType.TwoTone;
                    break;
                case PRIVEVEXRemStandard501.SignalType.WhiteNoise:
                    retSignalType = PRIVEVEXRemStandard500.SignalType.WhiteNoise;
                    break;
                case PRIVEVEXRemStandard501.SignalType.PinkNoise:
                    retSignalType = PRIVEVEXRemStandard500.SignalType.PinkNoise;
                    break;
                default:
                    break;
            }
            return retSignalType;
        }

        /// <summary>
        /// Seven signal output types map by name; anything else becomes Undefined.
        /// </summary>
        private PRIVEVEXRemStandard500.SignalOutputType ConvertSignalOutput501To500(PRIVEVEXRemStandard501.SignalOutputType signalOutput)
        {
            PRIVEVEXRemStandard500.SignalOutputType retSignalOutput;
            switch (signalOutput)
            {
                case PRIVEVEXRemStandard501.SignalOutputType.ExternalBoxCoil:
                    retSignalOutput = PRIVEVEXRemStandard500.SignalOutputType.ExternalBoxCoil;
                    break;
                case PRIVEVEXRemStandard501.SignalOutputType.InternalBox:
                    retSignalOutput = PRIVEVEXRemStandard500.SignalOutputType.InternalBox;
                    break;
                case PRIVEVEXRemStandard501.SignalOutputType.ExternalBox:
                    retSignalOutput = PRIVEVEXRemStandard500.SignalOutputType.ExternalBox;
                    break;
                case PRIVEVEXRemStandard501.SignalOutputType.FreeField:
                    retSignalOutput = PRIVEVEXRemStandard500.SignalOutputType.FreeField;
                    break;
                case PRIVEVEXRemStandard501.SignalOutputType.InternalBoxCoil:
                    retSignalOutput = PRIVEVEXRemStandard500.SignalOutputType.InternalBoxCoil;
                    break;
                case PRIVEVEXRemStandard501.SignalOutputType.FreeFieldInductionCoil:
                    retSignalOutput = PRIVEVEXRemStandard500.SignalOutputType.FreeFieldInductionCoil;
                    break;
                case PRIVEVEXRemStandard501.SignalOutputType.AirConduction:
                    retSignalOutput = PRIVEVEXRemStandard500.SignalOutputType.AirConduction;
                    break;
                default:
                    retSignalOutput = PRIVEVEXRemStandard500.SignalOutputType.Undefined;
                    break;
            }
            return retSignalOutput;
        }

        /// <summary>
        /// Twelve measurement identifications map by name; any other value becomes Undefined.
        /// </summary>
        private PRIVEVEXRemStandard500.MeasurementIdentification ConvertMeasurementIdentification501To500(PRIVEVEXRemStandard501.MeasurementIdentification measurementIdentification)
        {
            PRIVEVEXRemStandard500.MeasurementIdentification retMeas;
            switch (measurementIdentification)
            {
                case PRIVEVEXRemStandard501.MeasurementIdentification.Audiometry:
                    retMeas = PRIVEVEXRemStandard500.MeasurementIdentification.Audiometry;
                    break;
                case PRIVEVEXRemStandard501.MeasurementIdentification.UnaidedResponse:
                    retMeas = PRIVEVEXRemStandard500.MeasurementIdentification.UnaidedResponse;
                    break;
                case PRIVEVEXRemStandard501.MeasurementIdentification.OccludedResponse:
                    retMeas = PRIVEVEXRemStandard500.MeasurementIdentification.OccludedResponse;
                    break;
                case PRIVEVEXRemStandard501.MeasurementIdentification.InsertionResponseCompensated:
                    retMeas = PRIVEVEXRemStandard500.MeasurementIdentification.InsertionResponseCompensated;
                    break;
                case PRIVEVEXRemStandard501.MeasurementIdentification.AidedResponse:
                    retMeas = PRIVEVEXRemStandard500.MeasurementIdentification.AidedResponse;
                    break;
                case PRIVEVEXRemStandard501.MeasurementIdentification.InputOutput:
                    retMeas = PRIVEVEXRemStandard500.MeasurementIdentification.InputOutput;
                    break;
                case PRIVEVEXRemStandard501.MeasurementIdentification.HarmonicDistortion:
                    retMeas = PRIVEVEXRemStandard500.MeasurementIdentification.HarmonicDistortion;
                    break;
                case PRIVEVEXRemStandard501.MeasurementIdentification.OcclusionEffect:
                    retMeas = PRIVEVEXRemStandard500.MeasurementIdentification.OcclusionEffect;
                    break;
                case PRIVEVEXRemStandard501.MeasurementIdentification.RealEarToCouplerDifference:
                    retMeas = PRIVEVEXRemStandard500.MeasurementIdentification.RealEarToCouplerDifference;
                    break;
                case PRIVEVEXRemStandard501.MeasurementIdentification.XSPL90:
                    retMeas = PRIVEVEXRemStandard500.MeasurementIdentification.XSPL90;
                    break;
                case PRIVEVEXRemStandard501.MeasurementIdentification.FrequencyResponse:
                    retMeas = PRIVEVEXRemStandard500.MeasurementIdentification.FrequencyResponse;
                    break;
                case PRIVEVEXRemStandard501.MeasurementIdentification.InsertionResponseUncompensated:
                    retMeas = PRIVEVEXRemStandard500.MeasurementIdentification.InsertionResponseUncompensated;
                    break;
                default:
                    retMeas = PRIVEVEXRemStandard500.MeasurementIdentification.Undefined;
                    break;
            }
            return retMeas;
        }

        /// <summary>
        /// Four measurement modes map by name and others become Undefined. The caller copies the
        /// Specified flag separately.
        /// </summary>
        private PRIVEVEXRemStandard500.MeasurementMode ConvertMeasurementMode501To500(PRIVEVEXRemStandard501.MeasurementMode measurementMode)
        {
            PRIVEVEXRemStandard500.MeasurementMode mode;
            switch (measurementMode)
            {
                case PRIVEVEXRemStandard501.MeasurementMode.Battery:
                    mode = PRIVEVEXRemStandard500.MeasurementMode.Battery;
                    break;
                case PRIVEVEXRemStandard501.MeasurementMode.FastFourierTransform:
                    mode = PRIVEVEXRemStandard500.MeasurementMode.FastFourierTransform;
                    break;
                case PRIVEVEXRemStandard501.MeasurementMode.Sweep:
                    mode = PRIVEVEXRemStandard500.MeasurementMode.Sweep;
                    break;
                case PRIVEVEXRemStandard501.MeasurementMode.TimeMeasurement:
                    mode = PRIVEVEXRemStandard500.MeasurementMode.TimeMeasurement;
                    break;
                default:
                    mode = PRIVEVEXRemStandard500.MeasurementMode.Undefined;
                    break;
            }
            return mode;
        }

        /// <summary>
        /// Walks the ear points in order and, for each one, looks up the first coupler point with
        /// the same Frequency. Each matched pair produces a point whose Input and Output are ear
        /// minus coupler. Ear frequencies with no coupler match are dropped, and coupler-only
        /// frequencies never appear. For example, ear input 65 and output 80 against coupler input
        /// 65 and output 72 at the same frequency gives input 0 and output 8.
        /// </summary>
        private PRIVEVEXRemStandard500.FrequencyMeasurementPoint[] GetEarCouplerDiff(List<PRIVEVEXRemStandard500.FrequencyMeasurementPoint> ear, List<PRIVEVEXRemStandard500.FrequencyMeasurementPoint> coupler)
        {
            List<PRIVEVEXRemStandard500.FrequencyMeasurementPoint> recdList = new List<FrequencyMeasurementPoint>();
            foreach (PRIVEVEXRemStandard500.FrequencyMeasurementPoint data in ear)
            {
                // The delegate below captures datacopy, the current ear point, for its frequency
                // comparison.
                var datacopy = data;
                var recdPoint = new PRIVEVEXRemStandard500.FrequencyMeasurementPoint();
                var earval = coupler.Find(delegate (FrequencyMeasurementPoint e)
                {
                    // Only exact Frequency equality pairs two points; no tolerance or
                    // interpolation is applied.
                    return e.Frequency == datacopy.Frequency;
                });
                // Find returns null when no coupler point matches, and this check then skips the
                // ear point entirely.
                if (earval != null)
                {
                    recdPoint.Input = data.Input - earval.Input;
                    recdPoint.Output = data.Output - earval.Output;
                    recdPoint.Frequency = data.Frequency;
                    recdList.Add(recdPoint);
                }
            }
            return recdList.ToArray();
        }
        /// <summary>
        /// Counts every element anywhere in the document whose local name is
        /// RealEarToCouplerDifference, whatever its namespace. Where never returns null, so the
        /// result is just the match count, which is zero for a document without such elements.
        /// </summary>
        private int CountNumberOfMeassurements(XDocument doc)
        {
            int ret = 0;
            var recds = doc.Descendants().Where(p => p.Name.LocalName == "RealEarToCouplerDifference");
            if (recds != null)
            {
                ret = recds.ToList().Count;
            }
            return ret;
        }

    }
}
