/*
 * Represents one cell of the match-3 board and turns a mouse drag into a swap with a neighbouring
 * piece. A press arms the piece, the first drag frame stores an anchor, and later frames choose a
 * direction once the pointer has moved more than half the piece's size along one axis. DoMove
 * animates the two pieces trading places, asks Match3Board whether the swap is valid, and then
 * either animates them back or commits the swap through the board and counts a move with
 * Match3GameHandler. The static Moving flag is shared by every piece, so only one swap can start
 * at a time. InitPiece chooses sprites and a tint from the piece type and special type.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Match3Piece : MonoBehaviour
{
    /// <summary>
    /// Board coordinates, set only through SetXY; neighbours are looked up at X±1 or Y±1.
    /// </summary>
    public int X { get; private set; }
    public int Y { get; private set; }

    public Match3PieceType PieceType;
    public Match3SpecialType SpecialType;
    public bool Movable;

    public SpriteRenderer ItemImage;

    private const float _movingDuration = 0.3f;

    /// <summary>
    /// Static, so it blocks dragging on all pieces while any swap animates. The failed-swap path
    /// clears it in this file; the committed-swap path leaves it set.
    /// </summary>
    public static bool Moving = false;
    private bool _first;
    /// <summary>
    /// Screen-space anchor of the current drag.
    /// </summary>
    private float x, y;

    public Text DebugIndex;
    public SpriteRenderer GelyColor;
    public GameObject Meteor;

    void OnMouseDown()
    {
        // A drag counts only if the press started on this piece; the flag is cleared when a swap
        // starts, so one press tries at most one swap. Each press takes its own anchor.
        m_isclicked = true;
        _first = true;
    }

    void OnMouseUp()
    {
        m_isclicked = false;
    }

    private void OnMouseDrag()
    {
        if (!CommonMiniGameHandler.Instance.GameStarted || CommonMiniGameHandler.Instance.IsGameOver())
            return;
        if (!Movable)
            return;
        if (Moving)
            return;

        if (!m_isclicked)
            return;

        Vector3 direction = Vector3.zero;
        // The first drag frame only records the anchor, so no swap can happen on that frame.
        if (_first)
        {
            _first = false;
            x = Input.mousePosition.x;
            y = Input.mousePosition.y;
        }
        else
        {
            var dX = Input.mousePosition.x - x;
            var dY = Input.mousePosition.y - y;

            var totalSize = _collider.bounds.size;

            // Unit Space
            var reference = (Camera.main.ScreenToWorldPoint(new Vector2(x, y)) - Camera.main.ScreenToWorldPoint(Input.mousePosition));
            float absR_X = Mathf.Abs(reference.x);
            float absR_Y = Mathf.Abs(reference.y);

            // With a 1×1 collider, a world move of 0.7 right and 0.2 up picks right. Moves under
            // 0.5, or equal moves on both axes, pick nothing. Both tests cannot pass together,
            // because each needs its own axis to be the larger one.
            if (absR_X > (Mathf.Abs(totalSize.x) / 2) && absR_X > absR_Y)
            {
                direction = dX > 0 ? Vector3.right : Vector3.left;
            }

            if (absR_Y > (Mathf.Abs(totalSize.y) / 2) && absR_Y > absR_X)
            {
                direction = dY > 0 ? Vector3.up : Vector3.down;
            }
        }

        // Get other piece
        if (direction == Vector3.zero)
            return;

        var diffX = direction == Vector3.left ? -1 : (direction == Vector3.right ? 1 : 0);
        var diffY = direction == Vector3.down ? -1 : (direction == Vector3.up ? 1 : 0);

        var otherP = Match3Board.Instance.Get(X + diffX, Y + diffY);
        // A missing or unmovable neighbour ends the drag without a swap.
        if (otherP == null || !otherP.Movable)
            return;

        StartCoroutine(DoMove(otherP));
    }

    private Collider2D _collider;

    bool m_isclicked = false;

    private System.Collections.IEnumerator DoMove(Match3Piece piece)
    {
        // This check comes before Moving is set, so a swap involving a monster changes nothing.
        if (PieceType == Match3PieceType.MONSTER || piece.PieceType == Match3PieceType.MONSTER)
            yield break;

        // Clearing the click flag stops the remaining drag frames from starting a second swap.
        m_isclicked = false;
        Moving = true;

        Vector3 endValue = transform.position;

        var renderers = piece.GetComponentsInChildren<SpriteRenderer>();
        // Raises the other piece's sprites by 10 sorting orders so it draws above this one while
        // they cross; the change is undone after the 0.3 s tween.
        foreach (var r in renderers) r.sortingOrder += 10;
        this.transform.DOMove(piece.transform.position, _movingDuration);
        piece.transform.DOMove(endValue, _movingDuration);
        yield return new WaitForSeconds(_movingDuration);
        foreach (var r in piece.GetComponentsInChildren<SpriteRenderer>()) r.sortingOrder -= 10;
        var pSwap = new Match3Board.PossibleSwap
        {
            From = this,
            To = piece
        };

        // not possible swap
        if (!Match3Board.Instance.IsPossibleSwap(pSwap))
        {
            var from = pSwap.From;
            var to = pSwap.To;
            // After the first tween the pieces have traded places, so sending each one to the
            // other's current position returns both to where they started.
            this.transform.DOMove(to.transform.position, 0.15f);
            to.transform.DOMove(from.transform.position, 0.15f);
            yield return new WaitForSeconds(0.15f);
            Moving = false;
        }
        // possible swap
        else
        {
            // The board receives both coordinate pairs, and a move is counted only for an accepted
            // swap.
            Match3Board.Instance.DoSwap(X, Y, piece.X, piece.Y);
            Match3GameHandler.Instance.OnMove();
        }

        // Re-arms the anchor so the next drag measures from a fresh point.
        _first = true;
    }

    // Use this for initialization
    private void Start()
    {
        _first = true;
        RefreshDebugText();
    }

    void OnEnable()
    {
        // Runs on every enable, so the collider and visuals are refreshed each time the piece is
        // enabled.
        _collider = GetComponent<Collider2D>();
        InitPiece();
    }

    private void RefreshDebugText()
    {
    }

    public string GetTextIndex()
    {
        return X + "/" + Y;
    }

    private void InitPiece()
    {
        // Item
        string name = null;
        string pname = null;

        Color c = Color.white;

        // Only the five colours set Movable to true; a monster keeps whatever Movable value it
        // already had.
        switch (PieceType)
        {
            case Match3PieceType.BLUE:
                name = "bleu";
                c = new Color((float)0x6E / 255, (float)0xFF / 255, (float)0xFD / 255);
                Movable = true;
                break;
            case Match3PieceType.GREEN:
                name = "vert";
                c = new Color((float)0x98 / 255, (float)0xFF / 255, (float)0x00 / 255);
                Movable = true;
                break;
            case Match3PieceType.PURPLE:
                name = "rose";
                c = new Color((float)0xFF / 255, (float)0xA9 / 255, (float)0xF9 / 255);
                Movable = true;
                break;
            case Match3PieceType.RED:
                name = "rouge";
                c = new Color((float)0xDB / 255, (float)0x1D / 255, (float)0x1D / 255);
                Movable = true;
                break;
            case Match3PieceType.YELLOW:
                name = "jaune";
                c = new Color((float)0xFF / 255, (float)0xDD / 255, (float)0x65 / 255);
                Movable = true;
                break;
            case Match3PieceType.MONSTER:
                name = "noir";
                break;
        }

        // Special pieces use the white jelly tinted with the colour; plain pieces keep their
        // coloured texture with a white tint.
        if (SpecialType != Match3SpecialType.NONE)
        {
            name = "blanc";
            switch (SpecialType)
            {
                case Match3SpecialType.STAR_CELL:
                    pname = "coeur_bonus";
                    break;
                case Match3SpecialType.DYNAMITE_CELL:
                    pname = "bomb_bonus";
                    break;
                case Match3SpecialType.SPEED_CELL:
                    pname = "speed_bonus";
                    break;
            }
        }
        else
        {
            c = Color.white;
        }
        if (PieceType != Match3PieceType.MONSTER)
        {
            // Loaded by name from Resources; the texture must exist, because its width and height
            // are read on the next line.
            var image = Resources.Load("textures/miniGames/Common/Gelee/" + name) as Texture2D;
            var sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
            GelyColor.sprite = sprite;
            GelyColor.color = c;
        }

        // A monster shows the meteor instead of the jelly.
        GelyColor.gameObject.SetActive(PieceType != Match3PieceType.MONSTER);
        Meteor.gameObject.SetActive(PieceType == Match3PieceType.MONSTER);

        if (SpecialType != Match3SpecialType.NONE)
        {
            // Powerups
            var image = Resources.Load("textures/miniGames/Common/" + pname) as Texture2D;
            var sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
            ItemImage.sprite = sprite;
        }
        ItemImage.gameObject.SetActive(SpecialType != Match3SpecialType.NONE);
    }

    public bool IsMatchingType(Match3PieceType pieceType)
    {
        // Monsters never match, not even with each other.
        return pieceType == PieceType && pieceType != Match3PieceType.MONSTER;
    }

    public void SetXY(int x, int y)
    {
        X = x;
        Y = y;
        RefreshDebugText();
    }

    public override string ToString()
    {
        return "Piece " + X + " / " + Y + " : " + PieceType;
    }
}
