// The start's scenes 0 Home, 1 Map, 2 Game and 3 SelectLevel, built in code where the engine would load them: only
// the objects and references the scripts use, blank placeholder art (a sprite is only a name) and each button wired to
// the handler its script gives it.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Each builder runs when Engine loads its index. Objects made without a parent sit at the top
/// level, and each builder nests its children under them by passing a parent Transform.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Main calls this before its first LoadScene, and its first argument picks one of these
	/// indexes.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene(0, Home);
		Engine.RegisterScene(1, Map);
		Engine.RegisterScene(2, Game);
		Engine.RegisterScene(3, SelectLevel);
	}

	/// <summary>
	/// Each button hands its own index to HomeController.OnClick: 0 Play, 1 Facebook, 2 Rate.
	/// </summary>
	private static void Home()
	{
		Audio();
		HomeController home = Add<HomeController>("Home");
		// Toggle gives each of these buttons an Image and an on/off sprite pair.
		home.tgSound = Toggle("SoundToggle", home.transform, home.OnToggleSound);
		home.tgMusic = Toggle("MusicToggle", home.transform, home.OnToggleMusic);
		Button play = Btn("Play", home.transform, () => home.OnClick(0));
		Add<TextMesh>("Label", play.transform).gameObject.AddComponent<LocalizedTextMesh>().keyValue = "PLAY";
		Btn("Facebook", home.transform, () => home.OnClick(1));
		Btn("Rate", home.transform, () => home.OnClick(2));
	}

	private static void Map()
	{
		Audio();
		Add<FacebookController>("FacebookController");
		Toasts();
		Dialogs(DialogType.StartLevel, DialogType.Shop);
		// The dialogs and toast above are created before the map's own objects.
		MapController map = Add<MapController>("Map");
		Btn("Back", map.transform, map.OnBackClick);
		Btn("Shop", map.transform, map.ShowShopDialog);
		map.scrollRect = Add<SnapScrollRect>("Worlds", map.transform);
		map.scrollRect.pageWidth = 720;
		// All world pages and level buttons hang under this one content object, which
		// SnapScrollRect moves.
		map.scrollRect.content = Go("Pages", map.scrollRect.transform).transform;
		for (int w = 0; w < 4; w++)
		{
			// A fresh copy each pass, so each click handler captures its own world number rather
			// than the shared loop variable.
			int world = w;
			Transform page = Go("World" + (w + 1), map.scrollRect.content).transform;
			// Pages sit 720 apart, the same as pageWidth, so World3 (w = 2) starts at x = 1440.
			page.localPosition = new Vector3(w * 720, 0);
			Btn("OpenWorld" + (w + 1), page, () => map.OnWorldSelected(world));
		}
		// Every level button goes under the first page, World1.
		Transform levels = Go("Levels", map.scrollRect.content.GetChild(0)).transform;
		// One effect prefab shared by every LevelButton as its levelEffect.
		GameObject effect = Go("Current").MakePrefab();
		// Probes Levels/1, Levels/2 and so on until one fails to load, so a gap ends the list:
		// with files 1, 2 and 4, only Level1 and Level2 are built.
		for (int i = 1; Resources.Load<TextAsset>("Levels/" + i) != null; i++)
		{
			Image image = Add<Image>("Level" + i, levels);
			// The CButton shows the level sprite when active and the level_locked sprite when not.
			CButton cButton = Sprites(image.gameObject.AddComponent<CButton>(), "level", "level_locked");
			LevelButton button = image.gameObject.AddComponent<LevelButton>();
			button.levelText = Label("Number", image.transform);
			// Three star images per level, hidden at first.
			button.stars = Enumerable.Range(1, 3).Select(s => Picture("Star" + s, image.transform, "star")).ToArray();
			foreach (Image star in button.stars)
				star.gameObject.SetActive(false);
			button.levelEffect = effect;
			// Clicks reach LevelButton.OnClick through a separate Button on the same object.
			image.gameObject.AddComponent<Button>().onClick.AddListener(button.OnClick);
		}
	}

	/// <summary>
	/// Builds the board scene: a camera, audio, the five in-game dialogs, the pause button, the
	/// prefab holder and the TileRegion with its header and layer containers.
	/// </summary>
	private static void Game()
	{
		Add<Camera>("Main Camera");
		Audio();
		Add<FacebookController>("FacebookController");
		Toasts();
		Dialogs(DialogType.EndLevel, DialogType.BuyMoves, DialogType.Shop, DialogType.Pause, DialogType.YesNo);
		MainController main = Add<MainController>("Main");
		Btn("Pause", main.transform, main.PauseGame);
		Prefabs();
		TileRegion region = Add<TileRegion>("Board");
		Transform header = Go("Header").transform;
		region.headerRegion = header;
		region.levelText = Label("Level", header);
		region.score = Label("Score", header, "0").gameObject.AddComponent<CTextNumber>();
		region.moveRegion = Go("MoveRegion", header);
		region.numMove = Add<Text>("Moves", region.moveRegion.transform).gameObject.AddComponent<CTextNumber>();
		region.timeRegion = Go("TimeRegion", header);
		region.timer = Add<Text>("Time", region.timeRegion.transform).gameObject.AddComponent<TimerText>();
		region.progress = Add<CProgress>("Progress", header);
		region.progress.bar = Go("Bar", region.progress.transform).transform;
		// The bar starts at zero width; CProgress.Current later sets its x scale as a fraction of
		// maxProgress.
		region.progress.bar.localScale = new Vector3(0, 1, 1);
		// Only the header's mission slots get the Done check images.
		region.missionRegion = Missions(header, true);
		// Four mission icons, mission0 to mission3, one per slot.
		region.missionSprites = Arts("mission", 4);
		region.noFindMatch = Add<Animator>("NoMatch", header);
		region.finalTry = Add<Animator>("FinalTry", header);
		// The selection marker starts hidden; Program.Board prints the selected cell only while it
		// is active.
		region.selectedImage = Picture("Selected", region.transform, "selected").gameObject;
		region.selectedImage.SetActive(false);
		// One empty container per kind of board object, all children of the board in this order.
		region.backgroundRegion = Go("Backgrounds", region.transform).transform;
		region.backplaneRegion = Go("Backplanes", region.transform).transform;
		region.borderRegion = Go("Borders", region.transform).transform;
		region.tileRegion = Go("Tiles", region.transform).transform;
		region.coverRegion = Go("Covers", region.transform).transform;
		region.flyingRegion = Go("Flying", region.transform).transform;
		region.scoreRegion = Go("Scores", region.transform).transform;
	}

	private static void SelectLevel()
	{
		Audio();
		SelectLevelController select = Add<SelectLevelController>("SelectLevel");
		Btn("Back", select.transform, select.OnBackClick);
	}

	/// <summary>
	/// MonoUtils with every prefab it holds, their tile types set as the inspector would.
	/// </summary>
	private static void Prefabs()
	{
		// Every prefab field that MonoUtils holds is set here, each on its own top-level object.
		MonoUtils m = Add<MonoUtils>("MonoUtils");
		m.tileNormal = TilePrefab<NormalTile>("Tile", Tile.TileType.Normal1);
		m.tileNormal.image = Picture("Image", m.tileNormal.transform, "gem0");
		m.tileNormal.imageTransform = (RectTransform)m.tileNormal.image.transform;
		m.tileNormal.sprites = Arts("gem", 7);
		// Seven equal 60 by 60 sizes, one per gem sprite.
		m.tileNormal.sizes = Enumerable.Repeat(new Vector2(60, 60), 7).ToArray();
		// Eight corner prefabs, Corner0 to Corner7.
		m.corners = Enumerable.Range(0, 8).Select(i => Go("Corner" + i).MakePrefab()).ToArray();
		m.backplanes = Enumerable.Range(0, 3).Select(i => TilePrefab<Backplane>("Backplane", Tile.TileType.Backplane)).ToArray();
		for (int i = 0; i < m.backplanes.Length; i++)
		{
			// The three backplane prefabs get backplaneType 0, 1 and 2, matching the p0..p2 codes
			// Program prints.
			m.backplanes[i].backplaneType = i;
			m.backplanes[i].gameObject.AddComponent<Rigidbody2D>();
		}
		m.stones = Enumerable.Range(0, 2).Select(i => TilePrefab<Stone>("Stone", Tile.TileType.Stone)).ToArray();
		// The first stone keeps its default stoneType; only the second is set to 1.
		m.stones[1].stoneType = 1;
		m.ice = TilePrefab<Ice>("Ice", Tile.TileType.Ice);
		m.ice.image = Picture("Image", m.ice.transform, "ice0");
		m.ice.iceSprites = Arts("ice", 3);
		m.stars = Enumerable.Range(1, 3).Select(i => TilePrefab<Star>("Item", Tile.TileType.Star)).ToArray();
		for (int i = 0; i < m.stars.Length; i++)
			m.stars[i].starType = i + 1;
		m.lava = TilePrefab<Lava>("Lava", Tile.TileType.Lava);
		// Thunder and fire prefabs carry type Normal1, like the normal tile.
		m.tileThunder = TilePrefab<Thunder>("Thunder", Tile.TileType.Normal1);
		m.tileThunder.image = Picture("Image", m.tileThunder.transform, "thunder");
		m.tileThunder.horizontalSprites = Arts("thunder_h", 7);
		m.tileThunder.verticalSprites = Arts("thunder_v", 7);
		m.tileFire = TilePrefab<Tile>("Fire", Tile.TileType.Normal1);
		Picture("Image", m.tileFire.transform, "fire");
		m.fireSprites = Arts("fire", 7);
		m.clock = Add<Clock>("Clock");
		m.clock.gameObject.MakePrefab();
		m.box = TilePrefab<Box>("Box", Tile.TileType.Box);
		m.tileHole = TilePrefab<Tile>("Hole", Tile.TileType.Hole);
		m.lockCover = Go("LockCover").MakePrefab();
		m.tileBG = Go("Background").MakePrefab();
		m.borderPrefab = Go("Border").MakePrefab();
		m.score = Add<CScore>("ScorePopup");
		Label("Text", m.score.transform);
		// Six colours, so CScore.UpdateColor tints types 0 to 5 and leaves any higher type in the
		// Text's own colour.
		m.score.colors = new[] { Color.red, Color.green, Color.blue, Color.yellow, Color.white, Color.black };
		m.score.gameObject.MakePrefab();
		// Seven prefabs, Explosion0 to Explosion6, each destroying itself a second after it
		// starts.
		m.explosions = Enumerable.Range(0, 7).Select(i => Effect("Explosion" + i)).ToArray();
		m.normalExplosion = Effect("Explosion");
		m.boxExplosion = Effect("BoxExplosion");
		m.stoneExplosion = Effect("StoneExplosion");
		m.iceExplosion = Effect("IceExplosion");
		m.ropeExplosition = Effect("RopeExplosion");
		m.thunderLightning = Effect("ThunderLightning");
		m.fireOnGem = Effect("FireOnGem");
		m.manaFlash = Effect("ManaFlash");
		m.lightning = Effect("Lightning");
		m.bonusMove = Effect("BonusMove");
	}

	/// <summary>
	/// The dialog prefabs of DialogController, indexed by DialogType.
	/// </summary>
	private static void Dialogs(params DialogType[] types)
	{
		DialogController controller = Add<DialogController>("Dialogs");
		// Sized to every DialogType, so a type cast to int always falls inside it; types this
		// scene does not pass stay null.
		controller.baseDialogs = new Dialog[Enum.GetValues(typeof(DialogType)).Length];
		foreach (DialogType type in types)
		{
			Dialog dialog = null;
			// Every type that this file's scenes pass has a case below, so dialog is set before it
			// is used.
			switch (type)
			{
				case DialogType.StartLevel:
					StartLevelDialog start = Dialog<StartLevelDialog>("StartLevelDialog");
					start.startBtn = Btn("Start", start.transform, start.StartLevel).gameObject;
					Btn("Close", start.transform, start.Close);
					start.star1 = Picture("Star1", start.transform, "star");
					start.star2 = Picture("Star2", start.transform, "star");
					start.star3 = Picture("Star3", start.transform, "star");
					start.point = Label("Points", start.transform);
					start.collect = Label("Collect", start.transform);
					start.missionSprites = Arts("mission", 4);
					start.missionRegion = Missions(start.transform, false);
					dialog = start;
					break;
				case DialogType.EndLevel:
					EndLevelDialog end = Dialog<EndLevelDialog>("EndLevelDialog");
					end.retryBtn = Btn("Retry", end.transform, end.RestartLevel);
					end.nextBtn = Btn("Next", end.transform, end.Quit);
					Btn("Quit", end.transform, end.Quit);
					end.star1 = Add<Animator>("Star1", end.transform);
					end.star2 = Add<Animator>("Star2", end.transform);
					end.star3 = Add<Animator>("Star3", end.transform);
					end.titleStatus = Add<Image>("Status", end.transform);
					// Index 0 is the passed art, index 1 the failed art.
					end.statusSprites = new[] { Art("level_passed"), Art("level_failed") };
					end.pointStatus = Check("PointStatus", end.transform);
					end.collectStatus = Check("CollectStatus", end.transform);
					end.missionSprites = Arts("mission", 4);
					end.missionRegion = Missions(end.transform, false);
					dialog = end;
					break;
				case DialogType.BuyMoves:
					BuyMoveDialog buy = Dialog<BuyMoveDialog>("BuyMoveDialog");
					// icons[0] is the moves art, icons[1] the time art.
					buy.icons = new[] { Art("moves"), Art("time") };
					buy.icon = Add<Image>("Icon", buy.transform);
					Btn("PlayOn", buy.transform, buy.OnPlayOnClick);
					Btn("GiveUp", buy.transform, buy.OnGiveUpClick);
					dialog = buy;
					break;
				case DialogType.Shop:
					ShopDialog shop = Dialog<ShopDialog>("ShopDialog");
					shop.balance = Label("Rubies", shop.transform);
					shop.notice = Label("Notice", shop.transform, "Any purchase removes the ads");
					shop.freeRuby = Btn("FreeRuby", shop.transform, shop.OnFreeRubyClick).gameObject;
					Btn("Close", shop.transform, shop.Close);
					dialog = shop;
					break;
				case DialogType.Pause:
					// A plain Dialog whose Close shrinks it and then destroys it, which tells
					// DialogController it has gone.
					dialog = Dialog<Dialog>("PauseDialog");
					dialog.title.text = "PAUSED";
					Btn("Close", dialog.transform, dialog.Close);
					break;
				case DialogType.YesNo:
					YesNoDialog yesNo = Dialog<YesNoDialog>("YesNoDialog");
					Btn("Yes", yesNo.transform, yesNo.OnYesClick);
					Btn("No", yesNo.transform, yesNo.OnNoClick);
					dialog = yesNo;
					break;
			}
			// Kept as the template that DialogController.GetDialog instantiates for each showing.
			dialog.gameObject.MakePrefab();
			controller.baseDialogs[(int)type] = dialog;
		}
	}

	/// <summary>
	/// Every dialog gets Title and Message labels, which ShowYesNoDialog writes through SetText.
	/// </summary>
	private static T Dialog<T>(string name) where T : Dialog, new()
	{
		T dialog = Add<T>(name);
		dialog.title = Label("Title", dialog.transform);
		dialog.message = Label("Message", dialog.transform);
		return dialog;
	}

	/// <summary>
	/// Four mission slots: an icon, a count and, on the board's header, a check shown once done.
	/// </summary>
	private static GameObject Missions(Transform parent, bool withCheck)
	{
		GameObject region = Go("Missions", parent);
		// Slots Mission0 to Mission3, each with an Icon and a Count.
		for (int i = 0; i < 4; i++)
		{
			Transform slot = Go("Mission" + i, region.transform).transform;
			Add<Image>("Icon", slot);
			Label("Count", slot);
			if (withCheck)
				Picture("Done", slot, "check").gameObject.SetActive(false);
		}
		return region;
	}

	private static void Audio()
	{
		// Each scene builds its own Sound and Music objects.
		Sound sound = Add<Sound>("Sound");
		sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
		// One clip per Sound.Others name, in enum order, so clip i carries the name of value i and
		// shows in the printed screen once played.
		sound.others = Enum.GetNames(typeof(Sound.Others)).Select(n => new AudioClip { name = n }).ToArray();
		sound.buttons = new[] { new AudioClip { name = "Click" } };
		Music music = Add<Music>("Music");
		music.audioSource = music.gameObject.AddComponent<AudioSource>();
		// A single clip at index 0, the slot Music.Play reads for Type.MainMusic.
		music.musicClips = new[] { new AudioClip { name = "MainMusic" } };
	}

	private static void Toasts()
	{
		Toast toast = Add<Toast>("Toast");
		toast.text = Label("Message", toast.transform);
	}

	private static ToggleButton Toggle(string name, Transform parent, UnityAction onClick)
	{
		Button button = Btn(name, parent, onClick);
		button.gameObject.AddComponent<Image>();
		// ToggleButton swaps the Image between the on and off sprites.
		return Sprites(button.gameObject.AddComponent<ToggleButton>(), "on", "off");
	}

	private static CButton Check(string name, Transform parent)
	{
		// The done sprite when active and not_done when not, with a Text child for SetText.
		CButton check = Sprites(Add<Image>(name, parent).gameObject.AddComponent<CButton>(), "done", "not_done");
		check.text = Label("Text", check.transform);
		return check;
	}

	/// <summary>
	/// Fills the sprite pair of either button kind it receives; any other component comes back
	/// unchanged.
	/// </summary>
	private static T Sprites<T>(T button, string on, string off) where T : Component
	{
		if (button is CButton c)
		{
			c.activeSprite = Art(on);
			c.inactiveSprite = Art(off);
		}
		else if (button is ToggleButton t)
		{
			t.onSprite = Art(on);
			t.offSprite = Art(off);
		}
		return button;
	}

	/// <summary>
	/// Every tile prefab gets its type and an Animator, the component Program reads for the shake
	/// flag.
	/// </summary>
	private static T TilePrefab<T>(string name, Tile.TileType type) where T : Tile, new()
	{
		T tile = Add<T>(name);
		tile.type = type;
		tile.gameObject.AddComponent<Animator>();
		tile.gameObject.MakePrefab();
		return tile;
	}

	/// <summary>
	/// ParticleEffect removes each copy one second after it starts.
	/// </summary>
	private static GameObject Effect(string name)
	{
		GameObject effect = Go(name);
		effect.AddComponent<ParticleEffect>();
		return effect.MakePrefab();
	}

	/// <summary>
	/// A null parent leaves the object at the top level.
	/// </summary>
	private static GameObject Go(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent);
		return go;
	}

	/// <summary>
	/// Creates the object and returns only the added component.
	/// </summary>
	private static T Add<T>(string name, Transform parent = null) where T : Component, new()
	{
		return Go(name, parent).AddComponent<T>();
	}

	private static Button Btn(string name, Transform parent, UnityAction onClick)
	{
		Button button = Add<Button>(name, parent);
		button.onClick.AddListener(onClick);
		return button;
	}

	private static Text Label(string name, Transform parent, string text = "")
	{
		Text label = Add<Text>(name, parent);
		label.text = text;
		return label;
	}

	private static Image Picture(string name, Transform parent, string sprite)
	{
		Image image = Add<Image>(name, parent);
		image.sprite = Art(sprite);
		return image;
	}

	private static Sprite Art(string name)
	{
		// A sprite with only a name, which is all Program prints of it.
		return new Sprite { name = name };
	}

	private static Sprite[] Arts(string name, int count)
	{
		// Names run from name0 to name(count-1): Arts("gem", 7) gives gem0 to gem6.
		return Enumerable.Range(0, count).Select(i => Art(name + i)).ToArray();
	}

	/// <summary>
	/// Stands for a particle effect, which ends itself after playing.
	/// </summary>
	private class ParticleEffect : MonoBehaviour
	{
		private void Start()
		{
			// One second, the same span CScore waits before it removes itself.
			Destroy(gameObject, 1f);
		}
	}
}
