/*
 * Loads and saves network tuning values in a settings file under the common application data
 * folder, creating the folder and an empty file first when they are missing. The constructor
 * always loads that file and copies its entries into public fields. Callers change those fields
 * and call Save to write them all back. Predefined loads, loads and thresholds are kept in
 * three-slot arrays, and null slots are stored as empty strings. CalcThressHold turns a speed and
 * a load into a threshold value through UtilizeClass.
 */
using System;
using System.IO;
using Privevex.Utility;

namespace PRIVEVEX.Noah.CommonUtil
{
	/// <summary>
	/// Noah network settings collection
	/// </summary>
	public class NetworkSettingCollections
	{
		private static readonly string SettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Privevex", "Noah4");
		private static readonly string NetworkSettingsFilePath = Path.Combine(SettingsPath, "network.sx");
		/// <summary>
		/// Three slots each, filled by ReadValues from keys ending in 0 to 2.
		/// </summary>
		public UInt32[] LoadPreDef;
		/// <summary>
		/// A null slot means the stored entry is empty or whitespace.
		/// </summary>
		public UInt32?[] Load;
		public UInt32?[] Thresshold;
		public UInt32 NetworkSpeed;
		public bool ShowMessages;
		public UInt32 WaitTime;
		public UInt32 ReconnectWaitTime;
		public UInt32 PingWaitTime;
		public bool WAN;

		/// <summary>
		/// Set by the constructor; every read and write goes through it.
		/// </summary>
		private SettingsCollection _SettingsCollection = null;

		public NetworkSettingCollections()
		{
			// The field is always null here, so every new instance reads the file from disk.
			if (_SettingsCollection == null)
			{
				_SettingsCollection = GetNetworkSettingsCollection();
			}

			ReadValues();
		}

		internal static SettingsCollection GetNetworkSettingsCollection()
		{
			SettingsCollection Settings = new SettingsCollection();

			// Creating the folder and an empty file first lets Load run on a machine where neither
			// exists yet.
			if (!Directory.Exists(NetworkSettingCollections.SettingsPath))
			{
				Directory.CreateDirectory(NetworkSettingCollections.SettingsPath);
			}

			if (!File.Exists(NetworkSettingCollections.NetworkSettingsFilePath))
			{
				File.Create(NetworkSettingCollections.NetworkSettingsFilePath).Dispose();
			}

			Settings.Load(NetworkSettingCollections.NetworkSettingsFilePath);

			return Settings;
		}

		private void UpgradeRepository()
		{
			if (_SettingsCollection != null)
			{
				object s = null;
				var oldversion = UInt32.TryParse(Convert.ToString(GetSetting("Version", 0)), out var x) ? x : 0;
				if (oldversion <= 8)
				{
					// Removed Settings from ver.8
					s = GetSetting("ThreshholdNoLoad", null);
					if (s != null)
						_SettingsCollection.Delete("ThreshholdNoLoad");

					for (int loopIndex = 0; loopIndex < 3; loopIndex++)
					{
						s = GetSetting(string.Format("LoadPreDef{0}", loopIndex), null);
						if (s != null)
						{
							_SettingsCollection.Delete(string.Format("LoadPreDef{0}", loopIndex));
							_SettingsCollection.Write(string.Format("LoadPreDef{0}", loopIndex), Convert.ToInt32(s));
						}

						s = GetSetting(string.Format("Thresshold{0}", loopIndex), null);
						if (s != null)
						{
							_SettingsCollection.Delete(string.Format("Thresshold{0}", loopIndex));
							_SettingsCollection.Write(string.Format("Thresshold{0}", loopIndex), Convert.ToInt32(s));
						}

						s = GetSetting(string.Format("Load{0}", loopIndex), null);
						if (s != null)
						{
							_SettingsCollection.Delete(string.Format("Load{0}", loopIndex));
							_SettingsCollection.Write(string.Format("Load{0}", loopIndex), Convert.ToInt32(s));
						}
					}
				}
				_SettingsCollection.Write("Version", 10);
			}
		}

		private void ReadValues()
		{
			if (_SettingsCollection != null)
			{
				LoadPreDef = new UInt32[3];
				for (int LoopIndex = 0; LoopIndex < 3; LoopIndex++)
				{
					// Missing keys default to 0.
					LoadPreDef[LoopIndex] = Convert.ToUInt32(GetSetting(string.Format("LoadPreDef{0}", LoopIndex), 0));
				}

				Load = new UInt32?[3];
				for (int LoopIndex = 0; LoopIndex < 3; LoopIndex++)
				{
					// The default 0 reads back as "0", so a missing key gives 0, not null; only a
					// stored empty or whitespace value, as Save writes for null, gives null.
					if (!string.IsNullOrWhiteSpace(Convert.ToString(GetSetting(string.Format("Load{0}", LoopIndex), 0))))
					{
						Load[LoopIndex] = Convert.ToUInt32(GetSetting(string.Format("Load{0}", LoopIndex), 0));
					}
					else
					{
						Load[LoopIndex] = null;
					}
				}

				Thresshold = new UInt32?[3];
				for (int LoopIndex = 0; LoopIndex < 3; LoopIndex++)
				{
					if (!string.IsNullOrWhiteSpace(Convert.ToString(GetSetting(string.Format("Thresshold{0}", LoopIndex), 0))))
					{
						Thresshold[LoopIndex] = Convert.ToUInt32(GetSetting(string.Format("Thresshold{0}", LoopIndex), 0));
					}
					else
					{
						Thresshold[LoopIndex] = null;
					}
				}

				// Defaults when keys are absent: speed 0, messages off, wait times 20, 120 and
				// 240, WAN off.
				NetworkSpeed = Convert.ToUInt32(GetSetting("NetworkSpeed", 0));
				ShowMessages = Convert.ToBoolean(GetSetting("ShowMessages", false));
				WaitTime = Convert.ToUInt32(GetSetting("WaitTime", 20));
				ReconnectWaitTime = Convert.ToUInt32(GetSetting("ReconnectWaitTime", 120));
				PingWaitTime = Convert.ToUInt32(GetSetting("PingWaitTime", 240));
				WAN = Convert.ToBoolean(GetSetting("WAN", false));
			}
		}

		/// <summary>
		/// The parameters hide the fields of the same names. Returns 95 unless NetworkSpeed is
		/// positive and Load has a value, in which case UtilizeClass computes the result; a Load
		/// above int.MaxValue makes Convert.ToInt32 throw OverflowException.
		/// </summary>
		public UInt32 CalcThressHold(UInt32 NetworkSpeed, UInt32? Load, bool IsWAN)
		{
			UtilizeClass Uc = new UtilizeClass();
			UInt32 x = 95;

			if (NetworkSpeed > 0)
			{
				if (Load != null)
				{
					x = (UInt32)Uc.NetworkUtilize(NetworkSpeed,
												  (UInt32)Convert.ToInt32(Load.Value),
												  IsWAN);
				}
			}

			return x;
		}

		/// <summary>
		/// Returns null when no collection is loaded; Convert.ToUInt32 and Convert.ToBoolean then
		/// turn that null into 0 and false.
		/// </summary>
		private object GetSetting(string Key, object DefaultValue)
		{
			if (_SettingsCollection != null)
			{
				return _SettingsCollection.Read(Key, DefaultValue);
			}

			return null;
		}

		private void SetSetting(SettingsCollection Settings, string Key, object o)
		{
			if (Settings != null)
			{
				Settings.Write(Key, o);
			}
		}

		public void Save()
		{
			SetSetting(_SettingsCollection, "Version", 9);
			SetSetting(_SettingsCollection, "WAN", WAN);

			for (int LoopIndex = 0; LoopIndex < 3; LoopIndex++)
			{
				SetSetting(_SettingsCollection, string.Format("LoadPreDef{0}", LoopIndex), LoadPreDef[LoopIndex]);
			}

			for (int LoopIndex = 0; LoopIndex < 3; LoopIndex++)
			{
				// Null slots are stored as empty strings so that ReadValues restores them as null.
				if (Load[LoopIndex] != null)
				{
					SetSetting(_SettingsCollection, string.Format("Load{0}", LoopIndex), Load[LoopIndex].Value);
				}
				else
				{
					SetSetting(_SettingsCollection, string.Format("Load{0}", LoopIndex), "");
				}
			}
			for (int LoopIndex = 0; LoopIndex < 3; LoopIndex++)
			{
				if (Thresshold[LoopIndex] != null)
				{
					SetSetting(_SettingsCollection, string.Format("Thresshold{0}", LoopIndex), Thresshold[LoopIndex].Value);
				}
				else
				{
					SetSetting(_SettingsCollection, string.Format("Thresshold{0}", LoopIndex), "");
				}
			}
			SetSetting(_SettingsCollection, "NetworkSpeed", NetworkSpeed);
			SetSetting(_SettingsCollection, "ShowMessages", ShowMessages);
			SetSetting(_SettingsCollection, "WaitTime", WaitTime);
			SetSetting(_SettingsCollection, "ReconnectWaitTime", ReconnectWaitTime);
			SetSetting(_SettingsCollection, "PingWaitTime", PingWaitTime);

			// Persists the collection to the same file it was loaded from.
			_SettingsCollection.Save(NetworkSettingCollections.NetworkSettingsFilePath);
		}
	}
}
