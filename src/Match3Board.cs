/*
 * Owns the grid of pieces and the whole turn cycle. Start fills the grid without ready-made lines,
 * and SetWallsRate turns random pieces into monsters. IsPossibleSwap tests a move by swapping in
 * the array, measuring the lines and swapping back. DoSwap commits a move and runs Resolve, which
 * loops find, clear, wait, collapse, wait until no line remains, raising Match3GameHandler's Combo
 * on each cascade, then shuffles a dead board. SetCell keeps each piece's X, Y and name in step
 * with its cell in _grid.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The match-3 grid. A swap is kept only when it lines up three or more pieces of one colour.
/// Lines are cleared (score, colour counts, coins for lines of four or more), pieces fall,
/// the board refills from the top and cascades raise the combo. A line of four leaves a speed
/// piece (clears its row), five or more a star (clears its colour), crossing lines a dynamite
/// (clears the 3x3 around it). Monsters (walls) never swap nor match; a line next to one breaks
/// it. Match3Piece.Moving is released when the board rests.
/// </summary>
public class Match3Board : MonoBehaviour
{
    /// <summary>
    /// A candidate move between two pieces, given to IsPossibleSwap.
    /// </summary>
    public class PossibleSwap
    {
        public Match3Piece From;
        public Match3Piece To;
    }

    public static Match3Board Instance;

    public int Width = 7;
    public int Height = 8;
    public float CellSize = 0.7f;
    public GameObject PiecePrefab;

    private const int ScorePerPiece = 10;
    private const float ClearDuration = 0.2f;
    private const float FallDuration = 0.2f;
    private const int ColorCount = 5;

    /// <summary>
    /// Indexed [x, y], with y = 0 as the bottom row. Collapse moves pieces toward lower y and
    /// refills from above the top.
    /// </summary>
    private Match3Piece[,] _grid;
    private float _wallsRate;

    private void Awake()
    {
        if(Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        // Resets the shared static lock, which may still be set from an earlier board.
        Match3Piece.Moving = false;
    }

    private void Start()
    {
        // The grid is filled column by column, so each new cell only checks the cells to its left
        // and below it, which already exist.
        _grid = new Match3Piece[Width, Height];
        for(int x = 0; x < Width; x++)
        {
            for(int y = 0; y < Height; y++)
            {
                Place(CreatePiece(RandomColorWithoutMatch(x, y), Match3SpecialType.NONE, x, y), x, y);
            }
        }
    }

    public Match3Piece Get(int x, int y)
    {
        if(_grid == null || x < 0 || y < 0 || x >= Width || y >= Height)
        {
            return null;
        }

        return _grid[x, y];
    }

    /// <summary>
    /// Monster cells by level: none at level 0, then 2 % more of the board per level, at most 20 %.
    /// They replace random pieces of the starting board.
    /// </summary>
    public void SetWallsRate(int level)
    {
        // Example: level 3 gives 6 % of a 7x8 board, 3.36, rounded to 3 picks. Level 10 and above
        // stays at 20 %, which is 11 picks.
        _wallsRate = Mathf.Min(0.2f, level * 0.02f);
        int wallCount = Mathf.RoundToInt(_wallsRate * Width * Height);
        for(int i = 0; i < wallCount; i++)
        {
            int x = Random.Range(0, Width);
            // Row 0 is never picked, so the bottom row starts without monsters. A pick that lands
            // on an existing monster is skipped, so fewer monsters may appear.
            int y = Random.Range(1, Height);
            Match3Piece piece = _grid[x, y];
            if(piece.PieceType == Match3PieceType.MONSTER)
            {
                continue;
            }

            Destroy(piece.gameObject);
            Place(CreatePiece(Match3PieceType.MONSTER, Match3SpecialType.NONE, x, y), x, y);
        }
    }

    public bool IsPossibleSwap(PossibleSwap swap)
    {
        Match3Piece from = swap.From;
        Match3Piece to = swap.To;
        // Monsters are created with Movable false, so they never take part in a swap.
        if(from == null || to == null || !from.Movable || !to.Movable)
        {
            return false;
        }

        // A Manhattan distance of 1 allows only orthogonal neighbours, not diagonals.
        if(Mathf.Abs(from.X - to.X) + Mathf.Abs(from.Y - to.Y) != 1)
        {
            return false;
        }

        // Swapping in the array also rewrites both pieces' cell and name through SetCell. The
        // second swap restores them, so the test leaves the board as it was.
        Swap(from.X, from.Y, to.X, to.Y);
        // Only the two moved cells are measured, because any new line must pass through one of
        // them.
        bool match = LineLength(from.X, from.Y) >= 3 || LineLength(to.X, to.Y) >= 3;
        Swap(from.X, from.Y, to.X, to.Y);
        return match;
    }

    /// <summary>
    /// Keeps a swap the pieces already made on screen, then resolves the board.
    /// </summary>
    public void DoSwap(int x1, int y1, int x2, int y2)
    {
        Swap(x1, y1, x2, y2);
        // Each move starts its combo at 1, which is the multiplier for the first clear.
        Match3GameHandler.Instance.Combo = 1;
        StartCoroutine(Resolve());
    }

    private void Swap(int x1, int y1, int x2, int y2)
    {
        // Either cell may be empty; the null checks let a piece move into a hole.
        Match3Piece a = _grid[x1, y1];
        Match3Piece b = _grid[x2, y2];
        _grid[x1, y1] = b;
        _grid[x2, y2] = a;
        if(a != null)
        {
            SetCell(a, x2, y2);
        }

        if(b != null)
        {
            SetCell(b, x1, y1);
        }
    }

    private IEnumerator Resolve()
    {
        // The first pass belongs to the swap itself; only the passes after it are cascades.
        bool first = true;
        while(true)
        {
            HashSet<Match3Piece> cleared = FindMatches(out List<KeyValuePair<Vector2Int, Match3SpecialType>> specials);
            if(cleared.Count == 0)
            {
                break;
            }

            if(!first)
            {
                Match3GameHandler.Instance.Combo++;
            }

            first = false;
            ClearPieces(cleared, specials);
            // The waits let the shrink and fall tweens play out before the grid is scanned again.
            yield return new WaitForSeconds(ClearDuration);
            Collapse();
            yield return new WaitForSeconds(FallDuration);
        }

        // Shuffle runs only once the board rests, and the lock is released after it, so input
        // waits for the whole chain.
        if(!HasPossibleMove())
        {
            Shuffle();
        }

        Match3Piece.Moving = false;
    }

    /// <summary>
    /// Every piece in a line of three or more, plus what their specials sweep and the monsters
    /// next to the lines. Lines of four or more leave a special piece where they were made.
    /// </summary>
    private HashSet<Match3Piece> FindMatches(out List<KeyValuePair<Vector2Int, Match3SpecialType>> specials)
    {
        specials = new List<KeyValuePair<Vector2Int, Match3SpecialType>>();
        // Horizontal and vertical lines are kept apart so that their overlap can be found below.
        HashSet<Match3Piece> horizontal = new HashSet<Match3Piece>();
        HashSet<Match3Piece> vertical = new HashSet<Match3Piece>();

        for(int y = 0; y < Height; y++)
        {
            int x = 0;
            while(x < Width)
            {
                // A run is measured rightwards from its first cell. A lone piece, a monster or a
                // hole gives 1 and the scan moves on one cell.
                int run = RunLength(x, y, 1, 0);
                if(run >= 3)
                {
                    for(int i = 0; i < run; i++)
                    {
                        horizontal.Add(_grid[x + i, y]);
                    }

                    if(run >= 4)
                    {
                        // Example: a run of five at x = 1..5 puts a star at x = 1 + 5 / 2 = 3, its
                        // middle cell. A run of four at x = 0..3 puts a speed piece at x = 2.
                        specials.Add(new KeyValuePair<Vector2Int, Match3SpecialType>(new Vector2Int(x + run / 2, y),
                            run >= 5 ? Match3SpecialType.STAR_CELL : Match3SpecialType.SPEED_CELL));
                    }
                }

                // Skipping the whole run means each run is counted once, from its start.
                x += Mathf.Max(1, run);
            }
        }

        for(int x = 0; x < Width; x++)
        {
            int y = 0;
            while(y < Height)
            {
                int run = RunLength(x, y, 0, 1);
                if(run >= 3)
                {
                    for(int i = 0; i < run; i++)
                    {
                        vertical.Add(_grid[x, y + i]);
                    }

                    if(run >= 4)
                    {
                        specials.Add(new KeyValuePair<Vector2Int, Match3SpecialType>(new Vector2Int(x, y + run / 2),
                            run >= 5 ? Match3SpecialType.STAR_CELL : Match3SpecialType.SPEED_CELL));
                    }
                }

                y += Mathf.Max(1, run);
            }
        }

        HashSet<Match3Piece> matched = new HashSet<Match3Piece>(horizontal);
        matched.UnionWith(vertical);
        // A piece in both a row line and a column line is where two lines cross. It adds a
        // dynamite there, alongside any speed or star from those lines.
        foreach(Match3Piece piece in horizontal)
        {
            if(vertical.Contains(piece))
            {
                specials.Add(new KeyValuePair<Vector2Int, Match3SpecialType>(new Vector2Int(piece.X, piece.Y), Match3SpecialType.DYNAMITE_CELL));
            }
        }

        HashSet<Match3Piece> cleared = new HashSet<Match3Piece>();
        foreach(Match3Piece piece in matched)
        {
            AddWithSpecial(piece, cleared);
            // Each piece matched in a line, but not the pieces its specials sweep in, breaks any
            // monster touching it in the four directions. Get returns null off the board.
            foreach(Vector2Int offset in new[] {Vector2Int.up, Vector2Int.down, Vector2Int.left, Vector2Int.right})
            {
                Match3Piece next = Get(piece.X + offset.x, piece.Y + offset.y);
                if(next != null && next.PieceType == Match3PieceType.MONSTER)
                {
                    cleared.Add(next);
                }
            }
        }

        return cleared;
    }

    private void AddWithSpecial(Match3Piece piece, HashSet<Match3Piece> cleared)
    {
        // HashSet.Add returns false for a piece already taken, which ends the recursion when
        // specials sweep each other.
        if(piece == null || !cleared.Add(piece))
        {
            return;
        }

        switch(piece.SpecialType)
        {
            case Match3SpecialType.SPEED_CELL:
                // The sweep takes the whole row, including monsters and other specials, which
                // chain in turn.
                for(int x = 0; x < Width; x++)
                {
                    AddWithSpecial(_grid[x, piece.Y], cleared);
                }

                break;
            case Match3SpecialType.STAR_CELL:
                foreach(Match3Piece other in _grid)
                {
                    if(other != null && other.PieceType == piece.PieceType)
                    {
                        AddWithSpecial(other, cleared);
                    }
                }

                break;
            case Match3SpecialType.DYNAMITE_CELL:
                for(int x = piece.X - 1; x <= piece.X + 1; x++)
                {
                    for(int y = piece.Y - 1; y <= piece.Y + 1; y++)
                    {
                        AddWithSpecial(Get(x, y), cleared);
                    }
                }

                break;
        }
    }

    private void ClearPieces(HashSet<Match3Piece> cleared, List<KeyValuePair<Vector2Int, Match3SpecialType>> specials)
    {
        // Every cleared piece, monster or colour, scores ScorePerPiece times the current combo,
        // for example 10 x 3 = 30 in the third pass.
        int combo = Match3GameHandler.Instance.Combo;
        foreach(Match3Piece piece in cleared)
        {
            // A broken monster gives coins; a colour piece counts toward its colour.
            if(piece.PieceType == Match3PieceType.MONSTER)
            {
                Match3GameHandler.Instance.OnCoinGain(piece.transform.position);
            }
            else
            {
                Match3GameHandler.Instance.UIRoot.DestroyColor(piece.PieceType);
            }

            Match3GameHandler.Instance.AddScore(piece.transform.position, ScorePerPiece * combo);
            // The cell is emptied at once, while the piece shrinks and is destroyed after
            // ClearDuration.
            _grid[piece.X, piece.Y] = null;
            piece.transform.DOScale(0f, ClearDuration);
            Destroy(piece.gameObject, ClearDuration);
        }

        foreach(KeyValuePair<Vector2Int, Match3SpecialType> special in specials)
        {
            Vector2Int cell = special.Key;
            // A special is only made in a cell that was cleared. When two specials target the same
            // cell, the first one placed wins.
            if(_grid[cell.x, cell.y] != null)
            {
                continue;
            }

            Match3GameHandler.Instance.OnCoinGain(CellPosition(cell.x, cell.y));
            // A new special gets a random colour, not the colour of the line that made it.
            Match3PieceType color = (Match3PieceType) Random.Range(0, ColorCount);
            Place(CreatePiece(color, special.Value, cell.x, cell.y), cell.x, cell.y);
        }
    }

    /// <summary>
    /// Pieces fall into the holes below them; new pieces drop in from above the board. A monster
    /// may drop in too, more often as the moves run out.
    /// </summary>
    private void Collapse()
    {
        for(int x = 0; x < Width; x++)
        {
            int target = 0;
            // Compaction runs bottom-up. target is the next free row, so surviving pieces keep
            // their order.
            for(int y = 0; y < Height; y++)
            {
                Match3Piece piece = _grid[x, y];
                if(piece == null)
                {
                    continue;
                }

                if(y != target)
                {
                    _grid[x, target] = piece;
                    _grid[x, y] = null;
                    SetCell(piece, x, target);
                    piece.transform.DOMove(CellPosition(x, target), FallDuration);
                }

                target++;
            }

            for(int y = target; y < Height; y++)
            {
                // Each new cell becomes a monster with a probability of one tenth of
                // GetMonsterDropFactor.
                bool monster = Random.value < Match3GameHandler.Instance.GetMonsterDropFactor() * 0.1f;
                Match3PieceType type = monster ? Match3PieceType.MONSTER : (Match3PieceType) Random.Range(0, ColorCount);
                Match3Piece piece = CreatePiece(type, Match3SpecialType.NONE, x, y);
                _grid[x, y] = piece;
                SetCell(piece, x, y);
                // New pieces start above the board, stacked by as many rows as the column lost,
                // and then fall. Example: with three holes in an 8-row column, rows 5, 6 and 7
                // start at rows 8, 9 and 10.
                piece.transform.position = CellPosition(x, Height + y - target);
                piece.transform.DOMove(CellPosition(x, y), FallDuration);
            }
        }
    }

    private bool HasPossibleMove()
    {
        for(int x = 0; x < Width; x++)
        {
            for(int y = 0; y < Height; y++)
            {
                // Checking the right and upper neighbour of every cell covers each adjacent pair
                // once.
                if(CanSwapMatch(x, y, x + 1, y) || CanSwapMatch(x, y, x, y + 1))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private bool CanSwapMatch(int x1, int y1, int x2, int y2)
    {
        Match3Piece a = Get(x1, y1);
        Match3Piece b = Get(x2, y2);
        if(a == null || b == null || a.PieceType == Match3PieceType.MONSTER || b.PieceType == Match3PieceType.MONSTER)
        {
            return false;
        }

        return IsPossibleSwap(new PossibleSwap {From = a, To = b});
    }

    /// <summary>
    /// Gives every colour piece a new colour until a move exists and no line is made.
    /// </summary>
    private void Shuffle()
    {
        // After 100 tries the last colours are kept, even if no move exists.
        for(int tries = 0; tries < 100; tries++)
        {
            for(int x = 0; x < Width; x++)
            {
                for(int y = 0; y < Height; y++)
                {
                    Match3Piece piece = _grid[x, y];
                    if(piece.PieceType != Match3PieceType.MONSTER)
                    {
                        // Recolouring follows the fill order, so the left and lower neighbours are
                        // already new and no line forms with them.
                        piece.PieceType = RandomColorWithoutMatch(x, y);
                        Refresh(piece);
                        SetCell(piece, x, y);
                    }
                }
            }

            if(HasPossibleMove())
            {
                return;
            }
        }
    }

    private Match3PieceType RandomColorWithoutMatch(int x, int y)
    {
        Match3PieceType type;
        int tries = 0;
        // Rerolls up to 20 times while the colour would make a third in a row to the left or
        // downward; the 20th roll is kept regardless.
        do
        {
            type = (Match3PieceType) Random.Range(0, ColorCount);
            tries++;
        }
        while(tries < 20 && (SameType(x - 1, y, type) && SameType(x - 2, y, type) || SameType(x, y - 1, type) && SameType(x, y - 2, type)));

        return type;
    }

    private bool SameType(int x, int y, Match3PieceType type)
    {
        Match3Piece piece = Get(x, y);
        return piece != null && piece.IsMatchingType(type);
    }

    /// <summary>
    /// Longest line through the cell, horizontal or vertical.
    /// </summary>
    private int LineLength(int x, int y)
    {
        Match3Piece piece = _grid[x, y];
        if(piece == null || piece.PieceType == Match3PieceType.MONSTER)
        {
            return 0;
        }

        // Example: two of the same colour to the right and one to the left gives 1 + 2 + 1 = 4.
        int horizontal = 1 + Count(x, y, 1, 0, piece.PieceType) + Count(x, y, -1, 0, piece.PieceType);
        int vertical = 1 + Count(x, y, 0, 1, piece.PieceType) + Count(x, y, 0, -1, piece.PieceType);
        return Mathf.Max(horizontal, vertical);
    }

    private int Count(int x, int y, int dx, int dy, Match3PieceType type)
    {
        int count = 0;
        for(int i = 1; SameType(x + i * dx, y + i * dy, type); i++)
        {
            count++;
        }

        return count;
    }

    private int RunLength(int x, int y, int dx, int dy)
    {
        Match3Piece piece = _grid[x, y];
        if(piece == null || piece.PieceType == Match3PieceType.MONSTER)
        {
            // Returning 1 for holes and monsters lets FindMatches step past them one cell at a
            // time.
            return 1;
        }

        return 1 + Count(x, y, dx, dy, piece.PieceType);
    }

    private Match3Piece CreatePiece(Match3PieceType type, Match3SpecialType special, int x, int y)
    {
        GameObject go = Instantiate(PiecePrefab, transform);
        go.transform.localScale = Vector3.one * CellSize;
        Match3Piece piece = go.GetComponent<Match3Piece>();
        piece.PieceType = type;
        piece.SpecialType = special;
        piece.Movable = type != Match3PieceType.MONSTER;
        Refresh(piece);
        SetCell(piece, x, y);
        return piece;
    }

    private void Place(Match3Piece piece, int x, int y)
    {
        _grid[x, y] = piece;
        piece.transform.position = CellPosition(x, y);
    }

    /// <summary>
    /// A piece shows its type when it is enabled, so it is enabled again after a change.
    /// </summary>
    private static void Refresh(Match3Piece piece)
    {
        // Turning the object off and on fires the piece's disable and enable callbacks again.
        piece.gameObject.SetActive(false);
        piece.gameObject.SetActive(true);
    }

    private static void SetCell(Match3Piece piece, int x, int y)
    {
        piece.SetXY(x, y);
        // The name tells the cell and what the piece is, e.g. Piece3_4_RED or Piece0_2_BLUE_SPEED_CELL.
        piece.name = "Piece" + x + "_" + y + "_" + piece.PieceType +
                     (piece.SpecialType != Match3SpecialType.NONE ? "_" + piece.SpecialType : "");
    }

    private Vector3 CellPosition(int x, int y)
    {
        // Cells are centred on the board's transform. With Width 7 and CellSize 0.7, x = 0 sits 3
        // x 0.7 = 2.1 units left of centre.
        return transform.position + new Vector3((x - (Width - 1) / 2f) * CellSize, (y - (Height - 1) / 2f) * CellSize, 0f);
    }
}
