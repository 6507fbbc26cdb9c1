/*
 * Builds a level on Awake. It finds the level's header in the level file, reads the options and
 * rows, fills an int grid and instantiates a prefab for each cell. Each character is registered in
 * GameManager.instance, which must already exist; its resetlevel runs before any character is
 * counted. After loading, movement code reads the grid through isCollision and isCollisionTetra
 * and updates it through changeValue and setValue.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the level GameManager.levelID names from the level file and keeps its grid: x to the
/// right, row y downward, cell (x, y) centred at world (x + 0.5, -(y + 0.5)).
/// </summary>
public class LevelGenerator : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it names the most recently woken generator.
    /// </summary>
    public static LevelGenerator instance;

    public TextAsset levelFile;

    [Header("Prefabs")]
    public GameObject wall;
    public GameObject ice;
    public GameObject lava;
    public GameObject star;
    public GameObject bonusStar;
    public GameObject bomb;
    public GameObject gravityInverse;
    public GameObject gravityInverseAll;
    public GameObject tree;
    public GameObject exit;
    // One prefab per character type, in the order of playerLetters.
    public GameObject[] players;
    // The 6 shapes, in the order of tetraminoLetters and of TetraDisplay's buttons.
    public GameObject[] tetraminos;

    public Color[] worldColor;
    public Color[] worldColorBG;

    public bool canRotate;
    public bool canMirror;
    public int length;
    public int height;
    public int world;

    const string playerLetters = "YKW";
    const string tetraminoLetters = "IOTLSZ";

    // 0 free, +1 per character, 50 wall, 51 ice, 52 lava, 99 a fallen character, 100 a placed
    // tetromino cube. 50 and more is solid.
    int[,] grid;
    GameObject bonusStarInstance;

    void Awake()
    {
        instance = this;
        int levelID = GameManager.instance.levelID;
        // Zero-based. With levelByWorld 10, levels 1 to 10 give world 0 and level 11 gives world
        // 1.
        world = (levelID - 1) / GameManager.instance.levelByWorld;

        // A level is its header line "level <id> [exit=<type>] [shapes=<letters>] [rotate] [mirror]"
        // followed by its rows, one character a cell, up to the next empty line.
        string[] lines = levelFile.text.Replace("\r", "").Split('\n');
        int first = 0;
        // The space appended to the line keeps "level 1" from matching the header "level 12". If
        // the id has no header, the search runs past the end and throws.
        while (!(lines[first] + " ").StartsWith("level " + levelID + " "))
        {
            first++;
        }
        int exitColor = 0;
        bool[] tetraAllowed = new bool[6];
        List<GameObject> allowedTetraminos = new List<GameObject>();
        foreach (string option in lines[first].Split(' '))
        {
            if (option.StartsWith("exit="))
            {
                // Without an exit= option the exit colour stays 0.
                exitColor = int.Parse(option.Substring(5));
            }
            else if (option.StartsWith("shapes="))
            {
                for (int i = 0; i < 6; i++)
                {
                    tetraAllowed[i] = option.IndexOf(tetraminoLetters[i], 7) >= 0;
                    if (tetraAllowed[i])
                    {
                        allowedTetraminos.Add(tetraminos[i]);
                    }
                }
            }
        }
        // These are substring tests anywhere in the header; the leading space keeps a match from
        // starting mid-word.
        canRotate = lines[first].Contains(" rotate");
        canMirror = lines[first].Contains(" mirror");

        List<string> rows = new List<string>();
        // Rows run until a blank or whitespace-only line or the end of the file, and each is
        // trimmed. The width comes from the first row.
        for (int i = first + 1; i < lines.Length && lines[i].Trim() != string.Empty; i++)
        {
            rows.Add(lines[i].Trim());
        }
        length = rows[0].Length;
        height = rows.Count;
        grid = new int[length, height];

        GameManager.instance.resetlevel();
        int playerID = 0;
        int firstPlayer = -1;
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < length; x++)
            {
                // Cell (2, 1) is placed at (2.5, -1.5).
                Vector3 position = new Vector3(x + 0.5f, -(y + 0.5f), 0f);
                char c = rows[y][x];
                switch (c)
                {
                    case '#':
                        grid[x, y] = 50;
                        Instantiate(wall, position, Quaternion.identity);
                        break;
                    case '=':
                        grid[x, y] = 51;
                        Instantiate(ice, position, Quaternion.identity);
                        break;
                    case '^':
                        grid[x, y] = 52;
                        Instantiate(lava, position, Quaternion.identity);
                        // This is called once for every lava cell.
                        GameManager.instance.startMovingLave();
                        break;
                    case '*':
                        Instantiate(star, position, Quaternion.identity);
                        break;
                    case '$':
                        bonusStarInstance = Instantiate(bonusStar, position, Quaternion.identity);
                        // Hidden until setBonusStarActive. If there are several '$' cells, only
                        // the last one is kept.
                        bonusStarInstance.SetActive(false);
                        break;
                    case 'o':
                        Instantiate(bomb, position, Quaternion.identity);
                        break;
                    case 'g':
                        Instantiate(gravityInverse, position, Quaternion.identity);
                        break;
                    case 'G':
                        Instantiate(gravityInverseAll, position, Quaternion.identity);
                        break;
                    case 't':
                        Instantiate(tree, position, Quaternion.identity);
                        break;
                    case 'E':
                        Instantiate(exit, position, Quaternion.identity).GetComponent<exitManager>().setColor(exitColor);
                        break;
                    case '.':
                        break;
                    default:
                        // An upper-case letter is an awake character, a lower-case one sleeps.
                        GameObject go = Instantiate(players[playerLetters.IndexOf(char.ToUpper(c))], position, Quaternion.identity);
                        PlayerManager player = go.GetComponent<PlayerManager>();
                        player.playerID = playerID;
                        player.x = x;
                        player.y = y;
                        // Every character shares this one array.
                        player.tetraAllowed = tetraAllowed;
                        player.tetraminos = allowedTetraminos.ToArray();
                        grid[x, y] += 1;
                        GameManager.instance.players[playerID] = go;
                        if (char.IsUpper(c))
                        {
                            player.wakeUp(false);
                            GameManager.instance.playerCount++;
                            if (firstPlayer < 0)
                            {
                                firstPlayer = playerID;
                            }
                        }
                        playerID++;
                        break;
                }
            }
        }
        // firstPlayer is -1 when no character is awake.
        GameManager.instance.setPlayer(firstPlayer);
    }

    bool inside(int x, int y)
    {
        return x >= 0 && y >= 0 && x < length && y < height;
    }

    public bool isCollision(int x, int y, bool solid)
    {
        if (!inside(x, y))
        {
            // Outside the grid, nothing collides with a character.
            return false;
        }
        if (solid)
        {
            // Solid means 50 or more: wall, ice, lava, a fallen character or a placed cube. The
            // non-solid test also stops on cells that hold characters.
            return grid[x, y] >= 50;
        }
        return grid[x, y] != 0;
    }

    public bool isCollisionTetra(int x, int y)
    {
        // For a tetromino, cells outside the grid count as blocked, as does any non-zero cell.
        return !inside(x, y) || grid[x, y] != 0;
    }

    public void changeValue(int x, int y, int delta)
    {
        // There is no bounds check, so x and y must be inside the grid or the array index throws.
        grid[x, y] += delta;
    }

    public void setValue(int x, int y, int value)
    {
        // Writes outside the grid are ignored.
        if (inside(x, y))
        {
            grid[x, y] = value;
        }
    }

    /// <summary>
    /// Shows the level's bonus trophy, if it has one.
    /// </summary>
    public void setBonusStarActive()
    {
        if (bonusStarInstance != null)
        {
            bonusStarInstance.SetActive(true);
        }
    }
}
