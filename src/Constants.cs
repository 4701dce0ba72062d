/*
 * Holds fixed names shared across the game: a set of cat action kinds, animation name strings,
 * resource folder paths and prefab names, grouped in nested static classes so callers write paths
 * such as Constants.Prefabs.Particles.PuffOfSmoke.
 */
using UnityEngine;

/// <summary>
/// IDLE is first, so it is the default value (0) of any ActionType field left unset.
/// </summary>
public enum ActionType{
	IDLE,
	EATING,
	SCRATCH_POST,
	BALL,
	BOX,
	LASER_PEN
};

public static class Constants {

	public static class Animations{
		/// <summary>
		/// Values use spaces, as in "Idle 1", unlike the field names.
		/// </summary>
		public const string
		//Normal Animations
			Idle_1			= "Idle 1",
			Idle_2			= "Idle 2",
			Idle_3			= "Idle 3",
			Punch_L			= "Punch L",
			Punch_R			= "Punch R",
			Punch_M			= "Punch M",
		//Move Animations
			Walk 			= "Walk",
			Trot 			= "Trot",
			Run 			= "Run",
			Jump 			= "Jump",
			Eat 			= "Eat",
		//Entertained Animations
			ScratchPostStart= "Scratch Post",
			ScratchPostEnd	= "Scratch Post End",
		//Cuddled Animations
			SitDown			= "Sit Down";
	}

	public static class Folders{
		public const string
			Particles		= "Prefabs/Particles",
			Effects			= "Prefabs/Effects",
			Cats			= "Prefabs/Cats",
			Objects			= "Prefabs/Objects";
	}

	/// <summary>
	/// Reference to all the prefabs in the game.
	/// </summary>
	public static class Prefabs{
		/// <summary>
		/// These nested classes share their names with the Folders entries.
		/// </summary>
		public static class Cats{
			public const string CatSounds = "Cat Sounds";
			public const string CatInteractCollider = "Cat Interact Collider";
		}
		public static class Effects{
			public const string ObjectHighlight = "Object Highlight";
		}
		public static class Objects{
			public const string Ball = "Ball";
		}
		public static class Particles{
			public const string InteractFX = "Interact FX";
			public const string ScaredFX = "Scared FX";
			public const string PuffOfSmoke = "Puff Of Smoke";
		}
	}
}
