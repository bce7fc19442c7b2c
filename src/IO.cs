/*
 * Keeps game settings, level progress and star ratings in PlayerPrefs, defines the fixed table of
 * cars, themes and mission time targets, caches downloaded images as files, and sends usage logs.
 * Settings and State wrap individual PlayerPrefs keys; most of them also cache the value in a
 * nullable static field, so only the first read hits storage. Ranking builds its keys as car name,
 * theme index and 1-based mission index joined by underscores. It walks the Car table to total up
 * stars, and State uses those totals to decide which cars and themes are locked. The image cache
 * is reached only through FromAdCache and ToAdCache, which catch and log any exception from the
 * file code beneath them.
 */
using UnityEngine;
using System.IO;
using System;
using System.Globalization;

public static class IO
{
	#region Level Options

	#region Class Settings

	/// <summary>
	/// Each cached property follows one pattern: a null field means "not read yet", the first get
	/// loads the key (PlayerPrefs.GetInt gives 0 for a missing key) and later gets return the
	/// field. The setter writes storage and field together so they stay in step.
	/// </summary>
	public class Settings
	{
		private static int? music;

		public static int Music {

			get
			{
				if(music == null)
					music = PlayerPrefs.GetInt("_io_set_Music");
				// The cast cannot fail here, because the branch above has just filled the field.
				return (int)music;
			}
			set
			{
				// Storage is written before the cache field, so the next read returns the new
				// value even before PlayerPrefs is saved to disk.
				PlayerPrefs.SetInt("_io_set_Music", value);
				music = value;
			}
		}

		private static int? mirrorHud;

		public static int MirrorHud {
			
			get
			{
				if(mirrorHud == null)
					mirrorHud = PlayerPrefs.GetInt("_io_set_Mirror");
				return (int)mirrorHud;
			}
			set
			{
				PlayerPrefs.SetInt("_io_set_Mirror", value);
				mirrorHud = value;
			}
		}

		private static int? inputHud;

		public static int InputHud {
			
			get
			{
				if(inputHud == null)
					inputHud = PlayerPrefs.GetInt("_io_set_Input");
				return (int)inputHud;
			}
			set
			{
				PlayerPrefs.SetInt("_io_set_Input", value);
				inputHud = value;
			}
		}

		private static int? quality;

		public static int Quality {

			get
			{
				if(quality == null)
					quality = PlayerPrefs.GetInt("_io_set_Quality");
				return (int)quality;
			}
			set
			{
				PlayerPrefs.SetInt("_io_set_Quality", value);
				quality = value;
			}
		}

		private static int? difficulty;

		public static int Difficulty {

			get
			{
				if(difficulty == null)
					difficulty = PlayerPrefs.GetInt("_io_set_Difficulty");
				return (int)difficulty;
			}
			set
			{
				PlayerPrefs.SetInt("_io_set_Difficulty", value);
				difficulty = value;
			}
		}

		private static int? defaultCam;

		public static int DefaultCam {

			get
			{
				if(defaultCam == null)
					defaultCam = PlayerPrefs.GetInt("_io_set_Camera");
				return (int)defaultCam;
			}
			set
			{
				PlayerPrefs.SetInt("_io_set_Camera", value);
				defaultCam = value;
			}
		}

		private static int? autoReverse;

		public static int AutoReverse {
			
			get
			{
				if(autoReverse == null)
					autoReverse = PlayerPrefs.GetInt("_io_set_autoRev");
				return (int)autoReverse;
			}
			set
			{
				PlayerPrefs.SetInt("_io_set_autoRev", value);
				autoReverse = value;
			}
		}

		/// <summary>
		/// Not cached: every get reads PlayerPrefs again. A missing key reads as 0, the neutral
		/// size.
		/// </summary>
		public static int ControlButtonSize {

			get
			{
				return PlayerPrefs.HasKey("sys_conBSize") ? PlayerPrefs.GetInt("sys_conBSize") : 0;
			}
			set
			{
				// The stored value always stays in -6..6; for example, setting 9 stores 6 and
				// setting -10 stores -6.
				PlayerPrefs.SetInt("sys_conBSize", Mathf.Clamp(value, -6, 6));
			}

		}

		public static int ControlWheelSize {

			get
			{
				return PlayerPrefs.HasKey("sys_conWSize") ? PlayerPrefs.GetInt("sys_conWSize") : 0;
			}
			set
			{
				// Same pattern as ControlButtonSize with a wider range: 12 is stored as 8 and -12
				// as -8.
				PlayerPrefs.SetInt("sys_conWSize", Mathf.Clamp(value, -8, 8));
			}

		}

		private static int? aic;

		public static int Aic {

			get
			{
				if(aic == null)
					aic = PlayerPrefs.GetInt("_io_sys_aic");
				return (int)aic;
			}
			set
			{
				PlayerPrefs.SetInt("_io_sys_aic", value);
				aic = value;
			}
		}

		/// <summary>
		/// Has no setter and is filled on first read only, so a later change of screen size does
		/// not update it.
		/// </summary>
		private static bool? isHD;

		public static bool IsHD
		{
			get
			{
				if(isHD == null)
					isHD = Mathf.Max(Screen.width, Screen.height) >= 1350 ? true : false;
				return (bool)isHD;
			}
		}

		/// <summary>
		/// Buckets the screen by width plus height. Sums of 1130 or less also fall to the final
		/// else and give "ld", so "ld" covers everything below 1880.
		/// </summary>
		public static string SizeMode()
		{
			// Examples: 1280x720 sums to 2000, giving "md"; 1920x1080 sums to 3000, giving "hd";
			// 800x480 sums to 1280, giving "ld".
			int size = Screen.width + Screen.height;

			if(size > 1130 && size < 1880)
				return "ld";
			else if(size >= 1880 && size < 2650)
				return "md";
			else if(size >= 2650)
				return "hd";
			else
				return "ld";
		}

		/// <summary>
		/// Uses the same width-plus-height sum as SizeMode but splits it into four steps. 1920x1080
		/// (3000) gives 2.15, 2560x1440 (4000) gives 2.7, and 1280x720 (2000) gives 1.6.
		/// </summary>
		public static float SizeMul
		{
			
			get
			{
				
				int size = Screen.width + Screen.height;
				
				if(size >= 3300)
					return 2.7f;
				else if(size >= 2650 && size < 3300)
					return 2.15f;
				else if(size >= 1880 && size < 2650)
					return 1.6f;
				else
					return 1;

			}
		}

		/// <summary>
		/// The empty string marks "not read yet", in place of the null check that the other cached
		/// fields use.
		/// </summary>
		private static string language = string.Empty;

		public static string SysLang
		{
			get
			{
				if(language.Length < 1)
					language = Application.systemLanguage.ToString();
				return language;
			}
		}

	}

	#endregion

	/// <summary>
	/// The level table is indexed by car, then theme, then mission. Each car has a "Carpark" theme
	/// with 18 missions and a "Channel" theme with 6. Code elsewhere refers to cars by position:
	/// getTotalRank sums indices 0 through 5, and specialCondState reads Car[4] and Car[5].
	/// Reordering or removing entries therefore changes unlock rules. Each car's requiredStars is
	/// checked against the stars of the car before it (see carLockState). Every Channel theme pairs
	/// its missions by Prefix (A, A, B, B, C, C), and getLoadString uses that prefix to build a
	/// name.
	/// </summary>
	public static CarState[] Car = new CarState[] {

		// Common
		new CarState()
		{
			// The first car has no requiredStars, and carLockState never locks index 0.
			Name = "Common",
			Theme = new Themes[] {

				new Themes()
				{
					// Like every Carpark entry, this one does not set requiredStars or
					// NameRequirePrefix, and themeLockState never locks theme 0.
					Name = "Carpark",
					Mission = new Condition[] {

						new Condition() { TimePerfect = 500, TimeGold = 600, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 25, TimeGold = 35, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 17, TimeGold = 25, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 22, TimeGold = 30, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 16, TimeGold = 24, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 17, TimeGold = 25, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 34, TimeGold = 42, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 45, TimeGold = 55, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 35, TimeGold = 43, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 38, TimeGold = 46, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 66, TimeGold = 75, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 63, TimeGold = 75, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 85, TimeGold = 97, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 82, TimeGold = 94, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 74, TimeGold = 85, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 54, TimeGold = 66, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 85, TimeGold = 95, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 125, TimeGold = 160, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 }
					
					}
				},

				new Themes()
				{
					Name = "Channel",
					requiredStars = 15,
					NameRequirePrefix = true,
					Mission = new Condition[] {
					
						new Condition() { TimePerfect = 65, TimeGold = 100, Lifes = 6, Prefix = "A", TimeLimit = 1200 },
						new Condition() { TimePerfect = 57, TimeGold = 70, Lifes = 6, Prefix = "A", TimeLimit = 1200 },
						new Condition() { TimePerfect = 85, TimeGold = 100, Lifes = 6, Prefix = "B", TimeLimit = 1200 },
						new Condition() { TimePerfect = 63, TimeGold = 90, Lifes = 6, Prefix = "B", TimeLimit = 1200 },
						new Condition() { TimePerfect = 100, TimeGold = 120, Lifes = 6, Prefix = "C", TimeLimit = 1200 },
						new Condition() { TimePerfect = 90, TimeGold = 108, Lifes = 6, Prefix = "C", TimeLimit = 1200 }
					
					}
				}
			
			}
			
		},

		// Cargo
		new CarState()
		{
			Name = "Cargo",
			requiredStars = 9,
			Theme = new Themes[] {
				
                  new Themes()
				  {
				   // Saved progress keys are built from the car name, so renaming a car here
				   // disconnects it from stars already stored under the old name.
				   Name = "Carpark",
				   Mission = new Condition[] {

						new Condition() { TimePerfect = 22, TimeGold = 35, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 42, TimeGold = 54, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 55, TimeGold = 68, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 78, TimeGold = 89, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 66, TimeGold = 76, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 55, TimeGold = 75, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 106, TimeGold = 130, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 120, TimeGold = 145, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 95, TimeGold = 110, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 62, TimeGold = 75, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 130, TimeGold = 160, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 135, TimeGold = 160, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 102, TimeGold = 125, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 63, TimeGold = 76, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 70, TimeGold = 85, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 39, TimeGold = 46, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 80, TimeGold = 92, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 55, TimeGold = 65, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 }

				   }
				  },
				
				new Themes()
				{
					Name = "Channel",
					requiredStars = 15,
					NameRequirePrefix = true,
					Mission = new Condition[] {
					
						new Condition() { TimePerfect = 77, TimeGold = 95, Lifes = 6, Prefix = "A", TimeLimit = 1200 },
						new Condition() { TimePerfect = 68, TimeGold = 85, Lifes = 6, Prefix = "A", TimeLimit = 1200 },
						new Condition() { TimePerfect = 81, TimeGold = 100, Lifes = 6, Prefix = "B", TimeLimit = 1200 },
						new Condition() { TimePerfect = 96, TimeGold = 120, Lifes = 6, Prefix = "B", TimeLimit = 1200 },
						new Condition() { TimePerfect = 79, TimeGold = 95, Lifes = 6, Prefix = "C", TimeLimit = 1200 },
						new Condition() { TimePerfect = 120, TimeGold = 150, Lifes = 6, Prefix = "C", TimeLimit = 1200 }
					
					}
				}

			}
		},

		// Strong
		new CarState()
		{
			Name = "Strong",
			requiredStars = 12,
			Theme = new Themes[] {
				
                  new Themes()
				  {
				   // Theme position matters as much as the name: ranking keys store the theme's
				   // index (0 for Carpark, 1 for Channel), not its Name.
				   Name = "Carpark",
				   Mission = new Condition[] {

						new Condition() { TimePerfect = 40, TimeGold = 49, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 42, TimeGold = 51, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 26, TimeGold = 37, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 66, TimeGold = 80, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 35, TimeGold = 45, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 90, TimeGold = 105, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 62, TimeGold = 73, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 44, TimeGold = 60, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 80, TimeGold = 94, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 71, TimeGold = 84, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 91, TimeGold = 106, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 75, TimeGold = 86, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 90, TimeGold = 105, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 46, TimeGold = 57, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 67, TimeGold = 80, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 100, TimeGold = 125, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 76, TimeGold = 97, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 125, TimeGold = 145, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 }

				   }
				  },
				
				new Themes()
				{
					Name = "Channel",
					requiredStars = 15,
					NameRequirePrefix = true,
					Mission = new Condition[] {
					
						new Condition() { TimePerfect = 47, TimeGold = 67, Lifes = 6, Prefix = "A", TimeLimit = 1200 },
						new Condition() { TimePerfect = 56, TimeGold = 68, Lifes = 6, Prefix = "A", TimeLimit = 1200 },
						new Condition() { TimePerfect = 66, TimeGold = 80, Lifes = 6, Prefix = "B", TimeLimit = 1200 },
						new Condition() { TimePerfect = 64, TimeGold = 76, Lifes = 6, Prefix = "B", TimeLimit = 1200 },
						new Condition() { TimePerfect = 62, TimeGold = 80, Lifes = 6, Prefix = "C", TimeLimit = 1200 },
						new Condition() { TimePerfect = 85, TimeGold = 105, Lifes = 6, Prefix = "C", TimeLimit = 1200 }
					
					}
				}

			}
		},

		// Rapid
		new CarState()
		{
			Name = "Rapid",
			requiredStars = 12,
			Theme = new Themes[] {
				
                  new Themes()
				  {
				   // Mission order matters too, because mission m's stars are stored under the
				   // 1-based index m+1; inserting an entry shifts every later key.
				   Name = "Carpark",
				   Mission = new Condition[] {

						new Condition() { TimePerfect = 42, TimeGold = 52, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 65, TimeGold = 78, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 47, TimeGold = 59, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 80, TimeGold = 92, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 67, TimeGold = 80, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 36, TimeGold = 45, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 40, TimeGold = 50, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 42, TimeGold = 53, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 35, TimeGold = 43, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 70, TimeGold = 100, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 30, TimeGold = 38, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 83, TimeGold = 95, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 55, TimeGold = 64, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 67, TimeGold = 75, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 75, TimeGold = 88, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 67, TimeGold = 80, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 65, TimeGold = 73, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 108, TimeGold = 125, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 }

				  }
				},
				
				new Themes()
				{
					Name = "Channel",
					requiredStars = 15,
					NameRequirePrefix = true,
					Mission = new Condition[] {
					
						new Condition() { TimePerfect = 57, TimeGold = 75, Lifes = 6, Prefix = "A", TimeLimit = 1200 },
						new Condition() { TimePerfect = 60, TimeGold = 80, Lifes = 6, Prefix = "A", TimeLimit = 1200 },
						new Condition() { TimePerfect = 100, TimeGold = 120, Lifes = 6, Prefix = "B", TimeLimit = 1200 },
						new Condition() { TimePerfect = 56, TimeGold = 75, Lifes = 6, Prefix = "B", TimeLimit = 1200 },
						new Condition() { TimePerfect = 90, TimeGold = 110, Lifes = 6, Prefix = "C", TimeLimit = 1200 },
						new Condition() { TimePerfect = 65, TimeGold = 85, Lifes = 6, Prefix = "C", TimeLimit = 1200 }
					
					}
				}

			}
		},

		// Law
		new CarState()
		{
			Name = "Law",
			requireSpecialCondition = true,
			requiredStars = 120,
			Theme = new Themes[] {
				
                  new Themes()
				  {
				   // With 18 Carpark and 6 Channel missions at up to 3 stars each, one car can
				   // hold at most 72 stars and all six cars 432. Law's requiredStars of 120 is
				   // compared against that overall total in specialCondState.
				   Name = "Carpark",
				   Mission = new Condition[] {

						new Condition() { TimePerfect = 52, TimeGold = 65, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 105, TimeGold = 122, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 75, TimeGold = 90, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 84, TimeGold = 99, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 90, TimeGold = 105, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 65, TimeGold = 76, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 54, TimeGold = 66, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 52, TimeGold = 65, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 85, TimeGold = 98, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 70, TimeGold = 82, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 70, TimeGold = 83, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 86, TimeGold = 95, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 61, TimeGold = 72, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 68, TimeGold = 80, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 82, TimeGold = 98, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 81, TimeGold = 93, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 47, TimeGold = 56, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 75, TimeGold = 90, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 }

				   }
				  },
				
				new Themes()
				{
					Name = "Channel",
					requiredStars = 6,
					NameRequirePrefix = true,
					Mission = new Condition[] {
					
						new Condition() { TimePerfect = 62, TimeGold = 85, Lifes = 6, Prefix = "A", TimeLimit = 1200 },
						new Condition() { TimePerfect = 65, TimeGold = 85, Lifes = 6, Prefix = "A", TimeLimit = 1200 },
						new Condition() { TimePerfect = 80, TimeGold = 100, Lifes = 6, Prefix = "B", TimeLimit = 1200 },
						new Condition() { TimePerfect = 60, TimeGold = 80, Lifes = 6, Prefix = "B", TimeLimit = 1200 },
						new Condition() { TimePerfect = 84, TimeGold = 120, Lifes = 6, Prefix = "C", TimeLimit = 1200 },
						new Condition() { TimePerfect = 85, TimeGold = 105, Lifes = 6, Prefix = "C", TimeLimit = 1200 }
					
					}
				}

			}
		},

		// Bolt
		new CarState()
		{
			Name = "Bolt",
			requireSpecialCondition = true,
			requiredStars = 60,
			Theme = new Themes[] {
				
                  new Themes()
				  {
				   // Bolt's requiredStars of 60 is also compared against the total across all cars
				   // (specialCondState), as well as against the previous car's stars in
				   // carLockState.
				   Name = "Carpark",
				   Mission = new Condition[] {

						new Condition() { TimePerfect = 45, TimeGold = 55, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 68, TimeGold = 82, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 73, TimeGold = 88, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 63, TimeGold = 76, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 55, TimeGold = 65, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 49, TimeGold = 63, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 55, TimeGold = 68, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 83, TimeGold = 100, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 75, TimeGold = 90, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 89, TimeGold = 111, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 114, TimeGold = 132, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 74, TimeGold = 89, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 67, TimeGold = 85, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 54, TimeGold = 85, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 93, TimeGold = 110, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 72, TimeGold = 95, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 63, TimeGold = 83, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 },
						new Condition() { TimePerfect = 139, TimeGold = 168, Lifes = 3, Prefix = string.Empty, TimeLimit = 1200 }

				   }
				  },
				
				new Themes()
				{
					Name = "Channel",
					requiredStars = 15,
					NameRequirePrefix = true,
					Mission = new Condition[] {
					
						new Condition() { TimePerfect = 55, TimeGold = 85, Lifes = 6, Prefix = "A", TimeLimit = 1200 },
						new Condition() { TimePerfect = 55, TimeGold = 85, Lifes = 6, Prefix = "A", TimeLimit = 1200 },
						new Condition() { TimePerfect = 90, TimeGold = 100, Lifes = 6, Prefix = "B", TimeLimit = 1200 },
						new Condition() { TimePerfect = 85, TimeGold = 110, Lifes = 6, Prefix = "B", TimeLimit = 1200 },
						new Condition() { TimePerfect = 67, TimeGold = 120, Lifes = 6, Prefix = "C", TimeLimit = 1200 },
						new Condition() { TimePerfect = 80, TimeGold = 115, Lifes = 6, Prefix = "C", TimeLimit = 1200 }
					
					}
				}

			}
		}

	};

	#region Class State

	/// <summary>
	/// Holds which level is selected. LoadCar and LoadMission are 1-based (getLoadString subtracts
	/// 1), while LoadTheme is used directly as a 0-based index.
	/// </summary>
	public class State
	{
		private static int? loadCar;

		public static int LoadCar
		{
			
			get
			{
				// On a fresh install the key is missing, so this reads 0. getLoadString would then
				// index Car[-1], so a car must be chosen before that is called.
				if(loadCar == null)
					loadCar = PlayerPrefs.GetInt("_io_LC");
				return (int)loadCar;
			}
			set
			{
				PlayerPrefs.SetInt("_io_LC", value);
				loadCar = value;
			}
		}

		private static int? loadTheme;

		public static int LoadTheme {
			
			get
			{
				if(loadTheme == null)
					loadTheme = PlayerPrefs.GetInt("_io_TE");
				return (int)loadTheme;
			}
			set
			{
				PlayerPrefs.SetInt("_io_TE", value);
				loadTheme = value;
			}
		}

		private static int? loadMission;

		public static int LoadMission {
			
			get
			{
				if(loadMission == null)
					loadMission = PlayerPrefs.GetInt("_io_LM");
				return (int)loadMission;
			}
			set
			{
				PlayerPrefs.SetInt("_io_LM", value);
				loadMission = value;
			}
		}

		/// <summary>
		/// Builds a level name from the current selection. If the theme's NameRequirePrefix is
		/// true, the mission's Prefix is appended; otherwise the car name is. Example: LoadCar=2,
		/// LoadTheme=0 gives Car[1] "Cargo", theme "Carpark", so the result is "Carpark_Cargo".
		/// With LoadTheme=1 and LoadMission=3, Mission[2].Prefix is "B", so the result is
		/// "Channel_B".
		/// </summary>
		public static string getLoadString()
		{
		
			if(Car[LoadCar-1].Theme[LoadTheme].NameRequirePrefix)
				return Car[LoadCar-1].Theme[LoadTheme].Name +"_"+ Car[LoadCar-1].Theme[LoadTheme].Mission[LoadMission-1].Prefix;
			else
				return Car[LoadCar-1].Theme[LoadTheme].Name +"_"+ Car[LoadCar-1].Name;
		
		}

		/// <summary>
		/// Returns true when the car is locked. Index 0 is always open. Any other car opens once
		/// the car before it holds at least this car's requiredStars. Example: index 1 (Cargo,
		/// requiredStars 9) opens when Common has 9 or more stars.
		/// </summary>
		public static bool carLockState(int index)
		{
		
			if(index > 0)
			{
				int requiredStars = IO.Car[index].requiredStars;
				// getOverallRank looks the car up by name, so this depends on Car names being
				// unique.
				return IO.Ranking.getOverallRank(IO.Car[index-1].Name) >= requiredStars ? false : true;
			}
			else return false;

		}
		
		/// <summary>
		/// Returns true when the theme is locked. Theme 0 is always open. Theme t opens when theme
		/// t-1 of the same car holds at least theme t's requiredStars. Example: Channel (15) needs
		/// 15 stars from that car's Carpark, except Law, whose Channel needs 6.
		/// </summary>
		public static bool themeLockState(int index, int themeIndex)
		{
		
			if(themeIndex > 0)
			{
				int requiredStars = IO.Car[index].Theme[themeIndex].requiredStars;
				return IO.Ranking.getThemeRank(IO.Car[index].Name, themeIndex-1) >= requiredStars ? false : true;
			}
			else return false;

		}

		/// <summary>
		/// An extra gate for cars marked requireSpecialCondition, checked by name. Any other name
		/// returns false.
		/// </summary>
		public static bool specialCondState(string carName)
		{
		
			if(carName == "Law")
			{
				// Law opens by either route: a stored "sys_sct" value of 12 or more, or a total of
				// 120 or more stars across all cars (Car[4].requiredStars).
				return PlayerPrefs.GetInt("sys_sct") >= 12 || IO.Ranking.getTotalRank() >= Car[4].requiredStars;
			}
			else if(carName == "Bolt")
			{
				// Bolt opens only through the overall total, 60 stars (Car[5].requiredStars),
				// summed over all six cars.
				int totalRank = IO.Ranking.getTotalRank();
				return totalRank >= Car[5].requiredStars;
			}
			else return false;

		}

	}

	#endregion

	#region Class Ranking

	/// <summary>
	/// All star and difficulty data live in PlayerPrefs keys shaped
	/// "&lt;car&gt;_&lt;themeIndex&gt;_&lt;missionNumber&gt;", for example "Cargo_0_3" for the
	/// third Carpark mission of Cargo. The difficulty for that mission sits under the same key with
	/// "_d" appended.
	/// </summary>
	public class Ranking
	{
		/// <summary>
		/// Reads the stored stars for one mission. A missing key is created with 0 and logged as a
		/// warning, so this getter also writes to storage.
		/// </summary>
		public static int getMissionRank(string car, int theme, int mission)
		{
		
			string key = car +"_"+ theme +"_"+ mission;
			
			if(PlayerPrefs.HasKey(key))
			{
				return PlayerPrefs.GetInt(key);
			}
			else
			{
				
				PlayerPrefs.SetInt(key, 0);
				Debug.LogWarning("[IO]: Requested key not found: "+ key);
				return 0;
				
			}

		}

		/// <summary>
		/// Mirrors getMissionRank for the "_d" difficulty key, with the same create-with-0
		/// behaviour when the key is missing.
		/// </summary>
		public static int getMissionDifficulty(string car, int theme, int mission)
		{
		
			string key = car +"_"+ theme +"_"+ mission +"_d";
			
			if(PlayerPrefs.HasKey(key))
			{
				return PlayerPrefs.GetInt(key);
			}
			else
			{
				
				PlayerPrefs.SetInt(key, 0);
				Debug.LogWarning("[IO]: Requested key not found: "+ key);
				return 0;
				
			}

		}
	
		/// <summary>
		/// Sums the stars of every mission of one car across all its themes. Each stored value is
		/// clamped to 0..3 first, so a corrupt value such as 7 adds only 3. Keys that do not exist
		/// add nothing and are not created here.
		/// </summary>
		public static int getOverallRank(string car)
		{
			
			string key;
			int rank = 0;
			int carIndex = 0;
			
			// The loop does not stop at a match, so the last entry with that name wins. A name
			// that is not in the table keeps index 0's theme layout while still building keys from
			// the given name.
			for(int i=0; i < IO.Car.Length; i++)
			{
				if(car == IO.Car[i].Name) carIndex = i;
			}
			
			for(int t=0; t < IO.Car[carIndex].Theme.Length; t++)
			{
				
				for(int m=0; m < IO.Car[carIndex].Theme[t].Mission.Length; m++)
				{
					
					// Mission keys are 1-based, so m=0 reads "<car>_<t>_1".
					key = car +"_"+ t +"_"+ (m+1);
					
					if(PlayerPrefs.HasKey(key))
					{
						
						//Limit stars count to 3
						rank = rank + Mathf.Clamp(PlayerPrefs.GetInt(key), 0, 3);
						
					}
					
				}
				
			}
			
			return rank;
			
		}
		
		/// <summary>
		/// Works like getOverallRank for a single theme. themeID must be a valid index for the car
		/// that is found, or the array access throws.
		/// </summary>
		public static int getThemeRank(string car, int themeID)
		{
			
			string key;
			int rank = 0;
			int carIndex = 0;
			
			for(int i=0; i < IO.Car.Length; i++)
			{
				if(car == IO.Car[i].Name) carIndex = i;
			}
			
			for(int i=0; i < IO.Car[carIndex].Theme[themeID].Mission.Length; i++)
			{
				
				key = car +"_"+ themeID +"_"+ (i+1);
				
				if(PlayerPrefs.HasKey(key))
				{
					//Limit stars count to 3
					rank = rank + Mathf.Clamp(PlayerPrefs.GetInt(key), 0, 3);
				}
				
			}
			
			return rank;
			
		}
		
		/// <summary>
		/// Adds up six fixed indices, so the Car table must keep at least six entries. Each call
		/// walks every mission of that car, reading a few hundred keys in total.
		/// </summary>
		public static int getTotalRank()
		{

			return getOverallRank(IO.Car[0].Name) + getOverallRank(IO.Car[1].Name) + getOverallRank(IO.Car[2].Name) + getOverallRank(IO.Car[3].Name) + getOverallRank(IO.Car[4].Name) + getOverallRank(IO.Car[5].Name);
			
		}
		
		/// <summary>
		/// Writes the stars and the difficulty together, replacing whatever was stored, with no
		/// comparison against the previous value.
		/// </summary>
		public static void setRank(string car, int theme, int mission, int setToRank, int difficulty)
		{
			
			string key = car +"_"+ theme +"_"+ mission;
			PlayerPrefs.SetInt(key, setToRank);

			string dKey = key +"_d";
			PlayerPrefs.SetInt(dKey, difficulty);

		}
		
		/// <summary>
		/// Sets every star and difficulty key in the table to 0 instead of deleting it. Later reads
		/// then find the key and do not hit the create-and-warn path in getMissionRank. It logs one
		/// warning per mission.
		/// </summary>
		public static void RankRESET()
		{

			for (int car=0; car < IO.Car.Length; car++)
			{

				for (int theme=0; theme < IO.Car[car].Theme.Length; theme++)
				{

					for (int mission=0; mission < IO.Car[car].Theme[theme].Mission.Length; mission++)
					{
						
						string key = IO.Car[car].Name +"_"+ theme +"_"+ (mission+1);
						string dKey = key +"_d";

						PlayerPrefs.SetInt(key, 0);
						PlayerPrefs.SetInt(dKey, 0);
						
						Debug.LogWarning("[IO]: KEY '"+ key +"' WAS RESET TO 0[UNPLAYED].");
						
					}

				}

			}
			
		}

		/// <summary>
		/// Repairs storage so that every mission in the table has both keys. Missing star keys and
		/// negative star values become 0. A missing difficulty key becomes 0, and an existing
		/// difficulty is left untouched. Running it after missions are added to the table gives the
		/// new entries a starting value.
		/// </summary>
		public static void checkPatchedMissions()
		{
		
			for(int car=0; car < IO.Car.Length; car++)
			{
				
				for(int theme=0; theme < IO.Car[car].Theme.Length; theme++)
				{
					
					for(int mission=0; mission < IO.Car[car].Theme[theme].Mission.Length; mission++)
					{
						
						string key = IO.Car[car].Name +"_"+ theme +"_"+ (mission+1);
						
						if(!PlayerPrefs.HasKey(key) || PlayerPrefs.GetInt(key) < 0)
						{
							PlayerPrefs.SetInt(key, 0);
							Debug.Log("[IO]: Mission '"+ key +"' patched.");
						}
					
						string dKey = key +"_d";

						if(!PlayerPrefs.HasKey(dKey))
						{
							PlayerPrefs.SetInt(dKey, 0);
							Debug.Log("[IO]: Missing difficulty state on '"+ key +"' fixed.");
						}

					}
					
				}
				
			}
		
		}

	}

	#endregion

	#endregion

	#region Web Caching Options

	/// <summary>
	/// Looks up a cached image for a URL and always returns a texture. It returns the loaded one
	/// only if it is wider than 100 pixels; otherwise it returns a fresh 2x2 texture. An empty or
	/// unmatched tag simply yields the blank texture.
	/// </summary>
	public static Texture2D FromAdCache(string url)
	{
		
		string fileTag = urlToFileTag(url);
		Texture2D adTex2d = new Texture2D(2, 2);

		try {

			// The 2x2 placeholder is destroyed only after fromPhysicalCache returns. If that call
			// throws, adTex2d still points at the placeholder, which is then rejected and
			// destroyed by the width check below.
			Texture2D placeholder = adTex2d;
			adTex2d = fromPhysicalCache(fileTag);
			UnityEngine.Object.Destroy(placeholder);

		} catch (Exception ex) {
			
			Debug.Log("[AdCache]: Catched fromPhysicalCache() error:+\n<ex> "+ ex +" </ex>");
			
		}
		
		// A cache miss also comes back as 2x2 from fromPhysicalCache, so this one check rejects
		// misses, failed loads and images that are too small.
		if(adTex2d.width > 100) return adTex2d;

		UnityEngine.Object.Destroy(adTex2d);
		return new Texture2D(2, 2);
		
	}

	/// <summary>
	/// Stores a finished download in the cache. Any file or encoding exception from toPhysicalCache
	/// is logged here and not rethrown.
	/// </summary>
	public static void ToAdCache(WWW webFile)
	{
		
		try {
			
			toPhysicalCache(webFile);
			
		} catch (Exception ex) {
			
			Debug.Log("[AdCache]: Catched toPhysicalCache() error:+\n<ex> "+ ex +" </ex>");
			
		}
		
	}
	
	#region Local Handlers
	
	/// <summary>
	/// Turns a URL into a cache tag. It takes the text after the last '/', requires both "wsha_"
	/// and ".jpg" in it, and strips both. Example: "x/y/wsha_12345.jpg" gives "12345". Anything
	/// that does not match gives an empty string, which both cache paths later reject through their
	/// five-character check.
	/// </summary>
	private static string urlToFileTag(string url)
	{
		
		string fileTag = string.Empty;
		string[] data = url.Split('/');
		
		// String.Split always returns at least one element, so this guard always passes. A URL
		// without '/' is used whole.
		if(data.Length > 0)
			fileTag = data[data.Length-1];
		
		//Check if image is from IO Server
		if(fileTag.Contains("wsha_") && fileTag.Contains(".jpg"))
		{
			
			fileTag = fileTag.Replace("wsha_", string.Empty);
			fileTag = fileTag.Replace(".jpg", string.Empty);
			
		}
		else fileTag = string.Empty;
		
		return fileTag;
		
	}
	
	#region Cache Platforms
	
	/// <summary>
	/// Loads "&lt;persistentDataPath&gt;/&lt;tag&gt;.jpg" into a new texture if the tag is exactly
	/// five characters and the file exists. Otherwise it returns the untouched 2x2 texture, which
	/// FromAdCache treats as a miss.
	/// </summary>
	private static Texture2D fromPhysicalCache(string fileTag)
	{
		
		string baseLocation = Application.persistentDataPath;
		string itemLocation = baseLocation +"/"+ fileTag +".jpg";
		
		//Define empty texture
		Texture2D tex2d = new Texture2D(2, 2);
		
		// Check if directory & file exists, then load
		if(fileTag.Length == 5 && Directory.Exists(baseLocation) && File.Exists(itemLocation))
		{
			// LoadImage resizes the texture to the decoded image. If the bytes do not decode, the
			// texture stays small and fails the caller's width check.
			tex2d.LoadImage(File.ReadAllBytes(itemLocation));
		}
		
		return tex2d;
		
	}
	
	/// <summary>
	/// Writes a downloaded image into the cache folder. It first scans the existing .jpg files to
	/// decide between three outcomes: the same tag is already cached (skip), a tag differing only
	/// in its last character exists (overwrite that file and rename it to the new tag), or neither
	/// (write a new file).
	/// </summary>
	private static void toPhysicalCache(WWW loadedFile)
	{
		
		string baseLocation = Application.persistentDataPath;
		string fileTag = urlToFileTag(loadedFile.url);
		
		// Check if directory exists
		if(fileTag.Length == 5 && Directory.Exists(baseLocation))
		{
			
			bool isNewFile = true;
			string oldFileTag = string.Empty;
			Texture2D assetTex = loadedFile.texture;
			
			// Get all cached images
			string[] currentItems = Directory.GetFiles(baseLocation, "*.jpg", SearchOption.TopDirectoryOnly);
			
			// Each full path is cut down to its last nine characters, lowercased, with ".jpg"
			// removed. Example: ".../12345.jpg" gives "12345".
			for(int i=0, l=currentItems.Length; i < l; i++)
			{
				
				//Fix Mac OS formating
				if(currentItems[i].Length > 10)
					currentItems[i] = currentItems[i].Substring(currentItems[i].Length-9, 9).ToLowerInvariant().Replace(".jpg", string.Empty);
				else { isNewFile = false; break; } // If cache is corrupted break, and skip
				
				
				//Check if item exists in cache
				if(currentItems[i].Length == 5 && currentItems[i].Remove(currentItems[i].Length-1, 1) == fileTag.Remove(fileTag.Length-1, 1))
				{
					
					if(currentItems[i] == fileTag) //Cached image
					{
						isNewFile = false;
					}
					else //Scaled Image
					{
						oldFileTag = currentItems[i];
					}
					
					// Stops at the first file whose first four characters match, so at most one
					// older file is remapped.
					break;
					
				}
				
			}

			// Downloads whose width plus height is under 300 are never added as new cache entries.
			if(assetTex.width + assetTex.height < 300) isNewFile = false; //Forbid caching for no_ad assets
			
			//Create new cached item
			if(isNewFile || oldFileTag.Length == 5)
			{
				
				// Encoded at maximum JPEG quality; the file is written only if the result is under
				// 409600 bytes.
				byte[] rawTexData = assetTex.EncodeToJPG(100);
				
				if(rawTexData.LongLength < 409600)
				{
					
					if(oldFileTag.Length == 5)
					{
						
						//Remap
						File.WriteAllBytes(baseLocation +"/"+ oldFileTag +".jpg", rawTexData);
						// The new bytes are written under the old name and then renamed to the new
						// tag, so the older version is replaced rather than kept beside it.
						// File.Move throws if the target name already exists; that exception
						// reaches ToAdCache's catch.
						File.Move(baseLocation +"/"+ oldFileTag +".jpg", baseLocation +"/"+ fileTag +".jpg");
						
					} else {
						
						//Save new texture
						File.WriteAllBytes(baseLocation +"/"+ fileTag +".jpg", rawTexData);
						
					}
					
				}
				
				//Free memory
				rawTexData = null;
				// Destroys the texture taken from the download once it is encoded, so the caller
				// should not use loadedFile.texture afterwards.
				UnityEngine.Object.Destroy(assetTex);
				assetTex = null;
				
			}
			
		}
		
	}
	
	#endregion
	
	#endregion

	#endregion

	/// <summary>
	/// Sends the current car, theme and mission plus the state name as query parameters. Nothing is
	/// sent when the URL is null or empty. LoadCar and LoadMission are sent as stored (1-based),
	/// and LoadTheme as its 0-based index.
	/// </summary>
	public static void LogLevelStatus(string logStatsUrl, LevelLogState state)
	{
		
		if(string.IsNullOrEmpty(logStatsUrl))
			return;
		
		// Invariant culture keeps the numbers in plain digits whatever the device locale is.
		string carId = IO.State.LoadCar.ToString(CultureInfo.InvariantCulture);
		string missionId = IO.State.LoadMission.ToString(CultureInfo.InvariantCulture);
		string themeId = IO.State.LoadTheme.ToString(CultureInfo.InvariantCulture);
		
		// The enum is sent by name (state.ToString()), whereas LogActionCall sends its enum as a
		// number.
		string postUrl = logStatsUrl +"?t=l&g=pr3d&c="+ carId +"&w="+ themeId +"&l="+ missionId +"&s="+ state.ToString();
		
		// The request is passed on to wsBackgroundRequest and its result is not checked here.
		wsBackgroundRequest.Create(postUrl);
	}
	
	/// <summary>
	/// Sends a single action as its integer enum value. Renumbering ActionName therefore changes
	/// what is logged for existing actions.
	/// </summary>
	public static void LogActionCall(string logStatsUrl, ActionName actionCall)
	{

		if(string.IsNullOrEmpty(logStatsUrl))
			return;
		
		string actionId = ((int)actionCall).ToString(CultureInfo.InvariantCulture);
		
		string postUrl = logStatsUrl +"?t=a&g=pr3d&a="+ actionId;
		
		wsBackgroundRequest.Create(postUrl);

	}

	#region Consent

	/// <summary>
	/// Consent is recorded only by whether the "sysConsent" key exists; the stored 0 is never read.
	/// The getter logs each time it is queried.
	/// </summary>
	public static bool PolicyConsented
	{
		
		get 
		{
			Debug.Log("[PolicyConsent]: Request: State<"+ (PlayerPrefs.HasKey("sysConsent") ? "Accepted>" : "Required>"));
			return PlayerPrefs.HasKey("sysConsent");
		}
		
		set 
		{
			
			// Setting true always writes the key. Setting false deletes it if present, and
			// otherwise only logs, leaving storage unchanged.
			if(value)
			{
				Debug.Log("[PolicyConsent]: Consent given and stored on device.");
				PlayerPrefs.SetInt("sysConsent", 0);
			}
			else if(PlayerPrefs.HasKey("sysConsent"))
			{
				Debug.Log("[PolicyConsent]: Consent revoked and removed from device!");
				PlayerPrefs.DeleteKey("sysConsent");
			}
			else
			{
				Debug.Log("[PolicyConsent]: Try to revoke consent but there is no consent stored on this device!");
			}
			
		}

	}

	#endregion

}
