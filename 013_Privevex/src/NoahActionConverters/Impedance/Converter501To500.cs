/*
 * Converts impedance test data (tympanometry, acoustic reflex and Eustachian tube function) from a
 * version 501 XML document into a new version 500 document and returns it as bytes. Convert parses
 * the input, creates the target document, and runs four section converters in a fixed order, each
 * wrapped by Execute so that an exception in one section is logged and the later sections still
 * run. Each section reads source elements in the default namespace of the source root and appends
 * results to the target root. The sections build their output from shared helpers such as
 * ConvertAdmittanceCurve, GetCompliance and ConvertMeasurementCondition. Repeated items are capped
 * per section, and the static logger is the only state the class holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using log4net;
using System.Xml;
using Privevex.Noah.ActionConverters;

namespace NoahActionConverters.Impedance
{
    /// <summary>
    /// Holds no instance state: every helper is static and works only on the XDocument and XElement
    /// arguments it is given, so a single instance can be reused across calls.
    /// </summary>
    class Converter501To500
    {
        /// <summary>
        /// Shared by Execute, GetXmlBool and ConvertReflexCurves, which log exceptions here instead
        /// of rethrowing them.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(Converter501To500));

        public Converter501To500()
        {
        }

        /// <summary>
        /// Returns the serialized version 500 document, or null when the input has no root element
        /// or when parsing, cleanup or serialization throws.
        /// </summary>
        internal byte[] Convert(byte[] publicData)
        {
            try
            {
                // Parses the raw bytes; a parse failure lands in the outer catch below and makes
                // the method return null.
                XDocument doc501 = XDocumentUtils.GetXDocument(publicData);

                // Without a root there is no default namespace for the section converters to build
                // names from, so conversion stops here.
                if (doc501.Root == null)
                {
                    return null;
                }

                // The target document comes with its own root, and every section converter appends
                // its output to that root.
                XDocument doc500 = XDocumentUtils.GetNewImpedanceDocument(500);

                // The sections run in this order, so tympanometry Result elements come first in
                // the target root, followed by ReflexTest elements and then the two Eustachian
                // tube wrappers.
                Execute(() => ConvertTympTestData(doc500, doc501));
                Execute(() => ConvertReflexData(doc500, doc501));
                Execute(() => ConvertEustachianTubeFunctionIntactEarDrumTestData(doc501, doc500));
                Execute(() => ConvertEustachianTubeFunctionPerforatedEarDrumTestData(doc501, doc500));

                // Pruning runs after all sections, so elements that a section left empty (for
                // example a perforated-eardrum Result whose source values were missing) are passed
                // to this cleanup before serialization.
                XDocumentUtils.RemoveEmptyElements(doc500);
                XDocumentUtils.RemoveEmptyNamespaces(doc500);

                // Formatting is disabled, so the returned bytes contain no added indentation or
                // line breaks.
                return XDocumentUtils.GetByteArray(doc500, SaveOptions.DisableFormatting);
            }
            catch (Exception exc)
            {
                //swallow..
            }

            return null; //something bad went wrong
        }

        /// <summary>
        /// Runs one section converter and logs any exception it throws. Nodes that the section
        /// already appended stay in the target document, so a failing section can leave partial
        /// output behind.
        /// </summary>
        private static void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exc)
            {
                log.ErrorFormat("Exception caught: {0}", exc); //swallow..
            }
        }


        /// <summary>
        /// Returns the text of the first element in the sequence, or null when the sequence is
        /// empty. For example, two Side elements holding "Ipsilateral" and "Contralateral" give
        /// "Ipsilateral".
        /// </summary>
        private static string GetFirstOrDefaultValue(IEnumerable<XElement> element)
        {
            var node = element.FirstOrDefault();
            return node == null ? null : node.Value;
        }

        /// <summary>
        /// Null-tolerant counterpart of GetFirstOrDefaultValue for a single element, so a missing
        /// child yields null instead of a NullReferenceException.
        /// </summary>
        private static string GetElementValue(XElement element)
        {
            return element == null ? null : element.Value;
        }

        /// <summary>
        /// Reports whether the first TympanometryResult child of a curve holds one of four listed
        /// values. ConvertTympTestData skips such curves completely. A null fragment, or a curve
        /// without the child, counts as supported.
        /// </summary>
        private static bool HasUnsupportedResultEnums(XElement fragment)
        {
            if (fragment == null) return false;
            var ns = fragment.GetDefaultNamespace();
            string unitId = GetFirstOrDefaultValue(fragment.Elements(ns + "TympanometryResult"));

            return unitId == @"AT" ||
                unitId == @"GEIT" ||
                unitId == @"400HzAzygos" ||
                unitId == @"1000HzAzygos";
        }

        /// <summary>
        /// Turns up to three source AdmittanceCurve elements into version 500 Result elements
        /// appended to the target root. The curves are found at any depth and taken in document
        /// order.
        /// </summary>
        private static void ConvertTympTestData(XDocument doc500, XDocument doc501)
        {
            XNamespace doc501NameSpace = doc501.Root == null ? null : doc501.Root.GetDefaultNamespace();
            XNamespace doc500NameSpace = doc500.Root == null ? null : doc500.Root.GetDefaultNamespace();

            // Take(3) is applied before the unsupported-value filter, so a skipped curve still
            // uses up one of the three slots. If the fourth curve is the only supported one, it is
            // never converted.
            foreach (XElement admittanceCurveFragment in doc501.Descendants(doc501NameSpace + "AdmittanceCurve").Take(3))
            {
                if (HasUnsupportedResultEnums(admittanceCurveFragment)) continue;

                // For a non-null fragment ConvertAdmittanceCurve always returns an element (either
                // the fixed default curve or the converted point list), so HasElements below needs
                // no null check.
                XElement admittanceCurve = ConvertAdmittanceCurve(admittanceCurveFragment);
                // A missing MaximumAdmittanceMeasurement still yields a MaximumAdmittance element
                // filled with the fixed default values, so this child is present whenever the
                // source lacks the measurement. An empty measurement element yields null and is
                // left out.
                XElement maxAdmittance = ConvertMaximumAdmittance(admittanceCurveFragment.Element(doc501NameSpace + "MaximumAdmittanceMeasurement"));
                // The tympanometry path reads CanalVolumeMEData, while the intact-eardrum path
                // reads CanalVolumeMeasurement; both go through the same ConvertCanalVolume.
                XElement canalVolume = ConvertCanalVolume(admittanceCurveFragment.Element(doc501NameSpace + "CanalVolumeMEData"));
                // A Measurement element without ComplianceType gives an empty Gradient, which the
                // HasElements test below leaves out.
                XElement gradient = ConvertGradient(admittanceCurveFragment.Element(doc501NameSpace + "Measurement"));
                XElement measurementCondition = ConvertMeasurementCondition(admittanceCurveFragment.Element(doc501NameSpace + "MeasurementCondition"));
                // Unlike the helper-built children, which are created without a namespace, the
                // Result wrapper and the Tube, PressureReference and TympanometryClassification
                // elements use the target namespace.
                XElement resultElement = new XElement(doc500NameSpace + "Result");

                // Children are appended in a fixed order: curve points, maximum admittance, canal
                // volume, gradient, Tube, PressureReference, TympanometryClassification, then
                // measurement condition.
                if (admittanceCurve.HasElements)
                    resultElement.Add(admittanceCurve);

                if (maxAdmittance != null && maxAdmittance.HasElements)
                    resultElement.Add(maxAdmittance);

                if (canalVolume != null && canalVolume.HasElements)
                    resultElement.Add(canalVolume);

                if (gradient != null && gradient.HasElements)
                    resultElement.Add(gradient);


                // The source Reference text is copied into an element named Tube. Only the first
                // Reference child is used.
                XElement admitRef = admittanceCurveFragment.Elements(doc501NameSpace + "Reference").FirstOrDefault();
                if (admitRef != null)
                {
                    resultElement.Add(new XElement(doc500NameSpace + "Tube", admitRef.Value));
                }

                XElement pressRef = admittanceCurveFragment.Elements(doc501NameSpace + "PressureReference").FirstOrDefault();
                if (pressRef != null)
                {
                    resultElement.Add(new XElement(doc500NameSpace + "PressureReference", pressRef.Value));
                }

                // The classification text is copied unchanged. Values rejected by
                // HasUnsupportedResultEnums never reach this line, because their curve was
                // skipped.
                XElement classRef = admittanceCurveFragment.Elements(doc501NameSpace + "TympanometryResult").FirstOrDefault();
                if (classRef != null)
                {
                    resultElement.Add(new XElement(doc500NameSpace + "TympanometryClassification", classRef.Value));
                }

                if (measurementCondition != null && measurementCondition.HasElements)
                    resultElement.Add(measurementCondition);


                // A Result is attached only when at least one child was added. In practice this
                // always holds, because the admittance curve is always present.
                if (resultElement.HasElements && doc500.Root != null)
                    doc500.Root.Add(resultElement);
            }
        }

        /// <summary>
        /// Appends every ReflexTest element produced by ConvertReflexCurves, keeping the order in
        /// which they were selected and converted.
        /// </summary>
        private static void ConvertReflexData(XDocument doc500, XDocument doc501)
        {
            foreach (var reflexResult in ConvertReflexCurves(doc501, doc500))
            {
                if (doc500.Root != null)
                    doc500.Root.Add(reflexResult);
            }
        }

        /// <summary>
        /// Builds one EustachianTubeFunctionIntactEarDrumResult wrapper in the target root and
        /// gathers curves, minimum volumes, canal volume and measurement condition from every
        /// matching source result into it. Nothing is added when the source has no such result.
        /// </summary>
        private static void ConvertEustachianTubeFunctionIntactEarDrumTestData(XDocument doc501, XDocument doc500)
        {
            XNamespace ns501 = doc501.Root == null ? null : doc501.Root.GetDefaultNamespace();
            XNamespace ns500 = doc500.Root == null ? null : doc500.Root.GetDefaultNamespace();

            if (doc501.Descendants(ns501 + "EustachianTubeFunctionIntactEarDrumResult").ToList().Count == 0)
            {
                return;
            }

            if (doc500.Root == null)
            {
                return;
            }

            //In Format 500, all ETF Results are wrapped in an EustachianTubeFunctionIntactEarDrumResult node
            doc500.Root.Add(new XElement(ns500 + "EustachianTubeFunctionIntactEarDrumResult"));

            // The wrapper is looked up again by name so the additions below target it. Element
            // returns the first child with that name, so if the root already held one, that
            // earlier wrapper would receive the content.
            XElement ear = doc500.Root.Element(ns500 + "EustachianTubeFunctionIntactEarDrumResult");

            // Draws from all intact-eardrum results together, so the cap of three applies to the
            // whole document, not to each result. Unlike ConvertTympTestData, these curves are not
            // checked with HasUnsupportedResultEnums.
            foreach (XElement admittance in (
                                                from c in doc501
                                                .Descendants(ns501 + "EustachianTubeFunctionIntactEarDrumResult")
                                                .Descendants(ns501 + "AdmittanceCurve")
                                                select c
                                            ).ToList().Take(3))
            {
                if (admittance != null)
                {
                    XElement ac = ConvertAdmittanceCurve(admittance);
                    // Only the converted curve is kept; maximum admittance, gradient and the other
                    // Result parts built for tympanometry are not produced on this path.
                    if (ac != null && ear != null)
                    {
                        ear.Add(ac);
                    }
                }
            }

            // Only direct children of a result are considered here, unlike the curves above, which
            // are found at any depth. Up to three values are copied as text under the name
            // MinimumEquivalentCanalVolume.
            foreach (XElement mec in (
                from c in doc501
                .Descendants(ns501 + "EustachianTubeFunctionIntactEarDrumResult")
                .Elements(ns501 + "MinimumEquivalentCanalVolumeMeasurement")
                select c
                ).ToList().Take(3))
            {
                if (mec != null && ear != null)
                {
                    ear.Add(new XElement(ns500 + "MinimumEquivalentCanalVolume", mec.Value));
                }
            }

            // Only the first CanalVolumeMeasurement across all intact results is used.
            // ConvertCanalVolume returns null for a missing or empty element, and in that case
            // nothing is added.
            XElement canalVolume = ConvertCanalVolume(doc501.Descendants(ns501 + "EustachianTubeFunctionIntactEarDrumResult").Descendants(ns501 + "CanalVolumeMeasurement").FirstOrDefault());
            if (canalVolume != null && ear != null)
                ear.Add(canalVolume);

            XElement measurementCondition = ConvertMeasurementCondition(doc501.Descendants(ns501 + "EustachianTubeFunctionIntactEarDrumResult").Descendants(ns501 + "MeasurementCondition").FirstOrDefault());
            
            // Returning early here has the same effect as skipping the final Add, because the
            // measurement condition is the last item appended.
            if (measurementCondition == null)
                return;

            //In Format 500, all ETF Results are wrapped in an EustachianTubeFunctionIntactEarDrumResult node
            if (ear != null)
                ear.Add(measurementCondition);
        }

        /// <summary>
        /// Builds one EustachianTubeFunctionPerforatedEarDrumResult wrapper and fills it with
        /// pressure and length pairs, patent-tube flags, largest-rise values and the movement type,
        /// each drawn from the direct children of all matching source results.
        /// </summary>
        private static void ConvertEustachianTubeFunctionPerforatedEarDrumTestData(XDocument doc501, XDocument doc500)
        {
            XNamespace ns501 = doc501.Root == null ? null : doc501.Root.GetDefaultNamespace();
            XNamespace ns500 = doc500.Root == null ? null : doc500.Root.GetDefaultNamespace();

            if (doc501.Descendants(ns501 + "EustachianTubeFunctionPerforatedEarDrumResult").ToList().Count == 0)
            {
                return;
            }

            if (doc500.Root == null)
            {
                return;
            }

            //In Format 500, all ETF Results are wrapped in an EustachianTubeFunctionPerforatedEarDrumResult node
            doc500.Root.Add(new XElement(ns500 + "EustachianTubeFunctionPerforatedEarDrumResult"));

            XElement ear = doc500.Root.Element(ns500 + "EustachianTubeFunctionPerforatedEarDrumResult");

            // Up to 200 Result entries are copied. Each becomes a Result with PressurePa and
            // EquivalentLengthMm; a missing source child gives null content and therefore an empty
            // element rather than an exception.
            foreach (XElement result in (
                                            from c in doc501.Descendants(ns501 + "EustachianTubeFunctionPerforatedEarDrumResult").Elements(ns501 + "Result")
                                            select c
                                        ).ToList().Take(200))
            {
                if (result != null && ear != null)
                {
                    ear.Add(new XElement(ns500 + "Result",
                                            new XElement(ns500 + "PressurePa", GetElementValue(result.Element(ns501 + "PressurePa"))),
                                                new XElement(ns500 + "EquivalentLengthMm", GetElementValue(result.Element(ns501 + "EquivalentLengthMm")))));
                }
            }

            // At most three PatentEustachianTube values are copied, with their text and name
            // unchanged.
            foreach (XElement pe in (
                                        from c in doc501.Descendants(ns501 + "EustachianTubeFunctionPerforatedEarDrumResult").Elements(ns501 + "PatentEustachianTube")
                                        select c
                                    ).ToList().Take(3))
            {
                if (pe != null && ear != null)
                {
                    ear.Add(new XElement(ns500 + "PatentEustachianTube", pe.Value));
                }
            }

            // Source LargestRiseMeasurement values are renamed LargestRise in the target; at most
            // three are copied.
            foreach (XElement lrm in (
                                         from c in doc501.Descendants(ns501 + "EustachianTubeFunctionPerforatedEarDrumResult").Elements(ns501 + "LargestRiseMeasurement")
                                         select c
                                     ).ToList().Take(3))
            {
                if (lrm != null && ear != null)
                {
                    ear.Add(new XElement(ns500 + "LargestRise", lrm.Value));
                }
            }

            // Only the first movement type across all perforated results is kept.
            XElement tubeMovement = (
                                        from c in doc501.Descendants(ns501 + "EustachianTubeFunctionPerforatedEarDrumResult").Elements(ns501 + "EustachianTubeMovementType")
                                        select c
                                    ).FirstOrDefault();

            if (tubeMovement == null)
                return;

            //In Format 500, all ETF Results are wrapped in an EustachianTubeFunctionPerforatedEarDrumResult node
            if (ear != null)
                ear.Add(new XElement(ns500 + "EustachianTubeMovementType", tubeMovement.Value));
        }

        /// <summary>
        /// Reads the curve points under Reference. Measured curves use ComplianceType/Calculated
        /// points with real and imaginary parts; other curves use PressureValueSetPoints/Calculated
        /// points with the real part only. Returns null only for a null fragment.
        /// </summary>
        private static IList<object> GetAdmittancePoints(XElement fragment, bool isMeasured)
        {
            if (fragment == null) return null;

            var ns = fragment.GetDefaultNamespace();

            IEnumerable<System.Object> admittancePoints;

            if (isMeasured)
            {
                // DescendantsAndSelf lets the caller pass either the AdmittanceCurve element
                // itself or an ancestor that contains it.
                admittancePoints = (from c in fragment.DescendantsAndSelf(ns + "AdmittanceCurve")
                                    .Descendants(ns + "Reference")
                                    .Descendants(ns + "ComplianceType")
                                    .Elements(ns + "Calculated")
                                    select new
                                    {
                                        // Pressure stays a string here and is parsed later by
                                        // ValueConverter.GetDoubleValue. The float casts throw
                                        // when AdmittanceMmhoReal or AdmittanceMmhoImaginary is
                                        // missing or not numeric, and that exception surfaces when
                                        // the query is materialized below.
                                        PneumaticPressurePa = (string)c.Element(ns + "PneumaticPressurePa"),
                                        AdmittanceMmhoReal = (float)c.Element(ns + "AdmittanceMmhoReal"),
                                        AdmittanceMmhoImaginary = (float)c.Element(ns + "AdmittanceMmhoImaginary")
                                    });
            }
            else
            {
                admittancePoints = (from c in fragment.DescendantsAndSelf(ns + "AdmittanceCurve")
                                    .Descendants(ns + "Reference")
                                    .Descendants(ns + "PressureValueSetPoints")
                                    .Elements(ns + "Calculated")
                                    select new
                                    {
                                        PneumaticPressurePa = (string)c.Element(ns + "PneumaticPressurePa"),
                                        AdmittanceMmhoReal = (float)c.Element(ns + "AdmittanceMmhoReal")
                                    });
            }

            // The query result is never an IList, so ToList runs. This makes the casts execute
            // here and fixes the points as a list that the caller can count and index.
            return admittancePoints as IList<System.Object> ?? admittancePoints.ToList();
        }

        /// <summary>
        /// A curve counts as measured when any Reference element exists under it. The unmeasured
        /// query in GetAdmittancePoints also requires Reference, so a curve without Reference
        /// always ends up with zero points and the default curve.
        /// </summary>
        private static bool IsAdmittanceCurveMeasured(XElement fragment)
        {
            XNamespace ns = fragment.GetDefaultNamespace();

            return fragment.DescendantsAndSelf(ns + "AdmittanceCurve")
                .Descendants(ns + "Reference").Any();
        }

        /// <summary>
        /// Converts one source curve into a PressureValueSetPoints element holding one
        /// ComplianceType per point and a closing Default element with unit references. A curve
        /// with no points gets a fixed AdmittanceCurve instead.
        /// </summary>
        private static XElement ConvertAdmittanceCurve(XElement fragment)
        {
            if (fragment == null) return null;

            var ns = fragment.GetDefaultNamespace();
            bool isMeasured = IsAdmittanceCurveMeasured(fragment);
            IList<System.Object> admittancePoints = GetAdmittancePoints(fragment, isMeasured);
            int numberOfPoints = admittancePoints.Count;

            // Zero points produces a fixed two-part element with pressures of -200 and -198 and
            // admittance of 0, so callers always receive a non-empty element.
            if (numberOfPoints == 0)
            {
                return new XElement("AdmittanceCurve",
                    new XElement("PressureValueSetPoints",
                        new XElement("Default", "true"),
                        new XElement("ComplianceType",
                            new XElement("PneumaticPressurePa", "-200"),
                            new XElement("AdmittanceMmhoReal", "0"))),
                    new XElement("PressureList",
                        new XElement("PneumaticPressurePa", "-198"),
                        new XElement("AdmittanceMmhoReal", "0")));
            }

            // The count can never be negative, so this branch covers every case not handled above,
            // and the null at the end is reached only if that changes.
            if (numberOfPoints > 0)
            {
                string imaginaryUnitId = null;
                string realUnitId = null;

                // Measured curves take both unit references from the first Reference/Measurement.
                // Other curves take only the real unit from the first ComputedAdmittanceCurveList,
                // which leaves the imaginary unit to the default below.
                if (isMeasured)
                {
                    var admittanceMeasurement = fragment.Descendants(ns + "Reference").Descendants(ns + "Measurement").FirstOrDefault();

                    if (admittanceMeasurement != null)
                    {
                        XElement reUnitRef = admittanceMeasurement.Element(ns + "RealAdmittanceUnitRef");
                        realUnitId = reUnitRef == null ? null : reUnitRef.Value;

                        XElement unitRef = admittanceMeasurement.Element(ns + "ImaginaryAdmittanceUnitRef");
                        imaginaryUnitId = unitRef == null ? null : unitRef.Value;
                    }
                }
                else
                {
                    var admittanceMeasurement = fragment.Descendants(ns + "Reference").Descendants(ns + "ComputedAdmittanceCurveList")
                        .FirstOrDefault();
                    if (admittanceMeasurement != null)
                    {
                        XElement arefUnitRef = admittanceMeasurement.Element(ns + "AdmittanceUnitRef");
                        realUnitId = arefUnitRef == null ? null : arefUnitRef.Value;
                    }
                }

                // A missing unit or the value "DA" is replaced with fixed codes: "1" for the
                // imaginary unit and "2" for the real unit.
                if (imaginaryUnitId == null || imaginaryUnitId == "DA")
                {
                    imaginaryUnitId = "1";
                }

                if (realUnitId == null || realUnitId == "DA")
                {
                    realUnitId = "2";
                }

                List<Point> doubleList = new List<Point>();

                // Each point is turned into a Point built from the parsed pressure, the real part,
                // the imaginary part (0 for unmeasured curves) and the point's index in the list.
                // The dynamic parameter is needed because the points are anonymous types held as
                // object.
                doubleList.AddRange(isMeasured
                    ? admittancePoints.Select<object, Point>((dynamic t, int i) => new Point(ValueConverter.GetDoubleValue(t.PneumaticPressurePa), (double)t.AdmittanceMmhoReal, (double)t.AdmittanceMmhoImaginary, i))
                    : admittancePoints.Select<object, Point>((dynamic t, int i) => new Point(ValueConverter.GetDoubleValue(t.PneumaticPressurePa), (double)t.AdmittanceMmhoReal, 0, i)));

                // Only curves with more than 250 points go through
                // DataReduction.DpReductionVariant with a limit of 250. A 300-point curve is
                // reduced; a curve of exactly 250 points is passed through unchanged.
                List<Point> doubles = (numberOfPoints > 250) ? DataReduction.DpReductionVariant(doubleList, 250) : doubleList;

                XElement pressureValueSetPoints = new XElement("PressureValueSetPoints");

                // Pressure is rounded with Math.Round, which uses banker's rounding, so -12.5
                // becomes -12 and -13.5 becomes -14.
                foreach (Point point in doubles)
                {
                    if (isMeasured)
                    {

                        pressureValueSetPoints.Add(new XElement("ComplianceType",
                            new XElement("PneumaticPressurePa", Math.Round(point.Presssure)),
                            new XElement("Calculated",
                                new XElement("AdmittanceMmhoReal", ValueConverter.GetFormat500ComplianceValue(point.G, realUnitId)),
                                new XElement("AdmittanceMmhoImaginary", ValueConverter.GetFormat500ComplianceValue(point.B, imaginaryUnitId)))));
                    }
                    else
                    {
                        // Unmeasured curves still get an AdmittanceMmhoImaginary child, with a
                        // literal 0, so both kinds of point have the same shape.
                        pressureValueSetPoints.Add(new XElement("ComplianceType",
                                                new XElement("PneumaticPressurePa", Math.Round(point.Presssure)),
                                                new XElement("Calculated",
                                                        new XElement("AdmittanceMmhoReal", ValueConverter.GetFormat500ComplianceValue(point.G, realUnitId)),
                                                        new XElement("AdmittanceMmhoImaginary", 0))));
                    }
                }

                // The unit element is added after all points, so it is always the last child of
                // PressureValueSetPoints.
                XElement measurementType = new XElement("Default");

                if (isMeasured)
                {
                    // For measured curves the imaginary unit id is written as
                    // TympanometryPeakPressureUnitRef; unmeasured curves repeat the real unit
                    // there.
                    measurementType.Add(new XElement("AdmittanceUnitRef", realUnitId),
                        new XElement("TympanometryPeakPressureUnitRef", imaginaryUnitId));
                }
                else
                {
                    measurementType.Add(new XElement("AdmittanceUnitRef", realUnitId),
                        new XElement("TympanometryPeakPressureUnitRef", realUnitId));
                }

                pressureValueSetPoints.Add(measurementType);

                // The element returned is named PressureValueSetPoints, not AdmittanceCurve, and
                // has no namespace.
                return pressureValueSetPoints;
            }

            return null;
        }

        /// <summary>
        /// Picks which reflex tests to keep when there are more than the allowed number. Tests are
        /// ranked by group number, then by signal level, and the first maxNumberOfCurves are kept.
        /// Null or empty input gives an empty list.
        /// </summary>
        private static List<XElement> GetPreferredReflexCurves(List<XElement> reflexTests, int maxNumberOfCurves)
        {
            var results = new List<XElement>();

            if (reflexTests == null || reflexTests.Count == 0)
            {
                return results;
            }

            // create our ReflexCurveData objects
            List<ReflexCurveData> reflexCurveDataList = new List<ReflexCurveData>();

            foreach (XElement reflexTest in reflexTests)
            {
                XNamespace ns = reflexTest.GetDefaultNamespace();

                // A test counts as measured when it has Reference/Measurement/Calculated. Measured
                // tests get a fixed unit string; other tests read it from the first
                // DeviationFromMeansUnitRef.
                var isMeasured = reflexTest.Descendants(ns + "Reference").Descendants(ns + "Measurement").Elements(ns + "Calculated").Any();

                string signalLevel = GetElementValue(reflexTest.Element(ns + "PageId"));
                string unitId = isMeasured ? "TMP_HEARING_LEVEL_DEVIATION_FROM_MEANS_OF_MEANS_OF_MEANS" : GetFirstOrDefaultValue(reflexTest.Descendants(ns + "TestResult").Descendants(ns + "ComputedHearingLevelDeviationFromMeansList").Elements(ns + "DeviationFromMeansUnitRef"));

                string side = GetFirstOrDefaultValue(reflexTest.Descendants(ns + "TestResult").Elements(ns + "Side"));

                // Group 1 requires both side "Unknown" and a PageId equal to the fixed string.
                // Ipsilateral tests go to group 3, Contralateral to group 4 and everything else to
                // group 5. No test is ever put in group 2.
                if (side == "Unknown" && signalLevel == "TMP_HEARING_LEVEL_DEVIATION_FROM_MEANS_OF_MEANS_OF_MEANS")
                {
                    // Only group 1 entries carry a SignalLevel. The others keep null, which the
                    // default string comparer sorts before any non-null value.
                    reflexCurveDataList.Add(new ReflexCurveData
                    {
                        GroupNumber = 1,
                        ReflexTest = reflexTest,
                        SignalLevel = unitId
                    });
                }
                else if (side == "Ipsilateral")
                {
                    reflexCurveDataList.Add(new ReflexCurveData
                    {
                        GroupNumber = 3,
                        ReflexTest = reflexTest
                    });
                }
                else if (side == "Contralateral")
                {
                    reflexCurveDataList.Add(new ReflexCurveData
                    {
                        GroupNumber = 4,
                        ReflexTest = reflexTest
                    });
                }
                else
                {
                    reflexCurveDataList.Add(new ReflexCurveData
                    {
                        GroupNumber = 5,
                        ReflexTest = reflexTest
                    });
                }
            }

            // OrderBy is stable, so tests with equal keys keep document order. For example, with
            // 10 Ipsilateral and 10 Contralateral tests and a limit of 16, all 10 Ipsilateral
            // tests are kept together with the first 6 Contralateral tests.
            var orderedGroupedCurves = reflexCurveDataList
                .OrderBy(x => x.GroupNumber)
                .ThenBy(x => x.SignalLevel)
                .Take(maxNumberOfCurves);
            results.AddRange(orderedGroupedCurves.Select(orderedGroupedCurve => orderedGroupedCurve.ReflexTest));
            return results;
        }

        /// <summary>
        /// Pairs a source reflex test with the sort keys GetPreferredReflexCurves ranks it by.
        /// </summary>
        private class ReflexCurveData
        {
            /// <summary>
            /// Lower numbers are kept first when tests have to be dropped.
            /// </summary>
            public int GroupNumber { get; set; }
            public XElement ReflexTest { get; set; }
            /// <summary>
            /// Secondary sort key, set only for group 1 entries.
            /// </summary>
            public string SignalLevel { get; set; }
        }

        /// <summary>
        /// Converts each source ReflexTest into a target ReflexTest holding either curve points
        /// with units or a placeholder threshold, plus an optional response and a probe-tip
        /// condition. If there are more than 16 tests, GetPreferredReflexCurves picks which 16 to
        /// convert.
        /// </summary>
        private static List<XElement> ConvertReflexCurves(XDocument doc501, XDocument doc500)
        {
            XNamespace ns501 = doc501.Root == null ? null : doc501.Root.GetDefaultNamespace();
            XNamespace ns500 = doc500.Root == null ? null : doc500.Root.GetDefaultNamespace();

            var result = new List<XElement>();
            var reflexCurves = doc501.Descendants(ns501 + "ReflexTest").ToList();
            const int maxCurves = 16;
            if (reflexCurves.Count > maxCurves)
            {
                reflexCurves = GetPreferredReflexCurves(reflexCurves, maxCurves);
            }

            // Each test is converted inside its own try block, so a failing test is logged and
            // left out while the rest are still returned.
            foreach (XElement reflexCurveFragment in reflexCurves)
            {
                try
                {
                    XElement convertedReflexTest = new XElement(ns500 + "ReflexTest");

                    var testResults = reflexCurveFragment.Descendants(ns501 + "ContainedMeasuredValue");

                    // The presence of AcousticReflexThresholdDeterminationList decides which point
                    // list, unit source and formula are used below.
                    bool measured = testResults.Descendants(ns501 + "AcousticReflexThresholdDeterminationList").Any();

                    // Units come from the first IpsilateralCurve under the list that matches the
                    // mode. GetAdmittanceUnit returns null when no such curve exists, and the
                    // point queries below would then fail on Item1 as soon as they produce a
                    // point, which drops this test.
                    Tuple<string, string> unitValueName = measured
                                                              ? GetAdmittanceUnit(
                                                                  reflexCurveFragment
                                                                      .Descendants(ns501 + "ContainedMeasuredValue")
                                                                      .Descendants(ns501 + "ReflexCurveList")
                                                                      .Descendants(ns501 + "IpsilateralCurve")
                                                                      .FirstOrDefault())
                                                              : GetAdmittanceUnit(
                                                                  reflexCurveFragment
                                                                      .Descendants(ns501 + "ContainedMeasuredValue")
                                                                      .Descendants(ns501 + "ReflexCurveValueList")
                                                                      .Descendants(ns501 + "IpsilateralCurve")
                                                                      .FirstOrDefault());

                    // ReSharper disable PossibleMultipleEnumeration

                    int numReflexCurvesToSave = 128;

                    IEnumerable<dynamic> enumerable = new List<System.Object>();

                    if (measured)
                    {
                        //Shift axis so that ABR is 0 point
                        double? contralateralZero = ValueConverter.GetValueOrNull<double>(testResults
                                                                    .Descendants(ns501 + "ReflexCurveList")
                                                                    .Descendants(ns501 + "ContralateralCurve").FirstOrDefault());
                        // The first contralateral and ipsilateral curve values act as the zero
                        // point. Every measured point is shifted by them, and the combined
                        // magnitude at that zero point is subtracted.
                        double? ipsilateralZero = ValueConverter.GetValueOrNull<double>(testResults
                                                                    .Descendants(ns501 + "ReflexCurveList")
                                                                    .Descendants(ns501 + "IpsilateralCurve").FirstOrDefault());

                        // At most 128 points are read. Worked example: zeros 3 and 4 give a base
                        // magnitude of 5; a point with Pressure 3 and DeltaPressure 4 becomes 6
                        // and 8, whose magnitude is 10, so the stored value is 10 - 5 = 5. If
                        // either zero is missing, the nullable sums are null and both magnitudes
                        // fall back to 0, so every point gets 0.
                        enumerable = from x in testResults.Descendants(ns501 + "ReflexCurveList")
                                         .Descendants(ns501 + "PostambularDeltaPressure")
                                         .Descendants(ns501 + "MeasuredPressureListValue")
                                         .Take(numReflexCurvesToSave)
                                     let contralateralValue = ValueConverter.GetValueOrNull<double>(x.Element(ns501 + "Pressure")) + contralateralZero
                                     let ipsilateralValue = ValueConverter.GetValueOrNull<double>(x.Element(ns501 + "DeltaPressure")) + ipsilateralZero
                                     let numericY0 = contralateralZero.HasValue && ipsilateralZero.HasValue
                                         ? Math.Sqrt((contralateralZero.Value * contralateralZero.Value) + (ipsilateralZero.Value * ipsilateralZero.Value))
                                         : 0d
                                     let numericY = contralateralValue.HasValue && ipsilateralValue.HasValue
                                         ? Math.Sqrt((contralateralValue.Value * contralateralValue.Value) + (ipsilateralValue.Value * ipsilateralValue.Value))
                                         : 0d
                                     let numericDeltaY = numericY - numericY0
                                     select Tuple.Create((string)x.Element(ns501 + "Value"),
                                         ValueConverter.GetFormat500ComplianceValue(numericDeltaY, unitValueName.Item1),
                                         ValueConverter.GetFormat500ComplianceValue(0d, unitValueName.Item2));
                    }
                    else
                    {
                        // Unmeasured tests use at most 128 ipsilateral ReflexCurveValueListPoint
                        // entries. YAxisAdded is converted with the first unit, and the third item
                        // is a literal 0.
                        enumerable = testResults.Descendants(ns501 + "ReflexCurveValueList")
                            .Descendants(ns501 + "IpsilateralCurve")
                            .Descendants(ns501 + "ReflexCurveValueListPoint").Take(numReflexCurvesToSave)
                            .Select(x => Tuple.Create((string)x.Element(ns501 + "Value"), ValueConverter.GetFormat500ComplianceValue(x.Element(ns501 + "YAxisAdded"), unitValueName.Item1), 0));
                    }

                    // A test without any points still gets a ReflexThreshold with value 0 under
                    // Response instead of an empty curve.
                    if (enumerable.Any())
                    {
                        XElement reflexCurveData = new XElement(ns500 + "ReflexCurveData");

                        foreach (var t in enumerable)
                        {
                            // The stimulus level is rounded to three decimals, so 12.34567 becomes
                            // 12.346.
                            XElement xyPoint = new XElement(ns500 + "XYPoint",
                                    new XElement(ns500 + "StimulusLevel", Math.Round(ValueConverter.GetValueOrNull<double>(t.Item1) * 1000d) / 1000d));

                            XElement xyPointItem2 = measured ?
                                        new XElement(ns500 + "Calculated",
                                            new XElement(ns500 + "AdmittanceMmhoReal", t.Item2),
                                            new XElement(ns500 + "AdmittanceMmhoImaginary", t.Item3)) :
                                        new XElement(ns500 + "Calculated",
                                            new XElement(ns500 + "AdmittanceMmhoReal", t.Item2),
                                            new XElement(ns500 + "AdmittanceMmhoImaginary", t.Item3));
                            xyPoint.Add(xyPointItem2);

                            reflexCurveData.Add(xyPoint);
                        }

                        // With points present, unitValueName cannot be null here, because the
                        // queries above dereference it while producing each point.
                        if (unitValueName != null)
                        {
                            // Measured curves write both units; other curves repeat the first unit
                            // for both references.
                            XElement unitReferences = measured
                                ? new XElement(ns500 + "Default",
                                    new XElement(ns500 + "AdmittanceUnitRef", FixInvalidEnum(unitValueName.Item1)),
                                    new XElement(ns500 + "TympanometryPeakPressureUnitRef", FixInvalidEnum(unitValueName.Item2)))
                                : new XElement(ns500 + "Default",
                                    new XElement(ns500 + "AdmittanceUnitRef", FixInvalidEnum(unitValueName.Item1)),
                                    new XElement(ns500 + "TympanometryPeakPressureUnitRef", FixInvalidEnum(unitValueName.Item1)));

                            reflexCurveData.Add(unitReferences);
                        }

                        convertedReflexTest.Add(reflexCurveData);
                    }
                    else
                    {
                        XElement response = new XElement(ns500 + "Response");
                        XElement reflexThreshold = new XElement(ns500 + "ReflexThreshold", new XElement(ns500 + "Value", 0)); // no available data for ReflexThreshold
                        response.Add(reflexThreshold);
                        convertedReflexTest.Add(response);
                    }

                    //There might not always be a presence of ResultOfReflexTest. If it is present, however, it might be inconclusive.
                    if (reflexCurveFragment.Elements(ns501 + "ResultOfReflexTest").FirstOrDefault() != null)
                    {
                        XElement convertOfReflexTest = ConvertResultOfReflexTest(reflexCurveFragment);

                        if (convertOfReflexTest != null && !convertOfReflexTest.IsEmpty)
                        {
                            convertedReflexTest.Add(convertOfReflexTest);
                        }
                    }

                    // This may return null when the test has no ProtectorTip; XContainer.Add
                    // ignores null, so the test is still added without a condition.
                    XElement xConvertAdmittanceMeasurementCondition = ConvertAdmittanceMeasurementCondition(reflexCurveFragment);
                    convertedReflexTest.Add(xConvertAdmittanceMeasurementCondition);
                    result.Add(convertedReflexTest);
                }
                catch (Exception exc)
                {
                    log.ErrorFormat("Exception while converting reflex tests: {0}", exc);
                }
            }
            return result;
        }

        /// <summary>
        /// Parses XML Schema boolean text ("true", "false", "1" or "0"). Any other text throws
        /// inside XmlConvert, is logged, and gives null, which ConvertResultOfReflexTest uses to
        /// try its text mappings instead.
        /// </summary>
        private static bool? GetXmlBool(string val)
        {
            try
            {
                bool result = System.Xml.XmlConvert.ToBoolean(val);
                return result;
            }
            catch (Exception exc)
            {
                log.ErrorFormat("GetXmlBool exception {0}", exc);
            }

            return null;
        }
        /// <summary>
        /// Maps the first element found under ResultOfReflexTest to a single response element. The
        /// element name depends on the test's first TestResult/ValueReference, and the method
        /// returns null when ResultOfReflexTest contains no element.
        /// </summary>
        private static XElement ConvertResultOfReflexTest(XElement reflexTest)
        {
            if (reflexTest == null) return null;

            XNamespace ns = reflexTest.GetDefaultNamespace();

            XElement resultOfReflexTest = reflexTest.Elements(ns + "ResultOfReflexTest").Descendants().FirstOrDefault();
            string unitValueName = GetFirstOrDefaultValue(reflexTest.Descendants(ns + "TestResult").Elements(ns + "ValueReference"));

            string value = null;

            if (resultOfReflexTest != null)
            {
                // Boolean text maps to Pass or Fail, two named values are renamed, and any other
                // text passes through unchanged. For example, "1" becomes "Pass" and
                // "NotObtainable" becomes "NotObtained".
                bool? isResultBoolean = GetXmlBool(resultOfReflexTest.Value);
                if (isResultBoolean != null)
                {
                    value = isResultBoolean == true ? "Pass" : "Fail";
                }
                else if (resultOfReflexTest.Value == @"ObtainableButUninterpretable")
                {
                    value = @"AbnormalUninterpretable";
                }
                else if (resultOfReflexTest.Value == @"NotObtainable")
                {
                    value = @"NotObtained";
                }
                else
                {
                    value = resultOfReflexTest.Value;
                }
            }

            if (resultOfReflexTest != null && unitValueName != @"AcousticReflexMayOrMayNotPresent" && unitValueName != @"AcousticReflexNotResolvedByProtocol")
            {
                if (value != @"Indeterminate" || value != @"Normal")
                {
                    // general response
                    return new XElement("Response", value);
                }
            }

            // For AcousticReflexMayOrMayNotPresent, the mapped values MayOrMayNotPresent and
            // Normal give ResponseIsApparentThreshold. Any other value falls through to the next
            // check, which writes the unmapped source text.
            if (resultOfReflexTest != null && unitValueName == @"AcousticReflexMayOrMayNotPresent")
            {
                if (value == @"MayOrMayNotPresent" || value == @"Normal")
                {
                    // general response - apparant threshold
                    return new XElement("ResponseIsApparentThreshold", value);
                }
            }

            if (resultOfReflexTest != null && unitValueName == @"AcousticReflexMayOrMayNotPresent")
            {
                if (value != @"MayOrMayNotPresent" && value != @"Normal")
                {
                    // general response - not resolved by protocol
                    return new XElement("ResponseNotResolvedByProtocol", resultOfReflexTest.Value);
                }
            }

            // AcousticReflexNotResolvedByProtocol always gives ResponseSpecific with the raw
            // source text, not the mapped value.
            if (resultOfReflexTest != null && unitValueName == @"AcousticReflexNotResolvedByProtocol")
            {
                // specific response
                return new XElement("ResponseSpecific", resultOfReflexTest.Value);
            }

            return null;
        }

        /// <summary>
        /// Returns the unit pair for a reflex curve: both items equal the ValueReference text when
        /// present, otherwise the Y1 and Y2 unit names, either of which may be null. Returns null
        /// for a null fragment.
        /// </summary>
        private static Tuple<string, string> GetAdmittanceUnit(XElement fragment)
        {
            if (fragment == null) return null;

            var ns = fragment.GetDefaultNamespace();

            string unitValueName = GetFirstOrDefaultValue(fragment.Elements(ns + "Y1AdmittanceUnitValueName"));
            string unitValueName2 = GetFirstOrDefaultValue(fragment.Elements(ns + "Y2AdmittanceUnitValueName"));

            string unitFromReference = GetFirstOrDefaultValue(fragment.Elements(ns + "ValueReference"));

            if (unitFromReference == null)
            {
                return new Tuple<string, string>(unitValueName, unitValueName2);
            }

            return new Tuple<string, string>(unitFromReference, unitFromReference);
        }

        /// <summary>
        /// Builds MaximumAdmittance from the ComplianceType produced by GetCompliance. A null
        /// fragment gives the fixed default content, while an empty fragment gives null so that the
        /// caller leaves it out.
        /// </summary>
        private static XElement ConvertMaximumAdmittance(XElement fragment)
        {
            XElement maximumAdmittanceElement = new XElement("MaximumAdmittance");

            if (fragment == null)
            {
                maximumAdmittanceElement.Add(GetDefaultComplianceTypeElement().Elements());
                return maximumAdmittanceElement;
            }

            XNamespace ns = fragment.GetDefaultNamespace();

            if (fragment.IsEmpty)
            {
                return null;
            }

            // The measured and unmeasured layouts differ in where the value and unit are read,
            // which GetComplianceTypeValues handles.
            bool isMeasured = fragment.Descendants(ns + "ComplianceType").Any();

            maximumAdmittanceElement.Add(GetCompliance(fragment, isMeasured).Elements());

            return maximumAdmittanceElement;
        }

        /// <summary>
        /// Fixed ComplianceType content with -999999 values and a PaDaPa unit reference, used when
        /// the source has no maximum-admittance measurement. Only its children are copied by the
        /// caller.
        /// </summary>
        private static XElement GetDefaultComplianceTypeElement()
        {
            XElement complianceTypeElement = new XElement("ComplianceType");

            complianceTypeElement.Add(new XElement("Calculated",
                                new XElement("AdmittanceMmhoReal", "-999999"),
                                new XElement("AdmittanceMmhoImaginary", "-999999")));

            complianceTypeElement.Add(new XElement("PneumaticPressurePa",
                                            new XElement("Value", "-999999"),
                                            new XElement("ValueReference", "PaDaPa")));

            return complianceTypeElement;
        }

        /// <summary>
        /// Builds a ComplianceType with a Calculated part and a Default unit part from the value
        /// dictionary. The dictionary's pressure entry feeds AdmittanceMmhoReal and its admittance
        /// entry feeds AdmittanceMmhoImaginary.
        /// </summary>
        private static XElement GetCompliance(XElement fragment, bool isMeasured)
        {
            XElement compliance = new XElement("ComplianceType");

            var values = GetComplianceTypeValues(fragment, isMeasured);

            // The dictionary values are dynamic, so the GetFormat500ComplianceValue overload is
            // chosen at run time from the stored type: double for measured values, and string or
            // int in the other cases.
            var unitRef = ValueConverter.GetFormat500ComplianceValue(values["pneumaticPressurePa"], values["pneumaticPressurePaUnit"]);
            var unitRefDouble = ValueConverter.GetFormat500ComplianceValue(values["admittanceMmhoReal"], values["admittanceMmhoRealUnit"]);

            compliance.Add(new XElement("Calculated",
                new XElement("AdmittanceMmhoReal", unitRef),
                new XElement("AdmittanceMmhoImaginary", unitRefDouble)));

            compliance.Add(new XElement("Default",
                new XElement("AdmittanceUnitRef", values["pneumaticPressurePaUnit"]),
                new XElement("TympanometryPeakPressureUnitRef", values["admittanceMmhoRealUnit"])));

            return compliance;
        }

        /// <summary>
        /// Collects two values and their units under fixed keys for GetCompliance. For unmeasured
        /// fragments the admittance value fills the pressure slot, and the admittance slot holds
        /// the integer 0.
        /// </summary>
        private static Dictionary<string, dynamic> GetComplianceTypeValues(XElement fragment, bool isMeasured)
        {
            Dictionary<string, dynamic> dictionaryForReturn;

            // Both callers check for null before calling GetCompliance, so this fixed set of
            // string values is not reached through them.
            if (fragment == null)
            {
                dictionaryForReturn = new Dictionary<string, dynamic>();

                dictionaryForReturn.Add("pneumaticPressurePa", "-347.00");
                dictionaryForReturn.Add("pneumaticPressurePaUnit", "DaPa");
                dictionaryForReturn.Add("admittanceMmhoReal", "-.2");
                dictionaryForReturn.Add("admittanceMmhoRealUnit", "undefined");

                return dictionaryForReturn;
            }

            XNamespace ns = fragment.GetDefaultNamespace();

            if (isMeasured)
            {
                var pneumaticPressurePa = ValueConverter.GetDoubleValue(GetFirstOrDefaultValue(fragment.Descendants(ns + "PneumaticPressurePa").Elements(ns + "Value")));
                var admittanceMmhoReal = ValueConverter.GetDoubleValue(GetFirstOrDefaultValue(fragment.Descendants(ns + "AdmittanceMmhoReal").Elements(ns + "Value")));
                // The unit under the key pneumaticPressurePaUnit comes from AdmittanceUnitRef, and
                // the one under admittanceMmhoRealUnit comes from TympanometryPeakPressureUnitRef.
                var admittanceUnitRef = FixInvalidEnum(GetFirstOrDefaultValue(fragment.Descendants(ns + "AdmittanceUnitRef").Elements(ns + "ValueReference")));
                var tympanometryPeakPressureUnitRef = FixInvalidEnum(GetFirstOrDefaultValue(fragment.Descendants(ns + "TympanometryPeakPressureUnitRef").Elements(ns + "ValueReference")));

                dictionaryForReturn = new Dictionary<string, dynamic>();

                dictionaryForReturn.Add("pneumaticPressurePa", pneumaticPressurePa);
                dictionaryForReturn.Add("pneumaticPressurePaUnit", admittanceUnitRef);
                dictionaryForReturn.Add("admittanceMmhoReal", admittanceMmhoReal);
                dictionaryForReturn.Add("admittanceMmhoRealUnit", tympanometryPeakPressureUnitRef);
            }
            else
            {
                // Example: AdmittanceMmhoReal with Value "0.7" and ValueReference "X" gives the
                // parsed 0.7 under the pressure key, unit "X" under both unit keys, and 0 as the
                // admittance value.
                var admittanceMmhoReal = ValueConverter.GetDoubleValue(GetFirstOrDefaultValue(fragment.Descendants(ns + "AdmittanceMmhoReal").Elements(ns + "Value")));
                var admittanceMmhoRealUnit = FixInvalidEnum(GetFirstOrDefaultValue(fragment.Descendants(ns + "AdmittanceMmhoReal").Elements(ns + "ValueReference")));

                dictionaryForReturn = new Dictionary<string, dynamic>();

                dictionaryForReturn.Add("pneumaticPressurePa", admittanceMmhoReal);
                dictionaryForReturn.Add("pneumaticPressurePaUnit", admittanceMmhoRealUnit);
                dictionaryForReturn.Add("admittanceMmhoReal", 0);
                dictionaryForReturn.Add("admittanceMmhoRealUnit", admittanceMmhoRealUnit);
            }
            return dictionaryForReturn;
        }

        /// <summary>
        /// Wraps the children of GetCompliance, a Calculated element and a Default element, in
        /// CanalVolume. Returns null for a missing or empty source element.
        /// </summary>
        private static XElement ConvertCanalVolume(XElement fragment)
        {
            if (fragment == null || fragment.IsEmpty) return null;

            var ns = fragment.GetDefaultNamespace();

            bool isMeasured = fragment.Descendants(ns + "ComplianceType").Any();

            XElement canalVolume = new XElement("CanalVolume");

            canalVolume.Add(GetCompliance(fragment, isMeasured).Elements());

            return canalVolume;
        }


        /// <summary>
        /// Builds a Gradient holding a copied ComplianceType and a PneumaticPressurePaUnitRef. The
        /// values come from the peak-gradient data when it exists and from a fallback pressure
        /// otherwise, with fixed defaults when values are missing.
        /// </summary>
        private static XElement ConvertGradient(XElement fragment)
        {
            if (fragment == null) return null;

            XNamespace ns = fragment.GetDefaultNamespace();

            // Without ComplianceType the result is an empty Gradient, which ConvertTympTestData
            // leaves out because it has no elements.
            if (!fragment.Descendants(ns + "ComplianceType").Any())
            {
                // not measured - empty node
                return new XElement("Gradient");
            }

            //container for two empty or filled gradient elements
            XElement gradient = new XElement("Gradient");

            var gradientsPresent = fragment.Descendants(ns + "ComplianceType").Elements(ns + "Gradient").Any();

            string maximumLevel1 = null;
            string minimumLevel2 = null;
            string pneumaticPressurePa = null;
            string unitId = null;

            // node "Gradient" - if present, then peak gradient is available
            if (gradientsPresent)
            {
                // The values are searched under Gradient at any depth, but the unit is found only
                // when Gradient is a direct child of the fragment, so a deeper Gradient leaves
                // unitId null.
                maximumLevel1 = GetFirstOrDefaultValue(fragment.Descendants(ns + "Gradient").Descendants(ns + "AdmittancePressureCurvePeakToAntiResonantPeakValue").Elements(ns + "Value"));
                minimumLevel2 = GetFirstOrDefaultValue(fragment.Descendants(ns + "Gradient").Descendants(ns + "AdmittancePressureCurvePeakToAntiResonantPeakValue").Elements(ns + "MinimumLevel2"));
                unitId = FixInvalidEnum(GetFirstOrDefaultValue(fragment.Elements(ns + "Gradient").Descendants(ns + "AdmittancePressureCurvePeakToAntiResonantPeakValue").Elements(ns + "ValueReference")));
            }
            else
            {
                // does not satisfy compliance type -more default values
                pneumaticPressurePa = GetFirstOrDefaultValue(fragment.Descendants(ns + "Gradient").Descendants(ns + "Calculated").Elements(ns + "PneumaticPressurePa"));
                // The fallback reads the pressure and its unit from Gradient/Calculated, again
                // requiring a direct Gradient child for the unit.
                unitId = FixInvalidEnum(GetFirstOrDefaultValue(fragment.Elements(ns + "Gradient").Descendants(ns + "Calculated").Elements(ns + "PneumaticPressurePaUnitRef")));
            }

            // Missing values are written as "-1" for both peak-gradient parts, or as "200" for the
            // fallback pressure with admittance "0". The XElement copy constructor adds a copy of
            // the ComplianceType built inline.
            gradient.Add((gradientsPresent) ?

                new XElement(
                new XElement("ComplianceType",     // left (the only measured for gradient)
                    new XElement("PneumaticPressurePa", maximumLevel1 == null ? "-1" : ValueConverter.GetFormat500ComplianceValue(ValueConverter.GetDoubleValue(maximumLevel1), unitId).ToString()),
                    new XElement("AdmittanceMmhoReal", minimumLevel2 == null ? "-1" : ValueConverter.GetFormat500ComplianceValue(ValueConverter.GetDoubleValue(minimumLevel2), unitId).ToString()))) :

                new XElement(                                   // right
                new XElement("ComplianceType",
                new XElement("PneumaticPressurePa", pneumaticPressurePa == null ? "200" : ValueConverter.GetFormat500ComplianceValue(ValueConverter.GetDoubleValue(pneumaticPressurePa), unitId).ToString()),
                new XElement("AdmittanceMmhoReal", "0"))));

            // A null unit produces an empty PneumaticPressurePaUnitRef element.
            gradient.Add(new XElement(new XElement("PneumaticPressurePaUnitRef", unitId)));

            return gradient;
        }

        /// <summary>
        /// Copies a temperature condition: the unit id (defaulting to "DegF"), the first Value
        /// text, and its integer form as TemperatureF. Returns null when the fragment has no child
        /// elements.
        /// </summary>
        private static XElement ConvertMeasurementCondition(XElement fragment)
        {
            if (fragment == null) return null;
            XNamespace ns = fragment.GetDefaultNamespace();

            if (!fragment.Descendants().Any()) return null;

            XElement measurementCondition = new XElement("MeasurementCondition");
            string temperatureUnitId = GetFirstOrDefaultValue(fragment.Elements(ns + "TemperatureUnitId")) ?? "DegF";
            // First throws when the fragment has descendants but no Value child anywhere, and the
            // exception propagates to the caller's exception handling.
            string temperatureValue = fragment.DescendantsAndSelf().Elements(ns + "Value").First().Value;
            int temperatureValueAsInt32;

            // When parsing fails the integer stays 0, so "37" gives 37 while "98.6" gives 0.
            Int32.TryParse(fragment.DescendantsAndSelf().Elements(ns + "Value").First().Value, out temperatureValueAsInt32);

            measurementCondition.Add(new XElement[]{
                                        new XElement("TemperatureUnitId", temperatureUnitId),
                                        new XElement("Value", temperatureValue),
                                        new XElement("TemperatureF", temperatureValueAsInt32)
                                });

            return measurementCondition;
        }

        /// <summary>
        /// Builds the probe-tip MeasurementCondition of a reflex test from the ProtectorTip data,
        /// plus a canal volume. Returns null when no ProtectorTip exists anywhere under the test.
        /// </summary>
        private static XElement ConvertAdmittanceMeasurementCondition(XElement fragment)
        {
            if (fragment == null) return null;
            XNamespace ns = fragment.GetDefaultNamespace();

            if (!fragment.Descendants(ns + "ProtectorTip").Any()) return null;

            bool inUseInAdmittanceTest = fragment.Descendants(ns + "TipUsedInAdmittanceTest").Descendants(ns + "Probe").Any();
            bool inUseInPressureSystem = fragment.Descendants(ns + "ProtectorTip").Descendants(ns + "Probe")
                                            .Elements(ns + "InUseInPressureSystem").Any();
            bool inUseDuringProbing = fragment.Descendants(ns + "ProtectorTipUsedBeforeProbing")
                                        .Elements(ns + "Probe").Any();

            XElement measurementCondition = new XElement("MeasurementCondition");

            // The value is "true" when no TipUsedInAdmittanceTest/Probe exists or when an
            // InUseInPressureSystem flag is present; otherwise it is the first Probe text.
            string tipUsedInAdmittanceTest = !inUseInAdmittanceTest || inUseInPressureSystem ? @"true" : GetFirstOrDefaultValue(fragment.Descendants(ns + "TipUsedInAdmittanceTest").Elements(ns + "Probe"));
            string protectorTipId = GetFirstOrDefaultValue(fragment.Descendants(ns + "ProtectorTip").Elements(ns + "Probe"));
            string protectorTipDescription = GetFirstOrDefaultValue(fragment.Descendants(ns + "ProtectorTipDescriptor").Elements(ns + "ProbeDescriptor"));

            string tipUsedDuringProbing = GetFirstOrDefaultValue(fragment.Descendants(ns + "ProtectorTipUsedBeforeProbing").Elements(ns + "Probe"));
            // The value is "true" when no probe is recorded under ProtectorTipUsedBeforeProbing;
            // otherwise it is the first OtherProtectorTips probe, which may be null and then
            // omitted.
            string additionalProbes = inUseDuringProbing ? GetFirstOrDefaultValue(fragment.Descendants(ns + "OtherProtectorTips").Elements(ns + "Probe")) : @"true";
            string protectorTipPurpose = GetFirstOrDefaultValue(fragment.Descendants(ns + "ProtectorTipUsage").Elements(ns + "Probe"));

            string tipType = GetFirstOrDefaultValue(fragment.Descendants(ns + "ProtectorTipUsage").Elements(ns + "ShapeType"));

            // A missing or empty nested CanalVolume falls back to the fixed default, so
            // canalVolumeFormat500 is never null below.
            XElement canalVolumeFormat500 = ConvertCanalVolume(fragment.Descendants(ns + "CanalVolume").Elements(ns + "CanalVolume").FirstOrDefault()) ?? GetFormat500DefaultCanalVolume();

            // Null entries are skipped by Add, so only the values found appear, in this fixed
            // order. A converted volume has no Common child, so only its Calculated part is
            // copied; the default contributes both Calculated and Common.
            measurementCondition.Add(new[]{
                                        tipUsedInAdmittanceTest != null ?
                                            new XElement("TipUsedInAdmittanceTest", tipUsedInAdmittanceTest) : null,

                                        protectorTipId != null ?
                                            new XElement("ProtectorTipId", protectorTipId) : null,

                                        protectorTipDescription != null ?
                                            new XElement("ProtectorTipDescription", protectorTipDescription) : null,

                                        tipUsedDuringProbing != null?
                                            new XElement("TipUsedDuringProbing", tipUsedDuringProbing) : null,

                                        additionalProbes != null?
                                            new XElement("AdditionalProbes", additionalProbes) : null,

                                        protectorTipPurpose != null?
                                            new XElement("ProtectorTipPurpose", protectorTipPurpose) : null,

                                        tipType != null?
                                            new XElement("TipType", tipType) : null,

                                        canalVolumeFormat500.HasElements?
                                            new XElement("CanalVolume", canalVolumeFormat500.DescendantsAndSelf("Calculated"), canalVolumeFormat500.DescendantsAndSelf("Common"))
                                            : null
                                });

            return measurementCondition;
        }

        /// <summary>
        /// Fixed canal volume content with "DetailsUnknown" in every value, used when the test has
        /// no convertible canal volume.
        /// </summary>
        private static XElement GetFormat500DefaultCanalVolume()
        {
            XElement complianceTypeElement = new XElement("CanalVolume");

            complianceTypeElement.Add(new XElement("Calculated",
                                new XElement("AdmittanceMmhoReal", "DetailsUnknown"),
                                new XElement("AdmittanceMmhoImaginary", "DetailsUnknown")));

            complianceTypeElement.Add(new XElement("Common",
                                            new XElement("PneumaticPressurePa", "DetailsUnknown"),
                                            new XElement("PneumaticPressurePaUnitRef", "DetailsUnknown")));

            return complianceTypeElement;
        }

        /// <summary>
        /// Every input, null included, comes back equal to itself; "DaPa" is matched and replaced
        /// with the identical string.
        /// </summary>
        private static string FixInvalidEnum(string unitValueName)
        {
            return unitValueName == (@"DaPa") ? "DaPa" : unitValueName;
        }
    }
}
