/*
 * Builds a password-protected archive file holding patients, the users they reference, and a
 * patient directory, fetching every record through the business server's command handler. The
 * constructor reserves a header at offset 0 and opens an in-memory directory document under a
 * Patients root element. Each public ExportPatient call serializes one patient to XML, appends it
 * as a blob, and adds a directory entry that points at that blob's start offset. Users referenced
 * by exported patients and actions collect in UsedUsers, so ExportUsers belongs after all patient
 * exports. NHAX_ExportFinalize appends the directory, rewrites the header with the recorded
 * offsets and closes the file, so it must be the last write before Dispose.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Privevex.Noah.BusinessAPI;
using NoahSystemCS_SharedLib;
using NoahDataInterfaces;
using log4net;

namespace PatientManagerServer.ImportExport
{
	/// <summary>
	/// One instance produces one file: the constructor opens it, and NHAX_ExportFinalize closes the
	/// blob writer.
	/// </summary>
	public class Nhax_Export : IDisposable
	{
		private readonly BusinessAPI _businessserver;
		/// <summary>
		/// Passed unchanged to every WriteBlob call, including the header written by
		/// WriteRootSection.
		/// </summary>
		private readonly string _password;
		/// <summary>
		/// User IDs in first-seen order with no duplicates. AddUser fills it while patients and
		/// actions are written, ExportUsedUsers reads it, and Dispose sets it to null.
		/// </summary>
		internal List<int> UsedUsers = new List<int>();
		/// <summary>
		/// Read only in the chunked fallback of GetPatientExportData, where it chooses
		/// GetCrossMachineAction instead of GetAction for loading each action.
		/// </summary>
		private readonly bool _includeFastViews;
		/// <summary>
		/// Header value serialized raw at offset 0. Its offset fields start at zero and are filled
		/// in by ExportUsers and NHAX_ExportFinalize before the header is written again.
		/// </summary>
		internal RootxSection rootsection;
		/// <summary>
		/// The output file. Its Position is read as the start offset of each blob and rewound for
		/// the header and for retries.
		/// </summary>
		private BlobWriterBase writer;
		/// <summary>
		/// Collects the directory XML in memory until NHAX_ExportFinalize writes it out as a single
		/// blob.
		/// </summary>
		private MemoryStream m_patientdirectory = new MemoryStream();
		/// <summary>
		/// Stays open across all ExportPatient calls so that each call adds one Patient element
		/// under the same root.
		/// </summary>
		private NoahXmlWriter m_patientdirectorywriter;
		/// <summary>
		/// Reset by each public ExportPatient call so the directory gets exactly one entry per
		/// patient, even when the export is retried.
		/// </summary>
		private bool m_directoryEntryWritten;

		#region ctor & dispose

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="filename">path to filename</param>
		/// <param name="password">password that protect document</param>
		public Nhax_Export(string filename, BusinessAPI _businessserver,
			string password, bool includeFastViews)
		{
			this._businessserver = _businessserver;
			_password = password;
			_includeFastViews = includeFastViews;

			// The offsets are zero here only to reserve the header's place. NHAX_ExportFinalize
			// writes the same header again with real offsets.
			rootsection.MagicNumber = 48057234596338056L;
			rootsection.PatientDirectoryOffset = 0;
			rootsection.UserOffset = 0;
			rootsection.MicsOffset = 0;

			writer = new BlobWriterBase(filename);

			// The Patients root element opened here stays open until NHAX_ExportFinalize closes
			// it.
			m_patientdirectorywriter = new NoahXmlWriter(m_patientdirectory);
			m_patientdirectorywriter.WriteStartDocument();
			m_patientdirectorywriter.WriteStartElement("Patients");

			// The header goes to offset 0 before any patient blob, so patient blobs begin wherever
			// this write leaves the writer.
			WriteRootSection();
		}

		/// <summary>
		/// Passes the command by reference to HandleNoahDataWrapper and returns whatever object the
		/// handler leaves in that reference; callers cast it with as. Without a business server it
		/// returns null, so every such cast yields null.
		/// </summary>
		private object DatabaseCommandHandler(object cmd)
		{
			if (_businessserver != null)
			{
				object tem = cmd;
				_businessserver.HandleNoahDataWrapper(ref tem);
				return tem;
			}
			return null;
		}

		/// <summary>
		/// Use dispose in order to release resources
		/// </summary>
		public void Dispose()
		{
			// Releases the directory writer, the blob writer and the directory buffer. If this
			// runs without NHAX_ExportFinalize, the header keeps the zero offsets it was first
			// written with.
			InternalDispose(true);
		}

		bool _disposed = false;
		private void InternalDispose(bool disposing)
		{
			// The _disposed flag makes repeated Dispose calls do nothing.
			if (!this._disposed)
			{
				if (disposing)
				{
					GC.SuppressFinalize(this);
					if (m_patientdirectorywriter != null)
					{
						m_patientdirectorywriter.Dispose();
						m_patientdirectorywriter = null;
					}
					if (this.writer != null)
					{
						writer.Dispose();
						writer = null;
					}
					if (this.m_patientdirectory != null)
					{
						m_patientdirectory.Dispose();
						m_patientdirectory = null;
					}
					this.UsedUsers = null;
				}
				this._disposed = true;
			}
		}

		#endregion

		/// <summary>
		/// Exports patient to NHAX archieve file
		/// </summary>
		public long ExportPatient(int patientid)
		{
			// The returned value is the offset where this patient's blob begins; the same value is
			// stored as PatientRecordOffset in the directory entry.
			long startOffset = 0;
			try
			{
				// The patient XML is first built in a memory-backed stream wrapper and then
				// written as one blob, with the factory passed along to WriteBlob.
				StreamWrapperFactory factory = new StreamWrapperFactory(StreamWrapper.Type.MemoryStream);
				using (StreamWrapper swrapper = factory.CreateStreamWrapper(null))
				{				
					try
					{
						// Cleared only before the first attempt. If that attempt already added the
						// directory entry and then ran out of memory, the retry does not add a
						// second entry, and the stored offset stays valid because the retry starts
						// at the same position.
						m_directoryEntryWritten = false;
						startOffset = writer.Position;
						ExportPatient(patientid, swrapper.Stream, startOffset);
						writer.WriteBlob(swrapper, 517, true, _password, factory);
					}
					catch (OutOfMemoryException)
					{
						Log.log.Info("Exportpatient: OutOfMemoryException. Now trying with FileStream instead of MemoryStream.");

						factory = new StreamWrapperFactory(StreamWrapper.Type.FileStream);
						// Rewinding makes the retry overwrite what the failed attempt wrote. For
						// example, a failure in a blob started at 1000 restarts at 1000, so the
						// returned offset and the directory entry still agree.
						writer.Position = startOffset;
						using (StreamWrapper stream = factory.CreateStreamWrapper(null))
						{
							ExportPatient(patientid, stream.Stream, startOffset);
							writer.WriteBlob(stream, 517, true, _password, factory);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any other failure, including one during the file-backed retry, is logged and
				// rethrown to the caller.
				Log.log.Error("Exportpatient:", ex);
				throw;
			}
			return startOffset;
		}

		/// <summary>
		/// Contains is a linear scan of UsedUsers; it keeps the list free of duplicates and in
		/// first-seen order.
		/// </summary>
		private void AddUser(int user)
		{
			if (!UsedUsers.Contains(user))
			{
				UsedUsers.Add(user);
			}
		}

		/// <summary>
		/// Exports active user information to NHAX archieve file
		/// </summary>
		public long ExportUsers()
		{
			long startOffset = 0;
			// Building the user XML touches only a memory stream and never moves the blob writer,
			// so UserOffset and the returned startOffset are the same position.
			rootsection.UserOffset = writer.Position;
			using (MemoryStream stream = new MemoryStream())
			{
				// UsedUsers holds only the users seen so far, so patients exported after this call
				// would not have their users listed.
				ExportUsedUsers(stream);

				startOffset = writer.Position;
				writer.WriteBlob(stream.ToArray(), 515, true, _password, null);
			}
			return startOffset;
		}

		public void NHAX_ExportFinalize()
		{
			// The directory blob starts at the current writer position, and the header records
			// that position.
			rootsection.PatientDirectoryOffset = writer.Position;

			if (m_patientdirectorywriter != null)
			{
				// Closing the Patients root completes the directory document. Setting the writer
				// to null makes a second finalize skip this block.
				m_patientdirectorywriter.WriteEndElement();
				m_patientdirectorywriter.WriteEndDocument();
				m_patientdirectorywriter.Close();
				m_patientdirectorywriter.Dispose();
				m_patientdirectorywriter = null;
			}
			//export pateint directory & update start
			writer.WriteBlob(m_patientdirectory.ToArray(), 514, true, _password, null);
			// Writes the header again at offset 0 with the now-known offsets. MicsOffset is still
			// zero because no code here sets it.
			WriteRootSection();
			// The file is closed here, so Dispose only releases the objects that remain.
			writer.Close();
		}

		#region utils

		/// <summary>
		/// Sends a GetUser command on every call, with no caching. Returns the literal "ABC" when
		/// the user is not found or has null initials.
		/// </summary>
		private string GetUserInitials(int userid)
		{
			Noah4SystemCommand cmd = new Noah4SystemCommand();
			cmd.Command = Noah4SystemCommandEnum.GetUser;
			cmd.Data = userid;
			Noah4User user = DatabaseCommandHandler(cmd) as Noah4User;
			if (user != null)
			{
				if (user.Initials != null)
					return user.Initials;
			}
			return "ABC";
		}

		/// <summary>
		/// Writes attributes only, so the caller must already have opened the element. Both the
		/// patient record and its directory entry use this method, so they carry the same
		/// attributes. It also records the patient's user through AddUser.
		/// </summary>
		private void StreamPatientInfo(NoahXmlWriter output, Noah4Patient patient)
		{
			//<Patient
			output.WriteAttributeString("PatientNo", patient.PatientNo);
			output.WriteAttributeString("ActivePatient", patient.ActivePatient.ToString());
			output.WriteAttributeString("PatientGUID", patient.PatientGUID.ToString());
			output.WriteAttributeString("CreateDate", patient.CreateDate, false);

			string UserInitials = GetUserInitials(patient.UserID);
			output.WriteAttributeString("UserInitials", UserInitials);
			AddUser(patient.UserID);

			output.WriteAttributeString("FirstName", patient.FirstName);
			output.WriteAttributeString("LastName", patient.LastName);
			output.WriteAttributeString("MiddleName", patient.MiddleName);
			output.WriteAttributeString("Gender", patient.Gender.ToString());
			output.WriteAttributeString("BirthDate", patient.BirthDate, false, false);

			output.WriteAttributeString("Salutation", patient.Salutation);
			output.WriteAttributeString("Title", patient.Title);
			output.WriteAttributeString("Address1", patient.Address1);
			output.WriteAttributeString("Address2", patient.Address2);
			output.WriteAttributeString("Address3", patient.Address3);
			output.WriteAttributeString("Province", patient.Province);
			output.WriteAttributeString("Zip", patient.Zip);
			output.WriteAttributeString("City", patient.City);
			output.WriteAttributeString("Country", patient.Country);
			
			output.WriteAttributeString("HomePhone", patient.HomePhone);
			output.WriteAttributeString("WorkPhone", patient.WorkPhone);
			output.WriteAttributeString("MobilePhone", patient.MobilePhone);

			output.WriteAttributeString("SSNumber", patient.SSNumber);
			output.WriteAttributeString("EMail", patient.EMail);

			output.WriteAttributeString("Insurance1", patient.Insurance1);
			output.WriteAttributeString("Insurance2", patient.Insurance2);			
			output.WriteAttributeString("Referral", patient.Referral);
			output.WriteAttributeString("Physician", patient.Physician);
			output.WriteAttributeString("Other1", patient.Other1);
			output.WriteAttributeString("Other2", patient.Other2);
			//>
		}
		
		#endregion

		/// <summary>
		/// The blob writer's current offset, which is where the next blob will start.
		/// </summary>
		public long Position { get { return writer.Position; } }

		/// <summary>
		/// Writes one patient document to stream. The offset argument is used only as
		/// PatientRecordOffset in the directory entry.
		/// </summary>
		private void ExportPatient(int patientid, Stream stream, long offset)
		{
			try
			{
				// The data comes from one combined request when possible, or piece by piece when
				// GetPatientExportData falls back.
				PatientExportData data = GetPatientExportData(patientid);
				Noah4Patient patient = data.Noah4Patient;
				// Inside this block, the local writer shadows the blob writer field, so writer
				// here means the XML writer on stream.
				using (NoahXmlWriter writer = new NoahXmlWriter(stream))
				{
					writer.WriteStartDocument();
					writer.WriteStartElement("Patient");

					StreamPatientInfo(writer, patient);

					// write session data
					Noah4SessionEx[] sessions = data.Noah4Session;
					// A null array omits the Sessions element, while an empty array still produces
					// an empty Sessions element.
					if (sessions != null)
					{
						writer.WriteStartElement("Sessions");
						foreach (Noah4SessionEx session in sessions)
						{
							writer.WriteStartElement("Session");
							writer.WriteAttributeString("CreateDate", session.CreateDate, false, false);

							Noah4ActionEx[] actions = session.Noah4Actions;
							if (actions != null)
							{
								foreach (Noah4ActionEx action in actions)
								{
									Noah4Action a = action.Noah4Action;
									writer.WriteStartElement("Action");
									writer.WriteAttributeString("UniqueId", a.ID.ToString());
									
									// Each action's user is resolved and recorded, so ExportUsers
									// lists action authors as well as the patients' own users.
									string UserInitials = GetUserInitials(a.UserID);
									writer.WriteAttributeString("UserInitials", UserInitials);									
									AddUser(a.UserID);

									writer.WriteAttributeString("CreateDate", a.CreateDate, false);
									writer.WriteAttributeString("ModuleId", a.ModuleID.ToString());
									writer.WriteAttributeString("Description", a.Description);
									writer.WriteAttributeString("LastModifiedDate", a.LastModifiedDate, false);
									writer.WriteAttributeString("DataTypeCode", a.DataTypeCode.ToString());
									writer.WriteAttributeString("DataFmtCodeStd", a.DataFmtStd.ToString());
									writer.WriteAttributeString("DataFmtCodePriv", a.DataFmtExt.ToString());
									writer.WriteAttributeString("DevTypeCode", a.DeviceType.ToString());
									writer.WriteActionGroupAttributeString("ActionGroup", a.ActionGroup);
									writer.WriteAttributeString("Hidden", a.Hidden);
									writer.WriteAttributeString("Removed", a.Removed);
									writer.WriteAttributeString("IsArchived", a.IsArchived);
									writer.WriteAttributeString("ActionGUID", a.ActionGUID.ToString());
									writer.WriteAttributeString("ActionGroupGUID", a.ActionGroupGUID.ToString());
									writer.WriteAttributeString("UserGUID", a.UserGUID.ToString());
									
									if (a.PublicBlob != null)
									{
										writer.WriteStartElement("PublicData");
										writer.WriteBase64(a.PublicBlob, 0, a.PublicBlob.Length);
										writer.WriteEndElement();
									}

									if (a.PrivateBlob != null)
									{
										writer.WriteStartElement("PrivateData");
										writer.WriteBase64(a.PrivateBlob, 0, a.PrivateBlob.Length);
										writer.WriteEndElement();
									}

									// Each int in Actionrefs becomes its own UniqueIDRef child
									// element of the action.
									int[] actionrefs = action.Actionrefs;
									if (actionrefs != null && actionrefs.Length > 0)
									{
										foreach (int id in actionrefs)
										{
											writer.WriteElementString("UniqueIDRef", id.ToString());
										}
									}
										
									// A FastView is written whenever the action carries one. In
									// the fallback fetch, _includeFastViews decides which command
									// loads the action.
									if (a.FastView != null) 
									{
										writer.WriteStartElement("FastView");
										writer.WriteAttributeString("CreateDate", a.FastView.CreateDate, false);
										writer.WriteAttributeString("LastModifiedDate", a.FastView.LastModifiedDate, false);
										writer.WriteAttributeString("Format", a.FastView.Format.ToString());
										writer.WriteAttributeString("Version", ((int)a.FastView.Version).ToString());
										writer.WriteStartElement("Data");
										writer.WriteBase64(a.FastView.Data, 0, a.FastView.Data.Length);
										writer.WriteEndElement();
										writer.WriteEndElement();
									}
									writer.WriteEndElement();
								}
							}
							writer.WriteEndElement();
						}
						writer.WriteEndElement();
					}

					// write patient module setup data
					Noah4PatientModuleSetupData[] patientModuleSetupDatas = data.Noah4PatientModuleSetupDatas;
					if (patientModuleSetupDatas != null)
					{
						for (int i = 0; i < patientModuleSetupDatas.Length; i++)
						{
							writer.WriteStartElement("PatientModuleSetupData");
							writer.WriteAttributeString("ModuleId", patientModuleSetupDatas[i].ModuleID.ToString());
							writer.WriteBase64Element("SetupData", patientModuleSetupDatas[i].SetupData);
							writer.WriteEndElement();
						}
					}
					// write comments
					Noah4PatientComment[] patientcomments = data.Noah4PatientComments;
					if (patientcomments != null)
					{
						for (int i = 0; i < patientcomments.Length; i++)
						{
							// Comments with null or empty text are skipped, so fewer
							// PatientComments elements than array entries may be written.
							if (patientcomments[i].Comment != null && patientcomments[i].Comment.Length > 0)
							{
								writer.WriteStartElement("PatientComments");
								writer.WriteAttributeString("Format", patientcomments[i].Format.ToString());
								writer.WriteBase64Element("Comment", patientcomments[i].Comment);
								writer.WriteEndElement();
							}
						}
					}
					// patient categories
					Noah4Category[] patientcategories = data.Noah4CategoryReferences;
					if (patientcategories != null)
					{
						for (int i = 0; i < patientcategories.Length;i++ )
						{
							if (patientcategories[i].Name != null)
							{
								writer.WriteStartElement("PatientCategories");
								writer.WriteAttributeString("Name", patientcategories[i].Name);
								writer.WriteAttributeString("Color", patientcategories[i].Color);
								writer.WriteAttributeString("Order", patientcategories[i].Order.ToString());
								writer.WriteEndElement();
							}
						}
					}

					//patient data with type 1. currently type 2 is not supported & is not issued either
					Noah4PatientData pd = new Noah4PatientData();
					pd.PatientID = patientid;
					pd.DataType = 1;
					
					Noah4PatientData patientData = data.Noah4PatientData;
					// A PatientData element is written only when the fetched record has non-empty
					// Data.
					if (patientData != null && patientData.Data != null && patientData.Data.Length > 0)
					{
						writer.WriteStartElement("PatientData");
						writer.WriteAttributeString("DataType", patientData.DataType.ToString());
						writer.WriteBase64Element("Data", patientData.Data);
						writer.WriteEndElement();
					}
					//patient identification
					Noah4PatientIdentification[] idls = data.Noah4PatientIdentifications;
					if (idls != null)
					{
						for (int i = 0; i < idls.Length; i++)
						{
							writer.WriteStartElement("PatientIdentification");
							writer.WriteAttributeString("ManufactureID", idls[i].ManufactureID.ToString());
							writer.WriteAttributeString("IdentificationData", idls[i].IdentificationData);
							writer.WriteEndElement();
						}
					}

					writer.WriteEndElement();
					writer.WriteEndDocument();
					writer.Close();
				}
				// Adds the directory entry once per public ExportPatient call, using the same
				// attributes as the record plus the blob's start offset.
				if (!m_directoryEntryWritten)
				{
					m_patientdirectorywriter.WriteStartElement("Patient");
					StreamPatientInfo(m_patientdirectorywriter, patient);
					m_patientdirectorywriter.WriteAttributeString("PatientRecordOffset", offset.ToString());
					m_patientdirectorywriter.WriteEndElement();
					m_directoryEntryWritten = true;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}
		}

		/// <summary>
		/// First tries the single GetPatientExportData command. On OutOfMemoryException it rebuilds
		/// the same PatientExportData from separate commands for the patient, sessions, actions,
		/// comments, setup data, categories, patient data and identifiers.
		/// </summary>
		private PatientExportData GetPatientExportData(int patientId)
		{
			try
			{
				PatientExportData data = DatabaseCommandHandler(new Noah4SystemCommand
				{
					Command = Noah4SystemCommandEnum.GetPatientExportData,
					Data = patientId,
				}) as PatientExportData;

				return data;
			}
			// Large patients may not fit in a single request, so the data is then fetched in smaller chunks.
			catch (OutOfMemoryException oex)
			{
				try
				{
					Console.WriteLine(oex);
					Log.log.Debug("GetPatientExportData: GPDP call to Noah4SystemCommandEnum.GetPatientExportData failed. Now trying to get data in smaller chunks.");
					PatientExportData data = new PatientExportData();
					data.Noah4Patient = DatabaseCommandHandler(new Noah4SystemCommand()
					{
						Command = Noah4SystemCommandEnum.GetPatient,
						Data = patientId
					}) as Noah4Patient;

					data.Noah4Session = null;
					Noah4Session[] sessions = DatabaseCommandHandler(new Noah4SystemCommand()
					{
						Command = Noah4SystemCommandEnum.GetSessionsXml,
						Data = patientId
					}) as Noah4Session[];
					if (sessions != null && sessions.Length > 0)
					{
						int i = 0;
						// The session array is sized to the fetched sessions and filled in order
						// through the index i.
						data.Noah4Session = new Noah4SessionEx[sessions.Length];
						foreach (Noah4Session session in sessions)
						{
							Noah4SessionEx ex = new Noah4SessionEx();
							List<Noah4Action> actions = new List<Noah4Action>();
							// A null result from GetSessionActionsId is treated as an empty array,
							// so that session gets no actions.
							foreach (
								int actionId in
									DatabaseCommandHandler(new Noah4SystemCommand()
									{
										Command = Noah4SystemCommandEnum.GetSessionActionsId,
										Data = session.ID
									}) as int[] ?? new int[0])
							{
								if (_includeFastViews)
								{
									actions.Add(DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetCrossMachineAction, Data = actionId }) as Noah4Action);
								}
								else
								{
									actions.Add(DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetAction, Data = actionId }) as Noah4Action);
								}
							}
							// When a session has no actions, Noah4Actions is not assigned, and
							// ExportPatient writes the session without Action elements.
							if (actions.Count > 0)
							{
								Noah4ActionEx[] actionsEx = new Noah4ActionEx[actions.Count];
								int j = 0;
								foreach (Noah4Action action in actions)
								{
									Noah4ActionEx actionEx = new Noah4ActionEx();
									// References are fetched with one command per action, so the
									// number of requests grows with the action count.
									actionEx.Actionrefs = DatabaseCommandHandler(new Noah4SystemCommand
									{
										Command = Noah4SystemCommandEnum.GetActionReferenceId,
										Data = action.ID
									}) as int[];
									actionEx.Noah4Action = action;
									actionsEx[j++] = actionEx;
								}
								ex.Noah4Actions = actionsEx;
							}
							(ex).CreateDate = session.CreateDate;
							(ex).ID = session.ID;
							(ex).PatientID = session.PatientID;
							data.Noah4Session[i++] = ex;
						}
					}
					data.Noah4PatientComments = DatabaseCommandHandler(new Noah4SystemCommand()
					{
						Command = Noah4SystemCommandEnum.GetPatientComments,
						Data = patientId
					}) as Noah4PatientComment[];

					data.Noah4PatientModuleSetupDatas = DatabaseCommandHandler(new Noah4SystemCommand()
					{
						Command = Noah4SystemCommandEnum.GetPatientModuleSetupDatas,
						Data = patientId
					}) as Noah4PatientModuleSetupData[];

					// Categories are resolved one reference at a time. Only those with a name are
					// kept, and the field stays null when none qualify.
					data.Noah4CategoryReferences = null;
					List<Noah4Category> categories = new List<Noah4Category>();
					Noah4CategoryReference[] references = DatabaseCommandHandler(new Noah4SystemCommand()
					{
						Command = Noah4SystemCommandEnum.GetPatientCategoryReferences,
						Data = patientId,
						SkipSendEvent = true
					}) as Noah4CategoryReference[];
					if (references != null)
					{
						foreach (Noah4CategoryReference reference in references)
						{
							Noah4Category cat = DatabaseCommandHandler(new Noah4SystemCommand()
							{
								Command = Noah4SystemCommandEnum.GetCategoryById,
								Data = reference.CategoryId
							}) as Noah4Category;
							if (cat.Name != null)
							{
								categories.Add(cat);
							}
						}
						if (categories.Count > 0)
						{
							data.Noah4CategoryReferences = categories.ToArray();
						}
					}
					Noah4PatientData pd = new Noah4PatientData();
					pd.PatientID = patientId;
					pd.DataType = 1;
					// The patient data is requested with a Noah4PatientData key carrying this
					// patient ID and data type 1.
					data.Noah4PatientData = DatabaseCommandHandler(new Noah4SystemCommand()
					{
						Command = Noah4SystemCommandEnum.GetPatientData,
						Data = pd
					}) as Noah4PatientData;
					data.Noah4PatientIdentifications = DatabaseCommandHandler(new Noah4SystemCommand()
					{
						Command = Noah4SystemCommandEnum.GetPatientIdentifiers,
						Data = patientId
					}) as Noah4PatientIdentification[];
					return data;
				}
				catch (Exception ex)
				{
					// A failure inside the fallback is logged and rethrown. The original
					// OutOfMemoryException is only printed to the console.
					Log.log.Error("GetPatientExportData: ", ex);
					throw;
				}
			}
		} // func getdata

		/// <summary>
		/// Writes one User element for each ID in UsedUsers that GetUser resolves, and skips IDs it
		/// cannot resolve. Image, PhoneNumber and Notes are written only when non-empty.
		/// </summary>
		private void ExportUsedUsers(Stream stream)
		{
			using (NoahXmlWriter writer = new NoahXmlWriter(stream))
			{
				writer.WriteStartDocument();
				writer.WriteStartElement("Users");

				foreach (int userID in this.UsedUsers)
				{
					Noah4SystemCommand cmd = new Noah4SystemCommand();
					cmd.Command = Noah4SystemCommandEnum.GetUser;
					cmd.Data = userID;
					Noah4User user = DatabaseCommandHandler(cmd) as Noah4User;
					if (user != null)
					{
						writer.WriteStartElement("User");
						writer.WriteElementString("Initials", user.Initials);
						writer.WriteElementString("Name", user.Name);
						writer.WriteElementString("UserName", user.UserName);
						writer.WriteElementString("UserGUID", user.UserGUID.ToString());
						if (user.Image != null && user.Image.Length > 0)
						{
							writer.WriteBase64Element("Image", user.Image);
						}
						if (!string.IsNullOrEmpty(user.PhoneNumber))
						{
							writer.WriteElementString("PhoneNumber", user.PhoneNumber);
						}
						if (!string.IsNullOrEmpty(user.Notes))
						{
							writer.WriteElementString("Notes", user.Notes);
						}
						writer.WriteEndElement();
					}
				}

				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Close();
			}
		}

		/// <summary>
		/// Always seeks to offset 0 and writes the raw bytes of rootsection. It passes false where
		/// the other blob writes pass true.
		/// </summary>
		private void WriteRootSection()
		{
			writer.Position = 0;
			writer.WriteBlob(Nha_utils.RawSerialize(rootsection), 0x201, false, _password, null);
		}
	} // end archieve
}
