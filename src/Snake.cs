/*
 * Controls the snake in the snake mini-game. It buffers turns from touch swipes or on-screen
 * buttons and steps the head one board cell every 1/CurrentSpeed seconds through
 * SnakeGameHandler.MovePiece. It grows by queuing part types, placed one per step at the head's
 * old cell. It also runs the shield with its blink and close, the once-per-second length-20
 * achievement tick, and the delayed blast of black parts. SnakeParts keeps index 0 nearest the
 * head, an order that growth, movement and the blast rely on.
 */
using System.Collections;
using System.Collections.Generic;
using Pelnerix.OMG.Audio;
using DG.Tweening;
using UnityEngine;

public class Snake : MonoBehaviour
{
	public GameObject		SnakePartPrefab;
	public List<SnakePart>	SnakeParts = new List<SnakePart>();
    [HideInInspector]
    public SnakePart Head;

    const float BaseSpeed = 2.0f;
    public float CurrentSpeed;
    /// <summary>
    /// Holds the turn applied since the last step, or zero when none has been. Zero lets the next
    /// input apply at once instead of being buffered; the initial down value makes the first input
    /// wait for the first step.
    /// </summary>
    Vector2 _newDirection = Vector2.down;
    /// <summary>
    /// Turns waiting for later steps, applied one per Move, so quick successive swipes are kept and
    /// each gets its own cell.
    /// </summary>
    LinkedList<Vector2> _movesBuffer = new LinkedList<Vector2>();
	/// <summary>
	/// Part types waiting to be grown, one per Move, in arrival order.
	/// </summary>
	LinkedList<SnakePartType>	_partsToAdd = new LinkedList<SnakePartType>();

	public GameObject 	FxShield;
	public GameObject 	FxBombSmall;
	public GameObject 	FxBombBig;

	float 		_invulnerabilityDuration;
	float 		_achievementLength20Duration;

	Vector2 _deltaPosition = Vector2.zero;

	float _moveTimer;

	GameObject _fxShield;

	/// <summary>
	/// Set to Vector3.forward when a touch ends. While it holds that value, drag events are
	/// ignored.
	/// </summary>
	Vector3 _touchStartPos;
    bool _shieldBlinking;

	void Start()
	{
		_moveTimer = 0;
		Respawn(SnakeGameHandler.Instance.SnakeBoard[5, 5], 0);
	}

	public void Respawn(SnakeCell cell, int partsCountBeforeDeath)
	{
		Head = CreateNewPart(SnakePartType.HEAD, cell, Vector2.down);
        // Body parts are only queued here, so a respawned snake regrows its old length over the
        // following moves, one per step.
        AddPart(SnakePartType.BODY, partsCountBeforeDeath);
		// Speed is in cells per second. At level 10 it is 2 + 1 = 3, so a step every 0.33 s.
		CurrentSpeed = BaseSpeed + CommonMiniGameHandler.Instance.Level * 0.1f;
	}

	void Update()
	{
		if (CommonMiniGameHandler.Instance.IsGameOver()) return;

		if (_achievementLength20Duration > 0)
			_achievementLength20Duration -= Time.deltaTime;

		if (_achievementLength20Duration <= 0)
		{
			// While the snake has at least 20 parts this reports one unit each second. Below 20
			// the countdown is held at 0, so the check runs again next frame.
			if (SnakeParts.Count >= 20)
			{
				_achievementLength20Duration = 1;
				AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.SnakeLength20Duration, 1);
			}
			else
				_achievementLength20Duration = 0;
		}

		// The shield counts down only while its effect object exists. It starts blinking with
		// under 3 s left, and when time runs out OnShieldDestroy closes it.
		if (_invulnerabilityDuration > 0 && _fxShield != null)
		{
		    if (!_shieldBlinking && _invulnerabilityDuration < 3.0f)
            {
                Animator animator = _fxShield.GetComponent<Animator>();
                animator.SetTrigger("blink");
                _shieldBlinking = true;
            }
		    _invulnerabilityDuration -= Time.deltaTime;
		}
		else if (_fxShield != null)
        {
            OnShieldDestroy();
		}

        ChangeSnakeDirectionNew();

		_moveTimer += Time.deltaTime;
		// Resetting to 0 drops leftover frame time, so at most one step happens per frame.
		if (_moveTimer >= OneCellDuration())
		{
			_moveTimer = 0;
			Move();
		}
	}

    /// <summary>
    /// Expects _fxShield to be set. It plays the close animation and drops the reference without
    /// destroying the object here.
    /// </summary>
    public void OnShieldDestroy()
    {
        _invulnerabilityDuration = 0;
        _fxShield.GetComponent<Animator>().SetTrigger("close");
        _fxShield = null;
        _shieldBlinking = false;
    }

    float OneCellDuration()
	{
		return (1 / CurrentSpeed);
	}

    private void ChangeSnakeDirectionNew()
    {
        ProcessTouchDeviceInput();
    }

    private void ProcessTouchDeviceInput()
    {
        // Only the first touch steers.
        if (Input.touchCount <= 0) return;

        Touch touch = Input.GetTouch(0);
        Vector2 touchPos = touch.position;

        switch (touch.phase)
        {
            case TouchPhase.Began:
            {
                _touchStartPos = Camera.main.ScreenToWorldPoint(touchPos);
                break;
            }

            case TouchPhase.Moved:
            {
                // A start of Vector3.forward means the swipe already ended, so moves are ignored
                // until a new touch begins.
                if (_touchStartPos == Vector3.forward) return;

                Vector3 currentPos = Camera.main.ScreenToWorldPoint(touchPos);

                // A swipe must travel more than 0.5 world units. After an accepted turn the start
                // moves to the current point, so one continued drag can make several turns.
                if (Vector3.Distance(_touchStartPos, currentPos) > .5f)
                {
                    if (ApplyNewPosition(currentPos))
                    {
                        _touchStartPos = currentPos;
                    }
                }
                break;
            }
            case TouchPhase.Ended:
            case TouchPhase.Canceled:
                _touchStartPos = Vector3.forward;
                break;
        }
    }

    private bool ApplyNewPosition(Vector3 currentPos)
    {
        Vector2 dir = GetGestureDirectionNew(currentPos);

        Vector2 prevDir = (_movesBuffer.Last != null)
            ? _movesBuffer.Last.Value
            : Head.Direction;

        // A turn is rejected when it shares an axis component with the last queued or current
        // direction, which rules out going straight on or reversing. For example, prevDir down
        // (0,-1) and dir up (0,1) share x = 0.
        if (Mathf.Approximately(prevDir.x, dir.x) || Mathf.Approximately(prevDir.y, dir.y))
        {
            return false;
        }

        // If a turn was already applied since the last step, this one is buffered for a later
        // step; otherwise it takes effect now.
        if (_newDirection != Vector2.zero)
        {
            _movesBuffer.AddLast(dir);
        }
        else
        {
            _newDirection = dir;
            ChangeDirection();
        }

        return true;
    }

    /// <summary>
    /// Mouse and keyboard counterpart of the touch handling, with the same 0.5 unit threshold and
    /// Vector3.forward end marker.
    /// </summary>
    private void ProcessEditorInput()
    {
        KeyboardInput();

        Vector3 screenPosition = Input.mousePosition;
        Vector3 worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);

        if (Input.GetMouseButtonDown(0))
        {
            _touchStartPos = worldPosition;
        }

        if (Input.GetMouseButton(0))
        {
            if (_touchStartPos == Vector3.forward) return;

            Debug.Log("DIST=" + Vector3.Distance(_touchStartPos, worldPosition));
            if (Vector3.Distance(_touchStartPos, worldPosition) > .5f)
            {
                if (ApplyNewPosition(worldPosition))
                {
                    _touchStartPos = worldPosition;
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            _touchStartPos = Vector3.forward;
        }
    }

    private void KeyboardInput()
    {
        Vector2 dir;
        if (Input.GetKeyDown(KeyCode.DownArrow))
            dir = Vector2.down;
        else if (Input.GetKeyDown(KeyCode.UpArrow))
            dir = Vector2.up;
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
            dir = Vector2.left;
        else if (Input.GetKeyDown(KeyCode.RightArrow))
            dir = Vector2.right;
        else
            return;

        SetNewDirection(dir);
    }

    /// <summary>
    /// Same accept-or-buffer rule as ApplyNewPosition, shared by the arrow keys and the on-screen
    /// direction buttons.
    /// </summary>
    private void SetNewDirection(Vector2 dir)
    {
        Vector2 prevDir = (_movesBuffer.Last != null)
            ? _movesBuffer.Last.Value
            : Head.Direction;

        if (Mathf.Approximately(prevDir.x, dir.x) || Mathf.Approximately(prevDir.y, dir.y))
        {
            return;
        }

        if (_newDirection != Vector2.zero)
        {
            _movesBuffer.AddLast(dir);
        }
        else
        {
            _newDirection = dir;
            ChangeDirection();
        }

    }

    public void ButtonLeft()
    {
        SetNewDirection(Vector2.left);
    }
    public void ButtonRight()
    {
        SetNewDirection(Vector2.right);
    }
    public void ButtonUp()
    {
        SetNewDirection(Vector2.up);
    }
    public void ButtonDown()
    {
        SetNewDirection(Vector2.down);
    }


    private Vector2 GetGestureDirectionNew(Vector3 currentPos)
    {
        Vector3 delta = currentPos - _touchStartPos;
        Debug.Log("deltaX=" + delta.x + " deltaY=" + delta.y);
        // The larger axis wins. A tie such as delta (0.4, -0.4) counts as vertical and gives down.
        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
        {
            return (delta.x > 0)
                ? Vector2.right
                : Vector2.left;

        }
        else
        {
            return (delta.y > 0)
                ? Vector2.up
                : Vector2.down;
        }
    }

	void Move()
	{
		// The head's cell is read before MovePiece so a new part can be placed where the head was.
		int headX = Head.X;
		int headY = Head.Y;
		AudioManager.Play("event:/GAME/Snake/GAM_Snake_PlayerMove");

	    SnakeGameHandler.Instance.MovePiece(Head, OneCellDuration());
		// While growth is queued the body stays put and one new part is inserted at index 0 behind
		// the head. The snake thus gets one cell longer each step.
		if (_partsToAdd.Count > 0)
		{
			SnakePartType snakePartType = _partsToAdd.First.Value;
			SnakePart nextPart = CreateNewPart(snakePartType, SnakeGameHandler.Instance.SnakeBoard[headX, headY], Head.Direction);
			SnakeParts.Insert(0, nextPart);
			if (snakePartType == SnakePartType.BLACK)
			{
				StartCoroutine(BlackExplosion(nextPart));
			}

			AchievementManager.Instance.SetAchievementValue(AchievementEvent.SnakeLength, SnakeParts.Count);
			_partsToAdd.RemoveFirst();
		}
		else
		{
			for (int i = 0; i < SnakeParts.Count; i++)
			{
				SnakePart part = SnakeParts[i];
				SnakeGameHandler.Instance.MovePiece(part, OneCellDuration());
			}

			// Directions shift back one place, so each part takes its leader's direction and
			// retraces its path next step. Going from the tail forward reads each leader's
			// direction before it is overwritten.
			for (int i = SnakeParts.Count - 1; i >= 0; i--)
			{
				SnakePart part = SnakeParts[i];
				part.Direction = (i == 0) ? Head.Direction : SnakeParts[i - 1].Direction;
			}
		}

        // After each step, one buffered turn, if any, becomes the head's direction for the next
        // step.
        if(_movesBuffer.IsEmpty())
        {
            _newDirection = Vector2.zero;
        }
        else
        {
            _newDirection = _movesBuffer.First.Value;
            ChangeDirection();
            _movesBuffer.RemoveFirst();
        }
    }

    void ChangeDirection()
    {
        // Zero means no pending turn, so the head keeps its direction.
        if(_newDirection != Vector2.zero)
            Head.Direction = _newDirection;
    }

	/// <summary>
	/// Pulses the black part ten times, with waits shrinking from 1 s to 0.1 s (5.5 s in all).
	/// Unless it died meanwhile, it then kills that part and every part from it to the tail in
	/// SnakeParts, one every 0.1 s.
	/// </summary>
	IEnumerator BlackExplosion(SnakePart snakePart)
	{
		float count = 10;
		while (count > 0)
		{
			if (snakePart == null || snakePart.Dying) break;

			snakePart.transform.DOPunchScale(Vector3.one * 0.5f, 0.1f);
			yield return new WaitForSeconds(count / 10);

			count--;
		}

		if (snakePart == null  || snakePart.Dying)
			yield break;

		Instantiate(FxBombBig, snakePart.transform.position, new Quaternion(0, 0, 0, 1));

		AudioManager.Play("event:/GAME/Snake/GAM_Snake_Explosion");
		bool blackReached = false;
	    List<SnakePart> partsToHit = new List<SnakePart>();
        // All hit parts are marked Dying before the staggered deaths start. Another black part in
        // the range therefore stops its own pulse loop instead of exploding again.
        foreach (var part in SnakeParts)
        {
            if (part == snakePart)
            {
                blackReached = true;
            }

            if (blackReached)
            {
                partsToHit.Add(part);
                part.Dying = true;
            }
	    }

        foreach (var part in partsToHit)
        {
            part.OnDead();
            Instantiate(FxBombSmall, part.transform.position, new Quaternion(0, 0, 0, 1));
            yield return new WaitForSeconds(0.1f);
            AudioManager.Play("event:/GAME/Snake/GAM_Snake_Explosion");
        }
	}

    /// <summary>
    /// Builds a part under this object at the cell's position and lets it react to the most
    /// valuable piece already in that cell. It then registers the part in the cell.
    /// </summary>
    SnakePart CreateNewPart(SnakePartType snakePartType, SnakeCell cell, Vector2 direction)
    {
	    SnakePart snakePart = Instantiate(SnakePartPrefab).GetComponent<SnakePart>();
	    snakePart.SnakePartType = snakePartType;
	    snakePart.transform.SetParent(transform);
	    snakePart.transform.position = cell.transform.position;
	    snakePart.Direction = direction;

	    SnakePiece snakePiece = cell.GetMostValuableContainingPiece();
        if (snakePiece != null)
	        snakePart.OnTouchPiece(snakePiece);

        cell.AddContaining(snakePart);
	    return snakePart;
    }

	public void AddPart(SnakePartType snakePartType, int count = 1)
	{
		for (int i = 0; i < count; i++)
		{
			_partsToAdd.AddLast(snakePartType);
		}
	}

	public void OnInvulnerability()
	{
		// The shield lasts 10 s. A new pickup restarts the timer, resets the blink and replaces
		// any existing shield object.
		_invulnerabilityDuration = 10;
		_shieldBlinking = false;

		if (_fxShield != null)
			Destroy(_fxShield);
		_fxShield = Instantiate(FxShield);
		_fxShield.transform.SetParent(Head.Visual.transform);
		_fxShield.transform.localPosition = Vector3.zero;
	}

	public bool IsInvulnerable()
	{
		return _invulnerabilityDuration > 0;
	}

    /// <summary>
    /// The head counts as 0 and body parts from 1. A part not in the list also gives 0, since
    /// IndexOf returns -1.
    /// </summary>
    public int GetPartIndex(SnakePart snakePart)
    {
        if (snakePart == Head)
            return 0;
        return SnakeParts.IndexOf(snakePart) + 1;
    }
}
