/*
 * Lays out a level path from a string of symbol characters, drawing every piece from a pool of
 * prefab instances built once. generateScenarioAll swaps prefab references from a name-keyed
 * dictionary, fills the pool, picks the offset set for the current orientation, then builds the
 * intro line followed by a generated one. buildScenario walks a string, places pooled objects
 * through createObject, and moves tilePos by the active offsets; a corner character flips
 * orientation for everything after it. Every object from one build shares curID as its line id.
 * That id and the running Game.obj.tileNum later let other code find, clear or remove pieces by
 * line or by step number.
 */
using UnityEngine;
using System.Collections.Generic;

public class Scenario : MonoBehaviour {

	//basic settings
	public static Scenario obj;
	/// <summary>
	/// Minimum character count that generateScenario's random loop must reach before it stops
	/// adding combos.
	/// </summary>
	public int stepsToGen = 10;
	/// <summary>
	/// Line id stamped on every object placed by the current buildScenario call; it is incremented
	/// after each build.
	/// </summary>
	public int curID;
	private Vector3 tileRot;
	/// <summary>
	/// Running local position for the next piece. It starts at this object's position and advances
	/// across builds, so each new line continues where the last one ended.
	/// </summary>
	private Vector3 tilePos;
	public float tileRotZ = 26.5653f;

	//space values
	[Header("Space Values")]
	public float xOffset = 0.559f;
	public float yOffset = 0;
	public float zOffset = -0.0001f;
	public float xUpOffset = -0.2097f;
	public float yUpOffset = 0.4192f;
	public float xOffExtra = 0.2f;
	public float yOffExtra = 0;

	//space values2
	[Header("Inverted Space Values")]
	public float xOffset2 = -0.3355f;
	public float yOffset2 = -0.447f;
	public float zOffset2 = -0.0001f;
	public float xUpOffset2 = -0.2097f;
	public float yUpOffset2 = 0.4192f;
	public float xOffExtra2 = -0.0835f;
	public float yOffExtra2 = -0.112f;

	//tile falling values
	[Header("Tile Falling Values")]
	public float fallTime = 0.5f;
	public float fallDistPerc = 10;

	//enemy space value 
	[Header("Enemy Space Values")]
	public float xOffsetEnemy = -0.3f;
	public float yOffsetEnemy = 0.6f;

	//orientation
	public bool isInverse;
	public bool isCorner;

	/// <summary>
	/// The offset set in use, copied from one of the two inspector sets by checkOrientation. Every
	/// step in buildScenario reads these, except the enemy offsets, which are shared by both
	/// orientations.
	/// </summary>
	private float inxOffset = 0.559f;
	private float inyOffset = 0;
	private float inzOffset = -0.0001f;
	private float inxUpOffset = -0.2097f;
	private float inyUpOffset = 0.4192f;
	private float inxOffExtra = 0.2f;
	private float inyOffExtra = 0;

	//input string
	[Header("Input String")]
	public bool randomGeneration = true;
	/// <summary>
	/// A fixed layout, used only when randomGeneration is false. Any character matching none of the
	/// symbol fields below is skipped, with no object and no movement.
	/// </summary>
	public string inputString = "-----/------x";
	/// <summary>
	/// Inserted before and after each random combo.
	/// </summary>
	public string reliefStr = "-";
    public string introString = "-------";
	public char floorChr = '-';
	public char cornerChr = 'x';
	public char stairsChr = '/';
	public char damageChr = '#';
	public char holeChr = ' ';
	public char overChr = '^';
	public char coin1Chr = 'c';
	public char bottomChr = '_';
	public char enemy1Chr = 'e';
	public char trap1Chr = 't';
    /// <summary>
    /// Must not be empty when randomGeneration is on, since generateScenario indexes into it.
    /// </summary>
    public List<string> tilesCombosList;

	//scenario items
	[Header("Scenario items")]
	public GameObject bg;
	public Camera mainCamera;
    public Transform floor;
	public Transform floorB;
	public Transform corner;
	public Transform cornerB;
	public Transform stairs;
	public Transform stairsB;
	public Transform damage;
	public Transform damageB;
	public Transform hole;
	public Transform holeB;
	public Transform over;
	public Transform overB;
	public Transform coin1;
	public Transform coin1B;
	public Transform bottom;
	public Transform bottomB;
	/// <summary>
	/// Parent of every placed piece, found by name in Start. createObject needs it, so a scene
	/// without an object named Tiles fails at the first placement.
	/// </summary>
	private GameObject father;

	//enemy items
	[Header("Enemy items")]
	public Transform enemy1;
	public Transform enemy1B;
	public Transform enemy2;
	public Transform enemy2B;
	public Transform trap1;
	public Transform trap1B;

	//pool info
	[Header("Pool info")]
	public int totTilesDef = 45;
	private int totTiles = 45;
	public int totCornersDef = 10;
	private int totCorners = 10;
	public int totStairsDef = 10;
	private int totStairs = 10;
	public int totTopsDef = 10;
	private int totTops = 10;
	public int totHolesDef = 10;
	private int totHoles = 10;
	public int totDamagesDef = 10;
	private int totDamages = 10;
	public int totEnemiesDef = 10;
	private int totEnemies = 10;
	public int totTrapsDef = 10;
	private int totTraps = 10;
	public int totCoinsDef = 10;
	private int totCoins = 10;
	/// <summary>
	/// The whole pool. A piece is free while its GameObject is inactive, and deactivating it
	/// returns it to the pool.
	/// </summary>
	public List<Transform> tilesList;
	/// <summary>
	/// Every object placed by createObject, in placement order, so clearColliders can later clear
	/// older ones.
	/// </summary>
	public List<Transform> beforeCornerList;
  	
	void Awake () 
	{
        // Static access point used by other code; OnDestroy clears it.
        obj = this;
    }
	
	void Start ()
	{
        // The pool lists are created here, so Start must run before generateScenarioAll calls
        // fillList.
        tilesList = new List<Transform>();
		totTiles = totTilesDef;
		totCorners = totCornersDef;
		totStairs = totStairsDef;
		totTops = totTopsDef;
		totHoles = totHolesDef;
		totDamages = totDamagesDef;
		totEnemies = totEnemiesDef;
		totTraps = totTrapsDef;
		totCoins =totCoinsDef;
        beforeCornerList = new List<Transform> ();
		father = GameObject.Find ("Tiles");
		tilePos = gameObject.transform.position;
		tileRot = new Vector3(0, 0, tileRotZ);
	}

    /// <summary>
    /// Each key is optional; a missing key keeps the prefab assigned in the inspector. The swaps
    /// must happen before fillList, because the pool clones whatever references are set at that
    /// point.
    /// </summary>
    public void generateScenarioAll(Dictionary<string,GameObject> _elementsDic)
    {
        if(_elementsDic.ContainsKey("Bg1"))
        {
            // The replacement background takes the old one's position and rotation and is parented
            // to the camera.
            bg.SetActive(false);
            GameObject newBg = _elementsDic["Bg1"];
            newBg.SetActive(true);
            newBg.transform.position = bg.transform.position;
            newBg.transform.rotation = bg.transform.rotation;
            newBg.transform.SetParent(mainCamera.transform);
        }

        if(_elementsDic.ContainsKey("CoinA"))
		{
			coin1 = _elementsDic["CoinA"].transform;
		}

		if(_elementsDic.ContainsKey("CoinB"))
		{
			coin1B = _elementsDic["CoinB"].transform;
		}

		if(_elementsDic.ContainsKey("Enemy1A"))
		{
			enemy1 = _elementsDic["Enemy1A"].transform;
		}

		if(_elementsDic.ContainsKey("Enemy1B"))
		{
			enemy1B = _elementsDic["Enemy1B"].transform;
		}

		if(_elementsDic.ContainsKey("Enemy2A"))
		{
			enemy2 = _elementsDic["Enemy2A"].transform;
		}

		if(_elementsDic.ContainsKey("Enemy2B"))
		{
			enemy2B = _elementsDic["Enemy2B"].transform;
		}

		if(_elementsDic.ContainsKey("Obstacle1A"))
		{
			trap1 = _elementsDic["Obstacle1A"].transform;
		}

		if(_elementsDic.ContainsKey("Obstacle1B"))
		{
			trap1B = _elementsDic["Obstacle1B"].transform;
		}
		     
        if(_elementsDic.ContainsKey("TileA"))
        {
            floor = _elementsDic["TileA"].transform;
        }

        if(_elementsDic.ContainsKey("TileB"))
        {
            floorB = _elementsDic["TileB"].transform;
        }

        if(_elementsDic.ContainsKey("TileABottom"))
        {
            bottom = _elementsDic["TileABottom"].transform;
        }

        if(_elementsDic.ContainsKey("TileBBottom"))
        {
            bottomB = _elementsDic["TileBBottom"].transform;
        }

        if(_elementsDic.ContainsKey("TileATop"))
        {
            over = _elementsDic["TileATop"].transform;
        }

        if(_elementsDic.ContainsKey("TileBTop"))
        {
            overB = _elementsDic["TileBTop"].transform;
        }

        if(_elementsDic.ContainsKey("TileADamage"))
        {
            damage = _elementsDic["TileADamage"].transform;
        }

        if(_elementsDic.ContainsKey("TileBDamage"))
        {
            damageB = _elementsDic["TileBDamage"].transform;
        }

        if(_elementsDic.ContainsKey("CornerA"))
        {
            corner = _elementsDic["CornerA"].transform;
        }
        
        if(_elementsDic.ContainsKey("CornerB"))
        {
            cornerB = _elementsDic["CornerB"].transform;
        }

        if(_elementsDic.ContainsKey("HoleA"))
        {
            hole = _elementsDic["HoleA"].transform;
        }

        if(_elementsDic.ContainsKey("HoleB"))
        {
            holeB = _elementsDic["HoleB"].transform;
        }

        if(_elementsDic.ContainsKey("StairsA"))
        {
            stairs = _elementsDic["StairsA"].transform;
        }

        if(_elementsDic.ContainsKey("StairsB"))
        {
            stairsB = _elementsDic["StairsB"].transform;
        }

        fillList ();
		// Loads the offsets for the current isInverse before any piece is placed.
		checkOrientation ();
        buildScenario(introString);
        generateScenario();
    }
    
    void OnDestroy()
    {
        tilesList = null;
        obj = null;
    }

    /// <summary>
    /// Clones each prefab into the pool, inactive. Every top and every stairs also adds a bottom
    /// pair, because '^' and '/' each place a bottom piece under them.
    /// </summary>
    void fillList()
	{
		for (int i = 0; i < totTiles; i++) 
		{
			Transform newTile = Instantiate(floorB);
			newTile.gameObject.SetActive (false);
			tilesList.Add(newTile);
			Transform newTile2 = Instantiate(floor);
			newTile2.gameObject.SetActive (false);
			tilesList.Add(newTile2);
		}
		for (int i = 0; i < totCorners; i++) 
		{
			Transform newTile = Instantiate(cornerB);
			newTile.gameObject.SetActive (false);
			tilesList.Add(newTile);
			Transform newTile2 = Instantiate(corner);
			newTile2.gameObject.SetActive (false);
			tilesList.Add(newTile2);
		}
		for (int i = 0; i < totDamages; i++) 
		{
			Transform newTile = Instantiate(damageB);
			newTile.gameObject.SetActive (false);
			tilesList.Add(newTile);
			Transform newTile2 = Instantiate(damage);
			newTile2.gameObject.SetActive (false);
			tilesList.Add(newTile2);
		}
		for (int i = 0; i < totHoles; i++) 
		{
			Transform newTile = Instantiate(holeB);
			newTile.gameObject.SetActive (false);
			tilesList.Add(newTile);
			Transform newTile2 = Instantiate(hole);
			newTile2.gameObject.SetActive (false);
			tilesList.Add(newTile2);
		}
		for (int i = 0; i < totEnemies; i++) 
		{
			Transform newTile = Instantiate(enemy1);
			newTile.gameObject.SetActive (false);
			tilesList.Add(newTile);
			Transform newTile2 = Instantiate(enemy1B);
			newTile2.gameObject.SetActive (false);
			tilesList.Add(newTile2);

			if (enemy2 != null)
			{
				Transform newTile3 = Instantiate(enemy2);
				newTile3.gameObject.SetActive (false);
				tilesList.Add(newTile3);
				Transform newTile4 = Instantiate(enemy2B);
				newTile4.gameObject.SetActive (false);
				tilesList.Add(newTile4);
				// The extra increment means each pass that includes the second enemy covers two
				// counts. With totEnemies = 10 this gives 5 passes of 4 clones, instead of 10
				// passes of 2, so the total is 20 either way.
				i++;
			}
		}
		for (int i = 0; i < totTraps; i++) 
		{
			Transform newTile = Instantiate(trap1);
			newTile.gameObject.SetActive (false);
			tilesList.Add(newTile);
			Transform newTile2 = Instantiate(trap1B);
			newTile2.gameObject.SetActive (false);
			tilesList.Add(newTile2);
		}
		for (int i = 0; i < totCoins; i++) 
		{
			Transform newTile = Instantiate(coin1);
			newTile.gameObject.SetActive (false);
			tilesList.Add(newTile);
			Transform newTile2 = Instantiate(coin1B);
			newTile2.gameObject.SetActive (false);
			tilesList.Add(newTile2);
		}
		for (int i = 0; i < totTops; i++) 
		{
			Transform newTile = Instantiate(overB);
			newTile.gameObject.SetActive (false);
			tilesList.Add(newTile);
			Transform newTile2 = Instantiate(over);
			newTile2.gameObject.SetActive (false);
			tilesList.Add(newTile2);
			Transform newTile3 = Instantiate(bottomB);
			newTile3.gameObject.SetActive (false);
			tilesList.Add(newTile3);
			Transform newTile4 = Instantiate(bottom);
			newTile4.gameObject.SetActive (false);
			tilesList.Add(newTile4);
		}
		for (int i = 0; i < totStairs; i++) 
		{
			Transform newTile = Instantiate(stairsB);
			newTile.gameObject.SetActive (false);
			tilesList.Add(newTile);
			Transform newTile2 = Instantiate(stairs);
			newTile2.gameObject.SetActive (false);
			tilesList.Add(newTile2);
			Transform newTile3 = Instantiate(bottomB);
			newTile3.gameObject.SetActive (false);
			tilesList.Add(newTile3);
			Transform newTile4 = Instantiate(bottom);
			newTile4.gameObject.SetActive (false);
			tilesList.Add(newTile4);
		}
	}

	void clearList(List<Transform> _list)
	{
		_list.Clear ();
	}


    /// <summary>
    /// Walks the list backwards so that removing an entry does not shift entries not yet visited.
    /// Inactive entries and entries from newer lines are skipped and left in the list. A corner on
    /// the given line itself is also kept, while older pieces have their collider cleared and are
    /// dropped from the list.
    /// </summary>
    public void clearColliders(int _lineId)
    {
            //removendo o collider anterior.
			for (int j = beforeCornerList.Count-1; j>=0; j--)
			{
                    if (beforeCornerList[j].gameObject.activeInHierarchy == false)
						continue;

					if (beforeCornerList[j].gameObject.GetComponent<Tile>().lineId > _lineId)
					continue;

					if ((beforeCornerList[j].gameObject.GetComponent<Tile>().type == Tile.Type.corner) && (beforeCornerList[j].gameObject.GetComponent<Tile>().lineId == _lineId))
						continue;

					beforeCornerList[j].gameObject.GetComponent<Tile>().clearCollider(true);

                    beforeCornerList.Remove(beforeCornerList[j]);
				
			}
    }

	/// <summary>
	/// Returns the first inactive instance whose Tile matches both the type and the isInverse flag.
	/// It returns null when every match is in use, and createObject then skips the piece.
	/// </summary>
	public Transform getPooledTile(Tile.Type _type, bool _isInverse)
	{
		for (int i = 0; i < tilesList.Count; i++) 
		{
			if (tilesList[i].gameObject.activeInHierarchy == true)
				continue;

            if (tilesList[i].GetComponent<Tile>().isInverse != _isInverse)
				continue;

			if (tilesList[i].GetComponent<Tile>().type != _type)
				continue;

			return tilesList[i];
		}
		return null;
	}

	/// <summary>
	/// Deactivating returns each piece of that line to the pool without touching beforeCornerList.
	/// </summary>
	public void removeTilesByLineID(int _lineId)
	{
		for (int i = 0; i < tilesList.Count; i++) 
		{
			if (tilesList[i].gameObject.activeInHierarchy == false)
				continue;

			if (tilesList[i].GetComponent<Tile>().lineId != _lineId)
				continue;

			tilesList[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Only floor, top and stairs pieces count as step tiles here. A bottom piece that shares a
	/// number with a top or stairs is never returned.
	/// </summary>
	public Transform getStepTileByNum(int _num)
	{
		for (int i = 0; i < tilesList.Count; i++) 
		{
			if (tilesList[i].gameObject.activeInHierarchy == false)
				continue;

			if (tilesList[i].GetComponent<Tile>().number != _num)
				continue;

			if ((tilesList[i].GetComponent<Tile>().type == Tile.Type.tile || 
				tilesList[i].GetComponent<Tile>().type == Tile.Type.top || 
				tilesList[i].GetComponent<Tile>().type == Tile.Type.stairs))
			{
				return tilesList[i];
			}
		}
		return null;
	}

	public void removeTilesByNum(int _num)
	{
		for (int i = 0; i < tilesList.Count; i++) 
		{
			if (tilesList[i].gameObject.activeInHierarchy == false)
				continue;

			if (tilesList[i].GetComponent<Tile>().number != _num)
				continue;

			// Removal is left to Tile.deleteTile instead of a plain deactivation.
			tilesList[i].GetComponent<Tile>().deleteTile();
		}
	}

	void checkOrientation()
	{
		if (isInverse)
		{
			inxOffset = xOffset2;
			inyOffset = yOffset2;
			inzOffset = zOffset2;
			inxUpOffset = xUpOffset2;
			inyUpOffset = yUpOffset2;
			inxOffExtra = xOffExtra2;
            inyOffExtra = yOffExtra2;
        }
		else
		{
			inxOffset = xOffset;
			inyOffset = yOffset;
			inzOffset = zOffset;
			inxUpOffset = xUpOffset;
			inyUpOffset = yUpOffset;
			inxOffExtra = xOffExtra;
            inyOffExtra = yOffExtra;
        } 
	}

	/// <summary>
	/// Called when a corner character is read, so every piece after the corner uses the other
	/// offset set and the other pooled variants.
	/// </summary>
	void changeOrientation()
	{
		isInverse = !isInverse;
		checkOrientation ();
	}

    /// <summary>
    /// In idle mode the string is used as given. Otherwise it must be non-empty, because Substring
    /// starts at Length - 1.
    /// </summary>
    string checkScenario(string _inputStr)
    {
        if (Game.obj.isGameIdle == true)
            return _inputStr;

        string tempStr = _inputStr.Substring(_inputStr.Length - 1);
        string cornerStr = "" + cornerChr;

        if (tempStr != cornerStr)
        {
            // Ensures each built line ends in a corner and so flips orientation. For example,
            // "-/-" becomes "-/-x", while "--x" is kept as it is.
            _inputStr = _inputStr + cornerStr;
        }

        return _inputStr;
    }

	public void buildScenario (string _inputStr)
	{
        _inputStr = checkScenario(_inputStr);

        // Each branch places its pieces at tilePos, undoes any temporary shift, then advances by
        // one step of the active offsets. For example, with the default offsets, "--" moves x by
        // 0.559 twice, 1.118 in total.
        foreach (char c in _inputStr) 
		{
			if (c == floorChr) 
			{
				createObject (c, tilePos);
				tilePos.x += inxOffset;
                tilePos.y += inyOffset;
                tilePos.z += inzOffset;
            } else if (c == holeChr) {
				createObject (holeChr, tilePos);

				// A hole adds the extra offsets to its step, leaving a wider gap before the next
				// piece.
				tilePos.x += inxOffset + inxOffExtra;
                tilePos.y += inyOffset + inyOffExtra;
                tilePos.z += inzOffset;
            } else if (c == damageChr) {
				createObject (c, tilePos);

				tilePos.x += inxOffset;
                tilePos.y += inyOffset;
                tilePos.z += inzOffset;
            } else if (c == enemy1Chr) {
				// Enemy, trap and coin characters each stand on a floor tile. The item is placed
				// at the fixed enemy offset, four z-steps in front, and then tilePos is restored
				// before advancing.
				createObject (floorChr, tilePos);

				tilePos.x += xOffsetEnemy;
				tilePos.y += yOffsetEnemy;
				tilePos.z += inzOffset * 4;
				createObject (enemy1Chr, tilePos);

				tilePos.x -= xOffsetEnemy;
				tilePos.y -= yOffsetEnemy;
				tilePos.z -= inzOffset * 4;
				tilePos.x += inxOffset;
                tilePos.y += inyOffset;
                tilePos.z += inzOffset;
            } else if (c == trap1Chr) {
				createObject (floorChr, tilePos);

				tilePos.x += xOffsetEnemy;
				tilePos.y += yOffsetEnemy;
				tilePos.z += inzOffset * 4;
				createObject (trap1Chr, tilePos);

				tilePos.x -= xOffsetEnemy;
				tilePos.y -= yOffsetEnemy;
				tilePos.z -= inzOffset * 4;
				tilePos.x += inxOffset;
                tilePos.y += inyOffset;
                tilePos.z += inzOffset;
            } else if (c == coin1Chr) {
				createObject (floorChr, tilePos);

				tilePos.x += xOffsetEnemy;
				tilePos.y += yOffsetEnemy;
				tilePos.z += inzOffset * 4;
				createObject (coin1Chr, tilePos);

				tilePos.x -= xOffsetEnemy;
				tilePos.y -= yOffsetEnemy;
				tilePos.z -= inzOffset * 4;
				tilePos.x += inxOffset;
                tilePos.y += inyOffset;
                tilePos.z += inzOffset;
            } else if (c == overChr) {
				createObject (bottomChr, tilePos);

				// The top sits one up offset above its bottom piece and two z-steps in front.
				tilePos.x += inxUpOffset;
                tilePos.y += inyUpOffset;
                tilePos.z += inzOffset*2;
                createObject (overChr, tilePos);

				tilePos.x -= inxUpOffset;
                tilePos.y -= inyUpOffset;
                tilePos.z -= inzOffset*2;
				tilePos.x += inxOffset;
                tilePos.y += inyOffset;
                tilePos.z += inzOffset;
            } else if (c == stairsChr) {
				// The bottom is placed one up offset below the current position and the stairs at
				// the position itself. The up offset is then subtracted again before the step, so
				// later pieces continue at the bottom's level.
				tilePos.x -= inxUpOffset;
                tilePos.y -= inyUpOffset;
                tilePos.z -= inzOffset;
                createObject (bottomChr, tilePos);

				tilePos.x += inxUpOffset;
                tilePos.y += inyUpOffset;
                tilePos.z += inzOffset;
                createObject (stairsChr, tilePos);

				tilePos.x -= inxUpOffset;
                tilePos.y -= inyUpOffset;
                tilePos.z -= inzOffset;
				tilePos.x += inxOffset;
                tilePos.y += inyOffset;
                tilePos.z += inzOffset;
            } else if (c == cornerChr) {
				// The flip happens before placing, so the corner itself uses the new orientation's
				// pooled variant and offsets.
				changeOrientation();
				createObject (cornerChr, tilePos);
				tilePos.x += inxOffset;
                tilePos.y += inyOffset;
                tilePos.z += inzOffset;
            }
		}
		// All pieces placed in this call share the old curID; the next build gets a new one.
		curID++;
	}

    public void generateScenario()
    {
        
		if (Game.obj.isGameIdle == true)
		{
			buildScenario(introString);
			return;
		}
        if (randomGeneration == false)
        {
            buildScenario(inputString);
            return;
        }
        string inputStr = string.Empty;
        int curIndex = 0;
        int tilesCount = 0;
        string curTile = string.Empty;
        
        do
        {
            // The relief string counts as one step whatever its length, while each combo counts
            // its full length. For example, stepsToGen = 10 with 4-character combos stops after
            // two combos (5, then 10), giving relief+combo+relief+combo+relief.
            inputStr = inputStr + reliefStr;
            tilesCount++;
            // UnityEngine.Random.Range with int bounds excludes the max, so any index in the list
            // can be drawn.
            curIndex = Random.Range(0, tilesCombosList.Count);
            curTile = tilesCombosList[curIndex];
            inputStr = inputStr + curTile;
            tilesCount = tilesCount + curTile.Length;
        }
        while(tilesCount < stepsToGen);
                   
        inputStr = inputStr + reliefStr;
        buildScenario(inputStr);
    }

    void createObject (char _obj, Vector3 _pos)
	{
		Transform obj = null;
        
		if (_obj == floorChr) 
		{
			obj = getPooledTile(Tile.Type.tile, isInverse);

        } else if (_obj == overChr) {
            obj = getPooledTile(Tile.Type.top, isInverse);
        }
		else if (_obj == holeChr)
        {
            obj = getPooledTile(Tile.Type.hole, isInverse);
        } else if (_obj == bottomChr) {
            obj = getPooledTile(Tile.Type.bottom, isInverse);
        }
		else if (_obj == stairsChr)
        {
            obj = getPooledTile(Tile.Type.stairs, isInverse);
        } else if (_obj == cornerChr) {
            obj = getPooledTile(Tile.Type.corner, isInverse);
        }
		else if (_obj == damageChr)
        {
            obj = getPooledTile(Tile.Type.damage, isInverse);
        } else if (_obj == enemy1Chr) {
            obj = getPooledTile(Tile.Type.enemy, isInverse);
        }
		else if (_obj == trap1Chr)
        {
            obj = getPooledTile(Tile.Type.trap,isInverse);
        } else if (_obj == coin1Chr) {
            obj = getPooledTile(Tile.Type.coin, isInverse);
        }

        // No pooled instance, or an unmapped character, means nothing is placed; buildScenario
        // still advances tilePos.
        if (obj == null)
			return;

		obj.gameObject.SetActive (true);
		obj.parent = father.transform;
		obj.localRotation = Quaternion.Euler(tileRot);
		obj.localPosition = _pos;
        obj.GetComponent<Tile>().lineId = curID;

        // Only floor, corner, damage and bottom pieces advance the step counter. Other pieces
        // share the number of the last counted piece. For example, "-^-" numbers the floor n, the
        // bottom and top n+1, and the next floor n+2.
        if ((_obj != enemy1Chr) && (_obj != trap1Chr) && (_obj != coin1Chr) && (_obj != holeChr) && (_obj != overChr) && (_obj != stairsChr)) 
		{
			Game.obj.tileNum++;
		}
        obj.GetComponent<Tile>().number = Game.obj.tileNum;
        obj.GetComponent<Tile>().setShadowPos();
        beforeCornerList.Add(obj);
	}
    
}
