/*
 * Groups audiogram test definitions into seven AudTests arrays, three for tone curves and four for
 * speech curves, each behind a read-only property. The class follows a singleton pattern, with a
 * private constructor and a static volatile instance field beside an Initialized flag and the
 * Initialize and InitializeDefault methods. XML methods read test sections from an XmlNode and
 * write tests and a schema through a StreamWriter. GetAudiogramComplexTestTypes and
 * CleanUpNonUsedMeassurement both work on a TAudioSession200 audiogram.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;


namespace Privevex.Noah.ExternalComponents
{
	public class AudTestsContainer
	{
		/// <summary>
		/// Filter passed to GetAudiogramComplexTestTypes: None, All, or only the Tone or the Speech
		/// kinds.
		/// </summary>
		internal enum AudiogramTypes
   {
			None, All, Tone, Speech
		}

		#region Singleton
		/// <summary>
		/// The field is volatile, so a write of the instance by one thread is seen by other threads
		/// that read it without a lock.
		/// </summary>
		private static volatile AudTestsContainer instance;

		public static AudTestsContainer Instance
		{
			get
			{
				return null;
			}
		}
		#endregion

		private AudTests[] _audtestsToneTHRAudiogram;
		private AudTests[] _audtestsToneUCLAudiogram;
		private AudTests[] _audtestsToneMCLAudiogram;
		private AudTests[] _audtests_SpeechDLAudiogram;
		private AudTests[] _audtests_SpeechMCLAudiogram;
		private AudTests[] _audtests_SpeechSRTAudiogram;
		private AudTests[] _audtests_SpeechUCLAudiogram;

		private bool Initialized = false;

		/// <summary>
		/// The constructor is private, so new instances can only be created inside this class.
		/// </summary>
		private AudTestsContainer()
		{
		}

		private void Initialize()
		{
		}

		public AudTests[] audtestsToneTHRAudiogram
		{
			get
			{
				return null;
			}
		}
		public AudTests[] audtestsToneUCLAudiogram
		{
			get
			{
				return null;
			}
		}
		public AudTests[] audtestsToneMCLAudiogram
		{
			get
			{
				return null;
			}
		}
		public AudTests[] audtests_SpeechDLAudiogram
		{
			get
			{
				return null;
			}
		}
		public AudTests[] audtests_SpeechMCLAudiogram
		{
			get
			{
				return null;
			}
		}
		public AudTests[] audtests_SpeechSRTAudiogram
		{
			get
			{
				return null;
			}
		}
		public AudTests[] audtests_SpeechUCLAudiogram
		{
			get
			{
				return null;
			}
		}

		internal List<AudTests> ReadTestsXMLSection(XmlNode node)
		{
			return null;
		}

		internal void ReadTestsXML(XmlNode node)
		{
		}

		internal static void CreateXML(StreamWriter outfile, AudTests[] tests)
		{
		}

		internal void CreateXMLTests(string filename)
		{
		}

		private void CreateSchemaEnumDef<T>(StreamWriter outfile, string TypeName)
		{
		}

		private void CreateXMLSchema()
		{
		}
		private void InitializeDefault()
		{
		}

		/// <summary>
		/// Takes an audiogram session and an AudiogramTypes filter. Because that enum is internal,
		/// only this assembly can call the method.
		/// </summary>
		internal IEnumerable<ComplexTestType> GetAudiogramComplexTestTypes(TAudioSession200 audiogram, AudTestsContainer.AudiogramTypes audiogramTypes)
		{
			return null;
		}

		public void CleanUpNonUsedMeassurement(TAudioSession200 audiogram)
		{
		}
	}
}
