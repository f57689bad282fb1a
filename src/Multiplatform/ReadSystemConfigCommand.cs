/*
 * Loads system settings as a job that completes within Begin. It reads the custom file, falls back
 * to its backup and then to the default file on errors, and applies the language and flags it
 * finds. If no language entry was read, it uses the platform default language. Finally it
 * refreshes all on-screen labels.
 */
using System;
using JobWorker;
using UnityEngine;
using VirtualFiles;

namespace Multiplatform
{
	public class ReadSystemConfigCommand : ICommand, IJob
	{
		private bool done;

		public JobWorker.Status Status
		{
			get
			{
				return done ? JobWorker.Status.Success : JobWorker.Status.Running;
			}
		}

		public void Begin()
		{
			bool languageRead = false;
			if (!FileProvider.Instance.ExistsCustomFile(DataFile.System))
			{
				languageRead = ReadDefaultSystemConfiguration();
			}
			else
			{
				IWritableFile customFile = FileProvider.Instance.GetCustomFile(DataFile.System);
				try
				{
					// Any exception while reading or parsing the custom file moves on to the
					// backup, or to the defaults when there is no backup.
					languageRead = ReadSystemConfiguration(customFile.Contents);
				}
				catch
				{
					Debug.LogError("Error reading system settings. Loading backup.");
					if (customFile.HasBackup)
					{
						languageRead = ReadBackupSystemConfiguration(customFile);
					}
					else
					{
						Debug.LogError("No backup found. Loading defaults.");
						languageRead = ReadDefaultSystemConfiguration();
					}
				}
			}
			// False when no source contained a language line or the default file failed.
			if (!languageRead)
			{
				LocaleLib.Translator.CurrentLanguage = Platform.Current.DefaultLanguage;
			}
			// Labels are refreshed after the language is settled, so visible text matches it.
			LabelTranslator[] labels = UnityEngine.Object.FindObjectsOfType<LabelTranslator>();
			foreach (LabelTranslator labelTranslator in labels)
			{
				labelTranslator.RefreshText();
			}
			// Status reports Success and Step returns true only from here on.
			done = true;
		}

		private bool ReadBackupSystemConfiguration(IWritableFile customFile)
		{
			bool result;
			try
			{
				result = ReadSystemConfiguration(customFile.Backup);
			}
			catch
			{
				Debug.LogError("Error reading backup. Loading defaults.");
				result = ReadDefaultSystemConfiguration();
			}
			return result;
		}

		private bool ReadDefaultSystemConfiguration()
		{
			bool result;
			try
			{
				result = ReadSystemConfiguration(FileProvider.Instance.GetDefaultFile(DataFile.System).Contents);
			}
			catch (Exception)
			{
				Debug.LogError("Error reading default system settings for language.");
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Each non-empty line is "key:value" and must split into exactly two parts, so a value
		/// containing ':' is logged and skipped. Unknown keys are ignored. The result is true when
		/// any "language" line appears, even when its value cannot be parsed.
		/// </summary>
		private bool ReadSystemConfiguration(string systemConfig)
		{
			string[] lines = systemConfig.Split(new string[2] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
			bool result = false;
			for (int i = 0; i < lines.Length; i++)
			{
				string[] parts = lines[i].Split(':');
				if (parts.Length != 2)
				{
					Debug.LogError("Malformed entry in system configuration '" + lines[i] + "'");
					continue;
				}
				switch (parts[0])
				{
				case "language":
					result = true;
					// "Default" counts as found but leaves the current language unchanged.
					if (parts[1] != "Default")
					{
						try
						{
							// For example, "language:French" sets French; the name must match an
							// enum member.
							LocaleLib.Translator.CurrentLanguage = (LocaleLib.LanguageName)Enum.Parse(typeof(LocaleLib.LanguageName), parts[1]);
						}
						catch (ArgumentException)
						{
							Debug.LogError("Malformed entry in system configuration '" + lines[i] + "'");
						}
						catch (OverflowException)
						{
							Debug.LogError("Malformed entry in system configuration '" + lines[i] + "'");
						}
					}
					break;
				case "ignoreSystemUnlocks":
				{
					bool ignoreAchievements;
					// bool.TryParse accepts "true" or "false" in any case; anything else is logged
					// and leaves the setting unchanged.
					if (!bool.TryParse(parts[1], out ignoreAchievements))
					{
						Debug.LogError("Malformed entry in system configuration '" + lines[i] + "'");
					}
					else
					{
						SystemConfig.IgnoreAchievements = ignoreAchievements;
					}
					break;
				}
				case "useLegacyThirdLevel":
				{
					bool legacyThirdLevel;
					if (!bool.TryParse(parts[1], out legacyThirdLevel))
					{
						Debug.LogError("Malformed entry in system configuration '" + lines[i] + "'");
					}
					else
					{
						SystemConfig.LegacyThirdLevel = legacyThirdLevel;
					}
					break;
				}
				}
			}
			return result;
		}

		public bool Step()
		{
			return done;
		}

		public bool Finished
		{
			get
			{
				return done;
			}
		}
	}
}
