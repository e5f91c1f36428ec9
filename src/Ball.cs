/*
 * Runs a pong ball. Each serve gives it a random look and sends it from the centre, and each
 * collision reshapes its velocity. Start caches components and serves through CenterBall, which
 * calls RandomSprite to choose the sprite, the spin flag and the collider offset.
 * OnCollisionEnter2D bounces the ball off paddles and walls, reports goals to Game and serves
 * again. Update turns sprites that spin. m_ballDirection holds the velocity these methods share.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using TMPro;
using System;

public class Ball : MonoBehaviour
{
	public PongersGame Game;

	public float HorizontalSpeed;
	// for spin stuff
	public float VerticalMultiplier;
	private Vector2 m_ballDirection;
	private float currentRot;

	public float MaxX;
	public float MaxY;

	private Rigidbody2D ball_Rigidbody;

	public Sprite[] Sprites;
	private bool shouldSpin;


	SpriteRenderer spriteRenderer;

	Transform ball_Transform;

	CircleCollider2D ball_Collider;

	private int effectBallCount;
	public int maxAttempts;

	public GameObject placeholder;

	public SpriteRenderer outlineRenderer, glowRenderer;

	private bool soundsEnabled;

	private bool firstServe = true;

	private void RandomSprite()
	{
		int randomIndex = 0;
		if (GlobalVariables.instance != null && GlobalVariables.instance.notesSprite != null)
		{
			// Note sprites join the pool only while this counter is below maxAttempts. It rises on
			// every call and resets only when a built-in sprite is picked.
			if(effectBallCount++ < maxAttempts)
			{
				randomIndex = GlobalVariables.instance.notesSprite.Count;
			}
		}
		randomIndex += Sprites.Length;
		// The int Range excludes its upper bound, so the result is -1 to n-1. For example, with 6
		// Sprites, 3 notes and the counter under the limit, 7 selects note 7-6=1.
		randomIndex = UnityEngine.Random.Range(-1, randomIndex);
		// -1, the star, also falls here, so stars spin.
		if (randomIndex <= 4)
		{
			shouldSpin = true;
		}
		else
		{
			shouldSpin = false;
		}
		currentRot = 0;
		ball_Rigidbody.freezeRotation = shouldSpin == false;
		ball_Transform.localRotation = Quaternion.identity;
		if(randomIndex == -1)
		{
			// star
			ShowStar();
			return;
		}
		spriteRenderer.enabled = true;
		placeholder.SetActive(false);
		if (randomIndex >= Sprites.Length)
		{
			
			randomIndex -= Sprites.Length;
			spriteRenderer.sprite = GlobalVariables.instance.notesSprite.Values.ElementAt(randomIndex);

			ball_Collider.offset = new Vector2(0.32f, 0.32f);
		}
		else
		{

			spriteRenderer.sprite = Sprites[randomIndex];
			effectBallCount = 0;
			ball_Collider.offset = Vector2.zero;
		}
	}

	void Start()
	{
		soundsEnabled = BassAudioManager.instance != null && BassAudioManager.instance.isInitialized;
		ball_Rigidbody = GetComponent<Rigidbody2D>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		ball_Collider = GetComponent<CircleCollider2D>();
		ball_Transform = transform;
		CenterBall();
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		/// Ally Hit Collision
		if (collision.collider.CompareTag("Player"))
		{
			// The ball's height relative to the paddle sets the new slope. A hit 2 units above the
			// centre gives a factor of 0.5 times VerticalMultiplier.
			var yDiff = ball_Transform.localPosition.y - collision.collider.transform.localPosition.y;
			float verticalFactor = yDiff / 4;
			// Reverses the ball and speeds it up by 30%. The cap below keeps it within MaxX.
			m_ballDirection.x *= -1.3f;
			// A dead-centre hit gets a small random slope, so the ball does not travel flat.
			if (Mathf.Abs(verticalFactor) < 0.01f)
			{
				verticalFactor += UnityEngine.Random.Range(-0.2f, 0.2f);
			}
			m_ballDirection.y = VerticalMultiplier * verticalFactor;

			if (soundsEnabled)
			{
				// The int Range yields sound IDs 5 to 8.
				BassAudioManager.instance.PlaySoundExternal((SoundID)UnityEngine.Random.Range(5, 9));
			}
		}
		/// Walls Collisions
		if (collision.collider.CompareTag("Untagged"))
		{
			m_ballDirection.y *= -1;

			if (soundsEnabled)
			{
				BassAudioManager.instance.PlaySoundExternal((SoundID)UnityEngine.Random.Range(5, 9));
			}
		}
		/// Goals Triggers
		if (collision.collider.CompareTag("Respawn"))
		{
			Game.PlayerScored(ball_Transform.localPosition.x > 0f);

			// CenterBall has already set the velocity, so a goal skips the clamp below.
			CenterBall();

			if (soundsEnabled)
			{
				BassAudioManager.instance.PlaySoundExternal(SoundID.SongFail);
			}
		}
		else
		{
			// Cap the ball speed
			if (m_ballDirection.x < 0)
			{
				m_ballDirection.x = Mathf.Clamp(m_ballDirection.x, -MaxX, 0);
			}
			else
			{
				m_ballDirection.x = Mathf.Clamp(m_ballDirection.x, 0, MaxX);
			}

			if (m_ballDirection.y < 0)
			{
				m_ballDirection.y = Mathf.Clamp(m_ballDirection.y, -MaxY, 0);
			}
			else
            {
				m_ballDirection.y = Mathf.Clamp(m_ballDirection.y, 0, MaxY);
			}

			ball_Rigidbody.velocity = m_ballDirection;
		}
	}

	private void CenterBall()
	{
		// Reset vars
		RandomSprite();
		// Read before resetting, so each later serve heads away from the side the ball was on.
		var right = ball_Transform.localPosition.x > 0f;

		ball_Transform.localPosition = Vector2.zero;

		// Only the first serve picks its direction at random.
		m_ballDirection.x = firstServe ? ((UnityEngine.Random.value > 0.5f) ? HorizontalSpeed : -HorizontalSpeed) : (!right ? HorizontalSpeed : -HorizontalSpeed);

		// Ball has different height speed each start
		m_ballDirection.y = -(MaxY / 2) + (UnityEngine.Random.value * MaxY) + 0.1f;

		ball_Rigidbody.velocity = m_ballDirection;
		firstServe = false;
	}

	// Update is called once per frame
	void Update()
	{
		if(shouldSpin) {
			// currentRot keeps growing, so the turn per frame speeds up until the next serve
			// resets it.
			currentRot += 0.4f * Time.deltaTime;
			ball_Transform.Rotate(Vector3.forward, currentRot);
		}
	}

	void ShowStar()
	{
		spriteRenderer.enabled = false;
		placeholder.SetActive(true);
		// colora star and circle aleatoriamente
		int randomIndex = UnityEngine.Random.Range(0, 5);
		glowRenderer.color = NoteColors2.DrumPadColors[randomIndex];
		outlineRenderer.color = NoteColors2.FretColors[randomIndex];
	}
}
