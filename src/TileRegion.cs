/*
 * Runs a match-three board from the level node in GameState. It builds per-cell tile stacks, takes
 * taps and drags as swaps, and removes runs of three or more along with the blasts of special
 * tiles. It then drops and refills columns and ends the level under a move or time limit. allTiles
 * maps a cell (x = column, y = row, row 0 at the bottom) to a stack whose last element is the top
 * tile that GetTile returns. A turn flows Swap → CheckMatch → RemoveTiles → IERemoveTiles →
 * UpdateRegion → CheckFreeStars → CheckMatch, repeating until nothing matches; OnNoMatch then ends
 * the level, schedules a hint or reshuffles. The swapping and isBusy flags block input through
 * IsInteractable while any of this runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Registers itself in the static instance field and takes pointer events directly. Other code can
/// therefore query and drive the board without holding a reference.
/// </summary>
public class TileRegion : MonoBehaviour, IDragHandler, IPointerDownHandler
{
	public enum LimitType
	{
		Move,
		Time
	}

	/// <summary>
	/// World units per cell. GetWorldPos, GetTilePosition and the region size in Load all depend on
	/// this value.
	/// </summary>
	private const float TILE_SIZE = 0.69f;
	/// <summary>
	/// Number of normal colours; random colours are wrapped into 0..5 with this modulo.
	/// </summary>
	private const int MAX_NORMAL_TILE = 6;

	/// <summary>
	/// Set in Awake, so it points to the most recently awakened board.
	/// </summary>
	public static TileRegion instance;
	public GameObject selectedImage;
	public Transform backgroundRegion;
	public Transform borderRegion;
	public Transform flyingRegion;
	public Transform backplaneRegion;
	public Transform headerRegion;
	public Transform tileRegion;
	public Transform coverRegion;
	public Transform scoreRegion;
	public GameObject missionRegion;
	public GameObject timeRegion;
	public GameObject moveRegion;
	public Sprite[] missionSprites;
	public CProgress progress;
	public TimerText timer;
	public Animator noFindMatch;
	public Animator finalTry;
	public Animator good;
	public Animator excellent;
	public CTextNumber score;
	public CTextNumber numMove;
	public Text levelText;
	/// <summary>
	/// Filled by Load from the map text and mirrored into TileUtils so its row and column helpers
	/// see the same bounds.
	/// </summary>
	[HideInInspector]
	public int numRow;
	[HideInInspector]
	public int numCol;

	private Tile selectedTile;
	private RectTransform rectTransform;
	private bool swapping;
	/// <summary>
	/// Exclusive upper bound for random colour draws before randomPlus shifts them.
	/// </summary>
	private int randomMaxType;
	private int remainingMove;
	/// <summary>
	/// Counts clocks spawned. SpawnNewItem only adds one while this is at most 1.
	/// </summary>
	private int numClock;
	/// <summary>
	/// Random 0..9 offset added to every random colour before the modulo, rotating which colours a
	/// level uses. With randomMaxType 4 and randomPlus 3 the draws 0..3 become 3, 4, 5 and 0.
	/// </summary>
	private int randomPlus;
	private bool hasThunderExplode;
	private bool hasFireExplode;
	private bool isBusy;
	/// <summary>
	/// Hint targets found by FindAvailableMove and animated by ShakeTiles. A lava hint uses the
	/// single tile; any other hint uses the pair.
	/// </summary>
	private List<Tile> swappableTiles;
	private Tile swappableTile;
	private LimitType limitType = LimitType.Move;
	private bool missionComplete;
	private bool scoreComplete;
	/// <summary>
	/// Per-column spawn cell above the board. It rises one row for each tile spawned in a pass, so
	/// new tiles start stacked above each other instead of overlapping.
	/// </summary>
	private Vector2[] morePositions;
	/// <summary>
	/// Token for the current hint. Each OnNoMatch replaces it, so a pending ShowMatch from an
	/// earlier turn sees a different id and does nothing.
	/// </summary>
	private double showID;
	private List<Tile> replaceTiles;

	/// <summary>
	/// Stack of tiles per cell, from bottom layer to top. A key is removed when its stack empties,
	/// so GetTiles returns null for empty cells.
	/// </summary>
	private Dictionary<Vector2, List<Tile>> allTiles = new Dictionary<Vector2, List<Tile>>();
	private List<Tile> movingTiles = new List<Tile>();
	private List<Mission> missions = new List<Mission>();
	private List<Tile> currentStars = new List<Tile>();
	/// <summary>
	/// The two tiles of the player's forward swap. CreateSpecialTile uses them to place a special
	/// tile where the player moved, and FindMatch clears them.
	/// </summary>
	private List<Tile> swappingTiles = new List<Tile>();
	private List<Clock> clocks = new List<Clock>();
	private List<Tile> lavas = new List<Tile>();
	/// <summary>
	/// Every non-hole cell as (column, row). Borders and corners are drawn where a neighbour is
	/// missing from this list.
	/// </summary>
	private List<Vector2> backgrounds = new List<Vector2>();
	/// <summary>
	/// While true, random colours are re-rolled to avoid starting runs. OnReady clears it, so
	/// refills may form matches.
	/// </summary>
	private bool isRandomOnLoad = true;

	void Awake ()
	{
		instance = this;
		randomPlus = UnityEngine.Random.Range(0, 10);
	}

	public void Start ()
	{
		Load();
		// The board is placed six units left of its final spot and slid back at speed 9. iTween
		// then sends OnReady to this object.
		Vector3 delta = Vector3.right * 6;
		transform.position -= delta;
		iTween.MoveBy(gameObject, iTween.Hash("amount", delta, "speed", 9, "oncomplete", "OnReady"));
	}

	private void OnReady ()
	{
		// The countdown only starts once the board is in place. Running out of time goes through
		// the same OnReachLimit path as running out of moves.
		if (limitType == LimitType.Time)
		{
			timer.onCountDownComplete += OnReachLimit;
			timer.Run();
		}
		isRandomOnLoad = false;
		// Starts the first turn. With no match on load this reaches OnNoMatch, which schedules a
		// hint or reshuffles.
		CheckMatch();
	}

	private void Load ()
	{
		LoadMission(GameState.LoadedLevelNode);
		// The map lists rows separated by '.' and cells separated by whitespace. The first text
		// row is the top of the board.
		string map = GameState.LoadedLevelNode["tile_pos"].Value.Trim();
		levelText.text = "LEVEL " + LevelController.GetCurrentLevel();
		string[] rows = map.Split(new char[]{ '.' });
		randomMaxType = GameState.LoadedLevelNode["random_max_type"].AsInt;
		progress.maxProgress = GameState.LoadedLevelNode["points"].AsInt * 2;
		numRow = rows.Length;
		// The column count is taken from the first row, so every other row must have at least that
		// many cells.
		numCol = Regex.Split(rows[0].Trim(), "\\s+").Length;
		TileUtils.numRow = numRow;
		TileUtils.numCol = numCol;

		for (int r = 0; r < numRow; r++)
		{
			// Text rows are read in reverse so that board row 0 is the last text row, i.e. the
			// bottom.
			string row = rows[numRow - r - 1].Trim();
			string[] items = Regex.Split(row, "\\s+");

			for (int c = 0; c < numCol; c++)
			{
				string itemType = items[c];
				// Backplanes are spawned before the item so they sit at the bottom of the cell's
				// stack.
				int? backplaneType = Utils.GetBackplane(itemType);

				if (backplaneType != null)
				{
					SpawnBackplane(r, c, backplaneType.Value);
				}

				Tile tile = SpawnItem(itemType, r, c);

				if (!Utils.IsHoleTile(tile))
				{
					SpawnBackground(r, c);
				}

				// For ice cells, the character after the first 'i' picks ice type 0, 1 or 2. Any
				// other character, or none, falls back to type 1. The ice is added last so it sits
				// on top.
				if (Utils.IsIceTile(itemType))
				{
					int index = itemType.IndexOf('i');

					if (index + 1 < itemType.Length)
					{
						if (itemType[index + 1] == '0' || itemType[index + 1] == '1' || itemType[index + 1] == '2')
						{
							SpawnItem("i" + itemType[index + 1], r, c);
						}
						else
						{
							SpawnItem("i1", r, c);
						}
					}
					else
					{
						SpawnItem("i1", r, c);
					}
				}
			}
		}

		// Borders and corners read the completed backgrounds list, so they run after every cell is
		// spawned.
		SpawnBorders();
		SpawnCorners();
		LoadLimitType(GameState.LoadedLevelNode);

		rectTransform = GetComponent<RectTransform>();
		// The 0.13 margin is twice the 0.065 offset in GetWorldPos. With 9 columns the width is 9
		// × 0.69 + 0.13 = 6.34 world units, or 634 in sizeDelta, which uses 100 units per world
		// unit.
		float width = numCol * TILE_SIZE + 0.13f;
		float height = numRow * TILE_SIZE + 0.13f;
		rectTransform.sizeDelta = new Vector2(width * 100, height * 100);
		// Centres the board horizontally and lowers it 0.9 below centre. Tiles already placed are
		// children and move with it.
		transform.position = new Vector3(-width / 2, -height / 2 - 0.9f);
	}

	private void LoadMission (JSONNode N)
	{
		// mission_target is a dash-separated list of counts, and each count's index becomes its
		// Mission.Type. Zero counts are skipped but still advance the index. For example, "0-3-5"
		// yields type 1 with target 3 and type 2 with target 5.
		string[] ms = N["mission_target"].Value.Split(new char[]{ '-' });
		int k = 0;

		foreach (string m in ms)
		{
			Mission mission = new Mission();
			mission.missionType = (Mission.Type)k;
			mission.missionTarget = int.Parse(m);

			if (mission.missionTarget > 0)
			{
				mission.onMissionComplete += OnMissionComplete;
				missions.Add(mission);
			}

			k++;
		}

		// Slots shrink as missions are added: one mission at scale 1.0, two at 0.9, three or more
		// at 0.8.
		float spaceX = missions.Count == 1 ? 1.0f : missions.Count == 2 ? 0.9f : 0.8f;

		for (int i = 0; i < missionRegion.transform.childCount; i++)
		{
			missionRegion.transform.GetChild(i).gameObject.SetActive(i < missions.Count);
			// Centres the active slots across 240 units. Two missions get spacing 120 and x = -60
			// and +60; three get spacing 80 and x = -80, 0 and +80.
			missionRegion.transform.GetChild(i).transform.localPosition = new Vector3((i - missions.Count / 2f + 0.5f) * (240 / missions.Count), 0);
			missionRegion.transform.GetChild(i).transform.localScale = new Vector3(spaceX, spaceX);
		}

		for (int i = 0; i < missions.Count; i++)
		{
			// Each slot is expected to have the icon, counter text and completion mark as children
			// 0, 1 and 2.
			Image image = missionRegion.transform.GetChild(i).GetChild(0).GetComponent<Image>();
			Text text = missionRegion.transform.GetChild(i).GetChild(1).GetComponent<Text>();
			GameObject complete = missionRegion.transform.GetChild(i).GetChild(2).gameObject;
			// itemID equals the mission type index. It chooses the sprite and is the key that star
			// tiles and SpawnNewItem use to find their mission.
			int idx = (int)missions[i].missionType;
			missions[i].itemID = idx;
			image.sprite = missionSprites[idx];
			image.SetNativeSize();
			missions[i].text = text;
			missions[i].completeCheck = complete;
			missions[i].Current = 0;
			// Collected stars fly to this world position in CheckFreeStars.
			missions[i].imagePosition = image.transform.position;
		}
	}

	private void LoadLimitType (JSONNode N)
	{
		string limit = N["limit_type"].Value;

		// Only the exact string "time" selects a time limit; any other value, including a missing
		// one, means a move limit.
		limitType = limit == "time" ? LimitType.Time : LimitType.Move;
		timeRegion.SetActive(limitType == LimitType.Time);
		moveRegion.SetActive(limitType == LimitType.Move);

		int limitValue = N["limit_value"].AsInt;

		if (limitType == LimitType.Time)
		{
			timer.timeValue = limitValue;
		}
		else
		{
			numMove.Number = limitValue;
		}
	}

	private void SpawnBackground (int row, int col)
	{
		GameObject go = Instantiate(MonoUtils.instance.tileBG);
		go.transform.SetParent(backgroundRegion);
		go.transform.localScale = Vector3.one;
		go.transform.position = GetWorldPos(row, col);
		backgrounds.Add(new Vector2(col, row));
	}

	private void SpawnBackplane (int row, int col, int type)
	{
		Vector2 position = new Vector2(col, row);

		// A backplane of type N stacks layers 0..N in the cell, so type 2 needs three removals.
		// RemoveBackplane takes the last one in the stack first.
		for (int i = 0; i <= type; i++)
		{
			Backplane backplane = Instantiate(MonoUtils.instance.backplanes[i]);
			backplane.transform.SetParent(backplaneRegion);
			backplane.transform.localScale = Vector3.one;
			backplane.transform.position = GetWorldPos(row, col);
			AddTile2Position(backplane, position);
		}
	}

	private void SpawnBorders ()
	{
		for (int r = 0; r < numRow; r++)
		{
			for (int c = 0; c < numCol; c++)
			{
				Vector2 position = new Vector2(c, r);
				Tile hole = GetTile(position);

				if (Utils.IsHoleTile(hole))
				{
					continue;
				}

				// GetAround4Positions is read in the order up, down, left, right, as the direction
				// and angle chosen for each index show. A border is drawn 0.37 toward each side
				// whose neighbour is not a background; off-board cells never are.
				List<Vector2> positions = TileUtils.GetAround4Positions(position);

				for (int i = 0; i < positions.Count; i++)
				{
					if (!backgrounds.Contains(positions[i]))
					{
						Vector3 dir = i == 0 ? Vector3.up : i == 1 ? Vector3.down : i == 2 ? Vector3.left : Vector3.right;
						float angle = i == 0 ? 180 : i == 1 ? 0 : i == 2 ? -90 : 90;
						GameObject border = Instantiate(MonoUtils.instance.borderPrefab);
						border.transform.SetParent(borderRegion);
						border.transform.localScale = Vector3.one;
						border.transform.localRotation = Quaternion.Euler(0, 0, angle);
						border.transform.position = GetWorldPos(position) + 0.37f * dir;
					}
				}
			}
		}
	}

	/// <summary>
	/// Positions from GetAroundPositions are read as a 3×3 grid, 0 1 2 / 3 4 5 / 6 7 8, from the
	/// top-left, as the direction vectors paired with them show. Prefabs 0–3 are outer corners,
	/// where both sides and the diagonal are empty. Prefabs 4–7 are inner corners, where both sides
	/// are present and only the diagonal is empty.
	/// </summary>
	private void SpawnCorners ()
	{
		for (int r = 0; r < numRow; r++)
		{
			for (int c = 0; c < numCol; c++)
			{
				Vector2 position = new Vector2(c, r);
				Tile hole = GetTile(position);

				if (Utils.IsHoleTile(hole))
				{
					continue;
				}

				List<Vector2> positions = TileUtils.GetAroundPositions(position, 1);
				List<int> indexes = new List<int>();
				List<Vector3> dirs = new List<Vector3>();

				if (HasNoBackgrounds(positions, 1, 2, 5))
				{
					indexes.Add(0);
					dirs.Add(new Vector3(+1, +1));
				}

				if (HasNoBackgrounds(positions, 5, 7, 8))
				{
					indexes.Add(1);
					dirs.Add(new Vector3(+1, -1));
				}

				if (HasNoBackgrounds(positions, 3, 6, 7))
				{
					indexes.Add(2);
					dirs.Add(new Vector3(-1, -1));
				}

				if (HasNoBackgrounds(positions, 0, 1, 3))
				{
					indexes.Add(3);
					dirs.Add(new Vector3(-1, +1));
				}

				if (HasCorner(positions, 3, 7, 6))
				{
					indexes.Add(4);
					dirs.Add(new Vector3(-1, -1));
				}

				if (HasCorner(positions, 1, 3, 0))
				{
					indexes.Add(5);
					dirs.Add(new Vector3(-1, +1));
				}

				if (HasCorner(positions, 1, 5, 2))
				{
					indexes.Add(6);
					dirs.Add(new Vector3(+1, +1));
				}

				if (HasCorner(positions, 5, 7, 8))
				{
					indexes.Add(7);
					dirs.Add(new Vector3(+1, -1));
				}

				int i = 0;

				foreach (int index in indexes)
				{
					GameObject corner = Instantiate(MonoUtils.instance.corners[index]);
					corner.transform.position = GetWorldPos(position) + dirs[i] * (TILE_SIZE / 2);
					corner.transform.SetParent(borderRegion);
					// Parenting to the scaled border region would enlarge the corner prefab, so
					// its own scale is divided by 100 afterwards.
					corner.transform.localScale = corner.transform.localScale / 100;
					i++;
				}
			}
		}
	}

	/// <summary>
	/// True when none of the chosen cells is a background. An empty index list also gives true.
	/// </summary>
	private bool HasNoBackgrounds (List<Vector2> positions, params int[] indexes)
	{
		List<Vector2> ps = CUtils.GetList(positions, indexes);
		return ps.FindAll(x => !backgrounds.Contains(x)).Count == ps.Count;
	}

	/// <summary>
	/// True for an inner corner: the first two cells are backgrounds and the third, the diagonal
	/// between them, is not.
	/// </summary>
	private bool HasCorner (List<Vector2> positions, params int[] indexes)
	{
		return backgrounds.Contains(positions[indexes[0]]) && backgrounds.Contains(positions[indexes[1]]) && !backgrounds.Contains(positions[indexes[2]]);
	}

	/// <summary>
	/// A star counts as at the bottom when it is on row 0 over a non-hole, or when every cell from
	/// the one below it down to row 0 is a hole. A star at (2,3) with holes at rows 2, 1 and 0 of
	/// column 2 is therefore collected.
	/// </summary>
	private bool IsBottom (Vector2 position)
	{
		Tile hole = GetTile(position);

		if (!Utils.IsHoleTile(hole) && position.y == 0)
		{
			return true;
		}
		else
		{
			if (position.y > 0)
			{
				List<Vector2> ps = TileUtils.GetPositions(position - Vector2.up, new Vector2(position.x, 0));
				return TileUtils.GetTiles(ps).FindAll(x => Utils.IsHoleTile(x)).Count == ps.Count;
			}

			return false;
		}
	}

	private Tile SpawnItem (string itemType, Vector2 position, int sortingOrder = 0)
	{
		return SpawnItem(itemType, (int)position.y, (int)position.x, sortingOrder);
	}

	private Tile SpawnItem (string itemType, int row, int col, int sortingOrder = 0)
	{
		Tile tile = null;
		Vector2 position = new Vector2(col, row);

		if (Utils.IsNormalTile(itemType))
		{
			tile = Instantiate(MonoUtils.instance.tileNormal);
			int type;

			// Colours containing 'r' are random. During load a colour is re-rolled when it equals
			// both cells to the left or both cells below, so the starting board has no ready-made
			// runs of three along those lines. Two left neighbours of colour 2 rule out colour 2
			// here.
			if (itemType.Contains("r"))
			{
				while (true)
				{
					type = UnityEngine.Random.Range(0, randomMaxType);
					type = (type + randomPlus) % MAX_NORMAL_TILE;

					if (isRandomOnLoad)
					{
						Tile left1 = GetTile(position - Vector2.right);
						Tile left2 = GetTile(position - 2 * Vector2.right);
						Tile bottom1 = GetTile(position - Vector2.up);
						Tile bottom2 = GetTile(position - 2 * Vector2.up);
						int l1 = left1 == null ? -1 : (int)left1.type;
						int l2 = left2 == null ? -1 : (int)left2.type;
						int b1 = bottom1 == null ? -1 : (int)bottom1.type;
						int b2 = bottom2 == null ? -1 : (int)bottom2.type;

						if ((type != l1 || type != l2) && (type != b1 || type != b2))
						{
							break;
						}
					}
					else
					{
						break;
					}
				}
			}
			else
			{
				// A fixed colour is the digit after the first 'n'.
				int index = itemType.IndexOf('n');
				type = (int)Char.GetNumericValue(itemType[index + 1]);
			}

			tile.GetComponent<NormalTile>().SetType(type);
		}
		else if (itemType == "-")
		{
			tile = Instantiate(MonoUtils.instance.tileHole);
		}
		else if (Utils.IsStoneTile(itemType))
		{
			int index = itemType.IndexOf('s');

			// 's' followed by 0 or 1 creates that single stone. Any other suffix stacks s0 and
			// then s1 through recursive calls, and this call leaves tile null.
			if (index + 1 < itemType.Length)
			{
				if (itemType[index + 1] == '0' || itemType[index + 1] == '1')
				{
					int stype = (int)Char.GetNumericValue(itemType[index + 1]);
					tile = Instantiate(MonoUtils.instance.stones[stype]);
				}
				else
				{
					SpawnItem("s0", row, col);
					SpawnItem("s1", row, col);
				}
			}
			else
			{
				SpawnItem("s0", row, col);
				SpawnItem("s1", row, col);
			}
		}
		else if (Utils.IsStarTile(itemType))
		{
			// The digit after the first character picks stars[digit - 1]. It also counts one more
			// star handed out for the mission whose itemID equals the digit.
			int type = (int)Char.GetNumericValue(itemType[1]);
			tile = Instantiate(MonoUtils.instance.stars[type - 1]);
			currentStars.Add(tile);
			Mission m = missions.Find(x => x.itemID == type);
			m.numDistribution++;
		}
		else if (itemType == "e")
		{
			tile = Instantiate(MonoUtils.instance.lava);
			lavas.Add(tile);
		}
		else if (itemType == "i0" || itemType == "i1" || itemType == "i2")
		{
			int type = (int)Char.GetNumericValue(itemType[1]);
			tile = Instantiate(MonoUtils.instance.ice);
			tile.GetComponent<Ice>().SetType(type);
		}
		else if (itemType.Contains("b"))
		{
			tile = Instantiate(MonoUtils.instance.box);
		}
		else if (itemType.Contains("t"))
		{
			tile = Instantiate(MonoUtils.instance.tileThunder);
			int index = itemType.IndexOf('t');
			int type = (int)Char.GetNumericValue(itemType[index + 1]);
			tile.type = (Tile.TileType)type;
			// Codes are 't' + colour + orientation, where '0' means horizontal. CreateSpecialTile
			// writes "1" for a horizontal match, so a row of four yields a column-clearing
			// thunder.
			bool isH = itemType[index + 2] == '0';
			tile.GetComponent<Thunder>().isHorizontal = isH;
		}
		else if (itemType.Contains("f"))
		{
			tile = Instantiate(MonoUtils.instance.tileFire);
			int index = itemType.IndexOf('f');
			int type = (int)Char.GetNumericValue(itemType[index + 1]);
			tile.type = (Tile.TileType)type;
			tile.hasFire = true;
			Image image = tile.transform.FindChild("Image").GetComponent<Image>();
			image.sprite = MonoUtils.instance.fireSprites[type];
		}
			
		if (tile != null)
		{
			// Ice is parented to the cover layer so it draws over the tile it encases.
			Transform region = Utils.IsIceTile(tile) ? coverRegion : tileRegion;
			tile.transform.SetParent(region);
			tile.transform.localScale = Vector3.one;
			tile.transform.position = GetWorldPos(row, col);
			tile.onMoveComplete += OnMovingComplete;
			AddTile2Position(tile, new Vector2(col, row), sortingOrder);
		}

		// An 'l' in the code adds a lock overlay. RemoveTiles unlocks such a tile once instead of
		// removing it.
		if (itemType.Contains("l"))
		{
			tile.hasLock = true;
			GameObject go = Instantiate(MonoUtils.instance.lockCover, tile.transform.position, Quaternion.identity);
			go.name = "LockCover";
			go.transform.SetParent(coverRegion);
			go.transform.localScale = Vector3.one;
			tile.lockCover = go;
		}

		return tile;
	}

	/// <summary>
	/// While a star mission still has stars left to hand out, a star is spawned when none is on the
	/// board, or with a 4% chance when exactly one is. In a time-limited level with less than 15 s
	/// left, a random tile that is not an item may carry a clock (about a 4% chance).
	/// </summary>
	private Tile SpawnNewItem (Vector2 position)
	{
		Tile tile = null;
		// Backplane missions are left out because they are fulfilled by clearing backplanes, not
		// by collecting stars.
		Mission[] ms = missions.FindAll(x => x.numDistribution < x.missionTarget && x.missionType != Mission.Type.Backplane).ToArray();

		if (ms.Length > 0)
		{
			Mission m = CUtils.GetRandom(ms);
			int sType = m.itemID;

			if (currentStars.Count == 0 || (currentStars.Count == 1 && UnityEngine.Random.Range(0, 100) >= 96))
			{
				tile = SpawnItem("$" + sType, position);
			}
		}

		// Only considered when no star was spawned. The numClock test caps clocks at two for the
		// level.
		if (tile == null && limitType == LimitType.Time && timer.timeValue < 15 && numClock <= 1)
		{
			if (UnityEngine.Random.Range(0, 100) > 95)
			{
				tile = SpawnItem("r", position);
				// The clock is lifted by the tile's vertical offset and parented to the tile, so
				// it falls with it until RemoveSpecialTile sends it to the timer.
				Clock clock = Instantiate(MonoUtils.instance.clock, tile.transform.position + Utils.GetDeltaY(tile) * Vector3.up, Quaternion.identity);
				clock.name = "Clock";
				clock.onMoveComplete += OnClockMoveComplete;
				clock.transform.SetParent(tile.transform);
				clock.transform.localScale = Vector3.one;
				tile.hasClock = true;
				numClock++;
				clocks.Add(clock);
			}
		}

		if (tile == null)
		{
			tile = SpawnItem("r", position);
		}
			
		return tile;
	}

	private void OnClockMoveComplete (Clock clock)
	{
		clocks.Remove(clock);
	}

	/// <summary>
	/// Cell centre plus the 0.065 margin, relative to the board origin. Column 2 on row 0 sits at x
	/// = 2.5 × 0.69 + 0.065 = 1.79.
	/// </summary>
	private Vector3 GetWorldPos (int row, int col)
	{
		return new Vector3((col + 0.5f) * TILE_SIZE + 0.065f, (row + 0.5f) * TILE_SIZE + 0.065f) + transform.position;
	}

	private Vector3 GetWorldPos (Vector2 position)
	{
		return GetWorldPos((int)position.y, (int)position.x);
	}

	/// <summary>
	/// The first tap selects a tile. A later tap on an adjacent tile that can be swapped with it
	/// starts the swap. Any other tap moves the selection to the new tile.
	/// </summary>
	public void OnPointerDown (PointerEventData eventData)
	{
		if (!IsInteractable())
		{
			return;
		}

		// Reads the mouse position rather than the event position, so on touch this relies on
		// Input mirroring the touch.
		Vector2 p = GetTilePosition(Camera.main.ScreenToWorldPoint(Input.mousePosition));
		Tile tile = GetTile(p);

		if (!Utils.CanTileMove(tile))
		{
			return;
		}

		if (selectedTile != null && TileUtils.NearBy(selectedTile.position, p) && Utils.CanBeSwapped(selectedTile, tile))
		{
			StartCoroutine(Swap(selectedTile, tile));
			selectedTile = null;
			selectedImage.SetActive(false);
		}
		else
		{
			selectedTile = tile;
			selectedImage.SetActive(true);
			selectedImage.transform.position = selectedTile.transform.position;
		}
	}

	/// <summary>
	/// Dragging re-runs the tap logic, so dragging from the selected tile onto a neighbour swaps
	/// them. The swap clears the selection, so the rest of the drag does nothing.
	/// </summary>
	public void OnDrag (PointerEventData eventData)
	{
		if (selectedTile == null)
		{
			return;
		}

		OnPointerDown(eventData);
	}

	/// <summary>
	/// Marks the board busy and keeps only live tiles, ordered bottom row first. Locked tiles lose
	/// their lock and stay. The rest are scored, taken out of allTiles at once, and destroyed after
	/// a delay by IERemoveTiles.
	/// </summary>
	private void RemoveTiles (List<Tile> tiles, float updateDelay = 0, bool postRemove = true)
	{
		isBusy = true;
		tiles = tiles.OrderBy(x => x.position.y).Where(x => Utils.IsAlive(x)).ToList();

		if (tiles.Count == 0)
		{
			return;
		}

		PlusScore(tiles);

		List<Tile> breaks = tiles.FindAll(x => Utils.MustBeUnlock(x));
		List<Tile> removes = tiles.Except(breaks).ToList();

		foreach (Tile tile in breaks)
		{
			tile.Unlock();
		}

		foreach (Tile tile in removes)
		{
			// Tiles are marked before any removal so that fire blasts triggered in the loop below,
			// and the Normal filter in FindMatch, skip them.
			tile.status = Tile.Status.WillBeDestroyed;
		}

		// The count is captured first. Backplanes appended during the loop are still destroyed and
		// break neighbours, but are not searched for further backplanes.
		int count = removes.Count;

		for (int i = 0; i < count; i++)
		{
			Tile tile = removes[i];
			RemoveSpecialTile(tile);
			RemoveTileFromAll(tile.position);
			
			if (!Utils.IsBackplaneTile(tile))
			{
				Tile backplane = RemoveBackplane(tile.position);

				if (backplane != null)
				{
					removes.Add(backplane);
				}
			}
		}

		StartCoroutine(IERemoveTiles(removes, updateDelay, postRemove));
		// Stones, ice and boxes next to every removed cell, including cells whose backplane went,
		// are hit in the same turn.
		CheckForBreaking(TileUtils.GetPositions(removes));
	}

	private IEnumerator IERemoveTiles (List<Tile> tiles, float updateDelay = 0, bool updateRegion = true)
	{
		// The 0.2 s pause lets effects start before the objects are destroyed.
		yield return new WaitForSeconds(0.2f);

		foreach (Tile tile in tiles)
		{
			RemoveTile(tile);
		}

		yield return new WaitForSeconds(updateDelay);

		// Nested calls from fire blasts and lava pass false, so only the outermost removal starts
		// a refill.
		if (updateRegion)
		{
			UpdateRegion();
		}
	}

	private void RemoveSpecialTile (Tile tile)
	{
		if (Utils.IsFireTile(tile))
		{
			// A fire tile being removed clears the tiles within one cell of it through a nested
			// RemoveTiles that does not refill.
			List<Tile> results = GetTilesExplodedByFire(tile);
			RemoveTiles(results, 0, false);
			Instantiate(MonoUtils.instance.manaFlash, tile.transform.position, Quaternion.identity);
		}
		else if (Utils.IsClockTile(tile))
		{
			// A clock tile hands its clock to the header, which animates it into the timer.
			// CheckMoveTilesComplete waits while it flies.
			Clock clock = tile.transform.Find("Clock").GetComponent<Clock>();
			clock.transform.SetParent(headerRegion);
			clock.Move2Timer(timer);
			tile.hasClock = false;
		}
	}

	private void CheckForBreaking (List<Vector2> positions)
	{
		List<Tile> tiles = TileUtils.GetTiles(TileUtils.GetAround4Positions(positions));
		// Distinct stops a blocker that touches two removed cells from breaking twice in one turn.
		tiles = tiles.Distinct().ToList();

		List<Tile> stones = tiles.FindAll(x => Utils.IsStoneTile(x));

		foreach (Tile tile in stones)
		{
			Stone stone = (Stone)tile;
			stone.Break();
			RemoveTileFromAll(stone.position);
		}

		List<Tile> ices = tiles.FindAll(x => Utils.IsIceTile(x));

		foreach (Tile tile in ices)
		{
			Ice ice = (Ice)tile;

			// Only type-0 ice leaves the stack. Other ice types stay in place and only receive
			// Break.
			if (ice.iceType == 0)
			{
				RemoveTileFromAll(ice.position);
			}

			ice.Break();
		}

		List<Tile> boxes = tiles.FindAll(x => Utils.IsBoxTile(x));

		foreach (Tile tile in boxes)
		{
			Box box = (Box)tile;
			box.Break();
			RemoveTileFromAll(tile.position);
		}
	}

	private void OnCheckFreeStarComplete ()
	{
		isBusy = false;
		CheckMatch();
	}

	/// <summary>
	/// Polls every 0.1 s until no listed tile is moving and no clock is in flight, then calls back
	/// once.
	/// </summary>
	private IEnumerator CheckMoveTilesComplete (Action onMoveTilesComplete)
	{
		while (TileUtils.AreTilesMoving(movingTiles) || clocks.Find(x => x.isFlying) != null)
		{
			yield return new WaitForSeconds(0.1f);
		}

		onMoveTilesComplete();
	}

	private void UpdateRegion ()
	{
		// Spawn points reset to the row just above the board for each refill pass.
		morePositions = new Vector2[numCol];

		for (int i = 0; i < numCol; i++)
		{
			morePositions[i] = new Vector2(i, numRow);
		}

		DoUpdateRegion();
		StartCoroutine(CheckMoveTilesComplete(CheckFreeStars));
	}

	/// <summary>
	/// Settles the board until nothing moves. Each column first drops its movable tiles and spawns
	/// new ones while the column's top can still fall. Tiles blocked from falling straight then
	/// slide diagonally, and the whole pass repeats after any move.
	/// </summary>
	private void DoUpdateRegion ()
	{
		bool moved = false;

		for (int c = 0; c < numCol; c++)
		{
			moved = MoveTilesDown(Utils.GetAllTilesInCol(c).FindAll(x => Utils.CanTileMove(x)));
			Vector2 top = new Vector2(c, numRow);

			// A virtual cell at row numRow still has a drop step while the column has room, so
			// tiles keep spawning until the column is full.
			while (GetMoveStep(top) > 0)
			{
				Tile tile = SpawnNewItem(morePositions[c]);
				MoveTilesDown(CUtils.ToList<Tile>(tile));
				morePositions[c] += Vector2.up;
				moved = true;
			}
		}

		for (int c = 0; c < numCol; c++)
		{
			List<Tile> tiles = TileUtils.GetTilesInCol(c).FindAll(x => Utils.CanTileMove(x));

			foreach (Tile tile in tiles)
			{
				if (tile.position.y <= 0)
				{
					continue;
				}

				List<Vector2> around = TileUtils.GetAroundPositions(tile.position, 1);

				// A tile with a fillable cell straight below is left to fall straight on the next
				// pass.
				if (Utils.CanBeFilled(around[7]))
				{
					continue;
				}

				Vector2? target = null;

				// Slides down-left only when the left neighbour cannot move, so nothing would fall
				// into that gap from above. Otherwise it tries down-right under the same rule for
				// the right neighbour.
				if (Utils.CanBeFilled(around[6]) && TileUtils.IsInBoard(around[6]) && !Utils.CanTileMove(GetTile(around[3])))
				{
					target = around[6];
				}
				else if (Utils.CanBeFilled(around[8]) && TileUtils.IsInBoard(around[8]) && !Utils.CanTileMove(GetTile(around[5])))
				{
					target = around[8];
				}

				if (target != null)
				{
					RemoveTileFromAll(tile.position);
					AddTile2Position(tile, target.Value);
					DoMoveTiles(CUtils.ToList<Tile>(tile), target.Value);
					moved = true;
				}
			}
		}

		if (moved)
		{
			DoUpdateRegion();
		}
	}

	/// <summary>
	/// allTiles is updated before the animation starts, so later step calculations in the same pass
	/// see the tile at its target.
	/// </summary>
	private bool MoveTilesDown (List<Tile> tiles)
	{
		bool moved = false;

		foreach (Tile tile in tiles)
		{
			int step = GetMoveStep(tile.position);

			if (step == 0)
			{
				continue;
			}

			RemoveTileFromAll(tile);
			Vector2 target = tile.position - Vector2.up * step;
			AddTile2Position(tile, target);
			DoMoveTiles(CUtils.ToList<Tile>(tile), target);
			moved = true;
		}

		return moved;
	}

	private void DoMoveTiles (List<Tile> tiles, Vector2 moveTo, float delay = 0)
	{
		int i = 0;

		foreach (Tile tile in tiles)
		{
			movingTiles.Add(tile);
			tile.MoveTo(GetWorldPos(moveTo), 10, delay * i);
			i++;
		}
	}

	/// <summary>
	/// Scans downward from the cell below and stops at the first cell that cannot be passed. It
	/// returns the distance to the lowest fillable cell seen, crossing passable cells that cannot
	/// be filled. For a tile at row 5 with rows 4 and 3 fillable and row 2 blocked, the step is 2.
	/// </summary>
	private int GetMoveStep (Vector2 position)
	{
		float? lowest = null;

		for (float y = position.y - 1; y >= 0; y--)
		{
			Vector2 p = new Vector2(position.x, y);

			if (!Utils.CanBePassed(p))
			{
				break;
			}

			if (Utils.CanBeFilled(p))
			{
				lowest = y;
			}
		}

		return lowest == null ? 0 : (int)(position.y - lowest.Value);
	}

	/// <summary>
	/// With checkOnSwap set, a miss does not call OnNoMatch, because Swap handles the undo itself.
	/// The explosion flags are reset on every call.
	/// </summary>
	private bool CheckMatch (bool checkOnSwap = false)
	{
		List<Tile> matches = FindMatch();

		if (matches.Count > 0)
		{
			Sound.instance.Play(Sound.Others.Match3);
			// Thunder blasts delay the refill by 0.4 s and fire blasts by 0.3 s, so their effects
			// can play first.
			float delay = hasThunderExplode ? 0.4f : hasFireExplode ? 0.3f : 0;

			if (hasThunderExplode)
			{
				Sound.instance.Play(Sound.Others.Thunder);
			}

			if (hasFireExplode)
			{
				Sound.instance.Play(Sound.Others.Bomb);
			}

			RemoveTiles(matches, delay, true);
		}
		else if (!checkOnSwap)
		{
			OnNoMatch();
		}

		hasThunderExplode = hasFireExplode = false;
		return matches.Count > 0;
	}

	private void CheckFreeStars ()
	{
		bool collected = false;

		// Walks backwards so RemoveAt keeps the remaining indexes valid.
		for (int i = currentStars.Count - 1; i >= 0; i--)
		{
			Star star = (Star)currentStars[i];

			if (IsBottom(star.position))
			{
				Mission mission = missions.Find(x => x.itemID == star.starType);
				star.transform.SetParent(headerRegion);
				star.MoveToHeader(mission.imagePosition);
				RemoveTileFromAll(star.position);
				mission.Current++;
				currentStars.RemoveAt(i);
				Sound.instance.Play(Sound.Others.CollectStar);
				collected = true;
			}
		}

		if (collected)
		{
			// A collected star leaves a gap, so the board refills and comes back here. The cycle
			// only ends when no star reaches the bottom.
			UpdateRegion();
		}
		else
		{
			OnCheckFreeStarComplete();
		}
	}

	public bool IsInteractable ()
	{
		return !swapping && !isBusy;
	}

	public Vector2 GetTilePosition (Vector3 touchPos)
	{
		// This is the inverse of GetWorldPos. 0.41 is half a tile (0.345) plus the 0.065 offset, rounded
		// to a cell index.
		return new Vector2(Mathf.RoundToInt((touchPos.x - transform.position.x - 0.41f) / TILE_SIZE),
			         Mathf.RoundToInt((touchPos.y - transform.position.y - 0.41f) / TILE_SIZE));
	}
		
	/// <summary>
	/// Animates both tiles for 0.3 s and only then swaps them in allTiles. It assumes each tile is
	/// the top of its cell, since the top of each stack is popped.
	/// </summary>
	public IEnumerator Swap (Tile tileA, Tile tileB, bool undoIfNotMatch = true)
	{
		swapping = true;
		// Stops any hint shake before the move.
		ShakeTiles(false);

		if (undoIfNotMatch)
		{
			swappingTiles.Add(tileA);
			swappingTiles.Add(tileB);
		}

		Vector3 targetA = tileB.transform.position;
		Vector3 targetB = tileA.transform.position;
		iTween.MoveTo(tileA.gameObject, targetA, 0.3f);
		iTween.MoveTo(tileB.gameObject, targetB, 0.3f);
		yield return new WaitForSeconds(0.3f);
		Vector2 posA = tileA.position;
		Vector2 posB = tileB.position;
		RemoveTileFromAll(posA);
		RemoveTileFromAll(posB);
		AddTile2Position(tileA, posB);
		AddTile2Position(tileB, posA);

		swapping = false;

		Tile lava = Utils.IsLavaTile(tileA) ? tileA : Utils.IsLavaTile(tileB) ? tileB : null;
		Tile theOther = Utils.IsLavaTile(tileA) ? tileB : tileA;

		// Lava swapped with a normal tile always detonates and uses a move, and the undo is
		// skipped.
		if (lava != null && Utils.IsNormalTile(theOther))
		{
			undoIfNotMatch = false;
			StartCoroutine(ExplodeLava(lava, theOther));
			OnMoveUsed();
		}

		if (undoIfNotMatch)
		{
			if (!CheckMatch(true))
			{
				Sound.instance.Play(Sound.Others.NotSwap);
				// Swaps back with undo off, so the reverse move triggers no match check and uses
				// no move.
				StartCoroutine(Swap(tileB, tileA, false));
			}
			else
			{
				OnMoveUsed();
			}
		}
	}

	public Tile GetTile (Vector2 pos)
	{
		// The last element is the top layer.
		return allTiles.ContainsKey(pos) ? allTiles[pos][allTiles[pos].Count - 1] : null;
	}

	public List<Tile> GetTiles (Vector2 pos)
	{
		return allTiles.ContainsKey(pos) ? allTiles[pos] : null;
	}

	/// <summary>
	/// Passes the top tile of every cell to the predicate, including null for empty cells, so
	/// callers' predicates test for null.
	/// </summary>
	public List<Tile> GetCoverTiles (Predicate<Tile> take)
	{
		List<Tile> tiles = new List<Tile>();

		for (int r = 0; r < numRow; r++)
		{
			for (int c = 0; c < numCol; c++)
			{
				Vector2 pos = new Vector2(c, r);
				Tile tile = GetTile(pos);

				if (take(tile))
				{
					tiles.Add(tile);
				}
			}
		}

		return tiles;
	}

	public List<Tile> GetAllTiles ()
	{
		List<Tile> all = new List<Tile>();

		foreach (List<Tile> ss in allTiles.Values)
		{
			all.AddRange(ss);
		}

		return all;
	}

	/// <summary>
	/// sortingOrder is an offset from the top of the stack: 0 appends, and -1 inserts just under
	/// the current top. Any ice in the cell forces -1 so the ice stays on top. For a stack
	/// [backplane, matched], inserting with -1 gives [backplane, special, matched], so the special
	/// tile appears once the matched tile is removed.
	/// </summary>
	private void AddTile2Position (Tile tile, Vector2 position, int sortingOrder = 0)
	{
		tile.position = position;
		List<Tile> tiles = GetTiles(position) ?? new List<Tile>();
		Tile iceTile = tiles.Find(x => Utils.IsIceTile(x));

		if (iceTile != null)
		{
			sortingOrder = -1;
		}

		sortingOrder = Mathf.Max(0, tiles.Count + sortingOrder);
		tiles.Insert(sortingOrder, tile);
		allTiles[position] = tiles;
	}

	private void RemoveTile (Tile tile)
	{
		if (Utils.IsBackplaneTile(tile))
		{
			Backplane backplane = (Backplane)tile;
			backplane.transform.SetParent(flyingRegion);
			backplane.Remove();

			// Only a layer whose backplaneType is 0 counts, and only when the first mission is the
			// backplane mission.
			if (backplane.backplaneType == 0 && missions[0].missionType == Mission.Type.Backplane)
			{
				missions[0].Current++;
			}
		}
		else if (tile != null)
		{
			Instantiate(MonoUtils.instance.GetExplosion(tile.type), tile.transform.position, Quaternion.identity);
			tile.Destroy();
		}
	}

	/// <summary>
	/// Removes the top layer, or the given index, and drops the key when the stack empties.
	/// </summary>
	private void RemoveTileFromAll (Vector2 position, int? index = null)
	{
		List<Tile> tiles = GetTiles(position);

		if (tiles != null)
		{
			int idx = index == null ? tiles.Count - 1 : index.Value;
			Tile tile = tiles[idx];
			tiles.Remove(tile);

			if (tiles.Count == 0)
			{
				allTiles.Remove(position);
			}
			else
			{
				allTiles[position] = tiles;
			}
		}
	}

	/// <summary>
	/// Looks the tile up by reference at its recorded position and does nothing if it is not in
	/// that stack.
	/// </summary>
	private void RemoveTileFromAll (Tile tile)
	{
		List<Tile> tiles = GetTiles(tile.position);
		int index = tiles.IndexOf(tile);

		if (index != -1)
		{
			RemoveTileFromAll(tile.position, index);
		}
	}

	private Tile RemoveBackplane (Vector2 position)
	{
		List<Tile> tiles = GetTiles(position);

		if (tiles != null)
		{
			Backplane backplane = (Backplane)GetBackplane(tiles);

			if (backplane == null)
			{
				return null;
			}
				
			RemoveTileFromAll(backplane);
			return backplane;
		}

		return null;
	}

	/// <summary>
	/// The last backplane in the stack is the most recently added layer.
	/// </summary>
	private Tile GetBackplane (List<Tile> stack)
	{
		List<Tile> ss = stack.FindAll(x => Utils.IsBackplaneTile(x));

		if (ss.Count == 0)
		{
			return null;
		}

		return ss[ss.Count - 1];
	}

	private void CreateSpecialTile (List<Tile> match, bool isHorizontal)
	{
		// The special tile goes where the player swapped if that tile is in the run; otherwise it
		// goes in the middle. A run of five at indexes 0–4 uses index 2.
		List<Tile> copy = match.Intersect(swappingTiles).ToList();
		Tile tile = null;

		if (copy.Count == 0)
		{
			int index = match.Count / 2;
			tile = match[index];
		}
		else
		{
			tile = copy[0];
		}

		if (Utils.IsThunderTile(tile) || Utils.IsLavaTile(tile) || Utils.IsFireTile(tile))
		{
			return;
		}

		List<Tile> stack = GetTiles(tile.position);

		// A fire already placed under this tile means another pass has claimed it. This happens
		// when the column pass revisits a tile whose row pass created a fire.
		if (stack.Count >= 2)
		{
			Tile under = stack[stack.Count - 2];

			if (Utils.IsFireTile(under))
			{
				return;
			}
		}

		// Five or more give lava and exactly four give a thunder. A run of three gives fire only
		// when the chosen tile also sits in a three-run across the other axis, which covers L and
		// T shapes. All are inserted under the matched tile.
		if (match.Count >= 5)
		{
			Tile lava = SpawnItem("e", tile.position, -1);
			GrowTile(lava);
		}
		else if (match.Count == 4)
		{
			int type = (int)tile.type;
			Tile thunder = SpawnItem("t" + type + (isHorizontal ? "1" : "0"), tile.position, -1);
			GrowTile(thunder);
		}
		else
		{
			int y = (int)tile.position.y;
			int x = (int)tile.position.x;
			List<List<Tile>> matches = isHorizontal ? FindMatch(TileUtils.GetPositionsInCol(x)) : FindMatch(TileUtils.GetPositionsInRow(y));

			foreach (List<Tile> m in matches)
			{
				if (m.Contains(tile) && m.Count == 3)
				{
					int type = (int)tile.type;
					SpawnItem("f" + type, tile.position, -1);
					break;
				}
			}
		}
	}

	private void GrowTile (Tile tile)
	{
		tile.transform.localScale = Vector3.zero;
		iTween.ScaleTo(tile.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.1f));
	}

	/// <summary>
	/// Returns the run plus every tile blasted by thunders and fires inside it, and records which
	/// kinds went off so CheckMatch can pick sounds and delay.
	/// </summary>
	private List<Tile> MatchSpecialTile (List<Tile> match, bool isHorizontal)
	{
		List<Tile> result = new List<Tile>();
		result.AddRange(match);

		List<Tile> thunders = match.FindAll(x => Utils.IsThunderTile(x));
		hasThunderExplode |= thunders.Count > 0;

		foreach (Tile tile in thunders)
		{
			List<Tile> results = GetTilesExplodedByThunder((Thunder)tile);
			result.AddRange(results);
		}

		List<Tile> fires = match.FindAll(x => Utils.IsFireTile(x));
		hasFireExplode |= fires.Count > 0;

		foreach (Tile tile in fires)
		{
			List<Tile> results = GetTilesExplodedByFire(tile);
			result.AddRange(results);
		}

		return result;
	}

	/// <summary>
	/// A horizontal thunder clears its row and a vertical one its column, limited to tiles that can
	/// be exploded. Any other thunder hit is chained through the same call.
	/// </summary>
	private List<Tile> GetTilesExplodedByThunder (Thunder thunderTile)
	{
		List<Tile> results = new List<Tile>();
		List<Tile> tiles = thunderTile.isHorizontal ? TileUtils.GetTilesInRow((int)thunderTile.position.y) : TileUtils.GetTilesInCol((int)thunderTile.position.x);
		tiles = tiles.FindAll(x => Utils.CanBeExploded(x));

		thunderTile.Explode(tiles[0], tiles[tiles.Count - 1]);
		thunderTile.hasThunder = false;
		results.AddRange(tiles);

		List<Tile> thunders = tiles.FindAll(x => Utils.IsThunderTile(x) && x != thunderTile);

		foreach (Tile tile in thunders)
		{
			results.AddRange(GetTilesExplodedByThunder((Thunder)tile));
		}

		return results;
	}

	private List<Tile> GetTilesExplodedByFire (Tile fireTile)
	{
		return TileUtils.GetAroundTiles(fireTile.position, 1).FindAll(x => Utils.CanBeExploded(x));
	}

	/// <summary>
	/// Scans rows and then columns, creating special tiles as runs are found. Tiles already marked
	/// for destruction are dropped, and Distinct merges crossing runs.
	/// </summary>
	private List<Tile> FindMatch ()
	{
		List<Tile> removes = new List<Tile>();

		for (int i = 0; i < numRow; i++)
		{
			List<List<Tile>> matches = FindMatch(TileUtils.GetPositionsInRow(i));

			foreach (List<Tile> match in matches)
			{
				CreateSpecialTile(match, true);
				List<Tile> results = MatchSpecialTile(match, true);
				removes.AddRange(results.FindAll(x => x.status == Tile.Status.Normal));
			}
		}

		for (int i = 0; i < numCol; i++)
		{
			List<List<Tile>> matches = FindMatch(TileUtils.GetPositionsInCol(i));

			foreach (List<Tile> match in matches)
			{
				CreateSpecialTile(match, false);
				List<Tile> results = MatchSpecialTile(match, false);
				removes.AddRange(results.FindAll(x => x.status == Tile.Status.Normal));
			}
		}

		swappingTiles.Clear();
		return removes.Distinct().ToList();
	}

	/// <summary>
	/// Collects runs of three or more equal colours along the positions. The first cell is taken as
	/// is; later cells join only if they can be matched. For colours B A A A, the run is cut at the
	/// second cell and restarts there, then reaches 3 on the last cell and is saved.
	/// </summary>
	private List<List<Tile>> FindMatch (List<Vector2> positions)
	{
		int count = 1;
		List<List<Tile>> matches = new List<List<Tile>>();
		List<Tile> match = new List<Tile>();
		match.Add(GetTile(positions[0]));

		for (int i = 1; i < positions.Count; i++)
		{
			Tile prev = GetTile(positions[i - 1]);
			Tile current = GetTile(positions[i]);

			if (prev == null || current == null || current.type != prev.type)
			{
				if (count >= 3)
				{
					matches.Add(match);
				}
					
				match = new List<Tile>();
				count = 0;
			}

			if (Utils.CanTileBeMatched(current))
			{
				count++;
				match.Add(current);
			}

			if (count >= 3 && i == positions.Count - 1)
			{
				matches.Add(match);
			}
		}

		return matches;
	}

	private bool FindAvailableMove ()
	{
		// A lava next to any tile it can swap with is a valid move on its own.
		if (lavas.Count > 0)
		{
			foreach (Tile lava in lavas)
			{
				List<Tile> around4Tiles = TileUtils.GetAround4Tiles(lava.position);
				around4Tiles = around4Tiles.FindAll(x => x != null);

				foreach (Tile tile in around4Tiles)
				{
					if (Utils.CanBeSwapped(lava, tile))
					{
						swappableTile = lava;
						return true;
					}
				}
			}
		}

		for (int i = 0; i < numRow; i++)
		{
			if (CheckAvailableMove(TileUtils.GetPositionsInRow(i)))
			{
				return true;
			}
		}

		for (int i = 0; i < numCol; i++)
		{
			if (CheckAvailableMove(TileUtils.GetPositionsInCol(i)))
			{
				return true;
			}
		}

		return false;
	}

	private bool CheckAvailableMove (List<Vector2> positions)
	{
		for (int i = 0; i < positions.Count; i++)
		{
			Tile prev1 = i >= 1 ? GetTile(positions[i - 1]) : null;
			Tile prev2 = i >= 2 ? GetTile(positions[i - 2]) : null;
			Tile current = GetTile(positions[i]);

			if (!Utils.CanTileBeMatched(current))
			{
				continue;
			}

			// Looks for a pair of equal matchable colours, either adjacent or one cell apart, and
			// asks whether a third tile of that colour can be swapped in.
			if (prev1 != null && current.type == prev1.type && CheckAvailableMove(prev1, current))
			{
				return true;
			}

			if (prev2 != null && current.type == prev2.type && CheckAvailableMove(prev2, current))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// For an adjacent pair, the cell beyond each end is tried against the cell past it and the
	/// cells to either side. For A(2,0) and B(3,0), (4,0) is paired with (5,0), (4,1) and (4,-1),
	/// and (1,0) with (0,0), (1,1) and (1,-1). For a gapped pair, the gap is paired with the cells
	/// beside it.
	/// </summary>
	private bool CheckAvailableMove (Tile tileA, Tile tileB)
	{
		Vector2 dir = tileB.position - tileA.position;
		Vector2 vertical = dir.normalized == Vector2.up ? Vector2.right : Vector2.up;
		float distance = dir.magnitude;
		List<Vector2[]> rotations = new List<Vector2[]>();

		if (distance == 1)
		{
			Vector2 checkA = tileB.position + dir;
			Vector2 checkB = tileA.position - dir;
			rotations.Add(new Vector2[2]{ checkA, checkA + dir });
			rotations.Add(new Vector2[2]{ checkA, checkA + vertical });
			rotations.Add(new Vector2[2]{ checkA, checkA - vertical });
			rotations.Add(new Vector2[2]{ checkB, checkB - dir });
			rotations.Add(new Vector2[2]{ checkB, checkB + vertical });
			rotations.Add(new Vector2[2]{ checkB, checkB - vertical });
		}
		else if (distance == 2)
		{
			Vector2 middle = (tileA.position + tileB.position) / 2;
			rotations.Add(new Vector2[2]{ middle, middle + vertical });
			rotations.Add(new Vector2[2]{ middle, middle - vertical });
		}

		foreach (Vector2[] check in rotations)
		{
			if (!Utils.CanBeSwapped(GetTile(check[0]), GetTile(check[1])))
			{
				continue;
			}

			if (tileA.type == GetTile(check[1]).type)
			{
				// Remembers the two cells to swap so ShakeTiles can hint them.
				swappableTiles = TileUtils.GetTiles(check.ToList());
				return true;
			}
		}

		return false;
	}

	public void OnDrawGizmos ()
	{
		Gizmos.color = Color.blue;
	}

	private void OnMissionComplete (Mission mission)
	{
		List<Mission> ms = missions.FindAll(x => x.isCompleted);

		// Set only when every mission reports itself completed.
		if (ms.Count == missions.Count)
		{
			missionComplete = true;
		}
	}

	private IEnumerator ReplaceTileByThunder (Tile selectedTile)
	{
		// The 0.6 s wait matches the bonus marker's flight to the tile.
		yield return new WaitForSeconds(0.6f);

		RemoveTileFromAll(selectedTile);
		int type = (int)selectedTile.type;
		Tile tile = SpawnItem("t" + type + UnityEngine.Random.Range(0, 2), selectedTile.position);
		selectedTile.Destroy();
		GrowTile(tile);
	}

	/// <summary>
	/// Turns each leftover move, or 5 seconds of time per step, into a thunder on a random normal
	/// tile. hasThunder keeps a tile from being picked twice. It then detonates one thunder or fire
	/// with a refill; that cycle's OnNoMatch sees the spent limit and restarts this coroutine. Only
	/// when no special tile is left are score and missions judged.
	/// </summary>
	public IEnumerator OnLevelComplete ()
	{
		isBusy = true;
		bool hasMove = false;

		if ((limitType == LimitType.Move && numMove.Number > 0) || (limitType == LimitType.Time && timer.timeValue > 0))
		{
			finalTry.SetTrigger("fade_in_out");
		}

		while ((limitType == LimitType.Move && numMove.Number > 0) || (limitType == LimitType.Time && timer.timeValue > 0))
		{
			hasMove = true;
			GameObject bonusMove = Instantiate(MonoUtils.instance.bonusMove, numMove.transform.position, Quaternion.identity);
			Tile[] tiles = GetCoverTiles(x => x != null && Utils.IsNormalTile(x) && !x.hasThunder).ToArray();

			if (tiles.Length == 0)
			{
				break;
			}

			Tile selectTile = CUtils.GetRandom(tiles);
			selectTile.hasThunder = true;
			StartCoroutine(ReplaceTileByThunder(selectTile));
			iTween.MoveTo(bonusMove, selectTile.transform.position, 0.6f);

			if (limitType == LimitType.Move)
			{
				numMove.Number--;
			}
			else
			{
				timer.SetTime(timer.timeValue - 5);
			}

			yield return new WaitForSeconds(0.2f);
		}

		yield return new WaitForSeconds(hasMove ? 1.5f : 0.2f);

		List<Tile> thunders = GetCoverTiles(x => x != null && Utils.IsThunderTile(x));
		List<Tile> fires = GetCoverTiles(x => x != null && Utils.IsFireTile(x));

		if (thunders.Count > 0)
		{
			List<Tile> results = GetTilesExplodedByThunder((Thunder)thunders[0]);
			Sound.instance.Play(Sound.Others.Thunder);
			RemoveTiles(results.Distinct().ToList(), 0, true);
		}
		else if (fires.Count > 0)
		{
			List<Tile> results = GetTilesExplodedByFire(fires[0]);
			Sound.instance.Play(Sound.Others.Bomb);
			RemoveTiles(results.Distinct().ToList(), 0, true);
		}
		else
		{
			// The score target is read again here, so it reflects all bonus points earned.
			int targetScore = int.Parse(GameState.LoadedLevelNode["points"].Value.Trim());
			scoreComplete = score.Number >= targetScore;

			if (scoreComplete && missionComplete)
			{
				ShowEndLevel();
			}
			else
			{
				ShowBuyMove();
			}
		}
	}

	private void ShowEndLevel ()
	{
		EndLevelDialog dialog = (EndLevelDialog)DialogController.instance.GetDialog(DialogType.EndLevel);
		int star = progress.MaxReachTarget();
		int level = LevelController.GetCurrentLevel();
		dialog.SetInfo(level, star, missionComplete, scoreComplete, missions);
		DialogController.instance.ShowDialog(dialog, DialogShow.REPLACE_CURRENT);

		if (scoreComplete && missionComplete)
		{
			Sound.instance.Play(Sound.Others.Complete);
		}
		else
		{
			Sound.instance.Play(Sound.Others.Fail);
		}
	}

	private void ShowBuyMove ()
	{
		Action onGiveUpAct = () => {
			ShowEndLevel();
		};
		BuyMoveDialog buyMoveDialog = (BuyMoveDialog)DialogController.instance.GetDialog(DialogType.BuyMoves);
		buyMoveDialog.UpdateInfo(limitType);
		Action onPlayOnAct = () =>
		{
			// Playing on costs 5 of the balance and grants 5 moves or 30 seconds. OnNoMatch then
			// resumes normal play, with a hint or a reshuffle. Without enough balance the shop is
			// stacked over the dialog.
			if (CurrencyController.GetBalance() >= 5)
			{

				Action onBuyMoveAct = () =>
				{
					CurrencyController.DebitBalance(5);
					isBusy = false;

					if (limitType == LimitType.Move)
					{
						numMove.Number = 5;
					}
					else
					{
						timer.SetTime(30);
						timer.Run();
					}

					OnNoMatch();
				};
				DialogController.instance.ShowYesNoDialog(string.Empty,
					limitType == LimitType.Move ? "Buy 5 moves with 5 rubies!" : "Buy more 30 seconds with 5 rubies!",
					onBuyMoveAct,
					onGiveUpAct,
					DialogShow.REPLACE_CURRENT);
			}
			else
			{
				DialogController.instance.ShowDialog(DialogType.Shop, DialogShow.STACK);
			}
		};
		buyMoveDialog.onGiveUp = onGiveUpAct;
		buyMoveDialog.onPlayOn = onPlayOnAct;
		DialogController.instance.ShowDialog(buyMoveDialog, DialogShow.REPLACE_CURRENT);
	}

	private void PlusScore (List<Tile> tiles)
	{
		// The per-tile value grows with the clear size: n = count − 2, clamped to 1..9, times 10.
		// Three tiles score 3 × 10 = 30, five score 5 × 30 = 150, and twelve reach the cap at 12 ×
		// 90 = 1080.
		int n = Mathf.Clamp(tiles.Count - 3 + 1, 1, 9);
		int oneTileScore = n * 10;
		ShowScore(tiles, tiles.Count * oneTileScore);
		OnScoreChanged(tiles.Count * oneTileScore);
	}

	private void ShowScore (List<Tile> tiles, int score)
	{
		// Positions are copied now because the tiles are destroyed 0.2 s later, before the popup
		// appears at 0.35 s.
		List<Vector3> positions = tiles.Select(x => x.transform.position).ToList();
		Vector3 centerPos = Vector3.zero;

		Timer.Schedule(this, 0.35f, () => {
			foreach (Vector3 pos in positions)
			{
				centerPos += pos;
			}

			centerPos /= positions.Count;
			CScore go = Instantiate(MonoUtils.instance.score, centerPos + Vector3.up * 0.3f, Quaternion.identity);
			go.transform.SetParent(scoreRegion);
			go.transform.localScale = Vector3.one;
			go.UpdateColor((int)tiles[0].type);
			go.transform.GetChild(0).GetComponent<Text>().text = score.ToString();
		});
	}

	private void OnScoreChanged (int value)
	{
		score.Number += value;
		progress.Current += value;
	}

	private void OnMoveUsed ()
	{
		if (limitType == LimitType.Move && numMove.Number > 0)
		{
			numMove.Number--;
		}

		// Reaching zero moves ends play through OnReachLimit.
		if (limitType == LimitType.Move && numMove.Number == 0)
		{
			OnReachLimit();
		}
	}

	private void OnReachLimit ()
	{
		// Acts only when the board is idle. During a cascade, that cascade's own OnNoMatch sees
		// the spent limit.
		if (IsInteractable())
		{
			CheckMatch();
		}
	}

	private void OnMovingComplete (Tile tile)
	{
	}

	private IEnumerator ExplodeLava (Tile lava, Tile theOther)
	{
		isBusy = true;
		// The targets are the top tiles matching the other tile's colour, captured before any
		// removal. Tiles already destroyed by earlier blasts in the sequence are skipped.
		List<Tile> explodeTiles = GetCoverTiles(x => x != null && x.type == theOther.type);
		lavas.Remove(lava);
		RemoveTiles(CUtils.ToList<Tile>(lava), 0, false);

		foreach (Tile explodeTile in explodeTiles)
		{
			if (!Utils.IsAlive(explodeTile))
			{
				continue;
			}
				
			Sound.instance.Play(Sound.Others.Lightning);
			Instantiate(MonoUtils.instance.lightning, explodeTile.transform.position, Quaternion.identity);
			yield return new WaitForSeconds(0.15f);
			// Each target is removed without a refill. The single UpdateRegion at the end refills
			// the board once.
			RemoveTiles(CUtils.ToList<Tile>(explodeTile), 0, false);
		}

		yield return new WaitForSeconds(0.5f);
		UpdateRegion();
	}

	private void OnNoMatch ()
	{
		int targetScore = int.Parse(GameState.LoadedLevelNode["points"].Value.Trim());
		scoreComplete = score.Number >= targetScore;
		
		// The level ends when both goals are met or the move or time limit reads zero. Otherwise a
		// fresh showID cancels older hints and a new hint or reshuffle is set up.
		if ((missionComplete && scoreComplete) ||
		    ((limitType == LimitType.Move && numMove.Number == 0) || (limitType == LimitType.Time && timer.timeValue == 0)))
		{
			StartCoroutine(OnLevelComplete());
		}
		else
		{
			showID = CUtils.GetCurrentTime();
			swappableTile = null;
			swappableTiles = null;

			if (FindAvailableMove())
			{
				StartCoroutine(ShowMatch(showID));
			}
			else
			{
				// With no valid move the board stays busy while the normal tiles shrink over 1 s.
				// ReplaceTiles then recolours them.
				isBusy = true;
				noFindMatch.SetTrigger("fade_in_out");

				Timer.Schedule(this, 0.5f, () => {
					replaceTiles = GetAllTiles().FindAll(x => Utils.IsNormalTile(x));

					foreach (Tile tile in replaceTiles)
					{
						iTween.ScaleTo(tile.gameObject, iTween.Hash("scale", Vector3.zero, "time", 1f));
					}

					Timer.Schedule(this, 1.2f, ReplaceTiles);
				});
			}
		}
	}

	private IEnumerator ShowMatch (double id)
	{
		// The hint appears after 4 s, and only if no newer OnNoMatch has run and the board is
		// idle.
		yield return new WaitForSeconds(4);

		if (showID != id || !IsInteractable())
		{
			yield break;
		}

		ShakeTiles(true);
	}

	private void ShakeTiles (bool on)
	{
		if (swappableTile != null)
		{
			swappableTile.GetComponent<Animator>().SetBool("shake", on);
		}
		else if (swappableTiles != null && swappableTiles.Count >= 2 && swappableTiles[0] != null && swappableTiles[1] != null)
		{
			swappableTiles[0].GetComponent<Animator>().SetBool("shake", on);
			swappableTiles[1].GetComponent<Animator>().SetBool("shake", on);
		}
	}

	private void ChangeColor (Tile tile, bool on)
	{
		tile.GetComponent<Animator>().SetBool("change_color", on);
	}

	private void ReplaceTiles ()
	{
		for (int i = 0; i < replaceTiles.Count; i++)
		{
			Tile tile = replaceTiles[i];

			// Special tiles keep their colour. Reshuffled colours skip the no-run check used on
			// load, so matches created here are cleared by the CheckMatch in OnReplaceComplete.
			if (Utils.IsNormalTile(tile) && !Utils.IsSpecialTile(tile))
			{
				int t = UnityEngine.Random.Range(0, randomMaxType);
				t = (t + randomPlus) % MAX_NORMAL_TILE;
				((NormalTile)tile).SetType(t);
			}

			tile.transform.localScale = Vector3.zero;
			iTween.ScaleTo(tile.gameObject, iTween.Hash("scale", Vector3.one, "time", 1, "easetype", iTween.EaseType.easeOutElastic));
		}

		Timer.Schedule(this, 1.2f, OnReplaceComplete);
	}

	private void OnReplaceComplete ()
	{
		isBusy = false;
		CheckMatch();
	}
}
