/*
 * Per-element flag read by ScrollBarOptimizerController; IsFilterd starts true in Awake, so an
 * element is shown until code clears it.
 */
using UnityEngine;

namespace App.View.Control
{
	public class ScrollBarOptimizerElementController : MonoBehaviour
	{
		internal bool IsFilterd { get; set; }

		void Awake()
		{
			IsFilterd = true;
		}
	}
}
