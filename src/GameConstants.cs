using UnityEngine;
using System;

//Game constants not to be changed during runtime
public static class GameConstants {
	//Base measurement
	public const float TICK_DURATION = 3;//units: seconds

	//Must consider the 'AI'
	public const int PLAYERS_PER_MATCH = 2;//used to check if everyone has connected

	//Match
	public const float MATCH_REGULATION_DURATION = 3*60 ;//units: min*seconds
	public const float MATCH_OVERTIME_DURATION = 1*60 ;//units: min*seconds

	public static readonly Color[] SHIP_COLORS = new Color[]{new Color(0, 0 , 1),new Color(1, 0 , 0)};

	private static float[] _COLUMN_X;
	public static readonly float[] LANE_Y_OFFSETS = new float[]{1.9f,.3f,-1.31f};//lane1,2,3

	/// <summary>
	/// Needs LANE_Y_OFFSETS initialised first; static initialisers run in textual order, so moving
	/// this above it throws. Gives 3.
	/// </summary>
	public static readonly int MATCH_MAX_SCORE = LANE_Y_OFFSETS.Length;

	//Energy
	public const float ENERGY_INITIAL_AMOUNT = 7;
	/// <summary>
	/// 2f keeps float division; 2/6 would be 0. Refilling from 7 to the cap of 10 takes 9 s.
	/// </summary>
	public const float ENERGY_PER_SECOND = 2f/6;
	public const float ENERGY_OVERTIME_MULTIPLE = 2f;
	public const float ENERGY_MAX_AMOUNT = 10;

	//Deck
	public static bool MULTIPLE_SIMILAR_CARDS_IN_DECK = true;
	public const int CARDS_PER_DECK = 9;

	//Hand
	public static int CARDS_PER_HAND {get{return HAND_TYPE == HandType.Cooldown? 9: 5;}}
	public static int NEXT_CARDS_SHOWN {get{return HAND_TYPE == HandType.Cooldown? 0: 1;}}
	public const float CARD_DRAW_DURATION = 6;
	public const int CARDS_IN_INITIAL_HAND = 5;

	public const float HAND_INCREMENT_DELAY = 2 * 60;
	public const float ENERGY_INCREMENT_MULTIPLE = 2;
	public const int ENERGY_MAX_INCREMENT = 2;

	//Async match play
	public const float ASYNC_TURN_WAIT_DURATION = 30;//Wait for 30s if both players are not having each other's data

	//Match start/end
	public const float MATCH_STATUS_LABEL_DURATION = 3.5f;

	//Board size and placement
	public const float BOARD_X_OFFSET = 0;
	public const float BOARD_Y_OFFSET = .35f;
	public const float LANE_X_OFFSET = 0;
	public static float[] COLUMN_X{ get {
			// Built on first read; the same array is handed to every caller, so writes into it are
			// shared.
			if (_COLUMN_X == null) {
				_COLUMN_X = new float[LANE_NUM_SQUARES];
				for (int i = 0; i < _COLUMN_X.Length; ++i) {
					// Column centres: SQUARE_LENGTH is 0.554, so i=0 gives -5.263 and i=19 gives
					// 5.263. They stay symmetric about zero only while ENERGY_MAX_AMOUNT equals
					// half of LANE_NUM_SQUARES.
					_COLUMN_X [i] = -(ENERGY_MAX_AMOUNT - i) * SQUARE_LENGTH + SQUARE_LENGTH / 2;
				}
			}
			return _COLUMN_X;
		}
	}
	//Lane and Doors(Both goal and spawn)
	public const int LANE_NUM_SQUARES = 20;
	public const float LANE_LENGTH = 11.08f;
	public const float LANE_HEIGHT = 1.59f; //Height of the player's lane.
	public const float LANE_GROUND_Y_OFFSET = -.3f;
	public const float DOOR_X_OFFSET = 5.74f;
	public const float SQUARE_LENGTH = LANE_LENGTH/LANE_NUM_SQUARES;


	//speed of units
	private const float SQUARES_PER_SECOND = 0.325f;
	/// <summary>
	/// 0.554 * 0.325 = 0.18005 units per second.
	/// </summary>
	private const float UNITY_UNITS_PER_SECOND = SQUARE_LENGTH * SQUARES_PER_SECOND;
	private const float SPEED_BOOST_PER_TIER = 1.4f;
	/// <summary>
	/// Index 0 is stationary, index 1 the base speed, and index n is base * 1.4^(n-1), so tier t
	/// sits at index t+1; tier 2 is about 0.353.
	/// </summary>
	public static readonly float[] UNIT_SPEEDS = new float[]{//units: unity engine units
		0,
		UNITY_UNITS_PER_SECOND ,

		//Tier 1
		UNITY_UNITS_PER_SECOND * SPEED_BOOST_PER_TIER ,

		//Tier 2
		UNITY_UNITS_PER_SECOND * Mathf.Pow(SPEED_BOOST_PER_TIER,2),

		//Tier 3
		UNITY_UNITS_PER_SECOND * Mathf.Pow(SPEED_BOOST_PER_TIER,3),

		//Tier 4
		UNITY_UNITS_PER_SECOND*Mathf.Pow(SPEED_BOOST_PER_TIER,4),

		//Tier 5
		UNITY_UNITS_PER_SECOND*Mathf.Pow(SPEED_BOOST_PER_TIER,5),

		//Tier 6
		UNITY_UNITS_PER_SECOND*Mathf.Pow(SPEED_BOOST_PER_TIER,6),

		//Tier 7
		UNITY_UNITS_PER_SECOND*Mathf.Pow(SPEED_BOOST_PER_TIER,7),

		//Tier 8
		UNITY_UNITS_PER_SECOND*Mathf.Pow(SPEED_BOOST_PER_TIER,8),

		//Tier 9
		UNITY_UNITS_PER_SECOND*Mathf.Pow(SPEED_BOOST_PER_TIER,9),

		//Tier 10
		UNITY_UNITS_PER_SECOND*Mathf.Pow(SPEED_BOOST_PER_TIER,10),

		//Tier 11
		UNITY_UNITS_PER_SECOND*Mathf.Pow(SPEED_BOOST_PER_TIER,11),

		//Tier 12
		UNITY_UNITS_PER_SECOND*Mathf.Pow(SPEED_BOOST_PER_TIER,12),

		//Tier 13
		UNITY_UNITS_PER_SECOND*Mathf.Pow(SPEED_BOOST_PER_TIER,13),

		//Tier 14
		UNITY_UNITS_PER_SECOND*Mathf.Pow(SPEED_BOOST_PER_TIER,14),

		//Tier 15
		UNITY_UNITS_PER_SECOND*Mathf.Pow(SPEED_BOOST_PER_TIER,15),


	};
	public const float PROJECTILE_SQUARES_PER_SECOND = .554f;
	public const float UNIT_SLOWED_SPEED_FACTOR = .5f;
	public const float UNIT_CREEP_SPEED_FACTOR = .5f;

	//cooldown and deploy(not dependt on speed)
	//for units, cooldown = distance it takes to reach mid point / speed
	private const float BASE_COOLDOWN_DURATION = 2;
	private const float COOLDOWN_BOOST_PER_TIER = 1.75f;
	/// <summary>
	/// Indexed like UNIT_SPEEDS. Tier 1's 3.5 equals 2 * 1.75; tier 2 is 6.125 and tier 5 about
	/// 32.8.
	/// </summary>
	public static readonly float[] UNIT_COOLDOWNS = new float[]{
		0,
		BASE_COOLDOWN_DURATION,

		//Tier 1
		3.5f,

		//Tier 2
		BASE_COOLDOWN_DURATION * Mathf.Pow(COOLDOWN_BOOST_PER_TIER,2),

		//Tier 3
		BASE_COOLDOWN_DURATION * Mathf.Pow(COOLDOWN_BOOST_PER_TIER,3),

		//Tier 4
		BASE_COOLDOWN_DURATION * Mathf.Pow(COOLDOWN_BOOST_PER_TIER,4),

		//Tier 5
		BASE_COOLDOWN_DURATION * Mathf.Pow(COOLDOWN_BOOST_PER_TIER,5)
	};
	public static float UNIT_BACKSTAB_DELAY = .5f;
	/// <summary>
	/// Divisor in DeadIconController's fade, so it must stay above zero.
	/// </summary>
	public static float UNIT_DEAD_ICON_DURATION = 7f;
	public static float UNIT_DAMAGE_DELAY = .06f;
	public static float UNIT_ADD_TO_VISIBLELIST_DELAY = .03f;
	public static float VISIBILITY_FADE_DURATION = .5f;
	public static float VISION_RANGE_TIER_INCREMENT = SQUARE_LENGTH/2;
	//Health Bar
	public const float UNIT_MIN_HP = 30;
	public const float UNIT_MIN_HPBAR_WIDTH = 12;
	public const float UNIT_HP_LOGBASE = 2;

	//reserved ids: Reserved the first 20 ids for the environmental units like the door and the box.
	//Default unit id is -1
	public const int UNIT_ID_RESERVED=20;

	//Random
	public const int RANDOM_NUM_MAX_VAL = 999;

	//Spotlight
	public const float SPOTLIGHT_SWEEP_SPEED = UNITY_UNITS_PER_SECOND;//.18005u
	public const float LIGHTNING_DELAY = 1 * 60;
	public const float LIGHTNING_DURATION = 0;
	public const float GUARD_ALERT_NUM_SQUARES = 4;

	//Guards
	public const float GUARD_WAIT_TIME = 4;

	//Door
	public const float DOOR_ALARM_MIN_DURATION = 2;
	/// <summary>
	/// Index 0 is zero; indices 1 to 5 match lockpick levels 1 to 5.
	/// </summary>
	public static readonly float[] LOCKPICK_SPEED = new float[]{0, .5f, 1, 1.5f, 2};//lockpick1,2,3,4,5
	public const int DOOR_CLICKS = 20;
	public const float DOOR_CLICK_DURATION = 1.5f;
	/// <summary>
	/// The f keeps float division: 0.38, where 38/100 would be 0.
	/// </summary>
	public const float DOOR_WIDTH = 38/100f;//door width in meters

	public const bool CAN_CONCURRENT_DOOR_UNLOCKING = true;
	public const float BACKSTAB_MULTIPLIER = 3;
	public const float BACKSTAB_FREEZE_DURATION = 1;

	//Environment
	public const bool CAN_BOX_MOVE = true; //used by CardValidator.cs

	//for AR
	public const float UNIT_DEPLOY_TARGET_DELAY = 1;
	public const float UNIT_DEPLOY_MIN_BUFFER = .1f;//[seconds]

	//Network
	public const float NETWORK_LATENCY_BUFFER = 2.5f; //We want the lockstep's advance tick to be a bit slower than two turns, so that they can connect
	public const float NETWORK_LATENCY_MIN = .35f; //used for fake latency
	public const float NETWORK_LATENCY_MAX_ALLOWED = 1;//If the server detects latency more than this value, 


	public const float MATCH_ENDED_SERVER_DISCONNECT_DELAY = 13.5f;


	//these values were adjusted by the GameSettingsScriptableObject, which was depricated

	public static NetworkMode NETWORK_MODE { get { return GameSettings.Instance.buildData.NETWORK_MODE; } }

	/// <summary>
	/// These read GameSettings.Instance on every access and throw before GameSettings has run
	/// Awake.
	/// </summary>
	public static bool DEBUG_AWS_SERVER { get { return GameSettings.Instance.buildData.DEBUG_AWS_SERVER; } }

	public static bool IS_ASYNC_PLAY {get{return GameSettings.Instance.buildData.IS_ASYNC_PLAY;}}
	public static HandType HAND_TYPE {get{return GameSettings.Instance.buildData.HAND_TYPE;}}
	public static BuildMode BUILD_MODE { get { return GameSettings.Instance.buildData.BUILD_MODE; } }
}
