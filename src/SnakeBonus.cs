/*
 * A timed bonus piece in the snake game, whose lifetime grows with snake length up to 20 s. Its
 * icon starts flashing in the last 3 s. Collecting it pays coins, grants the shield or queues a
 * black part, depending on Type.
 */
using Pelnerix.OMG.Audio;
using DG.Tweening;
using UnityEngine;

public class SnakeBonus : SnakePiece
{
	public SnakeBonusType 		Type;
	public GameObject 			CoinCollectPrefab;
	public GameObject 			DestroyFx;
	public SpriteRenderer 		Icon;
	const float MaxDuration = 20.0f;
	float 						_duration = 10.0f;

	float _currentTime;
    bool _blinking;

	void Start()
	{
		// Ten seconds plus one per snake part, capped. A 7-part snake gives 17 s, and 10 or more
		// parts give 20 s.
		_duration = Mathf.Min(MaxDuration, _duration + SnakeGameHandler.Instance.Snake.SnakeParts.Count);
	}


    public void OnCollect()
	{
		if (Type == SnakeBonusType.COIN)
		{
			AudioManager.Play("event:/GAME/Snake/GAM_Snake_Coin");

			// Random.Range with ints excludes the upper bound, so this gives 5 to 14 coins, each
			// with its own collect effect.
			int randomCount = Random.Range(5, 15);
			for (int i = 0; i < randomCount; ++i)
			{
				CommonMiniGameHandler.Instance.Coins++;
				Instantiate(CoinCollectPrefab, transform.position, Quaternion.identity);
			}
		}

		if (Type == SnakeBonusType.INVUL)
			SnakeGameHandler.Instance.Snake.OnInvulnerability();

		if (Type == SnakeBonusType.BOMB)
			SnakeGameHandler.Instance.Snake.AddPart(SnakePartType.BLACK);

		Destroy();
	}

	void OnDestroy()
	{
		// Stops the endless fade loop on the icon so the tween does not outlive the object.
		Icon.DOKill();
	}

	void Update()
	{
		_currentTime += Time.deltaTime;
	    if (!_blinking && _currentTime >= _duration - 3.0f)
	    {
	        _blinking = true;
	        Icon.DOFade(0, .5f).SetEase(Ease.InOutFlash).SetLoops(-1);
	    }

		// Expiry removes the object without the destroy effect that Destroy() spawns.
		if (_currentTime >= _duration)
		{
			Destroy(gameObject);
			Dying = true;
		}
	}

	public void Destroy()
	{
		Dying = true;
		Instantiate(DestroyFx, transform.position, Quaternion.identity);
		Destroy(gameObject);
	}

    public override void OnTouchPiece(SnakePiece snakePiece)
    {
    }
}
