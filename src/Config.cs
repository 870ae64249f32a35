using UnityEngine;

/// <summary>
/// 게임 기본 설정 및 계산식 클래스.
/// </summary>
public class Config {
	/// <summary>
	/// The store type.
	/// </summary>
	public static readonly E_StoreType STORE_TYPE = E_StoreType.GOOGLE_PLAY;

	public const string PRIVACY_POLICY_URL = "https://studio.example/en/privacy_policy_team";
	public const string YOUTUBE_URL = "https://www.youtube.com/user/examplechannel";

	public const string STORE_APP_URL = "market://details?id=com.example.idlegame#details-reviews";

	/// <summary>
	/// Passed to AdsController.Init, which hands it to Appodeal.initialize.
	/// </summary>
	public const string APPODEAL_APP_KEY = "YOUR_APPODEAL_APP_KEY";
	public const string MORE_GAMES_URL = "http://studio.example";
	public const string SOCIAL_GROUP_URL = "vk://vk.com/exampleteam";
	public const string SOCIAL_GAMES_URL = "vk://vk.com/apps";

	public const string DEVELOPER_SITE_URL = "http://studio.example";

	public const string SCENE_MAIN_PATH = "Scenes/MainScene";
	public const string SCENE_COMICS_PATH = "Scenes/ComicsScene";
	public const string SCENE_LOADING_PATH = "Scenes/LoadingScene";
	public const string SCENE_GAME_PATH = "Scenes/GameScene";
	public const string SCENE_CLAN_PATH = "Scenes/ClanScene";
	public const string SCENE_DUNGEON_PATH = "Scenes/DungeonScene";
	public const string SCENE_SIEGE_PATH = "Scenes/SiegeScene";

	/// <summary>
	/// The hourly video cap and its window in seconds, as AdsController.IsReady checks them.
	/// </summary>
	public const int ADS_LIMIT_MAX = 30;
	public const int ADS_LIMIT_INTERVAL = 3600;   // 1시간
}
