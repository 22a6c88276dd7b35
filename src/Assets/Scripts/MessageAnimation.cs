/*
 * Builds an animated text banner out of sprite letters. Each child of this object is one letter
 * slot, filled from a fixed word that one of the three public Play methods picks. Letters slide in
 * one after another to centred positions, then the whole banner fades through a TweenAlpha on the
 * same object. The caller gets back how long the whole sequence runs.
 */
using UnityEngine;

public class MessageAnimation : MonoBehaviour
{

	[Header("Settings")]
	[SerializeField]
	private float delay_characters;

	
	[Header("References")]
	[SerializeField]
	private UIPlayTween uiPlayTween;

	private int space_characters;
	private string prefix;
	private char[] characters_animation;
	private float plus_delay_time;

	void Start () 
	{

		prefix = string.Empty;

	}


	public float PlayGameOver()
	{

		prefix = "game_over";
		delay_characters = 0.05f;
		space_characters = 60;
		plus_delay_time = 1f;
		return PlayMessage ();

	}

	public float PlayEnemyTurn()
	{
		
		prefix = "enemy_turn";
		// PlayEnemyTurn and PlayPlayerTurn leave delay_characters and plus_delay_time as they are,
		// so they reuse the inspector value or whatever PlayGameOver set last.
		space_characters = 60;
		return PlayMessage ();

	}

	public float PlayPlayerTurn()
	{
		space_characters = 55;
		prefix = "player_turn";
		return PlayMessage ();
	}
		
	private float PlayMessage()
	{
		characters_animation = prefix.ToCharArray ();

		// center is half the span from the first to the last letter, so the slots sit evenly
		// around x 0; for "enemy_turn" (10 characters, spacing 60) it is 270, giving x from -270
		// to 270.
		int center = Mathf.RoundToInt ((characters_animation.Length - 1) * space_characters * 0.5f);
	
		TweenAlpha tweenAlpha = GetComponent<TweenAlpha>();
		tweenAlpha.duration = characters_animation.Length * delay_characters;
		// The fade starts once every letter has arrived, plus 0.3 s and plus_delay_time;
		// "game_over" gives a duration of 9 × 0.05 = 0.45 s and a delay of 0.45 + 0.3 + 1 = 1.75
		// s.
		tweenAlpha.delay = (delay_characters * characters_animation.Length) + 0.3f + plus_delay_time;
		for (int i = 0; i < transform.childCount; i++) {
			Transform t = transform.GetChild(i);

			// Slots past the end of the word, and underscore characters, get an empty sprite name
			// so they show nothing, and their position tweens are left untouched.
			if (i >= characters_animation.Length) {
				t.GetComponent<UISprite> ().spriteName = string.Empty;
			} else {
				
				if (characters_animation [i] == '_') {
					t.GetComponent<UISprite> ().spriteName = string.Empty;
				} else {
					t.GetComponent<UISprite> ().spriteName = string.Format ("{0}_{1}", prefix, characters_animation [i]);
					TweenPosition tweenPosition = t.GetComponent<TweenPosition> ();



					tweenPosition.duration = delay_characters;
					tweenPosition.delay = i * delay_characters;

					tweenPosition.from = new Vector3 (500, 0, 0);

					tweenPosition.to = new Vector3 ((-center) + i * space_characters, 0, 0);
				tweenPosition.worldSpace = false;
				}

			}
		}


		
		uiPlayTween.Play (true);
	
		// The returned time covers the delay, the fade and a 0.2 s margin; for "game_over" that is
		// 0.45 + 1.75 + 0.2 = 2.4 s.
		return tweenAlpha.duration + tweenAlpha.delay + 0.2f;


	}

}
