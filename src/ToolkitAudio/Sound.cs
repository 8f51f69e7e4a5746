/*
 * Gathers sound identifiers as public string constants, so other code can name a sound without
 * typing the raw key. Each value is its constant's name in lower case, with one exception noted
 * below. The leading part of each value (sfx, sti, mus or vo) sorts the keys into groups. The
 * class is static and holds only constants, so it keeps no state and needs no call order.
 */
namespace ToolkitAudio
{
	/// <summary>
	/// Because these are const fields, C# copies each value into every assembly that reads it at
	/// compile time, so a changed value reaches other assemblies only after they are rebuilt.
	/// </summary>
	public static class Sound
	{
		public const string SFX_BEEP = "sfx_beep";
		/// <summary>
		/// The UI keys number their entries 01 to 04 inside the group, and the number is part of
		/// the key string itself, not just an ordering hint.
		/// </summary>
		public const string SFX_UI_01_GOBTN = "sfx_ui_01_gobtn";
		public const string SFX_UI_02_SELECTIONBTN = "sfx_ui_02_selectionbtn";
		public const string SFX_UI_03_CONFIRMBTN = "sfx_ui_03_confirmbtn";
		public const string SFX_UI_04_PURCHASEBTN = "sfx_ui_04_purchasebtn";
		/// <summary>
		/// The two connection keys use the sti prefix rather than sfx, as do the result-screen and
		/// garage keys below.
		/// </summary>
		public const string STI_CONNECTION_01_SUCCESSFUL = "sti_connection_01_successful";
		public const string STI_CONNECTION_02_FAILED = "sti_connection_02_failed";
		/// <summary>
		/// Music keys sit among the other groups rather than in one block; this one, the result one
		/// and the three gameplay ones are the five mus values.
		/// </summary>
		public const string MUS_MENU = "mus_menu";
		/// <summary>
		/// Four result-screen keys, numbered 01 to 04 from no trophy up to gold.
		/// </summary>
		public const string STI_RESULTSCREEN_01_NOTROPHY = "sti_resultscreen_01_notrophy";
		public const string STI_RESULTSCREEN_02_BRONZETROPHY = "sti_resultscreen_02_bronzetrophy";
		public const string STI_RESULTSCREEN_03_SILVERTROPHY = "sti_resultscreen_03_silvertrophy";
		public const string STI_RESULTSCREEN_04_GOLDTROPHY = "sti_resultscreen_04_goldtrophy";
		public const string STI_GARAGE_01_CAROPTIMIZED = "sti_garage_01_caroptimized";
		public const string MUS_RESULT = "mus_result";
		/// <summary>
		/// The unnumbered gameplay key and its _01 and _02 variants are three separate values, and
		/// nothing in this class ties them together or picks between them.
		/// </summary>
		public const string MUS_TAAC_GAMEPLAY = "mus_taac_gameplay";
		public const string MUS_TAAC_GAMEPLAY_01 = "mus_taac_gameplay_01";
		public const string MUS_TAAC_GAMEPLAY_02 = "mus_taac_gameplay_02";
		public const string SFX_AVATARCUS_01_UNLOCKSANITEM = "sfx_avatarcus_01_unlocksanitem";
		public const string SFX_DELIVERY_01_ITEMCOLLECTED = "sfx_delivery_01_itemcollected";
		public const string SFX_DELIVERY_02_ITEMDELIVERED = "sfx_delivery_02_itemdelivered";
		public const string SFX_GENERAL_01_CHALLENGEUNLOCKED = "sfx_general_01_challengeunlocked";
		public const string SFX_GENERAL_02_NEWRECORD = "sfx_general_02_newrecord";
		/// <summary>
		/// The three damage keys share the sequence number 03 and differ only in a trailing 01 to
		/// 03, the same three-variant pattern the voice keys use.
		/// </summary>
		public const string SFX_GENERAL_03_DAMAGE01 = "sfx_general_03_damage01";
		public const string SFX_GENERAL_03_DAMAGE02 = "sfx_general_03_damage02";
		public const string SFX_GENERAL_03_DAMAGE03 = "sfx_general_03_damage03";
		public const string SFX_GENERAL_04_HITHITPOINTSBOX = "sfx_general_04_hithitpointsbox";
		public const string SFX_GENERAL_05_HITGREENBOX = "sfx_general_05_hitgreenbox";
		public const string SFX_GENERAL_06_CAREXPLOSING = "sfx_general_06_carexplosing";
		public const string SFX_GENERAL_07_CARMOVING = "sfx_general_07_carmoving";
		public const string SFX_GENERAL_08_DRIFT = "sfx_general_08_drift";
		public const string SFX_GENERAL_09_CAROUTOFENERGY = "sfx_general_09_caroutofenergy";
		/// <summary>
		/// Keys 10 to 13 append 1, 2, 3 and go after their sequence number, so the sequence number
		/// and the suffix are separate parts of the key.
		/// </summary>
		public const string SFX_GENERAL_10_1 = "sfx_general_10_1";
		public const string SFX_GENERAL_11_2 = "sfx_general_11_2";
		public const string SFX_GENERAL_12_3 = "sfx_general_12_3";
		public const string SFX_GENERAL_13_GO = "sfx_general_13_go";
		public const string SFX_GENERAL_14_LASERON = "sfx_general_14_laseron";
		public const string SFX_GENERAL_15_LASEROFF = "sfx_general_15_laseroff";
		public const string SFX_GENERAL_16_SCGAINED = "sfx_general_16_scgained";
		public const string SFX_GENERAL_17_ENDRAMPAGE = "sfx_general_17_endrampage";
		/// <summary>
		/// This value keeps the mixed case LapCounter, unlike every other key here, so any
		/// case-sensitive comparison has to use it exactly as written.
		/// </summary>
		public const string SFX_RACE_01_LAPCOUNTER = "sfx_race_01_LapCounter";
		/// <summary>
		/// This key has no sequence number and sits between race keys 01 and 02, although its text
		/// puts it in the general group.
		/// </summary>
		public const string SFX_GENERAL_COUNTDOWN_HUD_IN = "sfx_general_countdown_hud_in";
		public const string SFX_RACE_02_RACEOVER = "sfx_race_02_raceover";
		public const string SFX_RACE_03_WRONGWAY = "sfx_race_03_wrongway";
		public const string SFX_SURVIVAL_01_HITBLACKBOX = "sfx_survival_01_hitblackbox";
		public const string SFX_SURVIVAL_02_HITYELLOWBOX = "sfx_survival_02_hityellowbox";
		public const string SFX_SURVIVAL_03_DOOROPENED = "sfx_survival_03_dooropened";
		/// <summary>
		/// The voice keys form a grid of five numbered sounds (01 to 05), each with variants 01 to
		/// 03, repeated for boy, girl and monkey: 5 × 3 × 3 gives 45 keys.
		/// </summary>
		public const string VO_MUMBLE_01_BOY_OUCH01 = "vo_mumble_01_boy_ouch01";
		public const string VO_MUMBLE_01_BOY_OUCH02 = "vo_mumble_01_boy_ouch02";
		public const string VO_MUMBLE_01_BOY_OUCH03 = "vo_mumble_01_boy_ouch03";
		public const string VO_MUMBLE_02_BOY_YAY01 = "vo_mumble_02_boy_yay01";
		public const string VO_MUMBLE_02_BOY_YAY02 = "vo_mumble_02_boy_yay02";
		public const string VO_MUMBLE_02_BOY_YAY03 = "vo_mumble_02_boy_yay03";
		public const string VO_MUMBLE_03_BOY_BLABLA01 = "vo_mumble_03_boy_blabla01";
		public const string VO_MUMBLE_03_BOY_BLABLA02 = "vo_mumble_03_boy_blabla02";
		public const string VO_MUMBLE_03_BOY_BLABLA03 = "vo_mumble_03_boy_blabla03";
		public const string VO_MUMBLE_04_BOY_OH01 = "vo_mumble_04_boy_oh01";
		public const string VO_MUMBLE_04_BOY_OH02 = "vo_mumble_04_boy_oh02";
		public const string VO_MUMBLE_04_BOY_OH03 = "vo_mumble_04_boy_oh03";
		public const string VO_MUMBLE_05_BOY_WOHOO01 = "vo_mumble_05_boy_wohoo01";
		public const string VO_MUMBLE_05_BOY_WOHOO02 = "vo_mumble_05_boy_wohoo02";
		public const string VO_MUMBLE_05_BOY_WOHOO03 = "vo_mumble_05_boy_wohoo03";
		/// <summary>
		/// The girl block mirrors the boy block entry for entry, differing only in that one word.
		/// </summary>
		public const string VO_MUMBLE_01_GIRL_OUCH01 = "vo_mumble_01_girl_ouch01";
		public const string VO_MUMBLE_01_GIRL_OUCH02 = "vo_mumble_01_girl_ouch02";
		public const string VO_MUMBLE_01_GIRL_OUCH03 = "vo_mumble_01_girl_ouch03";
		public const string VO_MUMBLE_02_GIRL_YAY01 = "vo_mumble_02_girl_yay01";
		public const string VO_MUMBLE_02_GIRL_YAY02 = "vo_mumble_02_girl_yay02";
		public const string VO_MUMBLE_02_GIRL_YAY03 = "vo_mumble_02_girl_yay03";
		public const string VO_MUMBLE_03_GIRL_BLABLA01 = "vo_mumble_03_girl_blabla01";
		public const string VO_MUMBLE_03_GIRL_BLABLA02 = "vo_mumble_03_girl_blabla02";
		public const string VO_MUMBLE_03_GIRL_BLABLA03 = "vo_mumble_03_girl_blabla03";
		public const string VO_MUMBLE_04_GIRL_OH01 = "vo_mumble_04_girl_oh01";
		public const string VO_MUMBLE_04_GIRL_OH02 = "vo_mumble_04_girl_oh02";
		public const string VO_MUMBLE_04_GIRL_OH03 = "vo_mumble_04_girl_oh03";
		public const string VO_MUMBLE_05_GIRL_WOHOO01 = "vo_mumble_05_girl_wohoo01";
		public const string VO_MUMBLE_05_GIRL_WOHOO02 = "vo_mumble_05_girl_wohoo02";
		public const string VO_MUMBLE_05_GIRL_WOHOO03 = "vo_mumble_05_girl_wohoo03";
		/// <summary>
		/// The monkey block follows the same layout, so a key built from voice, sound number and
		/// variant exists for all three sets.
		/// </summary>
		public const string VO_MUMBLE_01_MONKEY_OUCH01 = "vo_mumble_01_monkey_ouch01";
		public const string VO_MUMBLE_01_MONKEY_OUCH02 = "vo_mumble_01_monkey_ouch02";
		public const string VO_MUMBLE_01_MONKEY_OUCH03 = "vo_mumble_01_monkey_ouch03";
		public const string VO_MUMBLE_02_MONKEY_YAY01 = "vo_mumble_02_monkey_yay01";
		public const string VO_MUMBLE_02_MONKEY_YAY02 = "vo_mumble_02_monkey_yay02";
		public const string VO_MUMBLE_02_MONKEY_YAY03 = "vo_mumble_02_monkey_yay03";
		public const string VO_MUMBLE_03_MONKEY_BLABLA01 = "vo_mumble_03_monkey_blabla01";
		public const string VO_MUMBLE_03_MONKEY_BLABLA02 = "vo_mumble_03_monkey_blabla02";
		public const string VO_MUMBLE_03_MONKEY_BLABLA03 = "vo_mumble_03_monkey_blabla03";
		public const string VO_MUMBLE_04_MONKEY_OH01 = "vo_mumble_04_monkey_oh01";
		public const string VO_MUMBLE_04_MONKEY_OH02 = "vo_mumble_04_monkey_oh02";
		public const string VO_MUMBLE_04_MONKEY_OH03 = "vo_mumble_04_monkey_oh03";
		public const string VO_MUMBLE_05_MONKEY_WOHOO01 = "vo_mumble_05_monkey_wohoo01";
		public const string VO_MUMBLE_05_MONKEY_WOHOO02 = "vo_mumble_05_monkey_wohoo02";
		public const string VO_MUMBLE_05_MONKEY_WOHOO03 = "vo_mumble_05_monkey_wohoo03";
	}
}
