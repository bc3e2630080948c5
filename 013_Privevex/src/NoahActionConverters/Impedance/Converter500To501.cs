/*
 * Converts an impedance measurement record from data standard 500 to data standard 501, taking and
 * returning the serialized XML as bytes. Convert parses the input, creates an empty 501 document
 * and copies the origin attribute. It then runs four section converters through Execute, so one
 * failing section is logged and skipped instead of ending the run. These converters read the 500
 * tree through its default namespace and append new elements to the 501 root, using shared helpers
 * for compliance curves, admittance, gradient, measurement condition and unit names. The result is
 * pruned of empty elements and namespaces and then serialized.
 */
namespace NoahActionConverters.Impedance
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Xml.Linq;
	using Privevex.Noah.ActionConverters;
	using log4net;
	using Microsoft.CSharp.RuntimeBinder;
	using NoahActionConverters;

	/// <summary>
	/// This class is to handle transformation between data standards of Impedance from Version 500 to Higher version (501) 
	/// </summary>
	partial class Converter500To501
	{
		/// <summary>
		/// This is the actual transform code that will be called in Production
		/// The xdoc is the element passed and also need to return a syntax generated element
		/// The .CS file must have the name of the Data Standard version number
		/// <param name="publicData">The public data.</param>
		/// </summary>
		/// <returns></returns>
		internal byte[] Convert(byte[] publicData)
		{
			try
			{
				// Any exception from parsing or from the steps outside Execute lands in the catch
				// below, and the caller gets null.
				var doc500 = XDocumentUtils.GetXDocument(publicData);
				// A document without a root element gives null at once, so the section converters
				// never have to handle a missing source root.
				if (doc500.Root == null)
				{
					return null;
				}

				var doc501 = XDocumentUtils.GetNewImpedanceDocument(501);

				// ConvertedFromDataStandard records where the data first came from. An existing
				// value is carried forward, so a record that started before 500 keeps its first
				// origin through later conversions.
				var convertedFrom = XDocumentUtils.GetRootAttribute(doc500, "ConvertedFromDataStandard");

				XDocumentUtils.UpdateConvertedFromDataStandardAttribute(doc501,
					string.IsNullOrEmpty(convertedFrom) ? 500.ToString() : convertedFrom);

				// Each section appends its output to doc501.Root, so the order of these calls sets
				// the order of sections in the output. Because each call is wrapped in Execute, an
				// exception in one section does not stop the next one.
				Execute(() => ConvertTympTestData(doc501, doc500)); //GotoRequirement 4A.8.9.2A-Req2
				Execute(() => ConvertReflexData(doc501, doc500)); //GotoRequirement 4A.8.9.2B-Req2
				Execute(() => ConvertEustachianTubeFunctionIntactEarDrumTestData(doc501, doc500)); //GotoRequirement 4A.8.9.2C-Req2
				Execute(() => ConvertEustachianTubeFunctionPerforatedEarDrumTestData(doc501, doc500)); //GotoRequirement 4A.8.9.2D-Req2

				// The cleanup runs after every section has been added, so a container left empty
				// by a converter is pruned here. Many converters build child elements with no
				// namespace inside ns501 parents, and RemoveEmptyNamespaces is applied to those as
				// well.
				XDocumentUtils.RemoveEmptyElements(doc501);
				XDocumentUtils.RemoveEmptyNamespaces(doc501);

				// DisableFormatting writes the XML with no added indentation or line breaks.
				return XDocumentUtils.GetByteArray(doc501, SaveOptions.DisableFormatting);
			}
			catch (Exception)
			{
			}

			return null;
		}

		/// <summary>
		/// Holds one point of a source reflex curve. Each value is nullable, so a missing or unset
		/// source value stays distinct from a real zero when ConvertReflexCurves later decides what
		/// to write.
		/// </summary>
		private class ReflexPoint500
		{
			/// <summary>
			/// Taken from StrapeziPressure and written out unchanged as the plot's
			/// StrapeziPressure.
			/// </summary>
			public double? Time { get; set; }
			/// <summary>
			/// Raw integer from the inner PercentAcousticReflex; it is scaled with the first
			/// compliance unit only when both values are present.
			/// </summary>
			public int? ArgumentCompliance1 { get; set; }
			/// <summary>
			/// Raw integer from AFTOAE_Max. Any non-zero value switches the whole curve to the
			/// two-value form.
			/// </summary>
			public int? ArgumentCompliance2 { get; set; }
		}

		/// <summary>
		/// Executes the specified action.
		/// </summary>
		/// <param name="action">The action.</param>
		/// <param name="callerName">Name of the caller.</param>
		private static void Execute(Action action, [CallerMemberName] string callerName = "")
		{
			// Every exception is caught so that one failing section cannot abort Convert.
			try
			{
				action();
			}
			catch (Exception exception)
			{
				// The compiler fills callerName with the name of the member that makes the call,
				// so every entry logged from Convert carries "Convert". The exception text is what
				// identifies the section that failed.
				Log.ErrorFormat("Failed to Execute source method: {0} -- {1}", callerName, exception);
			}
		}

		/// <summary>
		/// Converts the tymp test data. (Tymperatogram).
		/// </summary>
		/// <param name="doc501">The doc501.</param>
		/// <param name="doc500">The doc500.</param>
		private static void ConvertTympTestData(XDocument doc501, XDocument doc500)
		{
			// Both namespaces are read from the root's default namespace, so element lookups match
			// whatever namespace the document declares.
			var ns500 = doc500.Root != null ? doc500.Root.GetDefaultNamespace() : null;
			var ns501 = doc501.Root != null ? doc501.Root.GetDefaultNamespace() : null;

			// Each TypeITestData record in the source yields at most one TypeITestData element in
			// the output.
			foreach (var elements in doc500.Descendants(ns500 + "TypeITestData"))
			{
				// The helpers return null when their source child is missing. Later HasElements
				// checks also filter out results that came back with nothing in them.
				var complianceCurve = ConvertComplianceCurve(elements.Element(ns500 + "ComplianceCurve"));

				// The same admittance converter serves both children; only the name of the new
				// root element differs.
				var admittanceTypeReturn = ConvertAdmittanceType(elements.Element(ns500 + "TestProbeTypeAdmittance"),
					new XElement("AdmittanceTestProbeType"));

				var returnValue =
					ConvertAdmittanceType(elements.Element(ns500 + "Admittance"),
						new XElement("Admittance"));

				// ConvertGradient returns an empty Gradient element when no nested GradientTest is
				// found, and the HasElements check below drops it.
				var gradientTestValue = ConvertGradient(elements.Element(ns500 + "GradientTest"));

				// Children are added in a fixed order: compliance curve, probe-type admittance,
				// admittance, gradient, the three peak and shape values, then measurement
				// condition.
				var typeIRoot = new XElement(ns501 + "TypeITestData");

				// ****Compliance Curve

				if (complianceCurve != null && complianceCurve.HasElements)
				{
					typeIRoot.Add(complianceCurve);
				}

				// ******AdmittanceTestProbeType

				if (admittanceTypeReturn != null && admittanceTypeReturn.HasElements)
				{
					typeIRoot.Add(admittanceTypeReturn);
				}

				// ******Admittance

				if (returnValue != null && returnValue.HasElements)
				{
					typeIRoot.Add(returnValue);
				}

				// *******GradiantTest

				if (gradientTestValue != null && gradientTestValue.HasElements)
				{
					typeIRoot.Add(gradientTestValue);
				}

				// *****TympanicPeakAmplitude

				var tympanicPeakAmplitude = elements.Elements(ns500 + "TympanicPeakAmplitude").FirstOrDefault();
				// Only the first occurrence is copied, and only its text. Any child structure of
				// the source element is flattened.
				if (tympanicPeakAmplitude != null)
				{
					typeIRoot.Add(new XElement(ns501 + "TympanicPeakAmplitude", tympanicPeakAmplitude.Value));
				}

				// ********TympanicPeakPressure

				var tympanicPeakPressure = elements.Elements(ns500 + "TympanicPeakPressure").FirstOrDefault();
				if (tympanicPeakPressure != null)
				{
					typeIRoot.Add(new XElement(ns501 + "TympanicPeakPressure", tympanicPeakPressure.Value));
				}

				// ********ShapeOfTympanogram

				var shapeOfTympanogram = elements.Elements(ns500 + "ShapeOfTympanogram").FirstOrDefault();

				if (shapeOfTympanogram != null)
				{
					typeIRoot.Add(new XElement(ns501 + "ShapeOfTympanogram", shapeOfTympanogram.Value));
				}

				// ConvertMeasurementCondition needs CalibrationDate, DataKind and DataStatus once
				// it finds any descendant. If one is missing, First throws, Execute logs the
				// exception, and the rest of this section is skipped.
				var measurementCondition = ConvertMeasurementCondition(elements.Element(ns500 + "MeasurementCondition"));

				if (measurementCondition != null && measurementCondition.HasElements)
				{
					typeIRoot.Add(measurementCondition);
				}

				// A record is appended only when at least one child was produced, so a source
				// record with nothing convertible leaves no trace.
				if (typeIRoot != null && typeIRoot.HasElements)
				{
					// This uses Root without a null check; Convert always supplies a document made
					// by GetNewImpedanceDocument.
					doc501.Root.Add(typeIRoot);
				}
			}
		}

		/// <summary>
		/// Converts the reflex data.
		/// </summary>
		/// <param name="doc501">The doc501.</param>
		/// <param name="doc500">The doc500.</param>
		/// <returns></returns>
		private static void ConvertReflexData(XDocument doc501, XDocument doc500)
		{
			// ConvertReflexCurves builds one ReflexData element per source ReflexTestData, and
			// they are appended here in source order.
			foreach (var xElement in ConvertReflexCurves(doc501, doc500))
			{
				doc501.Root?.Add(xElement);
			}
		}

		/// <summary>
		/// Converts the eustachian tube function intact ear drum test data. based off GotoRequirement 4A.8.9.2C-Req2
		/// </summary>
		/// <param name="doc501">The doc501.</param>
		/// <param name="doc500">The doc500.</param>
		/// <returns></returns>
		private static void ConvertEustachianTubeFunctionIntactEarDrumTestData(XDocument doc501, XDocument doc500)
		{
			// Namespaces are read as in ConvertTympTestData, so both documents are searched in
			// their own default namespace.
			var ns500 = doc500.Root != null ? doc500.Root.GetDefaultNamespace() : null;
			var ns501 = doc501.Root != null ? doc501.Root.GetDefaultNamespace() : null;

			// The method returns before touching doc501 when there is no source record, so no
			// empty container is added.
			if (doc500.Descendants(ns500 + "EustachianTubeFunctionTestIntactEarDrumData").ToList().Count == 0)
			{
				return;
			}

			if (doc501.Root != null)
			{
				// The container is added first and then found again by name. Everything below
				// writes into that one element, even if the source has several matching records.
				doc501.Root.Add(new XElement(ns501 + "EustachianTubeFunctionTestIntactEarDrumData"));
				var etfTest = doc501.Root.Element(ns501 + "EustachianTubeFunctionTestIntactEarDrumData");

				// Compliance curves from all matching source records are merged into the single
				// output container.
				foreach (var element in doc500
					.Descendants(ns500 + "EustachianTubeFunctionTestIntactEarDrumData")
					.Elements(ns500 + "ComplianceCurve"))
				{
					if (element != null)
					{
						var complianceCurveReturn = ConvertComplianceCurve(element);

						if (complianceCurveReturn != null && etfTest != null)
						{
							etfTest.Add(complianceCurveReturn);
						}
					}
				}

				// Each PlainTympanometryTestResult is copied as plain text in source order.
				foreach (var elements in doc500
					.Descendants(ns500 + "EustachianTubeFunctionTestIntactEarDrumData")
					.Elements(ns500 + "PlainTympanometryTestResult"))
				{
					if (elements != null && etfTest != null)
					{
						etfTest.Add(new XElement(ns501 + "PlainTympanometryTestResult", elements.Value));
					}
				}

				// Only the first Admittance anywhere under the source records is converted.
				var admittanceTypeReturn = ConvertAdmittanceType(
					doc500.Descendants(ns500 + "EustachianTubeFunctionTestIntactEarDrumData")
						.Descendants(ns500 + "Admittance")
						.FirstOrDefault(), new XElement("Admittance"));

				if (admittanceTypeReturn != null && etfTest != null)
				{
					etfTest.Add(admittanceTypeReturn);
				}

				// The first MeasurementCondition found under any matching record is used. The same
				// three required children apply as in ConvertTympTestData.
				var measurementCondition = ConvertMeasurementCondition(doc500
					.Descendants(ns500 + "EustachianTubeFunctionTestIntactEarDrumData")
					.Descendants(ns500 + "MeasurementCondition")
					.FirstOrDefault());

				// Returning here only skips adding the measurement condition, because it is the
				// last step.
				if (measurementCondition == null)
				{
					return;
				}

				if (etfTest != null)
				{
					etfTest.Add(measurementCondition);
				}
			}
		}

		/// <summary>
		/// Converts the eustachian tube function perforated ear drum test data. (EustachianTubeFunctionPerforatedEarDrumTestData),
		/// Based off GotoRequirement 4A.8.9.2D-Req2
		/// </summary>
		/// <param name="doc501">The doc501.</param>
		/// <param name="doc500">The doc500.</param>
		/// <returns></returns>
		private static void ConvertEustachianTubeFunctionPerforatedEarDrumTestData(XDocument doc501, XDocument doc500)
		{
			// Same layout as the intact-ear-drum converter, but each compliance curve here keeps
			// only its two mannequin values.
			var ns500 = doc500.Root != null ? doc500.Root.GetDefaultNamespace() : null;
			var ns501 = doc501.Root != null ? doc501.Root.GetDefaultNamespace() : null;

			// The method returns before adding anything when the source has no perforated-ear-drum
			// record.
			if (doc500.Descendants(ns500 + "EustachianTubeFunctionTestPerforatedEarDrumData").ToList().Count == 0)
			{
				return;
			}

			if (doc501.Root != null)
			{
				// A single container is added and then found again, so every matching source
				// record feeds into it.
				doc501.Root.Add(new XElement(ns501 + "EustachianTubeFunctionTestPerforatedEarDrumData"));
				var etfTest = doc501.Root.Element(ns501 + "EustachianTubeFunctionTestPerforatedEarDrumData");

				foreach (var element in doc500
					.Descendants(ns500 + "EustachianTubeFunctionTestPerforatedEarDrumData")
					.Elements(ns500 + "ComplianceCurve"))
				{
					if (element != null)
					{
						// The two mannequin children are copied as text. A missing child gives
						// null, and the XElement constructor skips null content.
						var mannequinTympanometry = element.Element(ns500 + "MannequinTympanometry");
						var mannequinTympanometry501 = mannequinTympanometry != null
							? new XElement(ns501 + "MannequinTympanometry", mannequinTympanometry.Value)
							: null;

						var mannequinTympanometryValidation = element.Element(ns500 + "MannequinTympanometryValidation");
						var mannequinTympanometryValidation501 = mannequinTympanometryValidation != null
							? new XElement(ns501 + "MannequinTympanometryValidation", mannequinTympanometryValidation.Value)
							: null;

						// A ComplianceCurve is written for every source curve, even when both
						// mannequin values are missing and it ends up empty.
						etfTest?.Add(new XElement(ns501 + "ComplianceCurve",
							new object[] { mannequinTympanometry501, mannequinTympanometryValidation501 }));
					}
				}

				// Plain tympanometry results from all matching records are copied in order.
				foreach (var elements in doc500.Descendants(ns500 + "EustachianTubeFunctionTestPerforatedEarDrumData")
					.Elements(ns500 + "PlainTympanometryTestResult"))
				{
					if (elements != null)
					{
						etfTest?.Add(new XElement(ns501 + "PlainTympanometryTestResult",
							elements.Value));
					}
				}

				// Description entries are copied as plain text, one output element per source
				// element.
				foreach (var element in doc500.Descendants(ns500 + "EustachianTubeFunctionTestPerforatedEarDrumData")
					.Elements(ns500 + "EustachianTubeFunctionDescriptionInformation"))
				{
					if (element != null)
					{
						etfTest?.Add(new XElement(ns501 + "EustachianTubeFunctionDescriptionInformation",
							element.Value));
					}
				}

				// Only the first ResultOfTympTestByDisplayRatio across all matching records is
				// kept.
				var resultOfTympTestByDisplayRatio = doc500
					.Descendants(ns500 + "EustachianTubeFunctionTestPerforatedEarDrumData")
					.Elements(ns500 + "ResultOfTympTestByDisplayRatio")
					.FirstOrDefault();

				if (resultOfTympTestByDisplayRatio != null)
				{
					etfTest?.Add(new XElement(ns501 + "ResultOfTympTestByDisplayRatio",
						resultOfTympTestByDisplayRatio.Value));
				}
			}
		}

		/// <summary>
		/// Gets the compliance unit.
		/// </summary>
		/// <param name="fragment">The fragment.</param>
		/// <returns></returns>
		private static Tuple<string, string> GetComplianceUnit(XElement fragment)
		{
			// The caller passes either a ComplianceUnit element itself or null. Null gives a null
			// tuple, and callers fall back or fail on that.
			if (fragment == null)
			{
				return null;
			}

			// ReSharper disable once PossibleNullReferenceException
			var ns = fragment.GetDefaultNamespace();

			// DescendantsAndSelf lets the fragment be the ComplianceUnit element itself, which is
			// how both callers pass it.
			var complianceUnit = fragment.DescendantsAndSelf(ns + "ComplianceUnit").Select(x => new
			{
				argumentCompliance1 = (string)x.Element(ns + "ComplianceValueName1"),
				argumentCompliance2 = (string)x.Element(ns + "ComplianceValueName2")
			});

			// ReSharper disable once AssignNullToNotNullAttribute
			var argumentCompliance1 = complianceUnit.FirstOrDefault() != null
				? complianceUnit.FirstOrDefault().argumentCompliance1
				: null;
			// Each name is null when its ComplianceValueName child is missing. The tuple is still
			// returned so the caller can pass the null on as a unit name.
			var argumentCompliance2 = complianceUnit.FirstOrDefault() != null
				? complianceUnit.FirstOrDefault().argumentCompliance2
				: null;

			return new Tuple<string, string>(argumentCompliance1, argumentCompliance2);
		}

		/// <summary>
		/// Converts the compliance curve.
		/// </summary>
		/// <param name="fragment">The fragment.</param>
		/// <returns></returns>
		#region Compliance
		private static XElement ConvertComplianceCurve(XElement fragment)
		{
			// A null fragment passes straight through, so callers can hand in an optional child
			// directly.
			if (fragment == null)
			{
				return null;
			}

			var ns = fragment.GetDefaultNamespace();

			// The unit names taken from the first ComplianceUnit are used to scale every point
			// below.
			var complianceCurve = GetComplianceUnit(fragment.Descendants(ns + "ComplianceUnit").FirstOrDefault());

			// Only ComplianceStrapezi entries that have a PercentAcousticReflex child are points.
			// Inside that child, the nested PercentAcousticReflex and AFTOAE_Max values are cast
			// to int and scaled with the first and second unit names.
			var compliance = fragment.Descendants(ns + "ComplianceStrapezi").Select(x => new
			{
				x,
				xElement = x.Element(ns + "PercentAcousticReflex")
			})
				.Where(x => x.xElement != null)
				.Select(x => new
				{
					pressure = (string)x.x.Element(ns + "StrapeziPressure"),
					argumentCompliance1 = ValueConverter.GetFormat501ComplianceValue((int)x.xElement.Element(ns + "PercentAcousticReflex"), complianceCurve.Item1),
					argumentCompliance2 = ValueConverter.GetFormat501ComplianceValue((int)x.xElement.Element(ns + "AFTOAE_Max"), complianceCurve.Item2)
				});

			// Testing to see if c has any ACTUAL value, if not  then it IS NULL, this is used during string generation so that we do not have 2 return elements that can appear based
			// off of if there are multiple compliance returns, therefore potential for unplayable files
			var manyCompliances = compliance.Count(p => !IsZeroish(p.argumentCompliance2)) > 0;

			// Both the curve's element name and each point's layout depend on manyCompliances. The
			// query is deferred, so it is evaluated again here and in the loop below.
			var complianceCurveReturn = manyCompliances
				? new XElement("ComplianceCurve")
				: new XElement("ComplianceCurveNumeralOnly");

			// Two-value points carry Pressure, ComplianceNumber1 and ComplianceNumber2.
			// Single-value points carry Pressure and one Compliance value taken from the first
			// number.
			foreach (var element in compliance)
			{
				var complianceValue = manyCompliances
				   ? new XElement("Compliance",
					   new object[]
				   {
						   new XElement("Pressure", element.pressure),
						   new XElement("ComplianceNumber1", element.argumentCompliance1),
						   new XElement("ComplianceNumber2", element.argumentCompliance2)
				   })
				   : new XElement("Compliance",
					   new object[]
				   {
						   new XElement("Pressure", element.pressure),
						   new XElement("Compliance", element.argumentCompliance1)
				   });
				// Points keep the order of their ComplianceStrapezi entries in the source.
				complianceCurveReturn.Add(complianceValue);
			}

			// The unit names are read again, and First below requires at least one ComplianceUnit
			// descendant.
			var complianceUnitValue = fragment.Descendants(ns + "ComplianceUnit").Select(x => new
			{
				argumentCompliance1 = (string)x.Element(ns + "ComplianceValueName1"),
				argumentCompliance2 = (string)x.Element(ns + "ComplianceValueName2")
			});

			var complianceNewFragmentRootElement = manyCompliances
				? new XElement("ComplianceCurveUnit")
				: new XElement("ComplianceCurveNumeralOnlyUnit");

			// The unit block names one unit in the single-value form and two in the two-value
			// form, matching the point layout.
			if (manyCompliances)
			{
				// FixInvalidEnum rewrites the one unit spelling it knows before the name is
				// written to the output.
				complianceNewFragmentRootElement.Add(new XElement("ComplianceNumber1Unit", FixInvalidEnum(complianceUnitValue.First().argumentCompliance1)));
				complianceNewFragmentRootElement.Add(new XElement("ComplianceNumber2Unit", FixInvalidEnum(complianceUnitValue.First().argumentCompliance2)));
			}
			else
			{
				complianceNewFragmentRootElement.Add(new XElement("ComplianceNumber1Unit", FixInvalidEnum(complianceUnitValue.First().argumentCompliance1)));
			}

			// The single-value form is wrapped as ComplianceCurve > ComplianceCurveNumeralOnly,
			// holding the points element and the unit block.
			if (!manyCompliances)
			{
				return new XElement("ComplianceCurve",
					new XElement("ComplianceCurveNumeralOnly",
						new object[] { complianceCurveReturn, complianceNewFragmentRootElement }));
			}

			// The two-value form is wrapped as ComplianceCurve > ComplianceCurveNumerals, holding
			// the points element (itself named ComplianceCurve) and ComplianceCurveUnit.
			return new XElement("ComplianceCurve",
				new XElement("ComplianceCurveNumerals",
					new object[] { complianceCurveReturn, complianceNewFragmentRootElement }));
		}
		#endregion Compliance

		/// <summary>
		/// Converts the reflex curves.
		/// </summary>
		/// <param name="doc501">The doc501.</param>
		/// <param name="doc500">The doc500.</param>
		/// <returns></returns>
		private static List<XElement> ConvertReflexCurves(XDocument doc501, XDocument doc500)
		{
			// This list is reused for every ReflexTestData and cleared at the start of each pass.
			// Points never carry over between records.
			var reflexPoints = new List<ReflexPoint500>();
			var ns500 = doc500.Root != null ? doc500.Root.GetDefaultNamespace() : null;
			var ns501 = doc501.Root != null ? doc501.Root.GetDefaultNamespace() : null;

			var returnResults = new List<XElement>();

			// ToList takes a snapshot of the source records before any conversion work starts.
			foreach (var x in doc500.Descendants(ns500 + "ReflexTestData").ToList())
			{
				var reflexData = new XElement(ns501 + "ReflexData");

				// Every ComplianceStrapezi under this record's compliance curves becomes one plot
				// point, in document order.
				var compliances = x.Descendants(ns500 + "ComplianceCurve")
				   .Descendants(ns500 + "ComplianceStrapezi")
				   .ToList();

				// hasMannequin becomes true once any point in this record has a non-zero
				// AFTOAE_Max. It then selects the two-value layout for the whole record.
				var hasMannequin = false;
				reflexPoints.Clear();

				foreach (var compliance in compliances)
				{
					// The pressure element is read as Time; its text is parsed as double for the
					// point.
					var time = compliance.Element(ns500 + "StrapeziPressure");
					var timeValue = time?.Value;

					// The values sit one level down, inside an outer PercentAcousticReflex element
					// that holds both the inner PercentAcousticReflex and AFTOAE_Max.
					var percentAcousticReflex = compliance.Element(ns500 + "PercentAcousticReflex");
					var acousticReflex = percentAcousticReflex?.Element(ns500 + "PercentAcousticReflex");
					var acousticReflexValue = acousticReflex?.Value;
					var imp = percentAcousticReflex?.Element(ns500 + "AFTOAE_Max");
					var impValue = imp?.Value;

					// A point with neither value keeps only its Time. It still appears in the plot
					// list, so the pressure axis is not broken.
					if (acousticReflexValue == null && impValue == null)
					{
						reflexPoints.Add(new ReflexPoint500 { Time = timeValue.GetValueOrNull<double>() });
						continue;
					}

					var point = new ReflexPoint500
					{
						Time = timeValue.GetValueOrNull<double>(),
						ArgumentCompliance1 = acousticReflexValue.GetValueOrNull<int>(),
						ArgumentCompliance2 = impValue.GetValueOrNull<int>()
					};
					reflexPoints.Add(point);
					// The flag is only checked while it is false and a second value exists. For
					// example, AFTOAE_Max values 0, 0, 5 set it on the third point.
					if (point.ArgumentCompliance2 == null || hasMannequin || impValue == null)
					{
						continue;
					}

					if (point.ArgumentCompliance2.Value != 0)
					{
						hasMannequin = true;
					}
				}

				// If the record has no ComplianceUnit, both values fall back to the same milli-mho
				// unit name.
				var complianceUnit =
					GetComplianceUnit(
							x.Descendants(ns500 + "ComplianceCurve")
								.Descendants(ns500 + "ComplianceUnit").FirstOrDefault())
					?? new Tuple<string, string>("Rmmho_milliMho", "Rmmho_milliMho");

				var plotDataXml = new List<XElement>();

				//Add all the points as PlotData
				foreach (var point in reflexPoints)
				{
					//Add time as XML
					var pointXml = new XElement(ns501 + "Plot",
						new XElement(ns501 + "StrapeziPressure", point.Time));

					// Both values stay 0 unless the point has both numbers. A point with only one
					// of them is plotted as zero in the two-value layout.
					double t1Value = 0;
					double t2Value = 0;
					if (point.ArgumentCompliance1 != null && point.ArgumentCompliance2 != null)
					{
						t1Value = ValueConverter.GetFormat501ComplianceValue(point.ArgumentCompliance1.Value,
							complianceUnit.Item1);
						t2Value = ValueConverter.GetFormat501ComplianceValue(point.ArgumentCompliance2.Value,
							complianceUnit.Item2);
					}

					// In the two-value layout every point gets both Compliance and Ipsi_Contra,
					// including points that had no values. In the single-value layout, Compliance
					// is written only for points with both numbers.
					if (hasMannequin)
					{
						pointXml.Add(new object[]
						{
							new XElement(ns501 + "Compliance", t1Value),
							new XElement(ns501 + "Ipsi_Contra", t2Value)
						});
					}
					else
					{
						if (point.ArgumentCompliance1 != null && point.ArgumentCompliance2 != null)
						{
							pointXml.Add(new XElement(ns501 + "Compliance", t1Value));
						}
					}

					plotDataXml.Add(pointXml);
				}

				//Compliance units
				var t1Unit = FixInvalidEnum(complianceUnit.Item1);
				// The unit names go through the same spelling fix as the compliance-curve
				// converter before they are written to the header.
				var t2Unit = FixInvalidEnum(complianceUnit.Item2);

				//Plot Header
				var plotHeaderXml = hasMannequin
					? new XElement(ns501 + "PlotHeader",
						new object[]
					{
							new XElement(ns501 + "ComplianceUnit", t1Unit),
							new XElement(ns501 + "Ipsi_ContraUnit", t2Unit)
					})
					: new XElement(ns501 + "PlotHeader",
						new XElement(ns501 + "ComplianceUnit", t1Unit));

				//Plot list
				var plotListXml = hasMannequin
					? new XElement(ns501 + "ComplianceCurve",
						new XElement("PlotList",
							new object[]
						{
								new XElement(ns501 + "Plot", plotDataXml),
								new XElement("UnitsAFTOAE", 0),
								new XElement("BitUnitsIpsilateral", 0),
								plotHeaderXml
						}))
					: new XElement(ns501 + "ComplianceCurve",
						new XElement("PlotList",
							new object[]
						{
								new XElement(ns501 + "Plot", plotDataXml),
								plotHeaderXml
						}));

				// The two-value list also adds UnitsAFTOAE and BitUnitsIpsilateral, both fixed at
				// 0. The header always comes last in the list.
				reflexData.Add(plotListXml);

				// The reflex result is converted only when the record has one. The converter can
				// still return null for input and result pairs it does not map.
				if (x.Elements(ns500 + "ResultOfReflexTest").FirstOrDefault() != null)
				{
					var reflexTestDataResult = ConvertResultOfReflexTest(x);

					if (reflexTestDataResult != null)
					{
						reflexData.Add(reflexTestDataResult);
					}
				}

				// This may return null when the record has no MeasurementCondition. Adding null to
				// an XElement adds nothing.
				var reflexTestData = ConvertImpedanceMeasurementCondition(x);

				reflexData.Add(reflexTestData);

				returnResults.Add(reflexData);
			}

			return returnResults;
		}

		/// <summary>
		/// Converts the result of reflex test.
		/// </summary>
		/// <param name="reflexTest">The reflex test.</param>
		/// <returms></returms>
		private static XElement ConvertResultOfReflexTest(XElement reflexTest)
		{
			// A null record gives null, matching the other converters.
			if (reflexTest == null)
			{
				return null;
			}

			// Despite its name, ns501 is the source record's own default namespace, so the lookups
			// below search the 500 document.
			var ns501 = reflexTest.GetDefaultNamespace();

			var testResult = reflexTest.Elements(ns501 + "ResultOfReflexTest")
				.FirstOrDefault();
			// The measurement input decides which result element is produced. A missing Input
			// gives null and is treated like any input other than ProbeLight or AirPressure.
			var input = GetFirstOrDefaultValue(reflexTest
				.Descendants(ns501 + "MeasurementCondition")
				.Elements(ns501 + "Input"));

			// For an input that is neither ProbeLight nor AirPressure, including a missing one,
			// only NoReflex and Mannequin are mapped, both to ResultOfReflexTestByCrossAir. For
			// example, a null input with NoReflex gives ResultOfReflexTestByCrossAir containing
			// NoReflex.
			if (testResult != null && input != "ProbeLight" && input != "AirPressure")
			{
				if (testResult.Value == "NoReflex" || testResult.Value == "Mannequin")
				{
					string responseType = null;
					if (testResult.Value == "NoReflex")
					{
						responseType = "NoReflex";
					}

					if (testResult.Value == "Mannequin")
					{
						responseType = "Mannequin";
					}

					return new XElement("ResultOfReflexTest",
						new XElement("ResultOfReflexTestByCrossAir",
							responseType));
				}
			}

			// With ProbeLight input, NoReflex and Mannequin go to ResultOfReflexTestByCrossLight
			// instead.
			if (testResult != null && input == "ProbeLight")
			{
				if (testResult.Value == "NoReflex" || testResult.Value == "Mannequin")
				{
					string responseName = null;

					if (testResult.Value == "NoReflex")
					{
						responseName = "NoReflex";
					}

					if (testResult.Value == "Mannequin")
					{
						responseName = "Mannequin";
					}

					return new XElement("ResultOfReflexTest",
						new XElement("ResultOfReflexTestByCrossLight",
							responseName));
				}
			}

			// Any other ProbeLight result is copied as raw text into ResultOfReflexTestByCrossAir.
			if (testResult != null && input == "ProbeLight" && testResult.Value != "NoReflex" &&
				testResult.Value != "Mannequin")
			{
				return new XElement("ResultOfReflexTest",
					new XElement("ResultOfReflexTestByCrossAir",
						testResult.Value));
			}

			// With AirPressure input, any result value is copied as raw text into
			// ResultOfReflexTestByCrossAir.
			if (input == "AirPressure" && testResult != null)
			{
				return new XElement("ResultOfReflexTest",
					new XElement("ResultOfReflexTestByCrossAir",
						testResult.Value));
			}

			// Reached for an input other than ProbeLight or AirPressure with a result other than
			// NoReflex or Mannequin, or when there is no result at all.
			return null;
		}

		/// <summary>
		/// Converts the type of the admittance.
		/// </summary>
		/// <param name="fragment">The fragment.</param>
		/// <param name="newFragmentRootElement">The new fragment root element.</param>
		/// <returns></returns>
		private static XElement ConvertAdmittanceType(XElement fragment, XElement newFragmentRootElement)
		{
			// The caller chooses the root element's name. The same logic serves Admittance and
			// AdmittanceTestProbeType.
			if (fragment == null)
			{
				return null;
			}

			// ReSharper disable once PossibleNullReferenceException
			var ns500 = fragment.GetDefaultNamespace();

			// Output is produced only when the fragment contains at least one Admittance
			// descendant; otherwise the caller gets null.
			if (fragment.Descendants(ns500 + "Admittance").Any())
			{
				// hasManA is true when any Admittance has an AdmittanceType that converts to a
				// non-zero integer. It selects the two-value Ac layout.
				var hasManA = fragment.Descendants(ns500 + "Admittance")
					.Count(p =>
					{
						var admittanceType = p.Element(ns500 + "AdmittanceType");
						return admittanceType != null && System.Convert.ToInt32(admittanceType.Value) != 0;
					}) > 0;

				// The values and unit names come from the fragment's CalculationResult and
				// ComplianceUnit descendants, first match each.
				var complianceTypeValues = GetComplianceTypeValues(fragment);

				// When both measured values are missing, both units are set to one fixed probe
				// unit name, so the output still names a unit.
				if (complianceTypeValues["BridgeCircuitConductance"] == null &&
					complianceTypeValues["BridgeCircuitSusceptance"] == null)
				{
					complianceTypeValues["BridgeCircuitConductanceUnit"] = "Probe_0.221dB_411Hz";
					complianceTypeValues["BridgeCircuitSusceptanceUnit"] = "Probe_0.221dB_411Hz";
				}

				if (hasManA)
				{
					// The XElement constructor copies its argument, so Ac is found again in the
					// tree and later Adds go to the attached element.
					newFragmentRootElement.Add(new XElement(new XElement("Ac")));
					var ac = newFragmentRootElement.Element("Ac");
					// A missing value converts to 0 through System.Convert.ToInt32 before it is
					// scaled by its unit.
					var conductanceValue = ValueConverter.GetFormat501ComplianceValue(
						System.Convert.ToInt32(complianceTypeValues["BridgeCircuitConductance"]),
						complianceTypeValues["BridgeCircuitConductanceUnit"]);
					var susceptanceValue = ValueConverter.GetFormat501ComplianceValue(
						System.Convert.ToInt32(complianceTypeValues["BridgeCircuitSusceptance"]),
						complianceTypeValues["BridgeCircuitSusceptanceUnit"]);

					// ac was just added, so this lookup finds it in practice.
					if (ac == null)
					{
						return newFragmentRootElement;
					}

					ac.Add(new XElement("AcResult", new object[]
					{
						new XElement("ComplianceNumber1", conductanceValue),
						new XElement("ComplianceNumber2", susceptanceValue)
					}));
					ac.Add(new XElement("AcResultUnit", new object[]
					{
						new XElement("ComplianceNumber1Unit", complianceTypeValues["BridgeCircuitConductanceUnit"]),
						new XElement("ComplianceNumber2Unit", complianceTypeValues["BridgeCircuitSusceptanceUnit"])
					}));
				}
				else
				{
					// The single-value layout uses only conductance: AcResultNumeralOnly holds one
					// Compliance, with a matching unit block.
					newFragmentRootElement.Add(new XElement(new XElement("Ac")));
					var ac = newFragmentRootElement.Element("Ac");

					var conductanceValue = ValueConverter.GetFormat501ComplianceValue(
						System.Convert.ToInt32(complianceTypeValues["BridgeCircuitConductance"]),
						complianceTypeValues["BridgeCircuitConductanceUnit"]);

					if (ac == null)
					{
						return newFragmentRootElement;
					}

					ac.Add(new XElement("AcResultNumeralOnly", new XElement("Compliance", conductanceValue)));
					ac.Add(new XElement("ComplianceCurveNumeralOnlyUnit",
						new XElement("ComplianceNumber1Unit", complianceTypeValues["BridgeCircuitConductanceUnit"])));
				}

				// The same element the caller passed in is returned, now holding Ac.
				return newFragmentRootElement;
			}

			return null;
		}

		/// <summary>
		/// Converts the gradient.
		/// </summary>
		/// <param name="fragment">The fragment.</param>
		/// <returns></returns>
		private static XElement ConvertGradient(XElement fragment)
		{
			// Called with the source GradientTest element; null gives null.
			if (fragment == null)
			{
				return null;
			}

			// ReSharper disable once PossibleNullReferenceException
			var ns500 = fragment.GetDefaultNamespace();

			// The search looks for GradientTest elements nested below the fragment itself. Without
			// any, an empty Gradient is returned, and the caller drops it.
			if (!fragment.Descendants(ns500 + "GradientTest").Any())
			{
				return new XElement("Gradient");
			}

			var gradient = new XElement("Gradient");

			// hasGradientTest is true when any nested GradientTest has a GradientSign that
			// converts to a non-zero integer. It chooses between the Negative/Positive form and
			// the Zero form.
			var hasGradientTest =
				fragment.Descendants(ns500 + "GradientTest")
					.Count(p =>
					{
						var gradientSign = p.Element(ns500 + "GradientSign");
						return gradientSign != null && System.Convert.ToInt32(gradientSign.Value) != 0;
					}) > 0;

			// The first GradientValueNameByDaPa and GradientValueName are required, since First
			// throws when they are missing. They start as raw text.
			object gradientUnit =
			fragment.Descendants(ns500 + "GradientTest").Elements(ns500 + "GradientValueNameByDaPa").First().Value;

			object gradientValue =
				fragment.Descendants(ns500 + "GradientTest").Elements(ns500 + "GradientValueName").First().Value;

			// The fragment's own GradientSign text is used, after the spelling fix, as the unit
			// name for scaling and for the unit elements.
			var gradientSign2 =
				fragment.Elements(ns500 + "GradientSign").First().Value;

			gradientSign2 = FixInvalidEnum(gradientSign2);

			int parsedValue;

			// Text that parses as int is scaled with the sign's unit name. Other text is written
			// unchanged.
			if (int.TryParse(gradientUnit.ToString(), out parsedValue))
			{
				gradientUnit =
					ValueConverter.GetFormat501ComplianceValue(parsedValue, gradientSign2);
			}

			if (int.TryParse(gradientValue.ToString(), out parsedValue))
			{
				gradientValue =
					ValueConverter.GetFormat501ComplianceValue(parsedValue, gradientSign2);
			}

			// The two-value form writes both numbers under GradientNegative. The zero form writes
			// only the first value under GradientZero.
			gradient.Add(hasGradientTest
				? new XElement(new XElement("GradientTest",
					new XElement("GradientNegative",
						new object[]
						{
							new XElement("ComplianceNumber1", gradientUnit),
							new XElement("ComplianceNumber2", gradientValue)
						})))
				: new XElement(new XElement("GradientTest",
					new XElement("GradientZero", new XElement("Compliance", gradientUnit)))));

			// The unit block follows the same choice: two units under GradientPositive, or one
			// under GradientZero.
			gradient.Add(hasGradientTest
				? new XElement(new XElement("GradientUnit",
					new XElement("GradientPositive",
						new object[]
						{
							new XElement("ComplianceNumber1Unit", gradientSign2),
							new XElement("ComplianceNumber2Unit", gradientSign2)
						})))
				: new XElement(new XElement("GradientUnit",
					new XElement("GradientZero", new XElement("ComplianceNumber1Unit", gradientSign2)))));

			return gradient;
		}

		/// <summary>
		/// Converts the measurement condition.
		/// </summary>
		/// <param name="fragment">The fragment.</param>
		/// <returns></returns>
		private static XElement ConvertMeasurementCondition(XElement fragment)
		{
			// Both a null fragment and a fragment with no descendants give null, so callers skip
			// the element.
			if (fragment == null)
			{
				return null;
			}

			var ns = fragment.GetDefaultNamespace();

			if (!fragment.Descendants().Any())
			{
				return null;
			}

			// The result is built without a namespace, like the other converted blocks.
			var measurementCondition = new XElement("MeasurementCondition");

			// Each value is taken from the first matching element at any depth below the fragment,
			// and First requires all three to be present.
			var calibrationDate = fragment.DescendantsAndSelf().Elements(ns + "CalibrationDate")
				.First().Value;
			var dataKind = fragment.DescendantsAndSelf().Elements(ns + "DataKind")
				.First().Value;
			var dataStatus = fragment.DescendantsAndSelf().Elements(ns + "DataStatus").First().Value;

			int dataStatusValue;

			// A DataStatus that parses as int is nested as DataStatus/DataStatus with its text.
			// Any other text is replaced by a fixed Confidence entry, so "3" is kept but "Final"
			// is not.
			measurementCondition.Add(
				new object[]
				{
					new XElement("CalibrationDate", calibrationDate),
					new XElement("DataKind", dataKind),
					int.TryParse(dataStatus, out dataStatusValue)
					? new XElement("DataStatus", new XElement("DataStatus", dataStatus))
					: new XElement("DataStatus", new XElement("Confidence", "Confidence"))
				});

			return measurementCondition;
		}

		#region ReflexMeasurement
		/// <summary>
		/// Builds a MeasurementCondition for a reflex record from the first MeasurementCondition
		/// values found below it. Each value is optional here, unlike in
		/// ConvertMeasurementCondition.
		/// </summary>
		private static XElement ConvertImpedanceMeasurementCondition(XElement fragment)
		{
			// A null record or one without any MeasurementCondition gives null, which the caller's
			// Add then ignores.
			if (fragment == null)
			{
				return null;
			}

			var ns = fragment.GetDefaultNamespace();

			if (!fragment.Descendants(ns + "MeasurementCondition").Any())
			{
				return null;
			}

			var measurementCondition = new XElement("MeasurementCondition");

			// Each lookup takes the first match across all MeasurementCondition descendants and
			// gives null when none exists.
			var calibrationDate = GetFirstOrDefaultValue(fragment.Descendants(ns + "MeasurementCondition")
			.Elements(ns + "CalibrationDate"));

			var dataKind = GetFirstOrDefaultValue(fragment.Descendants(ns + "MeasurementCondition")
				.Elements(ns + "DataKind"));

			var controlSignalA = GetFirstOrDefaultValue(fragment.Descendants(ns + "MeasurementCondition")
				.Elements(ns + "ControlSignalA"));
			var outputSignalA = GetFirstOrDefaultValue(fragment.Descendants(ns + "MeasurementCondition")
				.Elements(ns + "OutputSignalA"));
			var controlSignalB = GetFirstOrDefaultValue(fragment.Descendants(ns + "MeasurementCondition")
				.Elements(ns + "ControlSignalB"));
			var outputSignalB = GetFirstOrDefaultValue(fragment.Descendants(ns + "MeasurementCondition")
				.Elements(ns + "OutputSignalB"));

			var temperature = GetFirstOrDefaultValue(fragment.Descendants(ns + "MeasurementCondition")
				.Elements(ns + "Temperature"));

			// The admittance is converted with the shared converter and kept only if it has
			// children.
			var admittance = ConvertAdmittanceType(
				fragment.Descendants(ns + "MeasurementCondition")
					.Descendants(ns + "Admittance")
					.FirstOrDefault(), new XElement("Admittance"));

			XElement admittanceRoot = null;

			// A copy of the admittance is taken, and it is what gets added to the condition.
			if (admittance != null && admittance.HasElements)
			{
				admittanceRoot = new XElement(admittance);
			}

			// Null entries in this array are skipped by Add, so only values found in the source
			// appear. CalibrationDate is nested one level deeper than the others.
			measurementCondition.Add(
				new object[]
				{
					calibrationDate != null ? new XElement("CalibrationDate", new XElement("CalibrationDate", calibrationDate)) : null,
					dataKind != null ? new XElement("DataKind", dataKind) : null,
					controlSignalA != null ? new XElement("ControlSignalA", controlSignalA) : null,
					outputSignalA != null ? new XElement("OutputSignalA", outputSignalA) : null,
					controlSignalB != null ? new XElement("ControlSignalB", controlSignalB) : null,
					outputSignalB != null ? new XElement("OutputSignalB", outputSignalB) : null,
					temperature != null ? new XElement("Temperature", temperature) : null,
					admittanceRoot
				});

			return measurementCondition;
		}
		#endregion ReflexMeasurement

		/// <summary>
		/// Gets the first or default value.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns></returns>
		private static string GetFirstOrDefaultValue(IEnumerable<XElement> element)
		{
			// Only the first element is used. An empty sequence gives null, not an empty string.
			var firstOrDefaultValue = element.FirstOrDefault();

			return firstOrDefaultValue?.Value;
		}

		/// <summary>
		/// Gets the compliance type values.
		/// </summary>
		/// <param name="fragment">The fragment.</param>
		/// <returns></returns>
		private static Dictionary<string, dynamic> GetComplianceTypeValues(XElement fragment)
		{
			// Null in gives null out; the one caller always passes a non-null fragment.
			if (fragment == null)
			{
				return null;
			}

			var ns = fragment.GetDefaultNamespace();

			// The measured values come from CalculationResult and the unit names from
			// ComplianceUnit, each from the first match below the fragment.
			var bridgeCircuitConductance = GetFirstOrDefaultValue(fragment.Descendants(ns + "CalculationResult")
			   .Elements(ns + "BridgeCircuitConductance"));
			var bridgeCircuitSusceptance = GetFirstOrDefaultValue(fragment.Descendants(ns + "CalculationResult")
				.Elements(ns + "BridgeCircuitSusceptance"));
			var bridgeCircuitConductanceUnit = GetFirstOrDefaultValue(fragment.Descendants(ns + "ComplianceUnit")
				.Elements(ns + "ComplianceValueName1"));
			var bridgeCircuitSusceptanceUnit = GetFirstOrDefaultValue(fragment.Descendants(ns + "ComplianceUnit")
				.Elements(ns + "ComplianceValueName2"));

			// The units are fixed here so that every later use in ConvertAdmittanceType gets the
			// corrected spelling.
			bridgeCircuitConductanceUnit = FixInvalidEnum(bridgeCircuitConductanceUnit);
			bridgeCircuitSusceptanceUnit = FixInvalidEnum(bridgeCircuitSusceptanceUnit);

			// Values are typed dynamic so ConvertAdmittanceType can pass them to
			// System.Convert.ToInt32 and to the unit-based scaler, and reassign units, without
			// casts.
			return new Dictionary<string, dynamic>
			{
				{"BridgeCircuitConductance", bridgeCircuitConductance},
				{"BridgeCircuitSusceptance", bridgeCircuitSusceptance},
				{"BridgeCircuitConductanceUnit", bridgeCircuitConductanceUnit},
				{"BridgeCircuitSusceptanceUnit", bridgeCircuitSusceptanceUnit}
			};
		}

		/// <summary>
		/// Fixes the invalid enum.
		/// </summary>
		/// <param name="unitValueName">Name of the unit value.</param>
		/// <returns></returns>
		private static string FixInvalidEnum(string unitValueName)
		{
			// Only this one spelling is rewritten, by lower-casing the second part. Null and any
			// other name are returned unchanged.
			if (unitValueName == "Rmmho_milliMho")
			{
				return "Rmmho_millimho";
			}

			return unitValueName;
		}

		/// <summary>
		/// Determines whether [is zeroish] [the specified number].
		/// </summary>
		/// <param name="number">The number.</param>
		/// <returns>
		///   <c>true</c> if [is zeroish] [the specified number]; otherwise, <c>false</c>.
		/// </returns>
		private static bool IsZeroish(double number)
		{
			// A value counts as zero when its magnitude is at most 1e-9. For example, 5e-10 counts
			// as zero and 0.001 does not.
			var noErrorBoundary = Math.Abs(number);

			return Math.Abs(noErrorBoundary) <= 1e-9;
		}
	}
}
