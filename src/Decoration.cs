/*
 * Keeps a decoration's sprite pinned to one corner of its box collider and repositions it whenever
 * the sprite changes. Because of ExecuteInEditMode, this also happens in the editor. Start can
 * first move the whole object so its collider meets the left or right screen edge, for top corners
 * only. SetDecoration, InitWithItem, DeleteItem and FadeDecoration change what is shown.
 * ResetSpriteRenderer first stops any looping fade and restores white.
 */
using DG.Tweening;
using UnityEngine;

[ExecuteInEditMode]
public class Decoration : MonoBehaviour
{
    /// <summary>
    /// -1 means the slot holds no decoration.
    /// </summary>
    [HideInInspector] public int ItemId = -1;

    public SpriteRenderer SpriteRenderer;

    /// <summary>
    /// The sprite last positioned. Starting it at null forces the first placement.
    /// </summary>
    private Sprite _currentSprite;
    public DecorationPositionType DecorationPositionType;
    private Collider2D _collider;

    private Sequence _sequence;
    public bool ForcePosition;

    private void Start()
    {
        _currentSprite = null;
        _collider = GetComponent<BoxCollider2D>();

        // With ForcePosition set, the scene position is kept unchanged.
        if (!ForcePosition)
        {
            // The world point of the top-right screen corner. Its x is taken as the right edge,
            // and its negative as the left edge.
            Vector3 screenBounds = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

            switch (DecorationPositionType)
            {
                case DecorationPositionType.TopLeft:
                    // Offsets by half the collider width so the collider's left side meets the
                    // left edge. Bottom corners are not moved.
                    transform.localPosition = new Vector3(-screenBounds.x + _collider.bounds.size.x / 2, transform.position.y, transform.position.z);
                    break;
                case DecorationPositionType.TopRight:
                    // extents.x is half of size.x, so this matches the TopLeft case mirrored onto
                    // the right edge.
                    transform.localPosition = new Vector3(screenBounds.x - _collider.bounds.extents.x, transform.position.y, transform.position.z);
                    break;
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Fetched again if missing, so the corner math below always has a collider to read.
        if (!_collider)
            _collider = GetComponent<BoxCollider2D>();

        CheckSpritePosition();
    }

    private void CheckSpritePosition()
    {
        if (SpriteRenderer.sprite != _currentSprite)
        {
            // Any position type other than the four corners leaves the sprite at (-1, -1).
            float x = -1, y = -1;
            switch (DecorationPositionType)
            {
                case DecorationPositionType.BottomLeft:
                    // Adds the sprite's half size so the sprite's own corner meets the collider's
                    // corner. For example, collider min (0, 0) and sprite extents (0.5, 0.25) put
                    // the sprite centre at (0.5, 0.25).
                    x = _collider.bounds.min.x + SpriteRenderer.bounds.extents.x;
                    y = _collider.bounds.min.y + SpriteRenderer.bounds.extents.y;
                    break;
                case DecorationPositionType.BottomRight:
                    x = _collider.bounds.max.x - SpriteRenderer.bounds.extents.x;
                    y = _collider.bounds.min.y + SpriteRenderer.bounds.extents.y;
                    break;
                case DecorationPositionType.TopLeft:
                    x = _collider.bounds.min.x + SpriteRenderer.bounds.extents.x;
                    y = _collider.bounds.max.y - SpriteRenderer.bounds.extents.y;
                    break;
                case DecorationPositionType.TopRight:
                    x = _collider.bounds.max.x - SpriteRenderer.bounds.extents.x;
                    y = _collider.bounds.max.y - SpriteRenderer.bounds.extents.y;
                    break;
            }

            SpriteRenderer.transform.position = new Vector3(x, y, SpriteRenderer.transform.position.z);
            _currentSprite = SpriteRenderer.sprite;
        }
    }

    /// <summary>
    /// Places the new sprite at once, then fades it in over 0.25 s with a shake. The colour is made
    /// transparent after the reset, so the fade starts from zero.
    /// </summary>
    public void SetDecoration(DecorationItemInfo decorationItemInfo)
    {
        ItemId = decorationItemInfo.ItemId;
        ResetSpriteRenderer();
        Sprite sprite = decorationItemInfo.Icon;
        SpriteRenderer.sprite = sprite;
        CheckSpritePosition();

        SpriteRenderer.color = new Color(1f, 1f, 1f, 0f);
        SpriteRenderer.DOFade(1f, 0.25f);
        SpriteRenderer.transform.DOShakeScale(0.5f, Vector3.one * 0.5f);
    }

    private void ResetSpriteRenderer()
    {
        // Stops the looping colour sequence; otherwise it would keep overwriting the colour set
        // next.
        _sequence.Kill();
        SpriteRenderer.color = Color.white;
    }

    public void DeleteItem()
    {
        Pelnerix.OMG.Audio.AudioManager.Play("event:/GUI/GUI_Furniture");

        ResetSpriteRenderer();
        ItemId = -1;
        SpriteRenderer.sprite = null;
    }

    /// <summary>
    /// Loads an item without any animation. An unknown id, or an item that is not a decoration,
    /// clears the slot instead.
    /// </summary>
    public void InitWithItem(int itemId)
    {
        ResetSpriteRenderer();

        if (!ItemManager.Instance.ItemsInfos.ContainsKey(itemId))
        {
            ItemId = -1;
            SpriteRenderer.sprite = null;
            return;
        }

        ItemInfo baseItemInfo = ItemManager.Instance.ItemsInfos[itemId];
        DecorationItemInfo itemInfo =
            baseItemInfo as DecorationItemInfo;
        if (itemInfo == null)
        {
            ItemId = -1;
            SpriteRenderer.sprite = null;
            return;
        }

        ItemId = itemId;
        SpriteRenderer.sprite = itemInfo.Icon;
    }

    /// <summary>
    /// Loops forever, 1 s to transparent black and 1 s back to white, until ResetSpriteRenderer
    /// kills it (as the next FadeDecoration does first). ItemId is left unchanged.
    /// </summary>
    public void FadeDecoration(DecorationItemInfo decorationItemInfo)
    {
        Sprite sprite = decorationItemInfo.Icon;
        SpriteRenderer.sprite = sprite;
        ResetSpriteRenderer();
        _sequence = DOTween.Sequence();
        _sequence.Append(SpriteRenderer.DOColor(new Color(0f, 0f, 0f, 0f), 1f))
            .Append(SpriteRenderer.DOColor(new Color(1f, 1f, 1f), 1f)).SetLoops(-1).Play();
    }
}
