/*
 * Holds compile-time settings that the rest of the game reads: resource folder paths, scene names,
 * timings, shop amounts, item and tip indices, per-zombie health, speed and kill score, and
 * leaderboard and achievement identifiers. Because every member is const, C# copies each value
 * into the code that uses it at compile time, so changing one needs a rebuild of every caller.
 */
using UnityEngine;

public class Constants{

	public const string GAME_TITLE = "ZombieCrunch";
	
	/// <summary>
	/// Each folder path ends with a slash so a file name can be appended directly, for example
	/// ENEMY_PREFABS_FOLDER + "Name" gives "Prefabs/Enemy/Name".
	/// </summary>
	public const string ENEMY_PREFABS_FOLDER = "Prefabs/Enemy/";
	public const string UI_PREFAB_FOLDER = "Prefabs/UI/";		
	public const string BG_PREFAB_FOLDER = "Prefabs/Bg/";
	public const string EFFECTS_PREFAB_FOLDER = "Prefabs/Effects/";
	public const string IMAGES_FOLDER = "Images/";
	public const string DATA_FOLDER = "Data/";

	/// <summary>
	/// Each scene name starts with a number and an underscore, and the whole string is the name.
	/// </summary>
	public const string MAIN_SCENE = "1_Main";
	public const string PLAY_SCENE = "2_Play";
	public const string LOADING_SCENE = "3_Loading";
	public const string CREDITS_SCENE = "4_Credits";	
	
	public const string _PRI_KEY_ = "YOUR_RSA_PRIVATE_KEY_XML";
	
	
	public const float CUTSCENE_DURATION = 1.0f;
	public const float GAME_DELAYTIME = 0.5f;
	
	
	public const double FREE_GEMS_HOURS = 18;
	public const int NUM_DAILY_FREE_GEMS = 2;
		
	public const int NUM_OF_ITEM = 4;
	public const int NUM_OF_HEART = 3;
	public const int NUM_OF_ITEMLEVEL = 60;
	public const int NUM_OF_LEVEL = 60;
	
	/// <summary>
	/// TOUCH through COINS are the consecutive values 0 to 4, as are the TIPS_ values, so either
	/// set can index an array of five entries.
	/// </summary>
	public const int TOUCH = 0;
    public const int BOMB = 1;
	public const int HEART = 2;
    public const int MEAT = 3;
    public const int COINS = 4;
	
	
	public const int TIPS_HOWTOPLAY = 0;
	public const int TIPS_BOMBITEM = 1;
	public const int TIPS_HEARTITEM = 2;
	public const int TIPS_MEATITEM = 3;
	public const int TIPS_GEMSITEM = 4;
	
	/// <summary>
	/// With these values, 10 gems convert to 8000 coins, which is 800 coins per gem.
	/// </summary>
	public const int COIN_GEM_PRICE = 10;
	public const int COIN_BOUGHT_BY_10GEMS = 8000;
	
	/// <summary>
	/// Each gem amount equals the number in its own name.
	/// </summary>
	public const int GEMS_20_ITEM = 20;
	public const int GEMS_110_ITEM = 110;
	public const int GEMS_230_ITEM = 230;
	public const int GEMS_600_ITEM = 600;
    
	// Base value of Zombie
    public const float BOY_BASE_HEALTH = 20;
    public const float OLD_BASE_HEALTH = 40;
	public const float SKULL_BASE_HEALTH = 80;
	public const float GIRL_BASE_HEALTH = 90;
	public const float WITCH_BASE_HEALTH = 95;
	public const float BLANKET_BASE_HEALTH = 100;
	public const float TUNNEL_BASE_HEALTH = 110;
	public const float POLICE_BASE_HEALTH = 120;
	public const float PUMPKIN_BASE_HEALTH = 130;
	public const float BALD_BASE_HEALTH = 140;
	public const float CHINESE_BASE_HEALTH = 150;
	/// <summary>
	/// Bat health of 60 breaks the rising order above it, falling between the old and skull values.
	/// </summary>
	public const float BAT_BASE_HEALTH = 60;

    public const float BOY_SPEED = 0.3f;
    public const float OLD_SPEED = 0.3f;
	public const float SKULL_SPEED = 0.3f;
	public const float GIRL_SPEED = 0.3f;
	public const float WITCH_SPEED = 0.3f;
	public const float BLANKET_SPEED = 0.3f;
	public const float TUNNEL_SPEED = 0.3f;
	public const float POLICE_SPEED = 0.3f;
	public const float PUMPKIN_SPEED = 0.3f;
	public const float BALD_SPEED = 0.3f;
	public const float CHINESE_SPEED = 0.3f;
	/// <summary>
	/// Every walking type shares speed 0.3, and only the bat differs at 0.8, about 2.7 times
	/// faster.
	/// </summary>
	public const float BAT_SPEED = 0.8f;
	
	/// <summary>
	/// Kill scores rise by 6 from boy to tunnel (9 to 45), then by 3 up to bald (54), then by 6 to
	/// chinese (60). The bat's 21 equals the skull's score.
	/// </summary>
	public const float BOY_KILL_SCORE = 9;
    public const float OLD_KILL_SCORE = 15;
	public const float SKULL_KILL_SCORE = 21;
	public const float GIRL_KILL_SCORE = 27;
	public const float WITCH_KILL_SCORE = 33;
	public const float BLANKET_KILL_SCORE = 39;
	public const float TUNNEL_KILL_SCORE = 45;
	public const float POLICE_KILL_SCORE = 48;
	public const float PUMPKIN_KILL_SCORE = 51;
	public const float BALD_KILL_SCORE = 54;
	public const float CHINESE_KILL_SCORE = 60;
	public const float BAT_KILL_SCORE = 21;
	
	//pooling constants
	public const int INITIAL_CAPACITY = 5;
	
	//achievements
	public const string LEADERBOARD_NAME = "leaderboard_total_score";
	public const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";
	
	/// <summary>
	/// These achievement values are identifier strings and not counts, so the kill thresholds exist
	/// only as text inside the names.
	/// </summary>
	public const string KILL_100_ZOMBIES = "achievement_100_zombies";
	public const string KILL_300_ZOMBIES = "achievement_300_zombies";
	public const string KILL_500_ZOMBIES = "achievement_500_zombies";
	public const string KILL_900_ZOMBIES = "achievement_900_zombies";
	public const string KILL_1300_ZOMBIES = "achievement_1300_zombies";
	public const string KILL_1700_ZOMBIES = "achievement_1700_zombies";
	public const string KILL_2500_ZOMBIES = "achievement_2500_zombies";
	public const string KILL_3800_ZOMBIES = "achievement_3800_zombies";
	public const string REACH_SWAMP = "achievement_swamp";
	public const string REACH_CITY = "achievement_city";
	public const string REACH_DESERT = "achievement_desert";
	public const string REACH_RURAL = "achievement_rural_area";
	public const string REACH_CEMETERY = "achievement_cemetery";

}
