/*
 * Creates and keeps the scene objects for a play session: background, hero, turret, robot,
 * supporters and a pool of inactive enemies keyed by id. Init builds a different set for each game
 * mode, loading prefabs from Resources and wiring supporter events to that mode's controller. The
 * background comes first because SwapLocation sets StageManager.CurrentLocation, which enemy
 * loading then reads. Enemies can later be loaded or unloaded by id lists, and SwapLocation
 * replaces the background and reapplies supporter platforms.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectManager : SingletonMonoBehaviour<ObjectManager>
{
	private Hero hero;
	private Robot robot;
	private Supporter[] supporters;
	private Turret turret;
	private Background background;

	public Hero Hero
	{
		get
		{
			return this.hero;
		}
	}

	public Turret Turret
	{
		get
		{
			return turret;
		}
	}

	public Robot Robot
	{
		get
		{
			return this.robot;
		}
	}

	public Supporter[] Supporters
	{
		get
		{
			return this.supporters;
		}
	}

	/// <summary>
	/// Enemies is null until Init runs, so LoadEnemy and UnloadEnemy need Init to have been called
	/// first.
	/// </summary>
	public Dictionary<int, Enemy> Enemies { get; private set; }


	public void Init(E_GameMode gameMode)
	{
		InitBackground();

		switch (gameMode)
		{
			// Normal mode builds every object. The turret starts inactive, and the chest enemy is
			// loaded together with the location's regular and boss enemies.
			case E_GameMode.Normal:
				hero = Instantiate(Resources.Load<Hero>("Hero"));
				hero.SetHeroData(SingletonResources<DataCenter>.Instance.HeroData);
				hero.Show();

				turret = Instantiate(Resources.Load<Turret>("Turret"));
				turret.gameObject.SetActive(false);

				robot = Instantiate(Resources.Load<Robot>("Robot"));

				// HighestSupporterId is reset to -1 before the supporters are set up. For -1,
				// UpdateBackgroundPlatforms counts zero platforms.
				SingletonResources<DataCenter>.Instance.SupporterManager.HighestSupporterId = -1;
				supporters = new Supporter[SingletonScriptableObject<GameConfig>.Instance.supporterCount];
				for (int i = 0; i < supporters.Length; i++)
				{
					// Prefabs are found by index, so Resources needs Supporter_0 up to
					// supporterCount - 1, and SupporterData needs at least supporterCount entries.
					supporters[i] = Instantiate(Resources.Load<Supporter>("Supporters/Supporter_" + i));
					supporters[i].gameObject.SetActive(false);

					supporters[i].SetSupporterData(SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[i]);
					supporters[i].onAttack += GameController.Instance.SupporterAttack;
					SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[i].onRecoverSupporter += GameController.Instance.RecoverSupporter;
					// Every supporter is created inactive, and only those above level 0 are shown.
					if (SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[i].Level > 0)
					{
						supporters[i].Show();
					}
				}

				Enemies = new Dictionary<int, Enemy>();
				LoadEnemy(SingletonScriptableObject<GameConfig>.Instance.chestId);
				LoadEnemis(SingletonResources<DataCenter>.Instance.StageManager.CurrentLocation.enemyIds);
				LoadEnemis(SingletonResources<DataCenter>.Instance.StageManager.CurrentLocation.bossEnemyIds);

				break;

			// Dungeon mode creates only the hero and the location's enemies; the turret, robot and
			// supporters are left unset.
			case E_GameMode.Dungeon:
				hero = Instantiate(Resources.Load<Hero>("Hero"));
				hero.SetHeroData(SingletonResources<DataCenter>.Instance.HeroData);
				hero.Show();

				Enemies = new Dictionary<int, Enemy>();
				LoadEnemis(SingletonResources<DataCenter>.Instance.StageManager.CurrentLocation.enemyIds);
				LoadEnemis(SingletonResources<DataCenter>.Instance.StageManager.CurrentLocation.bossEnemyIds);

				break;

			// Siege mode wires supporter attack and recovery to SiegeController instead of
			// GameController, and it loads no boss or chest enemies.
			case E_GameMode.Siege:
				hero = Instantiate(Resources.Load<Hero>("Hero"));
				hero.SetHeroData(SingletonResources<DataCenter>.Instance.HeroData);
				hero.Show();

				SingletonResources<DataCenter>.Instance.SupporterManager.HighestSupporterId = -1;
				supporters = new Supporter[SingletonScriptableObject<GameConfig>.Instance.supporterCount];
				for (int i = 0; i < supporters.Length; i++)
				{
					supporters[i] = Instantiate(Resources.Load<Supporter>("Supporters/Supporter_" + i));
					supporters[i].gameObject.SetActive(false);

					supporters[i].SetSupporterData(SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[i]);
					supporters[i].onAttack += SingletonMonoBehaviour<SiegeController>.Instance.SupporterAttack;
					SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[i].onRecoverSupporter += SingletonMonoBehaviour<SiegeController>.Instance.RecoverSupporter;
					if (SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[i].Level > 0)
					{
						supporters[i].Show();
					}
				}

				Enemies = new Dictionary<int, Enemy>();
				LoadEnemis(SingletonResources<DataCenter>.Instance.StageManager.CurrentLocation.enemyIds);

				break;
		}
	}

	public void LoadEnemis(int[] ids)
	{
		for (int i = 0; i < ids.Length; i++)
		{
			LoadEnemy(ids[i]);
		}
	}

	public void LoadEnemy(int id)
	{
		// Ids already in the pool are skipped, so a chest id that also appears in a location list
		// is created only once.
		if (Enemies.ContainsKey(id))
		{
			return;
		}

		Enemy enemy = Instantiate(Resources.Load<Enemy>("Enemies/Enemy_" + id));
		// Pooled enemies start inactive until other code activates them.
		enemy.gameObject.SetActive(false);
		Enemies.Add(id, enemy);
	}

	public void UnloadEnemis(int[] ids)
	{
		for (int i = 0; i < ids.Length; i++)
		{
			UnloadEnemy(ids[i]);
		}
	}

	public void UnloadEnemy(int id)
	{
		// Ids that are not in the pool are ignored.
		if (!Enemies.ContainsKey(id))
		{
			return;
		}

		Destroy(Enemies[id].gameObject);
		Enemies.Remove(id);
	}

	public void InitBackground()
	{
		SwapLocation(SingletonResources<DataCenter>.Instance.StageManager.CurrentLocationId);
	}

	public void UpdateBackgroundPlatforms()
	{
		if (background == null)
		{
			return;
		}

		// Maps the highest supporter id to a number of background platforms; -1 and ids below 6 or
		// above 19 give 0. For example, id 13 gives count 4, which shows platforms 0 to 3.
		int count = 0;
		switch (SingletonResources<DataCenter>.Instance.SupporterManager.HighestSupporterId)
		{
			case 6: count = 1; break;
			case 7: case 8: case 9: case 10: case 11: count = 2; break;
			case 12: count = 3; break;
			case 13: case 14: case 15: count = 4; break;
			case 16: count = 5; break;
			case 17: case 18: case 19: count = 6; break;
		}
		// Platforms are only shown here, never hidden, so a lower count leaves earlier platforms
		// visible until the background is replaced.
		for (int i = 0; i < count; i++)
		{
			background.ShowPlatform(i);
		}
	}

	public void SwapLocation(int locationId)
	{
		Debug.Log("localID: " + locationId);
		// LocationManager.Locations is indexed by the id, so locationId must be a valid index.
		SingletonResources<DataCenter>.Instance.StageManager.CurrentLocationId = locationId;
		SingletonResources<DataCenter>.Instance.StageManager.CurrentLocation = SingletonResources<DataCenter>.Instance.LocationManager.Locations[locationId];

		// The previous background is destroyed before the new one is instantiated, so this manager
		// tracks a single background.
		if (background != null)
		{
			Destroy(background.gameObject);
		}

		background = Instantiate(Resources.Load<Background>("Backgrounds/Background_" + SingletonResources<DataCenter>.Instance.StageManager.CurrentLocation.backgroundIndex));
		background.Init();

		// Platforms are applied again because the newly instantiated background starts from its
		// prefab state.
		UpdateBackgroundPlatforms();
	}
}
