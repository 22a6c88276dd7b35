/*
 * Each time it is enabled, plays the red aura state for Enemy bases and the blue one for Player.
 */
using UnityEngine;

public class BaseAura : MonoBehaviour {

	enum BaseUnit
	{
		Player,
		Enemy
	}
	[SerializeField]
	private Animator aura_animator;

	[SerializeField]
	private BaseUnit base_unit;

	void OnEnable ()
	{
		if(base_unit == BaseUnit.Enemy)
			aura_animator.Play("base_aura_red");
		else
			aura_animator.Play("base_aura_blue");
	}
}
