// Stands in for the game's TriggerSystem mission type records: the mission type (404 bytes) with its
// three victory levels, starting task, victory/complete dialogs, messages and cut scene.
using System;
using System.Runtime.InteropServices;

namespace TriggerSystem
{
	/// <summary>Reward of a victory level (36 bytes): gold 0, artefacts 4 and units 20 (vectors of names).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 36)]
	public unsafe struct VictoryReward
	{
		[FieldOffset(0)] public int gold;
		[FieldOffset(4)] public std.StringVector artefacts;
		[FieldOffset(20)] public std.StringVector units;
	}

	/// <summary>A victory level (60 bytes): type 0, time (turns) 4, tasks 8 (names), reward 24.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 60)]
	public unsafe struct VictoryType
	{
		[FieldOffset(0)] public int type;
		[FieldOffset(4)] public int time;
		[FieldOffset(8)] public std.StringVector tasks;
		[FieldOffset(24)] public VictoryReward reward;
	}

	/// <summary>The English dialog name of a mission-complete dialog (a std::string).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 28)]
	public unsafe struct MissionDialogName
	{
		[FieldOffset(0)] public std.NativeString str;

		public sbyte* dialog { get { fixed (MissionDialogName* self = &this) return Module1.GetCString((std.NativeString*)self); } }
	}

	/// <summary>The English text of a mission-complete message (a std::string).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 28)]
	public unsafe struct MissionMessageText
	{
		[FieldOffset(0)] public std.NativeString str;

		public sbyte* message { get { fixed (MissionMessageText* self = &this) return Module1.GetCString((std.NativeString*)self); } }
	}

	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public unsafe struct MissionCompleteDialog
	{
		[FieldOffset(0)] public bool enabled;
		[FieldOffset(4)] public MissionDialogName englishDialog;
	}

	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public unsafe struct MissionCompleteMessage
	{
		[FieldOffset(0)] public bool enabled;
		[FieldOffset(4)] public MissionMessageText englishMessage;
	}

	/// <summary>Cut scene (60 bytes): enabled 0, cut scene (video) name 4, town where it plays 32.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 60)]
	public unsafe struct MissionCompleteCutScene
	{
		[FieldOffset(0)] public bool enabled;
		[FieldOffset(4)] public std.NativeString cutSceneName;
		[FieldOffset(32)] public std.NativeString issueTown;
	}

	/// <summary>
	/// Mission type (404 bytes): quest type 0 (read as StdLib.QuestTypeData), flags 4, gold 8,
	/// silver 68, bronze 128, starting task 188, victory dialog 216 / message 248, complete
	/// dialog 280 / message 312, complete cut scene 344.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 404)]
	public unsafe struct MissionType
	{
		[FieldOffset(0)] public int type;
		[FieldOffset(4)] public int flags;
		[FieldOffset(8)] public VictoryType gold;
		[FieldOffset(68)] public VictoryType silver;
		[FieldOffset(128)] public VictoryType bronze;
		[FieldOffset(188)] public std.NativeString startTask;
		[FieldOffset(216)] public MissionCompleteDialog victoryDialog;
		[FieldOffset(248)] public MissionCompleteMessage victoryMessage;
		[FieldOffset(280)] public MissionCompleteDialog completeDialog;
		[FieldOffset(312)] public MissionCompleteMessage completeMessage;
		[FieldOffset(344)] public MissionCompleteCutScene completeCutScene;

		/// <summary>Destructor: releases the strings and vectors; the memory itself stays.</summary>
		public static void destr(MissionType* mt)
		{
			Module1.MissionType_destroy(mt);
		}
	}
}
